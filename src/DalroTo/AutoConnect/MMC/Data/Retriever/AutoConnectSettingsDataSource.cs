using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data.Binding;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using System.Reflection;

namespace DalroTo.AutoConnect.MMC.Data.Retriever
{
	using DalroTo.MMC.CoreUI.Tools;

	public class AutoConnectSettingsDataSource : IPropertyPageDataSource
	{
		private IDataSource DataSource { get; set; }
		public SnapInGlobals Globals { get; set; }

		public AutoConnectSettingsDataSource(SnapInGlobals globals)
		{
			DataSource = globals.DataSource;
			Globals = globals;
			onLastCallList_ = new List<Action>();
			// Tasks are tracked together; one callback fires for each finished task and another
			// when all are done.
			tasks_ = new TaskWaiter<Future<object, IEnumerable<UserControlHandler>>>(
				OnTaskFinished, OnAllFinished);
		}

		private void OnAllFinished()
		{
			onLastCallList_.ForEach(
				action =>
				{
					if (action != null)
						action();
				}
			);
		}

		private void OnTaskFinished(Future<object, IEnumerable<UserControlHandler>> task, object param)
		{
			// Each finished task applies its own result, whatever other tasks are still pending.
			// The task returns control/settings pairs as its value; any other shape is skipped
			// without applying anything.
			var retList = task.Value as IEnumerable<Tuple<UserControlHandler, IEnumerable<Tuple<string, object>>>>;

			if (retList != null)
			{
				foreach (var item in retList)
				{
					// Fresh flags for each control, so a failed constraint or hidden state on one
					// control does not carry over to the next.
					bool bConstraintSucc = true, bVisible = true;
					
					// apply data to control
					item.First.Apply(GetControlSpecificValue(item.First.Name, item.Second, ref bConstraintSucc, ref bVisible));
				}
			}
		}

		TaskWaiter<Future<object, IEnumerable<UserControlHandler>>> tasks_;

		#region IPropertyPageDataSource Members

		public void CommitDataSource(PropertyPageType pageType)
		{
			// commit data in a task
			tasks_.Add(new Future<object, IEnumerable<UserControlHandler>>(
				(IEnumerable<UserControlHandler> dummy) =>
				{
					// Commit ignores the control set, which is why the task receives null as its
					// input.
					return DataSource.Commit(ClassType.Default);
				}, null, false), null);
		}

		public void ApplyDataToSource(PropertyPageType pageType, IEnumerable<UserControlHandler> controls)
		{
			controls.ToList().ForEach(
				e =>
				{
					ApplySetting(e);
				}
			);
		}

		public void ApplyDataToView(PropertyPageType pageType, IEnumerable<UserControlHandler> controls, Action onReadyFunc)
		{
			// The callback runs once all queued tasks are done, and only then; it is listed before
			// the task starts, so a task done at once still calls it. The list is never cleared, so
			// callbacks from earlier loads run again on every later completion.
			onLastCallList_.Add(onReadyFunc);
			tasks_.Add(new Future<object, IEnumerable<UserControlHandler>>(
				(IEnumerable<UserControlHandler> ctrlSet) =>
				{
					// Select is lazy, so the setting values are read when the result is
					// enumerated, not when the task body returns.
					return ctrlSet.Select(
						e =>
						{
							// build the ui value
							return Tuple.New(e, GetSetting(e.Name));
						}
					);
				}, controls, false), null);
		}

		IList<Action> onLastCallList_;

		public ReadOnlyState GetReadOnlyState(UserControlHandler ctrl)
		{
			IDataSource source = DataSource;
			
			// Missing write rights take precedence over pending changes and group policy locks.
			if (!Globals.IsConfigurationWriteable)
				return ReadOnlyState.Unauthorized;

			// Unsaved changes lock the control before any group policy check is made.
			if (Globals.IsSnapInInDirtyState)
				return ReadOnlyState.PendingData;

			string subCtrlName = ShortenControlName(ctrl.Name);

			// check each property
			foreach (AutoConnectWmiPropertyType prop in GetWmiPropertyTypesForControl(subCtrlName))
			{
				// iterate all attributes and check the controlled via policy property
				foreach (var x in (from e in GetWmiPropertyNames(prop)
								   select e))
				{
					// result will be computed for all contained properties
					if (x is IEnumerable<string>)
					{
						foreach (string y in x as IEnumerable<string>)
						{
							// The policy lock applies only when the source is a WmiDataSource; any
							// other source never reports a lock.
							if ((source as WmiDataSource)?.IsControlledViaGroupPolicy(y, ClassType.Default) ?? false)
								return ReadOnlyState.GpoPolicyInUse;
						}
					}
					else if (x is string) {
						if ((source as WmiDataSource)?.IsControlledViaGroupPolicy(x as string, ClassType.Default) ?? false)
							return ReadOnlyState.GpoPolicyInUse;
					}
				}
			}
			
			return ReadOnlyState.None;
		}

		public object GetDataSourceValueForControl(PropertyPageType pageType, UserControlHandler control)
		{
			bool bDiscarded = false;
			// Both ref parameters point at the same local; the constraint and visibility results
			// are discarded.
			return GetControlSpecificValue(control.Name, GetSetting(control.Name), ref bDiscarded, ref bDiscarded);
		}

		public object GetToBeSetValueForControl(PropertyPageType pageType, UserControlHandler control)
		{
			bool bDiscarded = false;
			return GetControlSpecificValue(control.Name, GetSetting(control.Name), ref bDiscarded, ref bDiscarded);
		}

		public bool IsAllDone { get { return tasks_.IsAllDone; } }

		public void WaitUntilTasksAreDone()
		{
			// Polls every 100 ms and blocks the calling thread; on the UI thread this freezes the
			// console until the tasks finish.
			while (!tasks_.IsAllDone)
			{
				System.Threading.Thread.Sleep(100);
			}
		}

		public bool FinalizeAndWaitUntilTasksDone()
		{
			// Stops accepting further waits before blocking, so the loop below can end.
			tasks_.StopWaiting();

			WaitUntilTasksAreDone();

			return tasks_.IsAllDone;
		}

		#endregion

		/// <summary>
		/// Translates a WMI property set to a control display value.
		/// </summary>
		/// <param name="ctrlName">Name of the control.</param>
		/// <param name="value">The settings of the control.</param>
		private object GetControlSpecificValue(string ctrlName, object value, ref bool bConstraintSucc, ref bool bVisible)
		{
			foreach (var prop in GetWmiPropertyTypesForControl(ctrlName))
			{
				var attMaps = prop.AllOfType<WmiControlMappingAttribute>();

				var mValue = BuildValueFor(prop, value);
				
				var res = WmiValueTranslator.TranslateToControlValue(attMaps,
							ShortenControlName(ctrlName),
							mValue, ref bConstraintSucc, ref bVisible,
							GetValuesAggregationFormatForPropertyType(prop));
				
				if (res != null)
					return res;
			}
			return null;
		}

		/// <summary>
		/// Builds a value to transport a subset of properties.
		/// </summary>
		/// <param name="prop">The property that shall be mapped.</param>
		/// <param name="value">The total value.</param>
		/// <returns>For each no wanted value in a multi property per tupel, NULL will be returned. Otherwise the value directly.</returns>
		private object BuildValueFor(AutoConnectWmiPropertyType prop, object value)
		{
			var valueColl = value as IEnumerable<Tuple<string, object>>;
			if (valueColl != null)
			{
				// An empty settings list is passed through unchanged rather than filtered down to
				// null.
				if (!valueColl.Any())
					return value;
				
				// Only the first name entry is used, since both branches return.
				// GetWmiPropertyNames yields at most one entry per property type.
				foreach (var name in GetWmiPropertyNames(prop))
				{
					if (name is IEnumerable<string>)
					{
						var names = name as IEnumerable<string>;
						return valueColl.Where(e => names.Contains(e.First)).Select(e => e.Second).ToArray();
					}
					else
						return valueColl.Where(e => e.First == (name as string)).Select(e => e.Second).Single();
				}
			}
			// Reached for a value that is not a settings list, or for a property type with no name
			// attribute.
			return null;
		}

		private static string ShortenControlName(string controlName)
		{
			// Keeps the name from its first upper-case letter on; if it has none, FirstOrDefault
			// yields 0 and the whole name is kept. For example "txtProxyPort" becomes "ProxyPort".
			// IndexOf finds the first occurrence of that character, so a repeated capital still
			// maps to its earliest position.
			return controlName.Substring((from index in (controlName.ToArray().Where(x => Char.IsUpper(x)).Select(x => controlName.IndexOf(x))) select index).FirstOrDefault());
		}

		/// <summary>
		/// Gets the WMI property types mapped to a control.
		/// </summary>
		/// <param name="name">The name of the control.</param>
		/// <returns>Property types.</returns>
		private IEnumerable<AutoConnectWmiPropertyType> GetWmiPropertyTypesForControl(string name)
		{
			string subCtrlName = ShortenControlName(name);
			// Selects every enum field whose control mapping attribute lists the shortened control
			// name. The field name is parsed back into the enum value.
			return from e in typeof(AutoConnectWmiPropertyType).GetFields()
						   where e.GetCustomAttributes(typeof(WmiControlMappingAttribute), false).Any()
						   where e.GetCustomAttributes(typeof(WmiControlMappingAttribute), false)
						   .Cast<WmiControlMappingAttribute>().Any(x =>
							   x.Controls.Contains(subCtrlName))
						   select (AutoConnectWmiPropertyType)Enum.Parse(typeof(AutoConnectWmiPropertyType), e.Name);
		}

		/// <summary>
		/// Gets the WMI property attribute of single or multiple properties.
		/// </summary>
		private Attribute GetWmiPropertyAttribute(AutoConnectWmiPropertyType prop)
		{
			// A single-name attribute takes precedence over a multi-name attribute; null is
			// returned if the field has neither.
			var att = prop.AllOfType<WmiPropertyNameAttribute>().FirstOrDefault() as Attribute;
			if (att == null)
				att = prop.AllOfType<WmiMultiplePropertyNamesAttribute>().FirstOrDefault();
			return att;
		}

		/// <summary>
		/// Gets all wmi property attributes for controls.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>All, either WmiPropertyNameAttribute or WmiMultiplePropertyNamesAttribute, of a control.</returns>
		private IEnumerable<Attribute> GetWmiPropertyAttributesForControl(string name)
		{
			return from e in GetWmiPropertyTypesForControl(name)
				   select GetWmiPropertyAttribute(e);
		}

		/// <summary>
		/// Gets the WMI property value formatting type for single or multiple properties.
		/// </summary>
		private string GetValuesAggregationFormatForPropertyType(AutoConnectWmiPropertyType prop)
		{
			var att = GetWmiPropertyAttribute(prop) as WmiMultiplePropertyNamesAttribute;
			// Only multi-name properties have an aggregation format; single names give null.
			return att?.AggregateFormat;
		}

		/// <summary>
		/// Gets all corresponding wmi property names/properties.
		/// </summary>
		/// <param name="prop">The property type.</param>
		/// <returns>List of property names, string or string array</returns>
		private IEnumerable<object> GetWmiPropertyNames(AutoConnectWmiPropertyType prop)
		{
			var attribute = GetWmiPropertyAttribute(prop);
			if (attribute is WmiPropertyNameAttribute)
				yield return (attribute as WmiPropertyNameAttribute).Name;
			else if (attribute is WmiMultiplePropertyNamesAttribute)
				yield return (attribute as WmiMultiplePropertyNamesAttribute).Names;
		}

		/// <summary>
		/// Gets all property names to retrieve the settings of an UI control.
		/// </summary>
		/// <param name="name">The name.</param>
		private IEnumerable<string> GetAllWmiPropertyNamesForControl(string name)
		{
			var attributes = GetWmiPropertyAttributesForControl(name);
			// The set collapses duplicate names, so a property shared by several mapped types is
			// read only once.
			HashSet<string> propertyNames = new HashSet<string>();
			foreach (var att in attributes)
				if (att is WmiPropertyNameAttribute)
					propertyNames.Add((att as WmiPropertyNameAttribute).Name);
				else if (att is WmiMultiplePropertyNamesAttribute)
				{
					foreach (var v in (att as WmiMultiplePropertyNamesAttribute).Names)
						propertyNames.Add(v);
				}
			return propertyNames;
		}

		/// <summary>
		/// Gets the settings for a given control.
		/// </summary>
		/// <param name="controlName">The control to retrieve the setting for.</param>
		private IEnumerable<Tuple<string, object>> GetSetting(string controlName)
		{
			return GetSetting(DataSource, controlName);
		}

		/// <summary>
		/// Gets the setting for a given control and data source.
		/// </summary>
		/// <param name="source">The source.</param>
		/// <param name="controlName">The control to retrieve the setting for.</param>
		private IEnumerable<Tuple<string, object>> GetSetting(IDataSource source, string controlName)
		{
			return GetAllWmiPropertyNamesForControl(controlName).Select(
				x =>
				{
					return Tuple.New(x, source.GetValue(x, ClassType.Default));
				}
			);
		}

		/// <summary>
		/// Applies a setting to be changed.
		/// </summary>
		/// <param name="ctrl">The control.</param>
		public bool ApplySetting(Control ctrl, object value)
		{
			return ApplySetting(new UserControlHandler(null, null, ctrl.Name, value, ctrl));
		}

		/// <summary>
		/// Applies the new value to all effected WMI properties.
		/// </summary>
		/// <param name="ctrl">The control.</param>
		private bool ApplySetting(UserControlHandler ctrl)
		{
			var source = DataSource;
			// Hidden controls never write to the source.
			if (!ctrl.IsVisible)
				return false;

			string subCtrlName = ShortenControlName(ctrl.Name);
			foreach (var prop in GetWmiPropertyTypesForControl(subCtrlName))
				foreach (var x in (from e in GetWmiPropertyNames(prop)
								   select e))
				{
					// new result will be computed for all contained properties
					if (x is IEnumerable<string>)
					{
						foreach (string y in x as IEnumerable<string>)
						{
							// new value will be set for each related property
							var val = GenerateWmiSpecificValue(prop, y, subCtrlName, ctrl.Value,
								source.GetValue(y, ClassType.Default));
							// A null translation means the property is left unchanged.
							if (val != null)
								source.SetValue(y, val, false, ClassType.Default);
						}
					}
					else if (x is string)
					{
						// new value will be set for each related property
						string s = (string)x;
						var val = GenerateWmiSpecificValue(prop, s, subCtrlName, ctrl.Value,
							source.GetValue(s, ClassType.Default));
						if (val != null)
							source.SetValue(s, val, false, ClassType.Default);
					}
				}

			// Always returns false, whatever was written.
			return false;
		}

		/// <summary>
		/// Generates the wmi value for a certain WMI property type from a control value.
		/// </summary>
		/// <param name="prop">The property.</param>
		/// <param name="ctrlValue">The control value.</param>
		private object GenerateWmiSpecificValue(AutoConnectWmiPropertyType prop, string propName,
			string ctrlName, object ctrlValue, object currentValue)
		{
			return WmiValueTranslator.TranslateControlValueToWmiValue(
				prop.AllOfType<WmiControlMappingAttribute>(),
				propName, ShortenControlName(ctrlName), ctrlValue, currentValue);
		}

		/// <summary>
		/// Gets the value for a certain wmi property type.
		/// </summary>
		/// <param name="prop">The property.</param>
		/// <returns>Value of WMI attribute.</returns>
		public object GetValue(AutoConnectWmiPropertyType prop)
		{
			var attValue = prop.GetName<WmiPropertyNameAttribute>("Name");
			// A name attribute with an empty value falls through to the multi-name path. If
			// neither attribute is present, First throws.
			if (!String.IsNullOrEmpty(attValue))
				return DataSource.GetValue(attValue, ClassType.Default);
			else
			{
				var attMultiValue = prop.AllOfType<WmiMultiplePropertyNamesAttribute>().First();
				// Values come back in the order of the attribute's names, for example Names
				// {"A","B"} gives {value of A, value of B}.
				var ret = new Object[attMultiValue.Names.Length];
				int i = 0;
				foreach (var v in attMultiValue.Names)
					ret[i++] = DataSource.GetValue(v, ClassType.Default);
				return ret;
			}
		}

		/// <summary>
		/// Sets the value for a certain wmi property type.
		/// </summary>
		/// <param name="prop">The property.</param>
		/// <param name="bAutoCommit">if set to <c>true</c> the data will be committed.</param>
		/// <param name="values">The values.</param>
		/// <returns>sucessful or not</returns>
		public bool SetValue(AutoConnectWmiPropertyType prop, bool bAutoCommit, params object[] values)
		{
			var attValue = prop.GetName<WmiPropertyNameAttribute>("Name");
			if (!String.IsNullOrEmpty(attValue))
				return DataSource.SetValue(attValue, values.First(), bAutoCommit, ClassType.Default);
			else
			{
				var attMultiValue = prop.AllOfType<WmiMultiplePropertyNamesAttribute>().First();
				// Values are matched to names by position. On a count mismatch nothing is written
				// and false is returned.
				if (values.Length == attMultiValue.Names.Length)
				{
					int i = 0;
					bool bAllWritten = true;
					foreach (var v in attMultiValue.Names)
						bAllWritten &= DataSource.SetValue(v, values[i++], bAutoCommit, ClassType.Default);
					return bAllWritten;
				}
			}

			return false;
		}
	}
}

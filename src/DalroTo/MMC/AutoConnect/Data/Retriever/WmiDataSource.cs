using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// <summary>
	/// Reads and writes the service's WMI objects on a server: its settings object (ClassType.Default),
	/// the tables (ClassType.DataSource) and the other classes its provider offers.
	/// </summary>
	public class WmiDataSource : IDataSource
	{
		private const string ServiceNamespace = @"root\DalroTo";
		private const string PolicyKey = @"Software\Policies\DalroTo\TPAutoConnect";
		private const uint HKEY_LOCAL_MACHINE = 0x80000002u;

		private readonly string serverName_;
		private readonly Dictionary<ClassType, ManagementObject> instances_ = new Dictionary<ClassType, ManagementObject>();

		public WmiDataSource(string serverName)
		{
			serverName_ = string.IsNullOrEmpty(serverName) ? "." : serverName;
		}

		public virtual LocationType LocationType => LocationType.WMI;

		public virtual bool IsDownwardCompatible { get; set; }

		public virtual string RetrieveDatabaseStructure() => GetValue("DatabaseStructure", ClassType.DataSource) as string;

		public virtual void WriteDatabaseStructure(string structure)
		{
			if (!SetValue("DatabaseStructure", structure, true, ClassType.DataSource))
				throw new InvalidOperationException($"Could not write the database structure on {serverName_}");
		}

		/// <summary>Writable as far as the service's settings object can be reached.</summary>
		public virtual bool IsWritable(AccessType accessType) => GetInstance(ClassType.Default) != null;

		public object GetValue(string name, ClassType classType)
		{
			try
			{
				return GetInstance(classType)?[name];
			}
			catch (ManagementException e)
			{
				Log.Err(e, $"Could not read {name} of {classType} on {serverName_}");
				return null;
			}
		}

		public bool SetValue(string name, object value, bool bAutoCommit, ClassType classType)
		{
			ManagementObject instance = GetInstance(classType);
			if (instance == null)
				return false;
			try
			{
				instance[name] = value;
			}
			catch (ManagementException e)
			{
				Log.Err(e, $"Could not set {name} of {classType} on {serverName_}");
				return false;
			}
			return !bAutoCommit || Commit(classType);
		}

		public bool Commit(ClassType classType)
		{
			ManagementObject instance;
			lock (instances_)
				if (!instances_.TryGetValue(classType, out instance) || instance == null)
					return false;
			try
			{
				instance.Put();
				return true;
			}
			catch (ManagementException e)
			{
				Log.Err(e, $"Could not commit {classType} on {serverName_}");
				return false;
			}
		}

		/// <summary>
		/// A setting is controlled by group policy when the server's policy key holds a value of
		/// its name.
		/// </summary>
		public bool IsControlledViaGroupPolicy(string wmiName, ClassType classType)
		{
			var result = InvokeMethod(ClassType.WindowsRegistry, "EnumValues",
				new Dictionary<string, object> { { "hDefKey", HKEY_LOCAL_MACHINE }, { "sSubKeyName", PolicyKey } }, false, TimeSpan.MaxValue);
			object names;
			return result.TryGetValue("sNames", out names) && names is string[]
				&& ((string[])names).Contains(wmiName, StringComparer.OrdinalIgnoreCase);
		}

		public IDictionary<string, object> InvokeMethod(ClassType classType, string method, Dictionary<string, object> args)
		{
			return InvokeMethod(classType, method, args, true, TimeSpan.MaxValue);
		}

		/// <summary>
		/// Calls a method of the class and returns its out parameters by name. On an error it
		/// throws if bThrowOnError is set, else it returns no out parameters.
		/// </summary>
		public IDictionary<string, object> InvokeMethod(ClassType classType, string method, Dictionary<string, object> args, bool bThrowOnError, TimeSpan timeout)
		{
			try
			{
				using (var managementClass = new ManagementClass(Connect(Namespace(classType)), new ManagementPath(ClassName(classType)), null))
				{
					ManagementBaseObject inParams = managementClass.GetMethodParameters(method);
					foreach (var arg in args ?? new Dictionary<string, object>())
						inParams[arg.Key] = arg.Value;
					ManagementBaseObject outParams = managementClass.InvokeMethod(method, inParams, new InvokeMethodOptions { Timeout = timeout });
					var result = new Dictionary<string, object>();
					foreach (PropertyData property in outParams.Properties)
						result[property.Name] = property.Value;
					return result;
				}
			}
			catch (Exception e) when (!bThrowOnError)
			{
				Log.Err(e, $"Could not call {method} of {classType} on {serverName_}");
				return new Dictionary<string, object>();
			}
		}

		/// <summary>
		/// The instances of the class: filterAndProperties holds the WMI namespace (null for the
		/// class's own), the query (null for all instances) and the properties to return.
		/// </summary>
		public IEnumerable<IDictionary<string, T>> QueryInstances<T>(ClassType classType, params string[] filterAndProperties)
		{
			string ns = filterAndProperties.ElementAtOrDefault(0);
			string query = filterAndProperties.ElementAtOrDefault(1) ?? $"select * from {ClassName(classType)}";
			string[] properties = filterAndProperties.Skip(2).ToArray();
			ManagementScope scope = Connect(ns == null ? Namespace(classType) : ns.StartsWith("root", StringComparison.OrdinalIgnoreCase) ? ns : $@"root\{ns}");
			using (var searcher = new ManagementObjectSearcher(scope, new ObjectQuery(query)))
			{
				foreach (ManagementBaseObject instance in searcher.Get())
				{
					yield return properties.ToDictionary(p => p, p => instance[p] is T ? (T)instance[p] : default(T));
				}
			}
		}

		/// <summary>The class's instance, read once; the pages of the property sheet ask at the same time.</summary>
		private ManagementObject GetInstance(ClassType classType)
		{
			ManagementObject instance;
			lock (instances_)
			{
				if (!instances_.TryGetValue(classType, out instance))
				{
					try
					{
						using (var managementClass = new ManagementClass(Connect(Namespace(classType)), new ManagementPath(ClassName(classType)), null))
						{
							instance = managementClass.GetInstances().Cast<ManagementObject>().FirstOrDefault();
						}
					}
					catch (ManagementException e)
					{
						Log.Err(e, $"Could not reach {classType} on {serverName_}");
					}
					instances_[classType] = instance;
				}
			}
			return instance;
		}

		private ManagementScope Connect(string ns)
		{
			var scope = new ManagementScope($@"\\{serverName_}\{ns}");
			scope.Connect();
			return scope;
		}

		private static string Namespace(ClassType classType) => classType == ClassType.WindowsRegistry ? @"root\default" : ServiceNamespace;

		private static string ClassName(ClassType classType)
		{
			switch (classType)
			{
				case ClassType.Default: return "TPAutoConnSvc";
				case ClassType.WindowsRegistry: return "StdRegProv";
				case ClassType.Custom: return "TPSrv";
				default: return classType.ToString();
			}
		}
	}
}

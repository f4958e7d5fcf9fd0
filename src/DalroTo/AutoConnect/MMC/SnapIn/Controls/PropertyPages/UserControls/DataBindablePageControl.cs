using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
	/// <summary>
	/// A property page whose named controls show settings of the data source: they are filled
	/// when the page loads, locked as the data source says, and written back on apply.
	/// </summary>
	public class DataBindablePageControl : UserControl
	{
		protected IPropertyPageDataSource dataSource_;

		public DataBindablePageControl()
		{
		}

		public DataBindablePageControl(IPropertyPageDataSource dataSource)
		{
			dataSource_ = dataSource;
		}

		public virtual PropertyPageType PropertyPageType => PropertyPageType.Undefined;

		/// <summary>The handlers of the page's named controls but its labels, with their current values.</summary>
		protected IEnumerable<UserControlHandler> Handlers =>
			this.ControlsRecursive().Where(c => !string.IsNullOrEmpty(c.Name) && !(c is Label))
				.Select(c => new UserControlHandler(null, null, c.Name, UserControlHandler.ValueOf(c), c)).ToList();

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			dataSource_?.ApplyDataToView(PropertyPageType, Handlers, () => this.SafeInvoke(OnDataBound, forceInvoke: true));
		}

		/// <summary>
		/// Runs once the values are shown: a control the data source reports read-only is
		/// disabled, and its Tag says whether it may be changed.
		/// </summary>
		protected virtual void OnDataBound()
		{
			var controls = this.ControlsRecursive().Where(c => !string.IsNullOrEmpty(c.Name)).ToList();
			foreach (UserControlHandler handler in Handlers)
			{
				bool bEditable = dataSource_.GetReadOnlyState(handler) == ReadOnlyState.None;
				Control control = controls.First(c => c.Name == handler.Name);
				if (!bEditable && (!(control is ContainerControl) || control is UpDownBase) && !(control is Panel) && !(control is GroupBox))
					control.Enabled = false;
				if (control.Tag == null || control.Tag is bool)
					control.Tag = bEditable;
			}
		}

		public virtual void ApplyChangesToDataSource()
		{
			dataSource_?.ApplyDataToSource(PropertyPageType, Handlers);
			dataSource_?.CommitDataSource(PropertyPageType);
		}

		/// <summary>Waits until the data source has done all it was asked to.</summary>
		public virtual void FinalizeAndWaitUntilDone()
		{
			(dataSource_ as AutoConnectSettingsDataSource)?.FinalizeAndWaitUntilTasksDone();
		}
	}
}

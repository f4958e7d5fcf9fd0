/*
 * Main form view of the snap-in: it fills the actions pane and routes each chosen action to the
 * hosted MainFormControl by its tag. The actions shown depend on whether the hosted control is a
 * MainFormControlGPO; in that mode only opening and saving tables is offered. Unhandled tags fall
 * back to the base FormView, and a refresh redraws every component of the control.
 */
using System;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Action = Microsoft.ManagementConsole.Action;
using System.Reflection;

using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.MMC.CoreUI.Localization;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews
{
	public class MainFormFormView : BaseFormView
	{
		#region Setting up action panes

		protected override void OnInitialize(AsyncStatus status)
		{
			base.OnInitialize(status);

			// Runs after base.OnInitialize, which sets control_. IsGpoMode reads control_, so this
			// order matters.
			InitializeActionPane();
		}

		public void InitializeActionPane()
		{
			LocalizationUtils.ResetCurrentUILanguage(Assembly.GetExecutingAssembly());

			// Clearing first lets this public method be called again to rebuild the pane without
			// duplicating entries.
			ActionsPaneItems.Clear();

			if (!IsGpoMode)
			{
				// The fourth argument is the tag that OnAction switches on, so the strings here
				// and in OnAction must match.
				ActionsPaneItems.Add(new Action(Resources.CONTEXT_Events_RefreshEvents, Resources.CONTEXT_Events_RefreshEvents, -1, "CONTEXT_Events_RefreshEvents"));
				ActionsPaneItems.Add(new ActionSeparator());

				ActionsPaneItems.Add(new Action(Resources.CONTEXT_Settings_Edit, Resources.CONTEXT_Settings_Edit, -1, "CONTEXT_Settings_Edit"));
				ActionsPaneItems.Add(new Action(Resources.CONTEXT_Settings_SendConfig, Resources.CONTEXT_Settings_SendConfig, -1, "CONTEXT_Settings_SendConfig"));
				ActionsPaneItems.Add(new Action(Resources.CONTEXT_Settings_RestartSvc, Resources.CONTEXT_Settings_RestartSvc, -1, "CONTEXT_Settings_RestartSvc"));
			}

			ActionsPaneItems.Add(new ActionSeparator());

			ActionsPaneItems.Add(new Action(Resources.CONTEXT_Settings_OpenTablesFrom, "CONTEXT_Settings_OpenTablesFrom", -1, "CONTEXT_Settings_OpenTablesFrom"));
			ActionsPaneItems.Add(new Action(Resources.CONTEXT_Settings_SaveTablesAs, "CONTEXT_Settings_SaveTablesAs", -1, "CONTEXT_Settings_SaveTablesAs"));

			if (!IsGpoMode)
				ActionsPaneItems.Add(new Action(Resources.CONTEXT_Settings_ReloadTables, "CONTEXT_Settings_ReloadTables", -1, "CONTEXT_Settings_ReloadTables"));
		}

		#endregion

		#region Function

		protected override void OnAction(Action action, AsyncStatus status)
		{
			// Each case calls the matching UserInput_ method with a null argument. It does nothing
			// when the hosted control is not a MainFormControl.
			string tag = (string)action.Tag;

			switch (tag)
			{
				case "CONTEXT_Settings_Edit":
					if (MainControl != null) MainControl.UserInput_EditSettings(null);
					break;
				case "CONTEXT_Events_RefreshEvents":
					if (MainControl != null) MainControl.UserInput_RefreshEvents(null);
					break;
				case "CONTEXT_Settings_RestartSvc":
					if (MainControl != null) MainControl.UserInput_RestartService(null);
					break;
				case "CONTEXT_Settings_SendConfig":
					if (MainControl != null) MainControl.UserInput_SendConfig(null);
					break;
				case "CONTEXT_Settings_SaveTablesAs":
					if (MainControl != null) MainControl.UserInput_ExportConfig(null);
					break;
				case "CONTEXT_Settings_OpenTablesFrom":
					if (MainControl != null) MainControl.UserInput_ImportConfig(null);
					break;
				case "CONTEXT_Settings_ReloadTables":
					if (MainControl != null) MainControl.UserInput_DiscardConfig(null);
					break;
				default:
					base.OnAction(action, status);
					break;
			}
		}

		private MainFormControl MainControl
		{
			get
			{
				return control_ as MainFormControl;
			}
		}

		private bool IsGpoMode
		{
			get
			{
				// True when the hosted control is a MainFormControlGPO; false when it is anything
				// else or absent.
				return MainControl as MainFormControlGPO != null;
			}
		}

		protected override void OnRefresh(AsyncStatus status)
		{
			base.OnRefresh(status);
			// MainFormComponentType.All asks the control to refresh every component at once.
			MainControl.RefreshComponents(MainFormComponentType.All);
		}

		#endregion
	}
}

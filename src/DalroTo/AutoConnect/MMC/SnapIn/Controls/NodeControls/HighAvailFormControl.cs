/*
 * Shows an MMC form view that lists server address groups, each as a collapsible read-only grid
 * with buttons and a context menu to edit, copy, remap, remove and refresh it.
 * RetrieveDataSourceFromOwnerAndApply loads the root entity from the parent node and then rebuilds
 * the table, and each grid adds handlers to ResettingControls and DoneApplyingDataToControls. Live
 * server status comes from a ServerDataSource; its callback queues the grid in m_GridsToRefresh
 * and schedules m_TriggerRefreshAt. A 500 ms timer repaints queued grids and re-collects their
 * data on 30-second schedules. Edits go through GroupEditor into PersistToDataSource, which merges
 * the data into the node and asks for a full refresh, while the IStatusSupervisor members drive a
 * wait form during printer remapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.Filters.Comparers;
using DalroTo.AutoConnect.MMC.Data.GroupEditorHints;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.AutoConnect.MMC.Data.Tools;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc;
using DalroTo.AutoConnect.MMC.SnapIn.Tools;
using static DalroTo.AutoConnect.MMC.SnapIn.Tools.HighAvailabilityServices;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using DalroTo.MMC.CoreUI.UserControls;
using ColumnStyle = System.Windows.Forms.ColumnStyle;
using Control = System.Windows.Forms.Control;
using DataGridView = System.Windows.Forms.DataGridView;
using RowStyle = System.Windows.Forms.RowStyle;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
	/// <summary>
	/// Implements IStatusSupervisor so that HighAvailabilityServices can report remapping progress
	/// back to this view, and IFormViewControl so the form view can call Initialize, OnShow and
	/// OnHide.
	/// </summary>
	public class HighAvailFormControl : BaseFormControl, IFormViewControl, IStatusSupervisor, IStateChangeNotifyable
	{
		//  data
		private FormViews.HighAvailFormFormView m_ParentView;
		/// <summary>
		/// Scope node that supplies the data, the globals and the refresh event; it is null when
		/// Initialize gets no view, and most members then do nothing or fall back to defaults.
		/// </summary>
		private HighAvailNode m_ParentNode;
		/// <summary>
		/// Root entity from the last load; status counting, removal, copying and the editors all
		/// read from it.
		/// </summary>
		private RootEntity m_RootData;
		/// <summary>
		/// Editor from the most recent OpenEditor call, kept after its modal dialog closes.
		/// </summary>
		private GroupEditor m_CurrentEditor;
		/// <summary>
		/// Collects live server status for each group; it is null until Initialize runs with a
		/// parent node.
		/// </summary>
		private ServerDataSource m_Retriever;

		/// <summary>
		/// Raised and then cleared at the start of each rebuild, so grids from the previous build
		/// set Initialized to false before they are removed.
		/// </summary>
		private event EventHandler ResettingControls;

		/// <summary>
		/// Collects handlers for each grid while AddServerGroup runs and is raised once after
		/// layout; it is set to null before every rebuild.
		/// </summary>
		private event EventHandler DoneApplyingDataToControls;

		// refresh
		private Timer m_RefreshTimer;
		/// <summary>
		/// Kept so that Dispose can take this exact delegate off the node's RefreshEvent.
		/// </summary>
		private EventHandler m_RefreshHandler;
		/// <summary>
		/// Grids whose live data arrived since they were last re-fetched. Every access locks the
		/// set, because the retriever's callback adds to it while the timer tick reads and clears
		/// it.
		/// </summary>
		private HashSet<Control> m_GridsToRefresh;

		// gui + misc
		private bool ReadOnly { get; set; }

		private bool AllowModifications { get; set; }

		/// <summary>
		/// Time of the last repaint; a data callback within 2 s of it delays the next repaint by 1
		/// s.
		/// </summary>
		private DateTime m_LastRefresh;
		/// <summary>
		/// Earliest time for the next repaint. It starts at DateTime.MinValue, so the first tick
		/// repaints straight away.
		/// </summary>
		private DateTime m_TriggerRefreshAt;
		/// <summary>
		/// Earliest time for the next re-collect of queued grids; it also starts at MinValue.
		/// </summary>
		private DateTime m_TriggerReCollectDataAt;

		// wait/abort forms
		private WaitForm m_waitForm;

		// gui elements
		private TableLayoutPanel tableLayoutPanel;
		private TableLayoutPanel topTableLayoutPanel;
		private Button btnAddGroup;
		private Label lSubDescription;
		private FlowLayoutPanel flowLayoutPanel1;
		private Button bDescription;
		private Label lErrorDescription;
		private DirtyWarningPanel dirtyWarningPanel;

		/// <summary>
		/// The timer is created disabled and is only switched on once a load has built the grids.
		/// </summary>
		public HighAvailFormControl()
		{
			m_GridsToRefresh = new HashSet<Control>();
			m_RefreshTimer = new Timer();
			m_RefreshTimer.Enabled = false;
			m_RefreshTimer.Tick += (sender, args) =>
			{
				RefreshAllTables();
			};
			// Ticks every 500 ms. Each tick only acts when one of the two trigger times has
			// passed, apart from updating the caption.
			m_RefreshTimer.Interval = 500;

			InitializeComponent();

			// Replaces the designer text with the localized caption and keeps the leading space
			// that separates it from the image.
			btnAddGroup.Text = $" {Resources.CONTEXT_Group_Add}";

			Dock = DockStyle.Fill;
			Font = DalroTo.MMC.CoreUI.UserControls.Constants.MappingGridViewConstants.DefaultFont;
			ReadOnly = false;

			// The dirty panel's buttons pass null as the sender, the same as the header toolbar
			// does.
			dirtyWarningPanel.DiscardButtonHandler = () => { UserInput_DiscardConfig(null); };
			dirtyWarningPanel.PublishButtonHandler = () => { UserInput_PersistConfig(null); };
			dirtyWarningPanel.SaveAsButtonHandler = () => { UserInput_ExportConfig(null); };
			dirtyWarningPanel.Visible = false;

			DirtyWarningControl = dirtyWarningPanel;
		}

		/// <summary>
		/// Runs two schedules on each tick. Repaint: all queued grids are redrawn and the next
		/// repaint is pushed 30 s out. Re-collect: only when the retriever is idle, the queue is
		/// emptied and each grid is fetched again. For example, data that arrives at 12.0 s after a
		/// repaint at 5.0 s sets the trigger to 12.0 s, so the tick at about 12.5 s repaints.
		/// </summary>
		private void RefreshAllTables()
		{
			if (m_TriggerRefreshAt - DateTime.Now <= TimeSpan.FromSeconds(0))
			{
				lock (m_GridsToRefresh)
				{
					// Repainting does not empty the queue, so a grid is repainted on every repaint
					// pass until the next re-collect removes it.
					m_GridsToRefresh.ForEach(c => { c?.Refresh(); });
				}

				m_LastRefresh = DateTime.Now;
				m_TriggerRefreshAt = DateTime.Now + TimeSpan.FromSeconds(30);
			}

			if (m_TriggerReCollectDataAt - DateTime.Now <= TimeSpan.FromSeconds(0))
			{
				// When the retriever is missing or busy, the re-collect time stays in the past and
				// the check runs again on the next tick.
				if (m_Retriever?.IsIdling ?? false)
				{
					HashSet<Control> gridsToUpdate;

					lock (m_GridsToRefresh)
					{
						// make a copy
						gridsToUpdate = new HashSet<Control>(m_GridsToRefresh);
						// The grids are fetched from a copy outside the lock, because the
						// retrieval callback itself takes this lock to queue the grid again.
						m_GridsToRefresh.Clear();
					}

					// A queued control that is not a DataGridView becomes null and is ignored by
					// HandleAsyncServerDataRetrieval.
					gridsToUpdate.ForEach(c => { HandleAsyncServerDataRetrieval(c as DataGridView, null); });

					m_TriggerReCollectDataAt = DateTime.Now + TimeSpan.FromSeconds(30);
				}
			}

			// Runs on every tick, so the failed and suspicious counts follow status changes within
			// about half a second.
			UserInteraction_UpdateSubCaption();
		}

		/// <summary>
		/// With no HighAvailNode behind the view, no retriever or refresh handler is set up and the
		/// add button stays enabled.
		/// </summary>
		public void Initialize(FormView view)
		{
			m_ParentView = view as FormViews.HighAvailFormFormView;
			m_ParentNode = view?.ScopeNode as HighAvailNode;
			ParentNode = m_ParentNode?.Parent as MainNode;

			// Defaults to writeable when there is no parent node.
			var isDatabaseWriteable = m_ParentNode?.SnapInGlobals.IsDatabaseWriteable ?? true;

			if (m_ParentNode != null)
			{
				// Creating groups needs both a premium license and a writeable database.
				if (!m_ParentNode.SnapInGlobals.IsPremiumLicPresent || !isDatabaseWriteable)
					btnAddGroup.Enabled = false;

				m_Retriever = new ServerDataSource(m_ParentNode.SnapInGlobals.ServerName);
				
				// Stores the delegate in m_RefreshHandler as it subscribes, so Dispose can
				// unsubscribe the same instance.
				m_ParentNode.RefreshEvent += m_RefreshHandler = (sender, args) => { OnRefresh(args); };
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The first load happens when the control loads, not in Initialize.
			RetrieveDataSourceFromOwnerAndApply();
		}

		/// <summary>
		/// Rebuilds the whole view; it runs for the node's RefreshEvent and for the header refresh,
		/// where the sender is null.
		/// </summary>
		private void OnRefresh(EventArgs args)
		{
			// apply data to our controls
			DoneApplyingDataToControls += (sender, eventArgs) =>
			{
				ReadOnly = false;
				Refresh();
			};

			Invalidate();
			// Saves the vertical scroll value before the rebuild starts and writes it back after
			// the call returns.
			var scrollPosition = tableLayoutPanel.VerticalScroll.Value;
			RetrieveDataSourceFromOwnerAndApply();
			tableLayoutPanel.VerticalScroll.Value = scrollPosition;
		}

		/// <summary>
		/// Sets ReadOnly for the whole load, which makes OpenEditor refuse to open. The first
		/// delegate passed to DoAsync gathers and sorts the data; the second tears down the old
		/// grids and builds new ones.
		/// </summary>
		private void RetrieveDataSourceFromOwnerAndApply()
		{
			ReadOnly = true;

			this.DoAsync(() =>
			{
				m_RootData = m_ParentNode?.DataGetter.Instance;
				AllowModifications = m_ParentNode?.SnapInGlobals.IsDatabaseWriteable ?? true;

				// With no root data the first step stops early, and the second step builds only
				// the safety row.
				if (m_RootData == null)
				{
					Log.Err("rootData_ is null, but should not!", tag:nameof(RetrieveDataSourceFromOwnerAndApply));
					return;
				}

				foreach (var grp in m_RootData.ServerAddressList)
				{
					// Sorts each group's addresses by the comparer, which keeps them in the Order
					// that PersistToDataSource writes as 0, 1, 2 and so on.
					grp.Addresses?.Sort(new OrderedDataEntityComparer<ServerAddress>());
				}
			},
			() =>
			{
				// Stops collection that was started for the old grids, so its callbacks do not
				// queue grids that are about to be removed.
				m_Retriever?.CancelCollectAndApplyLiveData();

				// cleanup done, once all child controls are destroyed
				DoneApplyingDataToControls = null;

				// The timer is stopped and the queue emptied before Controls.Clear, so no tick
				// touches a grid that is being removed.
				m_RefreshTimer.Enabled = false;
				lock (m_GridsToRefresh)
					m_GridsToRefresh.Clear();

				UserInteraction_UpdateSubCaption();

				// Old grids are told they are no longer initialized, and then the event is emptied
				// so the new grids start with fresh handlers.
				ResettingControls?.Invoke(this, EventArgs.Empty);
				ResettingControls = null;

				// Resets the table to zero rows; rows are added again in group order with AddRows
				// growth.
				tableLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.AddRows;
				tableLayoutPanel.Controls.Clear();
				tableLayoutPanel.RowStyles.Clear();
				tableLayoutPanel.RowCount = 0;

				Cursor = Cursors.WaitCursor;

				// sanity safety check. Not sure why it happened, but it did.
				if (IsDisposed)
				{
					// Returns with the wait cursor set, ReadOnly true and the timer off.
					Log.Warn("control seems to be disposed or not active anymore, skipping...", tag: nameof(RetrieveDataSourceFromOwnerAndApply));
					return;
				}

				// add server groups to layout				
				tableLayoutPanel.SuspendLayout();

				// Each group becomes an AutoSize row in list order, followed by a fixed 50 px row.
				if (m_RootData != null)
					foreach (var grp in m_RootData.ServerAddressList)
						AddServerGroup(m_RootData, grp);

				// add something which prevents that the last group stretches to infinity
				AddSafetyRow();

				// The table is resumed only after every row is in place, so layout runs once for
				// the whole set.
				tableLayoutPanel.ResumeLayout(true);
				// Mono reckons the scroll area before the rows are placed; a second layout counts them.
				tableLayoutPanel.PerformLayout();

				// Raising the event marks the new grids as initialized and starts live data
				// collection for each of them; after that the timer is switched on.
				UserInteraction_UpdateSubCaption();
				DoneApplyingDataToControls?.Invoke(this, EventArgs.Empty);
				m_RefreshTimer.Enabled = true;

				Cursor = DefaultCursor;

				ReadOnly = false;
			});
		}

		/// <summary>
		/// Appends an empty panel in a fixed 50 px row; the index Controls.Count is the next free
		/// row.
		/// </summary>
		private void AddSafetyRow()
		{
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50));
			tableLayoutPanel.Controls.Add(new Panel() { Dock = DockStyle.Fill }, 0, tableLayoutPanel.Controls.Count);
		}

		/// <summary>
		/// Finds the grid that belongs to a button or a context-menu item. Buttons sit inside a
		/// CollapsibleDataView, so the search walks up the parents; menus point to the grid or the
		/// view through SourceControl. It returns null when the sender is neither kind, or when the
		/// control found is not a mapping or filterable grid.
		/// </summary>
		private static AutoConnectMappingGridView GetCorrespondingGrid(object btn)
		{
			Control ctrl = null;

			if (btn is Control)
			{
				var control = (btn as Control).Parent;

				// 1. search upwards for the collapsible view
				while (control != null && !(control is CollapsibleDataView))
					control = control.Parent;

				// 2. retrieve grid control
				ctrl = (control as CollapsibleDataView)?.MainControl;
			}
			else if (btn is MenuItem)
			{
				// Only top-level items work here; an item in a submenu has a MenuItem as its
				// parent, so context becomes null.
				var context = (btn as MenuItem)?.Parent as ContextMenu;
				ctrl = context?.SourceControl as AutoConnectMappingGridView ?? (context?.SourceControl as CollapsibleDataView)?.MainControl;
			}

			var mappingGrid = ctrl as AutoConnectMappingGridView;
			var grid = mappingGrid ?? (ctrl as AutoConnectFilterableGridView)?.GridControl;

			if (!(ctrl is AutoConnectMappingGridView) && !(ctrl is AutoConnectFilterableGridView))
				return null;

			return grid;
		}

		/// <summary>
		/// Counts each group at most once for each category, and a group can count in both.
		/// Example: group A with two failed servers and one suspicious server, and group B with one
		/// failed server, gives failedGroups 2, failedServers 3, suspGroups 1 and suspServers 1.
		/// </summary>
		private void CollectServerStatusValues(out int failedGroups, out int failedServers, out int suspGroups, out int suspServers)
		{
			failedGroups = failedServers = 0;
			suspGroups = suspServers = 0;

			if (m_RootData?.ServerAddressList == null)
				return;

			foreach (var g in m_RootData.ServerAddressList)
			{
				var bFailedGroupCounted = false;
				var bSuspiciousGroupCounted = false;

				foreach (var s in g.Items)
				{
					if (s.Status == (int) ServerStatus.Failed)
					{
						if (!bFailedGroupCounted)
						{
                            failedGroups++;
							bFailedGroupCounted = true;
						}

						failedServers++;
					}

					if (s.Status == (int) ServerStatus.Suspicious)
					{
						if (!bSuspiciousGroupCounted)
						{
                            suspGroups++;
							bSuspiciousGroupCounted = true;
						}

						suspServers++;
					}
				}
			}
		}

		/// <summary>
		/// Writes the group count line and a red status line; the status line is empty when no
		/// server has failed or is suspicious.
		/// </summary>
		private void UserInteraction_UpdateSubCaption()
		{
			lSubDescription.Text = string.Format(Resources.NODECAPTION_PrintServerGroups, m_RootData?.ServerAddressList?.Count ?? 0);

			var text = string.Empty;

			int nFailedGroups, nSuspGroups, nFailedServers, nSuspServers;
			CollectServerStatusValues(out nFailedGroups, out nFailedServers, out nSuspGroups, out nSuspServers);

			lErrorDescription.ForeColor = Color.Red;

			// The failed line ends with a newline, so the suspicious line appears below it.
			if (nFailedGroups > 0)
				text = text + string.Format(Resources.NODECAPTION_PrintServerGroups_FailedDetails + "\n", nFailedServers, nFailedGroups);

			if (nSuspGroups > 0)
				text = text + string.Format(Resources.NODECAPTION_PrintServerGroups_SuspiciousDetails, nSuspServers, nSuspGroups);

			lErrorDescription.Text = text;
		}

		/// <summary>
		/// A button or menu item refreshes only its own group; a null sender rebuilds the whole
		/// view.
		/// </summary>
		public override void UserInput_Refresh(object btn)
		{
			if (btn == null)
				OnRefresh(EventArgs.Empty); // if the header toolbar button is used
			else
				TriggerRefreshOfGroupInGrid(GetCorrespondingGrid(btn));
		}

		/// <summary>
		/// The flag only decides whether the grid is repainted with pending states at once;
		/// HandleAsyncServerDataRetrieval resets the statuses in either case. ReadOnly is set back
		/// straight after the fetch starts, because the fetch itself is asynchronous.
		/// </summary>
		private void TriggerRefreshOfGroupInGrid(AutoConnectMappingGridView gridView, bool bResetServerStatusInGrid = true)
		{
			if (gridView != null)
			{
				gridView.ReadOnly = true;

				if (bResetServerStatusInGrid)
				{
					ResetServerStatus((gridView.DataSource as BindingSourceList)?.SourceRoot as ServerAddressGroup);
					gridView.Refresh();
				}

				HandleAsyncServerDataRetrieval(gridView, null);
				gridView.ReadOnly = false;
			}
		}

		/// <summary>
		/// Marks every server in the group as Pending; a null group is ignored.
		/// </summary>
		private void ResetServerStatus(ServerAddressGroup g)
		{
			if (g != null)
				foreach (var e in g.Items)
					e.Status = (int) ServerStatus.Pending;
		}

		/// <summary>
		/// Builds the bullet list for the removal message. Map and DPM entries are listed once
		/// each, however many there are, and each TargetGroup name goes under one heading. For
		/// example, [map, map, groupA, groupB] gives MAP, then the heading, then groupA and groupB
		/// indented. Types must match exactly, and the text always ends with a newline.
		/// </summary>
		private static string GenerateHumanReadableList(IEnumerable<DataEntity> list)
		{
			var bMapListed = false;
			var bDpmListed = false;
			var bGroupsHeadingListed = false;
			var sb = new StringBuilder();
			
			foreach (var entry in list)
			{
				if (typeof (MatchingMapAdditionalPrinters) == entry.GetType() && !bMapListed)
				{
					sb.Append($"\n \u2022 {Resources.LINKTEXT_MAP}");
					bMapListed = true;
					continue;
				}

				if (typeof(MatchingDynamicPrinterMatrix) == entry.GetType() && !bDpmListed)
				{
					sb.Append($"\n \u2022 {Resources.LINKTEXT_DPM}");
					bDpmListed = true;
					continue;
				}

				if (typeof(TargetGroup) == entry.GetType())
				{
					if (!bGroupsHeadingListed)
					{
						sb.Append($"\n \u2022 {Resources.EDITOR_PrinterGroups}:");
						bGroupsHeadingListed = true;
					}

                    sb.Append($"\n     \u2022 {(entry as TargetGroup)?.Name}");
				}
			}

			sb.Append("\n");

			return sb.ToString();			
		}

		/// <summary>
		/// A group that is still referenced cannot be removed; the user only sees which entities
		/// use it. Otherwise the user is asked, and a yes persists the root without the group.
		/// </summary>
		private void UserInput_RemoveGroup(object btn)
		{
			var grid = GetCorrespondingGrid(btn);
			grid.ReadOnly = true;

			// get server address group
			var grp = (grid.DataSource as BindingSourceList)?.SourceRoot as ServerAddressGroup;
			var refs = m_RootData.GetReferencesToServerAddressGroup(grp, true);

			// Turns the references into an array once, so Any and the list builder do not
			// enumerate them twice.
			var enumerable = refs as DataEntity[] ?? refs.ToArray();
			if (enumerable.Any())
			{
				// The resource holds literal backslash-n sequences, which are turned into real
				// line breaks here.
				var message = string.Format(Resources.MESSAGE_RemoveReferencedHAGroup.Replace("\\n", "\n"), grp?.Name, GenerateHumanReadableList(enumerable));
				m_ParentNode.SnapInGlobals.SnapIn.Console.ShowDialog(new MessageBoxParameters
				{
					Buttons = MessageBoxButtons.OK,
					Caption = $"{Resources.MESSAGE_Caption_Info}",
					Text = message,
					Icon = MessageBoxIcon.Asterisk
				});
				return;
			}

			if (m_ParentNode.SnapInGlobals.SnapIn.Console.ShowDialog(new MessageBoxParameters {Buttons = MessageBoxButtons.YesNo, Caption = $"{Resources.MESSAGE_Caption_Question}", Text = string.Format(Resources.MESSAGE_ShouldEntityBeDeleted, grp?.Name), Icon = MessageBoxIcon.Question}) == DialogResult.Yes)
			{
				m_RootData.RemoveGroupFromRoot<ServerAddress>(grp);
				PersistToDataSource(EntityDataType.ServerGroups, m_RootData);
			}
		}

		private void UserInput_EditGroup(object btn)
		{
			GetCorrespondingGrid(btn).OpenEditorFunc?.Invoke();
		}

		/// <summary>
		/// Copies the group through a deep serialize round trip, gives the copy fresh identifiers
		/// and opens it as a new group. The copy keeps the greyed state of the source grid.
		/// </summary>
		private void UserInput_CopyGroup(object btn)
		{
			var grid = GetCorrespondingGrid(btn);
			var e = GetSelectedGroup(grid);

			if (e != null)
			{
				var c = DataEntity.Deserialize<ServerAddressGroup>(e.SerializeDeep());

				if (c != null)
				{
					c.GenerateIdentifier();
					c.GenerateIdentifiers();

					OpenEditor(c, m_RootData, true, grid.GreyOutStartingLine >= 0);
				}
			}
		}

		/// <summary>
		/// Starts remapping with this control as the supervisor, so progress and the result come
		/// back through OnStart, OnCurrentTaskChanged and OnFinished.
		/// </summary>
		private void UserInput_RemapPrinters(object btn)
		{
			var grid = GetCorrespondingGrid(btn);
			grid.ReadOnly = true;

			var ha = new HighAvailabilityServices((grid.DataSource as BindingSourceList)?.SourceRoot as ServerAddressGroup, this);
			ha.StartPrinterRemapping();
		}

		private void UserInput_AddNewGroup(object btn)
		{
			OpenEditor(null, m_RootData);
		}

		/// <summary>
		/// Passes the clicked sender on, so the handler can find its grid through
		/// GetCorrespondingGrid; a null func makes the click do nothing.
		/// </summary>
		private void HandleUserInput(Button btn, OneParamFunc<object> func)
		{
			btn.Click += (sender, args) => { func?.Invoke(sender); };
		}

		private void HandleContextMenuInput(MenuItem mi, OneParamFunc<object> func)
		{
			mi.Click += (sender, args) => { func?.Invoke(sender); };
		}

		/// <summary>
		/// Prefixes the group name, so buttons with the same id in different groups get distinct
		/// names.
		/// </summary>
		private string GenerateButtonName(string baseName, string groupName)
		{
			return $"{groupName}\\{baseName}";
		}

		/// <summary>
		/// Button order is edit 0, copy 1, remap 2, remove 3 and refresh 4; menu order starts with
		/// edit 0 and copy 1. The index-based disabling below depends on this order. Read-only
		/// views get only a refresh button and a refresh menu item.
		/// </summary>
		private void AddDefaultButtonsToCollapsibleControl(CollapsibleDataView source, bool bAllowModifications, string serverGroupName, bool IsPremiumLicPresent)
		{
			var context = new ContextMenu();

			// make sure that right clicking on the view triggers context menu
			var groupGrid = (source.MainControl as AutoConnectMappingGridView);
			// Assigning the menu to the grid lets a right-click on a row open it, with the grid as
			// SourceControl.
			if (groupGrid != null)
				groupGrid.ContextMenu = context;

			if (bAllowModifications)
			{
				var editButton = source.AddButton(GenerateButtonName("{0DBB0D0F-A677-45F1-B160-DE0F4E356963}", serverGroupName),
					$"{Resources.CONTEXT_Group_Edit}", Font);
				HandleUserInput(editButton, UserInput_EditGroup);

				HandleUserInput(source.AddButton(GenerateButtonName("{B52E3E2A-A3D4-401B-AFAF-5050845EDC73}", serverGroupName),
					$"{Resources.CONTEXT_Group_Copy}", Font), UserInput_CopyGroup);

				var remapButton = source.AddButton(GenerateButtonName("{99EA1AA3-BCB9-4AA6-A49B-EE556F3BD409}", serverGroupName),
					$"{Resources.CONTEXT_Group_HA_Remap}", Font);
				HandleUserInput(remapButton, UserInput_RemapPrinters);

				HandleUserInput(source.AddButton(GenerateButtonName("{69E22E69-2818-4EC4-B3AB-F16F7244B32B}", serverGroupName),
					$"{Resources.CONTEXT_Group_Remove}", Font), UserInput_RemoveGroup);

				HandleUserInput(source.AddButton(GenerateButtonName("{7CC2A3EB-F6EF-4AA2-A5BF-1DD3AC2B333E}", serverGroupName),
					$"{Resources.CONTEXT_Edit_Refresh}", Font), UserInput_Refresh);

				HandleContextMenuInput(context.MenuItems.Add($"{Resources.CONTEXT_Group_Edit}"), UserInput_EditGroup);
				HandleContextMenuInput(context.MenuItems.Add($"{Resources.CONTEXT_Group_Copy}"), UserInput_CopyGroup);

				if (!IsPremiumLicPresent)
				{
					// Index 1 is Copy in both lists, so without a premium license only copying is
					// disabled.
					source.Buttons[1].Enabled = false;
					context.MenuItems[1].Enabled = false;
				}

				HandleContextMenuInput(context.MenuItems.Add($"{Resources.CONTEXT_Group_Remove}"), UserInput_RemoveGroup);

				var alternativeAddItem = new MenuItem();
				var serverHints = new ServerAddressGroupEditorHints();

				bool bShowSeperator;

				// The hints decide whether the extra add submenu is built; it is only added to the
				// menu when they return true.
				if (serverHints.SetupAlternativeAddElementMenuItem(context, alternativeAddItem, out bShowSeperator))
				{
					context.MenuItems.Add(alternativeAddItem);

					alternativeAddItem.Popup += (sender, args) =>
					{
						// Enables or disables the submenu entries for the selected row each time
						// the submenu opens.
						HandleContextMenuItems(sender as MenuItem, source.MainControl as AutoConnectMappingGridView);
					};

					foreach (MenuItem item in alternativeAddItem.MenuItems)
					{
						item.Click += (sender, args) =>
						{
							// Sends the changed status to the server and then re-fetches without
							// resetting to Pending. The grid is found through the edit button,
							// because the sender here is a submenu item that GetCorrespondingGrid
							// cannot resolve.
							ApplyServerStatus((groupGrid?.DataSource as BindingSourceList)?.SourceRoot as ServerAddressGroup);
							TriggerRefreshOfGroupInGrid(GetCorrespondingGrid(editButton), false);
						};
					}

				}

				// A separator with no handler, so refresh always comes last in the menu.
				HandleContextMenuInput(context.MenuItems.Add("-"), null);
			}
			else
			{
				HandleUserInput(source.AddButton(string.Format($"{Resources.CONTEXT_Edit_Refresh}"), Font), UserInput_Refresh);
			}

			HandleContextMenuInput(context.MenuItems.Add($"{Resources.CONTEXT_Edit_Refresh}"), UserInput_Refresh);
		}

		/// <summary>
		/// A null or empty group returns true without contacting a server. Only an explicit false
		/// from the retriever shows the error dialog; when there is no retriever, the comparison
		/// with false fails and the method returns true.
		/// </summary>
		private bool ApplyServerStatus(ServerAddressGroup g)
		{
			if (g?.Addresses != null && g.Addresses.Count > 0)
			{
				string sUsedServer = null;
				if (m_Retriever?.ApplyServerStatus(g, out sUsedServer) == false)
				{
					this.SafeInvoke(() =>
					{
						m_ParentNode.SnapInGlobals.SnapIn.Console.ShowDialog(new MessageBoxParameters
						{
							Buttons = MessageBoxButtons.OK,
							Caption = $"{Resources.MESSAGE_Caption_Error}",
							Text = string.Format($"{Resources.MESSAGE_SentConfigFailed}", sUsedServer ?? Resources.EVENTDATA_NotApplicable),
							Icon = MessageBoxIcon.Error
						});
					});
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Serves as the GroupEditor's save callback and is also used for removals. It renumbers
		/// addresses, renames references when an edited group's name changed, merges four subsets
		/// back into the node, and finally pushes status to the server and asks for a full refresh.
		/// </summary>
		private void PersistToDataSource(EntityDataType type, DataEntity data, DataEntity element = null, DataEntity unchangedElement = null, bool isNewElement = false)
		{
			Cursor = Cursors.WaitCursor;
			ReadOnly = true;
			// if editing a new config, we need to fake that the element as already existing, to make the app front-end work properly
			if (isNewElement)
			{
				// A new group is added to the root through a binding list before the merge, so it
				// is stored like an existing one.
				new BindingSourceList(type, data).Add(element);
			}

			// certain internal data structures have to be fixed before persisting

			// see if an exo_data had been changed, e.g. moved up/down
			foreach (var group in (data as RootEntity).ServerAddressList)
			{
				// Rewrites Order from list position; addresses moved to C, A, B get Order 0, 1 and
				// 2, which the sort on the next load keeps.
				int order = 0;
				foreach (var addr in group.Addresses)
				{
					addr.Order = order++;
				}
			}

            // update the data				
            if ((element?.Dirty ?? true) || isNewElement)
			{
				if (!isNewElement)
				{
					// find edited list and rename exo_data
					var me = element as IGroup;
					// The unchanged copy supplies the old name, so the root can rename its
					// references from the old name to the new one.
					var old = (unchangedElement as IGroup)?.Name;

					if (me is ServerAddressGroup)
						(data as RootEntity).RenameServerAddressGroup(old, me?.Name);
				}

				// merge the two roots
				m_ParentNode.ApplyDataChangesToInternalDataSource(RootEntity.Subset<ServersRootEntity>(data as RootEntity));
				m_ParentNode.ApplyDataChangesToInternalDataSource(RootEntity.Subset<TargetsRootEntity>(data as RootEntity));
				m_ParentNode.ApplyDataChangesToInternalDataSource(RootEntity.Subset<MapRootEntity>(data as RootEntity));
				m_ParentNode.ApplyDataChangesToInternalDataSource(RootEntity.Subset<DpmRootEntity>(data as RootEntity));

				// show "dirty" warning overlay
				UpdateDirtyState();
			}

			// Pushes status for the saved group; for removals the element is null and
			// ApplyServerStatus returns true at once.
			this.DoAsync(() => { ApplyServerStatus(element as ServerAddressGroup); }, () =>
			{
				Cursor = DefaultCursor;

                Log.Info("New HA group added or existing one removed, force refreshing..", tag: nameof(PersistToDataSource));

                // request complete refresh of the form view
                m_ParentNode.ForceRefresh = true;
				m_ParentNode.TriggerRefreshEvent();

				ReadOnly = false;
			});
        }

		/// <summary>
		/// The timer is off while the modal editor is open, so grids behind it are not repainted or
		/// re-fetched; the finally block switches it back on at every exit, including the early
		/// returns.
		/// </summary>
		private bool OpenEditor(DataEntity group, RootEntity root, bool bIsNewGroup, bool bGreyOut = false)
		{
			Log.Trace($"OpenEditor (2): {nameof(ReadOnly)}: {ReadOnly}, {nameof(AllowModifications)}: {AllowModifications}", tag: nameof(OpenEditor));

			m_RefreshTimer.Enabled = false;
			try
			{
				if (ReadOnly || !AllowModifications)
					return false;

				if (root == null)
					return false;
				if (group == null)
				{
					if (!bIsNewGroup)
						return false;

					// A new group is created by the binding list for the server groups of the
					// root.
					group = new BindingSourceList(EntityDataType.ServerGroups, root).CreateNew() as DataEntity;
				}

				m_CurrentEditor = new GroupEditor(m_ParentNode.SnapInGlobals, EntityDataType.ServerGroups, root, bIsNewGroup? EditMode.New : EditMode.Edit, group, PersistToDataSource);
				m_CurrentEditor.GridControlCreated += (s, e) =>
				{
					// The editor's own grid gets live status the same way as the grids in the
					// view.
					HandleAsyncServerDataRetrieval(e.GridControl, (e.GridControl.DataSource as BindingSourceList)?.SourceRoot as ServerAddressGroup);
				};

				// Uses 1 when the source grid was greyed and -1 otherwise.
				m_CurrentEditor.GridControl.GridControl.GreyOutStartingLine = bGreyOut ? 1 : -1;

				return m_CurrentEditor.ShowModal();
			}
			finally
			{
				m_RefreshTimer.Enabled = true;
			}
		}

		/// <summary>
		/// Opens the editor for the group shown in a grid. A control that is not a mapping grid
		/// leaves the group null and opens the editor as a new group.
		/// </summary>
		private bool OpenEditor(DataGridView grid, RootEntity root)
		{
			Log.Trace($"OpenEditor (1): {nameof(ReadOnly)}: {ReadOnly}, {nameof(AllowModifications)}: {AllowModifications}", tag: nameof(OpenEditor));

			if (ReadOnly || !AllowModifications)
				return false;

			var mappingGrid = grid as AutoConnectMappingGridView;

			if (root == null)
				root = (mappingGrid.DataSource as BindingSourceList)?.SourceRoot as RootEntity;

			DataEntity sourceData = null;
			if (mappingGrid != null)
			{
				var s = (mappingGrid?.DataSource as BindingSourceList)?.SourceRoot;

				// The group in the grid is overwritten with a clone of itself before it is handed
				// to the editor.
				s.DeepOverwriteWith(s.Clone<ServerAddressGroup>());
				sourceData = s;
			}

			return OpenEditor(sourceData, root, sourceData == null, mappingGrid?.GreyOutStartingLine >= 0);
		}

		private DataEntity GetSelectedGroup(AutoConnectMappingGridView g)
		{
			return (g.DataSource as BindingSourceList)?.SourceRoot;
		}

		private void btnAddGroup_Click(object sender, EventArgs e)
		{
			UserInput_AddNewGroup(null);
		}

		/// <summary>
		/// Builds a caption row with the group name on the left (90 percent) and a fixed 250 px
		/// column for the mode.
		/// </summary>
		private Control CreateHighAvailCaptionControl(ServerAddressGroup grp)
		{

#pragma warning disable 618
            // Warning 618 marks an obsolete member; the int Mode is turned into the enum to get
            // its display name.
            var modeName = Helpers.GetDisplayName((ServerAddressGroupMode) Enum.ToObject(typeof(ServerAddressGroupMode), grp.Mode));
#pragma warning restore 618
			
			var table = new TableLayoutPanel
			{
				RowCount = 1, ColumnCount = 2, Margin = new Padding(0)
			};
			
			// Right-to-left flow puts the first label, the mode name, at the right edge, with the
			// caption label to its left.
			var flow = new FlowLayoutPanel
			{
				Margin = new Padding(0), Dock = DockStyle.Fill, FlowDirection = FlowDirection.RightToLeft
			};

			table.ColumnStyles.Clear();
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 90));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 250));

			// add group name field
			table.Controls.Add(
				new Label
				{
					Text = grp.Name?.Replace("&", "&&"), Font = new Font(Font.FontFamily, 10, FontStyle.Bold),
					ForeColor = Color.DimGray,
					Dock = DockStyle.Fill,
					Margin = new Padding(3)
				}, 0, 0);

			// add high avail mode
			flow.Controls.Add(new Label
			{
				Text = modeName,
				Font = new Font(Font, FontStyle.Bold),
				ForeColor = Color.DimGray,
				TextAlign = ContentAlignment.MiddleLeft,
				Margin = new Padding(3,6,3,0),
				AutoSize = true
			});

			flow.Controls.Add(new Label
			{
				Text = $"{Resources.CAPTION_HighAvailMode}",
				Font = Font,
				ForeColor = Color.DimGray,
				TextAlign = ContentAlignment.MiddleRight,
				Margin = new Padding(3,6,3,0),
				AutoSize = true
			});

			table.Controls.Add(flow, 1, 0);
			table.Dock = DockStyle.Fill;

			return table;
		}

		/// <summary>
		/// Marks the group as Pending and starts live collection. Each callback queues the grid and
		/// schedules a repaint: immediately if the last repaint was at least 2 s ago, otherwise 1 s
		/// from now. A null grid is ignored, and a null group is taken from the grid's data source.
		/// </summary>
		private void HandleAsyncServerDataRetrieval(DataGridView grid, ServerAddressGroup serverGroup)
		{
			if (grid == null)
				return;

			if (serverGroup == null)
				serverGroup = (grid.DataSource as BindingSourceList)?.SourceRoot as ServerAddressGroup;

			// mark all entries as busy
			ResetServerStatus(serverGroup);

			this.DoAsync(() =>
			{
				m_Retriever?.BeginCollectAndApplyLiveData(serverGroup, (e) =>
				{
					lock (m_GridsToRefresh)
						m_GridsToRefresh?.Add(grid);

					// Every callback rewrites the trigger, so a burst of callbacks close together
					// moves the repaint back each time.
					if ((DateTime.Now - m_LastRefresh) >= TimeSpan.FromSeconds(2))
						m_TriggerRefreshAt = DateTime.Now;
					else
						m_TriggerRefreshAt = DateTime.Now + TimeSpan.FromSeconds(1);
				});
			}, null);
		}

		private void AddServerGroup(RootEntity root, ServerAddressGroup serverGroup)
		{
			// variables
			// A DataGridView that sizes itself lays out and repaints without end on Mono; the grid
			// fills its panel anyway.
			var grid = new AutoConnectMappingGridView(m_ParentNode.SnapInGlobals)
			{
				AutoSize = Type.GetType("Mono.Runtime") == null, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false, Editable = false, Name = serverGroup.Name
			};

			// edit grid
			grid.OpenEditorFunc = () => { return OpenEditor(grid, root); };

			if (!m_ParentNode.SnapInGlobals.IsPremiumLicPresent)
				grid.GreyOutStartingLine = 1;

			if (!AllowModifications)
				grid.GreyOutStartingLine = 0;

			// collapsible group control
			var collapsible = new CollapsibleDataView
			{
				Name = serverGroup.Name,
				Collapsible = true,
				Size = new Size(700, 250),
				// Mono's scrolling panel leaves children docked Fill out of its scroll area, so the
				// groups are docked Top there (the same in an AutoSize row) and the view scrolls.
				Dock = Type.GetType("Mono.Runtime") == null ? DockStyle.Fill : DockStyle.Top,
				Padding = new Padding(0,10,0,0)
			};

			collapsible.SetMainControl(grid, true);
			collapsible.AddCaptionControl(CreateHighAvailCaptionControl(serverGroup));
			AddDefaultButtonsToCollapsibleControl(collapsible, AllowModifications, serverGroup.Name, m_ParentNode.SnapInGlobals.IsPremiumLicPresent);

			// Each group gets an AutoSize row at the next free index, so rows follow the list
			// order.
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.Controls.Add(collapsible, 0, tableLayoutPanel.Controls.Count);

			// load data in grid
			grid.ApplyDataSource(EntityDataType.Servers, serverGroup, false);

			grid.ReadOnly = true;
			// Sorting is off, so rows stay in the stored Order.
			grid.Sortable = false;

			// These handlers run after the whole table is built, so live collection starts only
			// once every grid is in place.
			DoneApplyingDataToControls += (sender, args) =>
			{
				grid.Initialized = true;
			};

			DoneApplyingDataToControls += (sender, args) =>
			{
				HandleAsyncServerDataRetrieval(grid, serverGroup);
			};

			ResettingControls += (sender, args) =>
			{
				grid.Initialized = false;
			};
		}

		#region IStatusSupervisor
		/// <summary>
		/// Allows only one wait form at a time; a second start while one is open throws
		/// InprogressException inside SafeInvoke. Start is delayed while any server in the group is
		/// still Pending, and a marquee is shown until the first task update.
		/// </summary>
		public void OnStart(ServerAddressGroup group, out bool bDelayStart)
		{
			// A local is used because C# does not allow an out parameter to be captured inside a
			// lambda.
			var bDelay = false;

			this.SafeInvoke(() =>
			{
				if (m_waitForm == null)
				{
					m_waitForm = new WaitForm{TopLevel = true};
					m_waitForm.Show(this);
				}
				else
					throw new InprogressException();	

				// Each server or group step later adds 1, so the bar fills after one step per
				// item.
				m_waitForm.MaximumProgress = group?.Items?.Count ?? 0;
				
				if (group?.Items?.Any(e => e.Status == (int)ServerStatus.Pending) == true)
				{
					bDelay = true;
					m_waitForm.TaskDescription = Resources.MESSAGE_WaitingForPrintServerStatus;
					m_waitForm.MarqueeProgress = true;
				}
            });

			bDelayStart = bDelay;
		}

		/// <summary>
		/// Closes the wait form and shows a dialog that depends on the exception type. For a
		/// UserAbortException, the return only leaves the lambda, so the node refresh below still
		/// runs.
		/// </summary>
		public void OnFinished(ServerAddressGroup group, Exception x)
		{
			this.SafeInvoke(() =>
			{
				if (m_waitForm != null)
				{
					m_waitForm.Close();
					m_waitForm.Dispose();
					m_waitForm = null;
				}

				if (x != null)
				{
					const string _unknown = "N/A";

					MessageBoxParameters param;
					if (x is CouldNotRetrieveServerListException)
					{
						param = new MessageBoxParameters
						{
							Caption = $"{Resources.MESSAGE_Caption_Error}",
							Text = string.Format($"{Resources.MESSAGE_FailedGettingServerList}", (x as CouldNotRetrieveServerListException).ServerAddress?.ServerName ?? _unknown),
							Buttons = MessageBoxButtons.OK,
							Icon = MessageBoxIcon.Error
						};
					}
					else if (x is CouldNotProcessRemappingException)
					{
						param = new MessageBoxParameters
						{
							Caption = $"{Resources.MESSAGE_Caption_Error}",
							Text = string.Format($"{Resources.MESSAGE_FailedRemappingPrinters}"
								, (x as CouldNotProcessRemappingException).RemotePeer ?? _unknown
								, (x as CouldNotProcessRemappingException).ServerAddress?.ServerName ?? _unknown
								, _unknown
                                , (x as CouldNotProcessRemappingException).InnerException?.Message ?? _unknown),
							Buttons = MessageBoxButtons.OK,
							Icon = MessageBoxIcon.Error
						};
					}
					else if (x is UserAbortException)
					{
						return;
					}

					else
					{
						param = new MessageBoxParameters
						{
							Caption = $"{Resources.MESSAGE_Caption_Error}",
							Text = x.ToString(),
							Buttons = MessageBoxButtons.OK,
							Icon = MessageBoxIcon.Error
						};
					}

					m_ParentNode.SnapInGlobals.SnapIn.Console.ShowDialog(param);
				}
			});

			m_ParentNode.TriggerRefreshEvent();
		}

		/// <summary>
		/// Returns false when no wait form is open.
		/// </summary>
		public bool ShouldCancel() => m_waitForm?.CancelRequested ?? false;

		/// <summary>
		/// Each step ends the marquee and adds 1 to the progress bar.
		/// </summary>
		public void OnCurrentTaskChanged(ServerAddress currentServer)
		{
			this.SafeInvoke(() =>
			{
				m_waitForm.MarqueeProgress = false;
				m_waitForm.TaskDescription = string.Format(Resources.MESSAGE_RemappingPrintersStatusInfo, currentServer.ServerName);
				m_waitForm.Progress++;
			}, true);
		}

		public void OnCurrentTaskChanged(ServerAddressGroup group)
		{
			this.SafeInvoke(() =>
			{
				m_waitForm.MarqueeProgress = false;
				m_waitForm.TaskDescription = string.Format(Resources.MESSAGE_RemappingHAServerGroupStatusInfo, group.Name);
				m_waitForm.Progress++;
			}, true);
		}

		/// <summary>
		/// Returns true for a null server or one that is neither failed nor suspicious; it returns
		/// false only for failed or suspicious servers.
		/// </summary>
		public bool ShouldStopAction(ServerAddress failingServer)
		{
			return failingServer == null || (failingServer.Status != (int)ServerStatus.Failed && failingServer.Status != (int)ServerStatus.Suspicious);
		}
		#endregion

		// we would like to know, when user clicks on tree or tab page
		public void OnShow()
		{
			m_ParentNode?.TriggerRefreshEvent();

			UpdateDirtyState();
		}

		/// <summary>
		/// Nothing happens on hide; the refresh timer keeps running.
		/// </summary>
		public void OnHide()
		{
		}

		/// <summary>
		/// Acts only when exactly one row is selected, and only changes menu items tagged
		/// ServerStatus.Ok. Examples: a failed server with ConnectionFailed disables Ok, a failed
		/// server with another reason keeps it enabled, and a server that has not failed keeps it
		/// enabled.
		/// </summary>
		public void HandleContextMenuItems(MenuItem sender, AutoConnectMappingGridView serverAddress)
		{
			var rows = serverAddress.SelectedRows;

			if (rows.Count != 1)
				return;

			var row = rows[0];

			var item = row.DataBoundItem as ServerAddress;

			foreach (MenuItem mi in sender.MenuItems)
			{
				if (((ServerStatus) mi.Tag) == ServerStatus.Ok)
				{
					// Ok stays available unless the server failed because it could not be reached
					// by its name or its spooler check failed. Other failure reasons still allow it.
					mi.Enabled = (item.Status != (int) ServerStatus.Failed) || (item.FailedStatusReason != (int) FailReason.ConnectionFailed &&
																				 item.FailedStatusReason != (int) FailReason.SpoolerCheck);
				}
			}
		}

		#region Dispose / Initialize Component
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		private IContainer components = null;
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				// the node outlives its view: the view's refreshes and timer end with it
				if (m_ParentNode != null)
					m_ParentNode.RefreshEvent -= m_RefreshHandler;
				// The timer is disposed here as well, so it cannot tick on a control that is
				// already disposed.
				m_RefreshTimer.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.topTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.bDescription = new System.Windows.Forms.Button();
			this.lSubDescription = new System.Windows.Forms.Label();
			this.lErrorDescription = new System.Windows.Forms.Label();
			this.btnAddGroup = new System.Windows.Forms.Button();
			this.dirtyWarningPanel = new DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls.DirtyWarningPanel();
			this.topTableLayoutPanel.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoScroll = true;
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.ColumnCount = 1;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 160);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.Padding = new System.Windows.Forms.Padding(3, 0, 0, 0);
			this.tableLayoutPanel.RowCount = 1;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 185F));
			this.tableLayoutPanel.Size = new System.Drawing.Size(797, 145);
			this.tableLayoutPanel.TabIndex = 1;
			// 
			// topTableLayoutPanel
			// 
			this.topTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.topTableLayoutPanel.ColumnCount = 2;
			this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 40F));
			this.topTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 60F));
			this.topTableLayoutPanel.Controls.Add(this.flowLayoutPanel1, 0, 0);
			this.topTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.topTableLayoutPanel.Location = new System.Drawing.Point(0, 40);
			this.topTableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.topTableLayoutPanel.Name = "topTableLayoutPanel";
			this.topTableLayoutPanel.RowCount = 1;
			this.topTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.topTableLayoutPanel.Size = new System.Drawing.Size(797, 120);
			this.topTableLayoutPanel.TabIndex = 2;
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.bDescription);
			this.flowLayoutPanel1.Controls.Add(this.lSubDescription);
			this.flowLayoutPanel1.Controls.Add(this.lErrorDescription);
			this.flowLayoutPanel1.Controls.Add(this.btnAddGroup);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(318, 120);
			this.flowLayoutPanel1.TabIndex = 1;
			// 
			// bDescription
			// 
			this.bDescription.AutoSize = true;
			this.bDescription.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.bDescription.FlatAppearance.BorderSize = 0;
			this.bDescription.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
			this.bDescription.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
			this.bDescription.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.bDescription.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
			this.bDescription.ForeColor = System.Drawing.Color.DimGray;
			this.bDescription.Image = global::DalroTo.AutoConnect.MMC.SnapIn.Resources.highAvail;
			this.bDescription.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.bDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.bDescription.Location = new System.Drawing.Point(15, 15);
			this.bDescription.Margin = new System.Windows.Forms.Padding(15, 15, 15, 0);
			this.bDescription.Name = "bDescription";
			this.bDescription.Size = new System.Drawing.Size(246, 31);
			this.bDescription.TabIndex = 10;
			this.bDescription.Text = "High Availability Mapping";
			this.bDescription.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			this.bDescription.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.bDescription.UseVisualStyleBackColor = true;
			// 
			// lSubDescription
			// 
			this.lSubDescription.AutoSize = true;
			this.lSubDescription.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.lSubDescription.ForeColor = System.Drawing.Color.DimGray;
			this.lSubDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lSubDescription.Location = new System.Drawing.Point(16, 46);
			this.lSubDescription.Margin = new System.Windows.Forms.Padding(16, 0, 3, 0);
			this.lSubDescription.Name = "lSubDescription";
			this.lSubDescription.Size = new System.Drawing.Size(29, 15);
			this.lSubDescription.TabIndex = 8;
			this.lSubDescription.Text = "N/A";
			// 
			// lErrorDescription
			// 
			this.lErrorDescription.AutoSize = true;
			this.lErrorDescription.Font = new System.Drawing.Font("Segoe UI", 9F);
			this.lErrorDescription.ForeColor = System.Drawing.Color.DimGray;
			this.lErrorDescription.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lErrorDescription.Location = new System.Drawing.Point(16, 61);
			this.lErrorDescription.Margin = new System.Windows.Forms.Padding(16, 0, 3, 0);
			this.lErrorDescription.Name = "lErrorDescription";
			this.lErrorDescription.Size = new System.Drawing.Size(29, 15);
			this.lErrorDescription.TabIndex = 11;
			this.lErrorDescription.Text = "N/A";
			// 
			// btnAddGroup
			// 
			this.btnAddGroup.AutoSize = true;
			this.btnAddGroup.FlatAppearance.BorderSize = 0;
			this.btnAddGroup.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAddGroup.Image = global::DalroTo.AutoConnect.MMC.SnapIn.Resources.add;
			this.btnAddGroup.Location = new System.Drawing.Point(16, 89);
			this.btnAddGroup.Margin = new System.Windows.Forms.Padding(16, 13, 3, 3);
			this.btnAddGroup.Name = "btnAddGroup";
			this.btnAddGroup.Size = new System.Drawing.Size(99, 23);
			this.btnAddGroup.TabIndex = 9;
			this.btnAddGroup.Text = " Create Group";
			this.btnAddGroup.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnAddGroup.UseVisualStyleBackColor = true;
			this.btnAddGroup.Click += new System.EventHandler(this.btnAddGroup_Click);
			// 
			// dirtyWarningPanel
			// 
			this.dirtyWarningPanel.DiscardButtonHandler = null;
			this.dirtyWarningPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.dirtyWarningPanel.Location = new System.Drawing.Point(0, 0);
			this.dirtyWarningPanel.Name = "dirtyWarningPanel";
			this.dirtyWarningPanel.PublishButtonHandler = null;
			this.dirtyWarningPanel.SaveAsButtonHandler = null;
			this.dirtyWarningPanel.Size = new System.Drawing.Size(797, 40);
			this.dirtyWarningPanel.TabIndex = 2;
			// 
			// HighAvailFormControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
			this.Controls.Add(this.tableLayoutPanel);
			this.Controls.Add(this.topTableLayoutPanel);
			this.Controls.Add(this.dirtyWarningPanel);
			this.Name = "HighAvailFormControl";
			this.Size = new System.Drawing.Size(797, 305);
			this.topTableLayoutPanel.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}

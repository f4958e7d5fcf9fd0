/*
 * Shows two grids, one of address range groups and one of target groups, each inside a collapsible
 * panel that carries buttons and a matching context menu. Initialize ties the control to the
 * console's form view and scope node, builds the grids, subscribes to the node's refresh event and
 * starts an asynchronous load. RetrieveDataSourceFromOwnerAndApply reads the root entity in the
 * background, sorts each group's addresses, then binds both grids and reapplies their filters.
 * Add, edit and copy open a modal group editor that is handed PersistToDataSource as its callback,
 * while remove and resync call PersistToDataSource directly. PersistToDataSource pushes the root's
 * subsets into the node and triggers the refresh that reloads the grids. The ReadOnly flag blocks
 * the editor while a load or a save is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Filters.Comparers;
using DalroTo.AutoConnect.MMC.Data.Tools;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using DalroTo.MMC.CoreUI.UserControls;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.UserControls.Constants;
using DalroTo.MMC.CoreUI.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    public partial class GroupsFormControl : BaseFormControl, Microsoft.ManagementConsole.IFormViewControl, IStateChangeNotifyable
    {
        private GroupsFormFormView parentView_;
        /// <summary>
        /// Scope node cast in Initialize. Every method except Initialize and OnShow dereferences it
        /// without a check, so the control expects a GroupsNode scope node.
        /// </summary>
        private GroupsNode parentNode_;
        /// <summary>
        /// The exact delegate that was subscribed to the node's RefreshEvent, kept so that Dispose
        /// can unsubscribe it; a new lambda written there would not match and would not be removed.
        /// </summary>
        private EventHandler refreshHandler_;
        private AutoConnectFilterableGridView gridIp_;                      // contains ip-address-groups
        private AutoConnectFilterableGridView gridTargets_;              // contains target-groups
        /// <summary>
        /// Written by the background part of RetrieveDataSourceFromOwnerAndApply and read by the
        /// editor, remove and resync paths. It stays null until the first load finishes.
        /// </summary>
        private RootEntity rootData_ = null;
        /// <summary>
        /// Guards only the check-and-clear of Enabled in UserInput_ResyncGroup, which turns the
        /// control's Enabled state into a busy flag.
        /// </summary>
        private Object busyLockObject_ = new Object();
        /// <summary>
        /// True while data loads or is being saved; OpenEditor refuses to open the editor while it
        /// is set.
        /// </summary>
        bool ReadOnly { get; set; }
        /// <summary>
        /// Taken from the database's writeability in Initialize. When false, no edit buttons or
        /// menu items are added and the editor never opens.
        /// </summary>
        bool AllowModifications { get; set; }

        public GroupsFormControl()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
            Font = MappingGridViewConstants.DefaultFont;

            ReadOnly = false;

            // setup user input handling delegates
            dirtyWarningPanel.DiscardButtonHandler =
                () => UserInput_DiscardConfig(null);
            dirtyWarningPanel.PublishButtonHandler =
                () => UserInput_PersistConfig(null);
            dirtyWarningPanel.SaveAsButtonHandler =
                () => UserInput_ExportConfig(null);
            // The panel starts hidden. Assigning it to DirtyWarningControl hands it to the base
            // class, and the three handlers above route its buttons back to this control's
            // discard, persist and export inputs.
            dirtyWarningPanel.Visible = false;
            DirtyWarningControl = dirtyWarningPanel;
        }

        /// <summary>
        /// Called with the form view once the control has been constructed. The grids have to exist
        /// before AddDefaultButtonsToCollapsibleControl runs, because that method reads each
        /// panel's MainControl and uses the grid's Name inside the button names.
        /// </summary>
        public void Initialize(Microsoft.ManagementConsole.FormView view)
        {
            parentView_ = view as GroupsFormFormView;
            parentNode_ = view.ScopeNode as GroupsNode;
            // Null-safe: with no GroupsNode, or when the node's parent is not a MainNode,
            // ParentNode is null.
            ParentNode = parentNode_?.Parent as MainNode;

            // setup controls and add them to the container
            collapseIp.SetMainControl(gridIp_ = new AutoConnectFilterableGridView
                    {
                        FilterProperty = new FilterProperty
                        {
                            HintText = $"{Resources.CUEBANNER_Mapping_Textbox_Filter}",
                            PropertyName = "*"
                        },
                        Name = "{F7D43A52-10FA-45AD-80D6-A18852FD8277}"
                    }, true);
            // The lambda reads rootData_ at click time, not at setup. Before the first load it
            // passes null, and OpenEditor then falls back to the grid's binding source root.
            gridIp_.GridControl.OpenEditorFunc = () => OpenEditor(gridIp_.GridControl, EntityDataType.AddressGroups, rootData_);
            gridIp_.GridControl.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridIp_.GridControl.MultiSelect = true;
            // Cells are never edited in place; every change goes through the group editor.
            gridIp_.GridControl.Editable = false;

            collapseTargets.SetMainControl(gridTargets_ = new AutoConnectFilterableGridView
                    {
                        FilterProperty = new FilterProperty
                        {
                            HintText = $"{Resources.CUEBANNER_Mapping_Textbox_Filter}",
                            PropertyName = "*"
                        },
                        Name = "{2EBED629-5373-4DEC-A6AD-C11C3290387A}"
                    }, true);
            gridTargets_.GridControl.OpenEditorFunc = () => OpenEditor(gridTargets_.GridControl, EntityDataType.TargetGroups, rootData_);
            gridTargets_.GridControl.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridTargets_.GridControl.MultiSelect = true;
            gridTargets_.GridControl.Editable = false;

            // setup caption controls
            collapseIp.AddCaptionControl(
                CollapsibleDataView.CreateDefaultCaptionControl(Font, $"{(parentNode_?.IpGroupsType).GetDisplayName()}"),
                false);
            collapseTargets.AddCaptionControl(
                CollapsibleDataView.CreateDefaultCaptionControl(Font, $"{(parentNode_?.TargetGroupsType).GetDisplayName()}"),
                false);

            // With no GroupsNode the control defaults to allowing modifications.
            AllowModifications = parentNode_?.SnapInGlobals.IsDatabaseWriteable ?? true;

            // setup button functions
            AddDefaultButtonsToCollapsibleControl(collapseIp, AllowModifications);
            AddDefaultButtonsToCollapsibleControl(collapseTargets, AllowModifications);

            #region Event handling

            // Clicks re-evaluate the selection count to switch the Add, Edit and Copy controls on
            // or off; see OnGridIpClick.
            gridIp_.GridControl.Click += (sender, args) => OnGridIpClick(args);
            gridTargets_.GridControl.Click += (sender, args) => OnGridTargetClick(args);

            #endregion

            // Without a node nothing subscribes and no data is loaded, so the grids stay empty.
            if (parentNode_ != null)
            {
                // Refresh on restore
                parentNode_.RefreshEvent += refreshHandler_ = (sender, args) => OnRefresh(args);

                // Returns before the data arrives; the grids are filled by the completion
                // delegate.
                RetrieveDataSourceFromOwnerAndApply();

                if (!AllowModifications)
                {
                    // With a database that is not writeable, both grids get GreyOutStartingLine 0,
                    // which is the first row index.
                    gridIp_.GridControl.GreyOutStartingLine = 0;
                    gridTargets_.GridControl.GreyOutStartingLine = 0;
                }
            }
        }

        /// <summary>
        /// Saves a change and reloads the view. It is the editor's callback and is also called
        /// after a removal or a resync, which pass only the type and the root. The steps are: mark
        /// the grids uninitialized, block input, add a new element, renumber address orders, carry
        /// a renamed group over, apply four subsets of the root to the node, then refresh. The
        /// dirty state is updated last.
        /// </summary>
        void PersistToDataSource(EntityDataType type, DataEntity data, DataEntity element = null, DataEntity unchangedElement = null, bool isNewElement = false)
        {
            gridIp_.GridControl.Initialized = false;
            gridTargets_.GridControl.Initialized = false;
            Invalidate();
            Cursor = Cursors.WaitCursor;
            ReadOnly = true;

            if (isNewElement)
            {
                // The new element is added through a BindingSourceList built over data for the
                // given type; the list itself is not kept.
                var bindingSourceList = new BindingSourceList(type, data);
                bindingSourceList.Add(element);
            }

            //Make sure all order numbers are formatted correctly:
            //order count starts with 0 for addresses and targets, with no overlapping between different groups
            foreach (var addressRangeGroup in ((RootEntity)data).AddressRangeList)
            {
                // The counter restarts for each group. Group A with orders 3, 7 and 9 becomes 0, 1
                // and 2, and group B with orders 5 and 2 becomes 0 and 1, both in list order.
                int i = 0;
                foreach (var addressRange in addressRangeGroup.Addresses)
                {
                    addressRange.Order = i++;
                }
            }

            if (!isNewElement)
            {
                if (element is TargetGroup)
                {
                    // Only edits rename; the old name comes from the unchanged copy and the new
                    // name from the edited element. When element is null, as it is after a removal
                    // or a resync, neither branch runs.
                    GroupTools.RenameTargetGroup(data as RootEntity, (unchangedElement as IGroup)?.Name, (element as IGroup)?.Name);
                }
                else if (element is AddressRangeGroup)
                {
                    GroupTools.RenameAddressRangeGroup(data as RootEntity, (unchangedElement as IGroup)?.Name, (element as IGroup)?.Name);
                }
            }

            // apply the changes to the internal data source of this node
            parentNode_.ApplyDataChangesToInternalDataSource(RootEntity.Subset<AddressesRootEntity>(data as RootEntity));
            parentNode_.ApplyDataChangesToInternalDataSource(RootEntity.Subset<TargetsRootEntity>(data as RootEntity));
            parentNode_.ApplyDataChangesToInternalDataSource(RootEntity.Subset<MapRootEntity>(data as RootEntity));
            parentNode_.ApplyDataChangesToInternalDataSource(RootEntity.Subset<DpmRootEntity>(data as RootEntity));

            // ForceRefresh is set before the refresh event fires, and this control's OnRefresh
            // handler then reloads the grids from the node.
            parentNode_.ForceRefresh = true;
            UserInput_Refresh(null);

            Cursor = DefaultCursor;
            ReadOnly = false;

            // Runs after the subsets are applied, so the dirty warning reflects the change just
            // made.
            UpdateDirtyState();
        }

        /// <summary>
        /// Opens the modal group editor. A null group opens only when bIsNewGroup is set, in which
        /// case a fresh entity is created from a BindingSourceList of the given type. A null root
        /// ends the call with false. The result is whatever GroupEditor.ShowModal returns, with
        /// PersistToDataSource passed as the save step.
        /// </summary>
        bool OpenEditor(DataEntity group, EntityDataType type, RootEntity root, bool bIsNewGroup)
        {
            if (ReadOnly || !AllowModifications)
            {
                return false;
            }

            if(group == null)
            {
                if (!bIsNewGroup) return false;

                // The new entity comes from the list's CreateNew for the type over the given root.
                var bindingSourceList = new BindingSourceList(type, root);
                group = bindingSourceList.CreateNew() as DataEntity;
            }

            if(root == null)
            {
                return false;
            }

            return GroupEditor.ShowModal(parentNode_.SnapInGlobals, type, root, bIsNewGroup ? EditMode.New : EditMode.Edit, group, PersistToDataSource);
        }

        /// <summary>
        /// Grid-based entry point, used through OpenEditorFunc and by Add. A selected row means
        /// edit; no selection, or a null grid, means new. For example, Add passes a null grid, so
        /// group stays null and the call becomes OpenEditor(null, type, rootData_, true), which
        /// opens a New editor.
        /// </summary>
        bool OpenEditor(DataGridView grid, EntityDataType type, RootEntity root)
        {
            if (ReadOnly || !AllowModifications)
            {
                return false;
            }

            // A null grid, or one that is not an AutoConnectMappingGridView, yields null here, so
            // neither the root fallback nor the selection is read.
            var autoConnectMappingGridView = grid as AutoConnectMappingGridView;

            // Try to get the root data from the datasource, if it is null
            if (root == null && autoConnectMappingGridView != null)
            {
                // Lets the editor work before rootData_ has been loaded, using the root the grid's
                // binding source was built on.
                root = (autoConnectMappingGridView.DataSource as BindingSourceList)?.SourceRoot as RootEntity;
            }

            // Get the selected item from the gridview
            DataEntity group = null;

            if (autoConnectMappingGridView != null)
            {
                group = GetSelectedGroup(autoConnectMappingGridView);
            }

            return OpenEditor(group, type, root, group == null);
        }

        /// <summary>
        /// Only the first entry of SelectedRows counts; the other rows of a multi-row selection are
        /// ignored. Returns null when nothing is selected or the row is not bound to a DataEntity.
        /// </summary>
        DataEntity GetSelectedGroup(AutoConnectMappingGridView g)
        {
            DataEntity group = g.SelectedRows.Cast<DataGridViewRow>().FirstOrDefault()?.DataBoundItem as DataEntity;

            // resolve referencing element to group element
            if (group != null)
            {
                // Looks the row item up in the node's current data instance, so the editor gets
                // that entity rather than the grid's bound object.
                group = group.Find(parentNode_.DataGetter.Instance);
            }
            return group;
        }        

        /// <summary>
        /// Maps the sender of a button or context menu item to its AutoConnectMappingGridView. A
        /// button walks up its parents to the enclosing CollapsibleDataView and takes that panel's
        /// MainControl. A menu item takes its menu's SourceControl, either the grid itself or a
        /// panel's MainControl. A filterable wrapper is then unwrapped to its GridControl. Anything
        /// else yields null, and Edit, Remove and Copy use the result without a null check.
        /// </summary>
        private static AutoConnectMappingGridView GetCorrespondingGrid(object btn)
        {
            Control parent=null;
            //check if button or contextmenu was clicked
            if (btn is Control)
            {
                //Get corresponding topmost control
                Control testCtrl = (btn as Control)?.Parent;
                // Stops at the first CollapsibleDataView ancestor; when there is none the loop
                // ends at null and the method returns null.
                while (testCtrl != null && !(testCtrl is CollapsibleDataView))
                {
                    testCtrl = testCtrl.Parent;
                }
                parent = (testCtrl as CollapsibleDataView)?.MainControl;
            }
            else if(btn is MenuItem)
            {
                //get owner control of the context menu
                
                ContextMenu ctxMenu = (btn as MenuItem)?.Parent as ContextMenu;
                Control srcCtrl = ctxMenu?.SourceControl as AutoConnectMappingGridView;
                if (srcCtrl == null)
                {
                    srcCtrl = (ctxMenu?.SourceControl as CollapsibleDataView)?.MainControl;
                }
                parent = srcCtrl;
            }

            //get main gridcontrol
            var mappingView = parent as AutoConnectMappingGridView;
            // A mapping grid is used as it is; a filterable wrapper is replaced by its inner grid.
            if (!(parent is AutoConnectMappingGridView))
            {
                var filtered = parent as AutoConnectFilterableGridView;
                if (!(parent is AutoConnectFilterableGridView))
                {
                    return null;
                }
                mappingView = filtered.GridControl;
            }
            return mappingView;
        }

        /// <summary>
        /// Fires the node's refresh event. This control reaches OnRefresh through refreshHandler_
        /// and reloads both grids.
        /// </summary>
        public override void UserInput_Refresh(object btn)
        {
            parentNode_.TriggerRefreshEvent();
        }

        /// <summary>
        /// Builds the bullet list for the "group in use" message. It lists at most one map line and
        /// one DPM line, however many references there are. Types are compared exactly, so
        /// subclasses do not match, and other reference types add nothing. Three map references
        /// plus one DPM reference give "\n • MAP text\n • DPM text\n".
        /// </summary>
        private static string GenerateHumanReadableList(IEnumerable<DataEntity> list)
        {
            var bMapFlag = false;
            var bDpmFlag = false;
            var humanReadableList = new StringBuilder();
            foreach (var entity in list)
            {
                if (typeof(MatchingMapAdditionalPrinters) == entity.GetType() && !bMapFlag)
                {
                    humanReadableList.Append($"\n • {Resources.LINKTEXT_MAP}");
                    bMapFlag = true;
                }
                if (typeof(MatchingDynamicPrinterMatrix) == entity.GetType() && !bDpmFlag)
                {
                    humanReadableList.Append($"\n • {Resources.LINKTEXT_DPM}");
                    bDpmFlag = true;
                }
            }
            humanReadableList.Append("\n");
            return humanReadableList.ToString();
        }

        private void ShowUserMessageNoGroupSelected()
        {
            parentNode_.SnapInGlobals.SnapIn.Console.ShowDialog(new Microsoft.ManagementConsole.Advanced.MessageBoxParameters
            {
                Buttons = MessageBoxButtons.OK,
                Caption = $"{Resources.MESSAGE_Caption_Info}",
                Text = Resources.MESSAGE_Groups_NoSelection,
                Icon = MessageBoxIcon.Asterisk
            });
        }

        /// <summary>
        /// Deletes the selected groups after confirmation, unless any of them is still referenced.
        /// Rows are collected from the selected cells and deduplicated, so a row with several
        /// selected cells counts once. selectedGroups is a deferred query, so each use below
        /// re-reads the grid's current selection.
        /// </summary>
        private void UserInput_RemoveGroup(object btn)
        {
            var g = GetCorrespondingGrid(btn);

            // prevent any changes to the grids, group lists and related things
            g.ReadOnly = true;

            // grab existing datasource
            var data = g.DataSource as BindingSourceList;

            // use dataGridView selected rows
            var selectedGroups = g.SelectedCells.Cast<DataGridViewCell>()
                .Select(x => x.OwningRow.DataBoundItem).Distinct();

            // ignore empty or non selected cells
            var firstChild = selectedGroups.FirstOrDefault();
            // Nothing selected, or only unbound cells: shows a message and unlocks the grid.
            if (firstChild == null)
            {
                ShowUserMessageNoGroupSelected();
                g.ReadOnly = false;
                return;
            }

            // check for references
            var groupName = string.Empty;
            IEnumerable<DataEntity> referenceList = null;
            // The type of the first selected item decides which names are listed; the references
            // of every selected group are looked up, and the groups in use are the ones named.
            if (firstChild is AddressRangeGroup)
            {
                groupName = string.Join(", ", selectedGroups.OfType<AddressRangeGroup>().Select(e => e.Name).ToArray());
            }
            else if (firstChild is TargetGroup)
            {
                groupName = string.Join(", ", selectedGroups.OfType<TargetGroup>().Select(e => e.Name).ToArray());
            }
            // Every IGroup that is not an AddressRangeGroup is looked up as a target group. Only
            // groups that have at least one reference are kept.
            var usedGroups = selectedGroups.OfType<IGroup>()
                .Select(e => new { e.Name, References = (e is AddressRangeGroup a ? GroupTools.GetReferencesToAddressRangeGroup(rootData_, a) : GroupTools.GetReferencesToTargetGroup(rootData_, e as TargetGroup)).ToList() })
                .Where(e => e.References.Any()).ToList();
            referenceList = usedGroups.SelectMany(e => e.References).ToList();
            var usedGroupName = string.Join(", ", usedGroups.Select(e => e.Name));

            // search for references and allow removal if none were found
            if (referenceList != null && referenceList.Any())
            {
                // Literal backslash-n sequences in the resource text become real line breaks. The
                // format receives the names of the groups in use and the bullet list. With group A
                // unused and group B used by a map entry, the message names B and lists the map
                // line, and neither group is removed.
                var msgTxt = string.Format(Resources.MESSAGE_RemoveAnyGroup.Replace("\\n", "\n"), usedGroupName, GenerateHumanReadableList(referenceList));
                parentNode_.SnapInGlobals.SnapIn.Console.ShowDialog(new Microsoft.ManagementConsole.Advanced.MessageBoxParameters
                {
                    Buttons = MessageBoxButtons.OK,
                    Caption = $"{Resources.MESSAGE_Caption_Info}",
                    Text = msgTxt,
                    Icon = MessageBoxIcon.Asterisk
                });
            }
            else
            {
                // Reached only when no selected group is referenced. The question lists the names
                // built above, from the first item's type.
                if (DialogResult.Yes == parentNode_.SnapInGlobals.SnapIn.Console.ShowDialog(new Microsoft.ManagementConsole.Advanced.MessageBoxParameters
                {
                    Buttons = MessageBoxButtons.YesNo,
                    Caption = $"{Resources.MESSAGE_Caption_Question}",
                    Text = string.Format(Resources.MESSAGE_ShouldEntityBeDeleted, groupName),
                    Icon = MessageBoxIcon.Question
                }))
                {
                    // finally mark as "to be removed"
                    selectedGroups.ForEachReversed(x => data?.Remove(x));
                    // The grid is unlocked before the save because PersistToDataSource reloads it.
                    g.ReadOnly = false;

                    // Passing the Generic type with no element means that neither the new-element
                    // add nor a rename runs; only the renumbering, the subset apply and the
                    // refresh happen.
                    PersistToDataSource(EntityDataType.Generic, rootData_);
                }
            }
            // groups in use, or kept by No, leave the grid as it was
            g.ReadOnly = false;
        }

        /// <summary>
        /// Editing needs at least one selected row, counted from SelectedRows rather than cells.
        /// The refresh runs afterwards whatever the editor returned.
        /// </summary>
        private void UserInput_EditGroup(object btn)
        {
            AutoConnectMappingGridView g = GetCorrespondingGrid(btn);

            if (g.SelectedRows.Count > 0)
            {
                // Runs the OpenEditorFunc set in Initialize, which edits the first selected group.
                g.OpenEditorFunc?.Invoke();
                UserInput_Refresh(btn);
                return;
            }

            ShowUserMessageNoGroupSelected();
        }

        /// <summary>
        /// Duplicates the first selected group and opens it in the editor as a new group.
        /// </summary>
        private void UserInput_CopyGroup(object btn)
        {
            var g = GetCorrespondingGrid(btn);
            var group = GetSelectedGroup(g);
            if (group != null)
            {
                DataEntity copiedGroup = null;
                // The grid's EntityDataType picks the type to deserialize into; any other type
                // leaves copiedGroup null, and nothing happens without any message.
                if (g.EntityDataType == EntityDataType.AddressGroups)
                {
                    // Perform deep copy of group, include group memebers
                    copiedGroup = DataEntity.Deserialize<AddressRangeGroup>(group.SerializeDeep());
                }
                else if (g.EntityDataType == EntityDataType.TargetGroups)
                {
                    // Perform deep copy of group, include group memebers
                    copiedGroup = DataEntity.Deserialize<TargetGroup>(group.SerializeDeep());
                }

                // New identifiers for the copy and for its members keep it from sharing identities
                // with the original.
                if (copiedGroup != null)
                {
                    // Generate identifier for the copied group and all its children
                    DataEntityReferences.GenerateIdentifier(copiedGroup as IIdentityEntity);
                    DataEntityReferences.GenerateIdentifiers(copiedGroup as IGroup);

                    // With a non-null group and bIsNewGroup set, OpenEditor skips CreateNew and
                    // opens the copy in New mode.
                    OpenEditor(copiedGroup, g.EntityDataType, rootData_, true);
                }
            }
            else
            {
                ShowUserMessageNoGroupSelected();
            }
        }

        /// <summary>
        /// Any grid other than the address grid, including a null result, is treated as the target
        /// grid.
        /// </summary>
        private void UserInput_AddNewGroup(object btn)
        {
            //seperate user input for address groups and target groups
            var g = GetCorrespondingGrid(btn);
            if(g == gridIp_.GridControl)
            {
                // Three arguments bind to the DataGridView overload with a null grid, which opens
                // a New editor. It returns false when rootData_ is still null.
                OpenEditor(null, EntityDataType.AddressGroups, rootData_);

            }
            else
            {
                OpenEditor(null, EntityDataType.TargetGroups, rootData_);
            }   
        }

        /// <summary>
        /// Only the target grid supports resync; a call from the address grid does nothing. Enabled
        /// is cleared under the lock, so a second call made while a resync is running returns at
        /// once.
        /// </summary>
        private void UserInput_ResyncGroup(object btn)
        {
            var grid = GetCorrespondingGrid(btn);
            if (grid == gridTargets_.GridControl)
            {
                lock (busyLockObject_)
                {
                    if (Enabled)
                        Enabled = false;
                    else return;
                }

                grid.ReadOnly = true;

                // use datagridview rows, read here on the UI thread
                var selectedGroups = grid.SelectedCells.Cast<DataGridViewCell>()
                    .Select(x => x.OwningRow.DataBoundItem).Distinct().ToList();

                // The rows are materialized with ToList, so the background delegate works on this
                // fixed list rather than on the grid.
                if(selectedGroups.Count() > 0)
                {
                    var filePath = string.Empty;

                    var resyncForm = new WaitForm()
                    {
                        TopLevel = true,
                        TaskDescription = Resources.MESSAGE_ResyncingGroups,
                        MarqueeProgress = true
                    };
                    // Shown modeless with this control as its owner, so the cancel state can be
                    // polled while the work runs.
                    resyncForm.Show(this);
                    this.DoAsync(() =>
                    {
                        try
                        {
                            // The delegate passed in lets the resync stop once the wait form
                            // reports a cancel. On an exception the error is logged and filePath
                            // stays empty.
                            filePath = rootData_.ResyncCommentAndLocationForTargetGroups(selectedGroups.Cast<TargetGroup>(), () => resyncForm.CancelRequested);
                        }
                        catch (Exception ex)
                        {
                            Log.Err(ex);
                        }
                    },
                    () =>
                    {
                        // Completion delegate: unlocks the grid, saves through PersistToDataSource
                        // and then reports.
                        grid.ReadOnly = false;
                        PersistToDataSource(EntityDataType.Generic, rootData_);

                        // CancelRequested is read before the form is closed and disposed on the
                        // next lines. Either message gets filePath as its format argument.
                        var completeMessage = string.Format(resyncForm.CancelRequested ? Resources.MESSAGE_SyncingGroupsCanceled : Resources.MESSAGE_SyncingGroupsCompleted, filePath);
                        resyncForm.Close();
                        resyncForm.Dispose();
                        
                        Enabled = true;

                        parentNode_.SnapInGlobals.SnapIn.Console.ShowDialog(new Microsoft.ManagementConsole.Advanced.MessageBoxParameters
                        {
                            Buttons = MessageBoxButtons.OK,
                            Caption = $"{Resources.MESSAGE_Caption_Info}",
                            Text = completeMessage,
                            Icon = MessageBoxIcon.Asterisk
                        });
                    });
                }
                else
                {
                    // Undoes both locks taken above before showing the no-selection message.
                    grid.ReadOnly = false;
                    Enabled = true;
                    ShowUserMessageNoGroupSelected();
                }
            }
        }

        /// <summary>
        /// Passes the sender cast to Button; a null func makes the click do nothing.
        /// </summary>
        void HandleUserInput(Button btn, OneParamFunc<Button> func)
        {
            btn.Click += (sender, args) => { func?.Invoke(sender as Button); };
        }

        /// <summary>
        /// A null func, as used for the separator, makes the item inert.
        /// </summary>
        void HandleContextMenuInput(MenuItem mi, OneParamFunc<object> func)
        {
            mi.Click += (sender, args) => { func?.Invoke(sender); };
        }

        /// <summary>
        /// Joins the grid name and the button identifier with a backslash. Parent "P" and base "B"
        /// give "P\B", so the same button identifiers stay distinct between the two panels.
        /// </summary>
        string GenerateButtonName(string baseName, string parentControlName)
        {
            return $"{parentControlName}\\{baseName}";
        }

        /// <summary>
        /// Attaches known default control-buttons to the given panel
        /// </summary>
        /// <param name="source">Panel instance</param>
        /// <param name="bAllowModifications">Are the filters writeable or readonly</param>
        void AddDefaultButtonsToCollapsibleControl(CollapsibleDataView source, bool bAllowModifications)
        {
            // The menu is created for every panel but attached only when the panel's main control
            // is a filterable grid.
            var c = new ContextMenu();

            // This control will not have any classbinding - no namechanges: its ok to hardcode names
            var filterableGrid = source.MainControl as AutoConnectFilterableGridView;
            if (filterableGrid != null)
            {

                filterableGrid.GridControl.ContextMenu = c;

                if (bAllowModifications)
                {
                    #region Targets only, self service
                    // Matches the panel's designer Name, so the self-service checkbox appears only
                    // on the targets panel.
                    if (source.Name == "collapseTargets")
                    {
                        AutoConnectSettingsTools.GetAutoConnectConfigurationFilePath(parentNode_.SnapInGlobals.DataSource);

                        // Check if self service is enabled
                        var isPrintMarketEnabled = Convert.ToBoolean(parentNode_.SnapInGlobals.DataSource.GetValue("PrinterSelfService", ClassType.Default) ?? false);

                        // Created every time, but added to the panel only when self-service is
                        // enabled; otherwise it stays hidden and unattached.
                        var newCheckbox = new CheckBox();
                        if (isPrintMarketEnabled)
                        {
                            newCheckbox.Text = Resources.CHECKBOX_ShowinPrnSelfSrv;
                            newCheckbox.Checked = true;
                            // Fixed position inside the targets panel, brought to the front so
                            // that it stays above the panel's other children.
                            newCheckbox.Left = 15;
                            newCheckbox.Top = 65;
                            newCheckbox.AutoSize = true;
                            newCheckbox.Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold);
                            newCheckbox.BackColor = System.Drawing.SystemColors.Control;
                            collapseTargets.Controls.Add(newCheckbox);
                            newCheckbox.BringToFront();
                            newCheckbox.Checked = true;
                            newCheckbox.Visible = true;

                            newCheckbox.Click += (s, ea) => { OnSelfServiceCheckboxClick((CheckBox)s, ea); };
                            // Run once at creation, without a click: the box shows the stored
                            // value, and a missing value is created as 1.
                            OnSelfServiceCheckboxClick(newCheckbox, null);
                        }
                        else
                        {
                            newCheckbox.Visible = false;
                        }
                    }
                    #endregion
                }

            }

            // add known default control-buttons
            if (bAllowModifications)
            {
                // Button order is Add, Edit, Copy, Remove, then Sync for targets only, then
                // Refresh. OnGridIpClick and OnGridTargetClick switch indexes 0 to 2 by position.
                // The context menu below must keep the same order.
                HandleUserInput(source.AddButton(GenerateButtonName("{475CA8C5-23B0-4F88-84AC-1B513082D913}", filterableGrid.Name), $"{Resources.CONTEXT_Group_Add}", Font, null),
                    UserInput_AddNewGroup);

                HandleUserInput(source.AddButton(GenerateButtonName("{493A2565-8617-4248-9AD7-18823E9CC194}", filterableGrid.Name), $"{Resources.CONTEXT_Group_Edit}", Font, null),
                    UserInput_EditGroup);

                HandleUserInput(source.AddButton(GenerateButtonName("{5095C6F1-5823-4BAD-AA70-2AE47A21A3D9}", filterableGrid.Name), $"{Resources.CONTEXT_Group_Copy}", Font, null),
                    UserInput_CopyGroup);

                HandleUserInput(source.AddButton(GenerateButtonName("{2F41D8E9-8BC1-41BF-8071-870165608827}", filterableGrid.Name), $"{Resources.CONTEXT_Group_Remove}", Font, null),
                    UserInput_RemoveGroup);

                if (source.Name == "collapseTargets")
                {
                    HandleUserInput(source.AddButton(GenerateButtonName("{F63A7CB6-2EBA-47F9-831C-D66F17A39C02}", filterableGrid.Name), $"{Resources.CONTEXT_Group_Sync}", Font, null),
                        UserInput_ResyncGroup);
                }
            }

            // Refresh is added whatever the write state. Without modifications it is the only
            // button, sitting at index 0, which is why the click handlers touch indexes 0 to 2
            // only when AllowModifications is set.
            HandleUserInput(source.AddButton(GenerateButtonName("{0ABDC63C-1A72-48A7-BA8A-D01B7E48DB87}", filterableGrid.Name), $"{Resources.CONTEXT_Edit_Refresh}", Font, null),
                    UserInput_Refresh);


            // Add ContextMenuStrip to the grid
            if (bAllowModifications)
            {
                // Menu order is Add, Edit, Copy, Remove, Sync on the targets panel only, a
                // separator, then Refresh. Indexes 0 to 2 are the items the click handlers switch.
                HandleContextMenuInput(c.MenuItems.Add($"{Resources.CONTEXT_Group_Add}"),
                    UserInput_AddNewGroup);
                
                HandleContextMenuInput(c.MenuItems.Add($"{Resources.CONTEXT_Group_Edit}"),
                    UserInput_EditGroup);

                HandleContextMenuInput(c.MenuItems.Add($"{Resources.CONTEXT_Group_Copy}"),
                    UserInput_CopyGroup);

                HandleContextMenuInput(c.MenuItems.Add($"{Resources.CONTEXT_Group_Remove}"),
                    UserInput_RemoveGroup);

                if (source.Name == "collapseTargets")
                {
                    HandleContextMenuInput(c.MenuItems.Add($"{Resources.CONTEXT_Group_Sync}"),
                        UserInput_ResyncGroup);
                }
                // seperator
                HandleContextMenuInput(c.MenuItems.Add("-"), null);
            }

            // Added for read-only panels too, where it is the only menu item.
            HandleContextMenuInput(c.MenuItems.Add($"{Resources.CONTEXT_Edit_Refresh}"),
                UserInput_Refresh);
        }

        /// <summary>
        /// Reloads the grids when the node raises RefreshEvent. ReadOnly is cleared as soon as the
        /// load has been started, while the completion delegate clears it again.
        /// </summary>
        void OnRefresh(EventArgs args)
        {
            RetrieveDataSourceFromOwnerAndApply();
            ReadOnly = false;
        }

        /// <summary>
        /// Two or more selected rows disable Add, Edit and Copy, at indexes 0 to 2 of both the
        /// buttons and the menu; Remove and Sync stay active. A selection of zero or one row
        /// re-enables them. Only grid clicks run this, not keyboard selection changes.
        /// </summary>
        void OnGridTargetClick(EventArgs args)
        {
            if (gridTargets_.GridControl.SelectedRows.Count > 1)
            {
                if (AllowModifications)
                {
                    // Disable edit function
                    collapseTargets.Buttons[0].Enabled = false;
                    collapseTargets.Buttons[1].Enabled = false;
                    collapseTargets.Buttons[2].Enabled = false;

                    // Disable context menu
                    gridTargets_.GridControl.ContextMenu.MenuItems[0].Enabled = false;
                    gridTargets_.GridControl.ContextMenu.MenuItems[1].Enabled = false;
                    gridTargets_.GridControl.ContextMenu.MenuItems[2].Enabled = false;
                }
            }
            else
            {
                // Enable edit function
                if (AllowModifications)
                {
                    collapseTargets.Buttons[0].Enabled = true;
                    collapseTargets.Buttons[1].Enabled = true;
                    collapseTargets.Buttons[2].Enabled = true;

                    // Enable context menu
                    gridTargets_.GridControl.ContextMenu.MenuItems[0].Enabled = true;
                    gridTargets_.GridControl.ContextMenu.MenuItems[1].Enabled = true;
                    gridTargets_.GridControl.ContextMenu.MenuItems[2].Enabled = true;
                }
            }
        }

        /// <summary>
        /// Same rule as OnGridTargetClick, applied to the address panel's buttons and menu.
        /// </summary>
        void OnGridIpClick(EventArgs args)
        {
            if (gridIp_.GridControl.SelectedRows.Count > 1)
            {
                if (AllowModifications)
                {
                    // Disable edit function
                    collapseIp.Buttons[0].Enabled = false;
                    collapseIp.Buttons[1].Enabled = false;
                    collapseIp.Buttons[2].Enabled = false;

                    // Disable context menu
                    gridIp_.GridControl.ContextMenu.MenuItems[0].Enabled = false;
                    gridIp_.GridControl.ContextMenu.MenuItems[1].Enabled = false;
                    gridIp_.GridControl.ContextMenu.MenuItems[2].Enabled = false;
                }
            }
            else
            {
                // Enable edit function
                if (AllowModifications)
                {
                    collapseIp.Buttons[0].Enabled = true;
                    collapseIp.Buttons[1].Enabled = true;
                    collapseIp.Buttons[2].Enabled = true;

                    // Enable context menu
                    gridIp_.GridControl.ContextMenu.MenuItems[0].Enabled = true;
                    gridIp_.GridControl.ContextMenu.MenuItems[1].Enabled = true;
                    gridIp_.GridControl.ContextMenu.MenuItems[2].Enabled = true;
                }
            }
        }

        /// <summary>
        /// Mirrors the checkbox into the server's registry through WMI registry methods. A write
        /// happens only when the stored DWORD disagrees: checked with 0 writes 1, unchecked with 1
        /// writes 0. Any other stored value is left as it is. Without a click (args null) the box
        /// takes the stored value instead.
        /// </summary>
        void OnSelfServiceCheckboxClick(CheckBox sender, EventArgs args)
        {
            // Arguments for the registry read: hive, subkey and value name. The same dictionary
            // later receives uValue for the write, so the write targets the same value.
            var kOp = new Dictionary<string, object>{
                { "hDefKey", 0x80000002u }, // HKEY_LOCAL_MACHINE
                { "sSubKeyName", "Software\\DalroTo\\TPSelfService"},
                { "sValueName", "IsGroupingEnabled" }
            };

            // Each registry call builds a new WmiDataSource against the node's server.
            var result = new WmiDataSource(parentNode_.SnapInGlobals.ServerName).InvokeMethod(ClassType.WindowsRegistry, "GetDWORDValue", kOp);
            // A null uValue means that no stored value came back, which leads to the create path
            // below.
            if (result["uValue"] != null)
            {
                // Without a click the box takes the stored value: any value other than "0", for
                // example 5, checks it.
                if (args == null)
                    sender.Checked = result["uValue"].ToString() != Convert.ToString("0");
                else if (sender.Checked && result["uValue"].ToString() == Convert.ToString("0"))
                {
                    kOp.Add("uValue", 1);
                    result = new WmiDataSource(parentNode_.SnapInGlobals.ServerName).InvokeMethod(ClassType.WindowsRegistry, "SetDWORDValue", kOp);

                }
                else if (!sender.Checked && result["uValue"].ToString() == Convert.ToString("1"))
                {
                    kOp.Add("uValue", 0);
                    result = new WmiDataSource(parentNode_.SnapInGlobals.ServerName).InvokeMethod(ClassType.WindowsRegistry, "SetDWORDValue", kOp);
                }
            }
            else
            {
                // CreateKey needs only the hive and the subkey; the value name and 1 are added
                // afterwards for the write.
                var op = new Dictionary<string, object>{
                    { "hDefKey", 0x80000002u }, // HKEY_LOCAL_MACHINE
                    { "sSubKeyName", "Software\\DalroTo\\TPSelfService"}
                };
                result = new WmiDataSource(parentNode_.SnapInGlobals.ServerName).InvokeMethod(ClassType.WindowsRegistry, "CreateKey", op);

                op.Add("sValueName", "IsGroupingEnabled");
                op.Add("uValue", 1);
                result = new WmiDataSource(parentNode_.SnapInGlobals.ServerName).InvokeMethod(ClassType.WindowsRegistry, "SetDWORDValue", op);

                // Checked to match the value just written.
                sender.Checked = true;
            }
        }

        /// <summary>
        /// Reloads both grids from the node. The first delegate reads the node's data instance into
        /// rootData_ and sorts every group's Addresses in place with OrderedDataEntityComparer; a
        /// null Addresses list is skipped. The second delegate, which runs after the first
        /// finishes, binds both grids with the node's group types, installs fresh filter items,
        /// reapplies the filters and clears ReadOnly.
        /// </summary>
        void RetrieveDataSourceFromOwnerAndApply()
        {
            // Both grids are marked uninitialized and ReadOnly is set before the work starts, so
            // the editor cannot open on old data.
            gridIp_.GridControl.Initialized = false;
            gridTargets_.GridControl.Initialized = false;
            Invalidate();
            ReadOnly = true;

            this.DoAsync(() =>
            {
                // Gather new data
                rootData_ = parentNode_.DataGetter.Instance;

                if (rootData_ != null)
                {
                    foreach (var addressRangeGroup in rootData_.AddressRangeList)
                    {
                        addressRangeGroup.Addresses?.Sort(new OrderedDataEntityComparer<AddressRange>());
                    }
                }
            },
            () =>
            {
                // ApplyDataSource is called even when rootData_ is null.
                gridIp_.GridControl.ApplyDataSource(parentNode_.IpGroupsType, rootData_, false);
                gridTargets_.GridControl.ApplyDataSource(parentNode_.TargetGroupsType, rootData_, false);

                gridIp_.UpdateFilterItem(new SingleItemGroupsPropertyFilter());
                gridTargets_.UpdateFilterItem(new SingleItemGroupsPropertyFilter());
                // the new lists are filtered by the search boxes' texts again
                gridIp_.ApplyFilter();
                gridTargets_.ApplyFilter();

                ReadOnly = false;
            });
        }

        #region IStateChangeNotifyable
        /// <summary>
        /// Each time the view is shown it triggers a reload through the refresh event, then updates
        /// the dirty warning. The null check covers a view that was set up without a GroupsNode.
        /// </summary>
        public void OnShow()
        {
            parentNode_?.TriggerRefreshEvent();
            UpdateDirtyState();
        }

        /// <summary>
        /// Nothing to stop here; the refresh subscription ends in Dispose.
        /// </summary>
        public void OnHide()
        {
        }
        #endregion
    }
}

/*
 * A WinForms control for an MMC form view that shows a sub node's additional-printer mappings or
 * dynamic printer matrix in a filterable grid whose cells are not edited in place. Initialize
 * binds it to the node, subscribes to the node's refresh event, loads the data and attaches a
 * context menu. Each load stores the node's column filter settings in filters_, which are used to
 * restore column visibility once the grid reports it is initialized. When the user shows or hides
 * a column, the choice is written to the filter entity and pushed to the node;
 * bIgnoreColumnChanges_ and the grid's Initialized flag keep restores and reloads from being
 * written back. Edits go through a modal MappingEditor, which saves through PersistToDataSource;
 * that pushes the changed subsets to the node and reloads the grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.ManagementConsole;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.UserControls.Constants;
using Action = System.Action;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    public class PreviewGridFormControl : BaseFormControl, IFormViewControl, IStateChangeNotifyable
    {
        private SubFormFormView parentView_;
        private SubNode parentNode_;
        /// <summary>
        /// Kept so Dispose can unsubscribe the same delegate from the node's RefreshEvent.
        /// </summary>
        private EventHandler refreshHandler_;
        private AutoConnectFilterableGridView gridView_;
		/// <summary>
		/// Filter settings from the last load, read when the grid finishes initializing to restore
		/// which columns are visible.
		/// </summary>
		private FiltersRootEntity filters_;
	    /// <summary>
	    /// True while columns are being restored, so the resulting visibility changes are not
	    /// written back to the node.
	    /// </summary>
	    private bool bIgnoreColumnChanges_;

        private IContainer components;
        private TableLayoutPanel layoutPanel;
        private FlowLayoutPanel flowLayoutPanel1;
        private Label lSubDescription;
        private Button bDescription;
        private DirtyWarningPanel dirtyWarningPanel;

	    public PreviewGridFormControl()
        {
            // Must run first: the code below uses layoutPanel, lSubDescription and
            // dirtyWarningPanel.
            InitializeComponent();                        
                                                    
            gridView_ = new AutoConnectFilterableGridView
            {
                Dock = DockStyle.Fill,
                FilterProperty = new FilterProperty
                {
                    HintText = string.Format("{0}", Resources.CUEBANNER_Mapping_Textbox_Filter),
                    PropertyName = "*",
                },
            };

            // Editing requests raised by the grid open the modal editor rather than editing cells
            // in place.
            gridView_.GridControl.OpenEditorFunc = OpenEditor;
            gridView_.GridControl.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            gridView_.GridControl.Editable = false;
			
            // Refreshes the caption after each rebind: the resource string gets the list's total
            // as {0} and the visible rows as {1}, so 120 entries filtered down to 15 rows format
            // as (120, 15). When the data source is neither a BindingSourceList nor a
            // BindingSource over one, the total is 0.
            gridView_.GridControlDataSourceChanged = view =>
            {
                string description = string.Empty;
                if (gridView_.FilterActive)
                {
                    description = Resources.NODECAPTION_Filterable_Filtered;
                }
                else
                {
                    description = Resources.NODECAPTION_Filterable_NoFilter;
                }

                var e = view.DataSource as BindingSourceList;
                if (view.DataSource is BindingSource bs)
                {
                    e = bs.DataSource as BindingSourceList;
                }
                
                var total = e?.TotalCount ?? 0;
                
                lSubDescription.Text = string.Format(description, total, view.RowCount);
                return true;

            };

            gridView_.GridControl.PropertyVisibilityChange += GridControlOnPropertyVisibilityChange;
			gridView_.GridControl.InitializedChanged += GridControlOnInitializedChanged;
			gridView_.GridControl.Sortable = false;

            // Row 0 holds the description button and count label; the grid fills row 1.
            layoutPanel.Controls.Add(gridView_, 0, 1);
            Font = MappingGridViewConstants.DefaultFont;
            Dock = DockStyle.Fill;
			
			// The warning panel's buttons forward to the base class's discard, persist and export
			// actions.
			dirtyWarningPanel.DiscardButtonHandler = () => UserInput_DiscardConfig(null);
			dirtyWarningPanel.PublishButtonHandler = () => UserInput_PersistConfig(null);
			dirtyWarningPanel.SaveAsButtonHandler = () => UserInput_ExportConfig(null);
			dirtyWarningPanel.Visible = false;
			DirtyWarningControl = dirtyWarningPanel;

	        bIgnoreColumnChanges_ = false;
        }

        /// <summary>
        /// Handles clicks on the grid's context menu: it selects the row under the stored click
        /// point, then runs the action named by the menu item.
        /// </summary>
        private void OnContextMenuClick(object sender, EventArgs args)
        {
            if (!(sender is MenuItem menu))
            {
                return;
            }

            DataGridView grid = (menu.Parent as ContextMenu)?.
                SourceControl as DataGridView;

            // Ends any pending cell edit before the selection moves.
            grid.CancelEdit();

            // The screen point stored by the MouseClick handler in ApplyEditorContextMenu;
            // Point.Empty when none was stored.
            Point pos = menu.Parent.
                Tag as Point? ?? Point.Empty;

            DataGridViewCell cell = grid.GetCellAtScreenLocation(pos);

            // A click on empty grid space finds no cell, so the selection stays as it was.
            if (cell != null && menu.Name != "CONTEXT_Edit_Delete")
            {
                grid.SelectCellAndRow(cell, true);
            }

            switch (menu.Name)
            {
                case "CONTEXT_Edit_Edit":
                    this.miEdit_Click(this, EventArgs.Empty);
                    break;
                case "CONTEXT_Edit_Refresh":
                    UserInput_Refresh(this);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the menu only for the grid: with a writeable database it offers Edit, a separator
        /// and Refresh; otherwise only Refresh. Any other control gets null.
        /// </summary>
        private ContextMenu CreateContextMenuFor(Control source)
        {
            if (source == gridView_.GridControl)
            {
                if (this.parentNode_.SnapInGlobals.IsDatabaseWriteable)
                {
                    return new ContextMenu(new MenuItem[]
                    {
                        new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_Edit), OnContextMenuClick) { Name = "CONTEXT_Edit_Edit" },
                        new MenuItem("-"), 
                        new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_Refresh), OnContextMenuClick) { Name = "CONTEXT_Edit_Refresh" }
                    });
                }

                return new ContextMenu(new MenuItem[]
                {
                    new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_Refresh), OnContextMenuClick) { Name = "CONTEXT_Edit_Refresh" },
                });
            }

            return null;
        }

        private void ApplyEditorContextMenu(Control target)
        {
            ContextMenu menu = this.CreateContextMenuFor(target);
            if (menu == null)
            {
                return;
            }

            // Items named here are enabled only when the stored click point lies on a cell.
            string[] needsCell = new string[] { "CONTEXT_Edit_Delete" };
            menu.Popup += (sender, args) =>
            {
                (sender as ContextMenu)?.MenuItems
                    .Cast<MenuItem>()
                    .ForEach(x =>
                    {
                        if (needsCell.Contains(x.Name))
                        {
                            x.Enabled = (target as DataGridView).GetCellAtScreenLocation((sender as ContextMenu)?.Tag as Point? ?? Point.Empty) != null;
                        }
                    });
            };


            if (target is DataGridView view)
            {
                view.MouseClick += (sender, args) =>
                 {
                     DataGridView.HitTestInfo ht = (sender as DataGridView).HitTest(args.X, args.Y);

                    // Clicks on header areas (a hit with row index -1) show no menu; clicks on
                    // empty space have hit type None and still do.
                    if ((ht?.Type != DataGridViewHitTestType.None) && (ht?.RowIndex == -1))
                     {
                         return;
                     }

                     if (args.Button == MouseButtons.Right && args.Clicks == 1)
                     {
                        // The click's screen point is kept in Tag for the Popup handler and the click
                        // handler, which use it to find the cell under the click.
                        menu.Tag = (sender as Control).PointToScreen(args.Location);
                        menu.Show(sender as Control, (sender as Control).PointToClient(new Point(MousePosition.X, MousePosition.Y)));
                     }
                 };
            }
        }

        /// <summary>
        /// Restores column visibility from filters_ once the grid reports Initialized true; a
        /// change to false is ignored.
        /// </summary>
        private void GridControlOnInitializedChanged(object sender, AutoConnectMappingGridView.InitializedChangedEventArgs args)
		{
			if (!args.Initialized)
			{
				return;
			}

			// Setting col.Visible below may raise visibility changes; the flag keeps
			// GridControlOnPropertyVisibilityChange from pushing them to the node.
			bIgnoreColumnChanges_ = true;

			var grid = sender as AutoConnectMappingGridView;
			var holder = this.filters_;

			if (grid == null || holder == null)
			{
				// nothing is restored, so later changes are the user's again
				bIgnoreColumnChanges_ = false;
				return;
			}
			
			foreach (DataGridViewColumn col in grid.Columns)
			{
				string name = col.DataPropertyName;
				
				// Only the first filter entry is read; with an empty list the columns keep their
				// current visibility.
				if (this.parentNode_.DataType == EntityDataType.MapAdditionalPrinters)
				{
					var prop = holder.FilterMapList.FirstOrDefault();
					if (prop != null)
					{
						PropertyInfo pi = null;
						foreach (PropertyInfo p in typeof(FilterMapAdditionalPrinters).GetProperties())
						{
							if (p.Name == name)
							{
								pi = p;
								break;
							}
						}
						if (pi != null)
						{
							// A filter property is matched to the column by name; 1 shows the
							// column, any other value hides it, and a null value counts as 1.
							col.Visible = (int)(pi.GetValue(prop) ?? 1) == 1;
						}
					}
				}
				else if (this.parentNode_.DataType == EntityDataType.DynamicPrinterMatrix)
				{
					var prop = holder.FilterDpmList.FirstOrDefault();
					if (prop != null)
					{
                        // Maps the column to its filter property and bit flag; a flag of 0 marks a
                        // plain property, which is then compared against bit 1.
                        name = AutoConnectMappingGridView.GetBitmaskData(grid.DataSource as BindingSourceList, name, out int flag);
                        if (flag == 0)
						{
							flag = 1;
						}
						PropertyInfo pi = null;
						foreach (PropertyInfo p in typeof(FilterDynamicPrinterMatrix).GetProperties())
						{
							if (p.Name == name)
							{
								pi = p;
								break;
							}
						}
						if (pi != null)
						{
							// The column is shown only when every bit of its flag is set: with a
							// stored value of 5 (binary 101), flag 4 gives 5 & 4 = 4 and shows it,
							// while flag 2 gives 0 and hides it.
							col.Visible = ((int)(pi.GetValue(prop) ?? 1) & flag) == flag;
						}
					}
				}
			}

			bIgnoreColumnChanges_ = false;
		}

		/// <summary>
		/// Records a user's column show/hide choice in the filter entity of the grid's root, for
		/// this grid and for the editor's grid, which SetupEditorGridView subscribes here.
		/// </summary>
		private void GridControlOnPropertyVisibilityChange(object sender, PropertyVisibilityChangedEventArgs args)
		{
			if (this.parentNode_.SnapInGlobals.IsDatabaseWriteable)
			{
				var root = args.DataSource.SourceRoot as RootEntity;
				if (root != null)
				{
					if (this.parentNode_.DataType == EntityDataType.MapAdditionalPrinters)
					{
						// A missing or empty filter list gets one default entry; Single below
						// needs the list to hold exactly one.
						if (root.FilterMapList == null || root.FilterMapList.Count == 0)
						{
							root.FilterMapList = new List<FilterMapAdditionalPrinters>();
							root.FilterMapList.Add(new FilterMapAdditionalPrinters());
						}
						var filter = root.FilterMapList.Single();

						if (args.PropertyName == "AddressRangeGroupReference")
						{
							filter.AddressRangeGroupReference = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "ClientName")
						{
							filter.ClientName = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "UserOrGroupName")
						{
							filter.UserOrGroupName = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "MacAddress")
						{
							filter.MacAddress = args.Visible ? 1 : 0;
						}
					}
					else if (this.parentNode_.DataType == EntityDataType.DynamicPrinterMatrix)
					{
						if (root.FilterDpmList == null || root.FilterDpmList.Count == 0)
						{
							root.FilterDpmList = new List<FilterDynamicPrinterMatrix>();
							root.FilterDpmList.Add(new FilterDynamicPrinterMatrix());
						}
						var filter = root.FilterDpmList.Single();

						if (args.PropertyName == "AddressRangeGroupReference")
						{
							filter.AddressRangeGroupReference = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "ClientName")
						{
							filter.ClientName = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "UserOrGroupName")
						{
							filter.UserOrGroupName = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "BitmaskSettings")
						{
							if (args.Visible)
							{
								// Bitmask columns share one property: showing sets the column's
								// bits and hiding clears them, so a value of 6 (binary 110) with
								// bitmask 2 hidden becomes 4.
								filter.BitmaskSettings |= args.Bitmask;
							}
							else
							{
								filter.BitmaskSettings &= ~args.Bitmask;
							}
						}
						if (args.PropertyName == "ClassName")
						{
							filter.ClassName = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "DriverName")
						{
							filter.DriverName = args.Visible ? 1 : 0;
						}
						if (args.PropertyName == "PrinterName")
						{
							filter.PrinterName = args.Visible ? 1 : 0;
						}
					}

                    // While the sender is not initialized (RetrieveDataSourceFromOwnerAndApply
                    // clears the flag before rebinding), or a restore is running, nothing is
                    // pushed to the node.
                    bool applyChanges = (sender as AutoConnectMappingGridView)?.Initialized ?? false;
					if (applyChanges && !bIgnoreColumnChanges_) 
					{
						this.parentNode_.ApplyDataChangesToInternalDataSource(RootEntity.Subset<FiltersRootEntity>(root));
                    }

                    if (applyChanges && !bIgnoreColumnChanges_)
                    {
                        // Mirrors the choice onto the matching column of this control's grid, so a
                        // change made in the editor shows here as well.
                        DataGridViewColumn col = this.gridView_.GridControl.Columns.OfType<DataGridViewColumn>().FirstOrDefault(e => e.DataPropertyName == args.BitmaskUnawarePropertyName);
                        if ( col != null )
                        {
                            col.Visible = args.Visible;
                        }
                    }
				}
			}
			// Runs in every case, including a read-only database.
			UpdateDirtyState();
		}

		/// <summary>
		/// Save callback given to MappingEditor. It renumbers Order by list position, so three
		/// entries get 0, 1 and 2, then pushes the list subset for the node's data type and the
		/// filter subset to the node and reloads the grid.
		/// </summary>
		private void PersistToDataSource(EntityDataType type, DataEntity data, DataEntity element = null, DataEntity unchangedElement = null, bool isNewElement = false)
		{
			if ( this.parentNode_.SnapInGlobals.IsDatabaseWriteable )
			{
				this.Cursor = Cursors.WaitCursor;
				if (type == EntityDataType.DynamicPrinterMatrix)
				{
					var index = 0;
					foreach (MatchingDynamicPrinterMatrix item in (data as RootEntity).DpmList)
					{
						item.Order = index++;
					}
				}
				if (type == EntityDataType.MapAdditionalPrinters)
				{
					var index = 0;
					foreach (MatchingMapAdditionalPrinters item in (data as RootEntity).MapList)
					{
						item.Order = index++;
					}
				}

				if ( this.parentNode_.DataType == EntityDataType.DynamicPrinterMatrix )
				{
					this.parentNode_?.ApplyDataChangesToInternalDataSource(RootEntity.Subset<DpmRootEntity>(data as RootEntity));
				}
				else if ( this.parentNode_.DataType == EntityDataType.MapAdditionalPrinters )
				{
					this.parentNode_?.ApplyDataChangesToInternalDataSource(RootEntity.Subset<MapRootEntity>(data as RootEntity));
				}
				
				this.parentNode_?.ApplyDataChangesToInternalDataSource(RootEntity.Subset<FiltersRootEntity>(data as RootEntity));

				this.RetrieveDataSourceFromOwnerAndApply();

				this.Cursor = this.DefaultCursor;
			}
			UpdateDirtyState();
		}

		/// <summary>
		/// Opens the modal editor on the grid's root entity with the selected row and current
		/// column preselected; returns false without opening when the database is read-only or the
		/// grid has no data.
		/// </summary>
		public bool OpenEditor()
        {
			bool result = false;
			if ( this.parentNode_.SnapInGlobals.IsDatabaseWriteable )
			{
				var lastSelectedRow = PreviewGridFormControl.GetSelectedRowsData(gridView_.GridControl);

				if ( gridView_.GridControl.DataSource!= null )
				{
					result = MappingEditor.ShowModal(this.parentNode_.SnapInGlobals,
							gridView_.GridControl.EntityDataType,
							PreviewGridFormControl.GetRootDataEntity(gridView_.GridControl),
							PersistToDataSource,
							lastSelectedRow,
							PreviewGridFormControl.GetSelectedColumn(gridView_.GridControl),
							SetupEditorGridView);
				}
			}
			return result;
		}

		/// <summary>
		/// Hook run by the editor on its grid: column changes there reach the same handler, and its
		/// filterable container, two parents up, gets the same search help text.
		/// </summary>
		private void SetupEditorGridView(AutoConnectMappingGridView c)
		{
			c.PropertyVisibilityChange += GridControlOnPropertyVisibilityChange;
			var container = c.Parent?.Parent as AutoConnectFilterableGridView;
			
			if (container != null)
			{
				 container.HelpText = this.GenerateHelpText();
			}
		}

		private static int GetSelectedColumn(DataGridView v)
        {
            // -1 when the grid has no current cell.
            return v.CurrentCell?.ColumnIndex ?? -1;
        }

        private static DataEntity GetSelectedRowsData(DataGridView v)
        {
            // The data item of the first selected row, or null when no row is selected or the item
            // is not a DataEntity.
            return (v.SelectedRows.Cast<DataGridViewRow>().FirstOrDefault())?.DataBoundItem as DataEntity;
        }

        private static RootEntity GetRootDataEntity(DataGridView v)
        {
            BindingSourceList list;
            // The grid may be bound to the list directly or through a BindingSource, so both are
            // unwrapped.
            if (v.DataSource is BindingSource bs)
            {
                list = bs.DataSource as BindingSourceList;
            }
            else
            {
                list = v.DataSource as BindingSourceList;
            }

            return list?.SourceRoot as RootEntity;
        }

        public void Initialize(FormView view)
        {            
            parentView_ = view as SubFormFormView;

            parentNode_ = view.ScopeNode as SubNode;
            // ParentNode is set only when the node's parent is a MainNode.
            ParentNode = parentNode_?.Parent as MainNode;

            if (parentNode_ != null)
            {
                bDescription.Text = parentNode_.DisplayName;

                // The handler is stored so Dispose can remove it; each refresh raised by the node
                // reloads the grid.
                parentNode_.RefreshEvent += refreshHandler_ = (object sender, EventArgs args) =>
                {
                    this.OnRefresh(args);
                };

                RetrieveDataSourceFromOwnerAndApply();

                this.ApplyEditorContextMenu(gridView_.GridControl);

                // On a read-only database GreyOutStartingLine is set to 0.
                if (!parentNode_.SnapInGlobals.IsDatabaseWriteable)
                {
                    gridView_.GridControl.GreyOutStartingLine = 0;
                }

                // Each data type gives the grid a fixed name; any other type gets "invalid_state".
                if (parentNode_?.DataType == EntityDataType.MapAdditionalPrinters)
                {
                    gridView_.Name = "{26AE8E23-D91D-450C-BD62-93B57C0C3D5B}";
                }
                else if (parentNode_?.DataType == EntityDataType.DynamicPrinterMatrix)
                {
                    gridView_.Name = "{CB426AF9-687B-4C6B-A7E5-07D80BCDBA89}";
                }
                else
                {
                    gridView_.Name = "invalid_state";
                }
            }

            // The map icon is used only for MapAdditionalPrinters; every other type gets the
            // matrix icon.
            if (parentNode_.DataType == EntityDataType.MapAdditionalPrinters)
            {
                bDescription.Image = Resources.mapIcon;
            }
            else
            {
                bDescription.Image = Resources.dpmIcon;
            }

		}

        private void OnRefresh(EventArgs args)
        {
            RetrieveDataSourceFromOwnerAndApply();
        }

        /// <summary>
        /// Reloads the grid from the node: the first delegate fetches the node's data and its
        /// filter settings into filters_, the second binds the data, reapplies the search filter
        /// and rebuilds the help text.
        /// </summary>
        private void RetrieveDataSourceFromOwnerAndApply()
	    { 
		    // Cleared first so column changes raised while rebinding are not written back by
		    // GridControlOnPropertyVisibilityChange.
		    this.gridView_.GridControl.Initialized = false;
		    DataEntity data = null;
		    this.DoAsync(
			    () =>
			    {
				    data = this.parentNode_.DataGetter.Instance;
				    this.filters_ = RootEntity.Subset<FiltersRootEntity>(
					    data as RootEntity)?.Clone<FiltersRootEntity>();
			    },
			    () =>
			    {
				    this.gridView_.GridControl.ApplyDataSource(this.parentNode_.DataType, data, false);
				    // the new list is filtered by the search box's text again
				    this.gridView_.ApplyFilter();
				    this.gridView_.HelpText = GenerateHelpText();
			    });
	    }

		/// <summary>
		/// Builds the search help from attributes on the properties of a new list item. The first
		/// section lists filter keys of non-boolean type, and the second lists boolean filter keys
		/// and bitmask filter keys; both leave out FullAccessDetails. Returns an empty string when
		/// the grid's data source is not a BindingSourceList.
		/// </summary>
		private string GenerateHelpText()
		{
			var props = (this.gridView_.GridControl.DataSource as BindingSourceList)?.CreateNew().GetType().
				GetProperties().SelectMany(e => e.GetCustomAttributes(true));

			if (props == null)
				return string.Empty;
			string retVal = $"{Resources.SEARCHHELP_StartText}{Environment.NewLine}{Environment.NewLine}{Resources.SEARCHHELP_Keys}{Environment.NewLine}";

			foreach (var item in props)
			{
                if (item is FilterKeyAttribute fkItem && fkItem.Key != "FullAccessDetails")
                {
                    if (fkItem.FilterType != typeof(Data.SearchFilters.BooleanSearchFilter))
                    {
                        retVal = $"{retVal}\t{fkItem.Key}{Environment.NewLine}";
                    }
                }
			}

			retVal = $"{retVal}{Environment.NewLine}{Resources.SEARCHHELP_MiddleText}{Environment.NewLine}{Environment.NewLine}{Resources.SEARCHHELP_Keys}{Environment.NewLine}";

			foreach (var item in props)
			{
                // Only bitmask keys and boolean filter keys belong in the second section.
                if (!(item is BitmaskFilterKeyAttribute) && !(item is FilterKeyAttribute boolItem && boolItem.FilterType == typeof(Data.SearchFilters.BooleanSearchFilter)))
                    continue;

                if (item is FilterKeyAttribute) {
					var fkItem = item as FilterKeyAttribute;
                    if (fkItem.Key == "FullAccessDetails")
                        continue;

					retVal = $"{retVal}\t{fkItem.Key}{Environment.NewLine}";
				} else
				{
                    var bfkItem = item as BitmaskFilterKeyAttribute;
                    retVal = $"{retVal}\t{bfkItem.Key}{Environment.NewLine}";
				}				
			}

			retVal = $"{retVal}{Environment.NewLine}{Resources.SEARCHHELP_ExampleText}";

			return retVal;
		}
	
        private void miDelete_Click(object sender, EventArgs e)
        {
        }

        private void miEdit_Click(object sender, EventArgs e)
        {
            OpenEditor();
        }

		#region INodeControl Members

		/// <summary>
		/// Asking the node to raise its refresh event reloads the grid through the handler added in
		/// Initialize.
		/// </summary>
		public void OnShow()
        {
            parentNode_?.TriggerRefreshEvent();
			UpdateDirtyState();
		}

		public void OnHide()
        {
        }

		public override void UserInput_Refresh(object o)
		{
			OnRefresh(null);
		}
		#endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // the node outlives its view: the view stops listening to its refreshes
            if (disposing && parentNode_ != null)
            {
                parentNode_.RefreshEvent -= refreshHandler_;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the header: a flat description button and a count label in a flow panel in row 0
        /// of the table layout, with the dirty warning panel added next to it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PreviewGridFormControl));
            this.layoutPanel = new TableLayoutPanel();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.bDescription = new Button();
            this.lSubDescription = new Label();
            this.dirtyWarningPanel = new DirtyWarningPanel();
            this.layoutPanel.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // layoutPanel
            // 
            this.layoutPanel.BackColor = Color.FromArgb(248, 248, 248);
            resources.ApplyResources(this.layoutPanel, "layoutPanel");
            this.layoutPanel.Controls.Add(this.flowLayoutPanel1, 0, 0);
            this.layoutPanel.Name = "layoutPanel";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.bDescription);
            this.flowLayoutPanel1.Controls.Add(this.lSubDescription);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // bDescription
            // 
            resources.ApplyResources(this.bDescription, "bDescription");
            this.bDescription.FlatAppearance.BorderSize = 0;
            this.bDescription.FlatAppearance.MouseDownBackColor = Color.FromArgb(248, 248, 248);
            this.bDescription.FlatAppearance.MouseOverBackColor = Color.FromArgb(248, 248, 248);
            this.bDescription.ForeColor = Color.DimGray;
            this.bDescription.Image = Resources.dpmIcon;
            this.bDescription.Name = "bDescription";
            this.bDescription.UseVisualStyleBackColor = true;
            // 
            // lSubDescription
            // 
            resources.ApplyResources(this.lSubDescription, "lSubDescription");
            this.lSubDescription.ForeColor = Color.DimGray;
            this.lSubDescription.Name = "lSubDescription";
            // 
            // dirtyWarningPanel
            // 
            this.dirtyWarningPanel.DiscardButtonHandler = null;
            resources.ApplyResources(this.dirtyWarningPanel, "dirtyWarningPanel");
            this.dirtyWarningPanel.Name = "dirtyWarningPanel";
            this.dirtyWarningPanel.PublishButtonHandler = null;
            this.dirtyWarningPanel.SaveAsButtonHandler = null;
            // 
            // PreviewGridFormControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.layoutPanel);
            this.Controls.Add(this.dirtyWarningPanel);
            this.Name = "PreviewGridFormControl";
            this.layoutPanel.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
	}
}

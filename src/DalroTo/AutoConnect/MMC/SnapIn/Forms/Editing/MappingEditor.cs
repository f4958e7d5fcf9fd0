/*
 * A modal editor for one table of mapping rows, opened through ShowModal. Its grid is bound to the
 * given data set, and rows can be added, inserted, deleted, moved, pasted from the clipboard,
 * imported from CSV or exported to CSV, with each cell checked by a per-field validator. When the
 * user edits a cell whose values come from groups, a side preview list opens; picking an entry
 * there writes that entry's reference value into the edited cell, using SelectedRow and
 * SelectedColumnPropertyName as captured by CellEditBegin. Row changes, cell changes and preview
 * picks all raise Dirty. Apply or OK then copies the grid's root back into DataSource and passes
 * it to the persistence delegate.
 */
namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using DalroTo.AutoConnect.MMC.Data;
    using DalroTo.AutoConnect.MMC.Data.Converters.Import;
    using DalroTo.AutoConnect.MMC.Data.EditorSelectionHelpers;
    using DalroTo.AutoConnect.MMC.Data.Filters;
    using DalroTo.AutoConnect.MMC.Data.SearchFilters;
    using DalroTo.AutoConnect.MMC.Data.Tools;
    using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
    using DalroTo.AutoConnect.MMC.Types;
    using DalroTo.MMC.AutoConnect.Data.Retriever;
    using DalroTo.MMC.AutoConnect.Data.Tools;
    using DalroTo.MMC.CoreUI.Types;
    using DalroTo.MMC.CoreUI.UserControls;
    using DalroTo.MMC.CoreUI.UserControls.Constants;
    using DalroTo.MMC.CoreUI.Tools;
    using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;

    using Resources = DalroTo.AutoConnect.MMC.Data.Resources.ResourceAccess;
    using Tuple = DalroTo.MMC.CoreUI.Tools.Tuple;

    /// <summary>
    /// The editor form. Grid events, toolbar buttons, hotkeys and context-menu items all lead into
    /// the same BindingSourceList operations. Every structural change ends by calling
    /// OnGridControlDataSourceChanged so the row-count caption stays current.
    /// </summary>
    public class MappingEditor : DefaultSubForm
    {
        /// <summary>
        /// Maps a key combination to a toolbar button. ProcessCmdKey clicks the matching button
        /// when no cell is being edited, and GenerateUserReadableMnemonicString reads the same map
        /// to add the key to tooltips. The map is filled in SetupButtonsBar.
        /// </summary>
        private IDictionary<Keys, Button> hotkeyButtons_ = new Dictionary<Keys, Button>();
        /// <summary>
        /// Set by CellEditBegin when the edited column is backed by a group type.
        /// SetGroupPreviewVisibility reads it on mouse-up and on Return, so the preview pane opens
        /// only after an edit of such a column has begun.
        /// </summary>
        private bool bGroupPreviewVisible = false;
        /// <summary>
        /// True while the user is in an editing gesture. GridViewOnCellEnter uses it to start
        /// editing again on the next cell, so the grid stays in edit mode as focus moves. It is
        /// cleared by Escape, by the end of a cell edit, and by a click outside the cells.
        /// </summary>
        private bool bEditMode_ = false;
        /// <summary>
        /// Set to true in CellEditBegin as soon as any cell edit starts, whether or not the edit is
        /// later applied. ShowModal returns this value.
        /// </summary>
        public bool WasEdited { get; private set; }
        /// <summary>
        /// The data row of the last edit begun. groupPreview_GroupSelectionChanged writes the
        /// picked group reference into this row. Before the form is created, it is the row that
        /// OnCreateControl selects.
        /// </summary>
        public DataEntity SelectedRow { get; set; }
        /// <summary>
        /// Name of the bound property of the column last entered for editing. It is paired with
        /// SelectedRow when a preview pick is written back.
        /// </summary>
        protected string SelectedColumnPropertyName { get; set; }
        public EntityDataType DataType { get; private set; }
        public DataEntity DataSource { get; private set; }
        /// <summary>
        /// Column index of the cell that SelectRowAndColumn focuses when the form is created. It
        /// must be a valid index into the row's Cells.
        /// </summary>
        public int SelectedColumn { get; set; }
        /// <summary>
        /// Persistence callback supplied by the caller. btnApply_Click calls it with only the data
        /// type and DataSource, so the optional element arguments keep their defaults.
        /// </summary>
        private MappingEditor.WriteToDataSourceDelegate persistFunc_;
        public delegate void WriteToDataSourceDelegate(EntityDataType type, DataEntity data, DataEntity element = null, DataEntity uneditedElement = null, bool isNewElement = false);

        /// <summary>
        /// Format and regex template for a server-prefixed path. As a regex with a value formatted
        /// in, it matches a backslash pair, the value, then one backslash, with no anchors. For
        /// example, formatting in the escaped value srv01 matches any reference containing
        /// \\srv01\. groupPreview_GroupSelectionChanged halves the doubled backslashes to build the
        /// literal string instead.
        /// </summary>
        private const string ServerAddressStringPattern = @"\\\\{0}\\";

        /// <summary>
        /// Wires the filterable grid and the group preview together, installs the cell-edit
        /// callbacks and the grid event handlers, fixes the grid's edit and clipboard behaviour,
        /// and builds the toolbar. The data itself is bound later, in OnCreateControl.
        /// </summary>
        public MappingEditor(SnapInGlobals globals, EntityDataType type, DataEntity dataSet, WriteToDataSourceDelegate dataSourcePersistFunc) : base(globals)
        {
            this.InitializeComponent();
            // When no host name can be read from the configuration source, the footer shows the
            // local-server text instead.
            string configHostName = AutoConnectSettingsTools.GetHostNameOfConfigurationFile(globals.DataSource) ?? Resources.EDITOR_FormFooter_LocalServer;
            this.FormFooter_DB_Location_label.Text = string.Format(Resources.EDITOR_FormFooter_DB_Location, configHostName);

            // Only the main grid gets a menu. CreateContextMenuFor returns null for the preview
            // grid, so the second call leaves the preview grid without one.
            this.ApplyEditorContextMenu(this.gridView.GridControl);
            this.ApplyEditorContextMenu(this.groupPreview.GridView);

            // These three are stored before any handler that uses them can run. SetupButtonsBar at
            // the end of the constructor already reads DataType.
            this.DataType = type;
            this.DataSource = dataSet;
            this.persistFunc_ = dataSourcePersistFunc;

            #region Filterable grid settings

            this.gridView.FilterProperty = new FilterProperty
            {
                HintText = string.Format("{0}", Resources.CUEBANNER_Mapping_Textbox_Filter),
                PropertyName = "*"
            };

            // event handlers
            this.gridView.GridControl.EditBeginFunc = this.CellEditBegin;
            // CellEditBegin and CellEditEnd are called with the bound list, the data row and the
            // property name. CellEditEnd only marks the row dirty.
            this.gridView.GridControl.EditEndFunc = this.CellEditEnd;

            // Re-applies the visibility that CellEditBegin chose. The preview pane therefore opens
            // or closes after the click that began the edit.
            this.gridView.GridControl.MouseUp += (object sender, MouseEventArgs args) =>
            {
                this.SetGroupPreviewVisibility(this.bGroupPreviewVisible);
            };

            this.gridView.GridControl.MouseClick += this.GridViewOnMouseClick;
            this.gridView.GridControl.KeyDown += this.GridViewOnKeyDown;
            this.gridView.GridControl.CellEnter += this.GridViewOnCellEnter;
            this.gridView.GridControl.CellEndEdit += this.GridViewOnCellEndEdit;

            // Runs each time an editing control appears. It resolves the current cell to its list,
            // row and property, then fills text-box or combo-box autocompletion from the column's
            // value filter. When the cell cannot be mapped to a data row, the control is left
            // untouched.
            this.gridView.GridControl.EditingControlShowing += (object sender, DataGridViewEditingControlShowingEventArgs args) =>
                {
                    DataGridViewCell cell = this.gridView.GridControl.CurrentCell;

                    BindingSourceList root = null;
                    DataEntity row = null;
                    string propName = null;

                    if (this.gridView.GridControl.CellPositionToDataSource(
                        this.gridView.GridControl,
                        cell.RowIndex,
                        cell.ColumnIndex,
                        out root,
                        out row,
                        out propName))
                    {
                        string referenceName = null;
                        IDisplayableValueFilter filter = null;
                        ISelectionHelper helper = null;

                        // get "pristine" data set
                        this.GatherPreviewObjects(root, row, propName, out referenceName, out filter, out helper);

                        // Keeps the filter on the editing control, so code that holds only the
                        // control can still reach the column's filter.
                        args.Control.Tag = filter;

                        // if this is a TextBox, setup standard auto completion
                        if (args.Control is TextBox)
                        {
                            (args.Control as TextBox).AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                            (args.Control as TextBox).AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.CustomSource;
                            (args.Control as TextBox).AutoCompleteCustomSource = this.GenerateCompletion(root.SourceRoot, filter);
                        }

                        // if this is a ComboBox, setup standard auto completion
                        if (args.Control is ComboBox)
                        {
                            (args.Control as ComboBox).AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                            (args.Control as ComboBox).AutoCompleteSource = AutoCompleteSource.CustomSource;
                            (args.Control as ComboBox).AutoCompleteCustomSource = this.GenerateCompletion(root.SourceRoot, filter);
                        }
                    }
                };

            // The grid calls this after its data source or filter changes, which keeps the "total
            // versus shown" caption current.
            this.gridView.GridControlDataSourceChanged = this.OnGridControlDataSourceChanged;

            #endregion

            #region Overall grid settings

            // The built-in clipboard copy is turned off because GridViewOnKeyDown handles Ctrl+C
            // and Ctrl+V with its own quoted format.
            this.gridView.GridControl.ClipboardCopyMode = DataGridViewClipboardCopyMode.Disable;
            // Editing starts only through BeginEdit calls made by the click, Return, cell-enter
            // and row-select handlers, never by typing alone.
            this.gridView.GridControl.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.gridView.GridControl.Sortable = false;

            this.gridView.GridControl.RowHeadersVisible = true;
            this.gridView.GridControl.RowHeadersWidth = 25;
            // Row headers borrow the normal row style and the column-header border, so they look
            // like ordinary cells.
            this.gridView.GridControl.RowHeadersDefaultCellStyle = this.gridView.GridControl.RowsDefaultCellStyle;
            this.gridView.GridControl.RowHeadersBorderStyle = this.gridView.GridControl.ColumnHeadersBorderStyle;
            this.gridView.GridControl.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

            #endregion

            #region GroupPreview

            // The preview pane starts collapsed. It opens only when an edited column is backed by
            // a group type.
            this.SetGroupPreviewVisibility(false);

            #endregion

            // Caption label
            this.lCaption.Text = Types.Helpers.GetDisplayName(type);

            // Set fonts
            this.Font = MappingGridViewConstants.DefaultFont;
            // The same default font is pushed down to the nested controls explicitly, rather than
            // relying on inheritance.
            this.gridView.Font = this.Font;
            this.gridView.GridControl.Font = this.Font;
            this.groupPreview.Font = this.Font;

            // Builds the toolbar after DataType is set, because the extra special-row button is
            // added only for the dynamic printer matrix type.
            this.SetupButtonsBar(this.gridView);
        }

        /// <summary>
        /// Rebuilds the sub-caption from the filtered or unfiltered format. The format receives the
        /// list's TotalCount as its first argument and the grid's visible RowCount as its second.
        /// It always returns true.
        /// </summary>
        private bool OnGridControlDataSourceChanged(DataGridView view)
        {
            string captionSpecializer = string.Empty;

            if (this.gridView.FilterActive)
            {
                captionSpecializer = Resources.NODECAPTION_Filterable_Filtered;
            }
            else
            {
                captionSpecializer = Resources.NODECAPTION_Filterable_NoFilter;
            }

            BindingSourceList bindingSource = view.DataSource as BindingSourceList;

            // The grid can be bound either straight to the list or through a BindingSource
            // wrapper, so the wrapper is unwrapped to reach the list.
            if (view.DataSource is BindingSource)
            {
                bindingSource = (view.DataSource as BindingSource).DataSource as BindingSourceList;
            }

            // Without a list, the total shows as 0.
            int total = bindingSource?.TotalCount ?? 0;

            this.lSubDescription.Text = string.Format(captionSpecializer, total, view.RowCount);

            return true;
        }

        /// <summary>
        /// Each tooltip is created inside the components container, so Dispose releases it along
        /// with the form.
        /// </summary>
        private void SetupToolTip(Control c, string toolTip)
        {
            ToolTip tt = new ToolTip(this.components);
            tt.SetToolTip(c, toolTip);
        }

        /// <summary>
        /// Creates the flat 30x30 row buttons in a flow panel, registers their hotkeys and
        /// tooltips, wires each click to its row operation, and hands the panel to the filterable
        /// grid.
        /// </summary>
        private void SetupButtonsBar(AutoConnectFilterableGridView parent)
        {
            FlowLayoutPanel flow = new FlowLayoutPanel() { Padding = new Padding(0), Margin = new Padding(0) };

            // The braced identifiers are only control names; nothing in this form looks buttons up
            // by name.
            Button btnInsertAbove = new Button() {  Name = "{14FCF66C-B19C-4B65-A794-164E421AC855}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_add_row_after.ToBitmap(),
                                                    Margin = new Padding(0, 13, 0, 3), Height=30,Width=30 };

            Button btnInsertBelow = new Button() {  Name = "{03495FE2-A446-4F47-98D2-D6D07447F91D}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_add_row_before.ToBitmap(),
                                                    Margin = new Padding(0, 13, 0, 3), Height=30,Width=30 };

            Button btnDeleteRow =   new Button() {  Name = "{7AF95AAB-8614-462C-98A0-9AF81A70BACE}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_remove_row.ToBitmap(),
                                                    Margin = new Padding(0, 13, 0, 3), Height=30,Width=30 };

            Button btnMoveUp =      new Button() {  Name = "{9D5A1912-93CD-4FED-BAF4-EF31220B4B96}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_move_row_up.ToBitmap(),
                                                    Margin = new Padding(0, 13, 0, 3), Height=30,Width=30 };

            // The larger right margin on the move-down button, and on the special button when
            // present, separates the editing group from the buttons that follow.
            Button btnMoveDown =    new Button() {  Name = "{58663081-67FE-478C-B5B8-063CC5751E3D}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_move_row_down.ToBitmap(),
                                                    Margin = new Padding(0, 13, 15, 3), Height=30,Width=30 };

            // Import and export share the same image; only their tooltips tell them apart.
            Button btnImportDpm =   new Button() {  Name = "{DE291358-FD49-40B8-AF87-69C9FC279BB7}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_import.ToBitmap(),
                                                    Margin = new Padding(0, 13, 0, 3), Height=30,Width=30  };

            // The CSV export beside the import it mirrors.
            Button btnExportDpm =   new Button() {  Name = "{5E6D2A41-3C7B-4F09-8A12-9B0C4D7E6F31}",
                                                    FlatAppearance = { BorderSize = 0 },
                                                    FlatStyle = FlatStyle.Flat,
                                                    Image = Resources.dpm_import.ToBitmap(),
                                                    Margin = new Padding(0, 13, 0, 3), Height=30,Width=30  };

            // add a "Special" button, maybe even call it "Special" only if the type is dpm
            Button btnAddSpecial = null;

            // The special-row button exists only for the dynamic printer matrix. For every other
            // type, btnAddSpecial stays null and is left out below.
            if (this.DataType == EntityDataType.DynamicPrinterMatrix)
            {
                btnAddSpecial = new Button()
                {
                    Name = "{86B8498C-1391-45AA-B0DB-0351E805B6AE}",
                    FlatAppearance = { BorderSize = 0 },
                    FlatStyle = FlatStyle.Flat,
                    Image = Resources.dpm_special_row.ToBitmap(),
                    Margin = new Padding(0, 13, 15, 3),
                    Height = 30,
                    Width = 30
                };
            }

            // assign "user friendly" hotkeys
            hotkeyButtons_[Keys.Insert] = btnInsertBelow;
            // Alt combinations are used for the buttons whose plain keys would clash with typing.
            // ProcessCmdKey compares keyData with these keys by full equality, so the modifiers
            // must match exactly.
            hotkeyButtons_[Keys.N | Keys.Alt] = btnInsertAbove;
            hotkeyButtons_[Keys.Delete] = btnDeleteRow;
            hotkeyButtons_[Keys.U | Keys.Alt] = btnMoveUp;
            hotkeyButtons_[Keys.D | Keys.Alt] = btnMoveDown;

            // The mnemonic text is looked up from hotkeyButtons_, so a button must be registered
            // there before its tooltip is built. Buttons without a hotkey get a null mnemonic,
            // which leaves only a trailing space.
            this.SetupToolTip(btnInsertBelow, string.Format("{0} {1}", Resources.CONTEXT_Edit_InsertAbove, this.GenerateUserReadableMnemonicString(btnInsertBelow)));
            this.SetupToolTip(btnInsertAbove, string.Format("{0} {1}", Resources.CONTEXT_Edit_InsertBelow, this.GenerateUserReadableMnemonicString(btnInsertAbove)));
            this.SetupToolTip(btnDeleteRow, string.Format("{0} {1}", Resources.TOOLTIP_Button_RemoveRow, this.GenerateUserReadableMnemonicString(btnDeleteRow)));
            this.SetupToolTip(btnMoveUp, string.Format("{0} {1}", Resources.TOOLTIP_Button_MoveRowUp, this.GenerateUserReadableMnemonicString(btnMoveUp)));
            this.SetupToolTip(btnMoveDown, string.Format("{0} {1}", Resources.TOOLTIP_Button_MoveRowDown, this.GenerateUserReadableMnemonicString(btnMoveDown)));
            this.SetupToolTip(btnImportDpm, string.Format("{0} {1}", Resources.TOOLTIP_Button_ImportDPM, this.GenerateUserReadableMnemonicString(btnImportDpm)));
            // Export has no hotkey, so its tooltip is the file dialog title alone.
            this.SetupToolTip(btnExportDpm, Resources.FILEDIALOG_ExportFile);

            // assign button actions
            btnInsertAbove.Click += ((object sender, EventArgs args) =>
            {
                this.MenuItemClick_InsertBelow(null);
            });

            btnInsertBelow.Click += ((object sender, EventArgs args) =>
            {
                this.MenuItemClick_InsertAbove(null);
            });

            btnDeleteRow.Click += ((object sender, EventArgs args) =>
            {
                this.UserInteraction_DeleteSelectedRows();
            });

            btnMoveUp.Click += ((object sender, EventArgs args) =>
            {
                this.MenuItemClick_MoveUp();
            });

            btnMoveDown.Click += ((object sender, EventArgs args) =>
            {
                this.MenuItemClick_MoveDown();
            });

            btnImportDpm.Click += ((object sender, EventArgs args) =>
            {
                this.UserInteraction_ImportSettings();
            });

            btnExportDpm.Click += ((object sender, EventArgs args) =>
            {
                this.UserInteraction_ExportSettings();
            });

            if (btnAddSpecial != null)
            {
                // Alt+T is registered only when the special button exists, so the hotkey does
                // nothing for other data types.
                hotkeyButtons_[Keys.T | Keys.Alt] = btnAddSpecial;

                this.SetupToolTip(btnAddSpecial, string.Format("{0} {1}", Resources.TOOLTIP_Button_AddSpecialTemplateRow, this.GenerateUserReadableMnemonicString(btnAddSpecial)));

#pragma warning disable 665
                btnAddSpecial.Click += ((object sender, EventArgs args) =>
                {
                    // The clicked button is passed on so the popup menu can be placed against it.
                    this.UserInteraction_AddSpecialRule((sender as Button));
                });
#pragma warning restore 665
            }

            // add controls and overall properties
            if (btnAddSpecial == null)
            {
                // The order in this array is the order of the buttons on screen, left to right.
                flow.Controls.AddRange(new Control[] { btnInsertBelow, btnInsertAbove, btnDeleteRow, btnMoveUp, btnMoveDown, btnImportDpm, btnExportDpm });
            }
            else
            {
                flow.Controls.AddRange(new Control[] { btnInsertBelow, btnInsertAbove, btnDeleteRow, btnMoveUp, btnMoveDown, btnAddSpecial, btnImportDpm, btnExportDpm });
            }

            // The panel is handed over to the filterable grid, which places it in its own layout.
            parent.AddCustomPanel(flow);
        }

        /// <summary>
        /// Finds the key registered for a button and formats it in parentheses through
        /// KeysConverter. When a button has no entry, FirstOrDefault returns a default pair whose
        /// Key is Keys.None, and the method returns null.
        /// </summary>
        private string GenerateUserReadableMnemonicString(Button btn)
        {
            var found = this.hotkeyButtons_.FirstOrDefault(e => e.Value == btn);
            var key = found.Key;
            if (key == Keys.None)
            {
                return null;
            }

            return string.Format("({0})", new KeysConverter().ConvertToString(key));
        }

        /// <summary>
        /// Data is bound only once the control handle exists, and before the requested row is
        /// selected. SelectRowAndColumn needs the grid rows to be present.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.BindCopyOfDataSource();
            // so do edited cells
            this.gridView.GridControl.CellValueChanged += (sender, args) => this.Dirty = true;
            // Focuses the row and column supplied through ShowModal. A null SelectedRow skips this
            // step.
            this.SelectRowAndColumn(this.SelectedRow, this.SelectedColumn);
        }

        /// <summary>
        /// Binds the grid to DataSource for the current DataType and subscribes to the resulting
        /// list's change event. btnApply_Click calls it again after an apply that keeps the form
        /// open, and each call subscribes to the newly bound list.
        /// </summary>
        private void BindCopyOfDataSource()
        {
            this.gridView.GridControl.ApplyDataSource(this.DataType, this.DataSource, true);
            // rows added, removed or moved make the editor dirty, so Apply persists them
            ((BindingSourceList)this.gridView.GridControl.DataSource).BackingDataListChanged += (sender, args) => this.Dirty = true;
        }

        /// <summary>
        /// Builds the editor, lets the caller adjust the grid through setupAction before the dialog
        /// is shown, and shows it modally through the console. The result reports whether any cell
        /// edit was started, not whether anything was saved.
        /// </summary>
        public static bool ShowModal(SnapInGlobals globals, EntityDataType type, DataEntity dataSet, WriteToDataSourceDelegate persistFunc, DataEntity selectedRow, int selectedColumn, OneParamFunc<AutoConnectMappingGridView> setupAction = null)
        {
            MappingEditor editor = new MappingEditor(globals, type, dataSet, persistFunc)
                                   {
                                       SelectedRow = selectedRow,
                                       SelectedColumn = selectedColumn
                                   };

            if (setupAction != null)
            {
                setupAction(editor.gridView.GridControl);
            }

            globals.SnapIn.Console.ShowDialog(editor);

            return (editor.WasEdited);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        /// <summary>
        /// When a cell edit ends, edit mode is left, so the next cell entered is not opened for
        /// editing automatically.
        /// </summary>
        private void GridViewOnCellEndEdit(object sender, DataGridViewCellEventArgs args)
        {
            this.bEditMode_ = false;
        }

        /// <summary>
        /// Chains editing from cell to cell: while the edit-mode flag is set, entering a cell opens
        /// it for editing at once with its text selected.
        /// </summary>
        private void GridViewOnCellEnter(object sender, DataGridViewCellEventArgs args)
        {
            if (this.bEditMode_)
            {
                (sender as DataGridView).BeginEdit(true);
            }
        }

        /// <summary>
        /// Keyboard handling on the grid. Escape leaves edit mode, Return starts it, Space toggles
        /// and Backspace clears boolean cells, and Ctrl+C or Ctrl+V copies or pastes the selection
        /// when no cell is being edited.
        /// </summary>
        private void GridViewOnKeyDown(object sender, KeyEventArgs args)
        {
            AutoConnectMappingGridView grid = sender as AutoConnectMappingGridView;

            if (args.KeyCode == Keys.Escape)
            {
                this.bEditMode_ = false;
            }

            // Return is marked handled so the grid does not also move to the next row. The preview
            // visibility is refreshed because CellEditBegin may have just changed it.
            if (args.KeyCode == Keys.Return && this.bEditMode_ == false)
            {
                this.bEditMode_ = true;
                args.Handled = true;
                grid.BeginEdit(true);
                this.SetGroupPreviewVisibility(this.bGroupPreviewVisible);
            }

            if (args.KeyCode == Keys.Space || args.KeyCode == Keys.Back)
            {
                // in case the given cell(s) contains a checkbox,
                // toggle it
                IEnumerable<DataGridViewCell> cells = grid.SelectedCells.Cast<DataGridViewCell>();

                // Acts only when every selected cell holds a bool. If the selection mixes a
                // checkbox with a text cell, nothing changes. Space inverts each value and
                // Backspace sets each one to false.
                if (cells.All(x => x.ValueType == typeof(bool)))
                {
                    cells.ForEach(x =>
                    {
                        if (args.KeyCode == Keys.Space)
                        {
                            x.Value = !(bool)x.Value;
                        }

                        if (args.KeyCode == Keys.Back)
                        {
                            x.Value = false;
                        }
                    });
                }
            }

            if (args.Control)
            {
                if (args.KeyCode == Keys.C || args.KeyCode == Keys.V)
                {
                    // Copy and paste are ignored while a cell editor is open, so Ctrl+C and Ctrl+V
                    // in the editor act on the text box instead.
                    if (!grid.IsCurrentCellInEditMode)
                    {
                        IEnumerable<DataGridViewCell> cells = grid.SelectedCells.Cast<DataGridViewCell>();

                        if (args.KeyCode == Keys.C)
                        {
                            MappingEditor.ClipboardCopyGridSelection(grid);
                        }

                        if (args.KeyCode == Keys.V)
                        {
                            this.ClipboardPasteGridData(grid, cells);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pastes text in the GridSelectAsString format. The first line holds comma-separated
        /// property names, and each later line holds single-quoted values in the same column order.
        /// Rows are written from the topmost selected row downward, and new rows are added at the
        /// end when needed.
        /// </summary>
        private static void ApplyGridString(DataGridView source, IEnumerable<DataGridViewCell> selectedCells, string gridString)
        {
            // Each match is one quoted value, optionally followed by a line break, so the matches
            // are read as a flat sequence of cells.
            Regex rowPattern = new Regex(@"'(.*?)'([\r\n]{0,1})");

            var rows = rowPattern.Matches(gridString);
            // Newlines count the header plus one per data row, so subtracting one gives the data
            // row count. For example, "Name,Comment\n'a','b'\n'c','d'\n" has three newlines and
            // gives rowCount 2.
            var rowCount = string.IsNullOrEmpty(gridString) ? 0 : (gridString.Count(x => x == '\n') - 1);

            // determine the number of selected rows and the topmost selected row
            var selectedRowCount = selectedCells?.GroupBy(cell => cell.OwningRow).Select(cells => cells.Key).Count();
            // The paste starts at the row of the selected cell with the lowest row index. With no
            // selection, topRow is null and the rows count as 0 remaining.
            var topRow = selectedCells?.OrderBy(cell => cell.RowIndex).FirstOrDefault()?.OwningRow;

            // add as many rows as needed
            if (rows.Count > 0)
            {
                // calculate the amount of "data" rows 
                // (will be used to check if we have to add aditional rows)
                int rowsAvailable = source.Rows.Cast<DataGridViewRow>().Count(x => !x.IsNewRow);

                // calculate remaining fields at the end of the destination data set
                var rowsRemaining = (rowsAvailable - topRow?.Index) ?? 0;

                // Adds the shortfall at the end of the list. For example, with 5 data rows, a top
                // row at index 4 and 3 copied rows, 1 row remains, so 2 rows are added.
                if (rowCount > rowsRemaining)
                {
                    // add as many rows as needed
                    // (instead of adding one single row and reconstruct this "row string", we are just adding summy data)
                    for (int i = 0; i < (rowCount - rowsRemaining); i++)
                    {
                        // Each added row is marked dirty so it is written out on Apply.
                        MappingEditor.SetDirty((source.DataSource as BindingSourceList)?.AddNew());

                        if (topRow == null)
                        {
                            // With no selection, the paste starts at the last real row, which is
                            // the first of the rows just added.
                            topRow = source.Rows.Cast<DataGridViewRow>().Last(x => !x.IsNewRow);
                        }
                    }
                }

                // split by comma
                var copySet = gridString.TakeWhile(c => c != '\n' && c != '\r').Aggregate(String.Empty, (s, c) => s + c.ToString()).Split(',');

                // The header is split on commas and must name exactly as many fields as the grid
                // has columns. Otherwise the paste is logged and dropped before any value is
                // written.
                if (copySet.Length != source.ColumnCount)
                {
                    Log.Err(string.Format("pasted data has an incorrect format... pastedCols: {0} != sourceCols: {1}", copySet.Length, source.ColumnCount), "ApplyGridString");
                    return;
                }

                // create a data colum -> grid column dictionary
                Dictionary<string, DataGridViewColumn> cols = new Dictionary<string, DataGridViewColumn>();

                // Maps each DataPropertyName to its grid column, so values are placed by property
                // name rather than by position.
                source.Columns.Cast<DataGridViewColumn>().ForEach(x =>
                    {
                        cols.Add(x.DataPropertyName, x);
                    });

                if (topRow == null)
                {
                    Log.Err("startingRow is null, but should not!", "ApplyGridString");
                    return;
                }

                // Counts the cells written so far. The count modulo the header length picks the
                // target column, and each time it reaches a multiple of that length, writing moves
                // to the next row.
                int pastedCellCount = 0;

                // The outer loop repeats only when a single row was copied: it then writes the
                // same values into one row for each selected row. For example, one copied row with
                // three selected rows fills the top row and the two below it.
                do
                {
                    foreach (Match m in rows.Cast<Match>())
                    {
                        if (m.Groups.Count >= 2)
                        {
                            // determine target cell ...
                            var txt = copySet[(pastedCellCount++ % copySet.Length)];
                            // A header name that matches no column gives a null column here.
                            var col = cols.ContainsKey(txt) ? cols[txt] : null;

                            // apply value
                            var val = m.Groups[1].Value?.Replace("``~``", "'");
                            // The cell search also runs the field validator on the matched text,
                            // so the error markers are set before the value is written.
                            var cel = topRow.Cells.Cast<DataGridViewCell>().First(x =>
                            {
                                if (x.OwningColumn == col)
                                {
                                    MappingEditor.ValidateCell(source, x.ColumnIndex, x.RowIndex, m.Groups[1].Value);

                                    return true;
                                }

                                return false;
                            });

                            // "insert filler" checker
                            // - if found, we simply do not apply anything to the cell
                            //   therefor, leaving the cell as-is
                            cel.Value = (val == "\x01") ? cel.Value : val;

                            // advance to next row
                            if ((pastedCellCount % copySet.Length) == 0)
                            {
                                // When no row follows, the break ends the current pass through the
                                // matches, which leaves any remaining values unwritten.
                                int nextRow = topRow.Index + 1;

                                if ((source.RowCount < (nextRow + 1)))
                                {
                                    break;
                                }

                                topRow = source.Rows[nextRow];
                            }
                        }
                    }

                    // Each pass counts down one selected row; this count, together with the
                    // single-row condition above, stops the outer loop.
                    selectedRowCount--;
                } 
                while (selectedRowCount > 0 && rowCount == 1);
            }
        }

        /// <summary>
        /// Runs the validator declared for the row's type and field, if any, and records the
        /// outcome in three places: the cell's ErrorText, the row's ErrorText, and the row's
        /// CustomProperties. There it keeps a list under "invalidFields" and a per-field entry
        /// under "ErrorInfo::" plus the field name, for example "ErrorInfo::Comment". Without a
        /// validator, Ok is returned and nothing is marked. Any exception is swallowed, and the
        /// result reached so far is returned.
        /// </summary>
        private static ValidationResult ValidateCell(DataGridView source, int columnIndex, int rowIndex, object value)
        {
            // set default validation result
            ValidationResult result = ValidationResult.Ok;

            try
            {
                if ( 
                    (source == null) ||
                    ((columnIndex > source.ColumnCount) || (columnIndex < 0)) ||
                    ((rowIndex > source.RowCount) || (rowIndex < 0))
                   )
                {
                    // A null grid or an index outside the checked bounds counts as invalid without
                    // touching any cell.
                    return(ValidationResult.FieldInvalid);
                }

                var cell = source[columnIndex, rowIndex];
                var bls = cell.DataGridView.DataSource as BindingSourceList;
                var row = cell.OwningRow.DataBoundItem as DataEntity;
                var field = cell.OwningColumn.DataPropertyName;

                Type validator = null;

                if ((validator = DataEntity.GetValidateCallback(row?.GetType(), field)) != null)
                {
                    // this is the objects we are instanciating ... 
                    var validatorInterface = Activator.CreateInstance(validator) as IValidateField;

                    string validationResultMessage = null;

                    // and this is the operation we are applying
                    if (validatorInterface != null)
                    {
                        // The validator also receives the list's SourceRoot, so it can check the
                        // value against other data, and it may return its own message through the
                        // out parameter.
                        result = validatorInterface.Validate(row, field, value, bls?.SourceRoot, out validationResultMessage);
                    }

                    // per row validation
                    if (!(row.CustomProperties.ContainsKey("invalidFields")))
                    {
                        // The invalid-field list is created on first use, so the Remove and
                        // Contains calls below always find it.
                        row.CustomProperties["invalidFields"] = new List<string>(); // rule list object
                    }

                    // per cell validation
                    if (!HasFlagExtention.HasFlag(result, ValidationResult.FieldInvalid))
                    {
                        // A valid field clears its own cell error, removes itself from the invalid
                        // list, and removes its error-info entry.
                        source[columnIndex, rowIndex].ErrorText = null;

                        (row.CustomProperties["invalidFields"] as List<string>).Remove(field);
                        row.CustomProperties.Remove(string.Format("{0}{1}", "ErrorInfo::", field));

                        // per row validation
                        // if all other columns are empty as well, simply reset the error text
                        if (!string.IsNullOrEmpty(source.Rows[rowIndex].ErrorText))
                        {
                            // The row-level error is kept while any cell in the row still has
                            // error text, and cleared only when none does.
                            bool doReset = false;

                            for (int column = 0; column < source.ColumnCount; column++)
                            {
                                if (!String.IsNullOrEmpty(source[column, rowIndex].ErrorText))
                                {
                                    doReset = true;
                                    break;
                                }
                            }

                            if (!doReset)
                            {
                                source.Rows[rowIndex].ErrorText = null;
                            }
                        }
                    }
                    else
                    {
                        // per cell validation
                        source[columnIndex, rowIndex].ErrorText = (string.IsNullOrEmpty(validationResultMessage)) ? Resources.MESSAGE_InvalidData : validationResultMessage;

                        // per row validation
                        source.Rows[rowIndex].ErrorText = Resources.MESSAGE_InvalidData;


                        // A field enters the invalid list at most once, however often it fails
                        // validation.
                        if (!(row.CustomProperties["invalidFields"] as List<string>).Contains(field))
                        {
                            (row.CustomProperties["invalidFields"] as List<string>).Add(field);
                        }

                        // The error-info entry pairs an error icon with the generic invalid-data
                        // message, whatever message the validator returned.
                        var errorInfoRecord = Tuple.New(ErrorIcon.Error, Resources.MESSAGE_InvalidData);

                        row.CustomProperties[string.Format("{0}{1}", "ErrorInfo::", field)] = errorInfoRecord;
                    }
                }
            }
            catch { }

            return result; 
        }

        /// <summary>
        /// Produces the text that ApplyGridString reads: a header line of property names, then one
        /// line per included row with every cell single-quoted and comma-separated. Apostrophes
        /// inside values are written as ``~``. When copying a selection, unselected cells in an
        /// included row are written as the \x01 filler value so that a paste leaves them unchanged.
        /// </summary>
        private static string GridSelectAsString(DataGridView source, bool bIgnoreSelection)
        {
            // gather data as string
            string copySource = string.Empty;

            if (String.IsNullOrEmpty(copySource))
            {
                // create header record
                copySource = string.Join(",", source.Columns.Cast<DataGridViewColumn>().Select(ee => ee.DataPropertyName).ToArray());
                copySource += "\n";
            }

            // With bIgnoreSelection, every row is taken, as for CSV export. Otherwise a row is
            // taken if it is selected or has any selected cell. The grid's placeholder new row is
            // always skipped.
            foreach (DataGridViewRow row in source.Rows.Cast<DataGridViewRow>().Where(x => (bIgnoreSelection || x.Selected || x.Cells.Cast<DataGridViewCell>().Any(xx => xx.Selected))))
            {
                if (row.IsNewRow)
                {
                    continue;
                }

                var cells = row.Cells.Cast<DataGridViewCell>();

                if (cells.Any())
                {
                    copySource += string.Join(",", cells.Select(ee =>
                    {
                        if (bIgnoreSelection == false && ee.Selected == false)
                        {
                            return string.Format("'{0}'", "\x01");
                        }

                        return string.Format("'{0}'", ee.Value?.ToString().Replace("'", "``~``"));
                    }).ToArray());

                    copySource += "\n";
                }
            }

            return (copySource);
        }

        /// <summary>
        /// Replaces the clipboard text with the selected rows only.
        /// </summary>
        private static void ClipboardCopyGridSelection(DataGridView source)
        {
            Clipboard.Clear();
            Clipboard.SetText(MappingEditor.GridSelectAsString(source, false)); // false -> ie we ONLY want selected objects
        }

        /// <summary>
        /// After pasting, every grid row is validated, not only the rows written, so error markers
        /// across the grid match the new data.
        /// </summary>
        private void ClipboardPasteGridData(DataGridView source, IEnumerable<DataGridViewCell> cells)
        {
            MappingEditor.ApplyGridString(source, cells, Clipboard.GetText());
            
            foreach (DataGridViewRow row in source.Rows)
            {
                this.ValidateRow(row);
            }
        }

        /// <summary>
        /// A click inside the grid selects the clicked row and starts editing, unless several cells
        /// are already selected, in which case the multi-selection is kept. A click outside the
        /// cells ends editing, and a click on empty space also clears the selection.
        /// </summary>
        private void GridViewOnMouseClick(object sender, MouseEventArgs args)
        {
            AutoConnectMappingGridView grid = sender as AutoConnectMappingGridView;

            if (grid == null)
            {
                return;
            }

            var gridCell = grid.HitTest(args.X, args.Y);

            // The range checks exclude the header row and column, whose hit-test indices are -1.
            if (gridCell != null &&
                gridCell.RowIndex >= 0 && gridCell.RowIndex < grid.RowCount && // <- make sure that we are inside the grid
                gridCell.ColumnIndex >= 0 && gridCell.ColumnIndex < grid.ColumnCount)
            {
                if (grid.SelectedCells.Count > 1)
                {
                    return;
                }

                grid[0, gridCell.RowIndex].OwningRow.Selected = true;

                grid.BeginEdit(true); // if selected cell clicked, enter edit mode
                this.bEditMode_ = true;
            }
            else
            {
                grid.EndEdit(); // if on selected cell clicked again, quit edit mode
                this.bEditMode_ = false;

                // remove current selection in case there was
                // a miss meaning: the user clicked a place
                // where there is nothing
                if (gridCell != null && gridCell.Type == DataGridViewHitTestType.None)
                {
                    grid.SelectedCells.Cast<DataGridViewCell>().ForEach(x =>
                    {
                        x.Selected = false;
                    });
                }
            }
        }

        /// <summary>
        /// Builds the autocompletion list from the filter's backing entities: each entity's
        /// reference value and, when that value has neither a leading \\ nor a trailing \, the same
        /// value wrapped as a server path. For example, srv01 yields both srv01 and \\srv01\. With
        /// a null filter or root, the list is empty.
        /// </summary>
        private AutoCompleteStringCollection GenerateCompletion(DataEntity root, IDisplayableValueFilter filter)
        {
            // source the completion data
            var completions = new AutoCompleteStringCollection();

            if ((filter != null) && (root != null))
            {
                foreach (DataEntity entity in (filter.GetFiltersBackingData(root) ?? new DataEntity[] {}))
                {
                    if ((DataEntity.GetPropertyValue(entity, entity.GetReferencePropertyName()) as string) != null)
                    {
                        completions.Add(DataEntity.GetPropertyValue(entity, entity.GetReferencePropertyName()) as string);

                        // check for UNC default prefix and postfix
                        string curEntry = DataEntity.GetPropertyValue(entity, entity.GetReferencePropertyName()) as string;

                        if (!(curEntry.StartsWith(@"\\")) && !(curEntry.EndsWith(@"\")))
                        {
                            completions.Add(string.Format(@"\\{0}\", curEntry));
                        }
                    }
                }
            }

            return (completions);
        }

        /// <summary>
        /// Writes the group picked in the preview into the property of SelectedRow captured by
        /// CellEditBegin. How the value is written depends on the group's type. Affected rows are
        /// then revalidated, and both the editor and the picked group are marked dirty.
        /// </summary>
        private void groupPreview_GroupSelectionChanged(object sender, GroupChangeEventArgs e)
        {
            // "commit" current value
            DataEntity selection = e.Group as DataEntity;

            if (selection == null)
            {
                return;
            }

            // Ends any open cell edit first, so the editor's value does not overwrite the one
            // written below.
            this.gridView.GridControl.EndEdit();

            // persist selection
            string refName = selection.GetReferencePropertyName();
            Type selectionType = selection.GetType();

            // special handling for UNC prefixed & postfixed strings
            if (selectionType == typeof(PrinterTemplate))
            {
                // A template pick is written only when the current column's filter is backed by
                // server address groups. The reference value is copied as is, and a null value
                // becomes an empty string.
                var currentValueFilter = (this.gridView.GridControl.DataSource as BindingSourceList)?.GetValueFilter(this.SelectedRow, this.SelectedColumnPropertyName);
                currentValueFilter?.GetFiltersBackingData((this.gridView.GridControl.DataSource as BindingSourceList).SourceRoot);

                if (currentValueFilter?.GetFiltersBackingDataType() == typeof(ServerAddressGroup))
                {
                    string tmpRefVal = DataEntity.GetPropertyValue(selection, refName) as string ?? string.Empty;

                    DataEntity.SetPropertyValue(this.SelectedRow, this.SelectedColumnPropertyName, tmpRefVal);
                }
            }

            if (selectionType == typeof(AddressRangeGroup))
            {
                DataEntity.SetPropertyValue(this.SelectedRow, this.SelectedColumnPropertyName, DataEntity.GetPropertyValue(selection, refName));
            }
            else if (selectionType == typeof(TargetGroup))
            {
                DataEntity.SetPropertyValue(this.SelectedRow, this.SelectedColumnPropertyName, DataEntity.GetPropertyValue(selection, refName));

                MatchingMapAdditionalPrinters dataRow = this.SelectedRow as MatchingMapAdditionalPrinters;

                if (dataRow != null)
                {
                    foreach (Target target in (selection as TargetGroup).Targets)
                    {
                        // Picking a target group that contains a default printer sets
                        // SpecifiesDefaultPrinter on an additional-printers row. It never clears
                        // the flag.
                        if (target.IsDefaultPrinter > 0)
                        {
                            dataRow.SpecifiesDefaultPrinter = 1;
                        }
                    }
                }
            }
            else if (selectionType == typeof(ServerAddressGroup))
            {
                // Keeps the path part of the existing value and swaps only the server. For
                // example, if the pattern's second group of \\old\queue is queue and srv01 is
                // picked, the cell becomes \\srv01\queue. When there is no match, the path is
                // empty.
                string refVal = DataEntity.GetPropertyValue(this.SelectedRow, this.SelectedColumnPropertyName) as string ?? string.Empty;
                string serverVal = DataEntity.GetPropertyValue(selection, refName) as string;

                string pathVal = string.Empty;

                // found it !!!
                Match m = new Regex(DataEntityValidator.ServerGroupStringPattern).Match(refVal);
                if (m.Success && (m.Groups.Count > 2))
                {
                    pathVal = m.Groups[2].Value;
                }

                refVal = string.Format(ServerAddressStringPattern.Replace(@"\\", @"\") + @"{1}", serverVal, pathVal);

                DataEntity.SetPropertyValue(this.SelectedRow, this.SelectedColumnPropertyName, refVal);
            }

            // invalidate cells
            this.gridView.GridControl.SelectedCells.Cast<DataGridViewCell>().ForEach(x =>
            {
                this.gridView.GridControl.InvalidateCell(x);
            });

            // Only rows that contain a selected cell are revalidated.
            foreach (DataGridViewRow row in this.gridView.GridControl.Rows)
            {
                if (row.Cells.OfType<DataGridViewCell>().Any(cell => cell.Selected))
                {
                    this.ValidateRow(row);
                }
            }

            this.Dirty = true;
            selection.Dirty = true;
        }

        /// <summary>
        /// Looks up the EditorSelectionHelper attribute on the given property, creates its source
        /// from the server name and data source, creates its filter object, and joins the two.
        /// Without the attribute, or when the filter object is not an ISelectionHelper, it returns
        /// null. SingleOrDefault throws if the property carries more than one such attribute.
        /// </summary>
        private ISelectionHelper GetSelectionHelper(Type dataType, string propName)
        {
            // does the object we are fetching data for have the proper attribute?
            var helperAttribute = Types.Helpers.AllOfType<EditorSelectionHelperAttribute>(dataType, propName)?.SingleOrDefault();

            // instanciate the data fetcher & the filter
            if (helperAttribute != null)
            {
                var contentSource = Activator.CreateInstance(helperAttribute.SourceGenerator, new object[] { this.SnapInGlobals.ServerName, this.SnapInGlobals.DataSource }) as ISelectionHelperDataSource;
                var contentHelper = Activator.CreateInstance(helperAttribute.FilterGenerator) as ISelectionHelper;

                if (contentHelper != null)
                {
                    contentHelper.BackingData = contentSource;

                    return contentHelper;
                }
            }

            return null;
        }

        /// <summary>
        /// Gathers the edited cell's unfiltered reference value and the filter to preview with. A
        /// selection helper's filter takes precedence over the list's own value filter for that
        /// column.
        /// </summary>
        private void GatherPreviewObjects(BindingSourceList root, DataEntity row, string colPropName, out string referenceName, out IDisplayableValueFilter filter, out ISelectionHelper helper)
        {
            // does the object we are using in edit mode have an ISelectionHelper?
            // if yes, set it as cell content selector
            helper = this.GetSelectionHelper(row.GetType(), colPropName);

            // referenceName is used to look up the preview
            referenceName = root.GetUnfilteredPropertyValue(row, colPropName) as string;
            filter = helper?.Filter ?? root.GetValueFilter(row, colPropName);
        }

        /// <summary>
        /// Called by the grid when a cell edit begins. It records the row and property for later
        /// preview picks, chooses which group list to show from the filter's backing type, and
        /// selects the entry matching the cell's value. For any other backing type, the preview is
        /// marked hidden. It returns false on every path.
        /// </summary>
        public bool CellEditBegin(BindingSourceList root, DataEntity row, string propertyName)
        {
            this.WasEdited = true;

            this.SelectedRow = row;
            this.SelectedColumnPropertyName = propertyName;

            // get appropriate preview data
            string refName;
            ISelectionHelper helper;
            IDisplayableValueFilter filter;
            this.GatherPreviewObjects(root, row, propertyName, out refName, out filter, out helper);

            var groupDataType = filter?.GetFiltersBackingDataType();
            // By default a preview entry matches only when its escaped reference value equals the
            // cell's value, ignoring case. Server groups switch to the unanchored server-path
            // pattern, so the server name only has to occur inside the cell's value.
            string matchingPattern = "^{0}$";

            // source data 
            this.bGroupPreviewVisible = true;

            if (groupDataType == typeof(AddressRangeGroup))
            {
                this.ApplyDataToGroupPreview(EntityDataType.AddressGroups, root.SourceRoot);
            }
            else if (groupDataType == typeof(ServerAddressGroup))
            {
                matchingPattern = ServerAddressStringPattern;
                this.ApplyDataToGroupPreview(EntityDataType.ServerGroups, root.SourceRoot);
            }
            else if (groupDataType == typeof(TargetGroup))
            {
                this.ApplyDataToGroupPreview(EntityDataType.TargetGroups, root.SourceRoot);
            }
            else if (groupDataType == typeof(PrinterTemplateList))
            {
                PrinterTemplateList templates = null;

                // load the templates asynchronously
                this.DoAsync(() =>
                {
                    PrinterTemplateList newTemplateSet = new PrinterTemplateList(){ Templates = new List<PrinterTemplate>(helper?.BackingData?.GetSelectionHelperData()?.Cast<PrinterTemplate>()?.ToList() ?? new List<PrinterTemplate>())};

                    templates = newTemplateSet;
                },
                () =>
                {
                    this.ApplyDataToGroupPreview(EntityDataType.Templates, templates, false);

                    this.SelectInGroupPreview(refName, matchingPattern);
                });

                return(false);
            }
            else
            {
                this.bGroupPreviewVisible = false;
            }

            this.SelectInGroupPreview(refName, matchingPattern);

            return(false); 
        }

        /// <summary>
        /// Selects the preview entries whose reference value, escaped and formatted into the
        /// pattern, matches the given reference value. A null reference value selects nothing.
        /// </summary>
        private void SelectInGroupPreview(string referenceValue, string matchingPattern)
        {
            this.groupPreview.Select(e => StringMatch(referenceValue, string.Format(matchingPattern, Regex.Escape(DataEntity.GetPropertyValue(e, e.GetReferencePropertyName()) as string ?? string.Empty))));
        }

        /// <summary>
        /// Returns false unless both arguments are strings, and then matches ignoring case.
        /// </summary>
        private bool StringMatch(object value, object pattern)
        {
            if (!((value is string) && (pattern is string)))
            {
                return (false);
            }

            return (Regex.IsMatch(value as string, pattern as string, RegexOptions.IgnoreCase));
        }

        public void CellEditEnd(BindingSourceList root, DataEntity row, string propertyName)
        {
            MappingEditor.SetDirty(row);
        }

        /// <summary>
        /// Fills the preview with the given entity type. Except for templates, it installs the
        /// single-item-groups filter, removing it first so it is never added twice. Initialized is
        /// switched off during the change, presumably to suppress the preview's events, and
        /// switched back on afterwards.
        /// </summary>
        private void ApplyDataToGroupPreview(EntityDataType entityType, DataEntity data, bool bButtonsVisible = true)
        {
            this.groupPreview.ApplyDataSource(entityType, data, false);
            this.groupPreview.ButtonsVisible = bButtonsVisible;

            this.groupPreview.GridView.Initialized = false;

            if (entityType != EntityDataType.Templates)
            {
                BindingSourceList bindingSource = this.groupPreview.GridView.DataSource as BindingSourceList;
                
                if (bindingSource != null)
                {
                    var singleItemFilter = new SingleItemGroupsPropertyFilter();
                    
                    bindingSource.RemoveFilter(singleItemFilter);
                    bindingSource.AddFilter(singleItemFilter);
                }
            }

            this.groupPreview.GridView.Initialized = true;
        }

        /// <summary>
        /// Shows or hides the preview pane by collapsing the split container's second panel,
        /// restores the preview's previous Initialized state afterwards, and scrolls the current
        /// grid row back into view after the relayout.
        /// </summary>
        private void SetGroupPreviewVisibility(bool bVisible)
        {
            bool wasInitialized = this.groupPreview.GridView.Initialized;

            // make sure events are disabled here during manipulation
            this.groupPreview.GridView.Initialized = false; 

            var currentCell = this.gridView.GridControl.CurrentCell;

            // mechanism to expand DataGridView
            // * sometimes the DGV collapses / expands automatically
            // * when collapsed, the DGV's inner width does not update => causing horizontal scroll bars if the
            //   col width is greater than the visible width
            if (bVisible)
            {
                this.splitContainer1.Panel2Collapsed = false;
                this.splitContainer1.Panel2.Show();
            }
            else
            {
                this.splitContainer1.Panel2Collapsed = true;
                this.splitContainer1.Panel2.Hide();
            }            

            // restore last init state
            this.groupPreview.GridView.Initialized = wasInitialized;

            if (currentCell != null)
            {
                this.gridView.MakeRowVisible(currentCell.RowIndex, false);
            }
        }

        /// <summary>
        /// Focuses the grid, clears its selection, and selects every row whose bound item equals
        /// the given row. If the target column's cell is visible there, it becomes the current cell
        /// and enters edit mode.
        /// </summary>
        private void SelectRowAndColumn(DataEntity row, int column)
        {
            if (row == null)
            {
                return;
            }

            // select the given row "row"
            this.gridView.GridControl.Select();
            this.gridView.GridControl.Focus();
            this.gridView.GridControl.ClearSelection();

            // select row ...
            this.gridView.GridControl.Rows.Cast<DataGridViewRow>().Select(x => Tuple.New(x, x.DataBoundItem as DataEntity)).ForEach(e =>
            {
                if (row.Equals(e.Second))
                {
                    e.First.Selected = true;

                    var targetCell = e.First.Cells[column];

                    if (targetCell.Visible)
                    {
                        this.gridView.GridControl.CurrentCell = targetCell;
                        this.gridView.GridControl.BeginEdit(true);
                    }
                }
            });
        }

        /// <summary>
        /// Sets Dirty only on DataEntity instances. Null and other objects are ignored.
        /// </summary>
        private static void SetDirty(object o)
        {
            if (o is DataEntity)
            {
                (o as DataEntity).Dirty = true;
            }
        }

        /// <summary>
        /// Creates a new row, marks it dirty and inserts it at index 0. If the current filter
        /// leaves it visible, it is selected and scrolled into view.
        /// </summary>
        private void MenuItemClick_AddOnTop()
        {
            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            var newInstance = data?.CreateNew();
                
            MappingEditor.SetDirty(newInstance);

            data?.Insert(0, newInstance);

            var row = this.gridView.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == newInstance);

            if (row != null)
            {
                row.Selected = true;
                this.gridView.MakeRowVisible(row.Index, true);
            }

            this.OnGridControlDataSourceChanged(this.gridView.GridControl);
        }

        /// <summary>
        /// AddNew appends the new row at the end of the list. The lookup below finds no grid row
        /// when the filter hides it.
        /// </summary>
        private void MenuItemClick_AddToBottom()
        {
            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            var newInstance = data?.AddNew();

            MappingEditor.SetDirty(newInstance);

            var row = this.gridView.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == newInstance);

            if (row != null)
            {
                row.Selected = true;
                this.gridView.MakeRowVisible(row.Index, true);
            }

            this.OnGridControlDataSourceChanged(this.gridView.GridControl);
        }

        /// <summary>
        /// Inserts before the given cell's row, falling back to the first selected cell. For
        /// example, with a cell in row 3, the new row takes index 3 and the old row moves to 4.
        /// With no cell at all, the row goes to index 0.
        /// </summary>
        private void MenuItemClick_InsertAbove(DataGridViewCell cell)
        {
            if (cell == null)
            {
                cell = this.gridView.GridControl.SelectedCells?.Cast<DataGridViewCell>()?.FirstOrDefault();
            }

            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            var newInstance = data?.CreateNew();

            MappingEditor.SetDirty(newInstance);
            data?.Insert(cell?.RowIndex ?? 0, newInstance);

            var row = this.gridView.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == newInstance);

            if (row != null)
            {
                row.Selected = true;
                this.gridView.MakeRowVisible(row.Index, true);
            }

            this.OnGridControlDataSourceChanged(this.gridView.GridControl);
        }

        /// <summary>
        /// Inserts after the given or first selected cell's row; a cell in row 3 puts the new row
        /// at index 4. With no cell, the row goes to index 0. This variant scrolls by setting the
        /// first displayed row instead of calling MakeRowVisible.
        /// </summary>
        private void MenuItemClick_InsertBelow(DataGridViewCell cell)
        {
            if (cell == null)
            {
                cell = this.gridView.GridControl.SelectedCells?.Cast<DataGridViewCell>()?.FirstOrDefault();
            }

            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            var newInstance = data?.CreateNew();

            MappingEditor.SetDirty(newInstance);

            data?.Insert(((cell != null) ? cell.RowIndex + 1 : 0), newInstance);

            var row = this.gridView.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == newInstance);

            if (row != null)
            {
                row.Selected = true;
                this.gridView.GridControl.FirstDisplayedScrollingRowIndex = row.Index;
            }

            this.OnGridControlDataSourceChanged(this.gridView.GridControl);
        }

        /// <summary>
        /// Opens the group editor on the preview's data type and root, for the row under the given
        /// cell, and refreshes the form when the editor reports a change.
        /// </summary>
        private void MenuItemClick_EditGroup(DataGridViewCell cell)
        {
            if (
                GroupEditor.ShowModal(
                    this.SnapInGlobals,
                    this.groupPreview.EntityDataType,
                    (this.groupPreview.GridView.DataSource as BindingSourceList)?.SourceRoot as RootEntity,
                    EditMode.Edit,
                    (cell?.OwningRow.DataBoundItem as DataEntity),
                    null // not specific persistence delegate
                    )
                )
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Removes the data items behind all selected cells, in reverse order, while the grid is
        /// read-only. It does nothing when no cell is selected or when a text box has focus, so the
        /// Delete key still edits text there. Afterwards, it selects the row now at the first
        /// deleted index, or the row above it when the deletion reached the end.
        /// </summary>
        private void MenuItemClick_Delete()
        {
            this.gridView.GridControl.ReadOnly = true;

            // This is the lowest selected row index. For example, deleting row 4 of 5 leaves 4
            // rows; index 4 is then out of range, so row 3 is selected.
            int rowIndex = this.gridView.GridControl.SelectedCells.Cast<DataGridViewCell>().OrderBy(row => row.RowIndex).FirstOrDefault()?.RowIndex ?? -1;

            var source = this.GetFocusedControl(null);

            if (rowIndex == -1 || source is TextBox)
            {
                this.gridView.GridControl.ReadOnly = false;
                return;
            }

            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            // delete all selected rows
            this.gridView.GridControl.SelectedCells.Cast<DataGridViewCell>()
                                                   .Select(x => x.OwningRow.DataBoundItem)
                                                   .Distinct()
                                                   .ToList()
                                                   .ForEachReversed(x =>
                                                                    {
                                                                        data?.Remove(x);
                                                                    });

            this.gridView.GridControl.ReadOnly = false;
            this.OnGridControlDataSourceChanged(this.gridView.GridControl);

            // The reselection is queued to run later, so it happens after the grid has processed
            // the removals.
            this.DoAsync(null,
                         () =>
                         {
                             if (this.gridView.GridControl.RowCount > 0)
                             {
                                 DataGridViewCell selectCell = null;

                                 if (rowIndex < this.gridView.GridControl.RowCount)
                                 {
                                     selectCell = this.gridView.GridControl.Rows[rowIndex].Cells[0];
                                 }

                                 if (selectCell == null && rowIndex > 0)
                                 {
                                     selectCell = this.gridView.GridControl.Rows[rowIndex - 1].Cells[0];
                                 }

                                 if (selectCell != null)
                                 {
                                     this.gridView.GridControl.SelectCellAndRow(selectCell, true);
                                 }
                             }
                         });
        }

        private void UserInteraction_DeleteSelectedRows()
        {
            this.MenuItemClick_Delete();
        }

        /// <summary>
        /// Shows a small popup menu to the right of the special button, offering the two
        /// ignore-rule templates.
        /// </summary>
        private void UserInteraction_AddSpecialRule(Button btnSrc)
        {
            MenuItem special = new MenuItem(string.Format("{0}", Resources.LABEL_CAPTION_PrintersMatchingIgnored));
            MenuItem specialNetwork = new MenuItem(string.Format("{0}", Resources.LABEL_CAPTION_NetPrintersMatchingIgnored));

            special.Click += ((object sender, EventArgs args) =>
                              {
                                  this.UserInteraction_AddDoNotCreateRule();
                              });

            specialNetwork.Click += ((object sender, EventArgs args) =>
                                     {
                                         this.UserInteraction_AddDoNotCreateNetworkRule();
                                     });

            ContextMenu rightClickMenu = new ContextMenu(new[] {special, specialNetwork});

            rightClickMenu.Show(btnSrc, new Point(btnSrc.Width, 0));
        }

        /// <summary>
        /// Inserts a new row at the top and, for the dynamic printer matrix, fills it as a
        /// do-not-create rule. The target string is read from the DefaultValue attribute of the
        /// DoNotCreate enum member, and a caption is set as the comment. The row is then validated
        /// so its error markers show at once.
        /// </summary>
        private void UserInteraction_AddDoNotCreateRule()
        {
            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            var newInstance = data?.CreateNew();
            
            MappingEditor.SetDirty(newInstance);

            data?.Insert(0, newInstance);

            var row = this.gridView.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == newInstance);

            if (row != null)
            {
                row.Selected = true;
                this.gridView.MakeRowVisible(row.Index, true);
            }

            if (this.DataType == EntityDataType.DynamicPrinterMatrix)
            {
                var dpmEntry = newInstance as MatchingDynamicPrinterMatrix;

                if (dpmEntry != null)
                {
                    dpmEntry.TargetString = Helpers.GetName<DefaultValueAttribute>(TargetStringSpecialType.DoNotCreate, "Value");
                    dpmEntry.Comment = string.Format("{0}", Resources.LABEL_CAPTION_PrintersMatchingIgnored);
                }
                else
                {
                    Log.Err("dpmEntry is null, but should not!", "UserInteraction_AddDoNotCreateRule");
                }
            }
          
            this.ValidateRow(row); // will force validation of the current row
            this.OnGridControlDataSourceChanged(this.gridView.GridControl);
        }

        /// <summary>
        /// Same as the plain ignore rule, but the printer name pattern is also set, so the rule
        /// covers the printer names that pattern matches.
        /// </summary>
        private void UserInteraction_AddDoNotCreateNetworkRule()
        {
            BindingSourceList data = this.gridView.GridControl.DataSource as BindingSourceList;

            var newInstance = data?.CreateNew();

            MappingEditor.SetDirty(newInstance);

            data?.Insert(0, newInstance);

            var row = this.gridView.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == newInstance);

            if (row != null)
            {
                row.Selected = true;
                this.gridView.MakeRowVisible(row.Index, true);
            }

            if (this.DataType == EntityDataType.DynamicPrinterMatrix)
            {
                var dpmEntry = newInstance as MatchingDynamicPrinterMatrix;

                if (dpmEntry != null)
                {
                    dpmEntry.PrinterName = @"\\\\%";
                    dpmEntry.TargetString = Helpers.GetName<DefaultValueAttribute>(TargetStringSpecialType.DoNotCreate, "Value");
                    dpmEntry.Comment = string.Format("{0}", Resources.LABEL_CAPTION_NetPrintersMatchingIgnored);
                }
                else
                {
                    Log.Err("dpmEntry is null, but should not!", "UserInteraction_AddDoNotCreateNetworkRule");
                }
            }

            this.ValidateRow(row);
            this.OnGridControlDataSourceChanged(this.gridView.GridControl);
        }

        /// <summary>
        /// Validates each cell of the row with its current value.
        /// </summary>
        private void ValidateRow(DataGridViewRow r)
        {
            // A new row that the filter hides has no grid row to validate.
            if (r == null)
            {
                return;
            }

            foreach (DataGridViewCell cell in r.Cells)
            {
                // validate the cell and (maybe) force a PlausibilityCheck callback
                MappingEditor.ValidateCell(r.DataGridView, cell.ColumnIndex, cell.RowIndex, cell.Value);
            }
        }

        /// <summary>
        /// Writes all rows, not only the selected ones, in the header-plus-quoted-lines format to
        /// the chosen file. The same format can be pasted back through ApplyGridString.
        /// </summary>
        private void UserInteraction_ExportSettings()
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                DefaultExt = ".csv",
                Filter = "Comma seperated values|*.csv",
                Title = string.Format("{0}", Resources.FILEDIALOG_ExportFile)
            };

            // get file name
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                // open the file exclusive and write out the content
                using (System.IO.StreamWriter stream = System.IO.File.CreateText(sfd.FileName))
                {
                    stream.Write(MappingEditor.GridSelectAsString(this.gridView.GridControl, true));
                }
            }
        }

        /// <summary>
        /// Parses the chosen CSV with the importer for additional printers or, for every other
        /// type, the importer for the dynamic printer matrix. Only when at least one entity comes
        /// back are the existing rows replaced; an empty or unreadable file leaves the grid as it
        /// was.
        /// </summary>
        private void UserInteraction_ImportSettings()
        {
            OpenFileDialog ofd = new OpenFileDialog()
            {
                DefaultExt = ".csv",
                Filter = "Comma seperated values|*.csv",
                Title = string.Format("{0}", Resources.FILEDIALOG_ImportFile)
            };

            // get file name
            if (ofd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            using (System.IO.StreamReader stream = System.IO.File.OpenText(ofd.FileName))
            {
                IEnumerable<DataEntity> applyList = null;

                // should be a switch but currently can't handle it, because of scope
                if (this.DataType == EntityDataType.MapAdditionalPrinters)
                {
                    var strictApplyList = CommaSeperatedValuesDataSource.ImportMappingAdditionalPrinters(stream.ReadToEnd());
                    applyList = (strictApplyList != null) ? strictApplyList.Cast<DataEntity>() : null;
                }
                else
                {
                    var strictApplyList = CommaSeperatedValuesDataSource.ImportDynamicPrinterMatrix(stream.ReadToEnd());
                    applyList = (strictApplyList != null) ? strictApplyList.Cast<DataEntity>() : null;
                }

                // read once: the import parses the file lazily
                applyList = applyList?.ToList();
                if (applyList != null && applyList.Any())
                {
                    // delete all rows, once the file gave rows to replace them; Mono's grid leaves the current cell of a cleared list and fails, so none is current
                    this.gridView.GridControl.CurrentCell = null;
                    (this.gridView.GridControl.DataSource as BindingSourceList)?.Clear();
                    this.ImportExternalEntities(applyList, this.gridView.GridControl);
                }

                this.OnGridControlDataSourceChanged(this.gridView.GridControl);
            }
        }

        /// <summary>
        /// Appends one new list row per imported entity, copies the entity's values into it, marks
        /// it dirty, and gives it a fresh identifier, so imported rows never reuse identifiers from
        /// the file. The grid must be bound to a BindingSourceList.
        /// </summary>
        private void ImportExternalEntities(IEnumerable<DataEntity> incomming, AutoConnectMappingGridView grid)
        {
            BindingSourceList bindingList = grid.DataSource as BindingSourceList;

            foreach (DataEntity import in incomming)
            {
                DataEntity newInstance = bindingList.AddNew() as DataEntity;

                newInstance.DeepOverwriteWith(import, false, true);

                // trigger dirty flag by accessing with set method
                MappingEditor.SetDirty(newInstance);

                // generate a new identifier
                DataEntityReferences.GenerateIdentifier(newInstance as IIdentityEntity);
            }
        }

        private void MenuItemClick_Refresh()
        {
            this.Refresh();
        }

        /// <summary>
        /// Moves the distinct items behind the selected cells down one place each, in selection
        /// order, while the grid is read-only. It then reselects their rows and scrolls to the
        /// first selected row. With nothing selected, the grid is simply unlocked.
        /// </summary>
        private void MenuItemClick_MoveDown()
        {
            this.gridView.GridControl.ReadOnly = true;

            BindingSourceList bls = this.gridView.GridControl.DataSource as BindingSourceList;
            var rows = this.gridView.GridControl.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow.DataBoundItem).Distinct().ToList();

            if (rows.Count <= 0)
            {
                this.gridView.GridControl.ReadOnly = false;
                return;
            }

            rows.ForEach(x =>
                         {
                             bls?.MoveItemDown(x);
                         });
          
            foreach (DataGridViewRow row in this.gridView.GridControl.Rows)
            {
                if (rows.Contains(row.DataBoundItem))
                {
                    this.gridView.GridControl.SelectCellAndRow(row.Cells.Cast<DataGridViewCell>().FirstOrDefault(), false);
                }
            }

            this.gridView.GridControl.ReadOnly = false;
            this.gridView.MakeRowVisible(this.gridView.GridControl.SelectedRows[0].Index, false);
        }

        /// <summary>
        /// Mirror of MenuItemClick_MoveDown, except that the items are moved up in reverse
        /// selection order.
        /// </summary>
        private void MenuItemClick_MoveUp()
        {
            this.gridView.GridControl.ReadOnly = true;

            BindingSourceList bls = this.gridView.GridControl.DataSource as BindingSourceList;
            var rows = this.gridView.GridControl.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow.DataBoundItem).Distinct().ToList();

            if (rows.Count <= 0)
            {
                this.gridView.GridControl.ReadOnly = false;
                return;
            }

            rows.ForEachReversed(x =>
                                 {
                                     bls?.MoveItemUp(x);
                                 });

            foreach (DataGridViewRow row in this.gridView.GridControl.Rows)
            {
                if (rows.Contains(row.DataBoundItem))
                {
                    this.gridView.GridControl.SelectCellAndRow(row.Cells.Cast<DataGridViewCell>().FirstOrDefault(), false);
                }
            }

            this.gridView.GridControl.ReadOnly = false;
            this.gridView.MakeRowVisible(this.gridView.GridControl.SelectedRows[0].Index, false);
        }

        /// <summary>
        /// Dispatches a context-menu item by its Name. The screen point stored in the menu's Tag at
        /// right-click finds the cell under the click. That cell is selected first, except for
        /// Delete, which keeps the existing multi-selection.
        /// </summary>
        private void OnContextMenuClick(object sender, EventArgs args)
        {
            MenuItem item = sender as MenuItem;

            if (item == null)
            {
                return;
            }

            DataGridView source = ((item.Parent as ContextMenu)?.SourceControl as DataGridView);

            // An open cell edit is cancelled, so its uncommitted value is not written into a row
            // that is about to move or be removed.
            source.CancelEdit();

            var cursorLocation = item.Parent.Tag as Point? ?? Point.Empty;
            var cell = source.GetCellAtScreenLocation(cursorLocation);

            if (cell != null && item.Name != "CONTEXT_Edit_Delete")
            {
                source.SelectCellAndRow(cell, true);
            }

            switch (item.Name)
            {
                case "CONTEXT_Edit_AddOnTop":
                    this.MenuItemClick_AddOnTop();
                    break;
                case "CONTEXT_Edit_AddToBottom":
                    this.MenuItemClick_AddToBottom();
                    break;
                case "CONTEXT_Edit_Delete":
                    this.MenuItemClick_Delete();
                    break;
                case "CONTEXT_Edit_InsertAbove":
                    this.MenuItemClick_InsertAbove(cell);
                    break;
                case "CONTEXT_Edit_InsertBelow":
                    this.MenuItemClick_InsertBelow(cell);
                    break;
                case "CONTEXT_Edit_Edit":
                    this.MenuItemClick_EditGroup(cell);
                    break;
            }
        }

        /// <summary>
        /// Builds the row menu for the main grid only, with menu item names matching the cases in
        /// OnContextMenuClick. Any other control gets null.
        /// </summary>
        private ContextMenu CreateContextMenuFor(Control source)
        {
            // create main context menu
            if (source == this.gridView.GridControl)
            {
                return (new ContextMenu(new[]
                                        {
                                            new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_AddOnTop), this.OnContextMenuClick) { Name = "CONTEXT_Edit_AddOnTop" },
                                            new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_AddToBottom), this.OnContextMenuClick) { Name = "CONTEXT_Edit_AddToBottom" },

                                            new MenuItem("-"),
                                            new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_Delete), this.OnContextMenuClick) { Name = "CONTEXT_Edit_Delete" },
                                            new MenuItem("-"),

                                            new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_InsertAbove), this.OnContextMenuClick) { Name = "CONTEXT_Edit_InsertAbove" },
                                            new MenuItem(string.Format("{0}", Resources.CONTEXT_Edit_InsertBelow), this.OnContextMenuClick) { Name = "CONTEXT_Edit_InsertBelow" },                                        
                                        }));
            }

            return (null);
        }

        /// <summary>
        /// Attaches the menu to a grid. Items that need a cell are greyed out when the right-click
        /// hit no cell, and a single right-click on a cell or row shows the menu at the cursor.
        /// </summary>
        private void ApplyEditorContextMenu(Control target)
        {
            ContextMenu contextMenu = this.CreateContextMenuFor(target);

            if (contextMenu == null)
            {
                return;
            }

            string[] needsCell = new[] { "CONTEXT_Edit_InsertAbove", "CONTEXT_Edit_InsertBelow", "CONTEXT_Edit_Delete", "CONTEXT_Edit_Edit" };

            contextMenu.Popup += (sender, args) =>
                                {
                                    ContextMenu m = sender as ContextMenu;

                                    if (m == null)
                                    {
                                        return;
                                    }

                                    m.MenuItems.Cast<MenuItem>().ForEach(x =>
                                                                         {
                                                                             if (needsCell.Contains(x.Name))
                                                                             {
                                                                                 // Reads the screen point that the MouseClick handler
                                                                                 // below stored in the menu's Tag.
                                                                                 x.Enabled = (target as DataGridView).GetCellAtScreenLocation(((sender as ContextMenu)?.Tag as Point? ?? Point.Empty)) != null;
                                                                             }
                                                                         });
                                };

            if (target is DataGridView)
            {
                (target as DataGridView).MouseClick += (sender, args) =>
                                                {
                                                    var ht = (sender as DataGridView).HitTest(args.X, args.Y);
                            
                                                    // Clicks on column headers and empty space are
                                                    // ignored. Row-header clicks still pass, because
                                                    // they carry a row index.
                                                    if (ht == null || ht.Type != DataGridViewHitTestType.Cell && ht.RowIndex == -1)
                                                    {
                                                        return;
                                                    }

                                                    if (args.Button == MouseButtons.Right && args.Clicks == 1)
                                                    {
                                                        // The click point is saved in screen coordinates,
                                                        // because OnContextMenuClick and the Popup handler
                                                        // look the cell up by screen location.
                                                        contextMenu.Tag = (sender as Control).PointToScreen(args.Location);
                                                        contextMenu.Show(sender as Control, (sender as Control).PointToClient(new Point(Cursor.Position.X, Cursor.Position.Y)));
                                                    }
                                                };
            }
        }

        /// <summary>
        /// Handles both OK and Apply. It validates first and, on failure, keeps the dialog open. It
        /// then runs the apply step, and only the OK button sets DialogResult to OK.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!this.gridView.ValidateGridDataBeforeSave())
            {
                this.DialogResult = DialogResult.None;
                return;
            }

            // btn OK contains "manual" apply 
            this.btnApply_Click(sender, e);
            // btnOk carries no DialogResult, so a refusal above keeps the editor open; Apply (wired here too) keeps it open
            if (sender == this.btnOk)
                this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Does nothing but clear Dirty when no changes are pending. Otherwise it validates the
        /// grid, copies the grid's root into DataSource, creates groups for references that need
        /// them, and calls the persistence delegate. A validation failure returns before Dirty is
        /// cleared, so the changes stay pending.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if (this.Dirty)
            {
                // check for validation errors
                if (!this.gridView.ValidateGridDataBeforeSave())
                {
                    // do not care if user clicked OK button above or wants to apply the current state
                    // validation failed => Apply phase aborted
                    return;
                }

                this.DataSource.DeepOverwriteWith((this.gridView.GridControl.DataSource as BindingSourceList)?.SourceRoot, false, true);

                // drop implicit group dependencies by auto creation
                GroupTools.AutoCreateGroupsForIllegalReferences(this.DataSource as RootEntity, this.DataType);

                // The element arguments are null and isNewElement keeps its default of false, so
                // the delegate receives the whole data set rather than a single row.
                this.persistFunc_(this.DataType, this.DataSource, null, null);

                // Apply merges new rows themselves into the table; the editor, if kept open, goes on with a copy of it,
                // so later edits reach the table only by Apply or OK, filtered as before
                if (sender != this.btnOk)
                {
                    // When the form stays open, the grid is rebound and the filter re-applied, so
                    // the view continues from the applied state.
                    this.BindCopyOfDataSource();
                    this.gridView.ApplyFilter();
                }
            }

            this.Dirty = false;
        }

        private void splitter_SplitterMoving(object sender, SplitterEventArgs e)
        {
            Cursor.Current = Cursors.NoMoveVert;
        }

        /// <summary>
        /// Opens the group editor in new mode on a fresh item created in a separate list over the
        /// preview's root, and refreshes the form when the editor reports a change. The new item is
        /// marked dirty whatever the editor returns.
        /// </summary>
        private void groupPreview_AddNewGroup(object sender, EventArgs e)
        {
            var groupList = this.groupPreview.GridView.DataSource as BindingSourceList;

            if (groupList == null)
            {
                return;
            }

            BindingSourceList newGroupList = new BindingSourceList(groupPreview.EntityDataType, groupList.SourceRoot);

            DataEntity newGroup = newGroupList.AddNew() as DataEntity;

            if (GroupEditor.ShowModal(this.SnapInGlobals, this.groupPreview.EntityDataType, groupList.SourceRoot as RootEntity, EditMode.New, newGroup, null))
            {
                this.Refresh();
            }

            newGroup.Dirty = true;
        }

        /// <summary>
        /// Redraws the grid and reloads the preview from its current data source, then restores the
        /// preview's previous selection.
        /// </summary>
        public override void Refresh()
        {
            base.Refresh();
            this.gridView.GridControl.Invalidate();

            var selectedGroup = this.groupPreview.Selected;

            this.ApplyDataToGroupPreview(this.groupPreview.EntityDataType, this.groupPreview.DataSource);

            this.groupPreview.Select(selectedGroup);
        }

        /// <summary>
        /// Outside cell editing, a key combination that matches a registered hotkey clicks its
        /// button, and normal processing continues. While a cell is being edited, hotkeys are
        /// skipped, so keys such as Delete and Insert reach the editor, and Escape cancels the edit
        /// before processing passes on.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (!this.gridView.GridControl.IsCurrentCellInEditMode)
            {
                // global handling for the cell hotkeys
                foreach (var hotKeyValuePair in this.hotkeyButtons_)
                {
                    if (hotKeyValuePair.Key == keyData)
                    {
                        hotKeyValuePair.Value.PerformClick();
                    }
                }

                return(base.ProcessCmdKey(ref msg, keyData));
            }
            else
            {
                if (keyData == Keys.Escape)
                {
                    this.gridView.GridControl.CancelEdit();
                }
            }

            return (this.PassProcessCmdKey(ref msg, keyData));
        }

        #region Component designer generated code

        /// <summary> 
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the tooltips created in SetupToolTip.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingEditor));
            DalroTo.AutoConnect.MMC.Data.FilterProperty filterProperty1 = new DalroTo.AutoConnect.MMC.Data.FilterProperty();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gridView = new DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls.AutoConnectFilterableGridView();
            this.groupPreview = new DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls.AutoConnectGroupPreview();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miAddOnTop = new System.Windows.Forms.ToolStripMenuItem();
            this.miAddToBottom = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.miInsertAbove = new System.Windows.Forms.ToolStripMenuItem();
            this.miInsertBelow = new System.Windows.Forms.ToolStripMenuItem();
            this.flowLayoutOKButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnApply = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.FormFooter_DB_Location_label = new System.Windows.Forms.Label();
            this.flowLayoutCaption = new System.Windows.Forms.FlowLayoutPanel();
            this.lCaption = new System.Windows.Forms.Label();
            this.lSubDescription = new System.Windows.Forms.Label();
            this.tableLayoutFooterAndButtons = new System.Windows.Forms.TableLayoutPanel();
            this.mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.flowLayoutOKButtons.SuspendLayout();
            this.flowLayoutCaption.SuspendLayout();
            this.tableLayoutFooterAndButtons.SuspendLayout();
            this.mainTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
            this.splitContainer1.Panel1.Controls.Add(this.gridView);
            // 
            // splitContainer1.Panel2
            // 
            resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
            this.splitContainer1.Panel2.Controls.Add(this.groupPreview);
            // 
            // gridView
            // 
            resources.ApplyResources(this.gridView, "gridView");
            this.gridView.DrawModernBorder = true;
            filterProperty1.AllowWildcardMatch = false;
            filterProperty1.FilterInstance = null;
            filterProperty1.HintText = "N/A";
            filterProperty1.Identity = "{4D36C08F-DEED-4796-AB44-DF706495F9BE}";
            filterProperty1.IgnoredProperties = null;
            filterProperty1.InvertResult = false;
            filterProperty1.Or = null;
            filterProperty1.PropertyName = null;
            filterProperty1.Value = null;
            this.gridView.FilterProperty = filterProperty1;
            this.gridView.GridControlDataSourceChanged = null;
            this.gridView.HelpText = null;
            this.gridView.Name = "gridView";
            // 
            // groupPreview
            // 
            resources.ApplyResources(this.groupPreview, "groupPreview");
            this.groupPreview.ButtonsVisible = true;
            this.groupPreview.Name = "groupPreview";
            this.groupPreview.GroupSelectionChanged += new System.EventHandler<DalroTo.MMC.CoreUI.UserControls.GroupChangeEventArgs>(this.groupPreview_GroupSelectionChanged);
            this.groupPreview.AddNewGroup += new System.EventHandler(this.groupPreview_AddNewGroup);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAddOnTop,
            this.miAddToBottom,
            this.toolStripMenuItem1,
            this.miDelete,
            this.toolStripMenuItem2,
            this.miInsertAbove,
            this.miInsertBelow});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.ShowImageMargin = false;
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // miAddOnTop
            // 
            this.miAddOnTop.Name = "miAddOnTop";
            resources.ApplyResources(this.miAddOnTop, "miAddOnTop");
            // 
            // miAddToBottom
            // 
            this.miAddToBottom.Name = "miAddToBottom";
            resources.ApplyResources(this.miAddToBottom, "miAddToBottom");
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            // 
            // miDelete
            // 
            this.miDelete.Name = "miDelete";
            resources.ApplyResources(this.miDelete, "miDelete");
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            // 
            // miInsertAbove
            // 
            this.miInsertAbove.Name = "miInsertAbove";
            resources.ApplyResources(this.miInsertAbove, "miInsertAbove");
            // 
            // miInsertBelow
            // 
            this.miInsertBelow.Name = "miInsertBelow";
            resources.ApplyResources(this.miInsertBelow, "miInsertBelow");
            // 
            // flowLayoutOKButtons
            // 
            resources.ApplyResources(this.flowLayoutOKButtons, "flowLayoutOKButtons");
            this.flowLayoutOKButtons.Controls.Add(this.btnApply);
            this.flowLayoutOKButtons.Controls.Add(this.btnCancel);
            this.flowLayoutOKButtons.Controls.Add(this.btnOk);
            this.flowLayoutOKButtons.Name = "flowLayoutOKButtons";
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Name = "btnApply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // FormFooter_DB_Location_label
            // 
            resources.ApplyResources(this.FormFooter_DB_Location_label, "FormFooter_DB_Location_label");
            this.FormFooter_DB_Location_label.BackColor = System.Drawing.SystemColors.Control;
            this.FormFooter_DB_Location_label.Name = "FormFooter_DB_Location_label";
            // 
            // flowLayoutCaption
            // 
            resources.ApplyResources(this.flowLayoutCaption, "flowLayoutCaption");
            this.flowLayoutCaption.BackColor = System.Drawing.SystemColors.Control;
            this.flowLayoutCaption.Controls.Add(this.lCaption);
            this.flowLayoutCaption.Controls.Add(this.lSubDescription);
            this.flowLayoutCaption.Name = "flowLayoutCaption";
            // 
            // lCaption
            // 
            resources.ApplyResources(this.lCaption, "lCaption");
            this.lCaption.ForeColor = System.Drawing.Color.DimGray;
            this.lCaption.Name = "lCaption";
            // 
            // lSubDescription
            // 
            resources.ApplyResources(this.lSubDescription, "lSubDescription");
            this.lSubDescription.ForeColor = System.Drawing.Color.DimGray;
            this.lSubDescription.Name = "lSubDescription";
            // 
            // tableLayoutFooterAndButtons
            // 
            resources.ApplyResources(this.tableLayoutFooterAndButtons, "tableLayoutFooterAndButtons");
            this.tableLayoutFooterAndButtons.Controls.Add(this.flowLayoutOKButtons, 0, 0);
            this.tableLayoutFooterAndButtons.Controls.Add(this.FormFooter_DB_Location_label, 0, 0);
            this.tableLayoutFooterAndButtons.Name = "tableLayoutFooterAndButtons";
            // 
            // mainTableLayoutPanel
            // 
            resources.ApplyResources(this.mainTableLayoutPanel, "mainTableLayoutPanel");
            this.mainTableLayoutPanel.Controls.Add(this.tableLayoutFooterAndButtons, 0, 2);
            this.mainTableLayoutPanel.Controls.Add(this.splitContainer1, 0, 1);
            this.mainTableLayoutPanel.Controls.Add(this.flowLayoutCaption, 0, 0);
            this.mainTableLayoutPanel.Name = "mainTableLayoutPanel";
            // 
            // MappingEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainTableLayoutPanel);
            this.Name = "MappingEditor";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.flowLayoutOKButtons.ResumeLayout(false);
            this.flowLayoutCaption.ResumeLayout(false);
            this.flowLayoutCaption.PerformLayout();
            this.tableLayoutFooterAndButtons.ResumeLayout(false);
            this.tableLayoutFooterAndButtons.PerformLayout();
            this.mainTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Its first panel holds the main grid and its second the group preview;
        /// SetGroupPreviewVisibility collapses and restores the second panel.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutCaption;
        private System.Windows.Forms.Label lCaption;
        /// <summary>
        /// The filterable grid; its GridControl is the DataGridView that all row operations act on.
        /// </summary>
        private AutoConnectFilterableGridView gridView;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem miAddOnTop;
        private System.Windows.Forms.ToolStripMenuItem miAddToBottom;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem miDelete;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem miInsertAbove;
        private System.Windows.Forms.ToolStripMenuItem miInsertBelow;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutOKButtons;
        private System.Windows.Forms.Button btnApply;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        /// <summary>
        /// Side list of groups or templates, filled by ApplyDataToGroupPreview during cell edits.
        /// </summary>
        private AutoConnectGroupPreview groupPreview;
        /// <summary>
        /// Shows the total and visible row counts set by OnGridControlDataSourceChanged.
        /// </summary>
        private System.Windows.Forms.Label lSubDescription;
        /// <summary>
        /// Footer text naming the host of the configuration source, or the local-server text; it is
        /// set in the constructor.
        /// </summary>
        private System.Windows.Forms.Label FormFooter_DB_Location_label;
        private System.Windows.Forms.TableLayoutPanel tableLayoutFooterAndButtons;

        #endregion

        private System.Windows.Forms.TableLayoutPanel mainTableLayoutPanel;
    }
}

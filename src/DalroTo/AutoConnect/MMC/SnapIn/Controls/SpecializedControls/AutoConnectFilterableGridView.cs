/*
 * Wraps a mapping grid in a bordered panel with a search bar above it, and turns the search text
 * into filters on the grid's BindingSourceList. Each keystroke restarts a 500 ms timer, so
 * ApplyFilter runs once typing pauses. ApplyFilter drops the previous search filter, skips
 * properties of hidden columns, and adds either a free-text filter or, for "key:value" pairs,
 * filters built from the entity's filter-key attributes. A filter button appears only when
 * SearchFilterItems has entries and opens a pop-up panel of those items; a polling timer hides
 * that panel once the mouse has been away long enough. Cell validation results are kept on each
 * DataEntity in CustomProperties under "invalidFields" and "ErrorInfo::<property>", and the
 * list-change handler and the pre-save check read them back.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.UserControls;
using DalroTo.MMC.CoreUI.UserControls.Constants;
using ButtonState = System.Windows.Forms.ButtonState;
using ContainerExtensions = DalroTo.MMC.CoreUI.Tools.ContainerExtensions;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls
{
   public class AutoConnectFilterableGridView : ModernBorderPanel
   {
      #region member variables

      #region private member variables

      /// <summary>
      /// Static, so one lock object is shared by every instance; it guards filterText_ between
      /// OnFilterTextChanged, which writes it, and ApplyFilter, which reads it.
      /// </summary>
      private static readonly object  filterLock_ = new object();
      #endregion
      #region public member variables

      public AutoConnectMappingGridView GridControl => grid_;

      /// <summary>
      /// Each assignment stores the callback and subscribes a lambda to the grid's
      /// DataSourceChanged event. That lambda invokes whatever dataSourceChanged_ holds when the
      /// event fires, and its bool result is discarded. ApplyFilter, UpdateFilterItem and
      /// RemoveFilterItem also invoke the callback directly with the grid.
      /// </summary>
      public ContainerExtensions.OneParamOneResultFunc<DataGridView, bool> GridControlDataSourceChanged { get => dataSourceChanged_; set { dataSourceChanged_ = value; GridControl.DataSourceChanged += (sender, args) => { dataSourceChanged_?.Invoke(sender as DataGridView); }; } }

      public new string Name
      {
         get { return base.Name; }
         set
         {
            // Each child that already exists is renamed to this control's name, a backslash and a
            // fixed identifier string. Children created later by SetupFilterPanel get only the
            // bare identifier.
            base.Name = value;
            if (grid_ != null)
               grid_.Name = $"{Name}\\{"{A4D24FFB-B9DF-4E73-806D-14C05FED41C2}"}";
            if (txtSearch_ != null)
               txtSearch_.Name = $"{Name}\\{"{ACDCEDE4-5208-463F-BBCE-323B9EED6836}"}";
            if (btnFilters_ != null)
               btnFilters_.Name = $"{Name}\\{"{5588B6B1-37E3-4706-BCC0-BDAF1B67849D}"}";
            if (pnlFilter_ != null)
               pnlFilter_.Name = $"{Name}\\{"{84D6820A-C727-469F-A90C-B9257D449600}"}";
         }
      }

      /// <summary>
      /// Only ApplyFilter sets this, from the list's HasFilters. UpdateFilterItem and
      /// RemoveFilterItem leave it unchanged.
      /// </summary>
      public bool FilterActive { get; private set; }

      public FilterProperty FilterProperty
      {
         get { return filterProperty_; }
         set
         {
            // On null the search box and filter button are disposed and no new ones are built.
            // SetupFilterPanel reads FilterProperty.HintText, so a later rebuild (for example from
            // a SearchFilterItems change) needs a non-null value set again first.
            if (value == null)
            {
               btnFilters_?.Dispose();
               txtSearch_?.Dispose();
               filterProperty_ = null;
               return;
            }

            filterProperty_ = value;
            if (filterProperty_ != null)
            {
               // A filter without an identity gets a fixed default identity. Generated key:value
               // filters copy this identity in GenerateFilterProperties.
               if (string.IsNullOrEmpty(filterProperty_.Identity))
               {
                  filterProperty_.Identity = "{4D36C08F-DEED-4796-AB44-DF706495F9BE}";
               }
            }

            // During construction this setter runs before filterPanel_ exists, so the panel is
            // built only by the constructor's own SetupFilterPanel call.
            if (filterPanel_ != null)
            {
               SetupFilterPanel(filterPanel_);
            }
         }
      }

      /// <summary>
      /// Every change to this collection rebuilds the search bar. Adding the first item therefore
      /// creates the filter button, and each later change recreates the search box and button.
      /// </summary>
      public ObservableCollection<SearchFilterItem> SearchFilterItems { get; private set; }

      public string HelpText
      {
         get { return helpText_; }
         set
         {
            helpText_ = value;
            // The tooltip is created on first use and reused afterwards. SetupFilterPanel copies
            // the text onto each new search box.
            if (searchTextToolTip_ == null)
            {
               searchTextToolTip_ = new ToolTip { ShowAlways = true, AutoPopDelay = 32000 };
            }

            searchTextToolTip_.SetToolTip(txtSearch_, HelpText);
         }
      }
      #endregion
      #region private member variables

      private AutoConnectMappingGridView grid_;
      private ModernBorderPanel filterPanel_;
      /// <summary>
      /// Null until the first UpdateGridsNewRowProperty call, which captures the grid's original
      /// AllowUserToAddRows once. That captured value is restored whenever no filter is active.
      /// </summary>
      private bool? bSavedAllowUserAddRow_;
      TextBox txtSearch_;
      Button btnFilters_;
      /// <summary>
      /// The pop-up editor panel returned by ShowFilterEditorPanel. It stays assigned after the
      /// timer hides it and is disposed on the next SetupFilterPanel.
      /// </summary>
      private Control pnlFilter_;

      private FlowLayoutPanel lytLeftFlow_, lytRightFlow_;
      private TableLayoutPanel lytTopTable_;
      private ContainerExtensions.OneParamOneResultFunc<DataGridView, bool> dataSourceChanged_;
      private Timer filterTimer_ = new Timer();
      /// <summary>
      /// Time of the last poll that found the mouse over the pop-up, or that hid it. The two-second
      /// grace period is measured from this value.
      /// </summary>
      private DateTime filterLeft_ = DateTime.Now;
      private FilterProperty filterProperty_;
      private ToolTip searchTextToolTip_;
      /// <summary>
      /// True while the latest poll found the mouse inside the pop-up's area.
      /// </summary>
      private bool filterEntered_;
      /// <summary>
      /// Debounce timer: OnFilterTextChanged restarts it on each change, and ApplyFilter stops it,
      /// so filtering runs once per 500 ms pause.
      /// </summary>
      private Timer keyStrokeTimer_;
      /// <summary>
      /// Latest search text, read under filterLock_.
      /// </summary>
      private string filterText_;
      private string helpText_;
      private IContainer components;
      private TableLayoutPanel tableLayoutPanel;
      #endregion
      #endregion

      #region construction

      public AutoConnectFilterableGridView() : this(null){}

      public AutoConnectFilterableGridView(SnapInGlobals globals)
      {
         SearchFilterItems = new ObservableCollection<SearchFilterItem>();
         SearchFilterItems.CollectionChanged += (sender, args) =>
            {
               SetupFilterPanel(filterPanel_);
            };

         // Must run first because it creates tableLayoutPanel, which the grid and filter bar are
         // added to further down.
         InitializeComponent();
         
         // Assigned before filterPanel_ exists, so the setter only sets the default identity and
         // does not build the bar.
         FilterProperty = new FilterProperty { HintText = $"{Resources.EVENTDATA_NotApplicable}", PropertyName = null };

         Font = MappingGridViewConstants.DefaultFont;

         grid_ = new AutoConnectMappingGridView(globals){ DrawOwnModernBorder = false, DrawOnlyTopBorderLine = true};
         grid_.Dock = DockStyle.Fill;
         grid_.Margin = new Padding(0);
         grid_.ColumnStateChanged += GridOnColumnStateChanged;
         grid_.CellValidating += GridControl__OnCellValidating;
         // When the grid is bound to a BindingSourceList, its ListChanged event is routed to
         // OnGridControl_ListChanged so that rows are revalidated as items change.
         grid_.DataSourceChanged += (sender, args) =>
                                   {
                                      BindingSourceList bsl = grid_.DataSource as BindingSourceList;
                                      if (bsl != null)
                                      {
                                         // a list bound again keeps one handler
                                         bsl.ListChanged -= OnGridControl_ListChanged;
                                         bsl.ListChanged += OnGridControl_ListChanged;
                                      }
                                   };
         // filter panel
         filterPanel_ = new ModernBorderPanel() { BackColor = Color.FromArgb(240, 240, 240), DrawModernBorder = false};
         filterPanel_.Dock = DockStyle.Fill;
         filterPanel_.Margin = new Padding(0);

         lytLeftFlow_ = new FlowLayoutPanel() { Dock = DockStyle.Fill,  Margin = new Padding(0), FlowDirection = FlowDirection.LeftToRight};
         lytRightFlow_ = new FlowLayoutPanel() { Dock = DockStyle.Fill, Margin = new Padding(0), FlowDirection = FlowDirection.RightToLeft};

         // The filter bar is two equal columns: the left flow holds the filter button and custom
         // panels from AddCustomPanel, and the right flow, filling right to left, holds the search
         // box.
         lytTopTable_ = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1};
         lytTopTable_.Controls.Add(lytLeftFlow_, 0, 0);
         lytTopTable_.Controls.Add(lytRightFlow_, 1, 0);

         lytTopTable_.ColumnStyles.Clear();
         lytTopTable_.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
         lytTopTable_.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));

         filterPanel_.Controls.Add(lytTopTable_);
         SetupFilterPanel(filterPanel_);
         
         // Filter bar in row 0, which is the absolute 50 px row from InitializeComponent; the grid
         // in row 1 takes the rest.
         tableLayoutPanel.Controls.Add(GridControl, 0, 1);
         tableLayoutPanel.Controls.Add(filterPanel_, 0, 0);
         tableLayoutPanel.Dock = DockStyle.Fill;

         DrawModernBorder = true;

         // Polls every 500 ms for the whole lifetime of the control; Dispose stops it.
         filterTimer_.Interval = 500;
         // the filter panel needs to disappear, if the mouse is no longer within its bounds
         filterTimer_.Tick += (sender, args) =>
                              {
                                 if (pnlFilter_ != null)
                                 {
                                    Point mouseLoc = pnlFilter_.PointToClient(MousePosition);
                                    Rectangle rct = pnlFilter_.ClientRectangle;

                                    // Outside means left of, above or right of the client area, or
                                    // more than 70 px below its bottom, which gives a margin under
                                    // the panel. Example: a 145 px high panel counts the mouse as
                                    // inside down to y = 215.
                                    if (mouseLoc.X < rct.X || mouseLoc.Y < rct.Y || mouseLoc.X > rct.Right ||
                                        mouseLoc.Y > (rct.Bottom + 70))
                                    {
                                       // The panel hides only on a poll that finds the mouse
                                       // outside and more than two seconds after filterLeft_. With
                                       // 500 ms polls, that is about 2 to 2.5 seconds after the
                                       // mouse was last seen inside.
                                       if ((DateTime.Now - filterLeft_) > TimeSpan.FromSeconds(2))
                                       {
                                          filterLeft_ = DateTime.Now;
                                          pnlFilter_.Visible = false;
                                          filterEntered_ = false;
                                       }
                                    }
                                    else
                                    {
                                       filterLeft_ = DateTime.Now;
                                       filterEntered_ = true;
                                    }
                                 }
                              };
         filterTimer_.Start();

         keyStrokeTimer_ = new Timer();
         keyStrokeTimer_.Tick += (sender, args) =>
                                 {
                                    ApplyFilter();
                                 };
         keyStrokeTimer_.Interval = 500;
      }
      #endregion

      #region private methods

      private void GridOnColumnStateChanged(object sender, DataGridViewColumnStateChangedEventArgs args)
      {
         
         // A column shown or hidden after the grid is initialized changes the set of ignored
         // properties, so the current search text is applied again through the debounce timer.
         if (((sender as AutoConnectMappingGridView)?.Initialized ?? false) && args.StateChanged == DataGridViewElementStates.Visible)
         {
            OnFilterTextChanged(null, null);
         }
      }

      /// <summary>
      /// Builds a new pop-up on every call and places it at loc within this control's client area.
      /// Escape moves focus to the grid, which raises Leave, and Leave hides the panel and removes
      /// it from its parent.
      /// </summary>
      Control ShowFilterEditorPanel(Point loc)
      {
         ModernBorderPanel filterEditorPanel = new ModernBorderPanel { TabStop = false, Visible = false, BackColor = Color.White, AutoSize = true, Size = new Size(200, 145) };

         FlowLayoutPanel pnlFlow = new FlowLayoutPanel() { Dock = DockStyle.Fill };
         filterEditorPanel.Controls.Add(pnlFlow);

         filterEditorPanel.KeyDown += (sender, args) =>
                                      {
                                         if (args.KeyCode == Keys.Escape)
                                         {
                                            args.Handled = true;
                                            grid_?.Focus();
                                         }
                                      };
         // Items with their own control get that control added to the pop-up, which re-parents it
         // from any earlier pop-up. Items with only a display name get a label, and items with
         // neither are skipped.
         foreach (SearchFilterItem sfi in SearchFilterItems)
         {
            if (sfi.Control != null)
            {
               Control ctrl = sfi.Control;
               pnlFlow.Controls.Add(ctrl);
            }
            else if (!string.IsNullOrEmpty(sfi.DisplayName))
            {
               Label lbl = new Label { Margin = new Padding(3, 3, 0, 0), Text = sfi.DisplayName, Height = 19 };
               pnlFlow.Controls.Add(lbl);
            }
         }
         
         filterEditorPanel.Leave += (sender, args) =>
                                 {
                                    filterEditorPanel.Visible = false;
                                    filterEditorPanel.Parent?.Controls?.Remove(filterEditorPanel);
                                 };
         filterEditorPanel.GotFocus += (sender, args) =>
                                    {
                                       filterEditorPanel.Visible = true;
                                    };

         Controls.Add(filterEditorPanel);
         filterEditorPanel.Location = loc;
         filterEditorPanel.Visible = true;
         filterEditorPanel.Focus();
         filterEditorPanel.BringToFront();

         return filterEditorPanel;
      }

      /// <summary>
      /// Rebuilds the search controls from scratch, disposing the old button, search box and
      /// pop-up. New controls go into lytLeftFlow_ and lytRightFlow_, and FilterProperty must be
      /// non-null because its HintText becomes the cue banner.
      /// </summary>
      void SetupFilterPanel(Control p)
      {
         btnFilters_?.Dispose();

         txtSearch_?.Dispose();

         pnlFilter_?.Dispose();
         pnlFilter_ = null;

         txtSearch_ = AutoConnectButtonTextBox.FromTemplate(AutoConnectButtonTextBoxTemplate.FilterButton, null);
         txtSearch_.Name = "{ACDCEDE4-5208-463F-BBCE-323B9EED6836}";
         txtSearch_.Margin = new Padding(15);
         txtSearch_.Width = 250;

         txtSearch_.SetCueBanner(FilterProperty.HintText);

         // Every new search box feeds the debounce timer, so typing restarts the 500 ms wait.
         txtSearch_.TextChanged += OnFilterTextChanged;
         // the new box gets the help text the old one had
         searchTextToolTip_?.SetToolTip(txtSearch_, HelpText);

         lytRightFlow_.Controls.Add(txtSearch_);

         // The filter button exists only when there are search filter items to show in its pop-up.
         if (SearchFilterItems.Any())
         {
            btnFilters_ = new Button
                                       {
                                          Name = "{5588B6B1-37E3-4706-BCC0-BDAF1B67849D}",
                                          FlatAppearance = { BorderSize = 0 },
                                          FlatStyle = FlatStyle.Flat,
                                          Image = Resources.filter.ToBitmap(),
                                          Margin = new Padding(0, 13, 15, 15),
                                          Height = txtSearch_.Height,
                                          Width = 30
                                       };


            btnFilters_.Click += (sender, args) =>
                                    {
                                       // Opens the pop-up directly to the right of the button,
                                       // level with its top, and keeps it in pnlFilter_ for the
                                       // hide timer.
                                       pnlFilter_ = ShowFilterEditorPanel(new Point(btnFilters_.Location.X + btnFilters_.Width, btnFilters_.Location.Y));
                                    };
            // Clicking empty space in the filter bar moves focus to the grid.
            lytLeftFlow_.Click += (sender, args) => { grid_.Focus(); };
            lytRightFlow_.Click += (sender, args) => { grid_.Focus(); };

            lytLeftFlow_.Controls.Add(btnFilters_);
         }
      }

      /// <summary>
      /// Strips padding and margin and turns on auto-size so the control packs tightly into the
      /// left flow after the controls already there.
      /// </summary>
      public void AddCustomPanel(Control c)
      {
         c.Padding = new Padding(0);
         c.Margin = c.Padding;
         c.AutoSize = true;
         lytLeftFlow_.Controls.Add(c);
         lytLeftFlow_.AutoSize = true;
      }

      /// <summary>
      /// Lazy iterator; nothing is created until the result is enumerated. Each FilterKeyAttribute
      /// on the property yields a wildcard filter on the raw value, whatever filterKey is. The
      /// ISearchFilter is created with the type's parameterless constructor and is null if the type
      /// does not implement the interface.
      /// </summary>
      private IEnumerable<FilterProperty> GenerateFilterProperties(PropertyInfo prop, string filterKey, string filterValue)
      {
         if (prop != null)
         {
            object[] customAttributes = prop.GetCustomAttributes(typeof(FilterKeyAttribute), true);
            foreach (FilterKeyAttribute filterKeyAttribute in customAttributes)
            {
               ISearchFilter searchFilter = null;
               if (filterKeyAttribute.FilterType != null)
               {
                  searchFilter = Activator.CreateInstance(filterKeyAttribute.FilterType) as ISearchFilter;
               }
               yield return new FilterProperty
               {
                  AllowWildcardMatch = true,
                  Value = filterValue,
                  PropertyName = prop.Name,
                  FilterInstance = searchFilter,
                  Identity = FilterProperty.Identity
               };
            }

            customAttributes = prop.GetCustomAttributes(typeof(BitmaskFilterKeyAttribute), true);
            foreach (BitmaskFilterKeyAttribute bitmaskFilterKeyAttribute in customAttributes)
            {
               // Bitmask attributes apply only when their key matches filterKey ignoring case and
               // the value is "true" or "false" in any case. Example: "x:false" yields an
               // exact-match filter whose value is the bitmask number and whose result is
               // inverted.
               if (bitmaskFilterKeyAttribute.Key.ToLower() == filterKey?.ToLower())
               {
                  if (!string.IsNullOrEmpty(filterValue) && (filterValue.ToLower() == "false"|| filterValue.ToLower() == "true") )
                  {
                     ISearchFilter searchFilter = null;
                     if (bitmaskFilterKeyAttribute.FilterType != null)
                     {
                        searchFilter = Activator.CreateInstance(bitmaskFilterKeyAttribute.FilterType) as ISearchFilter;
                     }
                     yield return new FilterProperty
                     {
                        AllowWildcardMatch = false,
                        Value = $"{bitmaskFilterKeyAttribute.Bitmask}",
                        InvertResult = (filterValue?.ToLower() == "false"),
                        PropertyName = prop.Name,
                        FilterInstance = searchFilter,
                        Identity = FilterProperty.Identity
                     };
                  }
               }
            }
         }
      }

      /// <summary>
      /// A null sender means the call came from code, such as GridOnColumnStateChanged, and the
      /// current search box text is used.
      /// </summary>
      public void OnFilterTextChanged(object sender, EventArgs args)
      {
         if (sender == null)
         {
            sender = txtSearch_;
         }

         lock (filterLock_)
         {
            filterText_ = (sender as TextBox)?.Text;
         }

         keyStrokeTimer_.Stop();
         keyStrokeTimer_.Start();
      }

      /// <summary>
      /// executed by the keystroke timer, after the filter value was changed, and by a view that bound a new list
      /// </summary>
      public void ApplyFilter()
      {
         // Stopping the timer here makes each debounce period lead to exactly one filter pass.
         keyStrokeTimer_.Stop();

         string filterText;
         lock (filterLock_)
         {
            filterText = filterText_;
         }

         BindingSourceList bindingSourceList = grid_.DataSource as BindingSourceList;
         // The previous search-box filter is removed first, so empty text leaves the list without
         // it.
         bindingSourceList?.RemoveFilter(FilterProperty);

         // DataPropertyName of every hidden column. The enumerable is lazy, so each Contains or
         // Any reads the grid's columns again.
         IEnumerable<string> ignoreProperties = GenerateIgnoredProperties(grid_);

         if (!string.IsNullOrEmpty(filterText))
         {
            if (filterText.Contains(":"))
            {
               // Splits comma-separated key:value pairs. Example: "name: foo, active:true" gives
               // key "name" with value "foo", then key "active" with value "true", both after
               // Trim.
               Regex reBitmask = new Regex(@"([^,:]*?):([^,]*)[,]*?");
               Match m = reBitmask.Match(filterText);
               while (m.Success)
               {
                  string tagValue = m.Groups[1].Value.Trim();
                  filterText = m.Groups[2].Value.Trim();

                  // A new list item is created only to learn the entity type used for the
                  // filter-key lookup.
                  var dataEntityType = bindingSourceList?.CreateNew().GetType();

                  PropertyInfo prop = DataEntity.GetPropertyForFilterKey(dataEntityType, tagValue);
                  var bmColName = DataEntity.GetBitmaskFilterKeyAttributesFor(dataEntityType, tagValue)?.Select(e => e.ColumnName);

                  // A pair whose property, or any of whose bitmask columns, belongs to a hidden
                  // column is skipped.
                  if (ignoreProperties.Contains(prop?.Name) || ignoreProperties.Any(e => bmColName.Contains(e)))
                  {
                     m = m.NextMatch();
                     continue;
                  }

                  // With no property for the key, the search-box filter takes the whole pair back
                  // as an exact-match value.
                  if (prop == null)
                  {
                     FilterProperty.Value = $"{tagValue}:{filterText}";
                     FilterProperty.AllowWildcardMatch = false;
                     FilterProperty.IgnoredProperties = ignoreProperties;
                     bindingSourceList?.AddFilter(FilterProperty);
                  }
                  else
                  {
                     foreach (FilterProperty fltrProp in GenerateFilterProperties(prop, tagValue, filterText))
                     {
                        bindingSourceList?.AddFilter(fltrProp);
                     }
                  }
                  m = m.NextMatch();
               }
            }
            else
            {
               // Text without a colon is matched exactly, with no wildcards, against all
               // non-hidden properties.
               FilterProperty.Value = filterText;
               FilterProperty.AllowWildcardMatch = false;
               FilterProperty.IgnoredProperties = ignoreProperties;
               bindingSourceList?.AddFilter(FilterProperty);
            }
         }
         FilterActive = bindingSourceList?.HasFilters ?? false;
         GridControlDataSourceChanged?.Invoke(grid_);
         // New-row entry is switched off while any filter is active and restored when none
         // remains.
         UpdateGridsNewRowProperty(bindingSourceList);
      }

      /// <summary>
      /// e.NewIndex is a list index and is used directly as the grid row index.
      /// </summary>
      private void OnGridControl_ListChanged(object sender, ListChangedEventArgs e)
      {
         // validate index row after adding new row or changing existing row
         if (e.ListChangedType == ListChangedType.ItemAdded || e.ListChangedType == ListChangedType.ItemChanged || e.ListChangedType ==  ListChangedType.ItemMoved)
         {
            ValidateSingleRow(e.NewIndex);
         }
         // recheck all rows when e.g. a row was deleted
         else if (e.ListChangedType == ListChangedType.Reset)
         {
            // After a reset, only rows whose entity already lists invalid fields are revalidated,
            // so stale errors can clear.
            foreach (DataGridViewRow row in GridControl.Rows)
            {
               DataEntity entity = row.DataBoundItem as DataEntity;
               if (entity != null && entity.CustomProperties.ContainsKey("invalidFields"))
               {
                  List<string> columns = entity.CustomProperties["invalidFields"] as List<string>;
                  if (columns != null && columns.Count > 0)
                  {
                     ValidateSingleRow(row.Index);
                  }
               }
            }
         }
      }

      /// <summary>
      /// Validates every row bound to a DataEntity; this is the group-wide revalidation requested
      /// by GroupNeedsValidation.
      /// </summary>
      private void ValidateRows()
      {
         foreach (DataGridViewRow row in GridControl.Rows)
         {
            if (row.DataBoundItem is DataEntity)
               ValidateSingleRow(row.Index);
         }
      }

      private IEnumerable<string> GenerateIgnoredProperties(AutoConnectMappingGridView grid)
      {
         foreach (DataGridViewColumn dgCol in grid.Columns)
         {
            if (!dgCol.Visible)
            {
               yield return dgCol.DataPropertyName;
            }
         }
      }

      private void UpdateGridsNewRowProperty(BindingSourceList bsl)
      {
         if (!bSavedAllowUserAddRow_.HasValue)
         {
            bSavedAllowUserAddRow_ = GridControl.AllowUserToAddRows;
         }
         
         // An active filter hides items, so adding rows is blocked until all filters are gone.
         if (bsl?.HasFilters == true)
         {
            GridControl.AllowUserToAddRows = false;
            return;
         }
         GridControl.AllowUserToAddRows = bSavedAllowUserAddRow_.Value;
      }

      /// <summary>
      /// Removing before adding replaces any existing copy of the filter instead of adding a second
      /// one.
      /// </summary>
      public void UpdateFilterItem(FilterProperty fltr)
      {
         BindingSourceList bindingSourceList = grid_.DataSource as BindingSourceList;
         bindingSourceList?.RemoveFilter(fltr);
         bindingSourceList?.AddFilter(fltr);
         GridControlDataSourceChanged?.Invoke(grid_);
         UpdateGridsNewRowProperty(bindingSourceList);
      }
      public void RemoveFilterItem(FilterProperty fltr)
      {
         BindingSourceList bindingSourceList = grid_.DataSource as BindingSourceList;
         bindingSourceList?.RemoveFilter(fltr);
         GridControlDataSourceChanged?.Invoke(grid_);
         UpdateGridsNewRowProperty(bindingSourceList);
      }
      /// <summary>
      /// resets the search filter text box
      /// </summary>
      public void ResetSearchFilterTextBox()
      {
         txtSearch_.Text = String.Empty ;
      }
      
      /// <summary>
      /// A row above the view is scrolled to the top. A row below it becomes the last row shown:
      /// index 15 with 10 rows shown sets the first row to 6.
      /// </summary>
      public void MakeRowVisible(int index, bool setFocus)
      {
         // An index already inside the visible range leaves the scroll position unchanged.
         if (index < 0 || index > GridControl.RowCount)
            return;

         // to accord for users scrolling with the next/previous nav keys, update the startRow
         int firstVisibleRowIdx = GridControl.FirstDisplayedScrollingRowIndex;
         if (index < firstVisibleRowIdx)
         {
             GridControl.FirstDisplayedScrollingRowIndex = index;
         }
         else
         {
             int visibleRows = GridControl.DisplayedRowCount(false);
             if (index >= (firstVisibleRowIdx + visibleRows))
             {
                 GridControl.FirstDisplayedScrollingRowIndex = index - visibleRows + 1;
             }
         }

         if (setFocus)
         {
            // Selects the first visible cell of the row.
            GridControl.SelectCellAndRow(GridControl.Rows[index]?.Cells.OfType<DataGridViewCell>().FirstOrDefault(e => e.Visible), true);
         }
      }
      #endregion

      #region internal methods

      /// <summary>
      /// Validates all entities
      /// </summary>
      /// <returns>true, if everything is ok, else false is returned</returns>
      public bool ValidateGridDataBeforeSave()
      {
         // Stops at the first entity with a non-empty invalid-field list. Its row is scrolled into
         // view and selected if a grid row is bound to it, and the warning is shown even when none
         // is.
         foreach (DataEntity entity in (GridControl.DataSource as BindingSourceList)?.DirectSourceListPublic)
         {
            if (entity.CustomProperties.ContainsKey("invalidFields") && ( (entity.CustomProperties["invalidFields"] as List<string>)?.Any() ?? false))
            {
               foreach (DataGridViewRow row in GridControl.Rows)
               {
                  if (ReferenceEquals(row.DataBoundItem as DataEntity, entity))
                  {
                     MakeRowVisible(row.Index, true);
                     break;
                  }
               }
               MessageBox.Show(Resources.MESSAGE_InvalidData, Resources.MESSAGE_Caption_Error, MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return false;
            }
         }
         return true;
      }

      /// <summary>
      ///  validates all cells of the given row
      /// </summary>
      /// <param name="rowIndex">the index of the row that should be validated</param>
      public void ValidateSingleRow(int rowIndex)
      {
         if (this == null || rowIndex >= GridControl.RowCount || rowIndex < 0)
            return;
         
         for (int colIndex = 0; colIndex < GridControl.ColumnCount; colIndex++)
         {
            // Every column is checked with the cell's current stored value.
            ValidateOneCell(colIndex, rowIndex, GridControl[colIndex, rowIndex].Value);
         }
      }

      public ValidationResult ValidateOneCell(int columnIndex, int rowIndex, object value)
      {
         ValidationResult validationResult = ValidationResult.Ok;
         AutoConnectMappingGridView grid = GridControl;
         // Out-of-range indices count as invalid and change no error state.
         if (grid == null || columnIndex > grid.ColumnCount || columnIndex < 0 || rowIndex > grid.RowCount || rowIndex < 0)
            return ValidationResult.FieldInvalid;

         DataGridViewCell cellCtrl = grid[columnIndex, rowIndex];
         BindingSourceList dataSource = cellCtrl.DataGridView.DataSource as BindingSourceList;
         DataEntity entity = cellCtrl.OwningRow.DataBoundItem as DataEntity;
         string dataProperty = cellCtrl.OwningColumn.DataPropertyName;
         // The validator type is looked up per entity type and bound property. With none, the
         // result is Ok and error bookkeeping is left untouched.
         Type validationType = DataEntity.GetValidateCallback(entity?.GetType(), dataProperty);


         if (validationType != null)
         {
            // A fresh validator is created on every call. The list's SourceRoot is passed so a
            // validator can check the value against other entities.
            IValidateField validationPartner = Activator.CreateInstance(validationType) as IValidateField;
            string errInfo = null;
            if (validationPartner != null)
               validationResult = validationPartner.Validate(entity, dataProperty, value, dataSource?.SourceRoot, out errInfo);

            if (!entity.CustomProperties.ContainsKey("invalidFields"))
            {
               entity.CustomProperties["invalidFields"] = new List<string>();
            }
            // Valid field: the cell error, the invalidFields entry and the stored error info are
            // cleared. The row error is cleared only when no other cell in the row still has error
            // text.
            if (!HasFlagExtention.HasFlag(validationResult, ValidationResult.FieldInvalid))
            {
               grid[columnIndex, rowIndex].ErrorText = null;
               (entity.CustomProperties["invalidFields"] as List<string>)?.Remove(dataProperty);
               entity.CustomProperties.Remove($"{"ErrorInfo::"}{dataProperty}");

               if (!string.IsNullOrEmpty(grid.Rows[rowIndex].ErrorText))
               {
                  bool otherErrorInfo = false;
                  for (int column = 0; column < grid.ColumnCount; column++)
                  {
                     if (!string.IsNullOrEmpty(grid[column, rowIndex].ErrorText))
                     {
                        otherErrorInfo = true;
                        break;
                     }
                  }
                  if (!otherErrorInfo)
                     grid.Rows[rowIndex].ErrorText = null;
               }
            }
            else
            {
               // Invalid field: the cell shows the validator's message, or a generic one if it
               // gave none. The row shows the generic message, and the property is recorded once
               // in invalidFields with an error icon entry under "ErrorInfo::<property>".
               grid[columnIndex, rowIndex].ErrorText = string.IsNullOrEmpty(errInfo) ? Resources.MESSAGE_InvalidData : errInfo;
               grid.Rows[rowIndex].ErrorText = Resources.MESSAGE_InvalidData;

               if (!(entity.CustomProperties["invalidFields"] as List<string>).Contains(dataProperty))
               {
                  (entity.CustomProperties["invalidFields"] as List<string>).Add(dataProperty);
               }

               DalroTo.MMC.CoreUI.Tools.Tuple<ErrorIcon, string> errorInfo = DalroTo.MMC.CoreUI.Tools.Tuple.New(ErrorIcon.Error, Resources.MESSAGE_InvalidData);
               entity.CustomProperties[$"{"ErrorInfo::"}{dataProperty}"] = errorInfo;
            }
         }
         return validationResult;
      }
      #endregion

      #region event handling 

      private void GridControl__OnCellValidating(object sender, DataGridViewCellValidatingEventArgs args)
      {
         // Header cells have index -1 and are not validated.
         if (args.ColumnIndex >= 0 && args.RowIndex >= 0)
         {
            ValidationResult validationResult = ValidationResult.Ok;
            // Validates the edited formatted value, not the stored one.
            validationResult = ValidateOneCell(args.ColumnIndex, args.RowIndex, args.FormattedValue);
            // When the validator flags the whole entity, the other cells of the same row are
            // revalidated with their stored values, handed to DoAsync. Both flags may be set, so
            // both follow-ups can run.
            if (HasFlagExtention.HasFlag(validationResult, ValidationResult.EntityNeedsValidation))
            {
               this.DoAsync(null, () =>
                              {
                                 DataGridView grid = sender as DataGridView;
                                 if (grid != null)
                                 {
                                    for (int colIndex = 0; colIndex < grid.ColumnCount; colIndex++)
                                    {
                                       if (colIndex != args.ColumnIndex)
                                       {
                                          ValidateOneCell(colIndex, args.RowIndex, grid[colIndex, args.RowIndex].Value);
                                       }
                                    }
                                 }
                              });
            }
            // When the validator flags the group, every bound row is revalidated through DoAsync.
            if (HasFlagExtention.HasFlag(validationResult, ValidationResult.GroupNeedsValidation))
            {
               this.DoAsync(null, () =>
                              {
                                 if (sender is DataGridView)
                                 {
                                    ValidateRows();
                                 }
                              });
            }
         }
      }
      #endregion

      #region designer

      protected override void Dispose(bool disposing)
      {
         if (disposing && components != null)
         {
            components.Dispose();
         }
         if (disposing)
         {
            // the timers tick until they are disposed
            filterTimer_.Dispose();
            keyStrokeTimer_.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// The filter bar row is fixed at 50 px and the grid row takes the remaining height.
      /// </summary>
      private void InitializeComponent()
      {
         tableLayoutPanel = new TableLayoutPanel();
         SuspendLayout();
         tableLayoutPanel.ColumnCount = 1;
         tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
         tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
         tableLayoutPanel.Dock = DockStyle.Fill;
         tableLayoutPanel.Location = new Point(0, 0);
         tableLayoutPanel.Name = "tableLayoutPanel";
         tableLayoutPanel.RowCount = 2;
         tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
         tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
         tableLayoutPanel.Size = new Size(657, 414);
         tableLayoutPanel.TabIndex = 0;
         Controls.Add(tableLayoutPanel);
         Name = "AutoConnectFilterableGridView";
         Size = new Size(657, 414);
         ResumeLayout(false);
      }
      #endregion
   }
}

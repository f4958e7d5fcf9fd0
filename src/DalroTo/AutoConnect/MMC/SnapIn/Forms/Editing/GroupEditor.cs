/*
 * Edits one address, server or target group of a configuration root in a modal dialog. The upper
 * panel holds label and input pairs built by reflection from the group type's EditorBrowsable
 * properties, and a filterable grid below lists the group's entries. A hints object, found through
 * GroupEditorHintAttribute on the group type, can add a complex control, extra add actions,
 * selection helpers and persist checks. OK and Apply first copy the panel values into the grid's
 * source root, then validate it. Apply then overwrites DataSource with that root and calls the
 * persist delegate. Dirty tracks unsaved changes, and Apply writes nothing unless it is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.GroupEditorHints;
using DalroTo.AutoConnect.MMC.Data.Tools;
using DalroTo.MMC.CoreUI.UserControls;

using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools.ContainerExtensions;

namespace DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing
{
  public class GroupEditor : DefaultSubForm
  {
    /// <summary>
    /// Called by Apply with the group type, the root, the applied group, a read-only snapshot taken
    /// before the overwrite, and whether the group is new.
    /// </summary>
    private MappingEditor.WriteToDataSourceDelegate persistFunc_;
    /// <summary>
    /// Maps key combinations to bar buttons. ProcessCmdKey clicks the matching button while no cell
    /// is being edited, and GenerateUserReadableMnemonicString searches it by value to show the
    /// keys in tooltips.
    /// </summary>
    private IDictionary<Keys, Button> hotkeyButtons_ = new Dictionary<Keys, Button>();
    /// <summary>
    /// Setting true in Edit mode also marks the group at the grid's source root dirty. Setting
    /// false clears only the form's own flag.
    /// </summary>
    public override bool Dirty
    {
      get {  return base.Dirty; }
      set
      {
        base.Dirty = value;
        if (value && (DataSource != null) && EditMode == EditMode.Edit && (gridCtrl.GridControl.DataSource is BindingSourceList bsl) && bsl.SourceRoot is DataEntity parentGroup)
        {
          parentGroup.Dirty = true;
        }
      }
    }
       
    public DataEntity RootEntity { get; private set; }
    public DataEntity DataSource { get; private set; }
    public EntityDataType EntityDataType { get; private set; }
    /// <summary>
    /// The entry type shown in the grid (Addresses, Servers or Targets), taken from
    /// GetTypeAndDataForGroupsItems and used by BindCopyOfDataSource.
    /// </summary>
    private EntityDataType ItemDataType { get; set; }

    private EditMode editMode_;
    /// <summary>
    /// Run in order on each EditMode change. The list must exist before EditMode is first assigned,
    /// because the setter calls ForEach on it. RecreatePrimitiveEditingControls empties it.
    /// </summary>
    private IList<Action> editModeChangeActions_;
    public EditMode EditMode
    {
      get { return editMode_; }
      private set
      {
        // Actions run only on a real change, so assigning the current mode, including the field's
        // default, runs none.
        if (value != editMode_)
        {
          editMode_ = value;
          editModeChangeActions_.ForEach((e) => { e(); });
        }
      }
    }

    /// <summary>
    /// Raised after the GridControl was created, telling whom-ever is interested about the returned values.
    /// </summary>
    public event EventHandler<GridControlCreatedEventArgs> GridControlCreated;

    public AutoConnectFilterableGridView GridControl
    {
      get { return gridCtrl; }
    }

    /// <summary>
    /// The order of steps matters. The action list is created before EditMode is set, and
    /// EntityDataType and RootEntity are set before CreateEditPanelFromData hands RootEntity to the
    /// hints. One hints instance is shared by the context menu, edit panel and button bar.
    /// </summary>
    public GroupEditor(SnapInGlobals globals, EntityDataType type, DalroTo.AutoConnect.MMC.Data.RootEntity rootEntity, EditMode mode, DataEntity currentGroup, MappingEditor.WriteToDataSourceDelegate dataSourcePersistFunc)
      : base(globals)
    {
      InitializeComponent();
      editModeChangeActions_ = new List<Action>();

      // A null host means the configuration is local, and the footer then shows the local-server
      // text.
      string sourceHost = AutoConnectSettingsTools.GetHostNameOfConfigurationFile(globals.DataSource);
      FormFooter_DB_Location_label.Text = string.Format(Resources.EDITOR_FormFooter_DB_Location, ((sourceHost != null) ? sourceHost : Resources.EDITOR_FormFooter_LocalServer));

      // Null when the group type has no GroupEditorHintAttribute. Every later use of hints is
      // null-conditional or checked.
      IGroupEditorHints hints = CreateHintsFor(type);
      ApplyEditorContextMenu(gridCtrl.GridControl, hints);

      EditMode = mode;
      EntityDataType = type;
      RootEntity = rootEntity;
      DataSource = currentGroup;

      persistFunc_ = dataSourcePersistFunc;

      Text = TypeToFormCaption(EntityDataType);

      EntityDataType groupsType;
      IEnumerable<DataEntity> groups = null;
      // Only the item type is kept; it decides which entry type the grid binds in
      // BindCopyOfDataSource.
      GetTypeAndDataForGroupsItems(EntityDataType, DataSource, out groupsType, out groups);
      ItemDataType = groupsType;

      CreateEditPanelFromData(EntityDataType, hints, DataSource);
      Font = DalroTo.MMC.CoreUI.UserControls.Constants.MappingGridViewConstants.DefaultFont;
      gridCtrl.Font = Font;
      gridCtrl.GridControl.Font = Font;
      // Cells enter edit mode only when code starts it, and SetupProgrammaticEditMode below sets
      // that up on the grid.
      gridCtrl.GridControl.EditMode = DataGridViewEditMode.EditProgrammatically;

      gridCtrl.FilterProperty = new FilterProperty { PropertyName = "*", HintText = String.Format("{0}", Resources.CUEBANNER_Mapping_Textbox_Filter) };
      gridCtrl.GridControl.SetupProgrammaticEditMode();

      SetupButtonsBar(gridCtrl, hints);
    }

    /// <summary>
    /// Any type other than the three group types yields an empty caption.
    /// </summary>
    private string TypeToFormCaption(EntityDataType type)
    {
      switch (type)
      {
        case EntityDataType.AddressGroups:  return Resources.EDITOR_FormCaption_AddressGroups;
        case EntityDataType.TargetGroups:   return Resources.EDITOR_FormCaption_PrinterGroups;
        case EntityDataType.ServerGroups:   return Resources.EDITOR_FormCaption_ServerGroups;
        default:  return string.Empty;
      }
    }

    /// <summary>
    /// Binding is deferred to control creation, so GridControlCreated handlers attached after
    /// construction but before the form is shown still receive the event.
    /// </summary>
    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      // Bind first: the grid's DataSource must already be a BindingSourceList for the cell
      // handler's Dirty setter to find the parent group.
      BindCopyOfDataSource();
      // edited cells make the editor dirty, so Apply persists them
      gridCtrl.GridControl.CellValueChanged += (sender, args) => Dirty = true;
    }

    /// <summary>
    /// Binds DataSource with the entry type into the grid, which yields a BindingSourceList. Apply
    /// calls this again while the dialog stays open, and each call subscribes the new list and
    /// raises GridControlCreated once more.
    /// </summary>
    private void BindCopyOfDataSource()
    {
      gridCtrl.GridControl.ApplyDataSource(ItemDataType, DataSource, true);
      // entries added or removed (printers picked, rows deleted) make the editor dirty, so Apply persists them
      ((BindingSourceList)gridCtrl.GridControl.DataSource).BackingDataListChanged += (sender, args) => Dirty = true;
      GridControlCreated?.Invoke(this, new GridControlCreatedEventArgs(gridCtrl.GridControl));
    }

    /// <summary>
    /// Creates the components container on first use. Dispose then releases it with every tooltip
    /// added to it.
    /// </summary>
    private void SetupToolTip(Control c, string toolTip)
    {
      // the tooltips are disposed with the editor's components
      ToolTip tt = new ToolTip(components ?? (components = new System.ComponentModel.Container()));
      tt.SetToolTip(c, toolTip);
    }

    /// <summary>
    /// Builds the button strip shown above the grid. The top add button is added only when the
    /// hints accept it, while the bottom four are always added. The tooltip text is "{text}
    /// {keys}", for example the move-up tooltip ending in "(Alt+U)".
    /// </summary>
    private void SetupButtonsBar(AutoConnectFilterableGridView parent, IGroupEditorHints hints)
    {
      FlowLayoutPanel fpl = new FlowLayoutPanel { Padding = new Padding(0), Margin = new Padding(0) };

      Button btnAddTop = new Button { Name = "{3B7A585B-B852-4356-9B21-C95B91CCFDC2}", FlatAppearance = { BorderSize = 0 }, FlatStyle = FlatStyle.Flat, Image = Resources.dpm_add_row_after.ToBitmap(), Margin = new Padding(0, 13, 0, 3), Height = 30, Width = 30 };
      if (hints != null && hints.SetupAlternativeAddElementTopMenuButton(btnAddTop))
      {
        // Runs the same OpenEditorFunc that CreateEditPanelFromData sets, which hands the grid
        // list to the hints' multi-selection helper.
        btnAddTop.Click += new EventHandler((sender, args) => { parent?.GridControl.OpenEditorFunc.Invoke(); });
        fpl.Controls.Add(btnAddTop);
      }

      Button btnAddBottom = new Button { Name = "{C30ADD11-12AF-4FF4-8AC0-7E3DBA1332BE}", FlatAppearance = { BorderSize = 0 }, FlatStyle = FlatStyle.Flat, Image = Resources.dpm_add_row_after.ToBitmap(), Margin = new Padding(0, 13, 0, 3), Height = 30, Width = 30 };
      Button btnDeleteRow = new Button { Name = "{7AF95AAB-8614-462C-98A0-9AF81A70BACE}", FlatAppearance = { BorderSize = 0 }, FlatStyle = FlatStyle.Flat, Image = Resources.dpm_remove_row.ToBitmap(), Margin = new Padding(0, 13, 0, 3), Height = 30, Width = 30 };
      Button btnMoveUp = new Button { Name = "{9D5A1912-93CD-4FED-BAF4-EF31220B4B96}", FlatAppearance = { BorderSize = 0 }, FlatStyle = FlatStyle.Flat, Image = Resources.dpm_move_row_up.ToBitmap(), Margin = new Padding(0, 13, 0, 3), Height = 30, Width = 30 };
      Button btnMoveDown = new Button { Name = "{58663081-67FE-478C-B5B8-063CC5751E3D}", FlatAppearance = { BorderSize = 0 }, FlatStyle = FlatStyle.Flat, Image = Resources.dpm_move_row_down.ToBitmap(), Margin = new Padding(0, 13, 15, 3), Height = 30, Width = 30 };

      Button btnInsertAbove = new Button { Name = "{8422E58D-A56B-4ABB-A179-6C57705F5F88}", FlatAppearance = { BorderSize = 0 }, FlatStyle = FlatStyle.Flat, Image = Resources.dpm_move_row_down.ToBitmap(), Margin = new Padding(0, 13, 15, 3), Height = 30, Width = 30 };

      // Registering here before the tooltips are built lets GenerateUserReadableMnemonicString
      // find each button's keys.
      hotkeyButtons_[Keys.Alt | Keys.N] = btnAddBottom;
      hotkeyButtons_[Keys.Delete] = btnDeleteRow;
      hotkeyButtons_[Keys.Alt | Keys.U] = btnMoveUp;
      hotkeyButtons_[Keys.Alt | Keys.D] = btnMoveDown;
      hotkeyButtons_[Keys.Insert] = btnInsertAbove;

      SetupToolTip(btnAddTop, String.Format("{0} {1}", hints?.GetSpecialAddControlTooltip(), GenerateUserReadableMnemonicString(btnAddTop)));
      SetupToolTip(btnAddBottom, String.Format("{0} {1}", Resources.TOOLTIP_Button_AddToBottom, GenerateUserReadableMnemonicString(btnAddBottom)));
      SetupToolTip(btnDeleteRow, String.Format("{0} {1}", Resources.TOOLTIP_Button_RemoveRow, GenerateUserReadableMnemonicString(btnDeleteRow)));
      SetupToolTip(btnMoveUp, String.Format("{0} {1}", Resources.TOOLTIP_Button_MoveRowUp, GenerateUserReadableMnemonicString(btnMoveUp)));
      SetupToolTip(btnMoveDown, String.Format("{0} {1}", Resources.TOOLTIP_Button_MoveRowDown, GenerateUserReadableMnemonicString(btnMoveDown)));

      btnAddBottom.Click += new EventHandler((sender, args) => { MenuItemClick_Add(); });
      btnDeleteRow.Click += new EventHandler((sender, args) => { MenuItemClick_Delete(); });
      btnMoveUp.Click += new EventHandler((sender, args) => { MenuItemClick_MoveUp(); });
      btnMoveDown.Click += new EventHandler((sender, args) => { MenuItemClick_MoveDown(); });
      btnInsertAbove.Click += new EventHandler((sender, args) => { MenuItemClick_InsertAbove(null); });

      // Order in the strip is add, delete, up, down. The extra right margin on move-down spaces
      // the strip from what follows it.
      fpl.Controls.AddRange(new Control[] { btnAddBottom, btnDeleteRow, btnMoveUp, btnMoveDown });
      parent.AddCustomPanel(fpl);
    }

    /// <summary>
    /// On no match, FirstOrDefault yields a default pair whose Key is Keys.None, so null is
    /// returned. For Keys.Alt | Keys.N, KeysConverter gives "Alt+N" and the result is "(Alt+N)".
    /// </summary>
    private string GenerateUserReadableMnemonicString(Button btn)
    {
      var match = hotkeyButtons_.FirstOrDefault((e) => e.Value == btn);
      if (match.Key == Keys.None)
        return null;
      return String.Format("({0})", new KeysConverter().ConvertToString(match.Key));
    }

    /// <summary>
    /// The grid is read-only while items move so no cell edit starts meanwhile. Selected cells are
    /// reduced to their distinct bound items, so a row with three selected cells moves once. The
    /// moved rows are then reselected so the selection follows the items.
    /// </summary>
    private void MenuItemClick_MoveDown()
    {
      gridCtrl.GridControl.ReadOnly = true;
      BindingSourceList bsl = gridCtrl.GridControl.DataSource as BindingSourceList;
      var selectedItems = gridCtrl.GridControl.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow.DataBoundItem).Distinct().ToList();
      selectedItems.ForEach(x => bsl?.MoveItemDown(x));
      foreach (DataGridViewRow row in gridCtrl.GridControl.Rows)
      {
        if (selectedItems.Contains(row.DataBoundItem))
        {
          ControlsExtension.SelectCellAndRow(gridCtrl.GridControl, row.Cells.Cast<DataGridViewCell>().First(), false);
        }
      }
      gridCtrl.GridControl.ReadOnly = false;
    }

    /// <summary>
    /// Mirrors MenuItemClick_MoveDown, but walks the selected items in reverse order.
    /// </summary>
    private void MenuItemClick_MoveUp()
    {
      gridCtrl.GridControl.ReadOnly = true;
      BindingSourceList bsl = gridCtrl.GridControl.DataSource as BindingSourceList;
      var selectedItems = gridCtrl.GridControl.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow.DataBoundItem).Distinct().ToList();
      selectedItems.ForEachReversed((x) => { bsl?.MoveItemUp(x); });
      foreach (DataGridViewRow row in gridCtrl.GridControl.Rows)
      {
        if (selectedItems.Contains(row.DataBoundItem))
        {
          ControlsExtension.SelectCellAndRow(gridCtrl.GridControl, row.Cells.Cast<DataGridViewCell>().First(), false);
        }
      }
      gridCtrl.GridControl.ReadOnly = false;
    }

    /// <summary>
    /// Only the three group types map to a class. For any other type this returns null, and the
    /// reflection in its callers fails, so callers need a group type.
    /// </summary>
    private Type EnumToType(EntityDataType type)
    {
      switch (type)
      {
        case EntityDataType.AddressGroups:  return typeof(AddressRangeGroup);
        case EntityDataType.ServerGroups:   return typeof(ServerAddressGroup);
        case EntityDataType.TargetGroups:   return typeof(TargetGroup);
        default:  return null;
      }
    }

    /// <summary>
    /// Each case sets the item enum and the item list, and returns the item's class. The list is
    /// null when the entity is not the expected group class or has no list. Other types fall
    /// through to DynamicPrinterMatrix with no items and a null class.
    /// </summary>
    private Type GetTypeAndDataForGroupsItems(EntityDataType groupType, DataEntity currentGroupEntity, out EntityDataType groupsItemType, out IEnumerable<DataEntity> groupsItems)
    {
      switch (groupType)
      {
        case EntityDataType.AddressGroups:
          groupsItemType = EntityDataType.Addresses;
          groupsItems = (currentGroupEntity is AddressRangeGroup addressGroup) ? addressGroup.Addresses?.Cast<DataEntity>() : null;
          return typeof(AddressRange);

        case EntityDataType.ServerGroups:
          groupsItemType = EntityDataType.Servers;
          groupsItems = (currentGroupEntity is ServerAddressGroup serverAddressGroup) ? serverAddressGroup.Addresses?.Cast<DataEntity>() : null;
          return typeof(ServerAddress);

        case EntityDataType.TargetGroups:
          groupsItemType = EntityDataType.Targets;
          groupsItems = (currentGroupEntity is TargetGroup targetGroup) ? targetGroup.Targets?.Cast<DataEntity>() : null;
          return typeof(Target);
      }
      groupsItemType = EntityDataType.DynamicPrinterMatrix;
      groupsItems = null;
      return null;
    }

    /// <summary>
    /// Row layout of tableLayoutPanel from the designer is 0 for the property panel, 1 for an
    /// optional complex control, 2 for the grid and 3 for the footer. This method fills rows 0 and
    /// 1 and wires three grid events to the hints.
    /// </summary>
    private void CreateEditPanelFromData(EntityDataType type, IGroupEditorHints hints, DataEntity dataSet)
    {
      RecreatePrimitiveEditingControls(type, dataSet);

      var complexControl = hints?.GetComplexControl(type, RootEntity as RootEntity, dataSet, this);
      if (complexControl != null)
      {
        // Mono reads no row styles from the form's resources, so the rows up to this one get
        // default ones there.
        while (tableLayoutPanel.RowStyles.Count < 2)
          tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        // A hint's complex control gets a fixed 85-pixel row; without one, row 1 keeps its
        // designer style.
        tableLayoutPanel.RowStyles[1].Height = 85;
        tableLayoutPanel.RowStyles[1].SizeType = SizeType.Absolute;
        tableLayoutPanel.Controls.Add(complexControl, 0, 1);
      }

      // Before the multi-selection helper runs, panel values are written into the grid's source
      // root so the helper sees the current header fields. Initialized is restored in finally even
      // when the helper throws. The result is false when there are no hints.
      gridCtrl.GridControl.OpenEditorFunc += () =>
      {
        gridCtrl.GridControl.Initialized = false;
        gridCtrl.GridControl.Update();
        var tempDataset = ApplyDataToVolatileDataSource();
        try
        {
          return hints?.HandleUserSelectionHelpRequest(type, gridCtrl.GridControl.DataSource as BindingSourceList, RootEntity as RootEntity, tempDataset) ?? false;
        }
        finally
        {
          gridCtrl.GridControl.Initialized = true;
          gridCtrl.GridControl.Update();
        }
      };

      // Marks the row "isnew" so the following CellEndEdit passes it to OnAfterElementAdded. A
      // helper result that is not a string, or no hints, gives a null ReturnValue.
      gridCtrl.GridControl.TextBoxButtonClick += (sender, args) =>
        {
          var tempDataset = ApplyDataToVolatileDataSource();
          if ((args.Sender as DataGridViewCell)?.OwningRow.DataBoundItem is DataEntity row)
          {
            row.CustomProperties["isnew"] = true;
          }
          args.ReturnValue = hints?.HandleSingleUserSelectionHelpRequest(type, gridCtrl.GridControl.DataSource as BindingSourceList, RootEntity as RootEntity, tempDataset) as string;
        };

      // Header cells (RowIndex -1) and rows not bound to a DataEntity are skipped. Each edited
      // entity row is marked dirty.
      gridCtrl.GridControl.CellEndEdit += ((sender, args) =>
      {
        if (args.RowIndex >= 0)
        {
          DataEntity row = (gridCtrl.GridControl.Rows[args.RowIndex].DataBoundItem as DataEntity);
          if (row == null)
            return;
          row.Dirty = true;
          if (row.CustomProperties.ContainsKey("isnew"))
          {
            // Panel values are applied now, so the hint sees the header as it was when editing
            // ended, not when the async work runs.
            DataEntity temp = ApplyDataToVolatileDataSource();

            // The first delegate runs the hint and clears the "isnew" flag. The second marks the
            // form dirty and refreshes, but only if the grid still exists with a handle, because
            // the dialog may close before it runs.
            this.DoAsync(() =>
            {
              hints?.OnAfterElementAdded(type, gridCtrl.GridControl.DataSource as BindingSourceList, RootEntity as RootEntity, row, temp);
              row.CustomProperties.Remove("isnew");
            },
            () =>
            {
              if (!gridCtrl.IsDisposed && gridCtrl.IsHandleCreated)
              {
                Dirty = true;
                gridCtrl.Refresh();
              }
            });
          }
        }
      });
    }

    /// <summary>
    /// Adds one label to flpLeft and one input to flpRight per property carrying
    /// EditorBrowsableAttribute. Only the attribute's presence is checked, not its state. Both
    /// panels fill in the same order, so labels and inputs line up.
    /// </summary>
    private void RecreatePrimitiveEditingControls(EntityDataType type, DataEntity dataSet)
    {
      flpLeft.Controls.Clear();
      flpRight.Controls.Clear();
      editModeChangeActions_.Clear();

      foreach (PropertyInfo m in EnumToType(type).GetProperties())
      {
        if (m.GetCustomAttributes(typeof(EditorBrowsableAttribute), true).Cast<EditorBrowsableAttribute>().Any())
        {
          CreateControlFor(m, dataSet, flpLeft, flpRight);
        }
      }
    }

    /// <summary>
    /// SingleOrDefault throws when a type carries two hint attributes. Each call creates a fresh
    /// instance through the hint type's public parameterless constructor, so OK and Apply do not
    /// share state with the constructor's hints. A type not implementing IGroupEditorHints gives
    /// null.
    /// </summary>
    private IGroupEditorHints CreateHintsFor(EntityDataType type)
    {
      var hintAttribute = EnumToType(type).GetCustomAttributes(typeof(GroupEditorHintAttribute), true).Cast<GroupEditorHintAttribute>().SingleOrDefault();
      if (hintAttribute != null)
      {
        return Activator.CreateInstance(hintAttribute.HintType) as IGroupEditorHints;
      }
      return null;
    }

    /// <summary>
    /// Writes each EditorBrowsable property from the flpRight control of the same name, then lets a
    /// fresh hints instance copy the complex control's values, found through tableLayoutPanel. A
    /// combo writes its SelectedIndex as an int. Because Enum.GetValues lists members by ascending
    /// value, that index equals the member's value only when members are numbered 0, 1, 2 and so
    /// on.
    /// </summary>
    private void ApplyValuesToDataSource(EntityDataType type, DataEntity dataSet)
    {
      foreach (PropertyInfo m in EnumToType(type).GetProperties())
      {
        if (m.GetCustomAttributes(typeof(EditorBrowsableAttribute), true).Cast<EditorBrowsableAttribute>().Any())
        {
          m.SetValue(dataSet, GetValueFor(m, flpRight), null);
        }
      }

      CreateHintsFor(type)?.ApplyDataToSource(type, tableLayoutPanel, RootEntity as RootEntity, dataSet);
      tableLayoutPanel.Refresh();
    }

    private object GetValueFor(PropertyInfo m, Control parentControl)
    {
      // No control of that name gives null, which SetValue then writes into the property.
      Control c = parentControl.Controls.Cast<Control>().FirstOrDefault(x => x.Name == m.Name);
      if (c is ComboBox)
      {
        return (c as ComboBox).SelectedIndex;
      }
      return c?.Text;
    }

    /// <summary>
    /// Adds a label to labelParent and an input to inputParent. String properties get a TextBox
    /// with an optional cue banner read from resources; enum-typed ones get a drop-down list. Any
    /// other type leaves c null and fails at c.Name, so marked properties must be string or enum,
    /// directly or through InterpretAsTypeAttribute.
    /// </summary>
    private void CreateControlFor(PropertyInfo m, object instance, Control labelParent, Control inputParent)
    {
      Type t = GetPropertyType(m);
      bool bMultiLine = false;

      Control c = null;

      Label label = new Label
      {
        Text = m.GetCustomAttributes(typeof(LocalizedDisplayNameAttribute), true).Cast<LocalizedDisplayNameAttribute>().FirstOrDefault()?.DisplayName,
        Margin = new Padding(3, 4, 3, 3),
        AutoSize = true,
        TextAlign = ContentAlignment.TopLeft
      };

      labelParent.Controls.Add(label);

      if (t == typeof(string))
      {
        TextBox textBox = new TextBox { Text = (instance != null) ? m.GetValue(instance, null) as string : String.Empty };

        string cueBannerName = m.GetCustomAttributes(typeof(CueBannerAttribute), true).Cast<CueBannerAttribute>().FirstOrDefault()?.Text;
        if(!string.IsNullOrEmpty(cueBannerName))
        {
          textBox.SetCueBanner(Resources.ResourceManager.GetString(cueBannerName));
        }

        c = textBox;
      }

      if(t?.IsEnum == true)
      {
        System.Enum toSelect = null;
        // The current value is read only from int properties. For other enum-typed properties, and
        // for ints matching no member, nothing is preselected.
        if (m.PropertyType == typeof(int))
        {
          var iVal = (int)m.GetValue(instance, null);
          toSelect = Enum.GetValues(t).Cast<Enum>().SingleOrDefault(e => Enum.ToObject(t, iVal).Equals(e));
        }

        var vals = Enum.GetValues(t);
        var cb = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        // Items are display names in Enum.GetValues order, which is the order GetValueFor relies
        // on when it writes back the index.
        cb.Items.AddRange(vals.Cast<Enum>().Select(Helpers.GetDisplayName).Cast<object>().ToArray());
        cb.SelectedItem = toSelect?.GetDisplayName();
        c = cb;

        cb.SelectedIndexChanged += (sender, args) => { Dirty = true; };
      }

      c.Name = m.Name;
      // Doubles the attribute width, or 100 when there is none, so 100 gives 200 pixels and 150
      // gives 300.
      c.Width = (m.GetCustomAttributes(typeof(DefaultColumnWidthAttribute), true).Cast<DefaultColumnWidthAttribute>().FirstOrDefault()?.Width ?? 100) * 2; //Mainly for readablilty, the '*2' result in a still good look.
      // The Where predicate sets bMultiLine as a side effect, and it runs only when a
      // DefaultRowHeightAttribute exists. With no attribute the input is 24 pixels and
      // single-line; with Height 60 it is 60 pixels, multiline, with a vertical scrollbar.
      c.Height = (m.GetCustomAttributes(typeof(DefaultRowHeightAttribute), true).Cast<DefaultRowHeightAttribute>().Where(x =>
      {
        bMultiLine = true;
        return true;
      }).FirstOrDefault()?.Height ?? 24);

      if (c is TextBox)
      {
        TextBox t2 = (c as TextBox);
        t2.Multiline = bMultiLine;
        if(bMultiLine)
        {
          t2.ScrollBars = ScrollBars.Vertical;
        }
      }

      c.TextChanged += (sender, args) => { Dirty = true; };
      // The label is as tall as its input, so the left and right flow panels stay row-aligned.
      label.MinimumSize = new Size(100, c.Height);
      inputParent.Controls.Add(c);
    }

    /// <summary>
    /// InterpretAsTypeAttribute lets, for example, an int property be edited as an enum combo,
    /// while its stored type stays int.
    /// </summary>
    private static Type GetPropertyType(PropertyInfo p)
    {
      return (p.GetCustomAttributes(typeof(InterpretAsTypeAttribute), true).Cast<InterpretAsTypeAttribute>().SingleOrDefault())?.TargetType ?? p.PropertyType;
    }

    /// <summary>
    /// The dialog is disposed after closing and the result tells whether OK was accepted.
    /// </summary>
    public static bool ShowModal(SnapInGlobals globals, EntityDataType type, RootEntity rootEntity, EditMode mode, DataEntity currentGroup, MappingEditor.WriteToDataSourceDelegate persistFunc)
    {
      using (GroupEditor dlg = new GroupEditor(globals, type, rootEntity, mode, currentGroup, persistFunc))
        return dlg.ShowModal();
    }

    /// <summary>
    /// After an OK close, Apply runs with DialogResult already OK, so it persists without rebinding
    /// the grid. If nothing is dirty, Apply writes nothing, but true is still returned.
    /// </summary>
    public bool ShowModal()
    {
      var dr = this.ShowDialog();
      if (dr == DialogResult.OK)
      {
        btnApply_Click(btnApply, new System.EventArgs());
        return true;
      }
      return false;
    }

    /// <summary>
    /// Writes the panel values into the group at the grid's source root, not into DataSource, and
    /// returns that root for validation and persisting.
    /// </summary>
    private DataEntity ApplyDataToVolatileDataSource()
    {
      var dataSource = (gridCtrl.GridControl.DataSource as BindingSourceList)?.SourceRoot;
      ApplyValuesToDataSource(EntityDataType, dataSource);
      return dataSource;
    }

    /// <summary>
    /// Only validates and confirms; the write happens afterwards in ShowModal through
    /// btnApply_Click. Each failure sets DialogResult None, which keeps the dialog open.
    /// </summary>
    private void btnOk_Click(object sender, EventArgs e)
    {
      if (!gridCtrl.ValidateGridDataBeforeSave())
      {
        // btnOk carries no DialogResult; None keeps the modal dialog open, OK is set on acceptance.
        this.DialogResult = DialogResult.None;
        return;
      }

      var dataSource = ApplyDataToVolatileDataSource();

      try
      {
        // A violation surfaces as DataEntityConstraintException, which is handled below by a
        // message box and keeping the dialog open.
        DataEntityValidator.ValidateGroup(RootEntity as RootEntity, EntityDataType, EditMode == EditMode.New, dataSource, (DataSource as IIdentityEntity)?.Id);
        if (EntityDataType == EntityDataType.TargetGroups)
        {
          // For target groups, if an automatically created group in the root's TargetList shares
          // the edited group's name, the grid's source group is removed from the root before
          // persisting.
          foreach (var elem in (RootEntity as RootEntity).TargetList)
          {
            if (elem.IsAutomaticallyCreatedGroup() && elem.Name == (dataSource as TargetGroup).Name)
            {
              TargetGroup tg = (gridCtrl.GridControl.DataSource as BindingSourceList)?.SourceRoot as TargetGroup;
              GroupTools.RemoveGroupFromRoot(RootEntity as RootEntity, tg);
              break;
            }
          }
        }
      }
      catch (DataEntityConstraintException ex)
      {
        Log.Warn(String.Format("Pre persist validation failed: {0}", ex), "btnOk_Click");
        MessageBox.Show(ex.LocalizedMessage, Resources.LOGLEVEL_Information, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        this.DialogResult = DialogResult.None;
        return;
      }

      var hints = CreateHintsFor(EntityDataType);
      if (hints != null)
      {
        // A not-ready answer asks the user, and only "No" keeps the dialog open; "Yes" proceeds to
        // OK.
        bool ready = hints.IsReadyToPersist(EntityDataType, gridCtrl.GridControl.DataSource as BindingSourceList, RootEntity as RootEntity, null, dataSource);
        if (!ready)
        {
          if(MessageBox.Show(Resources.ERROR_STATUS_NotReadyToPersist, Resources.LOGLEVEL_Information, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
          {
            this.DialogResult = DialogResult.None;
            return;
          }
        }
      }
      this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// The steps run in order: validate the grid, apply the panel values, validate the group,
    /// snapshot DataSource, overwrite it, refresh references, run the hint's pre-persist, then call
    /// the persist delegate. Failed validation returns with Dirty still set; success, or a call
    /// with nothing dirty, clears it.
    /// </summary>
    private void btnApply_Click(object sender, EventArgs e)
    {
      if (Dirty)
      {
        if (!gridCtrl.ValidateGridDataBeforeSave())
        {
          return;
        }

        var dataSource = ApplyDataToVolatileDataSource();
        try
        {
          DataEntityValidator.ValidateGroup(RootEntity as RootEntity, EntityDataType, EditMode == EditMode.New, dataSource, (DataSource as IIdentityEntity)?.Id);

          if (EntityDataType == EntityDataType.TargetGroups)
          {
            foreach (var elem in (RootEntity as RootEntity).TargetList)
            {
              if (elem.IsAutomaticallyCreatedGroup() && elem.Name == (dataSource as TargetGroup).Name)
              {
                TargetGroup tg = (gridCtrl.GridControl.DataSource as BindingSourceList)?.SourceRoot as TargetGroup;
                GroupTools.RemoveGroupFromRoot(RootEntity as RootEntity, tg);
                break;
              }
            }
          }
        }
        catch (DataEntityConstraintException ex)
        {
          Log.Warn(String.Format("Pre persist validation failed: {0}", ex), "btnApply_Click");
          MessageBox.Show(ex.LocalizedMessage, Resources.LOGLEVEL_Information, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
          return;
        }

        var hints = CreateHintsFor(EntityDataType);

        // The snapshot must be taken before DeepOverwriteWith, since the persist delegate receives
        // both the old and the new state.
        var prev = DataSource.CloneReadOnly<DataEntity>();
        DataSource?.DeepOverwriteWith(dataSource, false, true);

        // References are refreshed after the overwrite, so they are built from the group's new
        // contents.
        DataEntityReferences.UpdateReferences(RootEntity as RootEntity);
        DataEntityReferences.SetupReferences(RootEntity as RootEntity);

        hints?.PrePersistToSource(EntityDataType, RootEntity as RootEntity, dataSource);

        persistFunc_?.Invoke(EntityDataType, RootEntity, dataSource, prev, EditMode == EditMode.New);

        // Apply merges a new group and new entries themselves into the root; the editor, if kept open, goes on
        // with a copy of the group as the root holds it, so later edits reach it only by Apply or OK, filtered as before.
        if (DialogResult != DialogResult.OK)
        {
          if (EditMode == EditMode.New)
            DataSource = dataSource;
          BindCopyOfDataSource();
          gridCtrl.ApplyFilter();
        }

        // After the first successful Apply, later Applies validate and persist with isNew false,
        // and Dirty also marks the parent group.
        if (EditMode != EditMode.Edit)
        {
          EditMode = EditMode.Edit;
        }
      }
      Dirty = false;
    }

    /// <summary>
    /// menu.Tag holds the screen point stored by the grid's MouseClick handler. The cell under it
    /// is selected first, except for Delete, which acts on the existing selection. Item names other
    /// than the two below are ignored here.
    /// </summary>
    private void OnContextMenuClick(object sender, EventArgs args)
    {
      if (!((sender as MenuItem) is MenuItem source))
        return;

      // set the cell that the user right-clicked in current
      var dataGridView = (source.Parent as ContextMenu)?.SourceControl as DataGridView;
      // Commits a pending cell edit before the action changes rows.
      dataGridView.EndEdit();

      Point screenPoint = (source.Parent.Tag as Point?) ?? Point.Empty;
      DataGridViewCell cell = dataGridView.GetCellAtScreenLocation(screenPoint);

      if (cell != null && source.Name != "CONTEXT_Edit_Delete")
      {
        ControlsExtension.SelectCellAndRow(dataGridView, cell, true);
      }

      switch (source.Name)
      {
        case "CONTEXT_Edit_Add":
          {
            MenuItemClick_Add();
            break;
          }
        case "CONTEXT_Edit_Delete":
          {
            MenuItemClick_Delete();
            break;
          }
      }
    }

    /// <summary>
    /// AddNew appends the entry, and the "isnew" flag makes the next CellEndEdit pass it to
    /// OnAfterElementAdded. The last row is treated as the new one, and its first visible cell is
    /// selected.
    /// </summary>
    private void MenuItemClick_Add()
    {
      var newRaw = (gridCtrl.GridControl.DataSource as BindingSourceList)?.AddNew();
      if (newRaw is DataEntity)
      {
        (newRaw as DataEntity).CustomProperties["isnew"] = true;
      }

      DataGridViewCell firstOrDefault = gridCtrl.GridControl.Rows.Cast<DataGridViewRow>().LastOrDefault()?.Cells.Cast<DataGridViewCell>().FirstOrDefault(c => c.Visible);
      ControlsExtension.SelectCellAndRow(gridCtrl.GridControl, firstOrDefault, true);
      gridCtrl.GridControl.CurrentCell = (firstOrDefault != null && firstOrDefault.Visible) ? firstOrDefault : null;
    }

    /// <summary>
    /// Runs only while the grid has focus, so the Insert hotkey does nothing elsewhere. The new
    /// entry goes at the first selected cell's row, or at 0 with no selection; for example, with
    /// row 3 selected the entry becomes row 3 and the old row 3 moves to 4.
    /// </summary>
    private void MenuItemClick_InsertAbove(DataGridViewCell cell)
    {
      if (!gridCtrl.GridControl.Focused)
      {
        return;
      }

      if (cell == null)
      {
        cell = gridCtrl.GridControl.SelectedCells?.Cast<DataGridViewCell>().FirstOrDefault();
      }

      BindingSourceList bds = gridCtrl.GridControl.DataSource as BindingSourceList;
      object row = bds?.CreateNew();
      if (row is DataEntity)
      {
        (row as DataEntity).CustomProperties["isnew"] = true;
        (row as DataEntity).Dirty = true;
      }

      bds?.Insert(cell?.RowIndex ?? 0, row);

      DataGridViewRow gridRow = gridCtrl.GridControl.Rows.Cast<DataGridViewRow>().FirstOrDefault(x => x.DataBoundItem == row);
      if (gridRow != null)
      {
        gridRow.Selected = true;
        gridCtrl.MakeRowVisible(gridRow.Index, true);
      }
    }

    /// <summary>
    /// Pending edits are dropped, then the lowest selected row index is kept for reselection.
    /// Nothing is removed when no cell is selected or a TextBox has focus, so the Delete hotkey in
    /// a header text box leaves rows alone.
    /// </summary>
    private void MenuItemClick_Delete()
    {
      gridCtrl.GridControl.CancelEdit();
      gridCtrl.GridControl.ReadOnly = true;
      int row = gridCtrl.GridControl.SelectedCells.Cast<DataGridViewCell>().OrderBy(c => c.RowIndex).FirstOrDefault()?.RowIndex ?? -1;
      Control focusedRow = GetFocusedControl(null);
      if (row == -1 || focusedRow is TextBox)
      {
        gridCtrl.GridControl.ReadOnly = false;
        return;
      }

      BindingSourceList data = gridCtrl.GridControl.DataSource as BindingSourceList;
      gridCtrl.GridControl.SelectedCells.Cast<DataGridViewCell>().Select(x => x.OwningRow.DataBoundItem).Distinct().ToList().ForEachReversed((x) => { data?.Remove(x); });
      gridCtrl.GridControl.ReadOnly = false;

      // Reselects the row at the old lowest index, or the one before it when that index is now
      // past the end. Deleting rows 3 and 4 of five leaves three rows, so row 2 is selected.
      this.DoAsync(null, () =>
      {
        if (!gridCtrl.IsDisposed && gridCtrl.GridControl.RowCount > 0)
        {
          DataGridViewCell toMakeVisible = null;
          if (row < gridCtrl.GridControl.RowCount)
          {
            toMakeVisible = gridCtrl.GridControl.Rows[row].Cells[0];
          }
          if (toMakeVisible == null && row > 0)
          {
            toMakeVisible = gridCtrl.GridControl.Rows[row - 1].Cells[0];
          }

          if (toMakeVisible != null)
          {
            ControlsExtension.SelectCellAndRow(gridCtrl.GridControl, toMakeVisible, true);
          }
        }
      });
      DataSource.Dirty = true;
    }

    /// <summary>
    /// A menu is built only for the grid; any other control gets null. Hints may append items one
    /// at a time until they return false, and without hints the loop ends at once. Items reported
    /// as needing a cell join needsCellItemNames.
    /// </summary>
    private ContextMenu CreateContextMenuFor(Control source, IGroupEditorHints hints, IList<string> needsCellItemNames)
    {
      if (source == gridCtrl.GridControl)
      {
        // Add default entries
        ContextMenu ret = new ContextMenu();
        ret.MenuItems.Add(new MenuItem(String.Format("{0}", Resources.CONTEXT_Edit_Add), OnContextMenuClick) { Name = "CONTEXT_Edit_Add" });
        MenuItem mi = null;
        while (true)
        {
          mi = new MenuItem();
          bool needsCell = false;
          if (!(hints?.SetupAlternativeAddElementMenuItem(ret, mi, out needsCell) ?? false))
          {
            break;
          }

          ret.MenuItems.Add(mi);
          if(needsCell)
          {
            needsCellItemNames?.Add(mi.Name);
          }
        }
        ret.MenuItems.Add(new MenuItem("-"));
        ret.MenuItems.Add(new MenuItem(String.Format("{0}", Resources.CONTEXT_Edit_Delete), OnContextMenuClick) { Name = "CONTEXT_Edit_Delete" });
        return ret;
      }
      return null;
    }

    /// <summary>
    /// The target must be the grid, since the menu is null otherwise. On popup, each item named in
    /// needsCell is enabled only while at least one cell is selected.
    /// </summary>
    private void ApplyEditorContextMenu(Control target, IGroupEditorHints hints)
    {
      // This list holds the names of menu items that shall only be enabled when at least
      // one DataGridViewCell is selected
      var needsCell = new List<string> { { "CONTEXT_Edit_InsertAbove" }, { "CONTEXT_Edit_InsertBelow" }, { "CONTEXT_Edit_Delete" }, { "CONTEXT_Edit_Edit" }};
      
      ContextMenu menu = CreateContextMenuFor(target, hints, needsCell);

      menu.Popup += ((sender, args) =>
      {
        var cm = sender as ContextMenu;
        if (!(sender is ContextMenu))
        {
          return;
        }

        cm.MenuItems.Cast<MenuItem>().ForEach(x =>
        {
          if (needsCell.Contains(x.Name))
          {
            x.Enabled = ((target as DataGridView)?.SelectedCells.OfType<DataGridViewCell>().Select(c => c.RowIndex).Distinct().Any() == true);
          }
        });
      });

      target.MouseClick += ((sender, args) =>
      {
        // Clicks outside a cell or on the header row are ignored. If target is not an
        // AutoConnectMappingGridView, hti is null and the click counts as valid.
        var hti = (target as AutoConnectMappingGridView)?.HitTest(args.X, args.Y);
        bool invalidClick = (hti != null && hti.Type != DataGridViewHitTestType.Cell) || hti?.RowIndex == -1;
        if (invalidClick)
          return;

        if(args.Button == MouseButtons.Right && args.Clicks == 1)
        {
          // The screen point goes into Tag, where OnContextMenuClick reads it to find the clicked
          // cell.
          menu.Tag = (sender as Control).PointToScreen(args.Location);
          menu.Show(sender as Control, args.Location);
        }
      });
    }

    /// <summary>
    /// While no cell is being edited, a matching hotkey clicks its button and the key still goes on
    /// to base processing. During a cell edit, hotkeys are not fired, so Delete and Insert act on
    /// the cell text, and Escape cancels the edit.
    /// </summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      if(!gridCtrl.GridControl.IsCurrentCellInEditMode)
      {
        foreach(var item in hotkeyButtons_)
        {
          if(item.Key == keyData)
          {
            item.Value.PerformClick();
          }
        }
        return base.ProcessCmdKey(ref msg, keyData);
      }

      if (keyData == Keys.Escape)
      {
        gridCtrl.GridControl.CancelEdit();
      }

      return this.PassProcessCmdKey(ref msg, keyData);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupEditor));
      DalroTo.AutoConnect.MMC.Data.FilterProperty filterProperty1 = new DalroTo.AutoConnect.MMC.Data.FilterProperty();
      this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
      this.dynamicTableLayout = new System.Windows.Forms.TableLayoutPanel();
      this.flpLeft = new System.Windows.Forms.FlowLayoutPanel();
      this.flpRight = new System.Windows.Forms.FlowLayoutPanel();
      this.gridCtrl = new DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls.AutoConnectFilterableGridView();
      this.panelFooterAndButtons = new System.Windows.Forms.Panel();
      this.flowLayoutPanelButtons = new System.Windows.Forms.FlowLayoutPanel();
      this.btnApply = new System.Windows.Forms.Button();
      this.btnCancel = new System.Windows.Forms.Button();
      this.btnOk = new System.Windows.Forms.Button();
      this.FormFooter_DB_Location_label = new System.Windows.Forms.Label();
      this.tableLayoutPanel.SuspendLayout();
      this.dynamicTableLayout.SuspendLayout();
      this.panelFooterAndButtons.SuspendLayout();
      this.flowLayoutPanelButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel
      // 
      resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
      this.tableLayoutPanel.Controls.Add(this.dynamicTableLayout, 0, 0);
      this.tableLayoutPanel.Controls.Add(this.gridCtrl, 0, 2);
      this.tableLayoutPanel.Controls.Add(this.panelFooterAndButtons, 0, 3);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      // 
      // dynamicTableLayout
      // 
      resources.ApplyResources(this.dynamicTableLayout, "dynamicTableLayout");
      this.dynamicTableLayout.Controls.Add(this.flpLeft, 0, 0);
      this.dynamicTableLayout.Controls.Add(this.flpRight, 1, 0);
      this.dynamicTableLayout.Name = "dynamicTableLayout";
      // 
      // flpLeft
      // 
      resources.ApplyResources(this.flpLeft, "flpLeft");
      this.flpLeft.Name = "flpLeft";
      // 
      // flpRight
      // 
      resources.ApplyResources(this.flpRight, "flpRight");
      this.flpRight.Name = "flpRight";
      // 
      // gridCtrl
      // 
      resources.ApplyResources(this.gridCtrl, "gridCtrl");
      this.gridCtrl.DrawModernBorder = true;
      filterProperty1.AllowWildcardMatch = false;
      filterProperty1.FilterInstance = null;
      filterProperty1.HintText = "N/A";
      filterProperty1.Identity = "{4D36C08F-DEED-4796-AB44-DF706495F9BE}";
      filterProperty1.IgnoredProperties = null;
      filterProperty1.Or = null;
      filterProperty1.PropertyName = null;
      filterProperty1.Value = null;
      this.gridCtrl.FilterProperty = filterProperty1;
      this.gridCtrl.GridControlDataSourceChanged = null;
      this.gridCtrl.Name = "gridCtrl";
      // 
      // panelFooterAndButtons
      // 
      this.panelFooterAndButtons.Controls.Add(this.flowLayoutPanelButtons);
      this.panelFooterAndButtons.Controls.Add(this.FormFooter_DB_Location_label);
      resources.ApplyResources(this.panelFooterAndButtons, "panelFooterAndButtons");
      this.panelFooterAndButtons.Name = "panelFooterAndButtons";
      // 
      // flowLayoutPanelButtons
      // 
      this.flowLayoutPanelButtons.Controls.Add(this.btnApply);
      this.flowLayoutPanelButtons.Controls.Add(this.btnCancel);
      this.flowLayoutPanelButtons.Controls.Add(this.btnOk);
      resources.ApplyResources(this.flowLayoutPanelButtons, "flowLayoutPanelButtons");
      this.flowLayoutPanelButtons.Name = "flowLayoutPanelButtons";
      // 
      // btnApply
      // 
      resources.ApplyResources(this.btnApply, "btnApply");
      this.btnApply.Name = "btnApply";
      this.btnApply.UseVisualStyleBackColor = true;
      this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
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
      this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
      // 
      // FormFooter_DB_Location_label
      // 
      resources.ApplyResources(this.FormFooter_DB_Location_label, "FormFooter_DB_Location_label");
      this.FormFooter_DB_Location_label.Name = "FormFooter_DB_Location_label";
      // 
      // GroupEditor
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.tableLayoutPanel);
      this.Name = "GroupEditor";
      this.tableLayoutPanel.ResumeLayout(false);
      this.dynamicTableLayout.ResumeLayout(false);
      this.dynamicTableLayout.PerformLayout();
      this.panelFooterAndButtons.ResumeLayout(false);
      this.flowLayoutPanelButtons.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    /// <summary>
    /// May be created late by SetupToolTip when the designer added no components; Dispose releases
    /// it either way.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
    private FlowLayoutPanel flowLayoutPanelButtons;
    private Button btnApply;
    private Button btnCancel;
    private Button btnOk;
    private FlowLayoutPanel flpRight;
    private TableLayoutPanel dynamicTableLayout;
    private FlowLayoutPanel flpLeft;
    private AutoConnectFilterableGridView gridCtrl;
    private Panel panelFooterAndButtons;
    private Label FormFooter_DB_Location_label;
  }
}

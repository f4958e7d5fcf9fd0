using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls
{
    /// <summary>
    /// The snap-in's grid over the entity lists: columns from the entities' metadata, layout kept
    /// per server, and a column shown or hidden reported as the property it stands for.
    /// </summary>
    public class AutoConnectMappingGridView : MappingGridView<EntityDataType, BindingSourceList, DataEntity>
    {
        private readonly SnapInGlobals globals_;
        private bool bSortable_ = true;

        public event EventHandler<PropertyVisibilityChangedEventArgs> PropertyVisibilityChange;

        public AutoConnectMappingGridView(SnapInGlobals globals)
        {
            globals_ = globals;
        }

        /// <summary>Whether a click on a column header sorts the rows.</summary>
        public bool Sortable
        {
            set
            {
                bSortable_ = value;
                foreach (DataGridViewColumn column in Columns)
                    column.SortMode = value ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
            }
        }

        protected override ResourceManager ResourceManager => Resources.ResourceManager;

        protected override string UnitName => typeof(AutoConnectMappingGridView).Assembly.GetName().Name;

        protected override string MachineDiscriminator => globals_?.ServerName;

        protected override DataEntity Clone(Enum type, DataEntity source) => source?.Clone<DataEntity>();

        protected override BindingSourceList NewBindingSourceList(EntityDataType type, DataEntity data) => new BindingSourceList(type, data);

        protected override IEnumerable<PropertyDescriptor> GetDefaultNewElementPropertyDescriptor(EntityDataType type) =>
            (DataSource as BindingSourceList)?.GetItemProperties(null).Cast<PropertyDescriptor>();

        /// <summary>Shown unless the property says otherwise (DefaultColumnVisibility).</summary>
        protected override bool IsColumnVisible(DataGridViewColumn col) =>
            GetDefaultNewElementPropertyDescriptor(EntityDataType)?.FirstOrDefault(p => p.Name == col.DataPropertyName)
                ?.Attributes.OfType<DefaultColumnVisibilityAttribute>().FirstOrDefault()?.Visible ?? true;

        protected override bool IsColumnHideable(DataGridViewColumn column) =>
            GetDefaultNewElementPropertyDescriptor(EntityDataType)?.FirstOrDefault(p => p.Name == column.DataPropertyName)
                ?.Attributes.OfType<ColumnHideabilityAttribute>().FirstOrDefault()?.Hideable ?? true;

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            e.Column.SortMode = bSortable_ ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
            visible_[e.Column] = e.Column.Visible;
        }

        private readonly Dictionary<DataGridViewColumn, bool> visible_ = new Dictionary<DataGridViewColumn, bool>();

        protected override void OnColumnRemoved(DataGridViewColumnEventArgs e)
        {
            base.OnColumnRemoved(e);
            visible_.Remove(e.Column);
        }

        /// <summary>
        /// Mono's grid reports no column shown or hidden: a column only invalidates the grid then,
        /// and its own state events name other columns. There the columns whose visibility changed
        /// are found on each invalidation and reported as on Windows.
        /// </summary>
        protected override void OnColumnStateChanged(DataGridViewColumnStateChangedEventArgs e)
        {
            if (Type.GetType("Mono.Runtime") != null && (e.StateChanged & DataGridViewElementStates.Visible) != 0)
                ReportVisibilityChanges();
            else
                base.OnColumnStateChanged(e);
        }

        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            base.OnInvalidated(e);
            if (Type.GetType("Mono.Runtime") != null)
                ReportVisibilityChanges();
        }

        private void ReportVisibilityChanges()
        {
            foreach (DataGridViewColumn column in Columns.Cast<DataGridViewColumn>().Where(c => !visible_.TryGetValue(c, out bool bVisible) || bVisible != c.Visible).ToList())
            {
                visible_[column] = column.Visible;
                base.OnColumnStateChanged(new DataGridViewColumnStateChangedEventArgs(column, DataGridViewElementStates.Visible));
            }
        }

        protected override void OnColumnVisibilityChange(object sender, DataGridViewColumnStateChangedEventArgs args)
        {
            base.OnColumnVisibilityChange(sender, args);
            var list = DataSource as BindingSourceList;
            string property = GetBitmaskData(list, args.Column.DataPropertyName, out int mask);
            PropertyVisibilityChange?.Invoke(this, new PropertyVisibilityChangedEventArgs
            {
                PropertyName = property,
                BitmaskUnawarePropertyName = args.Column.DataPropertyName,
                Bitmask = mask,
                Visible = args.Column.Visible,
                DataSource = list
            });
        }

        /// <summary>
        /// The property a column shows: for one bit of a bitmask property that property, with the
        /// bit in mask; else the column's own, with mask 0.
        /// </summary>
        public static string GetBitmaskData(BindingSourceList list, string propertyName, out int mask)
        {
            var bit = list?.GetItemProperties(null).Find(propertyName, false) as BitmaskPropertyDescriptor;
            mask = bit?.Mask ?? 0;
            return bit?.Parent.Name ?? propertyName;
        }
    }

    /// <summary>A column of the grid was shown or hidden.</summary>
    public class PropertyVisibilityChangedEventArgs : EventArgs
    {
        /// <summary>The property of the column; for a bit of a bitmask, the bitmask property.</summary>
        public string PropertyName { get; set; }

        /// <summary>The column's own property name.</summary>
        public string BitmaskUnawarePropertyName { get; set; }

        public int Bitmask { get; set; }

        public bool Visible { get; set; }

        public BindingSourceList DataSource { get; set; }
    }
}

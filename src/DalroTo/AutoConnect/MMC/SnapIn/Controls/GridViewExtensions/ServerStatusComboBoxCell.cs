/*
 * Lets a ServerStatus cell be edited through a shared combo box limited to three entries: an empty
 * label for Pending, then Ok and Maintenance by their display names. Unlike the target-string
 * cell, it binds the combo box to its list with DisplayMember and ValueMember on each edit. It
 * parses the chosen label back into a ServerStatus.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions
{
    internal class ServerStatusLabelPair
    {
        public string Label { get; set; }
        public ServerStatus Status { get; set; }
    }

    public class ServerStatusComboBoxCell : DataGridViewTextBoxCell, DalroTo.MMC.CoreUI.UserControls.IDataGridViewCellTemplate
    {
        public object Parameter { get; set; }
        public object Discriminator { get; set; }

        public ServerStatusComboBoxCell()
        {
            // Each cell instance gets its own fixed list; the empty label stands for Pending, so a
            // blank cell parses to Pending.
            DataSource = new List<ServerStatusLabelPair>(new[]
                    {
                        new ServerStatusLabelPair { Label = string.Empty, Status = ServerStatus.Pending },
                        new ServerStatusLabelPair { Label = Helpers.GetDisplayName(ServerStatus.Ok), Status = ServerStatus.Ok },
                        new ServerStatusLabelPair { Label = Helpers.GetDisplayName(ServerStatus.Maintenance), Status = ServerStatus.Maintenance }
                    });
            DisplayMember = "Label";
            ValueMember = "Status";
        }

        /// <summary>
        /// Uses the shared combo editing control, so the arrow, Home and End key rules apply here
        /// as well.
        /// </summary>
        public override Type EditType { get { return typeof(ComboBoxEditingControl); } }

        public object DataSource { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        public int DropDownWidth { get { return 150; } }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // The grid reuses one editing control across cells, so its settings are reset and
            // reapplied on every edit.
            if(DataGridView.EditingControl is ComboBox c)
            {
                if((GetInheritedState(rowIndex) & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    DataGridView.EditingPanel.BackColor = dataGridViewCellStyle.SelectionBackColor;
                }

                // DropDownList stops free typing, so only the three labels can be chosen.
                c.DropDownStyle      = System.Windows.Forms.ComboBoxStyle.DropDownList;
                c.FormattingEnabled  = true;
                c.DropDownWidth      = DropDownWidth;
                // Binding is cleared before Items.Clear because Items cannot be changed while the
                // box is data-bound; the new binding is then set.
                c.DataSource         = null;
                c.ValueMember        = null;
                c.Items.Clear();
                c.DataSource         = DataSource;
                c.DisplayMember      = DisplayMember;
                c.ValueMember        = ValueMember;
                // Autocomplete is turned off so the drop-down list cannot offer entries that are
                // not in the list.
                c.AutoCompleteMode   = AutoCompleteMode.None;
                c.AutoCompleteSource = AutoCompleteSource.None;


                // The current formatted text is assigned so that the matching label is shown when
                // the edit starts.
                var s = initialFormattedValue as string ?? string.Empty;
                c.Text = s;

            }
        }

        public override Type ValueType { get { return typeof(ServerStatus); } }

        /// <summary>
        /// A matching label returns its ServerStatus, for example the empty string gives Pending.
        /// Unmatched input falls back to the base conversion into the ServerStatus value type.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            if(formattedValue is string)
            {
                foreach(var itm in DataSource as List<ServerStatusLabelPair> ?? new List<ServerStatusLabelPair>())
                {
                    var s = (string)formattedValue;
                    if(itm.Label == s)
                    {
                        return itm.Status;
                    }
                }
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        protected override object GetValue(int rowIndex)
        {
            return base.GetValue(rowIndex);
        }

        protected override bool SetValue(int rowIndex, object value)
        {
            return base.SetValue(rowIndex, value);
        }
    }
}

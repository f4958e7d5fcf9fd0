/*
 * Lets a string cell be edited in a shared combo box that offers fixed special targets alongside
 * free text. On first edit, the cell builds its own list of label and enum pairs: an empty label
 * for Default, a Select Printer entry, and a Do Not Create entry only for columns whose template
 * discriminator is DynamicPrinterMatrix. Each edit refills the combo box with the labels and
 * attaches handlers until DetachEditingControl removes them. Stored values for special entries are
 * the enum's DefaultValue "Value" strings, shown as labels while editing and parsed back on
 * commit. Choosing Select Printer opens a printer picker and writes the chosen printer's path as
 * the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc;
using DalroTo.AutoConnect.MMC.Types;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions
{
    /// <summary>
    /// One combo box entry: the text shown and the special target it stands for.
    /// </summary>
    internal class TargetLabelPair
    {
        public string Label { get; set; }
        public TargetStringSpecialType MagicTarget { get; set; }
    }

    public class MappingTableTargetStringComboBoxCell : DataGridViewTextBoxCell, DalroTo.MMC.CoreUI.UserControls.IDataGridViewCellTemplate
    {
        public object Parameter { get; set; }
        public object Discriminator { get; set; }

        /// <summary>
        /// Handlers are attached to the combo box while this cell edits with it; the grid shares
        /// the box among its cells, so DetachEditingControl takes them off again.
        /// </summary>
        private bool bHasHandlersInstalled;

        public MappingTableTargetStringComboBoxCell()
        {
            DisplayMember = "Label";
            ValueMember = "MagicTarget";
        }

        public override Type EditType { get { return typeof(ComboBoxEditingControl); } }

        public object DataSource { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }

        /// <summary>
        /// Fixed drop-down width in pixels, applied on every edit.
        /// </summary>
        public int DropDownWidth { get { return 200; } }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);

            // dynamic printer matrix is special, as printers may not exist
            if(DataSource as List<TargetLabelPair> == null)
            {
                // Null when the cell has no grid; a comparison with null is false, so the template
                // then becomes null.
                int? columnsCount = DataGridView?.Columns.Count;
                // The column's cell template, not this cell, carries the discriminator that
                // decides whether Do Not Create is offered.
                DalroTo.MMC.CoreUI.UserControls.IDataGridViewCellTemplate template = ((columnsCount > ColumnIndex) && (ColumnIndex >= 0))
                    ? DataGridView.Columns[ColumnIndex]?.CellTemplate as DalroTo.MMC.CoreUI.UserControls.IDataGridViewCellTemplate
                    : null;
                {
                    var l = new List<TargetLabelPair>();

                    // The list is assigned before it is filled; it is the same object, so the
                    // entries added below are visible through DataSource.
                    DataSource = l;
                    l.Add(new TargetLabelPair { Label = string.Empty, MagicTarget = TargetStringSpecialType.Default});
                    l.Add(new TargetLabelPair { Label = Helpers.GetDisplayName(TargetStringSpecialType.SelectPrinter), MagicTarget = TargetStringSpecialType.SelectPrinter});

                    if(template?.Discriminator is EntityDataType && (EntityDataType)template.Discriminator == EntityDataType.DynamicPrinterMatrix)
                    {
                        l.Add(new TargetLabelPair { Label = Helpers.GetDisplayName(TargetStringSpecialType.DoNotCreate), MagicTarget = TargetStringSpecialType.DoNotCreate});
                    }
                }
            }

            // The grid reuses one editing control across cells, so every setting below is applied
            // again on each edit.
            if(DataGridView.EditingControl is ComboBox c)
            {
                if((GetInheritedState(rowIndex) & DataGridViewElementStates.Selected) == DataGridViewElementStates.Selected)
                {
                    DataGridView.EditingPanel.BackColor = dataGridViewCellStyle.SelectionBackColor;
                }

                c.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
                c.DropDownWidth = DropDownWidth;
                // DataSource is cleared before Items.Clear because a WinForms combo box rejects
                // changes to Items while it is data-bound.
                c.DataSource = null;
                c.ValueMember = null;
                c.Items.Clear();

                // Only label strings go into the box, so the selected text is later matched by
                // label.
                foreach(var i in DataSource as List<TargetLabelPair>)
                {
                    c.Items.Add(i.Label);
                }

                // Prevents a second subscription when the control is initialized again without a
                // detach in between.
                if(bHasHandlersInstalled == false)
                {
                    c.SelectedIndexChanged += HandleComboBoxItemChange;
                    c.DropDown += HandleDropDownOpen;
                    c.TextUpdate += HandleUserInput;

                    bHasHandlersInstalled = true;
                }
                // A stored special value is shown by its label. For example, if the cell holds
                // SelectPrinter's DefaultValue string, the box shows SelectPrinter's display name;
                // any other text is shown as it is.
                var s = initialFormattedValue as string ?? string.Empty;
                var pair = GetTargetLabelPairForMagic(s);
                if(pair != null)
                {
                    s = pair.Label;
                }

                c.Text = s;
            }
        }

        public override void DetachEditingControl()
        {
            if(DataGridView?.EditingControl is ComboBox c)
            {
                c.SelectedIndexChanged -= HandleComboBoxItemChange;
                c.DropDown -= HandleDropDownOpen;
                c.TextUpdate -= HandleUserInput;
            }
            // The flag is reset even when the editing control is no longer a combo box, so the
            // next edit attaches the handlers again.
            bHasHandlersInstalled = false;

            base.DetachEditingControl();
        }

        /// <summary>
        /// Rebuilds the list from DataSource each time it opens, dropping items that were added by
        /// typing or by choosing a printer.
        /// </summary>
        void HandleDropDownOpen(object sender, EventArgs eventArgs)
        {
            var comboBox = (sender as ComboBox);
            comboBox.Items.Clear();
            foreach(var i in DataSource as List<TargetLabelPair>)
            {
                comboBox.Items.Add(i.Label);
            }
        }

        /// <summary>
        /// Returns the first entry whose label matches exactly, or null.
        /// </summary>
        TargetLabelPair GetTargetLabelPairForString(string str)
        {
            foreach(var itm in DataSource as List<TargetLabelPair>)
            {
                if(itm.Label == str)
                {
                    return itm;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the stored form: the DefaultValue "Value" of each entry's enum value.
        /// </summary>
        TargetLabelPair GetTargetLabelPairForMagic(string str)
        {
            foreach(var itm in DataSource as List<TargetLabelPair>)
            {
                if(Helpers.GetName<System.ComponentModel.DefaultValueAttribute>(itm.MagicTarget, "Value") == str)
                {
                    return itm;
                }
            }
            return null;
        }

        /// <summary>
        /// When the typed text is not yet an item, it is added so the box accepts it as a value.
        /// </summary>
        void HandleUserInput(object sender, EventArgs eventArgs)
        {
            var comboBox = (sender as ComboBoxEditingControl);
            if(comboBox?.Items.Contains(comboBox.EditingControlFormattedValue) == false)
            {
                comboBox?.Items.Add(comboBox.EditingControlFormattedValue);

                // The caret and selection are saved before Text is reassigned and restored
                // afterwards, because assigning Text moves them, so typing can continue in place.
                int sel = comboBox?.SelectionStart ?? 0;
                int len = comboBox?.SelectionLength ?? 0;

                comboBox.Text = comboBox.EditingControlFormattedValue as string;

                comboBox.SelectionStart = sel;
                comboBox.SelectionLength = len;
            }
        }

        void HandleComboBoxItemChange(object sender, EventArgs eventArgs)
        {
            var comboBox = (sender as ComboBoxEditingControl);
            var pair = GetTargetLabelPairForString(comboBox.EditingControlFormattedValue as string);
            // Only the Select Printer label does anything here; choosing another label just leaves
            // it as the text.
            if(pair?.MagicTarget == TargetStringSpecialType.SelectPrinter)
            {
                // Modal picker; a cancel or an empty selection gives a null printer.
                var printerSelectorWindow = PrinterSelector.ShowModal(null, null, null, true);
                var printer = printerSelectorWindow?.SelectedPrinters?.FirstOrDefault();
                if(printer != null)
                {
                    // Example: server "ps1", share "" and name "Lab" give "ps1\Lab"; with share
                    // "LabQ" the result is "ps1\LabQ".
                    var str = string.Format("{0}\\{1}", printer?.ServerName, string.IsNullOrEmpty(printer?.ShareName) ? printer?.Name : printer?.ShareName);

                    comboBox.Items.Add(str);
                    comboBox.Text = str;
                }
                else
                {
                    // Empty text equals the Default entry's label, so on commit
                    // ParseFormattedValue stores Default's value string.
                    comboBox.Text = string.Empty;
                }

                OnKeyDown(new KeyEventArgs(Keys.Escape), RowIndex);
            }
        }

        public override Type ValueType { get { return typeof(string); } }

        /// <summary>
        /// A label maps to its special value string; any other text, such as a server and printer
        /// path, is stored unchanged. A missing DataSource is treated as an empty list.
        /// </summary>
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, System.ComponentModel.TypeConverter formattedValueTypeConverter, System.ComponentModel.TypeConverter valueTypeConverter)
        {
            if(formattedValue is string)
            {
                foreach(var pair in DataSource as List<TargetLabelPair> ?? new List<TargetLabelPair>())
                {
                    var s = (string)formattedValue;
                    if(pair.Label == s)
                    {
                        return Helpers.GetName<System.ComponentModel.DefaultValueAttribute>(pair.MagicTarget, "Value");
                    }
                }
            }
            return formattedValue;
        }
    }
}

/*
 * Makes a text box with a flat browse button work as a DataGridView editing control. Grid
 * bookkeeping (owning grid, row index, value-changed flag, cursor, repositioning) is forwarded to
 * a private DataGridViewTextBoxEditingControl that is never shown. Text, selection and the
 * formatted value come from this control itself. Cell styles are first applied to that inner
 * control and then copied across, and every text change is mirrored into it. Arrow, Home and End
 * keys are decided here before the inner control's defaults are asked.
 */
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions
{
    public class ButtonTextBoxEditingControl : AutoConnectButtonTextBox, IDataGridViewEditingControl
    {
        /// <summary>
        /// Inner editing control that holds the grid state and turns a cell style into font,
        /// colours, word wrap and alignment; this control reads those results back.
        /// </summary>
        private DataGridViewTextBoxEditingControl impl_;

        #region CONSTRUCTOR

        /// <summary>
        /// Runs when the browse button is clicked; if it is left null, the click does nothing.
        /// </summary>
        public System.Func<string> ButtonClickFunction { get; set; }

        public ButtonTextBoxEditingControl()
        {
            Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            Button.FlatAppearance.BorderSize = 0;
            Button.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, System.Drawing.Color.White);
            // The lambda reads ButtonClickFunction at click time, so a cell can assign it after
            // construction and still be called.
            ApplyPropertiesAccordingToTemplate(AutoConnectButtonTextBoxTemplate.BrowseButton, this, () => ButtonClickFunction?.Invoke());

            impl_ = new DataGridViewTextBoxEditingControl();

            TabStop = false;
        }

        #endregion

        #region IDataGridViewEditingControl

        /// <summary>
        /// The style goes through the inner control first so its conversion of the cell style into
        /// concrete font, colours and alignment can be reused instead of repeated here.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            impl_.ApplyCellStyleToEditingControl(dataGridViewCellStyle);

            Font = impl_.Font;
            ForeColor = impl_.ForeColor;
            BackColor = impl_.BackColor;
            WordWrap = impl_.WordWrap;
            this.TextAlign = impl_.TextAlign;
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            // The context is ignored: the raw Text is the formatted value, with no conversion.
            return Text;
        }

        /// <summary>
        /// With selectAll false, the caret goes to the end of the text and nothing is selected.
        /// </summary>
        public void PrepareEditingControlForEdit(bool selectAll)
        {
            if(selectAll)
            {
                SelectAll();
            }
            else
            {
                SelectionStart = TextLength;
            }
        }

        public DataGridView EditingControlDataGridView { get { return impl_.EditingControlDataGridView; } set { impl_.EditingControlDataGridView = value; } }

        public object EditingControlFormattedValue
        {
            get { return GetEditingControlFormattedValue(DataGridViewDataErrorContexts.Formatting); }
            // Any value that is not a string throws InvalidCastException here.
            set { Text = (string)value; }
        }

        public int EditingControlRowIndex { get { return impl_.EditingControlRowIndex; } set { impl_.EditingControlRowIndex = value; } }

        public bool EditingControlValueChanged { get { return impl_.EditingControlValueChanged; } set { impl_.EditingControlValueChanged = value; } }

        public System.Windows.Forms.Cursor EditingPanelCursor { get { return impl_.EditingPanelCursor; } }

        public bool RepositionEditingControlOnValueChange { get { return impl_.RepositionEditingControlOnValueChange; } }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);

            // The EditingControlValueChanged flag that allows us to determine if the user has entered a new or updated value
            // in the editing control.
            impl_.Text = Text;
        }

        /// <summary>
        /// Returning true keeps the key in the text box; returning false lets the grid use it for
        /// cell navigation.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            UpdateMargins();

            switch(keyData & Keys.KeyCode)
            {
                case Keys.Left:
                    // Example, left to right, text "abcd", caret at 2, no selection: Left stays in
                    // the box. With the caret at 0 the case breaks and the inner control decides,
                    // so the grid may move to the previous cell.
                    if(RightToLeft == RightToLeft.No && (SelectionLength != 0 || SelectionStart != 0))
                        return true;
                    if(RightToLeft == RightToLeft.Yes && (SelectionLength != 0 || SelectionStart != Text.Length))
                        return true;
                    break;
                case Keys.Right:
                    if(RightToLeft == RightToLeft.No && (SelectionLength != 0 || SelectionStart != Text.Length))
                        return true;
                    if(RightToLeft == RightToLeft.Yes && (SelectionLength != 0 || SelectionStart != 0))
                        return true;
                    break;
                case Keys.Home:
                // Home and End are always kept, with no check of the caret.
                case Keys.End:
                    // Home and End need to also remove selection as well
                    return true;
            }

            // Keys not decided above get the default text-box editing behaviour.
            return impl_.EditingControlWantsInputKey(keyData, dataGridViewWantsInputKey);
        }

        #endregion
    }
}

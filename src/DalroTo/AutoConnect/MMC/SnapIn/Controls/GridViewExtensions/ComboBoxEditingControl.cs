/*
 * Provides a combo box editing control for the grid cells that keeps left, right, Home and End
 * inside the text while the caret can still move. Other keys follow the base class.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions
{
    public class ComboBoxEditingControl : DataGridViewComboBoxEditingControl
    {
        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
        }

        /// <summary>
        /// Returns true to keep a key in the combo box; otherwise the base class decides, which may
        /// hand the key to the grid.
        /// </summary>
        public override bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch(keyData & Keys.KeyCode)
            {
                case Keys.Left:
                    // Left is kept unless the caret is already at the start with no selection
                    // (left to right), or at the end (right to left).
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
                case Keys.End:
                    // Home and End need to also remove selection as well
                    if(SelectionLength != Text.Length)
                        return true;
                    break;
            }

            return base.EditingControlWantsInputKey(keyData, dataGridViewWantsInputKey);
        }
    }
}

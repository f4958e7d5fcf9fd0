/*
 * A grid text-box cell whose editor is a text box with a button. Pressing the button opens the
 * printer picker and returns the chosen printer as a server-and-share path.
 * InitializeEditingControl attaches HandleBrowseButtonClick to the editor each time editing
 * starts, and that handler builds the text.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Misc;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions
{
    public class MappingTableTargetStringTextBoxCell : DynamicErrorIconTextBoxCell, IDataGridViewCellTemplate
    {
        #region IDataGridViewCellTemplate implementation

        public object Parameter { get; set; }
        public object Discriminator { get; set; }

        #endregion
        
        #region Construction

        public MappingTableTargetStringTextBoxCell()
        {
        }

        #endregion

        #region DataGridViewTextBoxCell overrides

        /// <summary>
        /// The grid creates an editor of this type, which is what lets the type test in
        /// InitializeEditingControl match.
        /// </summary>
        public override Type EditType => typeof(ButtonTextBoxEditingControl);

        #endregion

        #region Members to provide drop down user controls

        public object DataSource { get; set; }

        public string DisplayMember { get; set; }

        public string ValueMember { get; set; }
        #endregion
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            if (DataGridView.EditingControl is ButtonTextBoxEditingControl editingControl)
            {
                editingControl.ButtonClickFunction = HandleBrowseButtonClick;
            }
        }

        protected virtual string HandleBrowseButtonClick()
        {
            // Only the first selected printer is used; a cancelled picker or an empty selection
            // yields null.
            var printer = PrinterSelector.ShowModal(null, null, null, true)?.SelectedPrinters?.FirstOrDefault();
            // The share name wins when set, else the printer name: server srv1 with share lp3
            // gives srv1\lp3, and with an empty share and name Laser gives srv1\Laser.
            return printer == null ? null : $"{printer?.ServerName}\\{(string.IsNullOrEmpty(printer?.ShareName) ? printer?.Name : printer?.ShareName)}";
        }
    }
}

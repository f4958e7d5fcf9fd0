/*
 * A text-box cell whose browse button asks the owning mapping grid, if it is an
 * AutoConnectMappingGridView, to handle the click, then returns the cell's current string value
 * unchanged.
 */
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions
{
    public class CustomActionTextBoxCell : MappingTableTargetStringTextBoxCell
    {
        protected override string HandleBrowseButtonClick()
        {
            (DataGridView as AutoConnectMappingGridView)?.TriggerTextBoxButtonClick(this);
            return Value as string;
        }
    }
}

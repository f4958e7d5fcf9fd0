/*
 * Form view adding nothing to BaseFormView's show, hide and Print handling.
 */
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews
{
    public class DebugFormFormView : BaseFormView
    {
    }
}

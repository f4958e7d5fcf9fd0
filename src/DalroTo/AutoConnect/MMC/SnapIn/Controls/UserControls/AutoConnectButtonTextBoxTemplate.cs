/*
 * Two template choices, filter button or browse button; FilterButton is the zero default.
 */
namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls
{
    public enum AutoConnectButtonTextBoxTemplate
    {
        FilterButton,
        BrowseButton,
    }
}

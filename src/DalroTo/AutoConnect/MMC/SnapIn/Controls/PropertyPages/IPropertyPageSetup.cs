/*
 * Declares what a property page supplies: a resource identifier for its name and its data-bindable
 * control.
 */
namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages
{
    using System.Windows.Forms;
    using DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls;

    public interface IPropertyPageSetup
    {
        string PageNameResourceIdentifier { get; }

        DataBindablePageControl Component { get; }
    }
}

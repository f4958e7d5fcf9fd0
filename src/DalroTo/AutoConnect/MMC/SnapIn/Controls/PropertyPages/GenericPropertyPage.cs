using Microsoft.ManagementConsole;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages
{
    /// <summary>
    /// A tab of the AutoConnect node's property sheet: its setup gives the title and the page
    /// control, whose settings are written on Apply and OK.
    /// </summary>
    public class GenericPropertyPage : PropertyPage
    {
        private readonly IPropertyPageSetup setup_;

        public GenericPropertyPage(MainNode node, IPropertyPageSetup setup)
        {
            setup_ = setup;
            Title = Resources.ResourceManager.GetString(setup.PageNameResourceIdentifier, Resources.Culture) ?? setup.PageNameResourceIdentifier;
            Control = setup.Component;
        }

        protected override bool OnApply()
        {
            setup_.Component.ApplyChangesToDataSource();
            return true;
        }

        protected override bool OnOK()
        {
            OnApply();
            setup_.Component.FinalizeAndWaitUntilDone();
            return true;
        }
    }
}

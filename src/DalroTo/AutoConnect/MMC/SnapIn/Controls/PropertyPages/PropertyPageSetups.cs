/*
 * Pairs each tab of the property sheet with its page control. Each constructor builds the control
 * once over the given settings and keeps it in Component, so GenericPropertyPage shows, applies
 * and finalizes that one instance. PageNameResourceIdentifier is looked up in the resources for
 * the tab's title, and is used as the title itself when no resource of that name exists.
 */
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages
{
    // The five tabs of the property sheet: each names its title's resource key and makes its page
    // control over the shared settings.

    public class GeneralPropertyPageSetup : IPropertyPageSetup
    {
        /// <summary>
        /// Made in the constructor, not on each read, so the values the user enters stay in the
        /// same control that is later applied.
        /// </summary>
        public GeneralPropertyPageSetup(AutoConnectSettingsDataSource settings) { Component = new GeneralPageControl(settings); }
        public string PageNameResourceIdentifier => "PROPERTYPAGE_General";
        public DataBindablePageControl Component { get; }
    }

    public class PrinterCreationPropertyPageSetup : IPropertyPageSetup
    {
        public PrinterCreationPropertyPageSetup(AutoConnectSettingsDataSource settings) { Component = new PrinterCreationPageControl(settings); }
        public string PageNameResourceIdentifier => "PROPERTYPAGE_PrinterCreation";
        public DataBindablePageControl Component { get; }
    }

    public class DefaultPrinterPropertyPageSetup : IPropertyPageSetup
    {
        /// <summary>
        /// Its control writes the chosen default-printer rule into AddPrintersFrom itself before
        /// the base apply.
        /// </summary>
        public DefaultPrinterPropertyPageSetup(AutoConnectSettingsDataSource settings) { Component = new DefaultPrinterPageControl(settings); }
        public string PageNameResourceIdentifier => "PROPERTYPAGE_DefaultPrinter";
        public DataBindablePageControl Component { get; }
    }

    public class PrinterNamingPropertyPageSetup : IPropertyPageSetup
    {
        public PrinterNamingPropertyPageSetup(AutoConnectSettingsDataSource settings) { Component = new PrinterNamingPageControl(settings); }
        public string PageNameResourceIdentifier => "PROPERTYPAGE_PrinterNaming";
        public DataBindablePageControl Component { get; }
    }

    public class HighAvailabilityPropertyPageSetup : IPropertyPageSetup
    {
        public HighAvailabilityPropertyPageSetup(AutoConnectSettingsDataSource settings) { Component = new HighAvailabilityPageControl(settings); }
        public string PageNameResourceIdentifier => "PROPERTYPAGE_HighAvailability";
        public DataBindablePageControl Component { get; }
    }
}

/*
 * Names the page passed as pageType to the data source methods; Undefined is the zero default.
 */
namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
	public enum PropertyPageType
	{
		Undefined,
		General,
		DefaultPrinter,
		PrinterCreation,
		Printers,
		HighAvailability,
	}
}

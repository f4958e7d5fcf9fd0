using System.Linq;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.AutoConnect.MMC.Data.Retriever.Native
{
    /// <summary>
    /// The printers of a print server as the service reports them over WMI, for when the spooler
    /// cannot be asked directly.
    /// </summary>
    public static class TPSvc
    {
        public static WinSpool.PrinterInfo2[] GetPrintersInfo(string serverName) =>
            new WmiDataSource(serverName)
                .QueryInstances<string>(ClassType.DalroToPrinterInformation, null, null, "Name", "ShareName", "PortName", "DriverName", "Comment", "Location")
                .Select(p => new WinSpool.PrinterInfo2
                {
                    pServerName = serverName,
                    pPrinterName = p["Name"],
                    pShareName = p["ShareName"],
                    pPortName = p["PortName"],
                    pDriverName = p["DriverName"],
                    pComment = p["Comment"],
                    pLocation = p["Location"]
                })
                .ToArray();
    }
}

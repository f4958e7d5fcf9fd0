using System;
using System.Linq;
using DalroTo.AutoConnect.MMC.Data.Retriever.Native;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.AutoConnect.MMC.Data.Retriever
{
    /// <summary>The printers a print server's spooler offers.</summary>
    public static class PrinterDataSource
    {
        /// <summary>All printers of the server, or an empty list when it cannot be asked.</summary>
        public static Printer[] GetPrinters(string serverName)
        {
            string server = serverName?.TrimStart('\\');
            WinSpool.PrinterInfo2[] infos;
            try
            {
                infos = TemplateDataSource.RetrievePrinterList<WinSpool.PrinterInfo2>(WinSpool.PRINTER_ENUM_NAME, $@"\\{server}")
                    ?? TemplateDataSource.RetrievePrinterListWmi(server)
                    ?? new WinSpool.PrinterInfo2[0];
            }
            catch (Exception e)
            {
                Log.Warn($"No printers from {server}: {e.Message}", nameof(GetPrinters));
                infos = new WinSpool.PrinterInfo2[0];
            }
            return infos.Select(i => new Printer
            {
                Name = i.pPrinterName,
                ShareName = i.pShareName,
                ServerName = server,
                Driver = i.pDriverName,
                Location = i.pLocation,
                Port = i.pPortName,
                Comment = i.pComment,
                IsShared = (i.Attributes & WinSpool.PRINTER_ATTRIBUTE_SHARED) != 0
            }).ToArray();
        }

        /// <summary>The printer of that name or share name on the server, or null.</summary>
        public static Printer GetPrinter(string serverName, string printerName) =>
            GetPrinters(serverName).FirstOrDefault(p => string.Equals(p.Name, printerName, StringComparison.OrdinalIgnoreCase)
                || string.Equals(p.ShareName, printerName, StringComparison.OrdinalIgnoreCase));

        /// <summary>Whether the printer prints in colour and on both sides, as its driver reports.</summary>
        public static void GetExtraCapabilities(Printer printer)
        {
            string device = $@"\\{printer.ServerName}\{printer.Name}";
            printer.Color = WinSpoolDrv.DeviceCapabilities(device, printer.Port, WinSpoolDrv.DeviceCapabilitiesFlags.DC_COLORDEVICE, IntPtr.Zero, IntPtr.Zero) == 1;
            printer.Duplex = WinSpoolDrv.DeviceCapabilities(device, printer.Port, WinSpoolDrv.DeviceCapabilitiesFlags.DC_DUPLEX, IntPtr.Zero, IntPtr.Zero) == 1;
        }
    }
}

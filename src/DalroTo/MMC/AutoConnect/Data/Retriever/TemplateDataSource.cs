/*
 * Finds printer templates, which are printers whose names contain the _# marker, on a print server
 * or on the local machine when no server name is set. The list comes from the spooler's
 * EnumPrinters, with a WMI query as fallback when that yields null. Each marked printer becomes a
 * PrinterTemplate named after the text following the marker and flagged ThinPort when all its
 * ports appear among the port names read through the WMI data source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DalroTo.MMC.AutoConnect.Data.Models;
using DalroTo.AutoConnect.MMC.Data.EditorSelectionHelpers;
using DalroTo.AutoConnect.MMC.Data.Retriever.Native;
using DalroTo.MMC.AutoConnect.Data.Tools;
using static DalroTo.AutoConnect.MMC.Data.Retriever.Native.WinSpool;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
    public class TemplateDataSource : ISelectionHelperDataSource
    {
        public const string PrinterTemplateMarker = "_#";
        public string ServerName { get; set; }
        /// <summary>
        /// Used only for the port name query, and only when it is a WmiDataSource.
        /// </summary>
        private IDataSource DataSource { get; set; }

        public IList<PrinterTemplate> Templates { get; private set; }

        /// <summary>
        /// The name keeps only the text after the first marker, e.g. Office_#Laser gives index 6
        /// plus 2, so Laser; a null printer name skips the whole call and leaves Name null.
        /// </summary>
        private static PrinterTemplate CreateTemplateFrom(PrinterInfo5 info)
        {
            var template = new PrinterTemplate
            {
                Name = info.strPrinterName?.Substring((info.strPrinterName?.IndexOf(PrinterTemplateMarker)).Value + PrinterTemplateMarker.Length),
                Ports = info.strPortName
            };

            return template;
        }

        private static PrinterTemplate CreateTemplateFrom(PrinterInfo2 info)
        {
            var template = new PrinterTemplate
            {
                Comment = info.pComment,
                Name = info.pPrinterName?.Substring((info.pPrinterName?.IndexOf(PrinterTemplateMarker)).Value + PrinterTemplateMarker.Length),
                Driver = info.pDriverName,
                Ports = info.pPortName
            };

            return template;
        }

        public TemplateDataSource(string serverName, IDataSource dataSource)
        {
            DataSource = dataSource;
            ServerName = serverName;
        }

        /// <summary>
        /// Uses the two-call spooler pattern: the first call with no buffer only reports the byte
        /// count, and the second fills an unmanaged buffer. Any failure returns null so callers can
        /// fall back. The finally block frees the buffer only after every structure has been copied
        /// to a managed object.
        /// </summary>
        public static T[] RetrievePrinterList<T>(uint flags, string serverName)
        {
            IntPtr hMemory = IntPtr.Zero;
            uint level = 2;
            try
            {
                if (typeof(T) == typeof(PrinterInfo5))
                {
                    level = 5;
                }
                else if (typeof(T) != typeof(PrinterInfo2))
                {
                    Log.Fatal($"{typeof(T)} is not a valid PrinterInfo type.");
                    return null;
                }

                // Succeeding with an empty buffer is treated as failure, e.g. when no printer is
                // present, which sends GetTemplates to the WMI fallback.
                if (WinSpool.EnumPrinters(flags, serverName, level, IntPtr.Zero, 0, out var cbNeeded, out var numReturned))
                {
                    Log.Warn(
                        $"EnumPrinters returned: cbNeeded: {cbNeeded}, numReturned: {numReturned}, GLE: {Marshal.GetLastWin32Error()}");
                    return null;
                }
                // Only a buffer-size error means the first call worked as expected; any other
                // error ends the lookup.
                if (Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER &&
                    Marshal.GetLastWin32Error() != ERROR_MORE_DATA)
                {
                    Log.Err($"Could not load printer list (templates): Win32Err {Marshal.GetLastWin32Error()}");
                    return null;
                }

                hMemory = Marshal.AllocHGlobal((int)cbNeeded);
                if (hMemory == IntPtr.Zero)
                {
                    Log.Err($"Could not allocate {cbNeeded} bytes.");
                    return null;
                }

                if (!WinSpool.EnumPrinters(flags, serverName, level, hMemory, cbNeeded, out cbNeeded, out numReturned))
                {
                    Log.Err($"Could not load printer list (templates 2): Win32Err {Marshal.GetLastWin32Error()}");
                    return null;
                }

                long parseElement = hMemory.ToInt64();
                var printers = new List<T>();
                for (int i = 0; i < numReturned; ++i)
                {
                    // Using the PtrToStructure function with a class is no problem when you pass the return value
                    // ByRef to a structure. We know what we want to process here and we make sure that everything works.
                    // The editor complains otherwise.
                    T element = (T)Marshal.PtrToStructure(new IntPtr(parseElement), typeof(T));
                    parseElement += Marshal.SizeOf(typeof(T));
                    if (element is PrinterInfo2)
                    {
                        var printerInfo = element as PrinterInfo2;
                        // Names carrying a server prefix, e.g. \\srv\Office_#Laser, are cut to the
                        // part after the last backslash, Office_#Laser.
                        if (flags == PRINTER_ENUM_NAME)
                        {
                            var index = printerInfo.pPrinterName.LastIndexOf(@"\");
                            if (index >= 0)
                                printerInfo.pPrinterName = printerInfo.pPrinterName.Substring(index + 1);
                        }
                    }
                    printers.Add(element);
                }
                return printers.ToArray();
            }
            finally
            {
                if (hMemory != IntPtr.Zero)
                    Marshal.FreeHGlobal(hMemory);
            }
        }

        public static PrinterInfo2[] RetrievePrinterListWmi(string serverName)
        {
            // Takes the bare host name without backslashes, e.g. "\\srv" becomes "srv"; no name
            // stands for the local machine.
            return TPSvc.GetPrintersInfo(serverName?.Replace(@"\", ""));
        }

        public IEnumerable<PrinterTemplate> GetTemplates()
        {
            // Without a server name the local printers are listed. With one, the name flag is used
            // and the \\ prefix is added, e.g. srv becomes \\srv, and this is written back to
            // ServerName.
            uint flags = PRINTER_ENUM_LOCAL;

            if (!string.IsNullOrEmpty(ServerName))
            {
                flags = PRINTER_ENUM_NAME;
                if (!ServerName.StartsWith(@"\\"))
                {
                    ServerName = $@"\\{ServerName}";
                }
            }

            try
            {
                var templates = new List<PrinterTemplate>();
                var printers = RetrievePrinterList<PrinterInfo2>(flags, ServerName);
                // The WMI path strips the backslashes again, so the prefixed name can be passed on
                // unchanged.
                if (printers == null)
                    printers = RetrievePrinterListWmi(ServerName);

                var thinPorts = GetDalroToPorts(ServerName);
                foreach (var printerInfo in printers)
                {
                    // Skips printers without the marker and those with a null name.
                    if (printerInfo.pPrinterName?.Contains(PrinterTemplateMarker) != true) continue;

                    var template = CreateTemplateFrom(printerInfo);
                    templates.Add(template);
                    // Ports holds a comma-separated list, e.g. TP1,TP2, which is checked port by
                    // port.
                    template.ThinPort = IsThinPort(thinPorts, template.Ports?.Split(','));
                }

                return templates;
            }
            catch (Exception x)
            {
                Log.Err($"Could not load printer list (templates 3): Excepction {x}");
            }

            return null;
        }

        /// <summary>
        /// The templates as the editors offer them for selection.
        /// </summary>
        public IEnumerable<DalroTo.AutoConnect.MMC.Data.DataEntity> GetSelectionHelperData() =>
            GetTemplates()?.Select(t => new DalroTo.AutoConnect.MMC.Data.PrinterTemplate { Name = t.Name, Driver = t.Driver, Ports = t.Ports, Comment = t.Comment, SupportedPortType = t.ThinPort });

        /// <summary>
        /// True only when every template port is a thin port: thin TP1 and TP2 with template ports
        /// TP1,LPT1 give 1 match against 2 ports, so the result is false. A null entry counts in
        /// the total but never matches, so it makes the result false.
        /// </summary>
        private bool IsThinPort(IEnumerable<string> thinPorts, IEnumerable<string> templatePorts)
        {
            if (thinPorts == null || templatePorts == null)
            {
                Log.Err($"thinPorts or templatePorts are null, or empty. {thinPorts}, {templatePorts}");
                return false;
            }

            var same = 0;
            foreach (var templatePort in templatePorts)
            {
                if (templatePort == null)
                {
                    Log.Err($"Invalid template found: 'null'. All template ports: {templatePorts}");
                    continue;
                }

                if (thinPorts.Contains(templatePort))
                {
                    same++;
                }
            }

            return same == templatePorts.Count();
        }

        private IEnumerable<string> GetDalroToPorts(string serverName)
        {
            // Any other data source, or none, yields null, which makes IsThinPort return false for
            // every template.
            var dataSource = DataSource as WmiDataSource;
            if (dataSource == null)
                return null;

            // Reads the PortName value of each TPSrv instance in the DalroTo WMI namespace and
            // flattens them into one sequence of port names.
            return dataSource
                .QueryInstances<string>(ClassType.Custom, "DalroTo", @"select * from TPSrv", "PortName")
                .SelectMany(e => e.Values);
        }
    }
}

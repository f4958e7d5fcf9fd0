/*
 * Declares interop with the Windows print spooler: P/Invoke signatures for DeviceCapabilities and
 * EnumPrinters, the capability codes the first takes, constants used with the second, and managed
 * mirrors of the PRINTER_INFO_5 and PRINTER_INFO_2 records. Those record classes are filled from
 * the native buffer that EnumPrinters writes, so their field order and types decide how the
 * marshaller reads it. StatusClass is a separate serializable holder for a return value, a
 * ServerStatus and a JSON string.
 */
using System;
using System.Runtime.InteropServices;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.AutoConnect.MMC.Data.Binding;
using Microsoft.Win32;
using System.Runtime.Serialization.Json;

namespace DalroTo.AutoConnect.MMC.Data.Retriever.Native
{
    internal class WinSpoolDrv
    {
        /// <summary>
        /// SetLastError lets callers read the Win32 error through Marshal.GetLastWin32Error after a
        /// failure. With a zero outputBuffer, the API returns how many items a capability has
        /// instead of copying them.
        /// </summary>
        [DllImport("winspool.drv", SetLastError = true)]
        public static extern int DeviceCapabilities(
            string device, string port, DeviceCapabilitiesFlags capability, IntPtr outputBuffer, IntPtr deviceMode);

        /// <summary>
        /// Each member selects one capability to query in a single DeviceCapabilities call.
        /// </summary>
        [Flags]
        public enum DeviceCapabilitiesFlags : short
        {
            DC_FIELDS = 0x0001,
            DC_PAPERS = 0x0002,
            DC_PAPERSIZE = 0x0003,
            DC_MINEXTENT = 0x0004,
            DC_MAXEXTENT = 0x0005,
            DC_BINS = 0x0006,
            DC_DUPLEX = 0x0007,
            DC_SIZE = 0x0008,
            DC_EXTRA = 0x0009,
            DC_VERSION = 0x000A,
            DC_DRIVER = 0x000B,
            DC_BINNAMES = 0x000C,
            DC_ENUMRESOLUTIONS = 0x000D,
            DC_FILEDEPENDENCIES = 0x000E,
            DC_TRUETYPE = 0x000F,
            DC_PAPERNAMES = 0x0010,
            DC_ORIENTATION = 0x0011,
            DC_COPIES = 0x0012,
            DC_BINADJUST = 0x0013,
            DC_EMF_COMPLIANT = 0x0014,
            DC_DATATYPE_PRODUCED = 0x0015,
            DC_COLLATE = 0x0016,
            DC_MANUFACTURER = 0x0017,
            DC_MODEL = 0x0018,
            DC_PERSONALITY = 0x0019,
            DC_PRINTRATE = 0x001A,
            DC_PRINTRATEUNIT = 0x001B,
            DC_PRINTERMEM = 0x001C,
            DC_MEDIAREADY = 0x001D,
            DC_STAPLE = 0x001E,
            DC_PRINTRATEPPM = 0x001F,
            DC_COLORDEVICE = 0x0020,
            DC_NUP = 0x0021,
            DC_MEDIATYPENAMES = 0x0022,
            DC_MEDIATYPES = 0x0023
        }
    }

    [Serializable]
    public class StatusClass
    {
        public int RetVal { get; set; }
        public DalroTo.AutoConnect.MMC.Types.ServerStatus SrvStatus { get; set; }
        public string StrJson { get; set; }
    }

    public class WinSpool
    {
        /// <summary>
        /// The PRINTER_ENUM values select what EnumPrinters lists. PRINTER_ATTRIBUTE_SHARED is a
        /// bit tested against a returned Attributes field.
        /// </summary>
        public const uint PRINTER_ENUM_LOCAL = 0x00000002;
        public const uint PRINTER_ENUM_NAME = 0x00000008;
        public const uint PRINTER_ATTRIBUTE_SHARED = 0x00000008;
        /// <summary>
        /// EnumPrinters reports ERROR_INSUFFICIENT_BUFFER when cbBuf is too small, and pcbNeeded
        /// then gives the size to allocate before calling again.
        /// </summary>
        public const uint ERROR_INSUFFICIENT_BUFFER = 122; // 0x0000007A 
        public const uint ERROR_MORE_DATA = 234; // 0x000000EA

        /// <summary>
        /// pPrinterEnum is an unmanaged buffer of cbBuf bytes. It receives pcReturned records of
        /// the structure chosen by Level, followed by the strings those records point to.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern bool EnumPrinters([In] uint Flags, [In, MarshalAs(UnmanagedType.LPTStr)] string strName,
                                                [In] uint Level, [In] IntPtr pPrinterEnum, [In] uint cbBuf,
                                                out uint pcbNeeded, out uint pcReturned);

        /// <summary>
        /// Sequential layout must match PRINTER_INFO_5 exactly: two string pointers, then three
        /// 32-bit values. Reordering the fields would shift every later read.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        internal class PrinterInfo5
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string strPrinterName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string strPortName;
            public uint Attributes;
            public uint DeviceNotSelectedTimeout;
            public uint TransmissionRetryTimeout;
        };

        /// <summary>
        /// Mirrors PRINTER_INFO_2. pDevMode stays a raw pointer into the same native buffer and is
        /// valid only while that buffer is kept.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class PrinterInfo2
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pServerName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPrinterName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pShareName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPortName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDriverName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pComment;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pLocation;
            public IntPtr pDevMode;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pSepFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPrintProcessor;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDatatype;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pParameters;
            /// <summary>
            /// Kept, though unused, so that Attributes and the fields after it land at their native
            /// offsets.
            /// </summary>
            IntPtr pSecurityDescriptor; //Do not use
            public uint Attributes;
            public uint Priority;
            public uint DefaultPriority;
            public uint StartTime;
            public uint UntilTime;
            public uint Status;
            public uint cJobs;
            public uint AveragePPM;
        };
    }
}

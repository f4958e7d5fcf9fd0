/*
 * P/Invoke declarations for a native group policy helper library. The library reads and writes
 * registry-based policy values through the editor interface handle, which is passed as a 64-bit
 * integer. The enums mirror the Win32 error and registry value type codes that the callers compare
 * against.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DalroTo.AutoConnect.MMC
{
    public class Native
    {
        public enum ErrorCodes : int
        {
            ERROR_FILE_NOT_FOUND = 2,
            ERROR_INSUFFICIENT_BUFFER = 122
        }

        public enum RegValueType : int
        {
            REG_NONE = 0,
            REG_SZ = 1,
            REG_EXPAND_SZ = 2,  // (with environment variable references)
            REG_BINARY = 3,  // (binary blob)
            REG_DWORD = 4,  // (32-bit number)
        }

        /// <summary>
        /// Unused by the callers shown; the last argument asks the library to raise a policy change
        /// event.
        /// </summary>
        [DllImport("TPACGPExt.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int SetRegistryPolicy (Int64 pIGPEInformation, [In, MarshalAs(UnmanagedType.LPWStr)] string sSubkey, [In, MarshalAs(UnmanagedType.LPWStr)] string sValueName, [In, MarshalAs(UnmanagedType.LPWStr)] string sValue, Int32 dwType, Int32 dwPolicyStatus, bool bRaisePolicyChangeEvent);

        /// <summary>
        /// ccNeeded is both input and output: it carries the buffer capacity in and the required
        /// length out. A null buffer is used to query that length.
        /// </summary>
        [DllImport("TPACGPExt.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int GetRegistryPolicy (Int64 pIGPEInformation, [In, MarshalAs(UnmanagedType.LPWStr)] string sSubkey, [In, MarshalAs(UnmanagedType.LPWStr)] string sValueName, out Int32 dwType, out Int32 dwPolicyStatus, ref int ccNeeded, StringBuilder value);
    }
}

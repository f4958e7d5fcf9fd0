/*
 * Declares the native LookupAccountSid call, which resolves a binary SID to an account name and a
 * domain name, together with the SID_NAME_USE enum it uses to report the account kind. UserGroups
 * calls it twice per SID: first to learn the buffer sizes, then to fill the buffers.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters.Native
{
    internal class Advapi32
    {
        public enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        /// <summary>
        /// SetLastError allows Marshal.GetLastWin32Error to read the failure code. The two sizes
        /// are passed by reference, so a call with buffers that are too small reports the sizes it
        /// needs.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool LookupAccountSid(
            string lpSystemName, [MarshalAs(UnmanagedType.LPArray)] byte[] Sid,
            StringBuilder lpName, ref uint cchName,
            StringBuilder ReferencedDomainName,
            ref uint cchReferencedDomainName, ref SID_NAME_USE peUse);
    }
}

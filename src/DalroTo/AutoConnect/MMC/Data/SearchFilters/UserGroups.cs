/*
 * Builds, at construction, the list of the user's own account name followed by the names of the
 * user's groups. It first searches the global catalog of the current forest for the account,
 * resolves its SID, derives a user principal name and reads the group SIDs from a WindowsIdentity.
 * If that fails, the list is cleared and the local computer's account store is queried instead.
 * Both paths turn binary SIDs into DOMAIN\name strings through LookupName. Groups stays empty for
 * a null or empty name, or when both lookups fail.
 */
using System;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using DalroTo.MMC.CoreUI.Tools;
using DalroTo.AutoConnect.MMC.Data.SearchFilters.Native;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
    /// <summary>
    /// Class for querying the groups a given user is a member of. Uses native Windows
    /// API calls and the .net directory services.
    /// </summary>
    internal class UserGroups
    {
        /// <summary>
        /// Filter for a user object by logon name; the name is escaped before it is inserted, so
        /// filter metacharacters in it match literally.
        /// </summary>
        private const string AD_USER_FILTER = "(&(objectclass=User)(SAMAccountName={0}))";
        private const string AD_UPN = "userPrincipalName";
        private const string AD_SID = "objectSid";

        private const int NO_ERROR = 0;
        private const int ERROR_INSUFFICIENT_BUFFER = 122;

        public List<string> Groups { get; private set; }

        /// <summary>
        /// Constructor. Processes query immediately.
        /// </summary>
        /// <param name="userName">The user to find the groups of.</param>
        public UserGroups(string userName)
        {
            Groups = new List<string>();
            if (string.IsNullOrEmpty(userName))
                return;

            Log.Info("Processing group lookup for '{0}'.", userName);
            // The domain lookup can return false after it has already added the user's name, so
            // the list is cleared before the local lookup fills it.
            if (!FindDomainUserGroups(userName))
            {
                Groups.Clear();
                FindLocalUserGroups(userName);
            }
        }

        /// <summary>
        /// Lookup the groups of a domain user.
        /// </summary>
        /// <param name="userName">The user to find the groups of.</param>
        /// <returns>True if we found the groups of the user, otherwise false.</returns>
        private bool FindDomainUserGroups(string userName)
        {
            try {
                using DirectoryEntry forest = new DirectoryEntry("GC://" + Domain.GetCurrentDomain().Forest); // port 3268
                string filter = String.Format(AD_USER_FILTER, EscapeLdapFilterValue(userName));

                using DirectorySearcher searcher = new DirectorySearcher(forest, filter) { SearchScope = SearchScope.Subtree };
                searcher.PropertiesToLoad.Clear();
                searcher.PropertiesToLoad.Add(AD_UPN);
                searcher.PropertiesToLoad.Add(AD_SID);

                // When no account matches, FindOne returns null, the next access throws, and the
                // catch turns that into false.
                SearchResult result = searcher.FindOne();

                string strSIDName = string.Empty;
                if (!LookupName((byte[])result.Properties[AD_SID][0], ref strSIDName))
                    return false;

                Log.Info("Found domain user '{0}'.", strSIDName);
                Groups.Add(strSIDName);
                string upn = string.Empty;
                // An account without a stored UPN gets one built as the user name, "@" and the
                // name resolved from the account's domain SID.
                if (result.Properties[AD_UPN].Count > 0) {
                    upn = (string)result.Properties[AD_UPN][0];
                }
                else {
                    // AccountDomainSid removes the user's relative ID, leaving the SID of the
                    // domain that holds the account.
                    SecurityIdentifier userSID = new SecurityIdentifier((byte[])result.Properties[AD_SID][0], 0);
                    SecurityIdentifier domainSid = userSID.AccountDomainSid;

                    byte[] domainSidBinary = new byte[domainSid.BinaryLength];
                    domainSid.GetBinaryForm(domainSidBinary, 0);

                    string name = string.Empty;
                    if (!LookupName(domainSidBinary, ref name))
                        return false;

                    upn = String.Format("{0}@{1}", userName, name);
                }

                Log.Info("Using user principal name '{0}'.", upn);
                using WindowsIdentity user = new WindowsIdentity(upn);
                // Each group SID in the identity's token is translated to an NT account name; a
                // SID that cannot be translated throws and fails the whole domain lookup.
                foreach (IdentityReference group in user.Groups) {
                    NTAccount groupNTAccount = (NTAccount)group.Translate(typeof(NTAccount));
                    Groups.Add(groupNTAccount.ToString());
                    Log.Info("Found user group '{0}'.", groupNTAccount.ToString());
                }
            }
            catch (Exception ex) {
                Log.Err("Lookup of domain user failed with error '{0}'.", ex.Message);
                // Partial results are discarded so the local fallback starts from an empty list.
                Groups.Clear();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Escapes the characters that have a special meaning in an LDAP search filter.
        /// </summary>
        /// <param name="value">The value to escape.</param>
        /// <returns>The escaped value.</returns>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder escaped = new StringBuilder();
            // Each metacharacter is replaced by a backslash and its two-digit hex code, e.g. a*b
            // becomes a\2ab.
            foreach (char c in value) {
                switch (c) {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }

        /// <summary>
        /// Lookup the groups of a local user.
        /// </summary>
        /// <param name="userName">The user to find the groups of.</param>
        /// <returns>True if we found the groups of the user, otherwise false.</returns>
        private bool FindLocalUserGroups(string userName)
        {
            try {
                string strSIDName = string.Empty;
                using DirectoryEntry localMachine = new DirectoryEntry("WinNT://" + Environment.MachineName + ",computer");
                using DirectoryEntry user = localMachine.Children.Find(userName, "user");
                if (user == null) {
                    Log.Warn("User not found on local machine.", "FindLocalUserGroups");
                    return false;
                }

                // The user's SID name is added first, matching the order of the domain path.
                if (!LookupName((byte[])user.Properties[AD_SID][0], ref strSIDName))
                    return false;

                Log.Info("Found local user '{0}'.", strSIDName);
                Groups.Add(strSIDName);
                // Invoking the ADSI "Groups" method on the user returns group objects; each is
                // wrapped in a DirectoryEntry so its SID can be read, and groups whose SID does
                // not resolve are skipped.
                foreach (object groupObject in (System.Collections.IEnumerable)user.Invoke("Groups")) {
                    using DirectoryEntry localGroup = new DirectoryEntry(groupObject);
                    if (LookupName((byte[])localGroup.Properties[AD_SID][0], ref strSIDName)) {
                        Groups.Add(strSIDName);
                        Log.Info("Found local user group '{0}'.", strSIDName);
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Log.Err("Lookup of local user failed with error '{0}'.", ex.Message);
                Groups.Clear();
            }
            return false;
        }

        /// <summary>
        /// Resolves a SID to the NT account name.
        /// </summary>
        /// <param name="sid">The SID to resolve.</param>
        /// <param name="sidName">The NT account name if succeeded.</param>
        /// <returns>True if successful otherwise false.</returns>
        private bool LookupName(byte[] sid, ref string sidName)
        {
            if (sid == null)
                return false;

            StringBuilder name = new StringBuilder();
            StringBuilder domain = new StringBuilder();
            // Both sizes start at zero, so the first call fails with ERROR_INSUFFICIENT_BUFFER and
            // writes back the lengths it needs; any other error ends the lookup.
            uint cbName = 0;
            uint cbDomain = 0;
            Advapi32.SID_NAME_USE use = Advapi32.SID_NAME_USE.SidTypeUnknown;

            if (!Advapi32.LookupAccountSid(null, sid, name, ref cbName, domain, ref cbDomain, ref use)) {
                if (Marshal.GetLastWin32Error() != ERROR_INSUFFICIENT_BUFFER) {
                    Log.Err("LookupAccountSid failed with error code {0}.", Marshal.GetLastWin32Error().ToString());
                    return false;
                }
            }

            name.EnsureCapacity((int)cbName);
            domain.EnsureCapacity((int)cbDomain);

            // The second call fills the buffers, now resized to the reported lengths.
            if (!Advapi32.LookupAccountSid(null, sid, name, ref cbName, domain, ref cbDomain, ref use)) {
                Log.Err("LookupAccountSid failed with error code {0}.", Marshal.GetLastWin32Error().ToString());
                return false;
            }

            // Both parts give DOMAIN\name, e.g. BUILTIN and Users give BUILTIN\Users; otherwise
            // the result is whichever part is non-empty.
            if (domain.Length > 0 && name.Length > 0) {
                sidName = String.Format("{0}\\{1}", domain, name);
            }
            else if (domain.Length > 0) {
                sidName = domain.ToString();
            }
            else {
                sidName = name.ToString();
            }

            Log.Info("LookupAccountSid returned {0}.", sidName);

            return true;
        }

        private interface ILogger
        {
            void Log(params string[] msg);
            void Error(params string[] msg);
        }
    }
}

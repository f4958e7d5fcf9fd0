/*
 * Runs the snap-in as a group policy editor extension: the node reads the GPO identity and an
 * editor interface handle from data shared by the primary scope node. It then reads the database
 * connection string policy through the native helper and uses it as the location of an XML data
 * source. The constructor sets primaryNode_ before any shared read, since every read goes through
 * it. The data source is configured after that, and child nodes are rebuilt from the resulting
 * location type. GetData wraps the same policy into a UI container for the form view.
 */
using Microsoft.ManagementConsole;
using Microsoft.ManagementConsole.Advanced;
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.AutoConnect.MMC.Data.Types;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC
{
    public class GPONode : MainNode
    {
        /// <summary>
        /// Zero means not loaded yet, so a failed read is retried on the next access.
        /// </summary>
        private long iGPEInformation = 0;

        public string GpoGuid { get; }
        public string DsPath { get; }

        private PrimaryScopeNode primaryNode_;

        public long IGPEInformation
        {
            get 
            {
                if (iGPEInformation == 0)
                {
                    Byte[] bytes = ReadSharedData<Byte[]>("QUAVINIX_GPO_IGPEINFORMATION");
                    if (bytes != null)
                    {
                        // The handle length depends on the process bitness: eight or more bytes
                        // are read as Int64 and exactly four as Int32. Any other length leaves the
                        // value at zero.
                        if (bytes.Length >= 8)      // X64
                            iGPEInformation = BitConverter.ToInt64(bytes, 0);
                        else if (bytes.Length == 4) // X86
                            iGPEInformation = BitConverter.ToInt32(bytes, 0);
                    }
                }
                return iGPEInformation; 
            }
        }

        /// <summary>
        /// Passes a null server name and turns off the WMI source, so the base builds its data
        /// model without a server.
        /// </summary>
        public GPONode(PrimaryScopeNode primaryNode)
            : base(null, typeof(MainFormControlGPO), true, false)
        {
            Log.Trace("GPONode - Constructor", ".ctor");

            // Through the MainNode setter, turning the mode off also marks the premium licence as
            // present.
            MmcMode = false;

            SnapInGlobals.SnapIn = this.SnapIn;
            
            primaryNode_ = primaryNode;

            GpoGuid = ReadSharedData<string>("QUAVINIX_GPO_GUID");
            DsPath  = ReadSharedData<string>("QUAVINIX_GPO_DSPATH");

            // The DS path is shown only when the GUID is well formed and a path exists. Otherwise
            // the caption falls back to the raw GUID, which may be empty.
            DisplayName = IsGUID(GpoGuid) && !string.IsNullOrEmpty(DsPath) ? $"{Resources.NODECAPTION_AutoConnect} {DsPath}" : $"{Resources.NODECAPTION_AutoConnect} - {GpoGuid}";
            
            Log.Info($"GPONode - GPOGuid={GpoGuid} DSPath={DsPath}", ".ctor");

            InitializeDataSource();

            EnabledStandardVerbs = StandardVerbs.None;
        }

        /// <summary>
        /// Does nothing unless the shared data source is XML; then the location comes from the
        /// group policy.
        /// </summary>
        protected void InitializeDataSource()
        {
            Log.Trace("Start", nameof(InitializeDataSource));

            XmlDataSource xmlDataSource = SnapInGlobals.DataSource as XmlDataSource;

            if (xmlDataSource != null)
            {
                xmlDataSource.DatabaseLocation = this.GetDatabaseConnectionStringGroupPolicy().Value;
                LocationType locationType = xmlDataSource.LocationType;
                // The database counts as writeable only when the location type passes none of the
                // three flags in the check.
                SnapInGlobals.IsDatabaseWriteable = !locationType.HasFlag(LocationType.NotConfigured, LocationType.NotAccessible, LocationType.NotWriteable);
                // A not configured location hides every child. Any other location shows groups,
                // the printer matrix, additional printers and high availability mapping. The two
                // optional children are not tested here, unlike in MainNode.
                VisibleChildren = HasFlagExtention.HasFlag(locationType, LocationType.NotConfigured) ? ChildViewType.None : (ChildViewType.Groups | ChildViewType.DynamicPrinterMatrix | ChildViewType.MapAdditionalPrinters | ChildViewType.HighAvailabilityMapping);

                Log.Info($"DatabaseLocation={xmlDataSource.DatabaseLocation} DatabaseLocationType={xmlDataSource.LocationType} Writeable={SnapInGlobals.IsDatabaseWriteable} VisibleChildren={VisibleChildren}", nameof(InitializeDataSource));
                ReinitializeChildren();
            }
            Log.Trace("End", nameof(InitializeDataSource));
        }

        /// <summary>
        /// Overrides the base so a reload takes the policy-driven XML path again instead of the
        /// server-based one.
        /// </summary>
        protected override void ReinitializeDataSource()
        {
            SnapInGlobals.InvalidateDataSource();
            InitializeDataSource();
        }

        private GroupPolicy GetDatabaseConnectionStringGroupPolicy()
        {
            return this.GetGroupPolicy("DatabaseConnectionString");
        }

        public GroupPolicyContainerList GetData()
        {
            GroupPolicyContainerList groupPolicies = new GroupPolicyContainerList();

            // Only one policy exists, so the list always holds exactly one container.
            groupPolicies.Add(this.CreateGroupPolicyUIContainer(this.GetDatabaseConnectionStringGroupPolicy()), true);

            return groupPolicies;
        }

        private GroupPolicy GetGroupPolicy(string policyName)
        {
            GroupPolicy policy = GPONode.GetRegistryPolicy(this.IGPEInformation, "Software\\Policies\\DalroTo\\TPAutoConnect", policyName);
            Log.Info($"{policyName} = {policy}", nameof(GetGroupPolicy));
            return policy;
        }

        private GroupPolicyContainer CreateGroupPolicyUIContainer(GroupPolicy policy)
        {
            return new GroupPolicyContainer()
            {
                GroupPolicy = new GroupPolicyEntity()
                {
                    UID = GroupPolicyEntity.GroupPolicyUID.DatabaseConnectionString,
                    GroupPolicyName = GroupPolicyEntity.GroupPolicyUID.DatabaseConnectionString.ToString(),
                    State = policy.Status,
                    Value = (string.IsNullOrEmpty(policy.Value)) ? Resources.COMMENT_GPONode_DatabaseConnectionString : policy.Value,
                    Comment = string.Empty,
                    SupportedOn = Resources.TEXTBOX_SupportedOn_Value
                },
                Help = new Label() { Text = Resources.PANEL_Help_Value }
            };
        }

        /// <summary>
        /// Returns default on any exception, which includes a missing item in the shared data.
        /// </summary>
        private T ReadSharedData<T>(string clipBoardFormat)
        {
            Log.Trace("Start", nameof(ReadSharedData));
            try
            {
                byte[] data = primaryNode_.SharedData.GetItem(clipBoardFormat).GetData();

                T result = default;
                if (data != null)
                {
                    // The interface handle is binary, so its bytes are returned as they are.
                    if ("QUAVINIX_GPO_IGPEINFORMATION" == clipBoardFormat)
                    {
                        result = (T)Convert.ChangeType(data, typeof(T));
                    }
                    else
                    {
                        // Strings arrive as NUL-terminated UTF-16 and are cut at the first NUL.
                        // Text without a NUL makes Substring throw, so the catch returns default.
                        string source = Encoding.Unicode.GetString(data);
                        result = (T)Convert.ChangeType(source.Substring(0, source.IndexOf('\0')), typeof(T));
                    }
                }
                Log.Info($"Return Type={typeof(T).ToString()} Value={result} for ClipboardFormat={clipBoardFormat} ", nameof(ReadSharedData));
                return result;
            }
            catch (Exception ex)
            {
                Log.Err(ex, $"{ex.Message}", nameof(ReadSharedData));
                return default;
            }
            finally
            {
                Log.Trace("End", nameof(ReadSharedData));
            }
        }

        /// <summary>
        /// Uses the two-call buffer pattern: the first call passes a size of zero and no buffer to
        /// learn the needed length. Only an insufficient-buffer reply leads to a second call with a
        /// buffer of that size. Any other reply leaves the value empty.
        /// </summary>
        private static GroupPolicy GetRegistryPolicy(Int64 gpeInfo, string registryKey, string registryValueName)
        {
            Log.Trace("Start", nameof(GetRegistryPolicy));

            int bufferSize = 0, policyState = 0;
            string policyValue = string.Empty;

            try
            {
                int dwType;
                int returnCode = Native.GetRegistryPolicy(gpeInfo, registryKey, registryValueName, out dwType, out policyState, ref bufferSize, null);
                if (returnCode == (int)Native.ErrorCodes.ERROR_INSUFFICIENT_BUFFER)
                {
                    StringBuilder value = new StringBuilder(bufferSize);

                    if (bufferSize > 0)
                        returnCode = Native.GetRegistryPolicy(gpeInfo, registryKey, registryValueName, out dwType, out policyState, ref bufferSize, value);
                    Log.Info($"GroupPolicyStatus={policyState} Value={value}", nameof(GetRegistryPolicy));

                    policyValue = value.ToString();
                }
                Log.Info($"ExitCode={returnCode}", nameof(GetRegistryPolicy));
            }
            catch (Exception ex)
            {
                Log.Err(ex, $"ERROR={ex.Message}", nameof(GetRegistryPolicy));
            }
            finally
            {
                Log.Trace("End", nameof(GetRegistryPolicy));
            }

            // Also runs after an exception, using whatever state the native call managed to write
            // before it.
            return GroupPolicy.From(policyValue, (GroupPolicyEntity.Status)policyState);
        }

        private class GroupPolicy
        {
            public string Value { get; private set; }
            public GroupPolicyEntity.Status Status { get; private set; }

            public static GroupPolicy From(string key, GroupPolicyEntity.Status status)
            {
                return new GroupPolicy() { Value = key, Status = status };
            }
        }

        /// <summary>
        /// Accepts 8-4-4-4-12 hex groups. Each brace is optional and independent, so a lone opening
        /// or closing brace also matches.
        /// </summary>
        private static bool IsGUID(string expression)
        {
            if (expression != null)
            {
                Regex guidRegEx = new Regex(@"^(\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\}{0,1})$");
                return guidRegEx.IsMatch(expression);
            }
            return false;
        }
    }
}

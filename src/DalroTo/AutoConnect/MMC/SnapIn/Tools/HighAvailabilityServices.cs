/*
 * Remaps printers for the servers of one group on a separate thread. The worker polls the
 * supervisor until it stops requesting a delay. For each server it then reads active connections
 * over WMI and queues one remap call per distinct remote peer. The queued calls run one after
 * another once every server has been read. The supervisor is asked about cancellation throughout
 * and is told when the work finishes, with the last exception. A static check uses the remote
 * registry and the data source location to decide eligibility.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Tools;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.SnapIn.Tools
{
    public class HighAvailabilityServices
    {
        #region private fields
        /// <summary>
        /// Callbacks reach the supervisor from the worker thread, not the thread that called
        /// StartPrinterRemapping.
        /// </summary>
        private IStatusSupervisor supervisor_;

        #endregion

        #region public properties

        public ServerAddressGroup ServerAddressGroup { get; private set; }
        /// <summary>
        /// Written only by the worker's general catch, and not reset between runs on the same
        /// instance.
        /// </summary>
        public Exception LastException { get; private set; }

        #endregion

        #region public interface IStatusSupervisor

        /// <summary>
        /// Call order used here: OnStart until it reports no delay, then OnCurrentTaskChanged with
        /// the group once. ShouldCancel is asked before each server and each connection, and
        /// ShouldStopAction after a failed server read. OnFinished comes last unless
        /// InprogressException ended the run.
        /// </summary>
        public interface IStatusSupervisor
        {
            void OnStart(ServerAddressGroup group, out bool bDelayStart);
            void OnFinished(ServerAddressGroup group, Exception x);
            void OnCurrentTaskChanged(ServerAddress currentServer);
            void OnCurrentTaskChanged(ServerAddressGroup group);
            bool ShouldStopAction(ServerAddress failingServer);
            bool ShouldCancel();
        }

        #endregion

        #region construction
        public HighAvailabilityServices(ServerAddressGroup group, IStatusSupervisor supervisor)
        {
            // A null group, null Items or an empty Items list all raise InvalidOperationException;
            // a null supervisor raises NullReferenceException.
            if (@group?.Items == null || !@group.Items.Any())
            {
                throw new InvalidOperationException($@"{nameof(@group)} == null or {nameof(@group.Items.Count)} == 0");
            }

            if (supervisor == null)
            {
                throw new NullReferenceException($@"{nameof(supervisor)} is null");
            }

            ServerAddressGroup = group;
            this.supervisor_ = supervisor;
        }

        #endregion

        #region private methods

        private string DictToStr<TK, TV>(IDictionary<TK, TV> dict)
        {
            // Used only for logging; for example, entries a=1 and b=2 become "a=1;b=2".
            return string.Join(";", dict.Select(x => x.Key + "=" + x.Value).ToArray());
        }

        private static int RestartSessionTPACs(string callTargetMachine, string printServer, bool bPreDeleteNetPrn)
        {
            var wmiArguments = new Dictionary<string, object>() { 
                {"strPrintServerName", printServer}, 
                {"fPreDeleteNetworkPrinter", bPreDeleteNetPrn}
            };

            var ds = new WmiDataSource(callTargetMachine);
            // Invokes the WMI method on the target machine with a 15 second timeout and returns
            // its integer ReturnValue; the caller treats 0 as success.
            var result = ds.InvokeMethod(ClassType.Default, "RestartSessionTPACs", wmiArguments, false,
                TimeSpan.FromSeconds(15));
            if (!result.ContainsKey("ReturnValue") || !(result["ReturnValue"] is int))
            {
                // A missing or non-integer ReturnValue becomes -1, which the caller reports as a
                // failure.
                return -1;
            }

            return (int)result["ReturnValue"];
        }

        /// <summary>
        /// Its date fields keep the default DateTime when WMI supplies an empty value.
        /// </summary>
        public struct ActiveStatusConnection
        {
            public string RemotePeer { get; set; }
            public string PrintServer { get; set; }
            public DateTime ConnectedDateTime { get; set; }
            public DateTime LastStatusChangeDateTime { get; set; }
        }

        #endregion

        #region public methods

        public void StartPrinterRemapping()
        {
            // A new Thread is a foreground thread by default, so an unfinished remapping keeps the
            // process alive.
            new Thread(() =>
            {
                try
                {
                    // Polls every 100 ms while OnStart asks for a delay, checking cancellation
                    // before each poll. The UserAbortException falls into the general catch, so
                    // OnFinished receives it as LastException.
                    while (true)
                    {
                        if (supervisor_.ShouldCancel())
                        {
                            Log.Info(@"StartPrinterRemapping: User abort.");
                            throw new UserAbortException();
                        }

                        bool bDelayStart;
                        supervisor_.OnStart(ServerAddressGroup, out bDelayStart);
                        if (!bDelayStart) break;
                        Thread.Sleep(100);
                    }
                    RunPrinterRemapping();
                }
                catch (InprogressException)
                {
                    // this instance is probably kicked out - do nothing in this case!
                    return;
                }
                catch (Exception x)
                {
                    Log.Err(x, "Failed StartPrinterRemapping.");
                    LastException = x;
                }

                // Receives null only if no failure has been recorded on this instance.
                supervisor_.OnFinished(ServerAddressGroup, LastException);
            }).Start();
        }

        private void RunPrinterRemapping()
        {
            // Remote peers are deduplicated across all servers. For example, if peer A is
            // connected to servers S1 and S2, only one task is queued, using the print server
            // reported by S1.
            var alreadyCheckedMachines = new List<string>();
            var remapTasks = new List<Action>();

            // The run walks its own list, so items added to the group during the run are not
            // visited.
            var tsList = ServerAddressGroup.Items.Select(e => e.Clone<ServerAddress>()).ToList();

            supervisor_.OnCurrentTaskChanged(ServerAddressGroup);
            foreach (var ts in tsList)
            {
                if (supervisor_.ShouldCancel())
                {
                    Log.Info(@"RunPrinterRemapping: User abort.");
                    throw new UserAbortException();
                }

                try
                {
                    // The sequence is lazy, so the WMI query runs and can fail inside the loop
                    // below, after some connections of this server are already queued.
                    var connectedMachines = RetrieveConnectedMachines(ts.ServerName);
                    foreach (var connection in connectedMachines)
                    {
                        if (supervisor_.ShouldCancel())
                        {
                            Log.Info(@"RunPrinterRemapping: User abort.");
                            throw new UserAbortException();
                        }

                        if (alreadyCheckedMachines.Contains(connection.RemotePeer))
                        {
                            Log.Debug($"Skipping remapping on {connection.RemotePeer} because it was already done or is already queued.");
                            continue;
                        }

                        // Each foreach iteration has its own variable, so every queued task keeps
                        // its own connection and ts.
                        Action remapTask = () =>
                        {
                            Log.Debug($"Remapping of printers on {connection.PrintServer} (Context: {connection.RemotePeer}) will be started momentarily.");
                            var returnCode = RestartSessionTPACs(connection.RemotePeer, connection.PrintServer, true);
                            if (returnCode != 0)
                            {
                                // A nonzero code, including -1, writes a warning to the Windows
                                // event log and the log file; an exception from either call is
                                // caught in the execution loop.
                                System.Diagnostics.EventLog.WriteEntry("QUAVINIX",
                                    string.Format(Resources.MESSAGE_FailedRemappingPrinters, connection.RemotePeer,
                                        ts.ServerName, ServerAddressGroup.Name, returnCode), System.Diagnostics.EventLogEntryType.Warning);
                                Log.Warn($"Unable to remap printers on {connection.RemotePeer}. Returned error code: {returnCode}. ServerAddress: {ts}");
                            }
                        };

                        remapTasks.Add(remapTask);
                        alreadyCheckedMachines.Add(connection.RemotePeer);
                    }
                }
                catch (UserAbortException)
                {
                    // Rethrown so that cancellation is not handled as a failure of one server.
                    throw;
                }
                catch (Exception e)
                {
                    // Shown from the worker thread; afterwards the supervisor decides whether the
                    // whole run aborts with a CouldNotRetrieveServerListException (null peer, code
                    // -1) or moves on to the next server.
                    MessageBox.Show(Form.ActiveForm,
                        string.Format(Resources.MESSAGE_HA_RemapPrinter_Failed, ts.ServerName),
                        Resources.MESSAGE_Caption_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Log.Err(e, $"While retrieving TerminalServerList from {ts.ServerName}:");
                    if (supervisor_.ShouldStopAction(ts))
                    {
                        throw new CouldNotRetrieveServerListException(ts, null, -1);
                    }
                }
            } // foreach ts

            //execute all remapping operations
            foreach(var remapTask in remapTasks)
            {
                // Tasks run in queue order; a failing task is logged, and the rest still run.
                // Cancellation is not checked in this phase.
                try
                {
                    remapTask();
                }
                catch (Exception e)
                {
                    Log.Warn($"Could not remap printers: {e}");
                }
            }
        }

        private IEnumerable<ActiveStatusConnection> RetrieveConnectedMachines(string serverName)
        {
            Log.Debug($"RetrieveConnectedMachines for {serverName}");
            var ds = new WmiDataSource(serverName);
            // Only the four named properties are requested; each instance is used as a key-value
            // map.
            foreach (var instance in ds.QueryInstances<object>(ClassType.DalroToServiceActiveConnections, null, null, "RemotePeer", "ConnectedSince", "PrintServer", "LastStatusChange"))
            {
                Log.Debug($"Active connection on {serverName}: {DictToStr(instance)}");

                var connection = new ActiveStatusConnection
                {
                    RemotePeer = instance["RemotePeer"] as string,
                    PrintServer = instance["PrintServer"] as string
                };

                // The "as string" test also guards against non-string values. The DMTF date text
                // is parsed by ManagementDateTimeConverter, which can throw on malformed input and
                // end the enumeration.
                if (!string.IsNullOrEmpty(instance["ConnectedSince"] as string))
                {
                    connection.ConnectedDateTime =
                        ManagementDateTimeConverter.ToDateTime((string) instance["ConnectedSince"]);
                }
                if (!string.IsNullOrEmpty(instance["LastStatusChange"] as string))
                {
                    connection.LastStatusChangeDateTime =
                        ManagementDateTimeConverter.ToDateTime((string) instance["LastStatusChange"]);
                }
                yield return connection;
            }
        }

        /// <summary>
        /// Returns false only when the registry marks the server as "ps" and the configuration file
        /// is on the local machine; any other combination returns true.
        /// </summary>
        public static bool IsEligibleForHighAvailability(SnapInGlobals globals)
        {
            var isOnPrintServer = false;
            try
            {
                using (var remoteRegistrySupervisor = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine,
                    globals.ServerName))
                {
                    using (var setupKey = remoteRegistrySupervisor.OpenSubKey("SOFTWARE\\DalroTo\\Setup\\InstalledComponents", RegistryKeyPermissionCheck.ReadSubTree))
                    {
                        // A missing key or value yields an empty string, counting as not a print
                        // server.
                        var v = setupKey?.GetValue("ServerEngineConfig") as string ?? string.Empty;
                        Log.Debug($"IsEligibleForHighAvailability. Value in registry: '{v}'");
                        isOnPrintServer = v.ToLower() == "ps";
                    }
                }
            }
            catch (Exception e)
            {
                // A registry failure leaves isOnPrintServer false, so the method returns true.
                Log.Err(e, $"Could not read from registry on {globals.ServerName}");
            }

            {
                var isOnAutoconnect = AutoConnectSettingsTools.IsConfigurationFileOnLocalMachine(globals.DataSource);
                Log.Debug($"IsEligibleForHighAvailability. Is local: {isOnAutoconnect}");
                return !(isOnPrintServer && isOnAutoconnect);
            }
        }

        #endregion
    }
}

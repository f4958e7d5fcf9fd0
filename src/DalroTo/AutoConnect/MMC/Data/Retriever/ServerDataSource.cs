using System;
using System.Linq;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Retriever;

namespace DalroTo.AutoConnect.MMC.Data.Retriever
{
    /// <summary>
    /// The live state of the servers of a high-availability group, read from each server's
    /// service over WMI (DalroToServerGlobalExtension), and the status set for them written back.
    /// </summary>
    public class ServerDataSource
    {
        private CancellationTokenSource cancellation_ = new CancellationTokenSource();
        private int running_;

        /// <param name="serverName">The server the console is attached to.</param>
        public ServerDataSource(string serverName)
        {
        }

        /// <summary>No collection is running.</summary>
        public bool IsIdling => Volatile.Read(ref running_) == 0;

        /// <summary>
        /// Reads every server of the group in the background and calls back with each server once
        /// its values are set. A server that does not answer is marked failed.
        /// </summary>
        public void BeginCollectAndApplyLiveData(ServerAddressGroup group, Action<ServerAddress> callback)
        {
            CancellationToken token = cancellation_.Token;
            foreach (ServerAddress server in group?.Addresses?.ToList() ?? Enumerable.Empty<ServerAddress>().ToList())
            {
                Interlocked.Increment(ref running_);
                Task.Run(() =>
                {
                    try
                    {
                        Collect(server);
                        if (!token.IsCancellationRequested)
                            callback?.Invoke(server);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref running_);
                    }
                });
            }
        }

        public void CancelCollectAndApplyLiveData()
        {
            cancellation_.Cancel();
            cancellation_ = new CancellationTokenSource();
        }

        private static void Collect(ServerAddress server)
        {
            try
            {
                var wmi = new WmiDataSource(server.ServerName);
                var live = wmi.QueryInstances<object>(ClassType.DalroToServerGlobalExtension, null, null,
                    "Status", "StatusComment", "FailedStatusReason", "FqdnServerName", "IpAddress", "Ip6Address", "OperatingSystem", "OsArchitecture", "LastBootUpTime").First();
                server.Status = Convert.ToInt32(live["Status"] ?? (int)ServerStatus.Unknown);
                server.StatusComment = live["StatusComment"] as string;
                server.FailedStatusReason = Convert.ToInt32(live["FailedStatusReason"] ?? (int)FailReason.Unknown);
                server.FqdnServerName = live["FqdnServerName"] as string;
                server.IpAddress = live["IpAddress"] as string;
                server.Ip6Address = live["Ip6Address"] as string;
                server.OperatingSystem = live["OperatingSystem"] as string;
                server.OsArchitecture = live["OsArchitecture"] as string;
                string boot = live["LastBootUpTime"] as string;
                server.Uptime = string.IsNullOrEmpty(boot) ? null : (DateTime.Now - ManagementDateTimeConverter.ToDateTime(boot)).ToString(@"d\.hh\:mm\:ss");
            }
            catch (Exception e)
            {
                Log.Warn($"No live data from {server.ServerName}: {e.Message}", nameof(Collect));
                server.Status = (int)ServerStatus.Failed;
                server.FailedStatusReason = (int)FailReason.ConnectionFailed;
                // what it had is another server's (or an older) state
                server.StatusComment = server.FqdnServerName = server.IpAddress = server.Ip6Address = server.OperatingSystem = server.OsArchitecture = server.Uptime = null;
            }
        }

        /// <summary>
        /// Sends each server of the group the status a user set for it (status_set_by_user), once;
        /// a pending or collected status is never written back, nor a failed one sent again. On the
        /// first server that cannot be written, usedServer names it and false is returned.
        /// </summary>
        public bool ApplyServerStatus(ServerAddressGroup group, out string usedServer)
        {
            usedServer = null;
            foreach (ServerAddress server in group.Addresses.Where(s => s.CustomProperties.ContainsKey(DataEntityCustomProperties.status_set_by_user)))
            {
                usedServer = server.ServerName;
                server.CustomProperties.Remove(DataEntityCustomProperties.status_set_by_user);
                if (!new WmiDataSource(server.ServerName).SetValue("Status", server.Status, true, ClassType.DalroToServerGlobalExtension))
                    return false;
            }
            return true;
        }
    }
}

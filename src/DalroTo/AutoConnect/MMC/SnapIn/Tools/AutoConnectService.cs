/*
 * Restarts and detects the Windows service named TPAutoConnSvc on a server through the service
 * control manager. Restart stops the service if it can be stopped and waits up to 15 seconds. It
 * then starts the service and waits up to 15 seconds for it to run, reporting the outcome as a
 * bool. Exceptions are logged rather than thrown. Exists checks for the service by a
 * case-insensitive name.
 */
using System;
using System.ServiceProcess;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.SnapIn.Tools
{
    public class AutoConnectService
    {
        private string serverName_;

        public AutoConnectService(string serverName)
        {
            serverName_ = serverName;
        }

        public bool Restart()
        {
            try
            {
                Log.Info("Restarting TPAutoConnect service...");
                if (string.IsNullOrEmpty(serverName_))
                {
                    // A null or empty name is replaced by the loopback address text and stored in
                    // the field, so later calls on this instance reuse it.
                    serverName_ = System.Net.IPAddress.Loopback.ToString();
                }
                var services = ServiceController.GetServices(serverName_);
                foreach (var service in services)
                {
                    // Unlike Exists, this comparison is case-sensitive.
                    if (service.ServiceName == "TPAutoConnSvc")
                    {
                        Log.Info($"Can stop service: {service.CanStop} ({service.ServiceName})");
                        if (service.CanStop)
                        {
                            service.Stop();
                            // WaitForStatus throws a timeout exception if the state is not reached
                            // in 15 seconds; the catch below turns that into false.
                            service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(15));
                            service.Close();
                        }
                        // Also reached when CanStop is false; a service that is already stopped
                        // passes on to the start step.
                        if (service.Status != ServiceControllerStatus.Stopped)
                        {
                            Log.Info($"Could not stop service: {service.Status} ({service.ServiceName})");
                            return false;
                        }

                        Log.Info($"Starting service: {service.ServiceName}");
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(15));
                        // Refresh makes Status re-read the current state instead of a cached one.
                        service.Refresh();
                        if (service.Status != ServiceControllerStatus.Running)
                        {
                            Log.Info($"Service is not running after start attempt: {service.Status} ({service.ServiceName})");
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Err(e, "restart service exception:");
            }
            // Reached when no service matches the name or an exception was caught.
            return false;
        }

        public static bool Exists(string serverName)
        {
            try
            {
                var services = ServiceController.GetServices(serverName);
                foreach (var service in services)
                {
                    // Services are scanned in the order GetServices returns them, and the first
                    // case-insensitive match ends the search.
                    if (string.Compare(service.ServiceName, "TPAutoConnSvc", true) == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // An unreachable machine or access failure lands here, so Exists returns false
                // without telling these apart from a missing service.
                Log.Err(e, "TPAutoConnSvc service not installed.");
                return false;
            }
            Log.Err("TPAutoConnSvc service not found");
            return false;
        }
    }
}

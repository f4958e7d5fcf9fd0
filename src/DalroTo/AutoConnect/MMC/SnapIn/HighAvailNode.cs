/*
 * Scope node for high availability that registers the high availability form view and holds the
 * data retriever given to it. Refreshes use the same rule as the groups node: RefreshEvent fires
 * when ForceRefresh is set or more than 1500 ms have passed since the last firing. Each pass logs
 * the ForceRefresh state on entry and, when it fires, after clearing.
 */
using System;
using Microsoft.ManagementConsole;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.MMC.CoreUI.Tools;
using FormViewDescription = Microsoft.ManagementConsole.FormViewDescription;

namespace DalroTo.AutoConnect.MMC.SnapIn
{
    public class HighAvailNode : BaseNode
    {
        #region private fields

        private HighAvailFormControl mainControl_;
        private DateTime lastRefresh_;

        #endregion

        #region properties/events

        public IDataEntityRetriever DataGetter { get; private set; }
        public event EventHandler RefreshEvent;
        public bool ForceRefresh { get; set; }

        #endregion

        #region construction

        public HighAvailNode(IDataEntityRetriever getter)
            : base()
        {
            DisplayName = $"{Resources.NODECAPTION_HighAvail}";
            DataGetter = getter;

            if (ViewDescriptions != null)
            {
                var viewDescription = new FormViewDescription(typeof (HighAvailFormControl))
                {
                    ViewType = typeof (HighAvailFormFormView),
                    DisplayName = DisplayName
                };
                ViewDescriptions.Add(viewDescription);
            }
        }

        #endregion

        #region methods

        public void TriggerRefreshEvent()
        {
            OnRefresh(null);
        }
        protected override void OnRefresh(AsyncStatus status)
        {
            base.OnRefresh(status);
            // Logged on every refresh, including the throttled ones that fire nothing.
            Log.Info($"in HA-OnRefresh with ForceRefresh = {ForceRefresh}");
         
            // TriggerRefreshEvent passes a null status, and base.OnRefresh receives it unchanged
            // before this check.
            if (ForceRefresh || (RefreshEvent != null && (DateTime.Now - lastRefresh_).TotalMilliseconds > 1500.0))
            {
                RefreshEvent?.Invoke(this, EventArgs.Empty);
                lastRefresh_ = DateTime.Now;
                // Cleared here so one forced request bypasses the throttle once; the log line
                // below therefore always prints false.
                ForceRefresh = false;
                Log.Info($"   HA-Refresh started and ForceRefresh set to {ForceRefresh}");
            }
        }

        #endregion

    }
}

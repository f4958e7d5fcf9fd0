/*
 * Scope node for groups that registers a groups form view and keeps the two entity types and the
 * data retriever passed to it. Refreshes from the console or from TriggerRefreshEvent raise
 * RefreshEvent no more than once per 1500 ms. Setting ForceRefresh bypasses that throttle, and the
 * flag is cleared after the next refresh that passes.
 */
using System;
using Microsoft.ManagementConsole;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;
using DalroTo.AutoConnect.MMC.Types;
using FormViewDescription = Microsoft.ManagementConsole.FormViewDescription;

namespace DalroTo.AutoConnect.MMC.SnapIn
{
    public class GroupsNode : BaseNode
    {
        #region private fields

        private GroupsFormControl mainControl_;
        private DateTime lastRefresh_;

        #endregion

        #region properties/events

        public IDataEntityRetriever DataGetter { get; private set; }
        public event EventHandler RefreshEvent;
        public bool ForceRefresh { get; set; }
        public EntityDataType IpGroupsType { get; set; }
        public EntityDataType TargetGroupsType { get; set; }

        #endregion

        #region construction

        public GroupsNode(EntityDataType ipGroupType, EntityDataType trgGroupType, IDataEntityRetriever dataGetter)
            : base()
        {
            DisplayName = $"{Resources.NODECAPTION_Groups}";
            IpGroupsType = ipGroupType;
            TargetGroupsType = trgGroupType;
            DataGetter = dataGetter;

            // The form view is only registered when the base node supplies a view description
            // collection.
            if (ViewDescriptions != null)
            {
                var viewDescription = new FormViewDescription(typeof (GroupsFormControl))
                {
                    ViewType = typeof (GroupsFormFormView),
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
            // lastRefresh_ starts at the default DateTime, so the first refresh with a subscriber
            // passes. For example, a call 1000 ms after the last firing is dropped, while one at
            // 1600 ms fires. With ForceRefresh set but no subscriber, nothing is invoked, yet
            // lastRefresh_ is still stamped and the flag cleared.
            if (ForceRefresh || (RefreshEvent != null && (DateTime.Now - lastRefresh_).TotalMilliseconds > 1500.0))
            {
                RefreshEvent?.Invoke(this, EventArgs.Empty);
                lastRefresh_ = DateTime.Now;
                ForceRefresh = false;
            }
        }

        #endregion

    }
}

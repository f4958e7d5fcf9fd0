/*
 * A scope node that appears under the main node only in DEBUG builds and shows a single debug form
 * view. A console refresh of the node first runs the base refresh and then raises a static event,
 * so listeners hear refreshes from every instance without subscribing to a particular node.
 */
using System;
using DalroTo.AutoConnect.MMC.SnapIn;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.FormViews;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls;

namespace DalroTo.AutoConnect.MMC
{
    public class DebugNode : BaseNode
    {
        public string ServerName { get; set; }
        public bool MmcMode { get; set; }

        /// <summary>
        /// Static, so any subscriber is notified by a refresh on any DebugNode instance.
        /// </summary>
        public static event EventHandler RefreshEvent;
    
        public DebugNode(string serverName)
            : base(true)
        {
            DisplayName = "Debug";

            // The form view is registered only when the base supplies a view description
            // collection.
            if (ViewDescriptions != null)
            {
                var formViewDescription = new Microsoft.ManagementConsole.FormViewDescription(typeof(DebugFormControl));
                {
                   formViewDescription.ViewType = typeof(DebugFormFormView);
                   formViewDescription.DisplayName = DisplayName;
                };

                ViewDescriptions.Add(formViewDescription);
            }

            this.ServerName = serverName;
        }

        protected override void OnRefresh(Microsoft.ManagementConsole.AsyncStatus status)
        {
            base.OnRefresh(status);

            if (RefreshEvent != null)
            {
                RefreshEvent( this, EventArgs.Empty);
            }
        }
    }
}

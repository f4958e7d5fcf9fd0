/*
 * Shows the server name and console mode of the debug node this form view belongs to. Initialize
 * takes the node from the view and subscribes to the static refresh event, so that each refresh
 * rewrites the label, and Dispose unsubscribes.
 */
using System;
using System.Windows.Forms;
using Microsoft.ManagementConsole;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    /// <summary>The debug node's view: the server it stands for and whether it runs in the console or on a policy.</summary>
    public class DebugFormControl : UserControl, IFormViewControl
    {
        private readonly Label info_ = new Label { Dock = DockStyle.Fill, Name = "Info" };
        private DebugNode node_;

        public DebugFormControl()
        {
            Controls.Add(info_);
        }

        public void Initialize(FormView view)
        {
            // A scope node of another type leaves node_ null, and the label then shows both values
            // empty.
            node_ = view.ScopeNode as DebugNode;
            DebugNode.RefreshEvent += OnRefresh;
            ShowNode();
        }

        private void OnRefresh(object sender, EventArgs e) => ShowNode();

        private void ShowNode() => info_.Text = $"Server: {node_?.ServerName}{Environment.NewLine}MMC mode: {node_?.MmcMode}";

        protected override void Dispose(bool disposing)
        {
            // The event is static, so a handler left attached would keep this control alive and
            // update it after disposal.
            DebugNode.RefreshEvent -= OnRefresh;
            base.Dispose(disposing);
        }
    }
}

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.NodeControls
{
    using System.Windows.Forms;

    partial class GroupsFormControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private DalroTo.MMC.CoreUI.UserControls.CollapsibleDataView collapseIp;
        private DalroTo.MMC.CoreUI.UserControls.CollapsibleDataView collapseTargets;
        private System.Windows.Forms.Button bDescription;
        private DalroTo.MMC.CoreUI.UserControls.ModernBorderPanel modernBorderPanel1;
        private AutoConnect.MMC.SnapIn.Controls.UserControls.DirtyWarningPanel dirtyWarningPanel;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // the node outlives its view: the view stops listening to its refreshes
            if (disposing && parentNode_ != null)
            {
                parentNode_.RefreshEvent -= refreshHandler_;
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GroupsFormControl));
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.collapseTargets = new DalroTo.MMC.CoreUI.UserControls.CollapsibleDataView();
            this.collapseIp = new DalroTo.MMC.CoreUI.UserControls.CollapsibleDataView();
            this.bDescription = new System.Windows.Forms.Button();
            this.modernBorderPanel1 = new DalroTo.MMC.CoreUI.UserControls.ModernBorderPanel();
            this.dirtyWarningPanel = new DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls.DirtyWarningPanel();
            this.tableLayoutPanel.SuspendLayout();
            this.modernBorderPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            resources.ApplyResources(this.tableLayoutPanel, "tableLayoutPanel");
            this.tableLayoutPanel.Controls.Add(this.collapseTargets, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.collapseIp, 0, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            // 
            // collapseTargets
            // 
            resources.ApplyResources(this.collapseTargets, "collapseTargets");
            this.collapseTargets.Collapsed = false;
            this.collapseTargets.CollapsedImage = ((System.Drawing.Image)(resources.GetObject("collapseTargets.CollapsedImage")));
            this.collapseTargets.Collapsible = true;
            this.collapseTargets.ExpandedImage = ((System.Drawing.Image)(resources.GetObject("collapseTargets.ExpandedImage")));
            this.collapseTargets.Name = "collapseTargets";
            this.collapseTargets.RegistrySubFolderName = null;
            this.collapseTargets.UseFullWidth = false;
            // 
            // collapseIp
            // 
            resources.ApplyResources(this.collapseIp, "collapseIp");
            this.collapseIp.Collapsed = false;
            this.collapseIp.CollapsedImage = ((System.Drawing.Image)(resources.GetObject("collapseIp.CollapsedImage")));
            this.collapseIp.Collapsible = true;
            this.collapseIp.ExpandedImage = ((System.Drawing.Image)(resources.GetObject("collapseIp.ExpandedImage")));
            this.collapseIp.Name = "collapseIp";
            this.collapseIp.RegistrySubFolderName = null;
            this.collapseIp.UseFullWidth = false;
            // 
            // bDescription
            // 
            resources.ApplyResources(this.bDescription, "bDescription");
            this.bDescription.FlatAppearance.BorderSize = 0;
            this.bDescription.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.bDescription.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.bDescription.ForeColor = System.Drawing.Color.DimGray;
            this.bDescription.Image = Resources.groupsIcon;
            this.bDescription.Name = "bDescription";
            this.bDescription.UseVisualStyleBackColor = true;
            // 
            // modernBorderPanel1
            // 
            this.modernBorderPanel1.Controls.Add(this.tableLayoutPanel);
            resources.ApplyResources(this.modernBorderPanel1, "modernBorderPanel1");
            this.modernBorderPanel1.DrawModernBorder = false;
            this.modernBorderPanel1.Name = "modernBorderPanel1";
            // 
            // dirtyWarningPanel
            // 
            this.dirtyWarningPanel.DiscardButtonHandler = null;
            resources.ApplyResources(this.dirtyWarningPanel, "dirtyWarningPanel");
            this.dirtyWarningPanel.Name = "dirtyWarningPanel";
            this.dirtyWarningPanel.PublishButtonHandler = null;
            this.dirtyWarningPanel.SaveAsButtonHandler = null;
            // 
            // GroupsFormControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.Controls.Add(this.modernBorderPanel1);
            this.Controls.Add(this.bDescription);
            this.Controls.Add(this.dirtyWarningPanel);
            this.Name = "GroupsFormControl";
            this.tableLayoutPanel.ResumeLayout(false);
            this.modernBorderPanel1.ResumeLayout(false);
            this.modernBorderPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

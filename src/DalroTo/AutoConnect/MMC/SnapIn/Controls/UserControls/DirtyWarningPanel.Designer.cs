namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls
{
    partial class DirtyWarningPanel
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DirtyWarningPanel));
            this.mbpDirtyWarning = new DalroTo.MMC.CoreUI.UserControls.ModernBorderPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.btnPublish = new System.Windows.Forms.Button();
            this.btnSaveAs = new System.Windows.Forms.Button();
            this.btnDiscard = new System.Windows.Forms.Button();
            this.mbpDirtyWarning.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mbpDirtyWarning
            // 
            this.mbpDirtyWarning.BackColor = System.Drawing.Color.PeachPuff;
            this.mbpDirtyWarning.Controls.Add(this.flowLayoutPanel1);
            resources.ApplyResources(this.mbpDirtyWarning, "mbpDirtyWarning");
            this.mbpDirtyWarning.DrawModernBorder = false;
            this.mbpDirtyWarning.Name = "mbpDirtyWarning";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(149)))), ((int)(((byte)(27)))));
            this.flowLayoutPanel1.Controls.Add(this.btnPublish);
            this.flowLayoutPanel1.Controls.Add(this.btnSaveAs);
            this.flowLayoutPanel1.Controls.Add(this.btnDiscard);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // btnPublish
            // 
            resources.ApplyResources(this.btnPublish, "btnPublish");
            this.btnPublish.Name = "btnPublish";
            this.btnPublish.UseVisualStyleBackColor = true;
            this.btnPublish.Click += new System.EventHandler(this.btnPublish_Click);
            // 
            // btnSaveAs
            // 
            resources.ApplyResources(this.btnSaveAs, "btnSaveAs");
            this.btnSaveAs.Name = "btnSaveAs";
            this.btnSaveAs.UseVisualStyleBackColor = true;
            this.btnSaveAs.Click += new System.EventHandler(this.btnSaveAs_Click);
            // 
            // btnDiscard
            // 
            resources.ApplyResources(this.btnDiscard, "btnDiscard");
            this.btnDiscard.Name = "btnDiscard";
            this.btnDiscard.UseVisualStyleBackColor = true;
            this.btnDiscard.Click += new System.EventHandler(this.btnDiscard_Click);
            // 
            // DirtyWarningPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mbpDirtyWarning);
            this.Name = "DirtyWarningPanel";
            this.mbpDirtyWarning.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DalroTo.MMC.CoreUI.UserControls.ModernBorderPanel mbpDirtyWarning;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button btnPublish;
        private System.Windows.Forms.Button btnSaveAs;
        public delegate void DiscardButtonClicked();
        public delegate void SaveAsButtonClicked();
        public delegate void PublishButtonClicked();
        public DiscardButtonClicked DiscardButtonHandler { get; set; } = null;
        public SaveAsButtonClicked SaveAsButtonHandler { get; set; } = null;
        public PublishButtonClicked PublishButtonHandler { get; set; } = null;
        private System.Windows.Forms.Button btnDiscard;
    }
}

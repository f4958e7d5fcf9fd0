/*
 * Shows a settings page with three radio buttons, two check boxes, and the paths of a global and a
 * user database file, each with a browse button that fills its text box from a file dialog.
 * OnDataBound records the global path as it was first bound. ApplyChangesToDataSource compares the
 * current text against that value and sets bCheckGlobalPath_. FinalizeAndWaitUntilDone then queues
 * SignalGlobalPathChangeToUser, which shows the restart-service notice if the path differed. The
 * flag is the only link between these calls, so the notice depends on apply running before
 * finalize.
 */
using System;
using System.Windows.Forms;

using IOPath = System.IO.Path;
using IOFile = System.IO.File;
using Env = System.Environment;

using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.AutoConnect.Data.Tools;
using DalroTo.AutoConnect.MMC.SnapIn;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
    public class GeneralPageControl : DataBindablePageControl
    {
        /// <summary>
        /// Set by ApplyChangesToDataSource when the global path differs from its first bound value;
        /// cleared once the notice is shown.
        /// </summary>
        bool bCheckGlobalPath_;
        /// <summary>
        /// Global path as first bound; null until OnDataBound runs.
        /// </summary>
        string sPreChangeGlobalDbPath_;
        
        #region Properties

        public override PropertyPageType PropertyPageType => PropertyPageType.General;

        #endregion

        #region ctor

        public GeneralPageControl(IPropertyPageDataSource datasource)
            : base(datasource)
        {
            InitializeComponent();

            bCheckGlobalPath_ = false;
            sPreChangeGlobalDbPath_ = null;
        }

        #endregion

        #region Control events
        protected override void OnDataBound()
        {
            base.OnDataBound();

            // A Tag holding false disables the browse button; a null or non-bool Tag leaves it
            // enabled.
            btnGlobalSelect.Enabled = (txtGlobalDbPath.Tag as bool?) ?? true;
            btnUserSelect.Enabled = (txtUserDbPath.Tag as bool?) ?? true;

            // Only the first bind sets this, so later binds and applies keep comparing against the
            // original path.
            sPreChangeGlobalDbPath_ = sPreChangeGlobalDbPath_ ?? txtGlobalDbPath.Text;
        }
        void SignalGlobalPathChangeToUser()
        {
            if (bCheckGlobalPath_)
            {
                // Cleared before showing, so one detected change produces one notice.
                bCheckGlobalPath_ = false;
                MessageBox.Show(Resources.MESSAGE_MustRestartService, 
                    Resources.MESSAGE_Caption_Info, 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// An empty path gives "." as the start folder; otherwise environment variables are
        /// expanded before the folder is taken, so %TEMP%\a.db starts in the expanded temp folder.
        /// </summary>
        static string GetParentDirectory(string filePath) => string.IsNullOrEmpty(filePath) ? "." : IOPath.GetDirectoryName(Env.ExpandEnvironmentVariables(filePath));

        private void btnGlobalSelect_Click(object sender, EventArgs e)
        {
            // CheckFileExists is off so a database file that does not exist yet can be named;
            // Cancel leaves the text box unchanged.
            using var dlg = new OpenFileDialog()
            {
                Multiselect = false,
                CheckFileExists = false,
                Filter = $"{Resources.FILEDIALOG_OpenDataBaseFile}",
                InitialDirectory = GetParentDirectory(txtGlobalDbPath.Text)
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                txtGlobalDbPath.Text = dlg.FileName.AnyPathToUncPath();
            }
        }

        private void btnUserSelect_Click(object sender, EventArgs e)
        {
            // Same dialog as for the global path, started from the user path's folder.
            using var dlg = new OpenFileDialog()
            {
                Multiselect = false,
                CheckFileExists = false,
                Filter = $"{Resources.FILEDIALOG_OpenDataBaseFile}",
                InitialDirectory = GetParentDirectory(txtUserDbPath.Text)
            };

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                txtUserDbPath.Text = dlg.FileName.AnyPathToUncPath();
            }
        }
        #endregion
        public override void ApplyChangesToDataSource()
        {
            base.ApplyChangesToDataSource();
            // Compared with the first bound path, so setting the text back to it clears the flag
            // on the next apply.
            bCheckGlobalPath_ = sPreChangeGlobalDbPath_ != txtGlobalDbPath.Text;

        }
        public override void FinalizeAndWaitUntilDone()
        {
            base.FinalizeAndWaitUntilDone();
            // Queued to the control's thread only after the base finalize has returned.
            this.DoAsync(null, SignalGlobalPathChangeToUser);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label lProtoDesc;
        private System.Windows.Forms.GroupBox gbProto;
        private System.Windows.Forms.RadioButton rbProtoTcp;
        private System.Windows.Forms.RadioButton rbProtoVC;
        private System.Windows.Forms.RadioButton rbProtoAuto;
        private System.Windows.Forms.Label lEventsDesc;
        private System.Windows.Forms.GroupBox gbLogEvents;
        private System.Windows.Forms.CheckBox cbLogInfo;
        private System.Windows.Forms.CheckBox cbLogWarn;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
        private System.Windows.Forms.Label lFileConfCaption;
        private System.Windows.Forms.Label lConfFileDesc;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lUserDbPath;
        private System.Windows.Forms.Label lGlobalDbDir;
        private System.Windows.Forms.TextBox txtGlobalDbPath;
        private System.Windows.Forms.TextBox txtUserDbPath;
        private System.Windows.Forms.Button btnGlobalSelect;
        private System.Windows.Forms.Button btnUserSelect;
        private System.Windows.Forms.Label lProtocolCaption;
        private System.Windows.Forms.Label lEventsCaption;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text, size and position come from the resource file by control name; only the two browse
        /// buttons get event handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralPageControl));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lProtocolCaption = new System.Windows.Forms.Label();
            this.lProtoDesc = new System.Windows.Forms.Label();
            this.gbProto = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
            this.rbProtoAuto = new System.Windows.Forms.RadioButton();
            this.rbProtoVC = new System.Windows.Forms.RadioButton();
            this.rbProtoTcp = new System.Windows.Forms.RadioButton();
            this.lEventsCaption = new System.Windows.Forms.Label();
            this.lEventsDesc = new System.Windows.Forms.Label();
            this.gbLogEvents = new System.Windows.Forms.GroupBox();
            this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
            this.cbLogWarn = new System.Windows.Forms.CheckBox();
            this.cbLogInfo = new System.Windows.Forms.CheckBox();
            this.lFileConfCaption = new System.Windows.Forms.Label();
            this.lConfFileDesc = new System.Windows.Forms.Label();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lUserDbPath = new System.Windows.Forms.Label();
            this.lGlobalDbDir = new System.Windows.Forms.Label();
            this.txtGlobalDbPath = new System.Windows.Forms.TextBox();
            this.txtUserDbPath = new System.Windows.Forms.TextBox();
            this.btnGlobalSelect = new System.Windows.Forms.Button();
            this.btnUserSelect = new System.Windows.Forms.Button();
            this.flowLayoutPanel1.SuspendLayout();
            this.gbProto.SuspendLayout();
            this.flowLayoutPanel2.SuspendLayout();
            this.gbLogEvents.SuspendLayout();
            this.flowLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Controls.Add(this.lProtocolCaption);
            this.flowLayoutPanel1.Controls.Add(this.lProtoDesc);
            this.flowLayoutPanel1.Controls.Add(this.gbProto);
            this.flowLayoutPanel1.Controls.Add(this.lEventsCaption);
            this.flowLayoutPanel1.Controls.Add(this.lEventsDesc);
            this.flowLayoutPanel1.Controls.Add(this.gbLogEvents);
            this.flowLayoutPanel1.Controls.Add(this.lFileConfCaption);
            this.flowLayoutPanel1.Controls.Add(this.lConfFileDesc);
            this.flowLayoutPanel1.Controls.Add(this.tableLayoutPanel2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // lProtocolCaption
            // 
            resources.ApplyResources(this.lProtocolCaption, "lProtocolCaption");
            this.lProtocolCaption.Name = "lProtocolCaption";
            // 
            // lProtoDesc
            // 
            resources.ApplyResources(this.lProtoDesc, "lProtoDesc");
            this.lProtoDesc.Name = "lProtoDesc";
            // 
            // gbProto
            // 
            resources.ApplyResources(this.gbProto, "gbProto");
            this.gbProto.Controls.Add(this.flowLayoutPanel2);
            this.gbProto.Name = "gbProto";
            this.gbProto.TabStop = false;
            // 
            // flowLayoutPanel2
            // 
            this.flowLayoutPanel2.Controls.Add(this.rbProtoAuto);
            this.flowLayoutPanel2.Controls.Add(this.rbProtoVC);
            this.flowLayoutPanel2.Controls.Add(this.rbProtoTcp);
            resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
            this.flowLayoutPanel2.Name = "flowLayoutPanel2";
            // 
            // rbProtoAuto
            // 
            resources.ApplyResources(this.rbProtoAuto, "rbProtoAuto");
            this.rbProtoAuto.Name = "rbProtoAuto";
            this.rbProtoAuto.TabStop = true;
            this.rbProtoAuto.UseVisualStyleBackColor = true;
            // 
            // rbProtoVC
            // 
            resources.ApplyResources(this.rbProtoVC, "rbProtoVC");
            this.rbProtoVC.Name = "rbProtoVC";
            this.rbProtoVC.TabStop = true;
            this.rbProtoVC.UseVisualStyleBackColor = true;
            // 
            // rbProtoTcp
            // 
            resources.ApplyResources(this.rbProtoTcp, "rbProtoTcp");
            this.rbProtoTcp.Name = "rbProtoTcp";
            this.rbProtoTcp.TabStop = true;
            this.rbProtoTcp.UseVisualStyleBackColor = true;
            // 
            // lEventsCaption
            // 
            resources.ApplyResources(this.lEventsCaption, "lEventsCaption");
            this.lEventsCaption.Name = "lEventsCaption";
            // 
            // lEventsDesc
            // 
            resources.ApplyResources(this.lEventsDesc, "lEventsDesc");
            this.lEventsDesc.Name = "lEventsDesc";
            // 
            // gbLogEvents
            // 
            resources.ApplyResources(this.gbLogEvents, "gbLogEvents");
            this.gbLogEvents.Controls.Add(this.flowLayoutPanel3);
            this.gbLogEvents.Name = "gbLogEvents";
            this.gbLogEvents.TabStop = false;
            // 
            // flowLayoutPanel3
            // 
            this.flowLayoutPanel3.Controls.Add(this.cbLogWarn);
            this.flowLayoutPanel3.Controls.Add(this.cbLogInfo);
            resources.ApplyResources(this.flowLayoutPanel3, "flowLayoutPanel3");
            this.flowLayoutPanel3.Name = "flowLayoutPanel3";
            // 
            // cbLogWarn
            // 
            resources.ApplyResources(this.cbLogWarn, "cbLogWarn");
            this.cbLogWarn.Name = "cbLogWarn";
            this.cbLogWarn.UseVisualStyleBackColor = true;
            // 
            // cbLogInfo
            // 
            resources.ApplyResources(this.cbLogInfo, "cbLogInfo");
            this.cbLogInfo.Name = "cbLogInfo";
            this.cbLogInfo.UseVisualStyleBackColor = true;
            // 
            // lFileConfCaption
            // 
            resources.ApplyResources(this.lFileConfCaption, "lFileConfCaption");
            this.lFileConfCaption.Name = "lFileConfCaption";
            // 
            // lConfFileDesc
            // 
            resources.ApplyResources(this.lConfFileDesc, "lConfFileDesc");
            this.lConfFileDesc.Name = "lConfFileDesc";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.lUserDbPath, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.lGlobalDbDir, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtGlobalDbPath, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.txtUserDbPath, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.btnGlobalSelect, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnUserSelect, 2, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lUserDbPath
            // 
            resources.ApplyResources(this.lUserDbPath, "lUserDbPath");
            this.lUserDbPath.Name = "lUserDbPath";
            // 
            // lGlobalDbDir
            // 
            resources.ApplyResources(this.lGlobalDbDir, "lGlobalDbDir");
            this.lGlobalDbDir.Name = "lGlobalDbDir";
            // 
            // txtGlobalDbPath
            // 
            resources.ApplyResources(this.txtGlobalDbPath, "txtGlobalDbPath");
            this.txtGlobalDbPath.Name = "txtGlobalDbPath";
            // 
            // txtUserDbPath
            // 
            resources.ApplyResources(this.txtUserDbPath, "txtUserDbPath");
            this.txtUserDbPath.Name = "txtUserDbPath";
            // 
            // btnGlobalSelect
            // 
            resources.ApplyResources(this.btnGlobalSelect, "btnGlobalSelect");
            this.btnGlobalSelect.Name = "btnGlobalSelect";
            this.btnGlobalSelect.UseVisualStyleBackColor = true;
            this.btnGlobalSelect.Click += new System.EventHandler(this.btnGlobalSelect_Click);
            // 
            // btnUserSelect
            // 
            resources.ApplyResources(this.btnUserSelect, "btnUserSelect");
            this.btnUserSelect.Name = "btnUserSelect";
            this.btnUserSelect.UseVisualStyleBackColor = true;
            this.btnUserSelect.Click += new System.EventHandler(this.btnUserSelect_Click);
            // 
            // GeneralPageControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "GeneralPageControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.gbProto.ResumeLayout(false);
            this.flowLayoutPanel2.ResumeLayout(false);
            this.flowLayoutPanel2.PerformLayout();
            this.gbLogEvents.ResumeLayout(false);
            this.flowLayoutPanel3.ResumeLayout(false);
            this.flowLayoutPanel3.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

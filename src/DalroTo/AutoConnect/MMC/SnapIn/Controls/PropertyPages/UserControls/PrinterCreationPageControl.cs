/*
 * Shows a settings page with a licence-gated self-service box, two auto-create boxes and
 * chkDisableDPM. OnLoad gates the self-service controls by licence. It then copies the stored
 * DefaultPrinter value onto chkDisableDPM, and only after that attaches the handler that writes
 * the box back. The stored value is a two-element array: a rule code, which is 4 when disabled,
 * and the RestoreDefaultPrinterFromSource flags. A static flag, shared by every instance, decides
 * whether a self-service change shows an information message.
 */
using System;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data.Binding;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.MMC.CoreUI.Tools;
using DataSource = DalroTo.AutoConnect.MMC.Data.Retriever.AutoConnectSettingsDataSource;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
    public class PrinterCreationPageControl : DataBindablePageControl
    {
        /// <summary>
        /// While true, the next self-service change shows no message; cbSelfService_CheckedChanged
        /// sets it back to false after each change.
        /// </summary>
        public static bool bNotToShowPSSMsg = true;

        public override PropertyPageType PropertyPageType => PropertyPageType.PrinterCreation;

        #region ctor

        public PrinterCreationPageControl(IPropertyPageDataSource datasource)
            : base(datasource)
        {
            InitializeComponent();
        }

        #endregion

        #region events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            DataSource ds = dataSource_ as DataSource;
            // Without the licence, the self-service box is disabled and the premium notice stays
            // visible. A null data source takes the else branch, because the lifted ! keeps null
            // and null == true is false.
            if (!ds?.Globals.IsPremiumLicPresent == true)
            {
                cbSelfService.Enabled = false;
            }
            else
            {
                this.mbpPremium.Visible = false;
                this.lPremium.Visible = false;
            }

            // The handler ignores its arguments, so this call just aligns
            // chkAutoCreateReconDiscon's Enabled with the loaded state.
            chkAutoCreateLogOnLogOff_CheckedChanged(null, null);

            // Sets chkDisableDPM before its CheckedChanged handler exists, so loading the view
            // writes nothing back to the model.
            ApplyInstallOrderValues(ds);
            BindInstallOrderControlsToSource(ds);
        }

        /// <summary>
        /// A missing or non-uint value counts as 0.
        /// </summary>
        private uint RestoreDefaultPrinterFromSourceFlags => ((dataSource_ as DataSource)?.GetValue(AutoConnectWmiPropertyType.RestoreDefaultPrinterFromSource) as uint?) ?? 0u;

        private void BindInstallOrderControlsToSource(DataSource ds)
        {
            // Reads the model on every call; a missing value becomes two nulls, whose first
            // element is not a uint.
            Func<object[]> defaultPrinterSetting = () => (dataSource_ as DataSource)?.GetValue(AutoConnectWmiPropertyType.DefaultPrinter) as object[] ?? new object[2];
            // Disabling DPM stores 4 in place of the rule, so the rule stored before is kept for
            // enabling it again.
            uint ruleBeforeDisabling = 0u;
            // Stored 1 gives 1 and remembers it; after disabling, stored 4 still gives 1. If the
            // first read already sees 4 or a non-uint value, the result is 0.
            Func<uint> rule = () => (defaultPrinterSetting.Invoke())[0] is uint stored && stored != 4u ? (ruleBeforeDisabling = stored) : ruleBeforeDisabling;
            Func<bool> rbAdminDpm = () => (rule() & 1u) != 0u;
            Func<bool> rbAdminMap = () => (rule() & 2u) != 0u;

            // The rule bits are read from the model before SetValue overwrites it, so a remembered
            // rule survives disabling and enabling again.
            Action applyViewToModel = () => ds.SetValue(AutoConnectWmiPropertyType.DefaultPrinter, false, BuildInstallOrderValueFrom(chkDisableDPM.Checked, rbAdminDpm(), rbAdminMap(), RestoreDefaultPrinterFromSourceFlags));

            chkDisableDPM.CheckedChanged += (s, e) => RunIfInitialized(() => { applyViewToModel(); }); //< application of a new value
        }

        /// <summary>
        /// Changes arriving while the page is disabled are not written to the model.
        /// </summary>
        private void RunIfInitialized(Action func)
        {
            if (Enabled && func != null)
                func();
        }

        /// <summary>
        /// Disabling gives 4. Otherwise the 1 bit gives 1 and every other case gives 2, so rule 3
        /// gives 1 and rule 0 gives 2.
        /// </summary>
        private object[] BuildInstallOrderValueFrom(bool disableDpm, bool ruleDpm, bool ruleMap, uint selfServiceFlags) =>
            new object[] { disableDpm ? 4u : (ruleDpm ? 1u : (ruleMap ? 2u : 2u)), selfServiceFlags };

        private void ApplyInstallOrderValues(DataSource model)
        {
            // Only the first element is read; a missing or empty array is logged and the check box
            // keeps its designer state.
            var defaultPrinterVal = model.GetValue(AutoConnectWmiPropertyType.DefaultPrinter) as object[];
            if (defaultPrinterVal != null && defaultPrinterVal.Length > 0)
                chkDisableDPM.Checked = (uint)defaultPrinterVal[0] == 4u;
            else
                Log.Fatal($"Could not apply model to view for: {nameof(defaultPrinterVal)} = {defaultPrinterVal}");
        }

        private void chkAutoCreateLogOnLogOff_CheckedChanged(object sender, EventArgs e)
        {
            chkAutoCreateReconDiscon.Enabled = chkAutoCreateLogOnLogOff.Checked;
        }

        private void cbSelfService_CheckedChanged(object sender, EventArgs e)
        {
            var checkBox = sender as CheckBox;
            // A sender that is not a CheckBox counts as Indeterminate, which shows no message.
            var state = sender as CheckBox == null ? CheckState.Indeterminate : checkBox.CheckState;
            if (state == CheckState.Unchecked && !bNotToShowPSSMsg)
                MessageBox.Show(DalroTo.AutoConnect.MMC.SnapIn.Resources.MESSAGE_SelfServiceUncheckWarning, DalroTo.AutoConnect.MMC.SnapIn.Resources.MESSAGE_Caption_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
            if (state == CheckState.Checked && !bNotToShowPSSMsg)
                MessageBox.Show(DalroTo.AutoConnect.MMC.SnapIn.Resources.MESSAGE_SelfServiceCheckWarning, DalroTo.AutoConnect.MMC.SnapIn.Resources.MESSAGE_Caption_Info, MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Suppression covers one change only.
            bNotToShowPSSMsg = false;
        }

        /// <summary>
        /// With the box unchecked, it is checked and then unchecked, with suppression set before
        /// each step because each CheckedChanged clears the flag. The box ends unchecked, no
        /// message appears, and the flag ends false, so the user's next change shows its message.
        /// </summary>
        private void flowLayoutPanel1_Enter(object sender, EventArgs e)
        {
            if (cbSelfService.Checked)
            {
                bNotToShowPSSMsg = false;
            }
            else
            {
                bNotToShowPSSMsg = true;
                cbSelfService.Checked = true;

                bNotToShowPSSMsg = true;
                cbSelfService.Checked = false;
            }
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label lAutoDesc;
        private System.Windows.Forms.CheckBox cbSelfService;
        private System.Windows.Forms.Label lDPMDesc;
        private System.Windows.Forms.CheckBox chkDisableDPM;
        private System.Windows.Forms.CheckBox chkAutoCreateLogOnLogOff;
        private System.Windows.Forms.CheckBox chkAutoCreateReconDiscon;
        private System.Windows.Forms.Label lPspCaption;
        private System.Windows.Forms.Label lPspDesc;
        private System.Windows.Forms.Label lAutoCaption;
        private System.Windows.Forms.Label lDpmCaption;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DalroTo.MMC.CoreUI.UserControls.ModernBorderPanel mbpPremium;
        private System.Windows.Forms.Label lPremium;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the panel's Enter, the self-service box and the log-on/log-off box; chkDisableDPM
        /// gets its handler in BindInstallOrderControlsToSource instead.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterCreationPageControl));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.lPspCaption = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lPspDesc = new System.Windows.Forms.Label();
            this.mbpPremium = new DalroTo.MMC.CoreUI.UserControls.ModernBorderPanel();
            this.lPremium = new System.Windows.Forms.Label();
            this.cbSelfService = new System.Windows.Forms.CheckBox();
            this.lAutoCaption = new System.Windows.Forms.Label();
            this.lAutoDesc = new System.Windows.Forms.Label();
            this.chkAutoCreateLogOnLogOff = new System.Windows.Forms.CheckBox();
            this.chkAutoCreateReconDiscon = new System.Windows.Forms.CheckBox();
            this.lDpmCaption = new System.Windows.Forms.Label();
            this.lDPMDesc = new System.Windows.Forms.Label();
            this.chkDisableDPM = new System.Windows.Forms.CheckBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.mbpPremium.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.lPspCaption);
            this.flowLayoutPanel1.Controls.Add(this.tableLayoutPanel1);
            this.flowLayoutPanel1.Controls.Add(this.cbSelfService);
            this.flowLayoutPanel1.Controls.Add(this.lAutoCaption);
            this.flowLayoutPanel1.Controls.Add(this.lAutoDesc);
            this.flowLayoutPanel1.Controls.Add(this.chkAutoCreateLogOnLogOff);
            this.flowLayoutPanel1.Controls.Add(this.chkAutoCreateReconDiscon);
            this.flowLayoutPanel1.Controls.Add(this.lDpmCaption);
            this.flowLayoutPanel1.Controls.Add(this.lDPMDesc);
            this.flowLayoutPanel1.Controls.Add(this.chkDisableDPM);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Enter += new System.EventHandler(this.flowLayoutPanel1_Enter);
            // 
            // lPspCaption
            // 
            resources.ApplyResources(this.lPspCaption, "lPspCaption");
            this.lPspCaption.Name = "lPspCaption";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lPspDesc, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.mbpPremium, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lPspDesc
            // 
            resources.ApplyResources(this.lPspDesc, "lPspDesc");
            this.lPspDesc.Name = "lPspDesc";
            // 
            // mbpPremium
            // 
            resources.ApplyResources(this.mbpPremium, "mbpPremium");
            this.mbpPremium.BackColor = System.Drawing.Color.LightGray;
            this.mbpPremium.Controls.Add(this.lPremium);
            this.mbpPremium.DrawModernBorder = true;
            this.mbpPremium.Name = "mbpPremium";
            // 
            // lPremium
            // 
            resources.ApplyResources(this.lPremium, "lPremium");
            this.lPremium.Name = "lPremium";
            // 
            // cbSelfService
            // 
            resources.ApplyResources(this.cbSelfService, "cbSelfService");
            this.cbSelfService.Name = "cbSelfService";
            this.cbSelfService.UseVisualStyleBackColor = true;
            this.cbSelfService.CheckedChanged += new System.EventHandler(this.cbSelfService_CheckedChanged);
            // 
            // lAutoCaption
            // 
            resources.ApplyResources(this.lAutoCaption, "lAutoCaption");
            this.lAutoCaption.Name = "lAutoCaption";
            // 
            // lAutoDesc
            // 
            resources.ApplyResources(this.lAutoDesc, "lAutoDesc");
            this.lAutoDesc.Name = "lAutoDesc";
            // 
            // chkAutoCreateLogOnLogOff
            // 
            resources.ApplyResources(this.chkAutoCreateLogOnLogOff, "chkAutoCreateLogOnLogOff");
            this.chkAutoCreateLogOnLogOff.Name = "chkAutoCreateLogOnLogOff";
            this.chkAutoCreateLogOnLogOff.UseVisualStyleBackColor = true;
            this.chkAutoCreateLogOnLogOff.CheckedChanged += new System.EventHandler(this.chkAutoCreateLogOnLogOff_CheckedChanged);
            // 
            // chkAutoCreateReconDiscon
            // 
            resources.ApplyResources(this.chkAutoCreateReconDiscon, "chkAutoCreateReconDiscon");
            this.chkAutoCreateReconDiscon.Name = "chkAutoCreateReconDiscon";
            this.chkAutoCreateReconDiscon.UseVisualStyleBackColor = true;
            // 
            // lDpmCaption
            // 
            resources.ApplyResources(this.lDpmCaption, "lDpmCaption");
            this.lDpmCaption.Name = "lDpmCaption";
            // 
            // lDPMDesc
            // 
            resources.ApplyResources(this.lDPMDesc, "lDPMDesc");
            this.lDPMDesc.Name = "lDPMDesc";
            // 
            // chkDisableDPM
            // 
            resources.ApplyResources(this.chkDisableDPM, "chkDisableDPM");
            this.chkDisableDPM.Name = "chkDisableDPM";
            this.chkDisableDPM.UseVisualStyleBackColor = true;
            // 
            // PrinterCreationPageControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.flowLayoutPanel1);
            this.Name = "PrinterCreationPageControl";
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.mbpPremium.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

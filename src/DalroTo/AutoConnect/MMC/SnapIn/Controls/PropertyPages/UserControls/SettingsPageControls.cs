using System.Windows.Forms;
using DalroTo.MMC.CoreUI.UserControls.Constants;

namespace DalroTo.AutoConnect.MMC.SnapIn.Controls.PropertyPages.UserControls
{
    /// <summary>
    /// A page of plain settings controls, one below the other; each control's name (after its
    /// lower-case prefix) is the one the settings' WmiControlMapping names, and its text the
    /// display name of the setting.
    /// </summary>
    public abstract class SettingsPageControl : DataBindablePageControl
    {
        private readonly FlowLayoutPanel panel_ = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };

        protected SettingsPageControl(IPropertyPageDataSource dataSource)
            : base(dataSource)
        {
            Font = MappingGridViewConstants.DefaultFont;
            Controls.Add(panel_);
        }

        protected void AddCaption(string text) => panel_.Controls.Add(new Label { Text = text, AutoSize = true, Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold), Margin = new Padding(3, 10, 3, 3) });

        /// <summary>Radio buttons that belong together, in a group of their own.</summary>
        protected void AddChoices(params RadioButton[] choices)
        {
            var group = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
            foreach (RadioButton choice in choices)
            {
                choice.AutoSize = true;
                group.Controls.Add(choice);
            }
            panel_.Controls.Add(group);
        }

        protected void AddControl(Control control, string label = null)
        {
            if (label != null)
                panel_.Controls.Add(new Label { Text = label, AutoSize = true });
            if (control is CheckBox)
                control.AutoSize = true;
            panel_.Controls.Add(control);
        }

        protected static string DisplayName(Data.Binding.AutoConnectWmiPropertyType setting) => Types.Helpers.GetDisplayName(setting);
    }

    /// <summary>Whether AutoConnect sets the default printer, and by which rule.</summary>
    public class DefaultPrinterPageControl : SettingsPageControl
    {
        private readonly RadioButton rbRuleAdmin_ = new RadioButton { Name = "rbRuleAdmin", Text = Data.Resources.ResourceManager.GetString("VALUE_DefaultPrinter_ClientPreference") };
        private readonly RadioButton rbRuleAdminMap_ = new RadioButton { Name = "rbRuleAdminMap", Text = Data.Resources.ResourceManager.GetString("VALUE_DefaultPrinter_MAPPreference") };
        private RadioButton ruleShown_;

        public override PropertyPageType PropertyPageType => PropertyPageType.DefaultPrinter;

        public DefaultPrinterPageControl(IPropertyPageDataSource dataSource)
            : base(dataSource)
        {
            AddCaption(DisplayName(Data.Binding.AutoConnectWmiPropertyType.AutoConnectDefaultPrinter));
            AddChoices(new RadioButton { Name = "rbDefaultYes", Text = Data.Resources.ResourceManager.GetString("VALUE_Yes") },
                new RadioButton { Name = "rbDefaultNo", Text = Data.Resources.ResourceManager.GetString("VALUE_No") });
            AddCaption(DisplayName(Data.Binding.AutoConnectWmiPropertyType.DefaultPrinter));
            AddChoices(rbRuleAdmin_, rbRuleAdminMap_);
            AddControl(new CheckBox { Name = "cbRuleUserDb", Text = Data.Resources.ResourceManager.GetString("VALUE_DefaultPrinter_UserDbPreference") });
            AddCaption(DisplayName(Data.Binding.AutoConnectWmiPropertyType.AutoSaveUserBasedSettings));
            AddControl(new CheckBox { Name = "cbAutoSaveUserSettings", Text = DisplayName(Data.Binding.AutoConnectWmiPropertyType.AutoSaveUserBasedSettings) });
            AddControl(new CheckBox { Name = "cbRestoreSettingsFromDb", Text = DisplayName(Data.Binding.AutoConnectWmiPropertyType.RestoreUserDevmode) });
        }

        private Data.Retriever.AutoConnectSettingsDataSource Settings => dataSource_ as Data.Retriever.AutoConnectSettingsDataSource;

        /// <summary>InstallOrder as it stands; 4 while DPM is disabled, which a map rule keeps.</summary>
        private uint CurrentOrder => System.Convert.ToUInt32(Settings?.GetValue(Data.Binding.AutoConnectWmiPropertyType.AddPrintersFrom) ?? 0u);

        /// <summary>
        /// The rule is the order of InstallOrder, which the mappings leave to the page (Action = 0):
        /// 1 takes the client's default printer, 2 and 4 (no DPM) that of Map additional printers.
        /// </summary>
        protected override void OnDataBound()
        {
            base.OnDataBound();
            uint order = CurrentOrder;
            ruleShown_ = order == 1u ? rbRuleAdmin_ : order == 2u || order == 4u ? rbRuleAdminMap_ : null;
            if (ruleShown_ != null)
                ruleShown_.Checked = true;
        }

        /// <summary>A rule the user chose is written; one left as shown keeps what the Printer creation page sets.</summary>
        public override void ApplyChangesToDataSource()
        {
            RadioButton chosen = rbRuleAdmin_.Checked ? rbRuleAdmin_ : rbRuleAdminMap_.Checked ? rbRuleAdminMap_ : null;
            if (chosen != null && chosen != ruleShown_)
                Settings?.SetValue(Data.Binding.AutoConnectWmiPropertyType.AddPrintersFrom, false, chosen == rbRuleAdmin_ ? 1u : CurrentOrder == 4u ? 4u : 2u);
            ruleShown_ = chosen;
            base.ApplyChangesToDataSource();
        }
    }

    /// <summary>How created printers are named, who may manage them and what they take from the client.</summary>
    public class PrinterNamingPageControl : SettingsPageControl
    {
        public override PropertyPageType PropertyPageType => PropertyPageType.Printers;

        public PrinterNamingPageControl(IPropertyPageDataSource dataSource)
            : base(dataSource)
        {
            AddCaption(DisplayName(Data.Binding.AutoConnectWmiPropertyType.PrinterNameContains));
            // The fallback scheme first: the values are applied in this order, so a specific scheme it overlaps wins.
            AddChoices(new RadioButton { Name = "rbNameIpOrName", Text = $"{Data.Resources.ResourceManager.GetString("VALUE_PrinterNameContains_ClientIPAddress")} / {Data.Resources.ResourceManager.GetString("VALUE_PrinterNameContains_ClientName")}" },
                new RadioButton { Name = "rbNameClient", Text = Data.Resources.ResourceManager.GetString("VALUE_PrinterNameContains_ClientName") },
                new RadioButton { Name = "rbNameIP", Text = Data.Resources.ResourceManager.GetString("VALUE_PrinterNameContains_ClientIPAddress") },
                new RadioButton { Name = "rbNameSessionId", Text = Data.Resources.ResourceManager.GetString("VALUE_PrinterNameContains_SessionId") });
            AddCaption(DisplayName(Data.Binding.AutoConnectWmiPropertyType.UserAccessRights));
            AddChoices(new RadioButton { Name = "rbRightsDoc", Text = Data.Resources.ResourceManager.GetString("VALUE_PrinterAccessRigths_Document") },
                new RadioButton { Name = "rbRightsDocAndPrn", Text = Data.Resources.ResourceManager.GetString("VALUE_PrinterAccessRigths_PrinterAndDocument") });
            AddCaption(DisplayName(Data.Binding.AutoConnectWmiPropertyType.InheritClientPrinterSettings));
            AddControl(new CheckBox { Name = "cbInherit", Text = DisplayName(Data.Binding.AutoConnectWmiPropertyType.InheritClientPrinterSettings) });
            AddControl(new CheckBox { Name = "cbCommentsAndLoc", Text = DisplayName(Data.Binding.AutoConnectWmiPropertyType.ShowClientPrnComment) });
        }
    }

    /// <summary>When a print server counts as failed, and whether printers are then remapped.</summary>
    public class HighAvailabilityPageControl : SettingsPageControl
    {
        public override PropertyPageType PropertyPageType => PropertyPageType.HighAvailability;

        public HighAvailabilityPageControl(IPropertyPageDataSource dataSource)
            : base(dataSource)
        {
            AddControl(new NumericUpDown { Name = "numMaxAllowedFailedMappings", Maximum = 1000 }, DisplayName(Data.Binding.AutoConnectWmiPropertyType.HighAvailFailThreshold));
            AddControl(new NumericUpDown { Name = "numFailDetectTimeOut", Maximum = 3600 }, DisplayName(Data.Binding.AutoConnectWmiPropertyType.HighAvailFailDetectTimeOut));
            AddControl(new CheckBox { Name = "cbAutoReconnPrnSrv", Text = DisplayName(Data.Binding.AutoConnectWmiPropertyType.HighAvailAutoRemapOnFailure) });
        }
    }
}

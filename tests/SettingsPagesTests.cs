/*
 * Opens the service settings property sheet through the CONTEXT_Settings_Edit action, changes its
 * controls and checks what reaches the server's settings XML. Pages load their values after
 * opening, so each test waits for known starting values before changing anything. The file is read
 * as text and searched for whole property lines built by Property. The last test calls the value
 * translator directly, without the sheet.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data.Binding;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using MmcConsole;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J06: the service settings on the property sheet's pages.</summary>
	public class SettingsPagesTests : StandInTest
	{
		/// <summary>
		/// This is PRINTSRV01's settings file, which the sheet reads and writes.
		/// </summary>
		private string Settings => Path.Combine(Root, "PRINTSRV01", "wmi", "root", "DalroTo", "TPAutoConnSvc.xml");

		/// <summary>
		/// The control is found by name anywhere in the sheet's nested controls; a missing or
		/// repeated name fails the test.
		/// </summary>
		private static T Control<T>(Form sheet, string name) where T : Control =>
			sheet.ControlsRecursive().OfType<T>().Single(c => c.Name == name);

		private string SettingsBeingWritten()
		{
			// The sheet may be writing the file at the moment of reading; an IOException counts as
			// empty text, so the surrounding wait tries again.
			try { return File.ReadAllText(Settings); }
			catch (IOException) { return string.Empty; }
		}

		/// <summary>
		/// The text matches a line as the file stores it; Property("MaxAllowedFailedMappings", 4u)
		/// gives &lt;property name="MaxAllowedFailedMappings"
		/// type="System.UInt32"&gt;4&lt;/property&gt;.
		/// </summary>
		private static string Property(string name, object value) => $"<property name=\"{name}\" type=\"{value.GetType()}\">{value}</property>";

		[Fact]
		public void WritesTheChangesOfEveryTabOnOkAndReadsThemBack()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				host.RunAction("CONTEXT_Settings_Edit");
				// The sheet the action just opened is taken as the last open PropertySheet.
				var sheet = Application.OpenForms.OfType<PropertySheet>().Last();
				var threshold = Control<NumericUpDown>(sheet, "numMaxAllowedFailedMappings");
				// Changing values before the pages have loaded would be overwritten by the load,
				// so the test waits for the stored threshold 3 and the selected rule.
				WaitFor(() => threshold.Value == 3 && Control<RadioButton>(sheet, "rbRuleAdmin").Checked);
				Control<RadioButton>(sheet, "rbProtoTcp").PerformClick();
				// One step up moves the threshold from 3 to 4.
				threshold.UpButton();
				Control<RadioButton>(sheet, "rbNameIP").PerformClick();
				Control<RadioButton>(sheet, "rbRuleAdminMap").PerformClick();
				Click(Control<CheckBox>(sheet, "cbRuleUserDb"));
				var tabs = sheet.ControlsRecursive().OfType<TabControl>().Single();
				// OK is pressed with the third tab selected, so changes on the other tabs must be
				// committed as well.
				tabs.SelectedIndex = 2;
				Assert.True(sheet.OK());
				Assert.False(sheet.Visible);
				// The pump gives the commit time to write the file before the message check.
				Pump(500);
				Assert.Empty(dialogs.Messages);

				host.RunAction("CONTEXT_Settings_Edit");
				sheet = Application.OpenForms.OfType<PropertySheet>().Last();
				WaitFor(() => Control<NumericUpDown>(sheet, "numMaxAllowedFailedMappings").Value == 4 && Control<RadioButton>(sheet, "rbRuleAdminMap").Checked);
				// The pump lets the remaining controls load before the scheme's radio button is
				// checked.
				Pump(300);
				// the chosen scheme, not the fallback that also matches it
				Assert.True(Control<RadioButton>(sheet, "rbNameIP").Checked);
				sheet.Cancel();
			}
			string settings = File.ReadAllText(Settings);
			// rbProtoTcp maps to Protocol TCPIP, and the threshold step maps to
			// MaxAllowedFailedMappings 4; each expected line must appear in the file once the host
			// is gone.
			foreach (var value in new[] { Property("Protocol", "TCPIP"), Property("MaxAllowedFailedMappings", 4u), Property("ConnectToClient", "ClientAddress"),
				Property("InstallOrder", 2u), Property("StoreUserSessionSettings", 5u), Property("PrinterProperties", 1u), Property("CommentMode", 2u) })
				Assert.Contains(value, settings);
		}

		[Fact]
		public void KeepsTheDefaultPrinterRuleWhenDpmIsDisabledAndEnabledAgain()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				host.RunAction("CONTEXT_Settings_Edit");
				var sheet = Application.OpenForms.OfType<PropertySheet>().Last();
				WaitFor(() => Control<RadioButton>(sheet, "rbRuleAdmin").Checked);
				Click(Control<CheckBox>(sheet, "chkDisableDPM"));
				// Disabling and then enabling DPM again must leave InstallOrder at its starting
				// value 1.
				Click(Control<CheckBox>(sheet, "chkDisableDPM"));
				Assert.True(sheet.OK());
				Pump(500);
			}
			Assert.Contains(Property("InstallOrder", 1u), File.ReadAllText(Settings));
		}

		[Fact]
		public void ApplyWritesTheChangesOfTwoTabs()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				host.RunAction("CONTEXT_Settings_Edit");
				var sheet = Application.OpenForms.OfType<PropertySheet>().Last();
				var threshold = Control<NumericUpDown>(sheet, "numMaxAllowedFailedMappings");
				WaitFor(() => threshold.Value == 3);
				threshold.UpButton();
				// Changes on two pages are combined, so Apply has to write them into one file.
				Click(Control<CheckBox>(sheet, "cbAutoReconnPrnSrv"));
				Control<RadioButton>(sheet, "rbNameIP").PerformClick();
				sheet.ControlsRecursive().OfType<Button>().Single(b => b.Text == "Apply").PerformClick();
				// both pages' commits run at once; the one written last holds both tabs
				WaitFor(() => new[] { Property("ConnectToClient", "ClientAddress"), Property("MaxAllowedFailedMappings", 4u), Property("AutoRemappingEnabled", 0u) }
					.All(SettingsBeingWritten().Contains));
				sheet.Cancel();
			}
		}

		[Fact]
		public void LocksAPolicySettingAndTheUnlicensedSelfService()
		{
			// The policy key sets Protocol and the threshold, so the controls for both are
			// expected to be locked.
			using (var policy = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Policies\DalroTo\TPAutoConnect"))
			{
				policy.SetValue("Protocol", "VC");
				policy.SetValue("MaxAllowedFailedMappings", 2, Microsoft.Win32.RegistryValueKind.DWord);
			}
			try
			{
				using (var host = StartServerExtension("PRINTSRV01"))
				{
					Select(host, "AutoConnect");
					host.RunAction("CONTEXT_Settings_Edit");
					var sheet = Application.OpenForms.OfType<PropertySheet>().Last();
					var tcp = Control<RadioButton>(sheet, "rbProtoTcp");
					var threshold = Control<NumericUpDown>(sheet, "numMaxAllowedFailedMappings");
					WaitFor(() => !tcp.Enabled && !threshold.Enabled);
					// cbLogWarn has no policy value and stays enabled, while cbSelfService is
					// locked because of the licence.
					Assert.True(Control<CheckBox>(sheet, "cbLogWarn").Enabled);
					Assert.False(Control<CheckBox>(sheet, "cbSelfService").Enabled, "selfservice");
					sheet.Cancel();
				}
			}
			finally
			{
				// The policy key is removed even when an assertion fails, so it cannot lock
				// controls in later tests.
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Policies\DalroTo", false);
			}
		}

		/// <summary>
		/// Reads the mapping attributes of type T attached to the enum value.
		/// </summary>
		private static System.Collections.Generic.IEnumerable<T> Mappings<T>(AutoConnectWmiPropertyType prop) => prop.AllOfType<T>();

		[Fact]
		public void TranslatesBetweenWmiValuesAndControls()
		{
			var protocol = Mappings<WmiControlMappingAttribute>(AutoConnectWmiPropertyType.Protocol).ToList();
			// For the stored value TCPIP, ProtoTcp reads as checked, while ProtoVC gets null
			// rather than false.
			Assert.Equal(true, WmiValueTranslator.TranslateToControlValue(protocol, "ProtoTcp", "TCPIP"));
			Assert.Null(WmiValueTranslator.TranslateToControlValue(protocol, "ProtoVC", "TCPIP"));
			// Checking ProtoVC while the stored value is TCPIP turns into the stored value "VC".
			Assert.Equal("VC", WmiValueTranslator.TranslateControlValueToWmiValue(protocol, "Protocol", "ProtoVC", true, "TCPIP"));

			var level = Mappings<WmiStringMappingAttribute>(AutoConnectWmiPropertyType.Events).ToList();
			// Level 7 sets bits 1, 2 and 4, and each adds its name, while level 1 gives only
			// "Errors".
			Assert.Equal("Errors, Warnings, Information", WmiValueTranslator.TranslateToHumanReadable(level, 7u));
			Assert.Equal("Errors", WmiValueTranslator.TranslateToHumanReadable(level, 1u));
			// The string "TCP" comes back as "TCP".
			Assert.Equal("TCP", WmiValueTranslator.TranslateToHumanReadable(Mappings<WmiStringMappingAttribute>(AutoConnectWmiPropertyType.Protocol), "TCP"));
			// a bitmask that does not match passes on to the next mapping
			Assert.Equal("No", WmiValueTranslator.TranslateToHumanReadable(Mappings<WmiStringMappingAttribute>(AutoConnectWmiPropertyType.RestoreUserDevmode), 4u));
			// the user database chooses the default printer only where its bit 1 is set
			Assert.Equal("3,2", WmiValueTranslator.TranslateToHumanReadable(Mappings<WmiStringMappingAttribute>(AutoConnectWmiPropertyType.DefaultPrinter), "3,2"));
		}
	}
}

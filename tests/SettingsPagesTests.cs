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
		private string Settings => Path.Combine(Root, "PRINTSRV01", "wmi", "root", "DalroTo", "TPAutoConnSvc.xml");

		private static T Control<T>(Form sheet, string name) where T : Control =>
			sheet.ControlsRecursive().OfType<T>().Single(c => c.Name == name);

		[Fact]
		public void ShowsTheServiceSettingsAndWritesAChangeOnOk()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				host.RunAction("CONTEXT_Settings_Edit");
				var sheet = Application.OpenForms.OfType<PropertySheet>().Last();
				var auto = Control<RadioButton>(sheet, "rbProtoAuto");
				WaitFor(() => auto.Checked);
				Control<RadioButton>(sheet, "rbProtoTcp").Checked = true;
				Assert.True(sheet.OK());
				// The General page may tell, after the sheet closed, that a new database path needs a
				// restart; it is answered here rather than left open for later tests.
				Pump(500);
			}
			Assert.Contains("<property name=\"Protocol\" type=\"System.String\">TCPIP</property>", File.ReadAllText(Settings));
		}

		[Fact]
		public void LocksAPolicySettingAndTheUnlicensedSelfService()
		{
			using (var policy = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Policies\DalroTo\TPAutoConnect"))
				policy.SetValue("Protocol", "VC");
			try
			{
				using (var host = StartServerExtension("PRINTSRV01"))
				{
					Select(host, "AutoConnect");
					host.RunAction("CONTEXT_Settings_Edit");
					var sheet = Application.OpenForms.OfType<PropertySheet>().Last();
					var tcp = Control<RadioButton>(sheet, "rbProtoTcp");
					WaitFor(() => !tcp.Enabled);
					Assert.True(Control<CheckBox>(sheet, "cbLogWarn").Enabled);
					Assert.False(Control<CheckBox>(sheet, "cbSelfService").Enabled, "selfservice");
					sheet.Cancel();
				}
			}
			finally
			{
				Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\Policies\DalroTo", false);
			}
		}

		private static System.Collections.Generic.IEnumerable<T> Mappings<T>(AutoConnectWmiPropertyType prop) => prop.AllOfType<T>();

		[Fact]
		public void TranslatesBetweenWmiValuesAndControls()
		{
			var protocol = Mappings<WmiControlMappingAttribute>(AutoConnectWmiPropertyType.Protocol).ToList();
			Assert.Equal(true, WmiValueTranslator.TranslateToControlValue(protocol, "ProtoTcp", "TCPIP"));
			Assert.Null(WmiValueTranslator.TranslateToControlValue(protocol, "ProtoVC", "TCPIP"));
			Assert.Equal("VC", WmiValueTranslator.TranslateControlValueToWmiValue(protocol, "Protocol", "ProtoVC", true, "TCPIP"));

			var level = Mappings<WmiStringMappingAttribute>(AutoConnectWmiPropertyType.Events).ToList();
			Assert.Equal("Errors, Warnings, Information", WmiValueTranslator.TranslateToHumanReadable(level, 7u));
			Assert.Equal("Errors", WmiValueTranslator.TranslateToHumanReadable(level, 1u));
			Assert.Equal("TCP", WmiValueTranslator.TranslateToHumanReadable(Mappings<WmiStringMappingAttribute>(AutoConnectWmiPropertyType.Protocol), "TCP"));
		}
	}
}

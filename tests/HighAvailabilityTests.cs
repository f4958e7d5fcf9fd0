using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J23, J26: the HA server groups, the live status of their servers and remapping.</summary>
	public class HighAvailabilityTests : StandInTest
	{
		[Fact]
		public void ShowsTheLiveStatusOfEachServer()
		{
			string live = Path.Combine(Root, "PRINTSRV02", "wmi", "root", "DalroTo", "DalroToServerGlobalExtension.xml");
			File.WriteAllText(live, File.ReadAllText(live).Replace("\"Status\" type=\"System.Int32\">0<", "\"Status\" type=\"System.Int32\">2<"));
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var grid = Grids(Select(host, "High availability")).Single(g => g.Name == "PrintCluster");
				WaitFor(() => Rows(grid).Cast<ServerAddress>().Select(s => (ServerStatus)s.Status).SequenceEqual(new[] { ServerStatus.Ok, ServerStatus.Failed }));
			}
		}

		[Fact]
		public void RemapsEachConnectedPeerOnceAndLogsAFailingOne()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var view = Select(host, "High availability");
				view.ControlsRecursive().OfType<Button>().Single(b => b.Name == @"button_PrintCluster\{99EA1AA3-BCB9-4AA6-A49B-EE556F3BD409}").PerformClick();
				string calls = Path.Combine(Root, "TSHOST01", "calls.log");
				WaitFor(() => File.Exists(calls));
				Pump(500);
				Assert.Equal(new[] { "RestartSessionTPACs strPrintServerName=PRINTSRV01 fPreDeleteNetworkPrinter=True" }, File.ReadAllLines(calls));
				Assert.Contains(new System.Diagnostics.EventLog("Application").Entries.Cast<System.Diagnostics.EventLogEntry>(),
					e => e.Source == "QUAVINIX" && e.Message.Contains("TSHOST02"));
			}
		}
	}
}

using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J23, J25, J26: the HA server groups, the live status of their servers and remapping.</summary>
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

		[Fact]
		public void PushesMaintenanceToTheServersOfTheGroup()
		{
			string live = Path.Combine(Root, "PRINTSRV02", "wmi", "root", "DalroTo", "DalroToServerGlobalExtension.xml");
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var grid = Grids(Select(host, "High availability")).Single(g => g.Name == "PrintCluster");
				WaitFor(() => Rows(grid).Any());
				grid.ClearSelection();
				grid.Rows[1].Cells[1].Selected = true;
				// The console sets the menu's source control when it pops up on the grid.
				typeof(ContextMenu).GetField("src_control", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(grid.ContextMenu, grid);
				var statusMenu = grid.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.MenuItems.Count == 2);
				statusMenu.MenuItems[1].PerformClick();
				WaitFor(() => File.ReadAllText(live).Contains("\"Status\" type=\"System.Int32\">3<"));
			}
		}

		[Fact]
		public void RefusesCreatingAndCopyingGroupsWithoutTheLicence()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var view = Select(host, "High availability");
				Assert.False(view.ControlsRecursive().OfType<Button>().Single(b => b.Name == "btnAddGroup").Enabled);
				Assert.False(view.ControlsRecursive().OfType<Button>().Single(b => b.Name == @"button_PrintCluster\{B52E3E2A-A3D4-401B-AFAF-5050845EDC73}").Enabled);
				Assert.Equal(1, Grids(view).Single(g => g.Name == "PrintCluster").GreyOutStartingLine);
			}
		}
	}
}

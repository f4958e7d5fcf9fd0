using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;
using MmcConsole;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J23, J25, J26: the HA server groups, the live status of their servers and remapping.</summary>
	public class HighAvailabilityTests : StandInTest
	{
		[Fact]
		public void ShowsTheLiveStatusOfEachServer()
		{
			// PRINTSRV02's file is changed before the host starts, so the first read already sees
			// the staged values: status 0 becomes 2 and the failure reason 4 becomes 2.
			string live = Path.Combine(Root, "PRINTSRV02", "wmi", "root", "DalroTo", "DalroToServerGlobalExtension.xml");
			File.WriteAllText(live, File.ReadAllText(live).Replace("\"Status\" type=\"System.Int32\">0<", "\"Status\" type=\"System.Int32\">2<")
				.Replace("\"FailedStatusReason\" type=\"System.Int32\">4<", "\"FailedStatusReason\" type=\"System.Int32\">2<"));
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				// Single fails the test if the view holds no grid, or more than one grid, named
				// PrintCluster.
				var grid = Grids(Select(host, "High availability")).Single(g => g.Name == "PrintCluster");
				// The rows are checked in grid order, Ok then Failed, so Last below is the failed
				// server's row.
				WaitFor(() => Rows(grid).Cast<ServerAddress>().Select(s => (ServerStatus)s.Status).SequenceEqual(new[] { ServerStatus.Ok, ServerStatus.Failed }));
				// the reason of the failure is the server's own, here its clients' vote
				Assert.Equal(FailReason.ClientVoting, (FailReason)Rows(grid).Cast<ServerAddress>().Last().FailedStatusReason);
			}
		}

		[Fact]
		public void RemapsEachConnectedPeerOnceAndLogsAFailingOne()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var view = Select(host, "High availability");
				// The button's name joins the group name and an identifier after a backslash; a
				// renamed group or a changed identifier makes Single fail.
				view.ControlsRecursive().OfType<Button>().Single(b => b.Name == @"button_PrintCluster\{99EA1AA3-BCB9-4AA6-A49B-EE556F3BD409}").PerformClick();
				// TSHOST01's calls.log is where each remap call reaching that host is recorded.
				string calls = Path.Combine(Root, "TSHOST01", "calls.log");
				WaitFor(() => File.Exists(calls));
				// Pumping after the file appears gives a repeated call time to land before the
				// exact one-line check, which proves the peer was remapped once.
				Pump(500);
				Assert.Equal(new[] { "RestartSessionTPACs strPrintServerName=PRINTSRV01 fPreDeleteNetworkPrinter=True" }, File.ReadAllLines(calls));
				// The failing peer shows up only as an Application log entry whose message names
				// TSHOST02.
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
				// ChooseMaintenance clicks row 1, which exists only once the grid has been filled.
				WaitFor(() => Rows(grid).Any());
				ChooseMaintenance(grid, 1);
				// The wait ends once PRINTSRV02's stored status reads 3.
				WaitFor(() => File.ReadAllText(live).Contains("\"Status\" type=\"System.Int32\">3<"));
			}
			// Swapping the server name in the path reads PRINTSRV01's file, which still holds 0,
			// so only the chosen row's server was changed.
			Assert.Contains("\"Status\" type=\"System.Int32\">0<", File.ReadAllText(live.Replace("PRINTSRV02", "PRINTSRV01")));
		}

		/// <summary>A click on a server's row, and on Maintenance in the status submenu of the grid's context menu.</summary>
		private static void ChooseMaintenance(DataGridView grid, int row)
		{
			// The row's cell is clicked first, so the row is selected before the menu item acts on
			// it.
			ClickCell(grid, row, 1);
			// The console sets the menu's source control when it pops up on the grid.
			typeof(ContextMenu).GetField("src_control", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(grid.ContextMenu, grid);
			// The status submenu is found as the only item with exactly two subitems, and its
			// second entry is taken as Maintenance; another two-entry submenu would break this
			// lookup.
			grid.ContextMenu.MenuItems.Cast<MenuItem>().Single(m => m.MenuItems.Count == 2).MenuItems[1].PerformClick();
		}

		/// <summary>Edit group on PrintCluster, the comment "Main hall", OK; returns once the node holds the change.</summary>
		private static void EditPrintClusterComment(Dialogs dialogs, ConsoleHost host, Control view)
		{
			// The handler is set before the click, so it is in place when the edit form opens; it
			// fills the Comment box and presses OK.
			dialogs.OnForm = form =>
			{
				form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Comment").Text = "Main hall";
				form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
			};
			view.ControlsRecursive().OfType<CollapsibleDataView>().Single(c => c.Name == "PrintCluster").Buttons.First(b => b.Text == "Edit group").PerformClick();
			// The helper returns only once the main node's data is marked Dirty, that is, once the
			// edit has reached the node.
			WaitFor(() => Node<DalroTo.AutoConnect.MMC.MainNode>(host).DataGetter.Dirty);
		}

		[Fact]
		public void SendsAFailedStatusNoMoreOnTheNextSave()
		{
			// Removing PRINTSRV02's whole folder leaves nothing to read for that server, so its
			// row is expected to turn Failed.
			Directory.Delete(Path.Combine(Root, "PRINTSRV02"), true);
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var view = Select(host, "High availability");
				var grid = Grids(view).Single(g => g.Name == "PrintCluster");
				WaitFor(() => Rows(grid).Cast<ServerAddress>().Any(s => s.Status == (int)ServerStatus.Failed));
				ChooseMaintenance(grid, 1);
				// Choosing maintenance for the failed server has to show a message before the edit
				// starts.
				WaitFor(() => dialogs.Messages.Any());
				EditPrintClusterComment(dialogs, host, view);
				Pump(500);
				// Messages starting "This server group" are left out; exactly one send failure may
				// remain, so the later save must not try PRINTSRV02 again.
				Assert.Equal(new[] { "Could not send the configuration to PRINTSRV02." }, dialogs.Messages.Where(m => !m.StartsWith("This server group")));
			}
		}

		[Fact]
		public void KeepsTheEditOfAnExistingGroupOnPublish()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var view = Select(host, "High availability");
				EditPrintClusterComment(dialogs, host, view);
				Publish(host.View.Control);
			}
			// The published database is read after the host is gone; Single fails if the edit
			// produced a second group instead of changing the existing one.
			Assert.Equal("Main hall", DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(File.ReadAllText(DatabaseFile)).ServerAddressList.Single().Comment);
		}

		[Fact]
		public void RefusesCreatingAndCopyingGroupsWithoutTheLicence()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var view = Select(host, "High availability");
				Assert.False(view.ControlsRecursive().OfType<Button>().Single(b => b.Name == "btnAddGroup").Enabled);
				Assert.False(view.ControlsRecursive().OfType<Button>().Single(b => b.Name == @"button_PrintCluster\{B52E3E2A-A3D4-401B-AFAF-5050845EDC73}").Enabled);
				// The PrintCluster grid's GreyOutStartingLine is expected to be 1.
				Assert.Equal(1, Grids(view).Single(g => g.Name == "PrintCluster").GreyOutStartingLine);
			}
		}
	}
}

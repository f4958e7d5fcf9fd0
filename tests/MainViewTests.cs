using System.Diagnostics;
using EventLog = System.Diagnostics.EventLog;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Tools;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J04, J05, J07, J08, J09, J10: the AutoConnect node's overview and its actions.</summary>
	public class MainViewTests : StandInTest
	{
		/// <summary>
		/// Single fails the test when the view holds no grid, or more than one grid, with the name.
		/// </summary>
		private static AutoConnectMappingGridView Grid(Control view, string name) => Grids(view).Single(g => g.Name == name);

		/// <summary>An entry as the service writes it: two header bytes, then the deflated CSV of the client and its printers.</summary>
		private static void WriteServiceEvent(string csv)
		{
			// CreateEventSource throws for a source that already exists, so it runs only on the
			// first call.
			if (!EventLog.SourceExists("DalroTo AutoConnect"))
				EventLog.CreateEventSource("DalroTo AutoConnect", "DalroTo Diagnostics");
			var data = new MemoryStream();
			// The two header bytes are written ahead of the deflate output; DeflateStream writes
			// raw deflate data with no header of its own.
			data.Write(new byte[] { 0x78, 0x9C }, 0, 2);
			// leaveOpen is true, so data stays usable for ToArray after the deflate stream is
			// disposed, and disposing flushes the last compressed block.
			using (var deflate = new DeflateStream(data, CompressionMode.Compress, true))
				deflate.Write(Encoding.UTF8.GetBytes(csv), 0, Encoding.UTF8.GetByteCount(csv));
			// The compressed bytes travel as the entry's raw data, with event ID 100 and category
			// 0.
			EventLog.WriteEntry("DalroTo AutoConnect", "Printers connected", EventLogEntryType.Information, 100, 0, data.ToArray());
		}

		public MainViewTests()
		{
			// The first line gives the client's name and address, and each further line one
			// printer; here CLIENT7 gets one printer, HP-Office.
			WriteServiceEvent("0,CLIENT7,10.0.0.77\n0,1,PRINTSRV01,HP-Office,x,y,RDP,1\n");
		}

		[Fact]
		public void ShowsTheEventsTemplatesAndSettingsOfTheServer()
		{
			// a printer line whose quote is never closed costs only that line
			WriteServiceEvent("0,CLIENT9,10.0.0.79\n0,1,PRINTSRV01,\"HP-Office,x,y,RDP,1\n");
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "AutoConnect");
				var events = Rows(Grid(view, "Events")).Cast<DalroTo.AutoConnect.MMC.Data.EventLog>().ToList();
				Assert.Contains(events, e => e.ClientName == "CLIENT7" && e.ClientIP == "10.0.0.77" && e.Printers.Count == 1);
				// A line whose quote is never closed still lets its event be listed; CLIENT9 only
				// loses its printer and shows zero printers.
				Assert.Contains(events, e => e.ClientName == "CLIENT9" && e.Printers.Count == 0);
				// The names are sorted because the grid's own order is not part of the check.
				Assert.Equal(new[] { "Color", "Plain" }, Rows(Grid(view, "Templates")).Cast<PrinterTemplate>().Select(t => t.Name).OrderBy(n => n));
				var settings = view.ControlsRecursive().OfType<ListView>().Single(l => l.Name == "SettingsPreview");
				WaitFor(() => settings.Items.Count > 0);
				// a setting of two properties, ListenToWTS,ListenToWTSOnDisconnect = 1,0
				Assert.Equal("Logon / logoff", settings.Items.Cast<ListViewItem>().Single(i => i.Text == "Create and delete printers at").SubItems[1].Text);
				// Every setting must show a value: none may be empty or read like a type name, as
				// happens when an object is turned into text as is.
				Assert.DoesNotContain(settings.Items.Cast<ListViewItem>(), i => i.SubItems[1].Text == "" || i.SubItems[1].Text.Contains("System."));
				Assert.Empty(dialogs.Messages);
			}
		}

		[Fact]
		public void ShowsAnEventsPrintersAndStepsToTheNextEvent()
		{
			// This event has two printers. The expected result ties row 0 to this newer event and
			// the next event to CLIENT7's single printer.
			WriteServiceEvent("0,CLIENT8,10.0.0.78\n0,1,PRINTSRV01,Canon-Floor2,x,y,RDP,0\n0,1,PRINTSRV01,HP-Office,x,y,RDP,1\n");
			var shown = new System.Collections.Generic.List<string>();
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var events = Grid(Select(host, "AutoConnect"), "Events");
				// The same handler answers each preview: after the first printer list it presses
				// Next, and after the second it presses Close, which ends the loop.
				dialogs.OnForm = preview =>
				{
					var printers = preview.ControlsRecursive().OfType<AutoConnectMappingGridView>().Single(g => g.Name == "Printers");
					WaitFor(() => printers.DataSource != null);
					shown.Add(string.Join(",", Rows(printers).Cast<EventLogPrinter>().Select(p => p.Name)));
					preview.ControlsRecursive().OfType<Button>().Single(b => b.Name == (shown.Count == 1 ? "Next" : "Close")).PerformClick();
				};
				ClickCell(events, 0, 1, true);
			}
			Assert.Equal(new[] { "Canon-Floor2,HP-Office", "HP-Office" }, shown);
		}

		[Fact]
		public void RestartsTheServiceFromItsAction()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				host.RunAction("CONTEXT_Settings_RestartSvc");
				Assert.Contains("PRINTSRV01 was restarted", Assert.Single(dialogs.Messages));
			}
		}

		[Fact]
		public void SendsTheCopyableSettingsToAnotherServer()
		{
			string target = Path.Combine(Root, "PRINTSRV02", "wmi", "root", "DalroTo", "TPAutoConnSvc.xml");
			// PRINTSRV02's settings are given a VC value before the host starts, so a successful
			// send has to overwrite it.
			File.WriteAllText(target, File.ReadAllText(target).Replace(">AUTO</property>", ">VC</property>"));
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				// The picker has a single text box, which takes the target server's name before
				// OK.
				dialogs.OnForm = picker =>
				{
					picker.ControlsRecursive().OfType<TextBox>().Single().Text = "PRINTSRV02";
					picker.ControlsRecursive().OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				};
				host.RunAction("CONTEXT_Settings_SendConfig");
				Assert.DoesNotContain(dialogs.Messages, m => m.StartsWith("Could not send"));
			}
			// After the host is gone, no VC value may remain in PRINTSRV02's file.
			Assert.DoesNotContain(">VC</property>", File.ReadAllText(target));
		}

		[Fact]
		public void SavesTablesAndOpensThemAgainUntilPublished()
		{
			string file = Path.Combine(Root, "tables.2");
			// The same FilePath answers both the save dialog and the open dialog, so the tables
			// are read back from the file just written.
			using (var dialogs = new Dialogs { FilePath = file })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "AutoConnect");
				var main = Node<MainNode>(host);
				host.RunAction("CONTEXT_Settings_SaveTablesAs");
				// The change is made after saving, so opening the file must bring back "Office".
				main.DataGetter.Instance.AddressRangeList[0].Name = "Changed";
				host.RunAction("CONTEXT_Settings_OpenTablesFrom");
				Assert.Equal("Office", main.DataGetter.Instance.AddressRangeList[0].Name);
				// Opening tables from a file replaces the node's data without publishing it, so
				// the node stays Dirty.
				Assert.True(main.DataGetter.Dirty);
				Assert.Empty(dialogs.Messages);
			}
		}

		[Fact]
		public void ShowsTheDebugNodeInADebugBuild()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				// The host is shown before the Debug node is selected.
				host.Show();
				host.SelectNode(host.Nodes.First(n => n.DisplayName == "Debug"));
				Assert.Contains("Server: PRINTSRV01", host.View.Control.ControlsRecursive().OfType<Label>().Single(l => l.Name == "Info").Text);
			}
		}
	}
}

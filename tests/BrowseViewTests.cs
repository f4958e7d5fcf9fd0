/*
 * Drives the Groups, Dynamic printer matrix and Map additional printers views through their
 * controls, checking grid rows, sorting, filtering, the dirty panel and stored layout. Each test
 * starts a host in a using block, selects a node by display name and finds controls by walking
 * ControlsRecursive and matching on Name or type. Tests about persistence open a second host after
 * the first is disposed, so whatever the second one sees must already have been stored. Outcomes
 * of the dirty panel's buttons are read from MainNode's DataGetter.
 */
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J13, J19, J27, J28 and the dirty panel (J11, J12): the Groups and table views.</summary>
	public class BrowseViewTests : StandInTest
	{
		/// <summary>
		/// Takes the first CollapsibleDataView with this Name, then the first mapping grid inside
		/// it; First throws if either is missing, so a renamed panel fails the test here.
		/// </summary>
		private static AutoConnectMappingGridView GridOf(Control view, string name) =>
			view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == name).ControlsRecursive().OfType<AutoConnectMappingGridView>().First();

		[Fact]
		public void ShowsTheAddressAndPrinterGroupsInTheirGrids()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				// Expects load order, Office before Lab, because no sort has been applied yet.
				Assert.Equal(new[] { "Office", "Lab" }, Rows(GridOf(view, "collapseIp")).Cast<AddressRangeGroup>().Select(g => g.Name));
				Assert.Equal(new[] { "OfficePrinters" }, Rows(GridOf(view, "collapseTargets")).Cast<TargetGroup>().Select(g => g.Name));
			}
		}

		[Fact]
		public void DeletesTheRowSelectedInASortedList()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var grid = GridOf(Select(host, "Groups"), "collapseIp");
				// The leftmost visible column by DisplayIndex, so the click does not depend on a
				// fixed column index.
				int name = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).First().Index;
				// Row -1 is the header, so this click sorts ascending by that column and Lab moves
				// to the top.
				ClickCell(grid, -1, name);
				Assert.Equal(new[] { "Lab", "Office" }, Rows(grid).Cast<AddressRangeGroup>().Select(g => g.Name));
				// Row 0 is now Lab, while Office is still first in the bound list; the remaining
				// ["Office"] shows the deletion follows the sorted position.
				ClickCell(grid, 0, name);
				Press(grid, Keys.Delete);
				Assert.Equal(new[] { "Office" }, Rows(grid).Cast<AddressRangeGroup>().Select(g => g.Name));
			}
		}

		[Fact]
		public void ShowsATableWithItsCountsAndKeepsHiddenColumnsWithTheTables()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Dynamic printer matrix");
				AutoConnectMappingGridView grid = Grids(view).Single();
				Assert.Single(Rows(grid));
				string help = view.ControlsRecursive().OfType<AutoConnectFilterableGridView>().Single().HelpText;
				Assert.Contains("Client", help);
				Assert.Contains("Win", help);
				Assert.Contains(view.ControlsRecursive().OfType<Label>(), l => l.Text == "1 rows");
				// Lets queued UI work run before checking that showing the view alone leaves the
				// tables clean.
				Pump(300);
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);

				// Hiding a column is expected to make the tables dirty and bring up the dirty
				// panel, because hidden columns are stored with the tables.
				ChooseFromHeaderMenu(grid, "ClientName", false);
				var dirtyPanel = view.ControlsRecursive().OfType<DirtyWarningPanel>().Single();
				Assert.True(dirtyPanel.Visible);
				dirtyPanel.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnPublish").PerformClick();
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);
			}
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				// Read after a publish: only the hidden column has changed, and its neighbour
				// stays visible.
				AutoConnectMappingGridView grid = Grids(Select(host, "Dynamic printer matrix")).Single();
				Assert.False(grid.Columns["ClientName"].Visible);
				Assert.True(grid.Columns["UserOrGroupName"].Visible);
			}
		}

		[Fact]
		public void NarrowsTheRowsByTheFilterKeys()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				// Other filterable views exist in the tree; this one is matched by the grid it
				// wraps and must have a parent.
				var filterable = view.ControlsRecursive().OfType<AutoConnectFilterableGridView>().First(f => f.Parent != null && GridOf(view, "collapseIp") == f.GridControl);
				// Calls the handler with a fresh TextBox as sender and null args, then pumps so
				// the filter is applied before the names are read.
				System.Func<string, string[]> filter = text =>
				{
					filterable.OnFilterTextChanged(new TextBox { Text = text }, null);
					Pump(800);
					return Rows(filterable.GridControl).Cast<AddressRangeGroup>().Select(g => g.Name).ToArray();
				};
				Assert.Equal(new[] { "Office" }, filter("IP:10.0.1.7"));
				Assert.Equal(new[] { "Lab" }, filter("Name:Lab"));
				Assert.Equal(new[] { "Office", "Lab" }, filter(""));
				// An unknown key yields no rows rather than every row.
				Assert.Empty(filter("Nokey:Lab"));
			}
		}

		[Fact]
		public void KeepsColumnWidthsHiddenColumnsAndCollapsedPanels()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				GridOf(view, "collapseIp").Columns["Comment"].Width = 333;
				ChooseFromHeaderMenu(GridOf(view, "collapseIp"), "Addresses", false);
				var panel = view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == "collapseTargets");
				Click(panel.ControlsRecursive().OfType<Button>().First(b => b.Name == "buttonCollapse"));
				WaitFor(() => panel.Collapsed);
			}
			// No publish took place in the first host, yet width, hidden column and collapsed
			// panel are all expected here.
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				Assert.Equal(333, GridOf(view, "collapseIp").Columns["Comment"].Width);
				Assert.False(GridOf(view, "collapseIp").Columns["Addresses"].Visible);
				Assert.True(view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == "collapseTargets").Collapsed);
			}
		}

		[Fact]
		public void SavesTheTablesAsAnExportFileFromTheDirtyPanel()
		{
			string export = System.IO.Path.Combine(Root, "tables.2");
			using (var dialogs = new Dialogs { FilePath = export })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Map additional printers");
				// Expected to set MacAddress to 1 on the single filter-map row and make the tables
				// dirty, which shows the panel.
				ChooseFromHeaderMenu(Grids(view).Single(), "MacAddress", true);
				view.ControlsRecursive().OfType<DirtyWarningPanel>().Single().ControlsRecursive().OfType<Button>().First(b => b.Name == "btnSaveAs").PerformClick();
			}
			// The export is zlib-compressed XML; it is decompressed and deserialized to check the
			// saved values.
			string xml = DalroTo.MMC.AutoConnect.Data.Retriever.Compressed.FromCompressed(System.IO.File.ReadAllBytes(export), DalroTo.MMC.AutoConnect.Data.Retriever.Compressed.DecompressType.Zlib).ToString();
			var tables = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(xml);
			Assert.Equal("OfficePrinters", tables.MapList.Single().TargetGroupReference);
			Assert.Equal(1, tables.FilterMapList.Single().MacAddress);
		}

		[Fact]
		public void DiscardsUnpublishedEditsFromTheDirtyPanel()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Map additional printers");
				ChooseFromHeaderMenu(Grids(view).Single(), "MacAddress", true);
				var dirtyPanel = view.ControlsRecursive().OfType<DirtyWarningPanel>().Single();
				Assert.True(Node<MainNode>(host).DataGetter.Dirty);
				dirtyPanel.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnDiscard").PerformClick();
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);
				// Discard restores the stored 0 as well as clearing Dirty.
				Assert.Equal(0, Node<MainNode>(host).DataGetter.Instance.FilterMapList.Single().MacAddress);
			}
		}
	}
}

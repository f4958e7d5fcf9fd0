/*
 * Tests the editor of the Dynamic printer matrix, which the CONTEXT_Edit_Edit action opens as a
 * form. The work in the editor happens inside the Dialogs OnForm handler, which runs while the
 * action waits. The handler's findings go into locals that are asserted after RunAction returns.
 * Several of the editor's buttons are found only by an identifier name. The published database or
 * the main node's data is read at the end to see what the editor left behind.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Tools;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J20, J21, J22: editing a mapping table, and its rows as CSV.</summary>
	public class MappingEditorTests : StandInTest
	{
		/// <summary>
		/// First takes the first button with the name, where more than one could match.
		/// </summary>
		private static Button EditorButton(Form editor, string name) => editor.ControlsRecursive().OfType<Button>().First(b => b.Name == name);

		[Fact]
		public void EditsTheMatrixAndExportsAndImportsItsRowsAsCsv()
		{
			// Both the export and the import dialogs are answered with this path.
			string csv = Path.Combine(Root, "dpm.csv");
			using (var dialogs = new Dialogs { FilePath = csv })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Dynamic printer matrix");
				dialogs.OnForm = editor =>
				{
					var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView"));
					EditorButton(editor, "{5E6D2A41-3C7B-4F09-8A12-9B0C4D7E6F31}").PerformClick();
					// The exported CSV holds the target in single quotes, which shows the file was
					// written.
					Assert.Contains(@"'\\PRINTSRV01\HP-Office'", File.ReadAllText(csv));
					// In the file, the C# escapes leave two backslashes, so the row reads
					// Office,true,\\PRINTSRV01\HP-Office under the header
					// IPRange,TypeWin,Destination.
					File.WriteAllText(csv, "IPRange,TypeWin,Destination\nOffice,true,\\\\PRINTSRV01\\HP-Office\n");
					EditorButton(editor, "{DE291358-FD49-40B8-AF87-69C9FC279BB7}").PerformClick();
					// After the import the grid holds exactly the file's one target.
					Assert.Equal(new[] { @"\\PRINTSRV01\HP-Office" }, Rows(grid).Cast<MatchingDynamicPrinterMatrix>().Select(r => r.TargetString));

					EditorButton(editor, "{03495FE2-A446-4F47-98D2-D6D07447F91D}").PerformClick();
					// The added row is the one whose TargetString is still empty, so it is found
					// that way rather than by position.
					int added = Rows(grid).Cast<MatchingDynamicPrinterMatrix>().ToList().FindIndex(r => string.IsNullOrEmpty(r.TargetString));
					Type(grid, added, "AddressRangeGroupReference", "Lab");
					Type(grid, added, "TargetString", @"\\PRINTSRV01\Canon-Floor2");
					// The selection is narrowed to the new row, so the next button acts on it
					// alone.
					grid.ClearSelection();
					grid.Rows[added].Selected = true;
					EditorButton(editor, "{9D5A1912-93CD-4FED-BAF4-EF31220B4B96}").PerformClick();
					editor.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
				};
				host.RunAction("CONTEXT_Edit_Edit");
				Publish(view);
				Assert.Equal("", string.Join("\n", dialogs.Messages));
			}
			// Sorted by Order, Lab comes before Office, which shows the last button moved the new
			// row above the existing one.
			var rules = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(File.ReadAllText(DatabaseFile)).DpmList.OrderBy(r => r.Order).ToList();
			Assert.Equal(new[] { "Lab", "Office" }, rules.Select(r => r.AddressRangeGroupReference));
			Assert.Equal(@"\\PRINTSRV01\Canon-Floor2", rules[0].TargetString);
		}

		[Fact]
		public void ApplyWritesTheTableAndKeepsTheEditorOpen()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "Dynamic printer matrix");
				// This stays false unless the queued check below sees the editor still open.
				bool bKeptOpen = false;
				dialogs.OnForm = editor =>
				{
					var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView"));
					Type(grid, 0, "TargetString", @"\\PRINTSRV01\Canon-Floor2");
					EditorButton(editor, "btnApply").PerformClick();
					// BeginInvoke runs the check after the Apply click has been handled, inside
					// the editor's message loop. Visible with DialogResult None means Apply left
					// the editor open. The Close lets RunAction return.
					editor.BeginInvoke(new MethodInvoker(() => { bKeptOpen = editor.Visible && editor.DialogResult == DialogResult.None; editor.Close(); }));
				};
				host.RunAction("CONTEXT_Edit_Edit");
				Assert.True(bKeptOpen);
				Assert.True(Node<MainNode>(host).DataGetter.Dirty);
				// Apply has already written the edited target into the node's single matrix rule.
				Assert.Equal(@"\\PRINTSRV01\Canon-Floor2", Node<MainNode>(host).DataGetter.Instance.DpmList.Single().TargetString);
			}
		}

		[Fact]
		public void KeepsARowAsAppliedWhenItsLaterChangeIsCancelled()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "Dynamic printer matrix");
				dialogs.OnForm = editor =>
				{
					var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView"));
					EditorButton(editor, "{03495FE2-A446-4F47-98D2-D6D07447F91D}").PerformClick();
					int added = Rows(grid).Cast<MatchingDynamicPrinterMatrix>().ToList().FindIndex(r => string.IsNullOrEmpty(r.TargetString));
					Type(grid, added, "AddressRangeGroupReference", "Lab");
					Type(grid, added, "TargetString", @"\\PRINTSRV01\Canon-Floor2");
					EditorButton(editor, "btnApply").PerformClick();
					// The Lab row is found again by its group before the change that Cancel then
					// discards.
					Type(grid, Rows(grid).Cast<MatchingDynamicPrinterMatrix>().ToList().FindIndex(r => r.AddressRangeGroupReference == "Lab"), "AddressRangeGroupReference", "NoSuchGroup");
					EditorButton(editor, "btnCancel").PerformClick();
				};
				host.RunAction("CONTEXT_Edit_Edit");
				// The applied Lab row survives the Cancel; the names are sorted, so row order is
				// not checked.
				Assert.Equal(new[] { "Lab", "Office" }, Node<MainNode>(host).DataGetter.Instance.DpmList.Select(r => r.AddressRangeGroupReference).OrderBy(n => n));
			}
		}

		[Fact]
		public void InsertsARowAboveTheRightClickedRowOfAFilteredTable()
		{
			string[] order = null;
			// OnForm is set in the initializer, before the host starts, so the handler is ready
			// when the action opens the editor.
			using (var dialogs = new Dialogs { OnForm = editor =>
				{
					var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView"));
					EditorButton(editor, "{03495FE2-A446-4F47-98D2-D6D07447F91D}").PerformClick();
					Type(grid, 0, "AddressRangeGroupReference", "Lab");
					editor.ControlsRecursive().OfType<TextBox>().Single(t => t.Name.EndsWith("{ACDCEDE4-5208-463F-BBCE-323B9EED6836}")).Text = "Office";
					// The filter "Office" leaves one visible row, whose place in the full list is
					// index 1, below Lab.
					WaitFor(() => Rows(grid).Count() == 1);
					// Inserting above visible row 0 is expected to go in at that row's full-list
					// index 1, not at index 0, giving Lab, *, Office.
					ChooseFromMenu(grid, 0, grid.Columns["AddressRangeGroupReference"].Index, "Insert above");
					// DirectSourceListPublic gives the full list behind the filter, so the order
					// includes hidden rows.
					order = ((BindingSourceList)grid.DataSource).DirectSourceListPublic.Cast<MatchingDynamicPrinterMatrix>().Select(r => r.AddressRangeGroupReference).ToArray();
					editor.Close();
				} })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "Dynamic printer matrix");
				host.RunAction("CONTEXT_Edit_Edit");
				// If the handler never got this far, the dialog messages become the failure text.
				Assert.True(order != null, string.Join("\n", dialogs.Messages));
			}
			Assert.Equal(new[] { "Lab", "*", "Office" }, order);
		}

		[Fact]
		public void AddsASpecialRuleWhileTheFilterHidesIt()
		{
			string[] labels = null;
			using (var dialogs = new Dialogs { OnForm = editor =>
				{
					var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView"));
					var search = editor.ControlsRecursive().OfType<TextBox>().Single(t => t.Name.EndsWith("{ACDCEDE4-5208-463F-BBCE-323B9EED6836}"));
					search.Focus();
					search.Text = "zzz";
					// The filter "zzz" hides every row before the special rule is added.
					WaitFor(() => !Rows(grid).Any());
					var special = EditorButton(editor, "{86B8498C-1391-45AA-B0DB-0351E805B6AE}");
					// The menu belongs to the button and is opened by its PerformClick; then the
					// item is chosen.
					ChooseFromMenu(special, special.PerformClick, "Printers matching are ignored");
					// The labels are captured before Close, while the caption still shows the
					// filtered count.
					labels = editor.ControlsRecursive().OfType<Label>().Select(l => l.Text).ToArray();
					editor.Close();
				} })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Select(host, "Dynamic printer matrix");
				host.RunAction("CONTEXT_Edit_Edit");
				Assert.True(labels != null, string.Join("\n", dialogs.Messages));
			}
			// the caption counts the new rule
			Assert.Contains("0 of 2 rows shown (filtered)", labels);
		}

		[Fact]
		public void KeepsTheViewsFilterAfterTheEditorsOk()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var grid = Grids(Select(host, "Dynamic printer matrix")).Single();
				// The filter is set in the view's own search box, outside the editor.
				host.View.Control.ControlsRecursive().OfType<TextBox>().Single(t => t.Name.EndsWith("{ACDCEDE4-5208-463F-BBCE-323B9EED6836}")).Text = "zzz";
				WaitFor(() => !Rows(grid).Any());
				dialogs.OnForm = editor =>
				{
					Type(editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView")), 0, "Comment", "hall");
					EditorButton(editor, "btnOk").PerformClick();
				};
				host.RunAction("CONTEXT_Edit_Edit");
				WaitFor(() => Node<MainNode>(host).DataGetter.Dirty);
				// Pumping after Dirty lets the view refresh from the changed data before the check
				// that the filter still hides every row.
				Pump(1000);
				Assert.Empty(Rows(grid));
			}
		}

		/// <summary>J22: the target cell of a matrix row offers the print server's templates.</summary>
		[Fact]
		public void OffersThePrintServersTemplatesAsTargets()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Dynamic printer matrix");
				string[] offered = null;
				dialogs.OnForm = editor =>
				{
					var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(g => g.Name.StartsWith("gridView"));
					// Editing row 0's TargetString cell is what fills the group preview with the
					// server's templates.
					grid.CurrentCell = grid.Rows[0].Cells["TargetString"];
					grid.BeginEdit(true);
					var preview = editor.ControlsRecursive().OfType<AutoConnectGroupPreview>().Single().GridView;
					// OfType waits for template rows in particular, rather than for any rows in
					// the preview.
					WaitFor(() => Rows(preview).OfType<PrinterTemplate>().Any());
					offered = Rows(preview).Cast<PrinterTemplate>().Select(t => t.Name).OrderBy(n => n).ToArray();
					// The edit is cancelled, so the editor closes without changing the rule.
					grid.CancelEdit();
					editor.Close();
				};
				host.RunAction("CONTEXT_Edit_Edit");
				Assert.True(offered != null, string.Join("\n", dialogs.Messages));
				Assert.Equal(new[] { "Color", "Plain" }, offered);
			}
		}
	}
}

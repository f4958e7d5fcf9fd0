/*
 * Drives the group editor dialogs and the printer picker, which open from buttons on the Groups
 * view. Each test assigns dialogs.OnForm before the click that opens a form; the callback fills
 * fields, adds rows and presses OK, Apply or Cancel. When a refused OK keeps an editor open, the
 * remaining steps are queued with BeginInvoke so they run after the validation message, inside the
 * editor's own loop. Results are read from DataGetter.Instance, Dirty, the recorded messages, or
 * from DatabaseFile after Publish and disposal of the host. A few tests first rewrite files under
 * Root or the registry so that the host starts from altered data.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Forms.Editing;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.UserControls;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J14-J18: the group editors, opened from the Groups view.</summary>
	public class GroupEditorTests : StandInTest
	{
		/// <summary>
		/// Editor buttons are found by Name, so this has to match the add-row button's Name
		/// exactly.
		/// </summary>
		private const string AddRowButton = "{C30ADD11-12AF-4FF4-8AC0-7E3DBA1332BE}";

		/// <summary>
		/// The button is matched by its Text, so renaming a caption breaks the lookup.
		/// </summary>
		private static void ClickGroupButton(Control view, string panel, string text) =>
			view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == panel).Buttons.First(b => b.Text == text).PerformClick();

		/// <summary>Adds a row with the editor's button and types the value into its cell.</summary>
		private static void AddRow(Form editor, string column, string value)
		{
			editor.ControlsRecursive().OfType<Button>().First(b => b.Name == AddRowButton).PerformClick();
			var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First();
			// The new row is taken to be the last one, which assumes the button appends rather
			// than inserts.
			Type(grid, grid.RowCount - 1, column, value);
		}

		[Fact]
		public void CreatesAnAddressGroupWithTwoRanges()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				dialogs.OnForm = form =>
				{
					form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name").Text = "Branch";
					AddRow(form, "Value", "10.2.0.1-10.2.0.50");
					AddRow(form, "Value", "10.3.0.0/16");
					form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
				};
				ClickGroupButton(view, "collapseIp", "Add group");
				// The edit counts as dirty as soon as OK is pressed, before anything is published.
				Assert.True(Node<MainNode>(host).DataGetter.Dirty);
				Publish(view);
			}
			// Read after the host is disposed; both the dash-range form and the prefix form are
			// stored, in entry order.
			var branch = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(File.ReadAllText(DatabaseFile)).AddressRangeList.Single(g => g.Name == "Branch");
			Assert.Equal(new[] { "10.2.0.1-10.2.0.50", "10.3.0.0/16" }, branch.Addresses.Select(a => a.Value));
		}

		[Fact]
		public void RefusesAnEmptyOrTakenGroupName()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				// Set only inside the queued callback, so it stays false if that callback never
				// runs.
				bool bKeptOpen = false;
				dialogs.OnForm = form =>
				{
					var name = form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name");
					var ok = form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk");
					AddRow(form, "Value", "10.9.0.1");
					name.Text = "";
					ok.PerformClick();
					// the editor's own loop goes on: a refused OK leaves it open with its input
					form.BeginInvoke(new MethodInvoker(() =>
					{
						// After the refused OK the editor is still visible and still holds the one
						// row that was added.
						bKeptOpen = form.Visible && form.ControlsRecursive().OfType<AutoConnectMappingGridView>().First().RowCount == 1;
						name.Text = "Lab";
						ok.PerformClick();
						// Cancel leaves nothing added, which is why Dirty is false below.
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnCancel").PerformClick();
					}));
				};
				ClickGroupButton(view, "collapseIp", "Add group");
				Assert.True(bKeptOpen);
				Assert.Equal(new[] { "A group needs a name.", "A group of this name already exists." }, dialogs.Messages);
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);
			}
		}

		[Fact]
		public void RefusesRenamingAGroupOntoAnotherGroupsName()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				bool bKeptOpen = false;
				dialogs.OnForm = form =>
				{
					var name = form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name");
					var ok = form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk");
					// Differs from the existing "Office" only by case and is still refused, so
					// name collisions between groups ignore case.
					name.Text = "office";
					ok.PerformClick();
					form.BeginInvoke(new MethodInvoker(() =>
					{
						bKeptOpen = form.Visible && name.Text == "office";
						// its own name in other case is no collision
						name.Text = "LAB";
						ok.PerformClick();
					}));
				};
				// Lab must be selected so that Edit group opens on it.
				SelectRow(GridOf(view, "collapseIp"), g => ((IGroup)g).Name == "Lab");
				ClickGroupButton(view, "collapseIp", "Edit group");
				Assert.True(bKeptOpen);
				Assert.Equal(new[] { "A group of this name already exists." }, dialogs.Messages);
				// Lab becomes LAB and keeps its place after Office.
				Assert.Equal(new[] { "Office", "LAB" }, Rows(GridOf(view, "collapseIp")).Cast<IGroup>().Select(g => g.Name));
			}
		}

		[Fact]
		public void AppliesARangeEditedAlone() =>
			Assert.Equal(new[] { "192.168.2.*" }, EditLab(form =>
			{
				// Row 0 holds Lab's one range, 192.168.1.*; OK replaces it.
				Type(form.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(), 0, "Value", "192.168.2.*");
				form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
			}));

		[Fact]
		public void KeepsARangeAsAppliedWhenItsLaterChangeIsCancelled() =>
			Assert.Equal(new[] { "192.168.1.*", "10.5.0.1" }, EditLab(form =>
			{
				AddRow(form, "Value", "10.5.0.1");
				form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnApply").PerformClick();
				Type(form.ControlsRecursive().OfType<AutoConnectMappingGridView>().First(), 1, "Value", "10.6.0.1");
				form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnCancel").PerformClick();
			}));

		/// <summary>Edits the address group Lab in the editor that Edit group opens; returns its ranges as the console then holds them.</summary>
		private static string[] EditLab(System.Action<Form> onEditor)
		{
			// Dialogs is disposed after the host; the ranges are read inside the using block,
			// before either is disposed.
			using (new Dialogs { OnForm = onEditor })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				SelectRow(GridOf(view, "collapseIp"), g => ((IGroup)g).Name == "Lab");
				ClickGroupButton(view, "collapseIp", "Edit group");
				return Node<MainNode>(host).DataGetter.Instance.AddressRangeList.Single(g => g.Name == "Lab").Addresses.Select(a => a.Value).ToArray();
			}
		}

		/// <summary>A click on the row that matches.</summary>
		private static void SelectRow(DataGridView grid, System.Func<object, bool> match) =>
			ClickCell(grid, grid.Rows.Cast<DataGridViewRow>().First(r => match(r.DataBoundItem)).Index, grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).First().Index);

		private static AutoConnectMappingGridView GridOf(Control view, string panel) =>
			view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == panel).ControlsRecursive().OfType<AutoConnectMappingGridView>().First();

		[Fact]
		public void CreatesAPrinterGroupWithPrintersPickedFromTheServer()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				dialogs.OnForm = form =>
				{
					// OnForm runs for each form shown, here the group editor and then the printer
					// list that its button opens.
					if (form is GroupEditor)
					{
						form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name").Text = "Floor1";
						form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "{AF50C405-C6EC-40DD-BB32-3CAA8F445DBF}").Text = "PRINTSRV01";
						// Opens the printer list handled in the else branch before OK is pressed.
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "{3B7A585B-B852-4356-9B21-C95B91CCFDC2}").PerformClick();
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
					}
					else
					{
						// Waits for the five printers to load before ticking any of them.
						WaitFor(() => form.ControlsRecursive().OfType<AutoConnectMappingGridView>().Single().RowCount == 5);
						foreach (Printer printer in Rows(form.ControlsRecursive().OfType<AutoConnectMappingGridView>().Single()).Cast<Printer>().Where(p => p.Name == "HP-Office" || p.Name == "Kyocera-Lab"))
							printer.Selected = true;
						form.ControlsRecursive().OfType<Button>().First(b => b.Text == "OK").PerformClick();
					}
				};
				ClickGroupButton(view, "collapseTargets", "Add group");
				Publish(view);
			}
			var floor = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(File.ReadAllText(DatabaseFile)).TargetList.Single(g => g.Name == "Floor1");
			// Targets keep pick order, and colour and location come from the server's printer
			// data: HP-Office has Color 1 and Room 101, Kyocera-Lab has Color 0.
			Assert.Equal(new[] { "HP-Office", "Kyocera-Lab" }, floor.Targets.Select(t => t.SessionPrinterName));
			Assert.Equal(new[] { 1, 0 }, floor.Targets.Select(t => t.Color));
			Assert.Equal("Room 101", floor.Targets[0].PrinterLocation);
		}

		[Fact]
		public void AddsOnlyTheNewlyPickedPrinterToAGroup()
		{
			// Records which printers are already ticked when the list opens.
			var ticked = new System.Collections.Generic.List<string>();
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				dialogs.OnForm = form =>
				{
					if (form is GroupEditor)
					{
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "{3B7A585B-B852-4356-9B21-C95B91CCFDC2}").PerformClick();
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
						// an OK refused would leave the editor open
						form.BeginInvoke(new MethodInvoker(() => { if (form.Visible) form.Close(); }));
					}
					else
					{
						var printers = form.ControlsRecursive().OfType<AutoConnectMappingGridView>().Single();
						WaitFor(() => printers.RowCount == 5);
						// The group's current members appear pre-ticked; only Kyocera-Lab is
						// added.
						ticked.AddRange(Rows(printers).Cast<Printer>().Where(p => p.Selected).Select(p => p.Name));
						Rows(printers).Cast<Printer>().Single(p => p.Name == "Kyocera-Lab").Selected = true;
						form.ControlsRecursive().OfType<Button>().First(b => b.Text == "OK").PerformClick();
					}
				};
				SelectRow(GridOf(view, "collapseTargets"), g => true);
				ClickGroupButton(view, "collapseTargets", "Edit group");
				// No message means that OK was accepted.
				Assert.Empty(dialogs.Messages);
				Publish(view);
			}
			Assert.Equal(new[] { "HP-Office", "Canon-Floor2" }, ticked);
			var office = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(File.ReadAllText(DatabaseFile)).TargetList.Single();
			// Existing members are kept in place, and the new printer is added once at the end.
			Assert.Equal(new[] { "HP-Office", "Canon-Floor2", "Kyocera-Lab" }, office.Targets.Select(t => t.SessionPrinterName));
		}

		[Fact]
		public void FindsNoPrintersOnAServerThatDoesNotAnswer()
		{
			// A server that does not answer yields an empty result rather than an exception.
			Assert.Empty(DalroTo.AutoConnect.MMC.Data.Retriever.PrinterDataSource.GetPrinters("NOSUCHSRV"));
		}

		[Fact]
		public void RemovesOnlyGroupsNothingRefersTo()
		{
			// Singleline lets .* span line breaks, so everything from the first MapList tag to the
			// last is emptied; Office is still reported as used by the matrix afterwards.
			File.WriteAllText(DatabaseFile, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(DatabaseFile), "<MapList>.*</MapList>", "<MapList />", System.Text.RegularExpressions.RegexOptions.Singleline));
			// Answers Yes to any confirmation.
			using (var dialogs = new Dialogs { Reply = DialogResult.Yes })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				var grid = GridOf(view, "collapseIp");
				SelectRow(grid, g => true);
				Press(grid, Keys.Control | Keys.A);
				// One used group in the selection blocks the whole removal: nothing is removed and
				// the tables stay clean.
				ClickGroupButton(view, "collapseIp", "Remove group");
				// Office is used by the matrix: neither is removed, and the used one is named
				string message = dialogs.Messages.Single();
				Assert.StartsWith("The group \"Office\" is used by:", message);
				Assert.Contains("Dynamic printer matrix", message);
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);
				Assert.Equal(2, Node<MainNode>(host).DataGetter.Instance.AddressRangeList.Count);

				SelectRow(grid, g => ((AddressRangeGroup)g).Name == "Lab");
				ClickGroupButton(view, "collapseIp", "Remove group");
				// Lab alone is confirmed by name, then removed, which makes the tables dirty.
				Assert.Equal("Remove \"Lab\"?", dialogs.Messages.Last());
				Assert.True(Node<MainNode>(host).DataGetter.Dirty);
				Assert.DoesNotContain(Node<MainNode>(host).DataGetter.Instance.AddressRangeList, g => g.Name == "Lab");
			}
		}

		[Fact]
		public void SyncsCommentsAndLocationsFromThePrintServer()
		{
			string printers = Path.Combine(Root, "PRINTSRV01", "printers");
			// The printers file is tab-separated, so the comment and the location change as a
			// pair.
			File.WriteAllText(printers, File.ReadAllText(printers).Replace("Colour\tRoom 101", "Colour A4\tRoom 102"));
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				SelectRow(GridOf(view, "collapseTargets"), g => true);
				ClickGroupButton(view, "collapseTargets", "Sync comments and locations");
				// The sync runs in the background and finishes with a message.
				WaitFor(() => dialogs.Messages.Any());
				Target target = Node<MainNode>(host).DataGetter.Instance.TargetList.Single().Targets.First();
				Assert.Equal("Colour A4", target.PrinterComment);
				Assert.Equal("Room 102", target.PrinterLocation);
				// The log path follows a fixed prefix and ends with a full stop, which is trimmed.
				string log = dialogs.Messages.Single().Substring("Synchronisation completed. The log is in ".Length).TrimEnd('.');
				Assert.Contains("Found printer for target: 'HP-Office'", File.ReadAllText(log));
			}
		}

		[Fact]
		public void WritesTheSelfServiceGroupingFlagToTheServersRegistry()
		{
			string settings = Path.Combine(Root, "PRINTSRV01", "wmi", "root", "DalroTo", "TPAutoConnSvc.xml");
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"PrinterSelfService\" type=\"System.UInt32\">0<", "\"PrinterSelfService\" type=\"System.UInt32\">1<"));
			// With the key deleted, any value read below must have been written by the view.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\DalroTo\TPSelfService", false);
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				// Showing the view writes the server's flag (1) to the registry.
				Assert.Equal(1, Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalroTo\TPSelfService", "IsGroupingEnabled", null));
				var box = view.ControlsRecursive().OfType<CheckBox>().Single(c => c.Text == "Show in printer self-service");
				Click(box);
				// Unticking writes 0 straight away, before any publish.
				Assert.Equal(0, Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalroTo\TPSelfService", "IsGroupingEnabled", null));
				// shown again, the view shows the stored value and keeps it
				Select(host, "AutoConnect");
				view = Select(host, "Groups");
				Assert.False(view.ControlsRecursive().OfType<CheckBox>().Single(c => c.Text == "Show in printer self-service").Checked);
				Assert.Equal(0, Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalroTo\TPSelfService", "IsGroupingEnabled", null));
			}
		}
	}
}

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
		private const string AddRowButton = "{C30ADD11-12AF-4FF4-8AC0-7E3DBA1332BE}";

		private static void ClickGroupButton(Control view, string panel, string text) =>
			view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == panel).Buttons.First(b => b.Text == text).PerformClick();

		/// <summary>Adds a row with the editor's button and types the value into its cell.</summary>
		private static void AddRow(Form editor, string column, string value)
		{
			editor.ControlsRecursive().OfType<Button>().First(b => b.Name == AddRowButton).PerformClick();
			var grid = editor.ControlsRecursive().OfType<AutoConnectMappingGridView>().First();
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
				Assert.True(Node<MainNode>(host).DataGetter.Dirty);
				Publish(view);
			}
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
						bKeptOpen = form.Visible && form.ControlsRecursive().OfType<AutoConnectMappingGridView>().First().RowCount == 1;
						name.Text = "Lab";
						ok.PerformClick();
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnCancel").PerformClick();
					}));
				};
				ClickGroupButton(view, "collapseIp", "Add group");
				Assert.True(bKeptOpen);
				Assert.Equal(new[] { "A group needs a name.", "A group of this name already exists." }, dialogs.Messages);
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);
			}
		}

		private static void SelectRow(DataGridView grid, System.Func<object, bool> match)
		{
			DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().First(r => match(r.DataBoundItem));
			grid.ClearSelection();
			grid.CurrentCell = row.Cells.Cast<DataGridViewCell>().First(c => c.Visible);
			row.Selected = true;
		}

		[Fact]
		public void CreatesAPrinterGroupWithPrintersPickedFromTheServer()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				dialogs.OnForm = form =>
				{
					if (form is GroupEditor)
					{
						form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name").Text = "Floor1";
						form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "{AF50C405-C6EC-40DD-BB32-3CAA8F445DBF}").Text = "PRINTSRV01";
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "{3B7A585B-B852-4356-9B21-C95B91CCFDC2}").PerformClick();
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
					}
					else
					{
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
			Assert.Equal(new[] { "HP-Office", "Kyocera-Lab" }, floor.Targets.Select(t => t.SessionPrinterName));
			Assert.Equal(new[] { 1, 0 }, floor.Targets.Select(t => t.Color));
			Assert.Equal("Room 101", floor.Targets[0].PrinterLocation);
		}

		[Fact]
		public void RemovesOnlyGroupsNothingRefersTo()
		{
			File.WriteAllText(DatabaseFile, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(DatabaseFile), "<MapList>.*</MapList>", "<MapList />", System.Text.RegularExpressions.RegexOptions.Singleline));
			using (var dialogs = new Dialogs { Reply = DialogResult.Yes })
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				var grid = view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == "collapseIp").ControlsRecursive().OfType<AutoConnectMappingGridView>().First();
				SelectRow(grid, g => ((AddressRangeGroup)g).Name == "Office");
				ClickGroupButton(view, "collapseIp", "Remove group");
				Assert.Contains("Dynamic printer matrix", dialogs.Messages.Single());
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);

				SelectRow(grid, g => ((AddressRangeGroup)g).Name == "Lab");
				ClickGroupButton(view, "collapseIp", "Remove group");
				Assert.Equal("Remove \"Lab\"?", dialogs.Messages.Last());
				Assert.True(Node<MainNode>(host).DataGetter.Dirty);
				Assert.DoesNotContain(Node<MainNode>(host).DataGetter.Instance.AddressRangeList, g => g.Name == "Lab");
			}
		}

		[Fact]
		public void SyncsCommentsAndLocationsFromThePrintServer()
		{
			string printers = Path.Combine(Root, "PRINTSRV01", "printers");
			File.WriteAllText(printers, File.ReadAllText(printers).Replace("Colour\tRoom 101", "Colour A4\tRoom 102"));
			using (var dialogs = new Dialogs())
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				var grid = view.ControlsRecursive().OfType<CollapsibleDataView>().First(c => c.Name == "collapseTargets").ControlsRecursive().OfType<AutoConnectMappingGridView>().First();
				SelectRow(grid, g => true);
				ClickGroupButton(view, "collapseTargets", "Sync comments and locations");
				WaitFor(() => dialogs.Messages.Any());
				Target target = Node<MainNode>(host).DataGetter.Instance.TargetList.Single().Targets.First();
				Assert.Equal("Colour A4", target.PrinterComment);
				Assert.Equal("Room 102", target.PrinterLocation);
				string log = dialogs.Messages.Single().Substring("Synchronisation completed. The log is in ".Length).TrimEnd('.');
				Assert.Contains("Found printer for target: 'HP-Office'", File.ReadAllText(log));
			}
		}

		[Fact]
		public void WritesTheSelfServiceGroupingFlagToTheServersRegistry()
		{
			string settings = Path.Combine(Root, "PRINTSRV01", "wmi", "root", "DalroTo", "TPAutoConnSvc.xml");
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"PrinterSelfService\" type=\"System.UInt32\">0<", "\"PrinterSelfService\" type=\"System.UInt32\">1<"));
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(@"Software\DalroTo\TPSelfService", false);
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				Control view = Select(host, "Groups");
				Assert.Equal(1, Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalroTo\TPSelfService", "IsGroupingEnabled", null));
				var box = view.ControlsRecursive().OfType<CheckBox>().Single(c => c.Text == "Show in printer self-service");
				Click(box);
				Assert.Equal(0, Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\Software\DalroTo\TPSelfService", "IsGroupingEnabled", null));
			}
		}
	}
}

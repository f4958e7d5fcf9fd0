using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.UserControls;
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

		private static void Publish(Control view) =>
			view.ControlsRecursive().OfType<DirtyWarningPanel>().Single().ControlsRecursive().OfType<Button>().First(b => b.Name == "btnPublish").PerformClick();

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
				dialogs.OnForm = form =>
				{
					var name = form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name");
					var ok = form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk");
					AddRow(form, "Value", "10.9.0.1");
					name.Text = "";
					ok.PerformClick();
					name.Text = "Lab";
					ok.PerformClick();
					form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnCancel").PerformClick();
				};
				ClickGroupButton(view, "collapseIp", "Add group");
				Assert.Equal(new[] { "A group needs a name.", "A group of this name already exists." }, dialogs.Messages);
				Assert.False(Node<MainNode>(host).DataGetter.Dirty);
			}
		}
	}
}

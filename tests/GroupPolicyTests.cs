/*
 * Starts the group-policy snap-in on a policy object and checks the policy row, the table nodes
 * and publishing to the database. StartPolicyExtension loads the snap-in from MainNode's assembly
 * and passes three shared values: a policy GUID, a directory path and the policy object number as
 * bytes. With number 1 the policy reads Enabled and the table nodes follow; with 2 it reads
 * NotConfigured and only the policy node is present. Published edits are checked in DatabaseFile
 * and in the servers' settings files under Root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Types;
using System.Windows.Forms;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.SpecializedControls;
using DalroTo.MMC.CoreUI.Tools;
using MmcConsole;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J03: the group-policy extension on a policy object.</summary>
	public class GroupPolicyTests : StandInTest
	{
		/// <summary>
		/// GetBytes on a long gives eight bytes, and the value passed in picks which policy object
		/// the tests see.
		/// </summary>
		private static ConsoleHost StartPolicyExtension(long policyObject) =>
			new ConsoleHost(ConsoleHost.CreateSnapIn(typeof(MainNode).Assembly.Location, "FENNOLIOGPSnapIn", new Dictionary<string, byte[]>
			{
				{ "QUAVINIX_GPO_GUID", ConsoleHost.SharedText("{31B2F340-016D-11D2-945F-00C04FB984F9}") },
				{ "QUAVINIX_GPO_DSPATH", ConsoleHost.SharedText("LDAP://CN=Default Domain Policy,DC=corp,DC=example") },
				{ "QUAVINIX_GPO_IGPEINFORMATION", BitConverter.GetBytes(policyObject) },
			}));

		[Fact]
		public void ShowsThePolicyAndEditsTheDatabaseItNames()
		{
			using (var host = StartPolicyExtension(1))
			{
				var view = Select(host, host.Nodes.First().DisplayName);
				var row = Rows(Grids(view).Single()).Cast<GroupPolicyEntity>().Single();
				Assert.Equal(GroupPolicyEntity.Status.Enabled, row.State);
				// The table nodes follow the first node, which is the policy node.
				Assert.Equal(new[] { "Groups", "Dynamic printer matrix", "Map additional printers", "High availability" }, host.Nodes.Skip(1).Select(n => n.DisplayName).Take(4));

				var gpo = Node<GPONode>(host);
				gpo.DataGetter.Instance.AddressRangeList[1].Name = "Laboratory";
				// Dirty is set by hand because the entity is edited directly, not through an
				// editor.
				gpo.DataGetter.Instance.AddressRangeList[1].Dirty = true;
				gpo.DataGetter.Publish();
			}
			Assert.Contains("<Name>Laboratory</Name>", File.ReadAllText(DatabaseFile));
		}

		[Fact]
		public void ShowsNoTablesWithoutThePolicy()
		{
			using (var host = StartPolicyExtension(2))
			{
				var view = Select(host, host.Nodes.First().DisplayName);
				Assert.Equal(GroupPolicyEntity.Status.NotConfigured, Rows(Grids(view).Single()).Cast<GroupPolicyEntity>().Single().State);
				Assert.Single(host.Nodes.OfType<GPONode>());
				Assert.DoesNotContain(host.Nodes, n => n.DisplayName == "Groups");
			}
		}

		/// <summary>J24 where the licence allows it: a new HA server group, applied, renamed and published to the policy's database.</summary>
		[Fact]
		public void CreatesAServerGroupThatSurvivesPublish()
		{
			using (var dialogs = new Dialogs())
			using (var host = StartPolicyExtension(1))
			{
				var view = Select(host, "High availability");
				dialogs.OnForm = form =>
				{
					var name = form.ControlsRecursive().OfType<TextBox>().First(t => t.Name == "Name");
					name.Text = "Cluster1";
					// Entered 02 first, so the Order check below shows that entry order is kept.
					foreach (string server in new[] { "PRINTSRV02", "PRINTSRV01" })
					{
						form.ControlsRecursive().OfType<Button>().First(b => b.Name == "{C30ADD11-12AF-4FF4-8AC0-7E3DBA1332BE}").PerformClick();
						var grid = form.ControlsRecursive().OfType<AutoConnectMappingGridView>().First();
						Type(grid, grid.RowCount - 1, "ServerName", server);
					}
					form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnApply").PerformClick();
					// the applied group is in the list now, and is no other group of its new name
					name.Text = "Cluster2";
					form.ControlsRecursive().OfType<Button>().First(b => b.Name == "btnOk").PerformClick();
					// A refused OK leaves DialogResult at None; closing then keeps the modal
					// editor from blocking the test.
					if (form.DialogResult == DialogResult.None)
						form.Close();
				};
				view.ControlsRecursive().OfType<Button>().Single(b => b.Name == "btnAddGroup").PerformClick();
				Publish(view);
				// Renaming after Apply is not counted as a clash with the applied copy.
				Assert.DoesNotContain("A group of this name already exists.", dialogs.Messages);
			}
			var group = DalroTo.MMC.AutoConnect.Data.AutoConnectDataModel.Deserialize(File.ReadAllText(DatabaseFile)).ServerAddressList.Single(g => g.Name == "Cluster2");
			Assert.Equal(new[] { "PRINTSRV02", "PRINTSRV01" }, group.Addresses.OrderBy(a => a.Order).Select(a => a.ServerName));
			// no status was set, so none is sent to the servers
			foreach (string server in new[] { "PRINTSRV01", "PRINTSRV02" })
				Assert.Contains("\"Status\" type=\"System.Int32\">0<", File.ReadAllText(Path.Combine(Root, server, "wmi", "root", "DalroTo", "DalroToServerGlobalExtension.xml")));
		}
	}
}

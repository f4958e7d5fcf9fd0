using System.IO;
using System.Linq;
using DalroTo.AutoConnect.MMC;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.SnapIn;
using DalroTo.AutoConnect.MMC.SnapIn.Tools;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J02, J08, J11, J12: the server extension on a print server, its service and its tables.</summary>
	public class ServerExtensionTests : StandInTest
	{
		[Fact]
		public void AttachesTheNodeTreeToAServerWithTheService()
		{
			// The name is given with leading backslashes and still resolves to the server
			// PRINTSRV01.
			using (var host = StartServerExtension(@"\\PRINTSRV01"))
			{
				// The nodes are compared in order, so adding or reordering nodes breaks this
				// check.
				Assert.Equal(new[] { "AutoConnect", "Groups", "Dynamic printer matrix", "Map additional printers", "High availability", "Debug" },
					host.Nodes.Select(n => n.DisplayName));
				Assert.Equal("PRINTSRV01", Node<MainNode>(host).SnapInGlobals.ServerName);
			}
		}

		[Fact]
		public void AddsNoNodeForAServerWithoutTheService()
		{
			// A services file that lists only the spooler leaves PRINTSRV02 without the service,
			// so no node is added.
			File.WriteAllText(Path.Combine(Root, "PRINTSRV02", "services"), "Spooler Running\n");
			using (var host = StartServerExtension("PRINTSRV02"))
				Assert.Empty(host.Nodes);
			// NOSUCHSERVER has no folder under Root, and it also gets no node.
			using (var host = StartServerExtension("NOSUCHSERVER"))
				Assert.Empty(host.Nodes);
		}

		[Fact]
		public void HidesTheMatrixWhenTheSettingsDisableIt()
		{
			string settings = Path.Combine(Root, "PRINTSRV01", "wmi", "root", "DalroTo", "TPAutoConnSvc.xml");
			// Changing InstallOrder from 1 to 4 in the settings is expected to drop the matrix
			// node.
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("name=\"InstallOrder\" type=\"System.UInt32\">1<", "name=\"InstallOrder\" type=\"System.UInt32\">4<"));
			using (var host = StartServerExtension("PRINTSRV01"))
				Assert.DoesNotContain(host.Nodes, n => n is SubNode && ((SubNode)n).DataType == DalroTo.AutoConnect.MMC.Types.EntityDataType.DynamicPrinterMatrix);
		}

		[Fact]
		public void RestartsTheServiceOfAServer()
		{
			string services = Path.Combine(Root, "PRINTSRV01", "services");
			Assert.True(new AutoConnectService("PRINTSRV01").Restart());
			// A successful Restart leaves the services file listing the service as Running; for an
			// unknown server it returns false.
			Assert.Contains("TPAutoConnSvc Running", File.ReadAllText(services));
			Assert.False(new AutoConnectService("NOSUCHSERVER").Restart());
		}

		[Fact]
		public void PublishesMergedTablesAndRereadsThemOnReset()
		{
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				var main = Node<MainNode>(host);
				RootEntity tables = main.DataGetter.Instance;
				Assert.Equal(new[] { "Office", "Lab" }, tables.AddressRangeList.Select(g => g.Name));

				// ToList makes a new list that holds the same entries, so the rename below also
				// reaches the current instance's Lab entry.
				var changed = new RootEntity { AddressRangeList = tables.AddressRangeList.ToList() };
				changed.AddressRangeList[1].Name = "Laboratory";
				main.OverrideCurrentDataInDataGetter(changed);
				Assert.True(main.DataGetter.Dirty);
				// Overriding the data marks both the DataGetter and the snap-in globals dirty.
				Assert.True(main.SnapInGlobals.IsSnapInInDirtyState);

				main.DataGetter.Publish();
				Assert.False(main.DataGetter.Dirty);
				Assert.Contains("<Name>Laboratory</Name>", File.ReadAllText(DatabaseFile));

				// The file is changed behind the node's back, so ResetDataInstance must reread it:
				// Office becomes "Office 1" and Laboratory stays.
				File.WriteAllText(DatabaseFile, File.ReadAllText(DatabaseFile).Replace("<Name>Office</Name>", "<Name>Office 1</Name>"));
				main.ResetDataInstance();
				Assert.Equal(new[] { "Office 1", "Laboratory" }, main.DataGetter.Instance.AddressRangeList.Select(g => g.Name));
			}
			using (var host = StartServerExtension("PRINTSRV01"))
			{
				RootEntity reread = Node<MainNode>(host).DataGetter.Instance;
				Assert.Contains(reread.AddressRangeList, g => g.Name == "Laboratory");
				Assert.Equal(new[] { "HP-Office", "Canon-Floor2" }, reread.TargetList.Single().Targets.Select(t => t.SessionPrinterName));
				Assert.Equal(2, reread.ServerAddressList.Single().Addresses.Count);
				Assert.Equal("OfficePrinters", reread.MapList.Single().TargetGroupReference);
				Assert.Equal(5903, reread.DpmList.Single().BitmaskSettings);
			}
		}
	}
}

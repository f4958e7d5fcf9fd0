/*
 * Checks the snap-in installer against the local machine's real registry, so the console's key is
 * deleted before and after the run to keep earlier runs out of the result.
 */
using System.Collections;
using DalroTo.AutoConnect.MMC;
using Microsoft.Win32;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J01: registering the two snap-ins with the console.</summary>
	public class InstallerTests : StandInTest
	{
		private const string SnapIns = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\MMC\SnapIns\";
		private const string Server = SnapIns + "FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA12D}", Policy = SnapIns + "FX:{01AF5C51-76B5-4AFA-8EDE-0DA19D6AA13D}";

		[Fact]
		public void RegistersTheSnapInsUnlessTheExtendedOneHasAVersion()
		{
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MMC", false);
			// With a Version value on this extended snap-in's key, the installer is expected to
			// register the server snap-in but to write no NameString for the policy one.
			Registry.SetValue(SnapIns + "FX:{8fc0b73a-a0e1-11d1-a7d3-0000f87571e3}", "Version", "1.0");
			try
			{
				new FENNOLIOSnapInInstaller().Install(new Hashtable());
				// The stored version is the full version string of the assembly that holds
				// MainNode.
				Assert.Equal(typeof(MainNode).Assembly.GetName().Version.ToString(), Registry.GetValue(Server, "Version", null));
				Assert.NotNull(Registry.GetValue(Server, "NameString", null));
				Assert.NotNull(Registry.GetValue(Server, "Description", null));
				// SuppressActionsPane is read back as a boxed int, so it compares equal to 1.
				Assert.Equal(1, Registry.GetValue(Server, "SuppressActionsPane", null));
				Assert.Null(Registry.GetValue(Policy, "NameString", null));
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\MMC", false);
			}
		}
	}
}

/*
 * Checks the user-group search filter and printer discovery from the directory.
 */
using System.Linq;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>J27's user-group filter and J30: what the snap-in reads from the directory.</summary>
	public class DirectoryTests : StandInTest
	{
		[Fact]
		public void MatchesTheRowsOfAUsersGroups()
		{
			var filter = new UserGroupSearchFilter();
			// Matches only when the user belongs to the group in the row; another group or an
			// unknown user gives false.
			Assert.True(filter.IsMatch(null, null, "UserGroup", @"\\CORP\Printing Users", "jdoe", true, false));
			Assert.False(filter.IsMatch(null, null, "UserGroup", @"\\CORP\Lab Users", "jdoe", true, false));
			Assert.False(filter.IsMatch(null, null, "UserGroup", @"\\CORP\Printing Users", "nobody", true, false));
		}

		[Fact]
		public void DiscoversThePrintersPublishedInTheDirectory()
		{
			// Sorted by name so the assertions do not depend on discovery order.
			var printers = ActiveDirectoryPrinterDataSource.DiscoverPrinters().OrderBy(p => p.Name).ToList();
			Assert.Equal(new[] { @"Canon-Floor2@\\PRINTSRV02", @"HP-Office@\\PRINTSRV01" }, printers.Select(p => $"{p.Name}@{p.ServerName}"));
			Assert.Equal(new[] { false, true }, printers.Select(p => p.Color));
			Assert.All(printers, p => Assert.True(p.Duplex));
		}
	}
}

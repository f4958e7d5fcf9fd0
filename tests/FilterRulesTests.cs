/*
 * Unit tests with no console host: address-range parsing and matching, a date-span filter,
 * wildcard escaping, group lookups for references, display conversions and bitmask splitting.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.AutoConnect.Data.Validators;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>The rules the grids' filters and the address filter keys rest on.</summary>
	public class FilterRulesTests
	{
		/// <summary>
		/// Accepted forms include dash ranges, bracketed wildcard ranges, a trailing wildcard,
		/// prefix notation, a lone * and IPv6 ranges; an IPv4 range never matches an IPv6 address.
		/// </summary>
		[Theory]
		[InlineData("10.0.0.1-10.0.0.99", "10.0.0.50", true)]
		[InlineData("10.0.0.1-10.0.0.99", "10.0.0.100", false)]
		[InlineData("[10.0.0.* - 10.0.1.*]", "10.0.1.255", true)]
		[InlineData("192.168.1.*", "192.168.2.1", false)]
		[InlineData("10.0.1.0/24", "10.0.1.7", true)]
		[InlineData("10.0.1.0/24", "10.0.2.7", false)]
		[InlineData("*", "172.16.5.4", true)]
		[InlineData("fe80::1-fe80::ff", "fe80::c9", true)]
		[InlineData("10.0.0.1", "fe80::1", false)]
		public void MatchesAddressesAgainstRanges(string range, string address, bool bInRange)
		{
			Assert.Equal(bInRange, new IpRange(range).IsInRange(IPAddress.Parse(address)));
		}

		/// <summary>
		/// A plain word, a reversed range or a prefix over 32 throws FormatException.
		/// </summary>
		[Theory]
		[InlineData("Office")]
		[InlineData("10.0.0.9-10.0.0.1")]
		[InlineData("10.0.0.0/33")]
		public void RejectsWhatIsNoRange(string range)
		{
			Assert.Throws<System.FormatException>(() => new IpRange(range));
		}

		[Fact]
		public void MatchesDatesWithinALessThanSpan()
		{
			var filter = new DalroTo.AutoConnect.MMC.Data.SearchFilters.DateTimeSearchFilter();
			// "< 1.00:00:00" is a one-day span: an hour ago matches, three days ago does not.
			Assert.True(filter.IsMatch(null, null, "DateAndTime", System.DateTime.Now.AddHours(-1), "< 1.00:00:00", false, false));
			Assert.False(filter.IsMatch(null, null, "DateAndTime", System.DateTime.Now.AddDays(-3), "< 1.00:00:00", false, false));
		}

		[Fact]
		public void KeepsLiteralWildcardsEscapedBetweenTypedAndStoredForm()
		{
			// A backslash-escaped % is stored as [%], and Unmask drops the escape altogether.
			Assert.Equal("50[%] off*", WildCardFilter.MaskEscapes(@"50\% off*"));
			Assert.Equal(@"50\% off*", WildCardFilter.UnmaskEscapes("50[%] off*"));
			Assert.Equal("50% off*", WildCardFilter.Unmask(@"50\% off*"));
			// Setting MappableName stores the bracket form in Name as a backslash escape.
			var group = new AddressRangeGroup { MappableName = "Lab [*]" };
			Assert.Equal(@"Lab \*", group.Name);
			Assert.Equal("Lab [*]", group.MappableName);
		}

		[Fact]
		public void FindsTheGroupsAReferenceCanName()
		{
			var root = new RootEntity
			{
				AddressRangeList = new List<AddressRangeGroup> { new AddressRangeGroup { Name = "Office" }, new AddressRangeGroup { Name = "Lab" } },
				ServerAddressList = new List<ServerAddressGroup> { new ServerAddressGroup { Name = "PrintCluster" } }
			};
			// Lookup ignores case, and an unknown name gives null.
			Assert.Equal("Lab", new AddressRangeFilter().GetBackingData<AddressRangeGroup>(root, "lab").Name);
			Assert.Null(new AddressRangeFilter().GetBackingData<AddressRangeGroup>(root, "Home"));
			Assert.Equal(2, new AddressRangeFilter().GetFiltersBackingData(root).Cast<object>().Count());
			// A \\server\printer reference resolves through its server part.
			Assert.Equal("PrintCluster", new ServersFilter().GetBackingData<ServerAddressGroup>(root, @"\\PrintCluster\HP-Office").Name);
			Assert.Equal(typeof(ServerAddressGroup), new ServersFilter().GetFiltersBackingDataType());
		}

		[Fact]
		public void ShowsValuesAsTheGridsDisplayThem()
		{
			// Only the first DNS label of the server name is shown.
			Assert.Equal(@"\\srv01\HP", new TargetStringServerNameFilter().GetDisplayableValue(null, @"\\srv01.corp.example\HP", null));
			Assert.Equal("Maintenance", new ServerStatusFilter().GetDisplayableValue(null, 3, null));
			Assert.Equal(3, new ServerStatusFilter().GetPersistableValue(null, ServerStatus.Maintenance, "3", null));
			Assert.Equal("Waiting for data...", new NullIsPendingStateFilter().GetDisplayableValue(null, null, null));
			// "2.03:04:05" shows as "2 d 03:04", with the seconds dropped.
			Assert.Equal("2 d 03:04", new ServerUpTimeFilter().GetDisplayableValue(null, "2.03:04:05", null));
		}

		[Fact]
		public void ShowsABitmaskAsOneCheckBoxABit()
		{
			// 0x101 has bit 0x1 set, so only the first box is ticked; the 0x0 entry reads false.
			var rule = new MatchingDynamicPrinterMatrix { BitmaskSettings = 0x101 };
			PropertyDescriptor bitmask = TypeDescriptor.GetProperties(rule)["BitmaskSettings"];
			var bits = new BitmaskPropertySplitter().GenerateProperties(bitmask, new[] { "T|W|W=0x1", "T|L|L=0x2", "-|-|-=0x0" }, typeof(bool)).Cast<PropertyDescriptor>().ToList();
			Assert.Equal(new object[] { true, false, false }, bits.Select(b => b.GetValue(rule)));
			bits[1].SetValue(rule, true);
			bits[0].SetValue(rule, false);
			// Setting 0x2 gives 0x103 and clearing 0x1 gives 0x102; bit 0x100, which no entry
			// covers, is preserved.
			Assert.Equal(0x102, rule.BitmaskSettings);
			// The 0x0 entry covers no bit, so it is read-only.
			Assert.True(bits[2].IsReadOnly);
		}
	}
}

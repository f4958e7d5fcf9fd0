using System.Collections.Generic;
using System.Linq;
using DalroTo.AutoConnect.MMC.Data;
using Xunit;

namespace QUAVINIX.Tests
{
	/// <summary>The rules the editors' copies and merges of the tables rest on.</summary>
	public class DataModelTests
	{
		[Fact]
		public void CopiesAndMergesKeepEachEntitysOwnFlags()
		{
			var group = new AddressRangeGroup { Id = "{1}", Name = "Lab", Dirty = true };
			Assert.False(group.Clone<AddressRangeGroup>().Dirty);
			Assert.True(group.Dirty);

			// a group without ranges takes the edited copy's, and keeps its flag when the copy's is cleared
			var edited = new AddressRangeGroup { Id = "{1}", Name = "Lab", Dirty = true, Addresses = new List<AddressRange> { new AddressRange { Id = "{2}", Value = "10.5.0.1", Dirty = true } } };
			group = new AddressRangeGroup { Id = "{1}" };
			group.DeepOverwriteWith(edited, false, true);
			edited.Dirty = false;
			Assert.True(group.Dirty);
			Assert.Equal("10.5.0.1", group.Addresses.Single().Value);
		}
	}
}

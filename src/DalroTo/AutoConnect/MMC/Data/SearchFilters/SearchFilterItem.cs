using System.Windows.Forms;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
	/// <summary>A control of a grid's filter panel, with the name it is listed under.</summary>
	public class SearchFilterItem
	{
		public SearchFilterItem(string displayName, Control control)
		{
			DisplayName = displayName;
			Control = control;
		}

		public string DisplayName { get; }

		public Control Control { get; }
	}
}

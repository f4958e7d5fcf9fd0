using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.MMC.CoreUI.Tools;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
	/// <summary>
	/// special filter for user SIDs - will read all groups a user is in and bind the filter result to the outcome of 
	/// the group check too
	/// </summary>
	public class UserGroupSearchFilter : SimpleSearchFilter
	{
		/// <summary>
		/// enhanced is match version which will check group membership too
		/// </summary>
		public override bool IsMatch(object rootComponent, object component, string propertyName,
			object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
		{
			// Written on every call, since this filter runs once per entry.
			Log.Trace($"UserGroupSearchFilter: value: {value}, compareTo: {compareTo}");

			if (base.IsMatch(rootComponent, component, propertyName, value, compareTo, bExactMatch, bAllowWildcardMatch))
			{
				Log.Info("GroupSearch is base.IsMatch: true. No group search started...");
				return true;
			}

			// Group names are looked up from the search text, and a null input becomes an empty
			// string.
			UserGroups groups = new UserGroups(compareTo as string ?? string.Empty);


			foreach (var name in groups.Groups)
			{
				Log.Info($"GroupSearch checking {name} for {value}.");

				// Each group name is searched with a leading double backslash added to it.
				if (base.IsMatch(rootComponent, component, propertyName, value, $"\\\\{name}", bExactMatch,
					bAllowWildcardMatch))
				{
					Log.Info($"GroupSearch checking {name} for {value}, was match: true");
					return true;
				}
			}

			return false;
		}


	}
}

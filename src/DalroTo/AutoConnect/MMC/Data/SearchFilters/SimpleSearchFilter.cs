using System.Linq;
using System;
using System.Text.RegularExpressions;
using DalroTo.AutoConnect.MMC.Data.Filters;
using System.Reflection;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.SearchFilters
{
	/// <summary>
	/// simple search filter - contains a handy regular expression to filter a search expression
	/// </summary>
	public class SimpleSearchFilter : ISearchFilter
	{
		/// <summary>
		/// Prepares the specifed string to be a regular expression, does the *->% conversion (both aren't
		/// supported by the regex parameter handling), and adds leading and trailing ^ and $ for an exact
		/// match
		/// </summary>
		/// <param name="s">the string to convert</param>
		/// <param name="bExact">indicates whether to add a ^ and $</param>
		/// <returns>string to be used as regexp</returns>
		private static String RegexPrepare(string s, bool bExact)
		{
			// Wildcards are swapped for control characters before escaping so Regex.Escape leaves
			// them alone, and afterwards they become ".*" and ".".
			Func<string, string> reg = x => Regex.Escape(x)
				.Replace("\0", ".*").Replace("\u0001", ".");
			// For example, "a*b?" gives "^a.*b.$" when exact and "a.*b." otherwise.
			return $"{(bExact ? "^" : null)}{reg(s.Replace("*", "\0").Replace("%", "\0").Replace("?", "\u0001"))}{(bExact ? "$" : null)}";
		}

		/// <summary>
		/// removes wildcards from string
		/// </summary>
		/// <param name="s">the string to convert</param>
		/// <returns>string to be used as regexp without wildcard characters</returns>
		private static string RemoveWildcards(string s)
		{
			return s.Replace("*", "").Replace("%", "").Replace("?", "");
		}

		/// <summary>
		/// removes masks from string
		/// </summary>
		/// <param name="s">the string to convert</param>
		/// <returns>string to be used as regexp without masks</returns>
		private static string RemoveMasks(String s)
		{
			return WildCardFilter.Unmask(s);
		}

		/// <summary>
		/// returns true if the specified "value" is contained inside the "compareTo" - function call hint is set to contains
		/// thats why has to first search in compareTo - simple filter can be used on search filter form and within the 
		/// grid itself....
		/// </summary>
		/// <param name="value">value to compare</param>
		/// <param name="compareTo">value to compare against</param>
		/// <returns>true if value is IN compareTo - false otherwise</returns>
		public virtual bool IsMatch(object rootComponent, object component, string propertyName, object value, object compareTo, bool bExactMatch, bool bAllowWildcardMatch)
		{
			// Only string values are checked, so numbers and other objects never match here.
			if (compareTo == null || !(value is string))
			{
				return false;
			}

			var prop = propertyName == null ? null : component?.GetType().GetProperty(propertyName);
			var filter = prop?.GetCustomAttributes(true).OfType<TypeFilterAttribute>().FirstOrDefault()?.FilterType;

			if (filter != null)
			{
				var filterInstance = Activator.CreateInstance(filter) as IDisplayableValueFilter;
				// A type filter turns the raw value into its displayed text so the search is run
				// against what the grid shows.
				value = filterInstance?
					.GetDisplayableValue(rootComponent as DataEntity, value, typeof (String)) ?? value;
			}

			var dataStringValue = value.ToString().ToLower();
			var userInput = compareTo.ToString().ToLower();

			if (!bExactMatch)
			{
				// Substring search while typing; for example, "prn" matches "office-prn-01".
				if (dataStringValue.Contains(userInput))
				{
					return true;
				}
			}

			if (bAllowWildcardMatch)
			{
				if (
					dataStringValue.Contains('%') ||
					dataStringValue.Contains('*') ||
					dataStringValue.Contains('?') ||
					userInput.Contains('%') ||
					userInput.Contains('*') ||
					userInput.Contains('?')
					)
				{
					// if either of them contains a wildcard, we'll have to check both (!) strings if the
					// search parameter is matching
					bool bInputPatternMatch = false;

					// check if the searched value is matching (this may contain a wildcard)
					if (userInput.Contains('%') || userInput.Contains('*') || userInput.Contains('?'))
					{
						// Wildcards are removed from the data side so that only the user's pattern
						// is treated as a pattern.
						Regex inputPattern = new Regex(RegexPrepare(userInput, bExactMatch));
						bInputPatternMatch = inputPattern.IsMatch(RemoveWildcards(dataStringValue));
					}

					// if value contains a wildcard (could be accidentally) search this value as well...
					Regex valuePattern = new Regex(RegexPrepare(dataStringValue, bExactMatch));
					// The data value is also tried as a pattern against the input with its
					// wildcards removed.
					return (valuePattern.IsMatch(RemoveWildcards(userInput)) || bInputPatternMatch);
				}
			}


			if (bExactMatch && string.Compare(dataStringValue, userInput, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}

			return false;
		}
	}
}

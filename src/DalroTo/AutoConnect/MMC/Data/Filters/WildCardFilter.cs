using System.Text.RegularExpressions;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>
    /// Texts that may hold the wildcards %, * (any text) and ? (one character). A wildcard meant
    /// literally is escaped: with a backslash where it is typed (\%), in brackets where it is
    /// stored ([%]).
    /// </summary>
    public class WildCardFilter : DisplayableValueFilterBase
    {
        /// <summary>From the typed form to the stored one, e.g. "50\%" gives "50[%]".</summary>
        public static string MaskEscapes(string s) => s == null ? null : Regex.Replace(s, @"\\([%*?\\])", "[$1]");

        /// <summary>From the stored form to the typed one, e.g. "50[%]" gives "50\%".</summary>
        public static string UnmaskEscapes(string s) => s == null ? null : Regex.Replace(s, @"\[([%*?\\])\]", @"\$1");

        /// <summary>The literal text, escapes removed, e.g. "50\%" and "50[%]" both give "50%".</summary>
        public static string Unmask(string s) => s == null ? null : Regex.Replace(Regex.Replace(s, @"\[([%*?\\])\]", "$1"), @"\\([%*?\\])", "$1");
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DalroTo.AutoConnect.MMC.Data;
using DalroTo.MMC.CoreUI.UserControls;


namespace DalroTo.AutoConnect.MMC.Data.Filters {
    /// <summary>
    /// Strips Unicode "other" category characters (control, format, private-use, surrogate,
    /// unassigned) from string values on both the display and persist paths, so text with such
    /// characters is shown and stored the same way.
    /// </summary>
    public class CharactersFilter : IDisplayableValueFilter, IHintGenerator {
        /// <summary>
        /// Applies the filter on DisplayableValue.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public object GetDisplayableValue(DataEntity root, object source, Type outType) {
            // Non-string values pass through untouched, so numbers, booleans and null reach the
            // grid as they came.
            if (source is string) source = applyFilter((string)source);
            return source;
        }

        /// <summary>
        /// Applies the filter on PersistableValue.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        /// <param name="convertedSource">The converted source.</param>
        public object GetPersistableValue(DataEntity root, object source, object convertedSource, Type outType) {
            // Only the converted value is filtered; the raw source is ignored here, so whatever
            // conversion produced is what gets cleaned.
            if (convertedSource is string) convertedSource = applyFilter((string)convertedSource);
            return convertedSource;
        }

        /// <summary>
        /// Static Method for removing illegal chars
        /// </summary>
        public static string applyFilter(string str) {
            // Null becomes an empty string rather than null, so callers of this helper never
            // receive null. A run such as a tab followed by a newline is removed in one match.
            if (str != null)
                return Regex.Replace(str, @"\p{C}+", string.Empty);
            else
                return string.Empty;
        }

        /// <summary>
        ///     Returns the hint value.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public string GetHintValue(DataEntity root, object source) {
            // The hint is the filtered text itself; a non-string source gives null because the "as
            // string" cast fails.
            return GetDisplayableValue(root, source, source == null ? null : source.GetType()) as string;
        }

        public string GetHintHeaderValue(object source, string name) {
            return null;
        }

        #region IDisplayableValueFilter Members

        /// <summary>
        /// A filter can be allowed to retrieve data from the system (using DataEntity.Retrieve).
        /// It can also be forbidden to do so.
        /// </summary>
        /// <typeparam name="TOut">Type of the entity that you would like to get.</typeparam>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public TOut GetBackingData<TOut>(DataEntity root, object source) where TOut : DataEntity {
            return null;
        }

        /// <summary>
        /// Returns the objects that should appear in the filter list.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        public IEnumerable GetFiltersBackingData(DataEntity root) {
            // An empty sequence rather than null, unlike the other filters here, so callers may
            // enumerate it directly.
            yield break;
        }

        /// <summary>
        /// This method should return template of entity used in GetFiltersBackingData method.
        /// </summary>
        /// <returns>template of entity used in GetFiltersBackingData method</returns>
        public Type GetFiltersBackingDataType() {
            return null;
        }

        #endregion
    }
}

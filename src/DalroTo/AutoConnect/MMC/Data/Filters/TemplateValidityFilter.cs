using System;
using System.Collections;

using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.Data.Filters {
    /// <summary>
    /// Shows a warning icon only for templates flagged invalid; valid ones get an empty image
    /// object so the cell stays blank.
    /// </summary>
    public class TemplateValidityFilter : IDisplayableValueFilter, IHintGenerator {
        /// <summary>
        /// Applies the filter on DisplayableValue (override for the specific filter logic).
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        virtual public object GetDisplayableValue(DataEntity root, object source, Type outType) {
            // Only a boxed bool is handled; any other value, including null, gives an empty
            // string.
            if (source is bool) {
                // False means invalid and gets the warning icon.
                if (!(bool)source)
                    return new MappingGridViewImage() { Image = Resources.eventlogWarn.ToBitmap(), Text = "" };
                else
                    return new MappingGridViewImage() { };
            }
            return string.Empty;
        }

        /// <summary>
        /// Applies the filter on PersistableValue.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        /// <param name="convertedSource">The converted source.</param>
        public object GetPersistableValue(DataEntity root, object source, object convertedSource, Type outType) {
            return null;
        }

        /// <summary>
        ///     Returns the hint value.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public string GetHintValue(DataEntity root, object source) {
            // GetDisplayableValue never returns a string for a bool, so hints are an empty string
            // for bools and for all other inputs.
            return GetDisplayableValue(root, source, null) as string;
        }

        public string GetHintHeaderValue(object source, string name) {
            return string.Empty;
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
            return null;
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

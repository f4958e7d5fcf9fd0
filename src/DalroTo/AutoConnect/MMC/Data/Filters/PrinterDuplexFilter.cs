using System;
using System.Collections;

using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.Data.Filters {
    /// <summary>
    /// Same pattern as the colour filter, for duplex capability: an integer becomes an icon with
    /// the enum state kept in Hint for the tooltip.
    /// </summary>
    public class PrinterDuplexFilter : IDisplayableValueFilter, IHintGenerator {
        /// <summary>
        /// Applies the filter on DisplayableValue (override for the specific filter logic).
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        virtual public object GetDisplayableValue(DataEntity root, object source, Type outType) {
            // Only a boxed Int32 is converted; other numeric types end up as an empty string.
            if (source is Int32) {
                PrinterDuplexState state = PrinterDuplexState.NotSet;
                try {
                    // An integer with no matching member still converts without throwing, but no
                    // case below matches it, so the cell gets an empty string.
                    state = (PrinterDuplexState)Enum.ToObject(typeof(PrinterDuplexState), source);
                }
                catch (Exception e) {
                    Log.Err(e,
                        "Could not convert PrinterDuplexState to internal structure.",
                        "GetDisplayableValue");
                }
                // NotSet returns an image object without a picture, which leaves the cell blank
                // but still lets a hint be generated.
                switch (state) {
                    case PrinterDuplexState.Available: return new MappingGridViewImage() { Image = Resources.duplex_print.ToBitmap(), Hint = state }; 
                    case PrinterDuplexState.NotSet: return new MappingGridViewImage() { Hint = state }; 
                    case PrinterDuplexState.Unavailable: return new MappingGridViewImage() { Image = Resources.duplex_disabled_print.ToBitmap(), Hint = state };
                }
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
            // Display-only: persisting always yields null.
            return null;
        }

        /// <summary>
        ///     Returns the hint value.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public string GetHintValue(DataEntity root, object source) {
            // Works on the image object built above; a raw integer or any other type gives an
            // empty hint.
            if (source is MappingGridViewImage) {
                PrinterDuplexState state = PrinterDuplexState.NotSet;
                try {
                    // On conversion failure the state stays NotSet, so a readable name is still
                    // returned.
                    state = (PrinterDuplexState)Enum.ToObject(typeof(PrinterDuplexState),
                        ((MappingGridViewImage)source).Hint);
                }
                catch (Exception e) {
                    Log.Err(e,
                        "Could not convert data to PrinterDuplexState.",
                        "GetHintValue");
                }
                return DalroTo.AutoConnect.MMC.Types.Helpers.GetDisplayName(state);
            }
            return string.Empty;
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

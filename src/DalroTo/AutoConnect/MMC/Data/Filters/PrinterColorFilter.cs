using System;
using System.Drawing;
using System.Collections;

using DalroTo.AutoConnect.MMC.Data;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.UserControls;

namespace DalroTo.AutoConnect.MMC.Data.Filters {
    /// <summary>
    /// Turns an integer colour capability into a grid icon whose Hint carries the enum state, which
    /// GetHintValue later turns back into readable text.
    /// </summary>
    public class PrinterColorFilter : IDisplayableValueFilter, IHintGenerator {
        /// <summary>
        /// Applies the filter on DisplayableValue (override for the specific filter logic).
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        virtual public object GetDisplayableValue(DataEntity root, object source, Type outType) {
            // Only a boxed Int32 is handled; other integer types such as long or short fall
            // through to an empty string.
            if (source is Int32) {
                PrinterColorState state = PrinterColorState.NotSet;
                try {
                    // Enum.ToObject accepts integers with no matching member, so an unknown value
                    // yields a state that matches no case below and returns an empty string.
                    state = (PrinterColorState)Enum.ToObject(typeof(PrinterColorState), source);
                }
                catch (Exception e) {
                    Log.Err(e,
                        "Could not convert PrinterColorState to internal structure.",
                        "GetDisplayableValue");
                }
                // NotSet gives an image object with no picture, so the cell stays blank while
                // still carrying a hint.
                switch (state) {
                    case PrinterColorState.Available: return new MappingGridViewImage() { Image = Resources.color_print.ToBitmap(), Hint = state };
                    case PrinterColorState.NotSet: return new MappingGridViewImage() { Hint = state };
                    case PrinterColorState.Unavailable: return new MappingGridViewImage() { Image = Resources.bw_print.ToBitmap(), Hint = state };
                }
            }
            // An empty string rather than null is the fallback for every unhandled input.
            return string.Empty;
        }

        /// <summary>
        /// Applies the filter on PersistableValue.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        /// <param name="convertedSource">The converted source.</param>
        public object GetPersistableValue(DataEntity root, object source, object convertedSource, Type outType) {
            // Display-only: this filter never writes a value back.
            return null;
        }

        /// <summary>
        ///     Returns the hint value.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public string GetHintValue(DataEntity root, object source) {
            // Expects the image object produced by GetDisplayableValue, not the raw integer; any
            // other source gives an empty hint.
            if (source is MappingGridViewImage) {
                PrinterColorState state = PrinterColorState.NotSet;
                try {
                    // If the conversion fails the state stays NotSet, so the hint shows the NotSet
                    // display name instead of throwing.
                    state = (PrinterColorState)Enum.ToObject(typeof(PrinterColorState),
                        ((MappingGridViewImage)source).Hint);
                }
                catch (Exception e) {
                    Log.Err(e,
                        "Could not convert data to PrinterColorState.",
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

/*
 * Maps EventLogEntryType values to grid cells with a level icon and resource text, and reads hint
 * text back from those cells. The display and hint methods override the inherited filter; the
 * other members come from EventTaskCategoryFilter.
 */
using System;
using System.Diagnostics;

namespace DalroTo.AutoConnect.MMC.Data.Filters {
    public class EventLogLevelFilter : EventTaskCategoryFilter {
        /// <summary>
        /// Applies the filter on DisplayableValue.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        override public object GetDisplayableValue(DataEntity root, object source, Type outType) {
            // A source of any other type, or a level not listed below (such as SuccessAudit),
            // falls through to the empty string.
            if (source is EventLogEntryType) {
                switch ((EventLogEntryType)source) {
                    case EventLogEntryType.Error: return new DalroTo.MMC.CoreUI.UserControls.MappingGridViewImage() { Image = Resources.eventlogError.ToBitmap(), Text = string.Format("{0}", Resources.LOGLEVEL_Error) };
                    case EventLogEntryType.Warning: return new DalroTo.MMC.CoreUI.UserControls.MappingGridViewImage() { Image = Resources.eventlogWarn.ToBitmap(), Text = string.Format("{0}", Resources.LOGLEVEL_Warning) };
                    case EventLogEntryType.Information: return new DalroTo.MMC.CoreUI.UserControls.MappingGridViewImage() { Image = Resources.eventlogInfo.ToBitmap(), Text = string.Format("{0}", Resources.LOGLEVEL_Information) };
                }
            }
            return string.Empty;
        }

        /// <summary>
        ///     Returns the hint value.
        /// </summary>
        /// <param name="root">Datastructure root.</param>
        /// <param name="source">The source.</param>
        public override string GetHintValue(DataEntity root, object source) {
            // A null source becomes string.Empty here, so the cast below yields null and the hint
            // is empty.
            if (source == null) source = GetDisplayableValue(root, source, null);
            // Only a MappingGridViewImage built by GetDisplayableValue gives text; a raw
            // EventLogEntryType gives an empty hint.
            return (source as DalroTo.MMC.CoreUI.UserControls.MappingGridViewImage)?.Text ?? string.Empty;
        }
    }
}

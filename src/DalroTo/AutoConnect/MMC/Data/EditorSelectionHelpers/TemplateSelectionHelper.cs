/*
 * Selection helper whose Filter returns a new PrinterTemplatesFilter over the current BackingData
 * on every read, so a replaced data source is picked up.
 */
using DalroTo.AutoConnect.MMC.Data.Filters;

namespace DalroTo.AutoConnect.MMC.Data.EditorSelectionHelpers
{
    public class TemplateSelectionHelper : ISelectionHelper
    {
        public ISelectionHelperDataSource BackingData { get; set; }
        public IDisplayableValueFilter Filter
        {
            get { return new PrinterTemplatesFilter(BackingData); }
        }
    }
}

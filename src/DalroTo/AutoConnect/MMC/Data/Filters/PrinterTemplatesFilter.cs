using System;
using System.Collections;
using DalroTo.AutoConnect.MMC.Data.EditorSelectionHelpers;

namespace DalroTo.AutoConnect.MMC.Data.Filters
{
    /// <summary>A target that names a printer template: the templates of the server are what can be chosen.</summary>
    public class PrinterTemplatesFilter : DisplayableValueFilterBase
    {
        private readonly ISelectionHelperDataSource templates_;

        public PrinterTemplatesFilter(ISelectionHelperDataSource templates)
        {
            templates_ = templates;
        }

        public override IEnumerable GetFiltersBackingData(DataEntity root) => templates_?.GetSelectionHelperData();

        public override Type GetFiltersBackingDataType() => typeof(PrinterTemplateList);
    }
}

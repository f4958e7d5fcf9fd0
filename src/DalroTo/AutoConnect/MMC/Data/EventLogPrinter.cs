/*
 * Describes one printer affected by an event log entry, shown as a row nested under an EventLog.
 * Its visible properties carry caption keys and column widths. Its two integer codes are rendered
 * through filter types rather than shown as numbers. Raw text and client properties stay hidden.
 */
using System;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
	/// <summary>
	/// EventLog Printer Entity (for Eventlog Nodes)
	/// </summary>
	[Serializable]
    public class EventLogPrinter : DataEntity
    {
        /// <summary>
        /// Kept as an integer error code, but it appears under the State caption in a narrow
        /// 25-wide column. The state filter turns the code into its shown form.
        /// </summary>
        [LocalizedDisplayName("COLCAP_State")]
        [DefaultColumnWidth(25)]
        [TypeFilter(typeof(EventPrinterStateFilter))]
        public Int32 SubError { get; set; }

        /// <summary>
        /// The operation code is likewise an integer mapped to display text by the operation
        /// filter.
        /// </summary>
        [DefaultColumnWidth(75)]
        [TypeFilter(typeof(EventPrinterOperationFilter))]
        [LocalizedDisplayName("COLCAP_Operation")]
        public Int32 OperationType { get; set; }

        [LocalizedDisplayName("COLCAP_PrinterName")]
        [DefaultColumnWidth(150)]
        public String Name { get; set; }

        [LocalizedDisplayName("COLCAP_Class")]
        [DefaultColumnWidth(75)]
        public String Class { get; set; }

        [LocalizedDisplayName("COLCAP_Default")]
        [DefaultColumnWidth(50)]
        public String Default { get; set; }

        [LocalizedDisplayName("COLCAP_Template")]
        [DefaultColumnWidth(150)]
        public String Template { get; set; }

        /// <summary>
        /// Hidden from the columns, yet still serialized with the rest of the entity.
        /// </summary>
        [Browsable(false)]
        public String TextData { get; set; }

        [Browsable(false)]
        public String ClientProperties { get; set; }
        
        [Browsable(false)]
        public override string Comment { get; set; }
    }
}

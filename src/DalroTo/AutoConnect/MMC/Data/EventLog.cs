/*
 * Defines the serializable event log records that the console lists in grid columns. EventLogList
 * wraps a list of EventLog entries. Each EventLog row carries per-column display metadata through
 * attributes: a caption key, a default width, and filter or search keys. Properties marked
 * Browsable(false) stay with the entity but are not exposed as columns, including the nested
 * EventLogPrinter records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
	/// <summary>
	/// This represents the EventLog list
	/// </summary>
	[Serializable]
	public class EventLogList : DataEntity
	{
		/// <summary>
		/// Holds the whole set of entries as one DataEntity so the list can be passed around as a
		/// single object; it is null until assigned.
		/// </summary>
		public List<EventLog> EventLogs { get; set; }
	}

	/// <summary>
	/// This represents the EventLog node
	/// </summary>
	[Serializable]
	public class EventLog : DataEntity
	{

		/// <summary>
		/// Uses the System.Diagnostics entry type, so values are limited to that enum's members,
		/// and the display is routed through its own level filter.
		/// </summary>
		[LocalizedDisplayName("COLCAP_Level")]
		[DefaultColumnWidth(100)]
		[TypeFilter(typeof(EventLogLevelFilter))]
		[FilterKey("Level")]
		public EventLogEntryType Level { get; set; }

		[LocalizedDisplayName("COLCAP_EventId")]
		[DefaultColumnWidth(75)]
		[FilterKey("Id")]
		public Int64 EventId { get; set; }

		/// <summary>
		/// Unlike the other columns, this filter key passes a null key plus a dedicated date-time
		/// search filter type.
		/// </summary>
		[LocalizedDisplayName("COLCAP_DateAndTime")]
		[DefaultColumnWidth(125)]
		[TypeFilter(typeof(MediumDateTimeFilter))]
		[FilterKey(null, typeof(DateTimeSearchFilter))]
		public DateTime DateAndTime { get; set; }

		[LocalizedDisplayName("COLCAP_ClientIP")]
		[DefaultColumnWidth(100)]
		[FilterKey("IP")]
		public String ClientIP { get; set; }

		[LocalizedDisplayName("COLCAP_ClientName")]
		[DefaultColumnWidth(100)]
		[FilterKey("Client")]
		public String ClientName { get; set; }

		[LocalizedDisplayName("COLCAP_User")]
		[DefaultColumnWidth(120)]
		[FilterKey("User")]
		public String User { get; set; }

		/// <summary>
		/// Stored as a raw integer and turned into readable text by the task category filter.
		/// </summary>
		[LocalizedDisplayName("COLCAP_Category")]
		[DefaultColumnWidth(150)]
		[FilterKey("Category")]
		[TypeFilter(typeof(EventTaskCategoryFilter))]
		public Int32 TaskCategory { get; set; }
		

		[Browsable(false)]
		public String Source { get; set; }

		[Browsable(false)]
		public String ClientType { get; set; }

		[Browsable(false)]
		public override string Comment { get; set; }

		[Browsable(false)]
		public String TextData { get; set; }

        /// <summary>
        /// Printer details attached to the event; hidden from the column set and null unless
        /// filled.
        /// </summary>
        [Browsable(false)]
        public List<EventLogPrinter> Printers { get; set; }
	}
}

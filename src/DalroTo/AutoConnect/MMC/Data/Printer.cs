/*
 * Defines the serializable printer rows and a list wrapper for passing them as one DataEntity.
 * Visible properties get caption keys and 100-wide columns. Flags and technical details such as
 * port, color and duplex are hidden with Browsable(false) but still travel with the entity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class PrinterList : DataEntity
    {
        public List<Printer> Printers { get; set; }
    }

    [Serializable]
    public class Printer : DataEntity
    {
        /// <summary>
        /// A narrow 25-wide column holding the row's selection flag.
        /// </summary>
        [LocalizedDisplayName("COLCAP_Selected")]
        [DefaultColumnWidth(25)]
        public Boolean Selected { get; set; }

        /// <summary>
        /// Hidden flag marking the printer as not valid; it defaults to false.
        /// </summary>
        [Browsable(false)]
        public Boolean Invalid { get; set; }

        [Browsable(false)]
        public Boolean IsShared { get; set; }

        [LocalizedDisplayName("COLCAP_PrinterName")]
        [DefaultColumnWidth(100)]
        public String Name { get; set; }


        [LocalizedDisplayName("COLCAP_ShareName")]
        [DefaultColumnWidth(100)]
        public String ShareName { get; set; }


        [LocalizedDisplayName("COLCAP_ServerName")]
        [DefaultColumnWidth(100)]
        public String ServerName { get; set; }


        /// <summary>
        /// The driver name is shown under the printer model caption.
        /// </summary>
        [LocalizedDisplayName("COLCAP_PrinterModel")]
        [DefaultColumnWidth(100)]
        public String Driver { get; set; }


        [LocalizedDisplayName("COLCAP_PrinterLocation")]
        [DefaultColumnWidth(100)]
        public String Location { get; set; }

        /// <summary>
        /// Port, Color and Duplex are hidden from the columns but kept on the entity.
        /// </summary>
        [Browsable(false)]
        public String Port { get; set; }


        [Browsable(false)]
        public Boolean Color { get; set; }

        [Browsable(false)]
        public Boolean Duplex { get; set; }
    }
}

/*
 * A serializable row of integer settings whose property names mirror the columns of
 * MatchingDynamicPrinterMatrix. Each property declares a default cell value: 1 for most, 0 for
 * ClassName and 59647 for BitmaskSettings. The identifier is written to XML as an ID element.
 */
using System;
using DalroTo.MMC.CoreUI.Types;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class FilterDynamicPrinterMatrix : DataEntity, IIdentityEntity
    {
        [Browsable(false)]
        [XmlElement("ID")]
        public string Id { get; set; }

        [DefaultCellValue(1)]
        public int AddressRangeGroupReference { get; set; }

        [DefaultCellValue(1)]
        public int ClientName { get; set; }

        [DefaultCellValue(1)]
        public int DriverName { get; set; }

        [DefaultCellValue(1)]
        public int PrinterName { get; set; }

        [DefaultCellValue(0)]
        public int ClassName { get; set; }

        [DefaultCellValue(1)]
        public int UserOrGroupName { get; set; }

        [DefaultCellValue(59647)]
        public int BitmaskSettings { get; set; }
    }
}

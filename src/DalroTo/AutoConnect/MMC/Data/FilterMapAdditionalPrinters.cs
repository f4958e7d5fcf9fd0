/*
 * A serializable row of integer settings named after columns of MatchingMapAdditionalPrinters,
 * each defaulting to 1 except MacAddress at 0.
 */
using System;
using DalroTo.MMC.CoreUI.Types;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class FilterMapAdditionalPrinters : DataEntity, IIdentityEntity
    {
        [Browsable(false)]
        [XmlElement("ID")]
        public string Id { get; set; }

        [DefaultCellValue(1)]
        public int UserOrGroupName { get; set; }

        [DefaultCellValue(1)]
        public int AddressRangeGroupReference { get; set; }

        [DefaultCellValue(1)]
        public int ClientName { get; set; }

        /// <summary>
        /// Serialized under the element name MACAddress, the same name the string MacAddress uses
        /// in MatchingMapAdditionalPrinters.
        /// </summary>
        [XmlElement(ElementName = "MACAddress")]
        [DefaultCellValue(0)]
        public int MacAddress { get; set; }
    }
}

/*
 * One ordered rule row that maps additional printers. It holds a default-printer flag stored as an
 * int, string match columns for user or group, address range group, MAC address and client name,
 * and a reference by name to a TargetGroup. Each column declares its caption, comma-separated
 * column name, width, default cell, filters and validator through attributes. The address group
 * reference has the same XML-ignored mappable form as in MatchingDynamicPrinterMatrix.
 */
using System;

using DalroTo.MMC.CoreUI.Types;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.Data.EditorHelpers;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using System.Xml.Serialization;
using System.ComponentModel;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class MatchingMapAdditionalPrinters : DataEntity, IIdentityEntity, IHasOrder
    {
        [XmlElement("ID")]
        [Browsable(false)]
        public string Id { get; set; }

        /// <summary>
        /// Stored and serialized as an int but declared to be read as bool. It has a checkbox cell,
        /// a BooleanSearchFilter and DefaultPrinterPropertyChange as its field validator.
        /// </summary>
        [LocalizedDisplayName("COLCAP_Default")]
        [CommaSeperatedValueName("DefaultPrinter")]
        [DefaultColumnWidth(50)]
        [InterpretAsType(typeof(bool))]
        [FieldValidatorCallback(typeof(DefaultPrinterPropertyChange))]
        [FilterKey("Default", typeof(BooleanSearchFilter))]
        [MappingGridCellTemplate(typeof (DynamicErrorIconCheckBoxCell), Parameter = typeof (bool))]
        public int SpecifiesDefaultPrinter { get; set; }

        [LocalizedDisplayName("COLCAP_UserGroup")]
        [CommaSeperatedValueName("UserGroup")]
        [DefaultColumnWidth(130)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("User", typeof(UserGroupSearchFilter))]
        public string UserOrGroupName { get; set; }

        [LocalizedDisplayName("COLCAP_IpRangeGroup")]
        [CommaSeperatedValueName("IPRange")]
        [References(typeof(AddressRangeGroup), "Name")]
        [DefaultColumnWidth(150)]
        [DefaultCellValue("*")]
        [TypeFilter(typeof(AddressRangeFilter))]
        [FilterKey("IP", typeof(AddressRangeSearchFilter))]
        [FieldValidatorCallback(typeof (IPRangeValidator))]
        [MappingGridCellTemplate(typeof(DalroTo.MMC.CoreUI.Types.DynamicErrorIconTextBoxCell), Parameter = typeof(string))]
        public string AddressRangeGroupReference { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public string MappableAddressRangeGroupReference
        {
            // Reading filters characters and then masks escapes. Writing filters and then unmasks,
            // so AddressRangeGroupReference keeps the unmasked text that goes to XML.
            get { return WildCardFilter.MaskEscapes(CharactersFilter.applyFilter(this.AddressRangeGroupReference)); } 
            set { this.AddressRangeGroupReference = WildCardFilter.UnmaskEscapes(CharactersFilter.applyFilter(value)); } 
        }

        /// <summary>
        /// Written to XML under the element name MACAddress instead of the property name.
        /// </summary>
        [LocalizedDisplayName("COLCAP_MacAddress")]
        [DefaultColumnWidth(100)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("MAC")]
        [XmlElement(ElementName = "MACAddress")]
        public string MacAddress { get; set; }

        [LocalizedDisplayName("COLCAP_ClientName")]
        [DefaultColumnWidth(100)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("Client")]
        public string ClientName { get; set; }

        /// <summary>
        /// Matched against TargetGroup.Name, whose setter filters characters. It is validated by
        /// MapAdditionalPrinterTargetStringValidator under the MapAdditionalPrinters discriminator.
        /// </summary>
        [LocalizedDisplayName("COLCAP_TargetPrnGroup")]
        [CommaSeperatedValueName("Destination")]
        [References(typeof(TargetGroup), "Name")]
        [DefaultColumnWidth(280)]
        [FieldValidatorCallback(typeof (MapAdditionalPrinterTargetStringValidator))]
        [MappingGridCellTemplate(typeof(MappingTableTargetStringTextBoxCell), Parameter = typeof(TargetStringSpecialType), Discriminator = EntityDataType.MapAdditionalPrinters)]
        [TypeFilter(typeof(TargetsFilter))]
        [ColumnHideability(Hideable = false)]
        public string TargetGroupReference { get; set; }

        /// <summary>
        /// Hidden from browsing, but still written to XML because it has no XmlIgnore.
        /// </summary>
        [Browsable(false)]
        public int Order { get; set; }

        /// <summary>
        /// An auto-property override, so values are stored as assigned. Only the CharactersFilter
        /// attribute is attached.
        /// </summary>
        [TypeFilter(typeof(CharactersFilter))]
        [ColumnHideability(Hideable = false)]
        public override string Comment { get; set; }
    }
}

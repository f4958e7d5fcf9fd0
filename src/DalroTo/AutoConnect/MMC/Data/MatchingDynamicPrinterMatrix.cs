/*
 * One ordered rule row of the dynamic printer matrix. It has string match columns for an address
 * range group, client, driver, printer, class and user or group, an integer bitmask of client
 * types and protocols, and a target string that refers to a ServerAddressGroup by name. Attributes
 * on each property declare its caption, width, default cell, input filter, search key and
 * comma-separated column name. These attributes do nothing by themselves and only matter where
 * other code reads them.
 */
using System;

using DalroTo.MMC.CoreUI.Types;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.AutoConnect.MMC.Data.Converters;
using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.Data.EditorSelectionHelpers;
using DalroTo.AutoConnect.MMC.Data.Retriever;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions;
using System.Xml.Serialization;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class MatchingDynamicPrinterMatrix : DataEntity, IIdentityEntity, IHasOrder
    {
        [Browsable(false)]
        [XmlElement("ID")]
        public string Id { get; set; }

        /// <summary>
        /// Refers to AddressRangeGroup by Name and is validated with the same IPRangeValidator as
        /// AddressRange.Value. A new row starts with "*", while the wildcard columns below start
        /// with "%".
        /// </summary>
        [LocalizedDisplayName("COLCAP_IpRangeGroup")]
        [References(typeof(AddressRangeGroup), "Name")]
        [DefaultColumnWidth(130)]
        [DefaultCellValue("*")]
        [TypeFilter(typeof (AddressRangeFilter))]
        [FilterKey("IP", typeof (AddressRangeSearchFilter))]
        [FieldValidatorCallback(typeof(IPRangeValidator))]
        [MappingGridCellTemplate(typeof(DalroTo.MMC.CoreUI.Types.DynamicErrorIconTextBoxCell), Parameter = typeof (string))]
        [CommaSeperatedValueName("IPRange")]
        public string AddressRangeGroupReference { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public string MappableAddressRangeGroupReference
        {
            // The getter filters characters and then masks escapes. The setter filters the masked
            // input and unmasks it. Because this property is XML-ignored, the unmasked
            // AddressRangeGroupReference is what gets serialized.
            get { return WildCardFilter.MaskEscapes(CharactersFilter.applyFilter(this.AddressRangeGroupReference)); }
            set { this.AddressRangeGroupReference = WildCardFilter.UnmaskEscapes(CharactersFilter.applyFilter(value)); }
        }  

        /// <summary>
        /// Hidden from browsing, but still written to XML because it has no XmlIgnore.
        /// </summary>
        [Browsable(false)]
        public int Order { get; set; }

        [LocalizedDisplayName("COLCAP_ClientName")]
        [DefaultColumnWidth(100)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("Client")]
        public string ClientName { get; set; }

        [LocalizedDisplayName("COLCAP_DriverName")]
        [DefaultColumnWidth(190)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("Driver")]
        public string DriverName { get; set; }

        [LocalizedDisplayName("COLCAP_PrinterName")]
        [DefaultColumnWidth(190)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("Printer")]
        public string PrinterName { get; set; }

        [LocalizedDisplayName("COLCAP_ClassName")]
        [DefaultColumnWidth(70)]
        [DefaultCellValue("%")]
        [DefaultColumnVisibility(false)]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("Class")]
        public string ClassName { get; set; }

        [LocalizedDisplayName("COLCAP_UserGroup")]
        [DefaultColumnWidth(70)]
        [DefaultCellValue("%")]
        [TypeFilter(typeof(WildCardFilter))]
        [FilterKey("User", typeof(UserGroupSearchFilter))]
        [CommaSeperatedValueName("UserGroup")]
        public string UserOrGroupName { get; set; }

        /// <summary>
        /// Each SplitProperty entry ties one caption and label to a bit, so this int splits into
        /// bool values. Client types use 0x1 to 0x20, and protocols use 0x100, 0x200, 0x400 and
        /// 0x1000. The default 5903 is 0x170F, which is 0x1+0x2+0x4+0x8 plus
        /// 0x100+0x200+0x400+0x1000. A new row therefore has Win, Linux, Java and WinCE set along
        /// with all four protocols, while 0x10 and 0x20 are clear. BitmaskFilterKey covers all ten
        /// flags, but CommaSeperatedValueBitmask names only eight and omits 0x10 and 0x20.
        /// </summary>
        [DefaultCellValue(5903)]
        [DefaultColumnWidth(22)]
        [SplitProperty(typeof(BitmaskPropertySplitter), typeof(bool), 
            "COLCAP_TYPE_ClientType|COLCAP_CHK_Win|W=0x1",
            "COLCAP_TYPE_ClientType|COLCAP_CHK_Appl|A=0x10",
            "COLCAP_TYPE_ClientType|COLCAP_CHK_Linux|L=0x2",
            "COLCAP_TYPE_ClientType|COLCAP_CHK_Java|J=0x4",
            "COLCAP_TYPE_ClientType|COLCAP_CHK_ThinClient|T=0x20",
            "COLCAP_TYPE_ClientType|COLCAP_CHK_WinCE|x=0x8",
            "-|-|-=0x0",
            "COLCAP_TYPE_Protocols|COLCAP_CHK_TcpIp|T|H=0x100",
            "COLCAP_TYPE_Protocols|COLCAP_CHK_Rdp|R|H=0x200",
            "COLCAP_TYPE_Protocols|COLCAP_CHK_Ica|I|H=0x400",
            "COLCAP_TYPE_Protocols|COLCAP_CHK_PCoIP|P|H=0x1000"
        )]
        [BitmaskFilterKey("Win", 1, "COLCAP_TYPE_ClientType|COLCAP_CHK_Win|W=0x1", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("TypeWin", 1)]
        [BitmaskFilterKey("Mac", 16, "COLCAP_TYPE_ClientType|COLCAP_CHK_Appl|A=0x10", typeof(BitmaskSearchFilter))]
        [BitmaskFilterKey("Linux", 2, "COLCAP_TYPE_ClientType|COLCAP_CHK_Linux|L=0x2", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("TypeLinux", 2)]
        [BitmaskFilterKey("Java", 4, "COLCAP_TYPE_ClientType|COLCAP_CHK_Java|J=0x4", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("TypeJava", 4)]
        [BitmaskFilterKey("Thin", 32, "COLCAP_TYPE_ClientType|COLCAP_CHK_ThinClient|T=0x20", typeof(BitmaskSearchFilter))]
        [BitmaskFilterKey("CE", 8, "COLCAP_TYPE_ClientType|COLCAP_CHK_WinCE|x=0x8", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("TypeCE", 8)]
        [BitmaskFilterKey("TCPIP", 256, "COLCAP_TYPE_Protocols|COLCAP_CHK_TcpIp|T|H=0x100", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("TCPIP", 256)]
        [BitmaskFilterKey("RDP", 512, "COLCAP_TYPE_Protocols|COLCAP_CHK_Rdp|R|H=0x200", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("RDP", 512)]
        [BitmaskFilterKey("ICA", 1024, "COLCAP_TYPE_Protocols|COLCAP_CHK_Ica|I|H=0x400", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("ICA", 1024)]
        [BitmaskFilterKey("PCoIP", 4096, "COLCAP_TYPE_Protocols|COLCAP_CHK_PCoIP|P|H=0x1000", typeof(BitmaskSearchFilter))]
        [CommaSeperatedValueBitmask("PCoIP", 4096)]
        public int BitmaskSettings { get; set; }

        /// <summary>
        /// Refers to ServerAddressGroup by Name, and values are picked through
        /// TemplateSelectionHelper with TemplateDataSource. The validator and cell template use the
        /// DynamicPrinterMatrix discriminator.
        /// </summary>
        [LocalizedDisplayName("COLCAP_TargetPrinter")]
        [References(typeof(ServerAddressGroup), "Name")]
        [EditorSelectionHelper(typeof(TemplateSelectionHelper), typeof(TemplateDataSource))]
        [DefaultColumnWidth(280)]
        [FieldValidatorCallback(typeof(DynamicPrinterMatrixTargetStringValidator))]
        [MappingGridCellTemplate(typeof(MappingTableTargetStringTextBoxCell), Parameter = typeof(TargetStringSpecialType), Discriminator = EntityDataType.DynamicPrinterMatrix)]
        [ColumnHideability(Hideable = false)]
        [TypeFilter(typeof(ServersFilter))]
        [CommaSeperatedValueName("Destination")]
        public string TargetString { get; set; }

        /// <summary>
        /// An auto-property override, so the value is stored as assigned, unlike the group classes
        /// whose setter filters it. Only the CharactersFilter attribute is attached.
        /// </summary>
        [ColumnHideability(Hideable = false)]
        [TypeFilter(typeof(CharactersFilter))]
        public override string Comment { get; set; }
    }
}

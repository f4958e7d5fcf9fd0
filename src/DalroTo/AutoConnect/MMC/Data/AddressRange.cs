/*
 * A serializable row for one IP range entry. It holds a hidden identifier written to XML as an ID
 * element, hidden Order and ProtoIPv4 integers, and the editable Value string. AddressRangeGroup
 * keeps a list of these rows.
 */
using System;

using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.MMC.CoreUI.Types;
using System.Xml.Serialization;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class AddressRange : DataEntity, IIdentityEntity, IHasOrder
    {
        [Browsable(false)]
        [XmlElement("ID")]
        public string Id { get; set; }

        [Browsable(false)]
        public int Order { get; set; }

        [Browsable(false)]
        public int ProtoIPv4 { get; set; }

        /// <summary>
        /// Value is the only one of the four properties without Browsable(false). Its attributes
        /// tie it to IPRangeValidator, the "IP" filter key and CharactersFilter.
        /// </summary>
        [LocalizedDisplayName("COLCAP_IpIpRange")]
        [DefaultColumnWidth(350)]
        [ColumnHideability(Hideable=false)]
        [CueBanner("CUEBANNER_GroupEditor_Textbox_IpRange")]
        [FieldValidatorCallback(typeof(IPRangeValidator))]
        [FilterKey("IP", typeof(AddressRangeSearchFilterSingle))]
        [MappingGridCellTemplate(typeof(DalroTo.MMC.CoreUI.Types.DynamicErrorIconTextBoxCell), Parameter = typeof(string))]
        [TypeFilter(typeof(CharactersFilter))]
        public string Value { get; set; }
    }
}

/*
 * A named, serializable group of AddressRange rows that exposes one list three ways: Addresses for
 * XML, the generic Items and the non-generic IGroup.Items. Name is stored exactly as assigned. The
 * XML-ignored MappableName reads and writes Name through character filtering and wildcard escape
 * masking. Name carries [Referenced], the counterpart of the References(typeof(AddressRangeGroup),
 * "Name") attributes on the matching rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using DalroTo.AutoConnect.MMC.Data.Converters;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    public class AddressRangeGroup : DataEntity, IIdentityEntity, IGroup<AddressRange>, IGroup
    {
        [XmlElement("ID")]
        [Browsable(false)]
        public string Id { get; set; }

        [LocalizedDisplayName("COLCAP_IpGroupName")]
        [Referenced]
        [DefaultColumnWidth(200)]
        [TypeFilter(typeof(CharactersFilter))]
        [CueBanner("CUEBANNER_GroupEditor_Textbox_Name")]
        [FilterKey("Name")]
        [EditorBrowsable]
        public string Name { get; set; }        

        [Browsable(false)]
        [XmlIgnore]
        [TypeFilter(typeof(CharactersFilter))]
        public string MappableName 
        {
            // Reading filters characters first and then masks escapes. Writing filters the
            // incoming masked text and then unmasks it, so Name keeps the unmasked form.
            get { return WildCardFilter.MaskEscapes(CharactersFilter.applyFilter(this.Name)); } 
            set { this.Name = WildCardFilter.UnmaskEscapes(CharactersFilter.applyFilter(value)); } 
        }  

        [LocalizedDisplayName("COLCAP_IpRange")]
        [AccumulateCollection(typeof(CollectionAccumulator), "Value")]
        [FilterKey("IP", typeof(AddressRangeSearchFilter))]
        public List<AddressRange> Addresses { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public List<AddressRange> Items { get { return Addresses; } }

        [Browsable(false)]
        [XmlIgnore]
        System.Collections.IList IGroup.Items { get { return this.Items; } }

        [LocalizedDisplayName("COLCAP_Comment")]
        [DefaultColumnWidth(200)]
        [TypeFilter(typeof(CharactersFilter))]
        [EditorBrowsable]
        public override string Comment
        {
            get { return comment; }
            // Every assigned comment passes through CharactersFilter before it is stored in
            // comment.
            set { comment = CharactersFilter.applyFilter(value); }
        }        
    }
}

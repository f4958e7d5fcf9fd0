/*
 * A named, serializable group of Target entries that exposes one list as Targets for XML, as the
 * generic Items and as the non-generic IGroup.Items. Name and Comment both pass every assigned
 * value through CharactersFilter, so values set by an editor or by XML deserialization are stored
 * filtered. Name carries [Referenced], the counterpart of References on
 * MatchingMapAdditionalPrinters.TargetGroupReference.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Data.Converters;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.GroupEditorHints;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;
using System.Xml.Serialization;

namespace DalroTo.AutoConnect.MMC.Data
{
    [Serializable]
    [GroupEditorHint(typeof(TargetGroupEditorHints))]
    public class TargetGroup : DataEntity, IIdentityEntity, IGroup<Target>, IGroup
    {
        [XmlElement("ID")]
        [Browsable(false)]
        public string Id { get; set; }

        /// <summary>
        /// The backing field for Name. It is protected, so a derived class can assign it directly
        /// and skip the filter in the setter.
        /// </summary>
        protected string name;

        [LocalizedDisplayName("COLCAP_PrnGroupName")]
        [Referenced]
        [DefaultColumnWidth(200)]
        [TypeFilter(typeof(CharactersFilter))]
        [CueBanner("CUEBANNER_GroupEditor_Textbox_Name")]
        [FilterKey("Name")]
        [EditorBrowsable]
        public string Name
        {
            get { return this.name; }
            set { this.name = CharactersFilter.applyFilter(value); }
        }

        [LocalizedDisplayName("COLCAP_Targets")]
        [Validation(typeof(TargetPrintersValidator))]
        [AccumulateCollection(typeof(NetworkPrintersAccumulator), "TargetString")]
        [FilterKey("Target", typeof(PrinterTargetsSearchFilter))]
        public List<Target> Targets { get; set; }

        [Browsable(false)]
        [XmlIgnore]
        public List<Target> Items { get { return Targets; } }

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
            set { comment = CharactersFilter.applyFilter(value); }
        }       
    }
}

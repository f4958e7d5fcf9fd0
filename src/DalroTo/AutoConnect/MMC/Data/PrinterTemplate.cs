/*
 * Describes server printer templates as grid rows, plus a list wrapper that carries them as one
 * DataEntity. Every text column is passed through CharactersFilter for display. A boolean flag
 * shows whether the template's port type is supported, and the overridden Comment column is made
 * taller so longer text fits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
        /// <summary>
        /// This represents the Printer template list
        /// </summary>
        [Serializable]
        public class PrinterTemplateList : DataEntity
        {
            public List<PrinterTemplate> Templates { get; set; }
        }

        /// <summary>
        /// Server PrinterTemplate
        /// </summary>
        [Serializable]
        public class PrinterTemplate : DataEntity
        {

            /// <summary>
            /// Shown under the empty caption key in a 50-wide column, with the validity filter
            /// turning the boolean into its displayed form.
            /// </summary>
            [LocalizedDisplayName("COLCAP_Empty")]
            [DefaultColumnWidth(50)]
            [TypeFilter(typeof(TemplateValidityFilter))]
            public Boolean SupportedPortType { get; set; }

            /// <summary>
            /// Marked Referenced, the template name is the value other entities can point at.
            /// </summary>
            [LocalizedDisplayName("COLCAP_Template")]
            [DefaultColumnWidth(200)]
            [Referenced]
            [TypeFilter(typeof(CharactersFilter))]
            public string Name { get; set; }

            [LocalizedDisplayName("COLCAP_DriverName")]
            [DefaultColumnWidth(200)]
            [TypeFilter(typeof(CharactersFilter))]
            public string Driver { get; set; }

            [LocalizedDisplayName("COLCAP_Ports")]
            [DefaultColumnWidth(230)]
            [TypeFilter(typeof(CharactersFilter))]
            public string Ports { get; set; }


            /// <summary>
            /// Overrides the base Comment to make it visible and editable, with rows 48 high so
            /// multi-line text fits.
            /// </summary>
            [LocalizedDisplayName("COLCAP_PrinterComment")]
            [DefaultColumnWidth(250)]
            [DefaultRowHeight(48)]
            [EditorBrowsable]
            [TypeFilter(typeof(CharactersFilter))]
            public override string Comment { get; set; }


        }
}

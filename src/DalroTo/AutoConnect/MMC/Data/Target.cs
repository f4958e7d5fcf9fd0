/*
 * Describes one printer target inside a target group as a grid row that can also be XML
 * serialized. Attributes tie each property to a caption, width, filter key, display filter, and
 * sometimes a custom cell template or validator. Several integer properties are shown as other
 * types: the default flag as a Boolean, and color and duplex as state enums. TargetString is the
 * only property with custom logic, because its setter filters every value it is given. Model,
 * location and comment default to empty cells, and a pending-state filter handles their null
 * values.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using DalroTo.AutoConnect.MMC.Data.Filters;
using DalroTo.AutoConnect.MMC.Data.Validators;
using DalroTo.AutoConnect.MMC.SnapIn.Controls.GridViewExtensions;
using DalroTo.AutoConnect.MMC.Types;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data
{
        /// <summary>
        /// Printer target of a target group
        /// </summary>
        [Serializable]
		public class Target : DataEntity, IIdentityEntity
        {
            /// <summary>
            /// XmlIgnore keeps validation messages out of the XML, and Browsable(false) keeps them
            /// out of the columns.
            /// </summary>
            [XmlIgnore]
            [Browsable(false)]
            public string ValidationError { get; set; }
            /// <summary>
            /// Serialized as an element named ID rather than the property name.
            /// </summary>
            [XmlElement("ID")]
            [Browsable(false)]
            public string Id { get; set; }

            /// <summary>
            /// Hidden from the columns, yet still reachable through the Name filter key.
            /// </summary>
            [Browsable(false)]
            [FilterKey("Name", null)]
            [TypeFilter(typeof(CharactersFilter))]
            public string TargetGroupId { get; set; }

            
            /// <summary>
            /// Stored as an int but treated as a Boolean for display. TargetDefaultBitValidator
            /// checks each value, and the cell template is given int as its parameter type, so the
            /// checkbox cell can show an error icon.
            /// </summary>
            [InterpretAsType(typeof(Boolean))]
            [DefaultColumnWidth(50)]
            [LocalizedDisplayName("COLCAP_Default")]
            [FilterKey("Default")]
            [FieldValidatorCallback(typeof(TargetDefaultBitValidator))]
            [MappingGridCellTemplate(typeof(DynamicErrorIconCheckBoxCell), Parameter = typeof(int))]
            public int IsDefaultPrinter { get; set; }

            /// <summary>
            /// Backing field for TargetString; it stays null until the setter runs.
            /// </summary>
            protected string targetstring = null;
            [LocalizedDisplayName("COLCAP_TargetPrinter")]
            [DefaultColumnWidth(300)]
            [TypeFilter(typeof(TargetStringServerNameFilter))]
            [FilterKey("Target")]
            [MappingGridCellTemplate(typeof(CustomActionTextBoxCell))]
            [ColumnHideability(Hideable = false)]
            public string TargetString
            {
                get
                {
                    return this.targetstring;
                }
                set
                {
                    // Every assignment, XML deserialization included, goes through
                    // CharactersFilter.applyFilter, so the stored value is the filtered text
                    // rather than the raw input. BinaryFormatter writes fields directly and skips
                    // this step.
                    this.targetstring = CharactersFilter.applyFilter(value);
                }
            }

            
            [LocalizedDisplayName("COLCAP_PrinterName")]
            [DefaultColumnWidth(200)]
            [TypeFilter(typeof(CharactersFilter))]
            [FilterKey("Session")]
            public string SessionPrinterName { get; set; }

            /// <summary>
            /// An empty string is the default cell value, while a null model is shown by the
            /// pending-state filter.
            /// </summary>
            [LocalizedDisplayName("COLCAP_PrinterModel")]
            [DefaultColumnWidth(200)]
            [DefaultCellValue("")]
            [TypeFilter(typeof(NullIsPendingStateFilter))]
            [FilterKey("Model")]
            public string PrinterModel { get; set; }

            /// <summary>
            /// Holds an int read as PrinterColorState, with -1 as the default cell value. In XML it
            /// is written as IsColor.
            /// </summary>
            [LocalizedDisplayName("COLCAP_Color")]
            [DefaultColumnWidth(50)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            [InterpretAsType(typeof(PrinterColorState))]
            [TypeFilter(typeof(PrinterColorFilter))]
            [DefaultCellValue(-1)]
            [FilterKey("Color")]
            [XmlElement("IsColor")]
            public int Color { get; set; }

            /// <summary>
            /// Follows the same pattern as Color: -1 is the default cell value, it is read as
            /// PrinterDuplexState, and in XML it is written as IsDuplex.
            /// </summary>
            [LocalizedDisplayName("COLCAP_Duplex")]
            [DefaultColumnWidth(50)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            [InterpretAsType(typeof(PrinterDuplexState))]
            [TypeFilter(typeof(PrinterDuplexFilter))]
            [DefaultCellValue(-1)]
            [FilterKey("Duplex")]
            [XmlElement("IsDuplex")]
            public int Duplex { get; set; }

            [LocalizedDisplayName("COLCAP_PrinterLocation")]
            [DefaultColumnWidth(200)]
            [DefaultCellValue("")]
            [FilterKey("Location")]
            [TypeFilter(typeof(NullIsPendingStateFilter))]
            public string PrinterLocation { get; set; }

            /// <summary>
            /// A separate printer comment column, distinct from the inherited Comment property.
            /// </summary>
            [LocalizedDisplayName("COLCAP_PrinterComment")]
            [DefaultColumnWidth(200)]
            [DefaultCellValue("")]
            [FilterKey("Comment")]
            [TypeFilter(typeof(NullIsPendingStateFilter))]
            public string PrinterComment { get; set; }
        }
}

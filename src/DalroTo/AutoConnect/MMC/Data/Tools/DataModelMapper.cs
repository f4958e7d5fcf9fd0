/*
 * Converts between the data model classes in DalroTo.MMC.AutoConnect.Data.Models and the entity
 * classes of this namespace, using TinyMapper. A static constructor runs once before either public
 * method is used. It attaches TypeConverters to three pairs of model and entity types, then
 * declares TinyMapper bindings from model to entity and one binding back from the entity
 * RootEntity. ToEntity prunes the model's address range list, maps it, and calls
 * DataEntityReferences.SetupReferences on a RootEntity result, while ToModel maps the other way.
 * The two converter classes here copy members one by one, renaming
 * MappableAddressRangeGroupReference to AddressRangeGroupReference and back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Nelibur.ObjectMapper;

namespace DalroTo.AutoConnect.MMC.Data.Tools
{
    /// <summary>
    /// Keeps all mapping setup in one static class, so callers use only the two static methods and
    /// the setup cost is paid on first use.
    /// </summary>
    public static class DataModelMapper
    {
        /// <summary>
        /// Because this is a static constructor, the registrations and bindings below happen once
        /// per application domain, before the first call to ToEntity or ToModel. The converters are
        /// attached before any TinyMapper.Bind call, so they are already on the types when the
        /// bindings are declared.
        /// </summary>
        static DataModelMapper()
        {
            // register the type converters for the reference types
            TypeDescriptor.AddAttributes(typeof(AddressRangeGroup),
                new TypeConverterAttribute(typeof(AddressRangeGroupConverter)));
            // Each converter is attached to both the model type and the entity type of the same
            // name, so a lookup on either side finds it. The converter's CanConvertTo accepts both
            // types as destinations.
            TypeDescriptor.AddAttributes(typeof(DalroTo.MMC.AutoConnect.Data.Models.AddressRangeGroup),
                new TypeConverterAttribute(typeof(AddressRangeGroupConverter)));
            TypeDescriptor.AddAttributes(typeof(MatchingMapAdditionalPrinters),
                new TypeConverterAttribute(typeof(MatchingMapAdditionalPrintersConverter)));
            TypeDescriptor.AddAttributes(typeof(DalroTo.MMC.AutoConnect.Data.Models.MatchingMapAdditionalPrinters),
                new TypeConverterAttribute(typeof(MatchingMapAdditionalPrintersConverter)));
            TypeDescriptor.AddAttributes(typeof(MatchingDynamicPrinterMatrix),
                new TypeConverterAttribute(typeof(MatchingDynamicPrinterMatrixConverter)));
            TypeDescriptor.AddAttributes(typeof(DalroTo.MMC.AutoConnect.Data.Models.MatchingDynamicPrinterMatrix),
                new TypeConverterAttribute(typeof(MatchingDynamicPrinterMatrixConverter)));

            // configure model mapping
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.AddressRange, AddressRange>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.Order, dst => dst.Order);
                    o.Bind(src => src.ProtoIPv4, dst => dst.ProtoIPv4);
                    o.Bind(src => src.Value, dst => dst.Value);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                });
            // Declared without member bindings; the AddressRangeGroup converter registered above
            // is attached to both the source and the destination type.
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.AddressRangeGroup, AddressRangeGroup>();
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.FilterDynamicPrinterMatrix, FilterDynamicPrinterMatrix>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.AddressRangeGroupReference, dst => dst.AddressRangeGroupReference);
                    o.Bind(src => src.BitmaskSettings, dst => dst.BitmaskSettings);
                    o.Bind(src => src.ClassName, dst => dst.ClassName);
                    o.Bind(src => src.ClientName, dst => dst.ClientName);
                    o.Bind(src => src.DriverName, dst => dst.DriverName);
                    o.Bind(src => src.PrinterName, dst => dst.PrinterName);
                    o.Bind(src => src.UserOrGroupName, dst => dst.UserOrGroupName);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                });
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.FilterMapAdditionalPrinters, FilterMapAdditionalPrinters>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.AddressRangeGroupReference, dst => dst.AddressRangeGroupReference);
                    o.Bind(src => src.ClientName, dst => dst.ClientName);
                    o.Bind(src => src.UserOrGroupName, dst => dst.UserOrGroupName);
                    o.Bind(src => src.MacAddress, dst => dst.MacAddress);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                });
            // The two Matching types are bound without member options. Their source and
            // destination differ in the name of the address range group reference, which the
            // converters registered above copy across.
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.MatchingDynamicPrinterMatrix, MatchingDynamicPrinterMatrix>();
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.MatchingMapAdditionalPrinters, MatchingMapAdditionalPrinters>();
            // RootEntity is the type that ToEntity and ToModel map as a whole, and its lists are
            // bound here member by member.
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.RootEntity, RootEntity>(o =>
                {
                    o.Bind(src => src.AddressRangeList, dst => dst.AddressRangeList);
                    o.Bind(src => src.DpmList, dst => dst.DpmList);
                    o.Bind(src => src.FilterDpmList, dst => dst.FilterDpmList);
                    o.Bind(src => src.FilterMapList, dst => dst.FilterMapList);
                    o.Bind(src => src.MapList, dst => dst.MapList);
                    o.Bind(src => src.ServerAddressList, dst => dst.ServerAddressList);
                    o.Bind(src => src.TargetList, dst => dst.TargetList);
                });
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.ServerAddress, ServerAddress>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.Order, dst => dst.Order);
                    o.Bind(src => src.FqdnServerName, dst => dst.FqdnServerName);
                    o.Bind(src => src.Ip6Address, dst => dst.Ip6Address);
                    o.Bind(src => src.IpAddress, dst => dst.IpAddress);
                    o.Bind(src => src.OperatingSystem, dst => dst.OperatingSystem);
                    o.Bind(src => src.OsArchitecture, dst => dst.OsArchitecture);
                    o.Bind(src => src.ServerName, dst => dst.ServerName);
                    o.Bind(src => src.Status, dst => dst.Status);
                    o.Bind(src => src.StatusComment, dst => dst.StatusComment);
                    o.Bind(src => src.FailedStatusReason, dst => dst.FailedStatusReason);
                    o.Bind(src => src.Uptime, dst => dst.Uptime);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                });
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.ServerAddressGroup, ServerAddressGroup>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.Name, dst => dst.Name);
                    o.Bind(src => src.Mode, dst => dst.Mode);
                    o.Bind(src => src.Addresses, dst => dst.Addresses);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                });
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.Target, Target>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.Color, dst => dst.Color);
                    o.Bind(src => src.Duplex, dst => dst.Duplex);
                    o.Bind(src => src.IsDefaultPrinter, dst => dst.IsDefaultPrinter);
                    o.Bind(src => src.PrinterComment, dst => dst.PrinterComment);
                    o.Bind(src => src.PrinterModel, dst => dst.PrinterModel);
                    o.Bind(src => src.PrinterLocation, dst => dst.PrinterLocation);
                    o.Bind(src => src.SessionPrinterName, dst => dst.SessionPrinterName);
                    o.Bind(src => src.TargetGroupId, dst => dst.TargetGroupId);
                    o.Bind(src => src.TargetString, dst => dst.TargetString);
                    o.Bind(src => src.ValidationError, dst => dst.ValidationError);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                });
            TinyMapper.Bind<DalroTo.MMC.AutoConnect.Data.Models.TargetGroup, TargetGroup>(o =>
                {
                    o.Bind(src => src.Id, dst => dst.Id);
                    o.Bind(src => src.Name, dst => dst.Name);
                    o.Bind(src => src.Comment, dst => dst.Comment);
                    o.Bind(src => src.Targets, dst => dst.Targets);
                });
            // The way back, for ToModel; the members map by name and through the converters above.
            TinyMapper.Bind<RootEntity, DalroTo.MMC.AutoConnect.Data.Models.RootEntity>();
        }

        /// <summary>
        /// Maps a model root to T, and sets up references only when the result is the entity
        /// RootEntity; any other T is mapped and returned without that step. The model passed in is
        /// changed, because its AddressRangeList loses entries before mapping. Neither model nor
        /// model.AddressRangeList may be null, or the loop throws NullReferenceException.
        /// </summary>
        public static T ToEntity<T>(DalroTo.MMC.AutoConnect.Data.Models.RootEntity model)
        {
            // Walks the list from the end so that RemoveAt does not shift entries still to be
            // checked. For example, with [a, null, b] the loop keeps b at index 2, removes the
            // null at index 1 and keeps a at index 0, leaving [a, b]. A forward loop would skip
            // the entry after each removal.
            for (var i = model.AddressRangeList.Count - 1; i >= 0; --i)
            {
                // The null check comes first, so Name is read only on existing entries. Entries
                // with a null Name are dropped as well as null entries.
                if (model.AddressRangeList[i] == null || model.AddressRangeList[i].Name == null)
                    model.AddressRangeList.RemoveAt(i);
            }
            var rootEntity = TinyMapper.Map<T>(model);
            // The is check limits SetupReferences to results of the entity RootEntity type. For
            // any other T the check fails and the mapped object is returned as it is.
            if (rootEntity is RootEntity)
                DataEntityReferences.SetupReferences(rootEntity as RootEntity);
            return rootEntity;
        }

        /// <summary>
        /// Maps in the opposite direction through the RootEntity binding declared last in the
        /// static constructor. Unlike ToEntity, it neither filters lists nor changes its argument.
        /// </summary>
        public static DalroTo.MMC.AutoConnect.Data.Models.RootEntity ToModel(RootEntity entity)
        {
            return TinyMapper.Map<DalroTo.MMC.AutoConnect.Data.Models.RootEntity>(entity);
        }
    }

    /// <summary>
    /// Converts MatchingDynamicPrinterMatrix objects between the entity and model types in both
    /// directions. The static constructor attaches this converter to both types, so ConvertTo picks
    /// the direction from destinationType.
    /// </summary>
    internal class MatchingDynamicPrinterMatrixConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // Returns true for either of the two matrix types, whichever side the converter is
            // attached to. Other destinations fall back to the base TypeConverter rules.
            return destinationType == typeof(DalroTo.MMC.AutoConnect.Data.Models.MatchingDynamicPrinterMatrix) || destinationType == typeof(MatchingDynamicPrinterMatrix) ||
                base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(DalroTo.MMC.AutoConnect.Data.Models.MatchingDynamicPrinterMatrix))
            {
                // The value must be the entity type here. Any other object makes the cast throw
                // InvalidCastException, and a null value throws NullReferenceException on the
                // first member read.
                MatchingDynamicPrinterMatrix matchingDynamicPrinterMatrix = (MatchingDynamicPrinterMatrix)value;

                return new DalroTo.MMC.AutoConnect.Data.Models.MatchingDynamicPrinterMatrix()
                {
                    Id = matchingDynamicPrinterMatrix.Id,
                    Order = matchingDynamicPrinterMatrix.Order,
                    AddressRangeGroupReference = matchingDynamicPrinterMatrix.MappableAddressRangeGroupReference,
                    ClientName = matchingDynamicPrinterMatrix.ClientName,
                    UserOrGroupName = matchingDynamicPrinterMatrix.UserOrGroupName,
                    BitmaskSettings = matchingDynamicPrinterMatrix.BitmaskSettings,
                    ClassName = matchingDynamicPrinterMatrix.ClassName,
                    DriverName = matchingDynamicPrinterMatrix.DriverName,
                    PrinterName = matchingDynamicPrinterMatrix.PrinterName,
                    TargetString = matchingDynamicPrinterMatrix.TargetString,
                    Comment = matchingDynamicPrinterMatrix.Comment
                };
            }
            else if (destinationType == typeof(MatchingDynamicPrinterMatrix))
            {
                // This is the mirror case: value must be the model type, and the entity's
                // MappableAddressRangeGroupReference receives the model's
                // AddressRangeGroupReference. All other members carry the same name on both sides.
                var matchingDynamicPrinterMatrix = (DalroTo.MMC.AutoConnect.Data.Models.MatchingDynamicPrinterMatrix)value;

                return new MatchingDynamicPrinterMatrix()
                {
                    Id = matchingDynamicPrinterMatrix.Id,
                    Order = matchingDynamicPrinterMatrix.Order,
                    MappableAddressRangeGroupReference = matchingDynamicPrinterMatrix.AddressRangeGroupReference,
                    ClientName = matchingDynamicPrinterMatrix.ClientName,
                    UserOrGroupName = matchingDynamicPrinterMatrix.UserOrGroupName,
                    BitmaskSettings = matchingDynamicPrinterMatrix.BitmaskSettings,
                    ClassName = matchingDynamicPrinterMatrix.ClassName,
                    DriverName = matchingDynamicPrinterMatrix.DriverName,
                    PrinterName = matchingDynamicPrinterMatrix.PrinterName,
                    TargetString = matchingDynamicPrinterMatrix.TargetString,
                    Comment = matchingDynamicPrinterMatrix.Comment
                };
            }
            // Any other destination goes to the base TypeConverter, which handles string and
            // otherwise throws NotSupportedException.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Works like MatchingDynamicPrinterMatrixConverter for the MatchingMapAdditionalPrinters pair.
    /// One converter serves both directions, chosen by destinationType, and only the address range
    /// group reference changes name.
    /// </summary>
    internal class MatchingMapAdditionalPrintersConverter : TypeConverter
    {
        /// <summary>
        /// Accepts both MatchingMapAdditionalPrinters types as destinations, because the same
        /// converter is registered on each of them.
        /// </summary>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(DalroTo.MMC.AutoConnect.Data.Models.MatchingMapAdditionalPrinters) || destinationType == typeof(MatchingMapAdditionalPrinters) ||
                base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(DalroTo.MMC.AutoConnect.Data.Models.MatchingMapAdditionalPrinters))
            {
                // Builds a model object from an entity value. Besides the renamed reference, it
                // copies SpecifiesDefaultPrinter, TargetGroupReference and MacAddress, which the
                // matrix converter does not have.
                MatchingMapAdditionalPrinters matchingMapAdditionalPrinters = (MatchingMapAdditionalPrinters)value;

                return new DalroTo.MMC.AutoConnect.Data.Models.MatchingMapAdditionalPrinters()
                {
                    Id = matchingMapAdditionalPrinters.Id,
                    Order = matchingMapAdditionalPrinters.Order,
                    AddressRangeGroupReference = matchingMapAdditionalPrinters.MappableAddressRangeGroupReference,
                    ClientName = matchingMapAdditionalPrinters.ClientName,
                    UserOrGroupName = matchingMapAdditionalPrinters.UserOrGroupName,
                    SpecifiesDefaultPrinter = matchingMapAdditionalPrinters.SpecifiesDefaultPrinter,
                    TargetGroupReference = matchingMapAdditionalPrinters.TargetGroupReference,
                    MacAddress = matchingMapAdditionalPrinters.MacAddress,
                    Comment = matchingMapAdditionalPrinters.Comment
                };
            }
            else if (destinationType == typeof(MatchingMapAdditionalPrinters))
            {
                // Builds an entity from a model value, with the same cast rules as the opposite
                // direction: a value of another type throws InvalidCastException.
                var matchingMapAdditionalPrinters = (DalroTo.MMC.AutoConnect.Data.Models.MatchingMapAdditionalPrinters)value;

                return new MatchingMapAdditionalPrinters()
                {
                    Id = matchingMapAdditionalPrinters.Id,
                    Order = matchingMapAdditionalPrinters.Order,
                    MappableAddressRangeGroupReference = matchingMapAdditionalPrinters.AddressRangeGroupReference,
                    ClientName = matchingMapAdditionalPrinters.ClientName,
                    UserOrGroupName = matchingMapAdditionalPrinters.UserOrGroupName,
                    SpecifiesDefaultPrinter = matchingMapAdditionalPrinters.SpecifiesDefaultPrinter,
                    TargetGroupReference = matchingMapAdditionalPrinters.TargetGroupReference,
                    MacAddress = matchingMapAdditionalPrinters.MacAddress,
                    Comment = matchingMapAdditionalPrinters.Comment
                };
            }
            // Other destinations, string among them, are left to the base TypeConverter.
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

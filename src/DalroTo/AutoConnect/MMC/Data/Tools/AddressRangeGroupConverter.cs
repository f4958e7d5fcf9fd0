/*
 * Converts address range groups both ways between the editor's AddressRangeGroup and the data
 * model's AddressRangeGroup. It copies the id, the comment and each address entry field by field
 * into new objects. The editor's MappableName and the model's Name carry the group name across.
 * Any other destination type goes to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using DalroTo.MMC.CoreUI.Tools;
using DataModel = DalroTo.MMC.AutoConnect.Data.Models;

namespace DalroTo.AutoConnect.MMC.Data.Tools
{
    class AddressRangeGroupConverter : TypeConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(DataModel.AddressRangeGroup) || destinationType == typeof(AddressRangeGroup) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The value must be an editor group here, or the cast throws.
            if (destinationType == typeof(DataModel.AddressRangeGroup))
            {
                var addressesGroup = (AddressRangeGroup)value;
                // The check is on Name, although the model's Name is filled from MappableName; a
                // null Name drops the whole group by returning null.
                if (addressesGroup.Name == null)
                {
                    Log.Warn(string.Format("Empty name in AddressRangeGroup will be ignored: {0}", addressesGroup.Id));
                    return null;
                }
                return new DataModel.AddressRangeGroup
                {
                    Id = addressesGroup.Id,
                    Name = addressesGroup.MappableName,
                    Addresses = addressesGroup.Addresses.ConvertAll(e => new DataModel.AddressRange
                    {
                        Id = e.Id,
                        Order = e.Order,
                        ProtoIPv4 = e.ProtoIPv4,
                        Value = e.Value,
                        Comment = e.Comment
                    }),
                    Comment = addressesGroup.Comment
                };
            }

            // This direction sets only MappableName and has no null check, so a model group with
            // no name still converts.
            if (destinationType == typeof(AddressRangeGroup))
            {
                var addressesGroup = (DataModel.AddressRangeGroup)value;
                return new AddressRangeGroup
                {
                    Id = addressesGroup.Id,
                    MappableName = addressesGroup.Name,
                    Addresses = addressesGroup.Addresses.ConvertAll(e => new AddressRange
                    {
                        Id = e.Id,
                        Order = e.Order,
                        ProtoIPv4 = e.ProtoIPv4,
                        Value = e.Value,
                        Comment = e.Comment
                    }),
                    Comment = addressesGroup.Comment
                };
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}

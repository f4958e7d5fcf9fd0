/*
 * Accepts an IP range field value when it matches an address pattern itself, or when it names an
 * address range group whose addresses all match. A null value is logged and rejected.
 */
using System;
using System.Linq;
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.AutoConnect.MMC.Data.SearchFilters;
using DalroTo.MMC.CoreUI.Tools;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.Validators
{
    public class IPRangeValidator : IValidateField
    {
        public virtual ValidationResult Validate(object dataEntity, string propertyName, object futureValue, object dataSource, out string errorText)
        {
            errorText = null;
            string newVal = futureValue as string;
            if (newVal == null)
            {
                Log.Err("empty value in field IPRange");
                errorText = Resources.MESSAGE_InvalidData;
                return ValidationResult.FieldInvalid;
            }
            // A value that fails the pattern check gets a second chance as a group name, except
            // when the entity being edited is itself an AddressRange.
            if (!IpRangeValidator.CheckIPMatch(newVal))
            {
                bool oneValidationSuccessful = false;
                if (!(dataEntity is AddressRange))
                {
                    // Takes the first group with exactly this name; no match, or a data source
                    // that is not a RootEntity, leaves the list null and the value invalid.
                    var addressRangeList = (dataSource as RootEntity)?.AddressRangeList
                        .Where(x => x.Name == newVal)?.FirstOrDefault()?.Addresses;
                    if (addressRangeList != null)
                        foreach (var address in addressRangeList)
                        {
                            try
                            {
                                if (!IpRangeValidator.CheckIPMatch(address.Value))
                                {
                                    oneValidationSuccessful = false;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                // An address that cannot be checked fails the group as well.
                                oneValidationSuccessful = false;
                                break;
                            }
                            // Set only after an address passes, so a group with no addresses stays
                            // invalid. Two valid addresses give Ok, and one bad address makes the
                            // whole value invalid.
                            oneValidationSuccessful = true;

                        }
                }
                if (!oneValidationSuccessful)
                {
                    errorText = Resources.MESSAGE_InvalidData;
                    return ValidationResult.FieldInvalid;
                }
            }

            return ValidationResult.Ok;
        }

    }
}

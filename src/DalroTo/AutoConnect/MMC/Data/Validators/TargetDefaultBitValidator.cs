/*
 * Keeps at most one target in a group marked as default printer. Fields other than
 * IsDefaultPrinter only request entity validation, and a data source that is not a TargetGroup
 * yields Ok.
 */
using DalroTo.MMC.AutoConnect.Data.Retriever;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.Validators
{
    public class TargetDefaultBitValidator : IValidateField
    {
        public virtual ValidationResult Validate(object dataEntity, string propertyName, object futureValue, object dataSource, out string errorText)
        {
            errorText = null;
            ValidationResult ret = ValidationResult.Ok;
            if (propertyName != "IsDefaultPrinter") return ValidationResult.EntityNeedsValidation;

            if (dataSource is TargetGroup)
            {
                // Counts defaults including the new value: setting true while one other item is
                // default gives 2, which fails, while setting false never fails.
                var value = ((futureValue as bool?) ?? false) ? 1 : 0;

                foreach (Target item in (dataSource as TargetGroup)?.Items)
                {
                    if (item.Equals(dataEntity)) continue;
                    if (item.IsDefaultPrinter != 0)
                        value += 1;
                }
                // ValueNotUnique is always included in the result on this path.
                ret = ValidationResult.ValueNotUnique | (value > 1 && ((futureValue as bool?) ?? false) ? ValidationResult.FieldInvalid: ValidationResult.Ok);
                errorText = ret.HasFlag(ValidationResult.FieldInvalid) ? Resources.MESSAGE_InvalidData : null;
            }

            return ret;
        }
    }
}

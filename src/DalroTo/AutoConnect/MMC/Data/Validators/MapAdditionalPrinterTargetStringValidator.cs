/*
 * Applies the base empty-string check to map additional printer targets and always adds
 * EntityNeedsValidation, so the whole entity is checked again after this field changes.
 */
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.Validators
{
    public class MapAdditionalPrinterTargetStringValidator : DynamicPrinterMatrixTargetStringValidator
    {
        public override ValidationResult Validate(object dataEntity, string propertyName, object futureValue, object dataSource, out string errorText)
        {
            var result = base.Validate(dataEntity, propertyName, futureValue, dataSource, out errorText);
            result |= ValidationResult.EntityNeedsValidation;
            return result;
        }
    }
}

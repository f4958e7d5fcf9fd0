/*
 * Rejects a printer matrix target string that is null or empty with FieldInvalid and the
 * invalid-data message; any other value passes.
 */
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.Validators
{
    public class DynamicPrinterMatrixTargetStringValidator : IValidateField
    {
        public virtual ValidationResult Validate(object dataEntity, string propertyName, object futureValue, object dataSource, out string errorText)
        {
            errorText = null;
            ValidationResult ret = ValidationResult.Ok;
            // A value that is not a string counts as empty, because the cast yields null.
            if (string.IsNullOrEmpty(futureValue as string))
            {
                ret = ValidationResult.FieldInvalid;
                errorText = Resources.MESSAGE_InvalidData;
            }
            return ret;
        }
    }
}

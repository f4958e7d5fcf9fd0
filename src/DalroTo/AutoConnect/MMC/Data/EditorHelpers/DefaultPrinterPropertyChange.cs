using System.Linq;
using DalroTo.MMC.CoreUI.Types;

namespace DalroTo.AutoConnect.MMC.Data.EditorHelpers
{
    /// <summary>
    /// Checks that a printer group has a default printer before this entry may be made the default.
    /// </summary>
    public class DefaultPrinterPropertyChange : IValidateField
    {
        public ValidationResult Validate(object dataentity, string propertyname, object futureValue, object dataSource, out string errorText)
        {
            errorText = null;
            var mtch = dataentity as MatchingMapAdditionalPrinters;
            var root = dataSource as RootEntity;
            if (root == null || mtch == null)
                return ValidationResult.FieldInvalid;

            var newValue = futureValue as bool?;
            if (!newValue.HasValue)
                return ValidationResult.FieldInvalid;

            // Clearing the default flag needs no check.
            if (newValue == false)
                return ValidationResult.Ok; // someone else is default, or not; not our problem

            // someone wants to be the default printer
            // check to ensure there is no-one else to be ...
            if (string.IsNullOrEmpty(mtch.TargetGroupReference))
                return ValidationResult.Ok; // can't check, it's fine



            // Setting the flag is allowed when there is no group reference, or when the group has
            // no targets, since nothing can be checked then.
            var tgtsOfGrp = Tools.GroupTools.TargetsOfTargetGroup(root?.TargetList, mtch.TargetGroupReference);
            if (tgtsOfGrp == null || !tgtsOfGrp.Any())
                return ValidationResult.Ok; // can't check, it's fine


            foreach (var tgt in tgtsOfGrp)
            {
                // Any target with IsDefaultPrinter above zero counts as the default.
                if (tgt.IsDefaultPrinter > 0)
                    return ValidationResult.Ok;
            }

            errorText = Resources.MESSAGE_NoDefaultInGroup;
            return ValidationResult.FieldInvalid;
        }
    }
}

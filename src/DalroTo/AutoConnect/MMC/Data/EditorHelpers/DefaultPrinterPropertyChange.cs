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
            var mapEntry = dataentity as MatchingMapAdditionalPrinters;
            var root = dataSource as RootEntity;
            if (root == null || mapEntry == null)
                return ValidationResult.FieldInvalid;

            var newValue = futureValue as bool?;
            if (!newValue.HasValue)
                return ValidationResult.FieldInvalid;

            // Clearing the default flag needs no check.
            if (newValue == false)
                return ValidationResult.Ok; // someone else is default, or not; not our problem

            // someone wants to be the default printer
            // check to ensure there is no-one else to be ...
            if (string.IsNullOrEmpty(mapEntry.TargetGroupReference))
                return ValidationResult.Ok; // can't check, it's fine



            // Setting the flag is allowed when there is no group reference, or when the group has
            // no targets, since nothing can be checked then.
            var targetsOfGroup = Tools.GroupTools.TargetsOfTargetGroup(root?.TargetList, mapEntry.TargetGroupReference);
            if (targetsOfGroup == null || !targetsOfGroup.Any())
                return ValidationResult.Ok; // can't check, it's fine


            foreach (var tgt in targetsOfGroup)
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

/*
 * Validator whose check returns false for any arguments.
 */
namespace DalroTo.AutoConnect.MMC.Data.Validators
{
    public class TargetPrintersValidator : Validator
    {
        public override bool Validate(object typeEnum, object parent)
        {

            return false;
        }
    }
}

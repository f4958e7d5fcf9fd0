/*
 * Abstract base whose subclasses give a true or false verdict for a value and its parent.
 */
namespace DalroTo.AutoConnect.MMC.Data.Validators
{
    public abstract class Validator
    {
        public abstract bool Validate(object typeEnum, object parent);
    }
}

/*
 * Declares a readable and writable flag marking an object as modified.
 */
namespace DalroTo.AutoConnect.MMC.Data
{
    public interface IHasDirtyState
    {
        bool Dirty { get; set; }
    }
}

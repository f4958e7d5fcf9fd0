/*
 * Declares an internal, settable flag marking an object's view as modified.
 */
namespace DalroTo.AutoConnect.MMC.Data
{
    internal interface IHasViewDirtyState
    {
        bool ViewDirty { get; set; }
    }
}

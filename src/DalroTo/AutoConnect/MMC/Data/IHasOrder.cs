/*
 * Declares a settable integer order for objects that can be ranked.
 */
namespace DalroTo.AutoConnect.MMC.Data
{
    public interface IHasOrder
    {
        int Order { get; set; }
    }
}

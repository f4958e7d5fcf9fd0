/*
 * Lists three actions for overflowing connections: allow a new one, discard the message, or block.
 */
namespace NLog.Targets
{
    public enum NetworkTargetConnectionsOverflowAction
    {
        AllowNewConnnection = 0,
        DiscardMessage = 1,
        Block = 2
    }
}

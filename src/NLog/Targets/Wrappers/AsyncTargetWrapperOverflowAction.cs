/*
 * Lists three overflow actions, grow, discard or block, numbered zero to two.
 */
namespace NLog.Targets.Wrappers
{
    public enum AsyncTargetWrapperOverflowAction
    {
        Grow = 0,
        Discard = 1,
        Block = 2
    }
}

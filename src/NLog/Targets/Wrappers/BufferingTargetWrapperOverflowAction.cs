/*
 * Lists two overflow actions: flush, which is zero, or discard.
 */
namespace NLog.Targets.Wrappers
{
    public enum BufferingTargetWrapperOverflowAction
    {
        Flush = 0,
        Discard = 1
    }
}

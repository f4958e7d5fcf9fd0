/*
 * Lists three overflow actions, error, split or discard, numbered zero to two.
 */
namespace NLog.Targets
{
    public enum NetworkTargetOverflowAction
    {
        Error = 0,
        Split = 1,
        Discard = 2
    }
}

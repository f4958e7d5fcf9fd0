/*
 * Lists a single logon provider choice, Default, with value zero.
 */
namespace NLog.Targets.Wrappers
{
    public enum LogOnProviderType
    {
        Default = 0
    }
}

/*
 * Lists Windows logon types; the values skip 6 and 7.
 */
namespace NLog.Targets.Wrappers
{
    public enum SecurityLogOnType
    {
        Interactive = 2,
        Network = 3,
        Batch = 4,
        Service = 5,
        NetworkClearText = 8,
        NewCredentials = 9
    }
}

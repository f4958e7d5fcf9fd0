/*
 * Lists four impersonation levels in rising order, anonymous through delegation, zero to three.
 */
namespace NLog.Targets.Wrappers
{
    public enum SecurityImpersonationLevel
    {
        Anonymous = 0,
        Identification = 1,
        Impersonation = 2,
        Delegation = 3
    }
}

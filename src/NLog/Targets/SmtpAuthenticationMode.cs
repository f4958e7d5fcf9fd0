/*
 * Lists SMTP authentication choices, none, basic or NTLM, numbered zero to two.
 */
namespace NLog.Targets
{
    public enum SmtpAuthenticationMode
    {
        None = 0,
        Basic = 1,
        Ntlm = 2
    }
}

/*
 * Lists four proxy choices: the default proxy, automatic, none, or an explicit address.
 */
namespace NLog.Targets
{
    public enum WebServiceProxyType
    {
        DefaultWebProxy = 0,
        AutoProxy = 1,
        NoProxy = 2,
        ProxyAddress = 3
    }
}

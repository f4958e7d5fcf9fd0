/*
 * Lists six protocols: SOAP 1.1 and 1.2, HTTP POST and GET, JSON and XML posts.
 */
namespace NLog.Targets
{
    public enum WebServiceProtocol
    {
        Soap11 = 0,
        Soap12 = 1,
        HttpPost = 2,
        HttpGet = 3,
        JsonPost = 4,
        XmlPost = 5
    }
}

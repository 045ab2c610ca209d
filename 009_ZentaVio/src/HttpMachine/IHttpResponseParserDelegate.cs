/*
 * Extends IHttpParserDelegate with a handler for a response's status code and reason.
 */
namespace HttpMachine
{
    public interface IHttpResponseParserDelegate : IHttpParserDelegate
    {
        void OnResponseCode(HttpParser parser, int statusCode, string statusReason);
    }
}

/*
 * Carries an error's code, message and extra message as strings.
 */
namespace ZentaVio.WebService
{
    public class DJWebServiceError
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string ExtraMessage { get; set; }
    }
}

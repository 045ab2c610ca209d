/*
 * Contract for objects holding a settable DJWebService reference named Server.
 */
namespace ZentaVio.WebService
{
    public interface IDJWebServiceContentProcessor
    {
        DJWebService Server { get; set; }
    }
}

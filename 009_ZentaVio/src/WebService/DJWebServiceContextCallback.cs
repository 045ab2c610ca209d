/*
 * Delegate receiving a DJWebServiceContext and returning nothing.
 */
namespace ZentaVio.WebService
{
    public delegate void DJWebServiceContextCallback(DJWebServiceContext content);
}

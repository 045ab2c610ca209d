/*
 * Delegate receiving a DJWebServiceContext; same shape as DJWebServiceContextCallback.
 */
namespace ZentaVio.WebService
{
    public delegate void DJWebServiceContentExecuteCallback(DJWebServiceContext wsContext);
}

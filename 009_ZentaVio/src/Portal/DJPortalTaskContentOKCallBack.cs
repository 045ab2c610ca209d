/*
 * Delegate receiving only a DJTaskContent, with no mode and no return value.
 */
namespace ZentaVio.Portal
{
    public delegate void DJPortalTaskContentOKCallBack(DJTaskContent content);
}

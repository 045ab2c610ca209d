/*
 * Delegate receiving a DJTaskContent and an int mode, returning nothing.
 */
namespace ZentaVio.Portal
{
    public delegate void DJPortalTaskContentErrorCallBack(DJTaskContent content, int mode);
}

/*
 * Declares a subclass of DJAsyncRequestClient with no members of its own, so it behaves exactly
 * like its base.
 */
using System.Runtime;
using System.Security;

namespace ZentaVio
{
    public class DJAsyncRequestClientHttp : DJAsyncRequestClient
    {
    }
    
}

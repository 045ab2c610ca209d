using ZentaVio;
using ZentaVio.Log;
using ZentaVio.WebService;
using ZentaVio.Description;

namespace JalsaZo
{
    /// <summary>
    /// 服务0模块
    /// </summary>
    public class ALNOLIXClientModule : DJWebServiceModuleAsync
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ALNOLIXClientModule()
        {
            
        }
    }
}

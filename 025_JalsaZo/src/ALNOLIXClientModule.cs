using ZentaVio;
using ZentaVio.WebService;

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

/*
 * Plain record pairing a symbol ID with its execution state.
 */
namespace BrideMex.Common
{
    //非持久化類
    #region 策略執行股票-操作狀態表
    public class SymbolExecState
    {
        public string SymbolID { get; set; }
        public SymbolExecStateEnum state { get; set; }
    }
    #endregion
}

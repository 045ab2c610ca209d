/*
 * Plain holder of shared fields for one item (Id, Name, ExchId, DP, LotSize and symbol types),
 * with any further values kept by key in Datas.
 */
#region

using System.Collections;

#endregion

namespace ZentaVio.Business
{
    /// <summary>
    ///     Common Information Class
    /// </summary>
    public class DJCommInfo
    {
        public int DP;
        public int LotSize;
        public string ExchId=string.Empty;
        public string Id = string.Empty;
        public string Name = string.Empty;
        public string SymbolType;
        public string SymbolSubType;

        public Hashtable Datas = new Hashtable();
    }
}

namespace BrideVo.RankExcel
{
    /// <summary>
    /// content index for excel template
    /// </summary>
    public enum ColumnIndex
    {
        /// <summary>
        /// stock name index in excel template
        /// </summary>
        Name                         = 0,

        /// <summary>
        /// stock id index in excel template
        /// </summary>
        ID                           = 1,

        /// <summary>
        /// freq field index in excel template
        /// </summary>
        FreqField                    = 2
    }
}//namespace RankExcel

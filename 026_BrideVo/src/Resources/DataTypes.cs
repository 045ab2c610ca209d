namespace BrideVo.Resources
{
    /// <summary>
    /// 資料類型別名
    /// </summary>
    public enum DataTypes
    {
        /// <summary>
        /// 二進制
        /// </summary>
        Binary = 0,

        /// <summary>
        /// 文字
        /// </summary>
        Text
    };   
}

namespace CyleRix.StrategySettingWizard.View.Component
{
    /// <summary>
    /// Row and Column place Value within the grid.
    /// </summary>
    public class GridItem
    {
        /// <summary>
        /// 行
        /// </summary>
        public int Row { get; set; }
        /// <summary>
        /// 列
        /// </summary>
        public int Column { get; set; }
        /// <summary>
        /// 控制项值
        /// </summary>
        public object Value { get; set; }
    }
}

/*
 * Plain holder of long and short amount and goods figures, with no logic or validation.
 */
namespace CyleRix.StrategySettingWizard.Interface
{
    public class PositionData
    {
        public double PositionAmountsLong { get; set; }
        public double PositionAmountsShort { get; set; }
        public double PositionGoodsLong { get; set; }
        public double PositionGoodsShort { get; set; }
    }
}

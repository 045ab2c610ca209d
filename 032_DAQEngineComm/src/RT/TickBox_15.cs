/*
 * Maps RTField identifiers onto RTTick_15's time, five-level bid and ask sizes, and five-level bid
 * and ask volumes, all integers. CreateRTTick tags the new tick as type 15. GetValue and SetValue
 * cast an IRTTick back to RTTick_15 and switch on the field. They return false rather than
 * throwing for a null tick, a tick of another class, or a field outside these five.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_15 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_15 res = new RTTick_15();
            res.SetTickType(15);
            return res;
        }

        #region
        /// <summary>
        /// The out value starts as RTFieldValue._RT_NullValue, so every false return carries that
        /// sentinel.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_15 tick = tickbase as RTTick_15;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.FiveBidSize:
                    value = tick.lFiveBidSize;
                    break;
                case RTField.FiveAskSize:
                    value = tick.lFiveAskSize;
                    break;
                case RTField.FiveBidVolume:
                    value = tick.lFiveBidVolume;
                    break;
                case RTField.FiveAskVolume:
                    value = tick.lFiveAskVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter handles the same five fields as the getter. Size and volume are separate
        /// members, so setting FiveBidSize leaves FiveBidVolume untouched.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_15 tick = tickbase as RTTick_15;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.FiveBidSize:
                    tick.lFiveBidSize = value;
                    break;
                case RTField.FiveAskSize:
                    tick.lFiveAskSize = value;
                    break;
                case RTField.FiveBidVolume:
                    tick.lFiveBidVolume = value;
                    break;
                case RTField.FiveAskVolume:
                    tick.lFiveAskVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

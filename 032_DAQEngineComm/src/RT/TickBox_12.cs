/*
 * Exposes the time and five-level bid and ask size fields of RTTick_12 through RTField
 * identifiers, using integer accessors only. CreateRTTick tags a new tick as type 12. GetValue and
 * SetValue cast back to RTTick_12 and return false for a null tick, a tick of another class or any
 * other field.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_12 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_12 res = new RTTick_12();
            res.SetTickType(12);
            return res;
        }

        #region
        /// <summary>
        /// On a false return the out value holds RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_12 tick = tickbase as RTTick_12;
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
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter writes the same three fields the getter reads, so values round-trip
        /// unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_12 tick = tickbase as RTTick_12;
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
                default:
                    return false;
            }

            return true;
        }

        #endregion
    }
}

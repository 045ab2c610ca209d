/*
 * Exposes RTTick_16's time and its total bid and ask contract and size fields through RTField
 * identifiers, using integer accessors only. CreateRTTick tags the tick as type 16. The getter and
 * setter cast an IRTTick back to RTTick_16 before switching on the field. A null tick, a tick of
 * another class or any other field leads to false instead of an exception.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_16 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_16 res = new RTTick_16();
            res.SetTickType(16);
            return res;
        }

        #region
        /// <summary>
        /// On a false return the caller receives RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_16 tick = tickbase as RTTick_16;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.TotalBidContract:
                    value = tick.lTotalBidContract;
                    break;
                case RTField.TotalBidSize:
                    value = tick.lTotalBidSize;
                    break;
                case RTField.TotalAskContract:
                    value = tick.lTotalAskContract;
                    break;
                case RTField.TotalAskSize:
                    value = tick.lTotalAskSize;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Contract and size counts are separate members, so each RTField writes exactly one of
        /// them. Values read back unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_16 tick = tickbase as RTTick_16;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.TotalBidContract:
                    tick.lTotalBidContract = value;
                    break;
                case RTField.TotalBidSize:
                    tick.lTotalBidSize = value;
                    break;
                case RTField.TotalAskContract:
                    tick.lTotalAskContract = value;
                    break;
                case RTField.TotalAskSize:
                    tick.lTotalAskSize = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Provides RTField-based access to RTTick_20's time and its bid and ask contract counts, all
 * integers. CreateRTTick tags the tick as type 20. Both accessors cast back to RTTick_20 and
 * return false for a null tick, a tick of another class or any other field.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_20 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_20 res = new RTTick_20();
            res.SetTickType(20);
            return res;
        }

        #region
        /// <summary>
        /// On a false return the out value is RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_20 tick = tickbase as RTTick_20;
            if (tick == null)
                return false;

            switch (field)
            {
                // The TotalBidContract and TotalAskContract identifiers map onto lBidContract and
                // lAskContract. The setter uses the same pairing, so reads and writes stay
                // consistent.
                case RTField.TotalBidContract:
                    value = tick.lBidContract;
                    break;
                case RTField.TotalAskContract:
                    value = tick.lAskContract;
                    break;
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_20 tick = tickbase as RTTick_20;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.TotalBidContract:
                    tick.lBidContract = value;
                    break;
                case RTField.TotalAskContract:
                    tick.lAskContract = value;
                    break;
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

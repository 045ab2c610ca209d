/*
 * Maps RTField identifiers onto RTTick_21's time, price, bid, ask, volume, total volume and base
 * difference fields, all integers. CreateRTTick returns a tick tagged as type 21. The getter and
 * setter cast the IRTTick back to RTTick_21 before switching on the field. Failure is a false
 * return for a null tick, a tick of another class or a field outside this set.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_21 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_21 res = new RTTick_21();
            res.SetTickType(21);
            return res;
        }

        #region
        /// <summary>
        /// Seven integer fields are readable. Every false return leaves RTFieldValue._RT_NullValue
        /// in value.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_21 tick = tickbase as RTTick_21;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                // BaseDif is handed back as the stored int with no scaling, just like the other
                // fields.
                case RTField.BaseDif:
                    value = tick.lBaseDif;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes cover exactly the getter's seven fields, so each value reads back by the same
        /// RTField.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_21 tick = tickbase as RTTick_21;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                case RTField.BaseDif:
                    tick.lBaseDif = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Bridges RTField identifiers to the members of RTTick_10: price, bid and ask, volume and total
 * volume, odd-lot volumes and an in/out flag. CreateRTTick produces a tick tagged as type 10. The
 * four accessors cast an IRTTick back to RTTick_10 before switching on the field. No state is held
 * between calls. A null tick, a tick of another class, or a field outside this set makes an
 * accessor return false instead of throwing.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_10 : TickBox
    {
        /// <summary>
        /// Tagging with 10 ties the tick to this box's accessors, which accept only RTTick_10
        /// instances through their cast.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_10 res = new RTTick_10();
            res.SetTickType(10);
            return res;
        }

        #region
        /// <summary>
        /// Eight integer fields are readable. On any false return the out value is
        /// RTFieldValue._RT_NullValue, which callers can test for.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_10 tick = tickbase as RTTick_10;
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
                case RTField.OddVolume:
                    value = tick.lOddVolume;
                    break;
                // This case uses the RTF_-prefixed enum member, unlike its neighbours. The setter
                // below uses the same member, so reads and writes of the odd total volume stay
                // paired.
                case RTField.RTF_OddTotalVolume:
                    value = tick.lOddTotalVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// InOut is the only text field here. Every other field returns false with an empty string.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_10 tick = tickbase as RTTick_10;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    value = tick.cInOut.ToString();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter handles the same field set as the integer getter, so any value written here
        /// reads back by the same RTField.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_10 tick = tickbase as RTTick_10;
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
                case RTField.OddVolume:
                    tick.lOddVolume = value;
                    break;
                case RTField.RTF_OddTotalVolume:
                    tick.lOddTotalVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        
        /// <summary>
        /// The string must be non-null, because its Length is read before any check.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_10 tick = tickbase as RTTick_10;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    // A value that is not exactly one character long, such as "" or "IN", is
                    // stored as a space.
                    if (value.Length == 1)
                        tick.cInOut = value[0];
                    else
                        tick.cInOut = ' ';

                    break;
                default:
                    return false;
            }

            return true;

        }
        #endregion
    }
}

/*
 * Translates RTField identifiers to the members of RTTick_13: a price and a volume as integers,
 * and a bid/ask type flag as text. CreateRTTick issues a tick tagged as type 13. Each accessor
 * casts an IRTTick back to RTTick_13 before switching on the field. A null tick, a tick of another
 * class or an unsupported field yields false rather than an exception.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_13 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_13 res = new RTTick_13();
            res.SetTickType(13);
            return res;
        }

        #region
        /// <summary>
        /// Time is not handled by this box, so a request for it returns false with
        /// RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_13 tick = tickbase as RTTick_13;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// BidAskType is the only text field. Any other field gives false and an empty string.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_13 tick = tickbase as RTTick_13;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BidAskType:
                    value = tick.cBidAskType.ToString();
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

            RTTick_13 tick = tickbase as RTTick_13;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// value must be non-null, because its Length is read before the flag is assigned.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_13 tick = tickbase as RTTick_13;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BidAskType:
                    // Exactly one character is stored as given. An empty or longer string, such as
                    // "BA", stores a space instead.
                    if (value.Length == 1)
                        tick.cBidAskType = value[0];
                    else
                        tick.cBidAskType = ' ';
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Maps RTField identifiers onto RTTick_23's time, price, bid, ask, volume, total volume and RS
 * fields, and its in/out flag. The integer set matches TickBox_1's without the microsecond field,
 * and the only text field is InOut. CreateRTTick tags the tick as type 23. Each accessor casts an
 * IRTTick back to RTTick_23 and switches on the field. A null tick, a tick of another class or an
 * unsupported field gives false instead of an exception.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_23 : TickBox
    {
        /// <summary>
        /// The tag 23 pairs the tick with this box's accessors, which accept it through the
        /// RTTick_23 cast.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_23 res = new RTTick_23();
            res.SetTickType(23);
            return res;
        }

        #region
        /// <summary>
        /// MicroSecond is not among the fields handled here, so a request for it returns false with
        /// RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_23 tick = tickbase as RTTick_23;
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
                case RTField.StockRS:
                    value = tick.lRS;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// InOut is the only field readable as text. Every other field returns false and "".
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_23 tick = tickbase as RTTick_23;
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
        /// Writes cover the getter's seven integer fields, so each value reads back unchanged by
        /// the same RTField.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_23 tick = tickbase as RTTick_23;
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
                case RTField.StockRS:
                    tick.lRS = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// value must be non-null, because its Length is read directly.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_23 tick = tickbase as RTTick_23;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    // Exactly one character is stored as given. An empty or longer string stores a
                    // space, so a later read returns " ".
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

/*
 * Gives field-id access to an RTTick_52, which carries a product ID plus bid and ask prices with
 * their best sizes. CreateRTTick tags new ticks with type 52. The int overloads read and write
 * Bid, BestBidSize, Ask and BestAskSize, and the string overloads handle ID alone. Unlike the
 * neighbouring boxes, there is no Time case, so a Time request through either int overload returns
 * false.
 */
using System;

namespace DAQEngineComm.RT
{
    //-- RTTick_52 BOX for transmitting in non-serialize machanism.
    internal class TickBox_52 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_52 tick = new RTTick_52();
            tick.SetTickType(52);
            return tick;
        }

        /// <summary>
        /// value holds RTFieldValue._RT_NullValue on every false return: a null tick, a tick that
        /// is not an RTTick_52, or an unlisted field.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_52 tick = tickbase as RTTick_52;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.BestBidSize:
                    value = tick.lBestBidSize;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
                    break;
                case RTField.BestAskSize:
                    value = tick.lBestAskSize;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Only ID is served; value stays "" for any other field.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            if (tickbase == null)
                return false;

            RTTick_52 tick = tickbase as RTTick_52;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    value = tick.sProdID;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sets one of the four quote fields. The tick is left unchanged whenever false is
        /// returned.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_52 tick = tickbase as RTTick_52;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.BestBidSize:
                    tick.lBestBidSize = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
                    break;
                case RTField.BestAskSize:
                    tick.lBestAskSize = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// value must be non-null for ID, since its Length is read.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_52 tick = tickbase as RTTick_52;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    // Truncates the same way as the type-51 box: a 20-character ID keeps its first
                    // 16, and a shorter one is stored as is.
                    int len = Math.Min(value.Length, 16);
                    tick.sProdID = value.Substring(0, len);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

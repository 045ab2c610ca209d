/*
 * Gives field-id access to an RTTick_51 through int and string channels. CreateRTTick tags new
 * ticks with type 51. The int overloads cover Time, Price, Bid, Ask, Volume, TotalVolume and
 * BaseDif, and the string overloads cover the product ID and the InOut char. Each call downcasts
 * the IRTTick and returns false for null, a foreign tick or a field outside its list. System is
 * imported for Math.Min in the ID setter.
 */
using System;

namespace DAQEngineComm.RT
{
    //-- RTTick_51 BOX for transmitting in non-serialize machanism.
    internal class TickBox_51 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_51 tick = new RTTick_51();
            tick.SetTickType(51);
            return tick;
        }

        /// <summary>
        /// The sentinel RTFieldValue._RT_NullValue is set before the null check, so every false
        /// return still assigns the out parameter.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_51 tick = tickbase as RTTick_51;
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
                case RTField.BaseDif:
                    value = tick.lBaseDif;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// ID returns the stored string itself, and InOut returns the char converted to a
        /// one-character string. value is "" on any false return.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            if (tickbase == null)
                return false;

            RTTick_51 tick = tickbase as RTTick_51;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    value = tick.sProdID;
                    break;
                case RTField.InOut:
                    value = tick.cInOut.ToString();
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the int fields the int getter reads, one to one. An unlisted field leaves the
        /// tick unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_51 tick = tickbase as RTTick_51;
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

        /// <summary>
        /// value must be non-null for both string fields, since its Length is read before anything
        /// is stored.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_51 tick = tickbase as RTTick_51;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    // IDs are cut to at most 16 characters: a 20-character ID keeps its first 16,
                    // while "2330" is stored whole. Math.Min keeps Substring within range for
                    // short or empty input.
                    int len = Math.Min(value.Length, 16);
                    tick.sProdID = value.Substring(0, len);
                    break;
                case RTField.InOut:
                    // Only a one-character string sets the char; "" or "BS" store a space instead.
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
    }
}

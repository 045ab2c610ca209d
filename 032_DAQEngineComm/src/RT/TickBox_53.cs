/*
 * Gives field-id access to an RTTick_53, whose prices are doubles while time and volumes are ints.
 * CreateRTTick tags new ticks with type 53. The int overloads cover Time, Volume and TotalVolume,
 * the double overloads DPrice, DBid and DAsk, and the string overloads InOut. InOut can also be
 * read, but not written, through the int getter, which parses the char as a number. Every call
 * returns false for a null tick, another tick class or a field outside its list.
 */
using System;

namespace DAQEngineComm.RT
{
    //-- RTTick_53 BOX for transmitting in non-serialize machanism.
    internal class TickBox_53 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_53 tick = new RTTick_53();
            tick.SetTickType(53);
            return tick;
        }

        /// <summary>
        /// Reads int fields. On any false return value holds RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_53 tick = tickbase as RTTick_53;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                case RTField.InOut:
                    // Parses the InOut char as a digit. A non-digit such as ' ' returns false
                    // and leaves the failure sentinel in value.
                    int inOut;
                    if (!int.TryParse(tick.cInOut.ToString(), out inOut))
                        return false;
                    // With cInOut set to '1', TryParse gives 1, and that becomes the result.
                    value = inOut;
                    break;
                default:
                    return false;
            }
            return true;
        }
        
        /// <summary>
        /// Reads the double price fields. The failure sentinel is stored into the double out
        /// parameter before any check, so false returns carry it too.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_53 tick = tickbase as RTTick_53;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.DPrice:
                    value = tick.dPrice;
                    break;
                case RTField.DBid:
                    value = tick.dBid;
                    break;
                case RTField.DAsk:
                    value = tick.dAsk;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns InOut as the raw one-character string, including a space or other non-digit char
        /// that the int getter would reject.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            if (tickbase == null)
                return false;

            RTTick_53 tick = tickbase as RTTick_53;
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
        /// Only Time, Volume and TotalVolume can be written as ints. InOut must go through the
        /// string setter, so SetValue(tick, InOut, 1) returns false.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_53 tick = tickbase as RTTick_53;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one of the three double price fields and returns false for any other field.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null)
                return false;

            RTTick_53 tick = tickbase as RTTick_53;
            if (tick == null)
                return false;
            
            switch (field)
            {
                case RTField.DPrice:
                    tick.dPrice = value;
                    break;
                case RTField.DBid:
                    tick.dBid = value;
                    break;
                case RTField.DAsk:
                    tick.dAsk = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_53 tick = tickbase as RTTick_53;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    // Takes the first character of any non-empty string, so "BUY" stores 'B', and
                    // an empty string stores a space. This is looser than the
                    // exactly-one-character rule in the type-50 and 51 boxes. value must not be
                    // null.
                    tick.cInOut = value.Length > 0 ? value[0] : (Char)' ';
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

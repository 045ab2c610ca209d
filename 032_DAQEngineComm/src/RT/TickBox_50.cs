
/*
 * Gives field-id access to an RTTick_50 through two value channels. The int overloads read and
 * write Time and the same Min* values as the type-49 box, except MinBaseDiff. The string overloads
 * handle only MinIntervalFlag, a single char on the tick exposed as a one-character string.
 * CreateRTTick tags new ticks with type 50. Every getter and setter returns false for a null tick,
 * a tick of another class or a field outside its own list, so a caller must pick the overload that
 * matches the field's type.
 */
namespace DAQEngineComm.RT
{
    //-- RTTick_50 BOX for transmitting in non-serialize machanism.
    internal class TickBox_50 : TickBox
    {
        /// <summary>
        /// Builds an RTTick_50 and stamps type code 50 on it before returning it as IRTTick.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_50 tick = new RTTick_50();
            tick.SetTickType(50);
            return tick;
        }

        /// <summary>
        /// value starts as RTFieldValue._RT_NullValue, so a false return carries the sentinel.
        /// MinIntervalFlag is absent here, so asking for it through this int overload returns
        /// false.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_50 tick = tickbase as RTTick_50;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.MinDeltaDate:
                    value = tick.lMinDeltaDate;
                    break;
                case RTField.MinDeltaTime:
                    value = tick.lMinDeltaTime;
                    break;
                case RTField.MinStartIdx:
                    value = tick.lMinStartIdx;
                    break;
                case RTField.MinEndIdx:
                    value = tick.lMinEndIdx;
                    break;
                case RTField.MinOpen:
                    value = tick.lMinOpen;
                    break;
                case RTField.MinHigh:
                    value = tick.lMinHigh;
                    break;
                case RTField.MinLow:
                    value = tick.lMinLow;
                    break;
                case RTField.MinClose:
                    value = tick.lMinClose;
                    break;
                case RTField.MinVolume:
                    value = tick.lMinVolume;
                    break;
                case RTField.MinOddVolume:
                    value = tick.lMinOddVolume;
                    break;
                case RTField.MinTotalVolume:
                    value = tick.lMinTotalVolume;
                    break;
                case RTField.MinOddTotalVolume:
                    value = tick.lMinOddTotalVolume;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the interval flag char as a string of length one. Any other field gives false,
        /// with value left as the empty string set at the top.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            if (tickbase == null)
                return false;

            RTTick_50 tick = tickbase as RTTick_50;
            if (tick == null)
                return false;

            // The flag is the only string field, so a plain if takes the place of the switch used
            // in the int overloads.
            if (field == RTField.MinIntervalFlag)
            {
                value = tick.cMinIntervalFlag.ToString();
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same int fields the int getter reads. MinBaseDiff and MinIntervalFlag are not
        /// accepted and return false with no change.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_50 tick = tickbase as RTTick_50;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.MinDeltaDate:
                    tick.lMinDeltaDate = value;
                    break;
                case RTField.MinDeltaTime:
                    tick.lMinDeltaTime = value;
                    break;
                case RTField.MinStartIdx:
                    tick.lMinStartIdx = value;
                    break;
                case RTField.MinEndIdx:
                    tick.lMinEndIdx = value;
                    break;
                case RTField.MinOpen:
                    tick.lMinOpen = value;
                    break;
                case RTField.MinHigh:
                    tick.lMinHigh = value;
                    break;
                case RTField.MinLow:
                    tick.lMinLow = value;
                    break;
                case RTField.MinClose:
                    tick.lMinClose = value;
                    break;
                case RTField.MinVolume:
                    tick.lMinVolume = value;
                    break;
                case RTField.MinOddVolume:
                    tick.lMinOddVolume = value;
                    break;
                case RTField.MinTotalVolume:
                    tick.lMinTotalVolume = value;
                    break;
                case RTField.MinOddTotalVolume:
                    tick.lMinOddTotalVolume = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Stores MinIntervalFlag from a string. value must not be null, since its Length is read.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_50 tick = tickbase as RTTick_50;
            if (tick == null)
                return false;

            if (field == RTField.MinIntervalFlag)
            {
                // Only a string of exactly one character becomes the flag: "A" stores 'A', while
                // "" or "AB" both store a space, and the getter then returns " ".
                if (value.Length == 1)
                {
                    tick.cMinIntervalFlag = value[0];
                }
                else
                {
                    tick.cMinIntervalFlag = ' ';
                }
            }
            else
            {
                return false;
            }
            return true;
        }

    }
}

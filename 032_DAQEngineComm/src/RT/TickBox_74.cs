/*
 * Maps RTField values onto RTTick_74 for tick type 74: the same minute open, high, low and close
 * doubles and time, delta, index and volume ints as type 73 except the base difference, plus a
 * one-character interval flag read and written as a string. Each GetValue or SetValue overload
 * casts the tick, switches on the field and returns false for a null tick, another tick class or a
 * field it does not list; failed getters leave the null value, or "" for text, and failed setters
 * change nothing.
 */
using System;
using DAQEngineComm.RT;

namespace DAQEngineComm.RT
{
    class TickBox_74 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            // A new tick per call, tagged 74 to match this box.
            RTTick_74 tick = new RTTick_74();
            tick.SetTickType((byte)74);
            return tick;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Set up front so every false return still leaves a defined value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // Ticks of other types fail the cast and return false just as null does.
            RTTick_74 tick = tickbase as RTTick_74;
            if (tick == null)
            {
                return false;
            }

            switch (field)
            {
                case RTField.DMinOpen:
                    value = tick.dMinOpen;
                    break;
                case RTField.DMinHigh:
                    value = tick.dMinHigh;
                    break;
                case RTField.DMinLow:
                    value = tick.dMinLow;
                    break;
                case RTField.DMinClose:
                    value = tick.dMinClose;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            RTTick_74 tick = tickbase as RTTick_74;
            if (tick == null)
            {
                return false;
            }

            // Seven int fields; RTField.MinBaseDiff is not among them here and returns false.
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
                case RTField.MinVolume:
                    value = tick.lMinVolume;
                    break;
                case RTField.MinTotalVolume:
                    value = tick.lMinTotalVolume;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out System.String value)
        {
            // The empty string, not the numeric null constant, is the failure value for text
            // fields.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_74 tick = tickbase as RTTick_74;
            if (tick == null)
            {
                return false;
            }

            // The char becomes a one-character string; a flag of 'A' reads back as "A".
            if (field == RTField.MinIntervalFlag)
                value = $"{tick.cMinIntervalFlag}";
            else
                return false;

            return true;
        }


        public override Boolean SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_74 tick = tickbase as RTTick_74;
            if (tick == null)
            {
                return false;
            }

            // The double setter stores the value as given; any field outside the four prices
            // returns false.
            switch (field)
            {
                case RTField.DMinOpen:
                    tick.dMinOpen = value;
                    break;
                case RTField.DMinHigh:
                    tick.dMinHigh = value;
                    break;
                case RTField.DMinLow:
                    tick.dMinLow = value;
                    break;
                case RTField.DMinClose:
                    tick.dMinClose = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override Boolean SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_74 tick = tickbase as RTTick_74;
            if (tick == null)
            {
                return false;
            }

            // Mirrors the int getter, so values set here read back unchanged.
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
                case RTField.MinVolume:
                    tick.lMinVolume = value;
                    break;
                case RTField.MinTotalVolume:
                    tick.lMinTotalVolume = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
        public override Boolean SetValue(IRTTick tickbase, RTField field, System.String value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_74 tick = tickbase as RTTick_74;
            if (tick == null)
            {
                return false;
            }

            // Only MinIntervalFlag is accepted; every other field returns false before value is
            // looked at.
            if (field == RTField.MinIntervalFlag)
            {
                // Only a one-character string is stored as is: "A" sets 'A', while "" or "AB" both
                // set a space, which then reads back as " ".
                if (value.Length == 1)
                    tick.cMinIntervalFlag = value[0];
                else
                    tick.cMinIntervalFlag = ' ';
            }
            else
                return false;

            return true;
        }
    }
}

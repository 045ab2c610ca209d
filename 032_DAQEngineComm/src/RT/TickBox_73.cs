/*
 * Maps RTField values onto the fields of RTTick_73 for tick type 73. CreateRTTick makes ticks
 * tagged with that type, and the paired GetValue and SetValue overloads read or write the minute
 * open, high, low and close as doubles, and the time, minute delta date and time, start and end
 * indices, volumes and base difference as ints. A call with a null tick, a tick of another class,
 * or a field missing from that overload's switch returns false; getters then leave the out value
 * at RTFieldValue._RT_NullValue and setters change nothing. A field must go through the overload
 * of its own type.
 */
using System;
using DAQEngineComm.RT;

namespace DAQEngineComm.RT
{
    class TickBox_73 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            // Each call returns a new tick, stamped with type 73 so it matches this box.
            RTTick_73 tick = new RTTick_73();
            tick.SetTickType((byte)73);
            return tick;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Assigned before the checks so the out value is defined on every false return.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // as yields null for any other tick class, which is then rejected like a null
            // argument.
            RTTick_73 tick = tickbase as RTTick_73;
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
                // For example, asking this double overload for RTField.Time lands here and returns
                // false with the null value, because Time is one of the int fields.
                default:
                    return false;
            }
            return true;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // The same null constant fills the int out value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            RTTick_73 tick = tickbase as RTTick_73;
            if (tick == null)
            {
                return false;
            }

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
                case RTField.MinBaseDiff:
                    value = tick.lMinBaseDiff;
                    break;
                // Any field not listed above, the four price fields included, returns false here.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Values are stored as given, with no range check.
        /// </summary>
        public override Boolean SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_73 tick = tickbase as RTTick_73;
            if (tick == null)
            {
                return false;
            }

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

        /// <summary>
        /// Covers the same eight int fields as the int getter, so a value set here reads back
        /// unchanged.
        /// </summary>
        public override Boolean SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }
           
            RTTick_73 tick = tickbase as RTTick_73;
            if (tick == null)
            {
                return false;
            }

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
                case RTField.MinBaseDiff:
                    tick.lMinBaseDiff = value;
                    break;
                // An unlisted field returns false and leaves the tick as it was.
                default:
                    return false;
            }
            return true;
        }
    }
}

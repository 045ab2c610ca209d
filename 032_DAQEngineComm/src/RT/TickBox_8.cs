/*
 * Maps RTField.Time and RTField.Price onto RTTick_8 for tick type 8, both as ints; only the int
 * GetValue and SetValue overloads are overridden here. Null ticks, ticks of another class and
 * other fields return false, the getter leaving its out value at RTFieldValue._RT_NullValue.
 */
using System;
using DAQEngineComm.RT;

namespace DAQEngineComm.RT
{
    class TickBox_8 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            // A new tick per call, stamped 8.
            RTTick_8 tick = new RTTick_8();
            tick.SetTickType((byte)8);
            return tick;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            RTTick_8 tick = tickbase as RTTick_8;
            if (tick == null)
            {
                return false;
            }

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                // The price is held as an int in lPrice, so it goes through the int overload.
                case RTField.Price:
                    value = tick.lPrice;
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

            RTTick_8 tick = tickbase as RTTick_8;
            if (tick == null)
            {
                return false;
            }

            // Writes go straight to the tick with no range check; unlisted fields leave it
            // unchanged.
            switch (field)
            {
                case RTField.Time:
                        tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

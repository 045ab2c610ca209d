/*
 * Maps RTField values onto RTTick_75 for tick type 75: a price as a double, and the time, volume
 * and in, out and flat volumes as ints. CreateRTTick makes ticks tagged with that type, and each
 * GetValue or SetValue overload returns false for a null tick, a tick of another class or a field
 * outside its switch, leaving the getter's out value at RTFieldValue._RT_NullValue or the tick
 * untouched.
 */
using System;
using DAQEngineComm.RT;

namespace DAQEngineComm.RT
{
    class TickBox_75 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            // A new tick per call, stamped 75.
            RTTick_75 tick = new RTTick_75();
            tick.SetTickType((byte)75);
            return tick;
        }

        public override Boolean GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Defined before any check, so false returns still carry the null value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // as returns null for other tick types, which then fail like a null argument.
            RTTick_75 tick = tickbase as RTTick_75;
            if (tick == null)
            {
                return false;
            }

            switch (field)
            {
                // DPrice is the only double field; RTField.Time asked through this overload
                // returns false.
                case RTField.DPrice:
                    value = tick.dPrice;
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

            RTTick_75 tick = tickbase as RTTick_75;
            if (tick == null)
            {
                return false;
            }

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                // The PVH fields map to the tick's lInVolume, lOutVolume and lFlatVolume.
                case RTField.PVHInVolume:
                    value = tick.lInVolume;
                    break;
                case RTField.PVHOutVolume:
                    value = tick.lOutVolume;
                    break;
                case RTField.PVHFlatVolume:
                    value = tick.lFlatVolume;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override Boolean SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_75 tick = tickbase as RTTick_75;
            if (tick == null)
            {
                return false;
            }

            // Only DPrice can be written as a double.
            switch (field)
            {
                case RTField.DPrice:
                    tick.dPrice = value;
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

            RTTick_75 tick = tickbase as RTTick_75;
            if (tick == null)
            {
                return false;
            }

            // Same five int fields as the int getter, so written values read back unchanged; no
            // range check applies.
            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.PVHInVolume:
                    tick.lInVolume = value;
                    break;
                case RTField.PVHOutVolume:
                    tick.lOutVolume = value;
                    break;
                case RTField.PVHFlatVolume:
                    tick.lFlatVolume = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

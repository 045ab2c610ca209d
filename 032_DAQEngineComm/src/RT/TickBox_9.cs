/*
 * Maps RTField values onto RTTick_9 for tick type 9: the time and the total bid and ask contract
 * and size counts, all as ints. CreateRTTick makes ticks stamped with type 9, and the int GetValue
 * and SetValue overloads cast the tick and switch on the field, returning false for a null tick or
 * a tick of another class.
 */
using System;
using DAQEngineComm.RT;

namespace DAQEngineComm.RT
{
    class TickBox_9 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            // A new tick per call, stamped 9 so it matches this box.
            RTTick_9 tick = new RTTick_9();
            tick.SetTickType((byte)9);
            return tick;
        }

        /// <summary>
        /// An unmapped field returns false with value left at -999999999.
        /// </summary>
        public override Boolean GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Set before the checks, so null and wrong-type ticks also leave the null value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // Other tick classes fail this cast and are rejected like null.
            RTTick_9 tick = tickbase as RTTick_9;
            if (tick == null)
            {
                return false;
            }

            // Bid and ask totals each come as a contract count and a size, read from four separate
            // int fields.
            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.TotalBidContract:
                    value = tick.lTotalBidContract;
                    break;
                case RTField.TotalBidSize:
                    value = tick.lTotalBidSize;
                    break;
                case RTField.TotalAskContract:
                    value = tick.lTotalAskContract;
                    break;
                case RTField.TotalAskSize:
                    value = tick.lTotalAskSize;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// An unmapped field returns false and the tick is left unchanged.
        /// </summary>
        public override Boolean SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_9 tick = tickbase as RTTick_9;
            if (tick == null)
            {
                return false;
            }

            // Same five fields as the getter, so a written value reads back unchanged.
            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.TotalBidContract:
                    tick.lTotalBidContract = value;
                    break;
                case RTField.TotalBidSize:
                    tick.lTotalBidSize = value;
                    break;
                case RTField.TotalAskContract:
                    tick.lTotalAskContract = value;
                    break;
                case RTField.TotalAskSize:
                    tick.lTotalAskSize = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

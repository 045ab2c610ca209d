/*
 * Reads and writes the time and the up, equal and down stock counts of RTTick_17 by RTField, using
 * integer accessors only. CreateRTTick tags the tick as type 17. Both accessors cast an IRTTick
 * back to RTTick_17 and return false for a null tick, a tick of another class or any other field.
 */
using System;
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_17 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_17 res = new RTTick_17();
            res.SetTickType(17);
            return res;
        }

        #region
        /// <summary>
        /// The counts come back as int. A false return leaves RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_17 tick = tickbase as RTTick_17;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.UpStk:
                    value = tick.nUpStk;
                    break;
                case RTField.EqualStk:
                    value = tick.nEqualStk;
                    break;
                case RTField.DownStk:
                    value = tick.nDownStk;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_17 tick = tickbase as RTTick_17;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.UpStk:
                    // The int is narrowed to Int16 before it is stored. In the default unchecked
                    // context 40000 becomes 40000 - 65536 = -25536, so only values from -32768 to
                    // 32767 read back unchanged. Time takes the int without a cast.
                    tick.nUpStk = (Int16)value;
                    break;
                case RTField.EqualStk:
                    tick.nEqualStk = (Int16)value;
                    break;
                case RTField.DownStk:
                    tick.nDownStk = (Int16)value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

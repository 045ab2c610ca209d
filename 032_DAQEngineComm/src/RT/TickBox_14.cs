/*
 * Gives RTField-based read and write access to the in size, out size and time fields of RTTick_14,
 * all integers. CreateRTTick tags a new tick as type 14. Both accessors cast back to RTTick_14 and
 * return false for a null tick, a tick of another class or any other field.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_14 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_14 res = new RTTick_14();
            res.SetTickType(14);
            return res;
        }

        #region
        /// <summary>
        /// A false return leaves RTFieldValue._RT_NullValue in the out value.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_14 tick = tickbase as RTTick_14;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InSize:
                    value = tick.lInSize;
                    break;
                case RTField.OutSize:
                    value = tick.lOutSize;
                    break;
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter covers the same three fields as the getter, so a written value reads back by
        /// the same RTField.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_14 tick = tickbase as RTTick_14;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InSize:
                    tick.lInSize = value;
                    break;
                case RTField.OutSize:
                    tick.lOutSize = value;
                    break;
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

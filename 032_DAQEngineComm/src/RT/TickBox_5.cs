
/*
 * Gives field-id access to an RTTick_5, whose values besides Time are counts kept as short.
 * CreateRTTick tags a new tick with type 5. GetValue reads Time and the five Up/Equal/Down stock
 * counts as int, and SetValue writes the same fields back. A null tick, a tick of another class or
 * any other field makes either call return false.
 */
namespace DAQEngineComm.RT
{
    //-- RTTick_5 BOX for transmitting in non-serialize machanism.
    internal class TickBox_5 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_5 tick = new RTTick_5();
            tick.SetTickType(5);
            return tick;
        }

        /// <summary>
        /// The short counts widen to int with no loss, so the getter returns their exact stored
        /// value; on a false return value holds RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_5 tick = tickbase as RTTick_5;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.UpLimitStk:
                    value = tick.nUpLimitStk;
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
                case RTField.DownLimitStk:
                    value = tick.nDownLimitStk;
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

            RTTick_5 tick = tickbase as RTTick_5;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                // Only Time is stored as a full int. Each count below is cast to short, which
                // keeps only the low 16 bits: 70000 is stored as 4464 and 40000 as -25536, and a
                // later GetValue returns those numbers, not the input.
                case RTField.UpLimitStk:
                    tick.nUpLimitStk = (short)value;
                    break;
                case RTField.UpStk:
                    tick.nUpStk = (short)value;
                    break;
                case RTField.EqualStk:
                    tick.nEqualStk = (short)value;
                    break;
                case RTField.DownStk:
                    tick.nDownStk = (short)value;
                    break;
                case RTField.DownLimitStk:
                    tick.nDownLimitStk = (short)value;
                    break;
                // An unlisted field returns false with the tick left unchanged.
                default:
                    return false;
            }
            return true;
        }
    }
}

/*
 * Creates type-4 ticks and gives integer-only access to a time field and two counters, with no
 * string overloads in this class. Each method returns false for a null tick, a tick of another
 * type, or an unlisted field. The setter narrows the two counters to short.
 */
namespace DAQEngineComm.RT
{
    internal class TickBox_4 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_4 rTTick_ = new RTTick_4();
            rTTick_.SetTickType(4);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, InNo, OutNo
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset so the out value is defined on every false return.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            RTTick_4 rTTick_ = tickbase as RTTick_4;
            if (rTTick_ == null)
            {
                return false;
            }

            // Any field other than Time, InNo or OutNo returns false with value still at the null
            // marker.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    value = rTTick_.m_nTickTime;
                    break;
                case RTField.InNo:
                    value = rTTick_.nInNo;
                    break;
                case RTField.OutNo:
                    value = rTTick_.nOutNo;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, InNo, OutNo
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_4 rTTick_ = tickbase as RTTick_4;
            if (rTTick_ == null)
            {
                return false;
            }

            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    rTTick_.m_nTickTime = value;
                    break;
                case RTField.InNo:
                    // The cast keeps only the low 16 bits. In the default unchecked context, 70000
                    // becomes 4464 and 40000 becomes -25536, and the method still returns true.
                    // Callers must keep the InNo and OutNo values within short range.
                    rTTick_.nInNo = (short)value;
                    break;
                case RTField.OutNo:
                    // This is the same narrowing as InNo, so OutNo values outside -32768..32767
                    // wrap silently.
                    rTTick_.nOutNo = (short)value;
                    break;
            }

            return true;
        }
    }
}

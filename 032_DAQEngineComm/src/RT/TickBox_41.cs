/*
 * Creates type-41 ticks and gives integer-only access to two fields, Time and VIX, with no string
 * overloads. Both methods return false for a null tick, a tick of another type, or any other
 * field.
 */
namespace DAQEngineComm.RT
{
    internal class TickBox_41 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_41 rTTick_ = new RTTick_41();
            rTTick_.SetTickType(41);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, VIX
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset, so the out value holds the null marker on each false return.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            RTTick_41 rTTick_ = tickbase as RTTick_41;
            if (rTTick_ == null)
            {
                return false;
            }

            // Time reads m_nTickTime and VIX reads lVIX; any other field returns false.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    value = rTTick_.m_nTickTime;
                    break;
                case RTField.VIX:
                    value = rTTick_.lVIX;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, VIX
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_41 rTTick_ = tickbase as RTTick_41;
            if (rTTick_ == null)
            {
                return false;
            }

            // Writes go to the same two members the getter reads; an unlisted field writes
            // nothing.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    rTTick_.m_nTickTime = value;
                    break;
                case RTField.VIX:
                    rTTick_.lVIX = value;
                    break;
            }

            return true;
        }
    }
}

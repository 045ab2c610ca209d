
/*
 * Maps RTField ids onto the members of an RTTick_49 so callers can create, read and write that
 * tick by field id instead of touching its members. CreateRTTick builds the tick and stamps its
 * type code. GetValue and SetValue take any IRTTick, downcast it and switch on the field, and both
 * accept the same set: Time plus thirteen Min* values. A null tick, a tick of another class or any
 * other field makes them return false.
 */
namespace DAQEngineComm.RT
{
    //-- RTTick_49 BOX for transmitting in non-serialize machanism.
    internal class TickBox_49 : TickBox
    {
        /// <summary>
        /// Returns a new RTTick_49 already tagged with type code 49 through SetTickType, so the
        /// caller gets it as an IRTTick ready for SetValue.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_49 tick = new RTTick_49();
            tick.SetTickType(49);
            return tick;
        }

        /// <summary>
        /// Reads one int field. value is set to RTFieldValue._RT_NullValue first, so every false
        /// return still hands back that sentinel rather than stale data. True means the field was
        /// found and copied.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            // The as cast yields null for a tick of any other class, so a mismatched tick gives a
            // false return instead of an InvalidCastException.
            RTTick_49 tick = tickbase as RTTick_49;
            if (tick == null)
                return false;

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
                case RTField.MinOpen:
                    value = tick.lMinOpen;
                    break;
                case RTField.MinHigh:
                    value = tick.lMinHigh;
                    break;
                case RTField.MinLow:
                    value = tick.lMinLow;
                    break;
                case RTField.MinClose:
                    value = tick.lMinClose;
                    break;
                case RTField.MinVolume:
                    value = tick.lMinVolume;
                    break;
                case RTField.MinOddVolume:
                    value = tick.lMinOddVolume;
                    break;
                case RTField.MinTotalVolume:
                    value = tick.lMinTotalVolume;
                    break;
                case RTField.MinOddTotalVolume:
                    value = tick.lMinOddTotalVolume;
                    break;
                // MinBaseDiff is served here but not by the type-50 box, which otherwise has the
                // same int field list.
                case RTField.MinBaseDiff:
                    value = tick.lMinBaseDiff;
                    break;
                // Fields outside this list, such as Price, end here with the sentinel still in
                // value.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes an int into the member named by field, case for case with GetValue, so any field
        /// readable here is also writable. A null or foreign tick or an unlisted field returns
        /// false and changes nothing.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_49 tick = tickbase as RTTick_49;
            if (tick == null)
                return false;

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
                case RTField.MinOpen:
                    tick.lMinOpen = value;
                    break;
                case RTField.MinHigh:
                    tick.lMinHigh = value;
                    break;
                case RTField.MinLow:
                    tick.lMinLow = value;
                    break;
                case RTField.MinClose:
                    tick.lMinClose = value;
                    break;
                case RTField.MinVolume:
                    tick.lMinVolume = value;
                    break;
                case RTField.MinOddVolume:
                    tick.lMinOddVolume = value;
                    break;
                case RTField.MinTotalVolume:
                    tick.lMinTotalVolume = value;
                    break;
                case RTField.MinOddTotalVolume:
                    tick.lMinOddTotalVolume = value;
                    break;
                case RTField.MinBaseDiff:
                    tick.lMinBaseDiff = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

/*
 * Gives int-only field access to an RTTick_6, which CreateRTTick stamps as VolumeBox. With no
 * access modifier, the class is internal, so only code in the same assembly can name it. Only the
 * int overloads are overridden here. They cover Time and the five volume counts, from
 * UpLimitVolume down to DownLimitVolume.
 */
namespace DAQEngineComm.RT
{
    class TickBox_6 : TickBox
    {
        #region BoxValue.
        /// <summary>
        /// Returns a new tick per call, typed VolumeBox.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_6 tick = new RTTick_6();
            tick.SetTickType((int)RTTickType.VolumeBox);
            return tick;
        }
        /// <summary>
        /// Reads one of six int members. A null tick, a tick that is not an RTTick_6, or any other
        /// field returns false, and value stays at the null sentinel.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            RTTick_6 tick = tickbase as RTTick_6;
            if (tick == null) return false;

            if (field == RTField.Time)
            {
                // Time is backed by m_nTickTime, and the five volume fields by same-named members.
                value = tick.m_nTickTime;
            }
            else if (field == RTField.UpLimitVolume)
            {
                value = tick.lUpLimitVolume;
            }
            else if (field == RTField.UpVolume)
            {
                value = tick.lUpVolume;
            }
            else if (field == RTField.EqualVolume)
            {
                value = tick.lEqualVolume;
            }
            else if (field == RTField.DownVolume)
            {
                value = tick.lDownVolume;
            }
            else if (field == RTField.DownLimitVolume)
            {
                value = tick.lDownLimitVolume;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the same six members GetValue(int) reads, without narrowing, so values round-trip
        /// exactly.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_6 tick = tickbase as RTTick_6;
            if (tick == null) return false;

            if (field == RTField.Time)
            {
                tick.m_nTickTime = value;
            }
            else if (field == RTField.UpLimitVolume)
            {
                tick.lUpLimitVolume = value;
            }
            else if (field == RTField.UpVolume)
            {
                tick.lUpVolume = value;
            }
            else if (field == RTField.EqualVolume)
            {
                tick.lEqualVolume = value;
            }
            else if (field == RTField.DownVolume)
            {
                tick.lDownVolume = value;
            }
            else if (field == RTField.DownLimitVolume)
            {
                tick.lDownLimitVolume = value;
            }
            else
            {
                // Unknown fields change nothing.
                return false;
            }

            return true;
        }
        #endregion
    }
}

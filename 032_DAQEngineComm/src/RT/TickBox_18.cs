/*
 * Gives RTField-based access to RTTick_18's time and its up, equal and down volume fields, all
 * integers. CreateRTTick returns a tick tagged as type 18. Both accessors cast the IRTTick back to
 * RTTick_18 before switching on the field. Null ticks, ticks of another class and other fields
 * produce false, not an exception.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_18 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_18 res = new RTTick_18();
            res.SetTickType(18);
            return res;
        }

        #region
        /// <summary>
        /// On a false return the out value is RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_18 tick = tickbase as RTTick_18;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.UpVolume:
                    value = tick.lUpVolume;
                    break;
                case RTField.EqualVolume:
                    value = tick.lEqualVolume;
                    break;
                case RTField.DownVolume:
                    value = tick.lDownVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter accepts the same four fields the getter reads, so a written value reads back
        /// by the same RTField. Nothing here relates the three volumes to each other or to any
        /// total.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_18 tick = tickbase as RTTick_18;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.UpVolume:
                    tick.lUpVolume = value;
                    break;
                case RTField.EqualVolume:
                    tick.lEqualVolume = value;
                    break;
                case RTField.DownVolume:
                    tick.lDownVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Exposes RTTick_22's time, price and volume fields through RTField identifiers, using integer
 * accessors only. CreateRTTick tags a new tick as type 22. GetValue and SetValue cast an IRTTick
 * back to RTTick_22 and return false for a null tick, a tick of another class or any other field.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_22 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_22 res = new RTTick_22();
            res.SetTickType(22);
            return res;
        }

        #region
        /// <summary>
        /// Total volume, bid and ask are not handled here. On a false return the out value is
        /// RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_22 tick = tickbase as RTTick_22;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter handles the same three fields as the getter, so values round-trip unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_22 tick = tickbase as RTTick_22;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

/*
 * Connects RTField identifiers with the members of RTTick_2: time, price, volume and total volume,
 * plus a completion flag. CreateRTTick makes a tick tagged as type 2. Every accessor casts an
 * IRTTick back to RTTick_2 and switches on the field. It returns false instead of throwing for a
 * null tick, a tick of another class or an unsupported field. The class keeps no state, so one
 * instance serves every RTTick_2.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    public class TickBox_2 : TickBox
    {
        /// <summary>
        /// The type tag 2 matches the RTTick_2 cast that every accessor here relies on.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_2 res = new RTTick_2();
            res.SetTickType(2);
            return res;
        }

        #region
        /// <summary>
        /// Bid and ask are not handled by this box, so requesting them returns false with
        /// RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_2 tick = tickbase as RTTick_2;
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
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Complete is the only text field, and it comes back as the stored flag converted to a
        /// string.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_2 tick = tickbase as RTTick_2;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Complete:
                    value = tick.cComplete.ToString();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The setter accepts the same four integer fields as the getter, so a written value reads
        /// back unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_2 tick = tickbase as RTTick_2;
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
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// value must be non-null, because its Length is read directly.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_2 tick = tickbase as RTTick_2;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Complete:
                    // Exactly one character is stored. "" or "YES" stores a space, which a later
                    // read returns as " ".
                    if (value.Length == 1)
                        tick.cComplete = value[0];
                    else
                        tick.cComplete = ' ';
                    break;
                default:
                    return false;
            }

            return true;

        }
        #endregion
    }
}

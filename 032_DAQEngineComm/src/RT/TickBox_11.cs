/*
 * Lets callers read and write an RTTick_11 through RTField identifiers: time, bid, ask, volume and
 * total volume as integers, and a contributor as text. CreateRTTick hands out a tick tagged as
 * type 11. Each accessor casts the given IRTTick back to RTTick_11 and then switches on the field.
 * Failure is a false return, never an exception, for a null tick, a tick of another class or an
 * unsupported field.
 */
using System;
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_11 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_11 res = new RTTick_11();
            res.SetTickType(11);
            return res;
        }

        #region
        /// <summary>
        /// Price is not among the fields handled here, so asking for it returns false with
        /// RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_11 tick = tickbase as RTTick_11;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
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
        /// The contributor text is returned as stored. When it was written through SetValue it is
        /// at most four characters long.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_11 tick = tickbase as RTTick_11;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Contributor:
                    value = tick.sContributor;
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

            RTTick_11 tick = tickbase as RTTick_11;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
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
        /// value must be non-null, because its Length is read without a guard.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_11 tick = tickbase as RTTick_11;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Contributor:
                    // The contributor is cut to its first four characters. "ABCDEF" gives cnt 4
                    // and stores "ABCD"; "AB" gives cnt 2 and is stored whole; an empty string
                    // stores "".
                    int cnt = Math.Min(value.Length, 4);
                    tick.sContributor = value.Substring(0, cnt);
                    break;
                default:
                    return false;
            }

            return true;

        }
        #endregion
    }
}

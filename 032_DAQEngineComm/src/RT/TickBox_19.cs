/*
 * Maps RTField identifiers onto RTTick_19: broker size and odd-lot volume as integers, and a
 * broker ID and a bid/ask type as text. CreateRTTick tags a new tick as type 19. Each accessor
 * casts the IRTTick back to RTTick_19 and switches on the field. A null tick, a tick of another
 * class or an unsupported field gives false rather than an exception.
 */
using System;
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    class TickBox_19 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_19 res = new RTTick_19();
            res.SetTickType(19);
            return res;
        }

        #region
        /// <summary>
        /// Only broker size and odd volume are readable as integers. A Time request returns false
        /// with RTFieldValue._RT_NullValue.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            RTTick_19 tick = tickbase as RTTick_19;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BrokerSize:
                    value = tick.lBrokerSize;
                    break;
                case RTField.OddVolume:
                    value = tick.lOddVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Broker ID and bid/ask type are the text fields. Anything else returns false and "".
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_19 tick = tickbase as RTTick_19;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BrokerID:
                    value = tick.sBrokerID.ToString();
                    break;
                case RTField.BidAskType:
                    value = tick.cBidAskType.ToString();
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

            RTTick_19 tick = tickbase as RTTick_19;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BrokerSize:
                    tick.lBrokerSize = value;
                    break;
                case RTField.OddVolume:
                    tick.lOddVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// value must be non-null, because its Length is read in both cases.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_19 tick = tickbase as RTTick_19;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BrokerID:
                    // Stored broker IDs never exceed 11 characters. A 13-character input gives cnt
                    // 12, and the first 11 characters are taken. A 12-character input also ends up
                    // with 11. An 8-character input gives cnt 8 and is kept whole.
                    int cnt = Math.Min(value.Length, 12);
                    if(cnt == 12)
                        tick.sBrokerID = value.Substring(0, cnt - 1);
                    else
                        tick.sBrokerID = value.Substring(0, cnt);
                    break;
                case RTField.BidAskType:
                    // Any string that is not exactly one character long, such as "", stores a
                    // space.
                    if (value.Length == 1)
                        tick.cBidAskType = value[0];
                    else
                        tick.cBidAskType = ' ';
                    break;
                default:
                    return false;
            }

            return true;
        }
        #endregion
    }
}

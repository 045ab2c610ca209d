/*
 * Maps the generic RTField identifiers onto the members of RTTick_1, so callers holding only an
 * IRTTick can read and write its fields by enum. CreateRTTick builds the tick and tags it as type
 * 1. Each getter and setter then casts the incoming tick back to RTTick_1 and switches on the
 * field. The class keeps no state of its own, so one instance can serve any number of ticks. Every
 * accessor reports success as a bool instead of throwing: a null tick, a tick of another class, or
 * a field this box does not handle all give false.
 */
using DAQEngineComm;
using DAQEngineComm.RT;
namespace DAQEngineComm.RT
{
    public class TickBox_1 : TickBox
    {
        /// <summary>
        /// The type number 1 written here pairs the tick with this box, whose accessors accept it
        /// through the RTTick_1 cast.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_1 res = new RTTick_1();
            res.SetTickType(1);
            return res;
        }

        #region
        /// <summary>
        /// Integer reads cover eight fields: time, price, bid, ask, volume, total volume, RS and
        /// microsecond. The out value is preset to RTFieldValue._RT_NullValue, so on every false
        /// return the caller still gets that sentinel rather than a stale number.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            // The as-cast yields null for any IRTTick of another class, and that is reported as
            // false, not as an exception.
            RTTick_1 tick = tickbase as RTTick_1;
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
                case RTField.StockRS:
                    value = tick.lRS;
                    break;
                case RTField.MicroSecond:
                    value = tick.lMicroSecond;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Only the two flags are readable as text. A numeric field asked for here falls to default
        /// and returns false, with value left as an empty string.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_1 tick = tickbase as RTTick_1;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    value = tick.cInOut.ToString();
                    break;
                case RTField.TickInfoFlag:
                    value = tick.cTickInfoFlag.ToString();
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes mirror the reads field for field, so a value set for Price comes back unchanged
        /// from GetValue for Price.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_1 tick = tickbase as RTTick_1;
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
                case RTField.StockRS:
                    tick.lRS = value;
                    break;
                case RTField.MicroSecond:
                    tick.lMicroSecond = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// value must be non-null for the two flag cases, because its Length is read before
        /// anything else.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_1 tick = tickbase as RTTick_1;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    // Only a one-character string is stored as given. Anything else, such as "" or
                    // "YN", stores a space, so a later string GetValue returns " ".
                    if (value.Length == 1)
                        tick.cInOut = value[0];
                    else
                        tick.cInOut = ' ';

                    break;
                case RTField.TickInfoFlag:
                    if (value.Length == 1)
                        tick.cTickInfoFlag = value[0];
                    else
                        tick.cTickInfoFlag = ' ';
                    break;
                default:
                    return false;
            }

            return true;

        }
        #endregion
    }
}

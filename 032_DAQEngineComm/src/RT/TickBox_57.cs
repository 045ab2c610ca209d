/*
 * Gives field-by-field access to an RTTick_57 for callers that hold only IRTTick and RTField.
 * CreateRTTick makes ticks stamped IndexDynamicInfo. The GetValue and SetValue overloads downcast
 * such a tick and choose a member through an if/else chain over RTField. Its field set is narrower
 * than TickBox_56's: it has no DBaseDif and none of the ExpectTotalVolume or
 * TotalBid/TotalAsk/TotalMake counts. Asking for those fields, using a null or foreign tick, or
 * using the wrong overload returns false.
 */
namespace DAQEngineComm.RT
{
    public class TickBox_57 : TickBox
    {
        /// <summary>
        /// Returns a new tick per call, typed IndexDynamicInfo before it is returned.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_57 tick = new RTTick_57();
            tick.SetTickType((int)RTTickType.IndexDynamicInfo);
            return tick;
        }
        /// <summary>
        /// Twelve double members are exposed. For example, GetValue(tick, RTField.DBaseDif, out d)
        /// returns false with d at the null sentinel, because this tick kind has no such branch.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Set first so every failing path below leaves the sentinel in value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            RTTick_57 tick = tickbase as RTTick_57;
            // The as cast turns a tick of any class other than RTTick_57 into null, which is
            // reported as false rather than thrown.
            if (tick == null) return false;

            if (field == RTField.DStockValue)
            {
                value = tick.dStockValue;
            }
            else if (field == RTField.DVolatility)
            {
                value = tick.dVolatility;
            }
            else if (field == RTField.DXLOrderOutValue)
            {
                value = tick.dXLOrderOutValue;
            }
            else if (field == RTField.DXLOrderInValue)
            {
                value = tick.dXLOrderInValue;
            }
            else if (field == RTField.DLOrderOutValue)
            {
                value = tick.dLOrderOutValue;
            }
            else if (field == RTField.DLOrderInValue)
            {
                value = tick.dLOrderInValue;
            }
            else if (field == RTField.DMOrderOutValue)
            {
                value = tick.dMOrderOutValue;
            }
            else if (field == RTField.DMOrderInValue)
            {
                value = tick.dMOrderInValue;
            }
            else if (field == RTField.DSOrderOutValue)
            {
                value = tick.dSOrderOutValue;
            }
            else if (field == RTField.DSOrderInValue)
            {
                value = tick.dSOrderInValue;
            }
            else if (field == RTField.DAOrderOutValue)
            {
                value = tick.dAOrderOutValue;
            }
            else if (field == RTField.DAOrderInValue)
            {
                value = tick.dAOrderInValue;
            }
            else
            {
                // Int fields and unknown fields both end here.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one of fourteen int members. Time comes from m_nTickTime, and the rest from
        /// same-named members.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null) return false;

            RTTick_57 tick = tickbase as RTTick_57;
            if (tick == null) return false;

            if (field == RTField.Time)
            {
                value = tick.m_nTickTime;
            }
            else if (field == RTField.MinDeltaDate)
            {
                value = tick.lMinDeltaDate;
            }
            else if (field == RTField.MinDeltaTime)
            {
                value = tick.lMinDeltaTime;
            }
            else if (field == RTField.InSize)
            {
                value = tick.lInSize;
            }
            else if (field == RTField.OutSize)
            {
                value = tick.lOutSize;
            }
            else if (field == RTField.AvgPrice)
            {
                value = tick.lAvgPrice;
            }
            else if (field == RTField.UpStk)
            {
                // The stock counts and InNo/OutNo are stored through a short cast in
                // SetValue(int), so only values from -32768 to 32767 round-trip unchanged.
                value = tick.nUpStk;
            }
            else if (field == RTField.DownStk)
            {
                value = tick.nDownStk;
            }
            else if (field == RTField.UpLimitStk)
            {
                value = tick.nUpLimitStk;
            }
            else if (field == RTField.DownLimitStk)
            {
                value = tick.nDownLimitStk;
            }
            else if (field == RTField.UpVolume)
            {
                value = tick.lUpVolume;
            }
            else if (field == RTField.DownVolume)
            {
                value = tick.lDownVolume;
            }
            else if (field == RTField.InNo)
            {
                value = tick.nInNo;
            }
            else if (field == RTField.OutNo)
            {
                value = tick.nOutNo;
            }
            else
            {
                // Fields such as TotalBidSize, which TickBox_56 handles, return false for this
                // tick kind.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the same twelve double members that GetValue(double) reads, so a successful write
        /// reads back unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null) return false;

            RTTick_57 tick = tickbase as RTTick_57;
            if (tick == null) return false;

            if (field == RTField.DStockValue)
            {
                tick.dStockValue = value;
            }
            else if (field == RTField.DVolatility)
            {
                tick.dVolatility = value;
            }
            else if (field == RTField.DXLOrderOutValue)
            {
                tick.dXLOrderOutValue = value;
            }
            else if (field == RTField.DXLOrderInValue)
            {
                tick.dXLOrderInValue = value;
            }
            else if (field == RTField.DLOrderOutValue)
            {
                tick.dLOrderOutValue = value;
            }
            else if (field == RTField.DLOrderInValue)
            {
                tick.dLOrderInValue = value;
            }
            else if (field == RTField.DMOrderOutValue)
            {
                tick.dMOrderOutValue = value;
            }
            else if (field == RTField.DMOrderInValue)
            {
                tick.dMOrderInValue = value;
            }
            else if (field == RTField.DSOrderOutValue)
            {
                tick.dSOrderOutValue = value;
            }
            else if (field == RTField.DSOrderInValue)
            {
                tick.dSOrderInValue = value;
            }
            else if (field == RTField.DAOrderOutValue)
            {
                tick.dAOrderOutValue = value;
            }
            else if (field == RTField.DAOrderInValue)
            {
                tick.dAOrderInValue = value;
            }
            else
            {
                // No member is changed when false is returned.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes one of fourteen int members. The branch list must match GetValue(int) so that
        /// every writable field is also readable.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_57 tick = tickbase as RTTick_57;
            if (tick == null) return false;

            if (field == RTField.Time)
            {
                tick.m_nTickTime = value;
            }
            else if (field == RTField.MinDeltaDate)
            {
                tick.lMinDeltaDate = value;
            }
            else if (field == RTField.MinDeltaTime)
            {
                tick.lMinDeltaTime = value;
            }
            else if (field == RTField.InSize)
            {
                tick.lInSize = value;
            }
            else if (field == RTField.OutSize)
            {
                tick.lOutSize = value;
            }
            else if (field == RTField.AvgPrice)
            {
                tick.lAvgPrice = value;
            }
            else if (field == RTField.UpStk)
            {
                // The cast to short drops the high bits in an unchecked context, so 70000 is
                // stored as 4464 and true is still returned.
                tick.nUpStk = (short)value;
            }
            else if (field == RTField.DownStk)
            {
                tick.nDownStk = (short)value;
            }
            else if (field == RTField.UpLimitStk)
            {
                tick.nUpLimitStk = (short)value;
            }
            else if (field == RTField.DownLimitStk)
            {
                tick.nDownLimitStk = (short)value;
            }
            else if (field == RTField.UpVolume)
            {
                tick.lUpVolume = value;
            }
            else if (field == RTField.DownVolume)
            {
                tick.lDownVolume = value;
            }
            else if (field == RTField.InNo)
            {
                tick.nInNo = (short)value;
            }
            else if (field == RTField.OutNo)
            {
                tick.nOutNo = (short)value;
            }
            else
            {
                // An unhandled field changes nothing.
                return false;
            }

            return true;
        }
    }
}

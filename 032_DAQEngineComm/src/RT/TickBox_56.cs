/*
 * Lets callers that hold only an IRTTick and an RTField read and write the members of an RTTick_56
 * without knowing its layout. CreateRTTick makes a new tick and stamps it with the
 * StockDynamicInfo type. Those ticks are then passed back, typed as IRTTick, to the two GetValue
 * and two SetValue overloads. Each overload downcasts the tick and picks one member through an
 * if/else chain over RTField. Double members and int members are split between the overloads, so
 * asking for a field through the wrong overload fails. A null tick, a tick that is not an
 * RTTick_56, or an unhandled field gives a false return rather than an exception.
 */
namespace DAQEngineComm.RT
{
    public class TickBox_56 : TickBox
    {
        /// <summary>
        /// Each call returns a new, separate tick, and its type is set to StockDynamicInfo before
        /// it is handed out, so every tick made here carries that type from the start.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_56 tick = new RTTick_56();
            tick.SetTickType((int)RTTickType.StockDynamicInfo);
            return tick;
        }
        /// <summary>
        /// Reads one of thirteen double members chosen by field. It returns true only when the tick
        /// is an RTTick_56 and the field is one of the branches below. On any false return, value
        /// holds the null sentinel.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // The out parameter is assigned before any check, so every early return leaves it at
            // the sentinel. A stored value could equal the sentinel, so callers must trust the
            // bool, not the value, to tell failure from data.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            // The as cast yields null instead of throwing when the tick is not an RTTick_56, so
            // handing this box a tick from another box returns false.
            RTTick_56 tick = tickbase as RTTick_56;
            if (tick == null) return false;

            // Branches are tested in order and the first match wins. Adding a field means adding a
            // branch here and the matching branch in SetValue(double), so that reads and writes
            // stay symmetric.
            if (field == RTField.DStockValue)
            {
                value = tick.dStockValue;
            }
            else if (field == RTField.DBaseDif)
            {
                value = tick.dBaseDif;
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
                // Int fields such as Time also end up here, because they are served only by the
                // int overload.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one of twenty-one int members. The field list matches SetValue(int) one for one.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null) return false;

            RTTick_56 tick = tickbase as RTTick_56;
            if (tick == null) return false;

            if (field == RTField.Time)
            {
                // Time is the only field backed by m_nTickTime; every other branch reads a member
                // of the tick itself.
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
            else if (field == RTField.ExpectTotalVolume)
            {
                value = tick.lExpectTotalVolume;
            }
            else if (field == RTField.AvgPrice)
            {
                value = tick.lAvgPrice;
            }
            else if (field == RTField.TotalBidContract)
            {
                value = tick.lTotalBidContract;
            }
            else if (field == RTField.TotalBidSize)
            {
                value = tick.lTotalBidSize;
            }
            else if (field == RTField.TotalAskContract)
            {
                value = tick.lTotalAskContract;
            }
            else if (field == RTField.TotalAskSize)
            {
                value = tick.lTotalAskSize;
            }
            else if (field == RTField.TotalMakeContract)
            {
                value = tick.lTotalMakeContract;
            }
            else if (field == RTField.TotalMakeSize)
            {
                value = tick.lTotalMakeSize;
            }
            else if (field == RTField.UpStk)
            {
                // UpStk, DownStk, UpLimitStk, DownLimitStk, InNo and OutNo are narrowed to short
                // on write. What comes back here is therefore the truncated value: writing 40000
                // and reading it back gives -25536 in an unchecked context.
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
                // A double field such as DStockValue fails here, because it belongs to the double
                // overload.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Mirror of GetValue(double). The same thirteen fields map to the same members, so a value
        /// written here reads back unchanged there. When false is returned, nothing on the tick has
        /// been changed.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null) return false;

            RTTick_56 tick = tickbase as RTTick_56;
            if (tick == null) return false;

            if (field == RTField.DStockValue)
            {
                tick.dStockValue = value;
            }
            else if (field == RTField.DBaseDif)
            {
                tick.dBaseDif = value;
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
                // An unknown field leaves the tick untouched.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes one of the twenty-one int members. The branches must stay in step with
        /// GetValue(int), or a field could be written but not read.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_56 tick = tickbase as RTTick_56;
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
            else if (field == RTField.ExpectTotalVolume)
            {
                tick.lExpectTotalVolume = value;
            }
            else if (field == RTField.AvgPrice)
            {
                tick.lAvgPrice = value;
            }
            else if (field == RTField.TotalBidContract)
            {
                tick.lTotalBidContract = value;
            }
            else if (field == RTField.TotalBidSize)
            {
                tick.lTotalBidSize = value;
            }
            else if (field == RTField.TotalAskContract)
            {
                tick.lTotalAskContract = value;
            }
            else if (field == RTField.TotalAskSize)
            {
                tick.lTotalAskSize = value;
            }
            else if (field == RTField.TotalMakeContract)
            {
                tick.lTotalMakeContract = value;
            }
            else if (field == RTField.TotalMakeSize)
            {
                tick.lTotalMakeSize = value;
            }
            else if (field == RTField.UpStk)
            {
                // In the default unchecked context, the cast to short keeps only the low 16 bits.
                // For example, 40000 is stored as -25536 and 65536 as 0, and true is still
                // returned, so out-of-range input is not reported.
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
                // InNo and OutNo are narrowed the same way as the four counts above.
                tick.nInNo = (short)value;
            }
            else if (field == RTField.OutNo)
            {
                tick.nOutNo = (short)value;
            }
            else
            {
                // Fields this box does not know leave the tick untouched and report false.
                return false;
            }

            return true;
        }
    }
}

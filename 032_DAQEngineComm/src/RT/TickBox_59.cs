/*
 * Gives field-by-field access to an RTTick_59, stamped WarrantIndexInfo by CreateRTTick. Its nine
 * double fields are DDelta, DGamma, DTheta, DVega, DRHO, DTheoryPrice and three implied-volatility
 * values. Its int fields are the same seventeen that TickBox_58 handles. Each GetValue/SetValue
 * overload downcasts to RTTick_59 and walks an if/else chain. A null tick, a foreign tick or an
 * unhandled field returns false. The string overloads accept no field and always fail.
 */
namespace DAQEngineComm.RT
{
    public class TickBox_59 : TickBox
    {
        /// <summary>
        /// Each call returns a new tick typed WarrantIndexInfo.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_59 tick = new RTTick_59();
            tick.SetTickType((int)RTTickType.WarrantIndexInfo);
            return tick;
        }
        /// <summary>
        /// Reads one of nine double members. On any false return, value is left at the null
        /// sentinel.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            RTTick_59 tick = tickbase as RTTick_59;
            // The as cast rejects ticks of other classes without throwing.
            if (tick == null) return false;

            // The first matching branch wins. Each RTField maps to exactly one member, so the
            // order affects only speed, not results.
            if (field == RTField.DDelta)
            {
                value = tick.dDelta;
            }
            else if (field == RTField.DGamma)
            {
                value = tick.dGamma;
            }
            else if (field == RTField.DTheta)
            {
                value = tick.dTheta;
            }
            else if (field == RTField.DVega)
            {
                value = tick.dVega;
            }
            else if (field == RTField.DRHO)
            {
                value = tick.dRHO;
            }
            else if (field == RTField.DTheoryPrice)
            {
                value = tick.dTheoryPrice;
            }
            else if (field == RTField.DVolatilityImply)
            {
                value  = tick.dVolatilityImply;
            }
            else if (field == RTField.DWBidImplyVolatility)
            {
                value = tick.dWBidImplyVolatility;
            }
            else if (field == RTField.DWAskImplyVolatility)
            {
                value = tick.dWAskImplyVolatility;
            }
            else
            {
                // Int fields such as Time, and fields like DStockValue that this tick lacks, both
                // fail here.
                return false;
            }

            return true;
        }
        
        /// <summary>
        /// Reads one of seventeen int members. The field list is identical to TickBox_58's, but it
        /// applies to RTTick_59 instances only.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Assigned up front so every early return leaves the sentinel in value.
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null) return false;

            RTTick_59 tick = tickbase as RTTick_59;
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
            else if (field == RTField.TotalBidMatchTx)
            {
                value= tick.lTotalBidMatchTx;
            }
            else if (field == RTField.TotalAskMatchTx)
            {
                value = tick.lTotalAskMatchTx;
            }
            else if (field == RTField.UpVolume)
            {
                value = tick.lUpVolume;
            }
            else if (field == RTField.DownVolume)
            {
                value = tick.lDownVolume;
            }
            else if (field == RTField.TotalTicks)
            {
                value = tick.lTotalTicks;
            }
            else if (field == RTField.TotalInTicks)
            {
                value = tick.lTotalInTicks;
            }
            else if (field == RTField.TotalOutTicks)
            {
                value = tick.lTotalOutTicks;
            }
            else
            {
                // Double fields and unknown fields return false here.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns false for every input, with value set to an empty string, so no field is
        /// readable as text from this box.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            if (tickbase == null) return false;
            return false;
        }
        /// <summary>
        /// Writes the same nine double members that GetValue(double) reads. A written value reads
        /// back unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null) return false;

            RTTick_59 tick = tickbase as RTTick_59;
            if (tick == null) return false;

            if (field == RTField.DDelta)
            {
                tick.dDelta = value;
            }
            else if (field == RTField.DGamma)
            {
                tick.dGamma = value;
            }
            else if (field == RTField.DTheta)
            {
                tick.dTheta = value;
            }
            else if (field == RTField.DVega)
            {
                tick.dVega = value;
            }
            else if (field == RTField.DRHO)
            {
                tick.dRHO = value;
            }
            else if (field == RTField.DTheoryPrice)
            {
                tick.dTheoryPrice = value;
            }
            else if (field == RTField.DVolatilityImply)
            {
                tick.dVolatilityImply = value;
            }
            else if (field == RTField.DWBidImplyVolatility)
            {
                tick.dWBidImplyVolatility = value;
            }
            else if (field == RTField.DWAskImplyVolatility)
            {
                tick.dWAskImplyVolatility = value;
            }
            else
            {
                // Nothing is stored when the field is not one of the nine.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes one of seventeen int members with no narrowing, so any int round-trips exactly
        /// through GetValue(int).
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_59 tick = tickbase as RTTick_59;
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
            else if (field == RTField.TotalBidMatchTx)
            {
                tick.lTotalBidMatchTx = value;
            }
            else if (field == RTField.TotalAskMatchTx)
            {
                tick.lTotalAskMatchTx = value;
            }
            else if (field == RTField.UpVolume)
            {
                tick.lUpVolume = value;
            }
            else if (field == RTField.DownVolume)
            {
                tick.lDownVolume = value;
            }
            else if (field == RTField.TotalTicks)
            {
                tick.lTotalTicks = value;
            }
            else if (field == RTField.TotalInTicks)
            {
                tick.lTotalInTicks = value;
            }
            else if (field == RTField.TotalOutTicks)
            {
                tick.lTotalOutTicks = value;
            }
            else
            {
                // Unhandled fields leave the tick unchanged.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns false and stores nothing for every tick, field and string.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null) return false;
            return false;
        }
    }
}

/*
 * Gives field-by-field access to an RTTick_58, stamped FrontierDynamicInfo by CreateRTTick. Only
 * one double field, DBaseDif, is handled. Seventeen int fields are handled, including the
 * TotalBidMatchTx/TotalAskMatchTx and TotalTicks/TotalInTicks/TotalOutTicks counts. Unlike the
 * stock and index boxes, this class also overrides the string overloads, but those accept no
 * field. All access goes through a downcast to RTTick_58 and an if/else chain, and any miss
 * returns false.
 */
namespace DAQEngineComm.RT
{
    public class TickBox_58 : TickBox
    {
        /// <summary>
        /// Each call returns a new tick typed FrontierDynamicInfo.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_58 tick = new RTTick_58();
            tick.SetTickType((int)RTTickType.FrontierDynamicInfo);
            return tick;
        }
        /// <summary>
        /// DBaseDif is the only double this tick kind exposes. Every other field returns false with
        /// the sentinel in value.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // The sentinel is assigned before the null check, so it is what callers see on
            // failure.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            RTTick_58 tick = tickbase as RTTick_58;
            // A tick that is not an RTTick_58 becomes null here and is rejected.
            if (tick == null) return false;

            if (field == RTField.DBaseDif)
            {
                value = tick.dBaseDif;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one of seventeen int members. None of them is narrowed on write in this class, so
        /// every int written through SetValue(int) reads back exactly.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null) return false;

            RTTick_58 tick = tickbase as RTTick_58;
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
                // TotalBidMatchTx and TotalAskMatchTx appear here and in SetValue(int), but not in
                // TickBox_56 or TickBox_57.
                value = tick.lTotalBidMatchTx;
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
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns false for every tick and field, including a non-null RTTick_58, so callers
        /// always get an empty string with a failure flag.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            if (tickbase == null) return false;
            return false;
        }
        /// <summary>
        /// Accepts only DBaseDif, matching GetValue(double).
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null) return false;

            RTTick_58 tick = tickbase as RTTick_58;
            if (tick == null) return false;

            if (field == RTField.DBaseDif)
            {
                tick.dBaseDif = value;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// The seventeen branches pair one for one with GetValue(int). A field added to one chain
        /// must be added to the other for round-trips to work.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_58 tick = tickbase as RTTick_58;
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
                // Unknown fields, including double fields passed through this overload, leave the
                // tick unchanged.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Returns false for every input and writes nothing, so no string can be stored on this
        /// tick through the box.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null) return false;
            return false;
        }
    }
}

/*
 * Gives field-by-field access to an RTTick_61, which CreateRTTick stamps WarrantDynamicInfo. Two
 * double fields, DStockValue and DVolatility, are handled, along with eleven int fields. The int
 * fields include VolumeRatio, which no other box here handles, and the TotalTicks family. Every
 * overload downcasts the IRTTick to RTTick_61 and selects a member through an if/else chain. A
 * null tick, a tick of another class or an unhandled field returns false instead of throwing.
 */
namespace DAQEngineComm.RT
{
    public class TickBox_61 : TickBox
    {
        /// <summary>
        /// Returns a new tick per call, typed WarrantDynamicInfo.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_61 tick = new RTTick_61();
            tick.SetTickType((int)RTTickType.WarrantDynamicInfo);
            return tick;
        }
        /// <summary>
        /// Reads DStockValue or DVolatility. For example, DBaseDif is not handled, so it returns
        /// false with the sentinel in value.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            RTTick_61 tick = tickbase as RTTick_61;
            // A tick that is not an RTTick_61 becomes null and is rejected.
            if (tick == null) return false;

            if (field == RTField.DStockValue)
            {
                value = tick.dStockValue;
            }
            else if (field == RTField.DVolatility)
            {
                value = tick.dVolatility;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Reads one of eleven int members. None is narrowed on write here, so values written
        /// through SetValue(int) come back exactly.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // The sentinel is in place before any check, so every false return leaves it in value.
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null) return false;

            RTTick_61 tick = tickbase as RTTick_61;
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
            else if (field == RTField.VolumeRatio)
            {
                // VolumeRatio is held as an int member and handled only by this box among those
                // here.
                value = tick.lVolumeRatio;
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
            else if (field == RTField.ExpectTotalVolume)
            {
                value = tick.lExpectTotalVolume;
            }
            else
            {
                // Double fields and unknown fields fail here.
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the same two doubles that GetValue(double) reads. Any other field returns false
        /// and changes nothing.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null) return false;

            RTTick_61 tick = tickbase as RTTick_61;
            if (tick == null) return false;

            if (field == RTField.DStockValue)
            {
                tick.dStockValue = value;
            }
            else if (field == RTField.DVolatility)
            {
                tick.dVolatility = value;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes one of eleven int members. The branch list matches GetValue(int) one for one, so
        /// any field added here must also be added there.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_61 tick = tickbase as RTTick_61;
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
            else if (field == RTField.VolumeRatio)
            {
                tick.lVolumeRatio = value;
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
            else if (field == RTField.ExpectTotalVolume)
            {
                tick.lExpectTotalVolume = value;
            }
            else
            {
                // Unhandled fields leave the tick unchanged.
                return false;
            }

            return true;
        }
    }
}

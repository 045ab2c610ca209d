/*
 * Gives field-by-field access to an RTTick_60, which CreateRTTick stamps FutureDynamicInfo. Three
 * double fields are handled, and only three int fields: Time, MinDeltaDate and MinDeltaTime. Each
 * overload downcasts the tick and walks a short if/else chain, returning false for a null tick, a
 * foreign tick or an unhandled field.
 */
namespace DAQEngineComm.RT
{
    public class TickBox_60 : TickBox
    {
        /// <summary>
        /// Each call returns a new tick typed FutureDynamicInfo.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_60 tick = new RTTick_60();
            tick.SetTickType((int)RTTickType.FutureDynamicInfo);
            return tick;
        }
        /// <summary>
        /// Reads one of three doubles. On failure, value is left at the null sentinel.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null) return false;

            RTTick_60 tick = tickbase as RTTick_60;
            if (tick == null) return false;

            if (field == RTField.DVolatility)
            {
                value = tick.dVolatility;
            }
            else if (field == RTField.DCallTotalValue)
            {
                value = tick.dCallTotalVolume;
            }
            else if (field == RTField.DPutTotalValue)
            {
                value = tick.dPutTotalVolume;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Only the three time-related ints are served. Fields such as InSize or AvgPrice, handled
        /// by other boxes, return false here.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null) return false;

            RTTick_60 tick = tickbase as RTTick_60;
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
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes the same three double members that GetValue(double) reads.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null) return false;

            RTTick_60 tick = tickbase as RTTick_60;
            if (tick == null) return false;

            if (field == RTField.DVolatility)
            {
                tick.dVolatility = value;
            }
            else if (field == RTField.DCallTotalValue)
            {
                tick.dCallTotalVolume = value;
            }
            else if (field == RTField.DPutTotalValue)
            {
                tick.dPutTotalVolume = value;
            }
            else
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Writes Time, MinDeltaDate or MinDeltaTime. Any other field leaves the tick unchanged and
        /// returns false.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null) return false;

            RTTick_60 tick = tickbase as RTTick_60;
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
            else
            {
                return false;
            }

            return true;
        }
    }
}


/*
 * Gives field-id access to an RTTick_54, whose fields are all ints: Time, Price, Volume, OddVolume
 * and six in/out/flat volume splits. CreateRTTick tags new ticks with type 54. GetValue and
 * SetValue share one field list; each downcasts the IRTTick and returns false for null, a foreign
 * tick or any other field.
 */
namespace DAQEngineComm.RT
{
    //-- RTTick_54 BOX for transmitting in non-serialize machanism.
    internal class TickBox_54 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_54 tick = new RTTick_54();
            tick.SetTickType(54);
            return tick;
        }

        /// <summary>
        /// value is RTFieldValue._RT_NullValue on every false return.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            // A tick built by another box fails this cast and gives false.
            RTTick_54 tick = tickbase as RTTick_54;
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
                case RTField.OddVolume:
                    value = tick.lOddVolume;
                    break;
                // The six PVH* field ids map to tick members without that prefix; for example,
                // PVHInVolume reads lInVolume. Renaming either side must keep these pairs aligned.
                case RTField.PVHInVolume:
                    value = tick.lInVolume;
                    break;
                case RTField.PVHOutVolume:
                    value = tick.lOutVolume;
                    break;
                case RTField.PVHFlatVolume:
                    value = tick.lFlatVolume;
                    break;
                case RTField.PVHOddInVolume:
                    value = tick.lOddInVolume;
                    break;
                case RTField.PVHOddOutVolume:
                    value = tick.lOddOutVolume;
                    break;
                case RTField.PVHOddFlatVolume:
                    value = tick.lOddFlatVolume;
                    break;
                // Fields outside the list, such as Bid, end here with the sentinel still in value.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the same fields GetValue reads, with the same PVH*-to-member mapping. The tick is
        /// untouched when false comes back.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_54 tick = tickbase as RTTick_54;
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
                case RTField.OddVolume:
                    tick.lOddVolume = value;
                    break;
                // PVHInVolume writes lInVolume, so a value of 300 set here is read back by
                // GetValue with PVHInVolume as 300.
                case RTField.PVHInVolume:
                    tick.lInVolume = value;
                    break;
                case RTField.PVHOutVolume:
                    tick.lOutVolume = value;
                    break;
                case RTField.PVHFlatVolume:
                    tick.lFlatVolume = value;
                    break;
                case RTField.PVHOddInVolume:
                    tick.lOddInVolume = value;
                    break;
                case RTField.PVHOddOutVolume:
                    tick.lOddOutVolume = value;
                    break;
                case RTField.PVHOddFlatVolume:
                    tick.lOddFlatVolume = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }

}

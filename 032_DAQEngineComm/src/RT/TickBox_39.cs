/*
 * Creates type-39 ticks and maps RTField keys onto their members: six numeric fields are exposed
 * as integers, and the single-character InOut field is exposed as text. Every accessor validates
 * the tick with a null check and an as-cast to RTTick_39 before switching on the field. Anything
 * the accessor does not handle returns false and writes nothing. Reading InOut turns the stored
 * char into a one-character string. Writing InOut stores the character only when the input is
 * exactly one character long and stores a space otherwise, so a read after a rejected write gives
 * " ".
 */
namespace DAQEngineComm.RT
{
    internal class TickBox_39 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_39 rTTick_ = new RTTick_39();
            rTTick_.SetTickType(39);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume, TotalMakeSize, StockRS
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset before the checks, so a false return still hands back the null marker
            // rather than leaving the out value unassigned.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // A tick built by another box fails this cast and the method returns false.
            RTTick_39 rTTick_ = tickbase as RTTick_39;
            if (rTTick_ == null)
            {
                return false;
            }

            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    // Time maps to m_nTickTime and StockRS maps to lRS, so the field name and the
                    // member name differ here; keep this switch and the setter's switch in step
                    // when adding fields.
                    value = rTTick_.m_nTickTime;
                    break;
                case RTField.Price:
                    value = rTTick_.lPrice;
                    break;
                case RTField.Volume:
                    value = rTTick_.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = rTTick_.lTotalVolume;
                    break;
                case RTField.TotalMakeSize:
                    value = rTTick_.lTotalMakeSize;
                    break;
                case RTField.StockRS:
                    value = rTTick_.lRS;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     InOut
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string is the result on every false return.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_39 rTTick_ = tickbase as RTTick_39;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.InOut)
            {
                return false;
            }

            // char.ToString always yields exactly one character, so a stored space reads back as "
            // " and not as an empty string.
            value = rTTick_.cInOut.ToString();
            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume, TotalMakeSize, StockRS
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_39 rTTick_ = tickbase as RTTick_39;
            if (rTTick_ == null)
            {
                return false;
            }

            // The same six fields as the getter; a field added to only one of the two switches
            // would make reads and writes disagree.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
                    rTTick_.m_nTickTime = value;
                    break;
                case RTField.Price:
                    rTTick_.lPrice = value;
                    break;
                case RTField.Volume:
                    rTTick_.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    rTTick_.lTotalVolume = value;
                    break;
                case RTField.TotalMakeSize:
                    rTTick_.lTotalMakeSize = value;
                    break;
                case RTField.StockRS:
                    rTTick_.lRS = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     InOut
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_39 rTTick_ = tickbase as RTTick_39;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.InOut)
            {
                return false;
            }

            // Only a string of exactly one character is stored: "B" stores 'B', while "" or "BS"
            // stores a space and the call still returns true. value must be non-null, since its
            // Length is read without a check.
            if (value.Length == 1)
            {
                rTTick_.cInOut = value[0];
            }
            else
            {
                rTTick_.cInOut = ' ';
            }

            return true;
        }
    }

}

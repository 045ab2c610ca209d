/*
 * Creates type-40 ticks and exposes four numeric fields as integers and the InOut character as
 * text. Each accessor rejects a null tick and any tick that is not an RTTick_40, and then switches
 * on the field. An unhandled field returns false and the tick is left unchanged. The string side
 * handles only InOut: reads format the char as a one-character string, and writes accept exactly
 * one character, falling back to a space.
 */
namespace DAQEngineComm.RT
{
    internal class TickBox_40 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_40 rTTick_ = new RTTick_40();
            rTTick_.SetTickType(40);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset before any check, so false returns still yield the null marker.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // The as-cast returns null for other tick types, which turns a mismatched tick into a
            // false result instead of an exception.
            RTTick_40 rTTick_ = tickbase as RTTick_40;
            if (rTTick_ == null)
            {
                return false;
            }

            // Time maps to m_nTickTime; any field outside the four listed returns false.
            switch (field)
            {
                default:
                    return false;
                case RTField.Time:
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
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     InOut
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string stands as the result whenever this overload returns false.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_40 rTTick_ = tickbase as RTTick_40;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.InOut)
            {
                return false;
            }

            // The char always formats to one character, so a stored space reads back as " ".
            value = rTTick_.cInOut.ToString();
            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_40 rTTick_ = tickbase as RTTick_40;
            if (rTTick_ == null)
            {
                return false;
            }

            // This mirrors the getter's four fields so that what is written can be read back by
            // the same key.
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

            RTTick_40 rTTick_ = tickbase as RTTick_40;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.InOut)
            {
                return false;
            }

            // Exactly one character is stored as given. An empty string or a longer string such as
            // "IN" stores a space and still returns true. A null value would fail at Length.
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

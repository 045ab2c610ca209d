/*
 * Creates type-44 ticks and exposes eleven numeric fields as integers and the InOut character as
 * text. Date and MicroSecond are held as their own integer members alongside the tick time. Every
 * accessor rejects a null tick or any tick that is not an RTTick_44, and then switches on the
 * field. An unhandled field returns false and leaves the tick unchanged. The text side handles
 * only InOut, which is read as a one-character string and written only from exactly one character,
 * with a space stored otherwise.
 */
namespace DAQEngineComm.RT
{
    internal class TickBox_44 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_44 rTTick_ = new RTTick_44();
            rTTick_.SetTickType(44);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Bid, Ask, Volume, TotalVolume, BaseDif, TotalBidMatchTx, TotalAskMatchTx, Date,
        ///     MicroSecond
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset before any check, so the null marker is the out value on every false
            // return.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // The as-cast gives null for other tick types, which turns a mismatch into false
            // rather than an exception.
            RTTick_44 rTTick_ = tickbase as RTTick_44;
            if (rTTick_ == null)
            {
                return false;
            }

            // Eleven keys are handled below. Time maps to m_nTickTime, and every other key maps to
            // a like-named l-prefixed member.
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
                case RTField.Bid:
                    value = rTTick_.lBid;
                    break;
                case RTField.Ask:
                    value = rTTick_.lAsk;
                    break;
                case RTField.Volume:
                    value = rTTick_.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = rTTick_.lTotalVolume;
                    break;
                case RTField.BaseDif:
                    value = rTTick_.lBaseDif;
                    break;
                case RTField.TotalBidMatchTx:
                    value = rTTick_.lTotalBidMatchTx;
                    break;
                case RTField.TotalAskMatchTx:
                    value = rTTick_.lTotalAskMatchTx;
                    break;
                // Date and MicroSecond are separate members, so a caller needing a full timestamp
                // must read Time, Date and MicroSecond as three calls.
                case RTField.Date:
                    value = rTTick_.lDate;
                    break;
                case RTField.MicroSecond:
                    value = rTTick_.lMicroSecond;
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
            // The empty string is the result whenever this overload returns false.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_44 rTTick_ = tickbase as RTTick_44;
            if (rTTick_ == null)
            {
                return false;
            }

            // Only InOut is served as text; an integer key such as Price returns false here.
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
        ///     Time, Price, Bid, Ask, Volume, TotalVolume, BaseDif, TotalBidMatchTx, TotalAskMatchTx, Date,
        ///     MicroSecond
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_44 rTTick_ = tickbase as RTTick_44;
            if (rTTick_ == null)
            {
                return false;
            }

            // This mirrors the getter's eleven cases one for one. If a key is added to only one
            // switch, writes and reads for that key stop matching.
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
                case RTField.Bid:
                    rTTick_.lBid = value;
                    break;
                case RTField.Ask:
                    rTTick_.lAsk = value;
                    break;
                case RTField.Volume:
                    rTTick_.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    rTTick_.lTotalVolume = value;
                    break;
                case RTField.BaseDif:
                    rTTick_.lBaseDif = value;
                    break;
                case RTField.TotalBidMatchTx:
                    rTTick_.lTotalBidMatchTx = value;
                    break;
                case RTField.TotalAskMatchTx:
                    rTTick_.lTotalAskMatchTx = value;
                    break;
                case RTField.Date:
                    rTTick_.lDate = value;
                    break;
                case RTField.MicroSecond:
                    rTTick_.lMicroSecond = value;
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

            RTTick_44 rTTick_ = tickbase as RTTick_44;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.InOut)
            {
                return false;
            }

            // Exactly one character is stored as given. A string of any other length stores a
            // space and the call still returns true. A null value would fail at Length.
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

/*
 * Creates type-43 ticks and exposes three numeric fields as integers plus an ID and a
 * one-character bid/ask type as text. Unlike most boxes here, this one has no Time field. Every
 * accessor rejects a null tick or a tick of another type, and then switches on the field.
 * Unhandled fields return false with nothing written. The ID setter keeps at most 16 characters.
 * BidAskType stores one character or, for any other length, a space.
 */
namespace DAQEngineComm.RT
{
    using System;

    internal class TickBox_43 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_43 rTTick_ = new RTTick_43();
            rTTick_.SetTickType(43);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Price, Volume, DisplayID
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset so the out value is the null marker whenever false is returned.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            RTTick_43 rTTick_ = tickbase as RTTick_43;
            if (rTTick_ == null)
            {
                return false;
            }

            // Only Price, Volume and DisplayID are handled; asking for Time returns false because
            // this tick type exposes no time field.
            switch (field)
            {
                default:
                    return false;
                case RTField.Price:
                    value = rTTick_.lPrice;
                    break;
                case RTField.Volume:
                    value = rTTick_.lVolume;
                    break;
                // DisplayID reads lLegID, the same key-to-member pairing the setter uses.
                case RTField.DisplayID:
                    value = rTTick_.lLegID;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     ID, BidAskType
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string is returned alongside false.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_43 rTTick_ = tickbase as RTTick_43;
            if (rTTick_ == null)
            {
                return false;
            }

            switch (field)
            {
                default:
                    return false;
                case RTField.ID:
                    value = rTTick_.sProdID;
                    break;
                case RTField.BidAskType:
                    // The char always formats to one character, so a stored space reads back as "
                    // ".
                    value = rTTick_.cBidAskType.ToString();
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Price, Volume, DisplayID
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_43 rTTick_ = tickbase as RTTick_43;
            if (rTTick_ == null)
            {
                return false;
            }

            // This matches the getter's three fields; any other key writes nothing.
            switch (field)
            {
                default:
                    return false;
                case RTField.Price:
                    rTTick_.lPrice = value;
                    break;
                case RTField.Volume:
                    rTTick_.lVolume = value;
                    break;
                case RTField.DisplayID:
                    rTTick_.lLegID = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     ID, BidAskType
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_43 rTTick_ = tickbase as RTTick_43;
            if (rTTick_ == null)
            {
                return false;
            }

            switch (field)
            {
                default:
                    return false;
                case RTField.ID:
                {
                    // Clamps to 16 characters: a 20-character ID keeps its first 16, and an
                    // 8-character one is kept whole. value must be non-null, because Length is
                    // read first.
                    int length_ = Math.Min(value.Length, 16);
                    rTTick_.sProdID = value.Substring(0, length_);
                    break;
                }
                case RTField.BidAskType:
                    // Only a one-character string is stored; "" or "BA" stores a space and still
                    // returns true.
                    if (value.Length == 1)
                    {
                        rTTick_.cBidAskType = value[0];
                    }
                    else
                    {
                        rTTick_.cBidAskType = ' ';
                    }

                    break;
            }

            return true;
        }
    }
}

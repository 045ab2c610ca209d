/*
 * Creates type-46 ticks and exposes ten numeric fields as integers plus two text fields: the InOut
 * character and an alert symbol ID. Each accessor rejects a null tick or a tick of another type,
 * and then switches on the field. Unhandled keys return false and nothing is written. On the text
 * side, InOut is stored only from a one-character string, with a space otherwise. AlertStockID is
 * cut to at most 15 characters, one fewer than the ID limit used in the type-38, 42, 43 and 48
 * boxes.
 */
namespace DAQEngineComm.RT
{
    using System;

    internal class TickBox_46 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_46 rTTick_ = new RTTick_46();
            rTTick_.SetTickType(46);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume, PriceChangeRatio, WInOutRatio, WLeverRatio, VolatilityImply, SingleValue,
        ///     EstimatedRate
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset before the checks, so a false return still yields the null marker.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // A tick of any other type fails the cast and the method returns false.
            RTTick_46 rTTick_ = tickbase as RTTick_46;
            if (rTTick_ == null)
            {
                return false;
            }

            // Ten keys are handled. Time maps to m_nTickTime, and the others map to like-named
            // l-prefixed members; an unlisted key returns false.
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
                case RTField.PriceChangeRatio:
                    value = rTTick_.lPriceChangeRatio;
                    break;
                case RTField.WInOutRatio:
                    value = rTTick_.lWInOutRatio;
                    break;
                case RTField.WLeverRatio:
                    value = rTTick_.lWLeverRatio;
                    break;
                case RTField.VolatilityImply:
                    value = rTTick_.lVolatilityImply;
                    break;
                case RTField.SingleValue:
                    value = rTTick_.lSingleValue;
                    break;
                case RTField.EstimatedRate:
                    value = rTTick_.lEstimatedRate;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     InOut, AlertStockID
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string is the result on every false return.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_46 rTTick_ = tickbase as RTTick_46;
            if (rTTick_ == null)
            {
                return false;
            }

            // Two text keys are handled: InOut reads the char, and AlertStockID reads sSymbolID.
            switch (field)
            {
                default:
                    return false;
                case RTField.InOut:
                    // The char always formats to one character, so a stored space reads back as "
                    // ".
                    value = rTTick_.cInOut.ToString();
                    break;
                case RTField.AlertStockID:
                    // This returns whatever sSymbolID holds, which after a set through this box is
                    // at most 15 characters long.
                    value = rTTick_.sSymbolID;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, TotalVolume, PriceChangeRatio, WInOutRatio, WLeverRatio, VolatilityImply, SingleValue,
        ///     EstimatedRate
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_46 rTTick_ = tickbase as RTTick_46;
            if (rTTick_ == null)
            {
                return false;
            }

            // This mirrors the getter's ten keys so that each written value is readable by the
            // same key.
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
                case RTField.PriceChangeRatio:
                    rTTick_.lPriceChangeRatio = value;
                    break;
                case RTField.WInOutRatio:
                    rTTick_.lWInOutRatio = value;
                    break;
                case RTField.WLeverRatio:
                    rTTick_.lWLeverRatio = value;
                    break;
                case RTField.VolatilityImply:
                    rTTick_.lVolatilityImply = value;
                    break;
                case RTField.SingleValue:
                    rTTick_.lSingleValue = value;
                    break;
                case RTField.EstimatedRate:
                    rTTick_.lEstimatedRate = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     InOut, AlertStockID
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_46 rTTick_ = tickbase as RTTick_46;
            if (rTTick_ == null)
            {
                return false;
            }

            // AlertStockID, not ID, is the key for the symbol text; passing RTField.ID returns
            // false.
            switch (field)
            {
                default:
                    return false;
                case RTField.InOut:
                    // Only a one-character string is stored. "" or "IO" stores a space and still
                    // returns true.
                    if (value.Length == 1)
                    {
                        rTTick_.cInOut = value[0];
                    }
                    else
                    {
                        rTTick_.cInOut = ' ';
                    }

                    break;
                case RTField.AlertStockID:
                {
                    // The length is clamped to 16 first; value must be non-null because Length is
                    // read here.
                    int length_ = Math.Min(value.Length, 16);
                    if (length_ == 16)
                    {
                        // If the clamp reached 16, only 15 characters are kept. A 20-character
                        // input and a 16-character input both store their first 15, and a
                        // 15-character input is also kept whole through the else branch, so the
                        // stored symbol never exceeds 15 characters.
                        rTTick_.sSymbolID = value.Substring(0, length_ - 1);
                    }
                    else
                    {
                        rTTick_.sSymbolID = value.Substring(0, length_);
                    }

                    break;
                }
            }

            return true;
        }
    }
}

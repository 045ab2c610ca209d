/*
 * Creates type-42 ticks and exposes four numeric fields as integers plus two text fields, an ID
 * and a one-character tick type. Every accessor rejects a null tick or a non-RTTick_42 tick before
 * switching on the field. Unhandled fields return false without side effects. The ID setter keeps
 * at most 16 characters. The TickType setter stores a single character or falls back to a space,
 * and its getter turns the char back into a one-character string.
 */
namespace DAQEngineComm.RT
{
    using System;

    internal class TickBox_42 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_42 rTTick_ = new RTTick_42();
            rTTick_.SetTickType(42);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, DisplayID
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset so every false return still yields the null marker.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // A tick from another box fails this cast and yields false.
            RTTick_42 rTTick_ = tickbase as RTTick_42;
            if (rTTick_ == null)
            {
                return false;
            }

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
                // DisplayID is backed by lLegID, so the key and the member name differ; the setter
                // uses the same pairing.
                case RTField.DisplayID:
                    value = rTTick_.lLegID;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     ID, TickType
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string is what callers receive on a false return.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_42 rTTick_ = tickbase as RTTick_42;
            if (rTTick_ == null)
            {
                return false;
            }

            // Two string keys are handled here: ID reads sProdID and TickType reads the cType
            // char.
            switch (field)
            {
                default:
                    return false;
                case RTField.ID:
                    value = rTTick_.sProdID;
                    break;
                case RTField.TickType:
                    // The char always formats to one character, so a stored space comes back as "
                    // ".
                    value = rTTick_.cType.ToString();
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     Time, Price, Volume, DisplayID
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_42 rTTick_ = tickbase as RTTick_42;
            if (rTTick_ == null)
            {
                return false;
            }

            // Covers the same four fields as the integer getter; any other key returns false and
            // leaves the tick untouched.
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
                case RTField.DisplayID:
                    rTTick_.lLegID = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     ID, TickType
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_42 rTTick_ = tickbase as RTTick_42;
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
                    // Truncates to 16 characters: an 18-character ID keeps its first 16, and a
                    // shorter one is kept whole. value must be non-null.
                    int length_ = Math.Min(value.Length, 16);
                    rTTick_.sProdID = value.Substring(0, length_);
                    break;
                }
                case RTField.TickType:
                    // A single character is stored as given. "" or a two-character string stores a
                    // space and the method still returns true.
                    if (value.Length == 1)
                    {
                        rTTick_.cType = value[0];
                    }
                    else
                    {
                        rTTick_.cType = ' ';
                    }

                    break;
            }

            return true;
        }
    }
}

/*
 * Creates type-48 ticks and exposes four long/short trade value and ratio fields as integers and
 * an ID as text under the SLID key. This tick type has no Time, Price or Volume field. Each
 * accessor rejects a null tick or a tick of another type, and then checks the field. Unhandled
 * keys return false with nothing written. The SLID setter keeps at most 16 characters.
 */
namespace DAQEngineComm.RT
{
    using System;

    internal class TickBox_48 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_48 rTTick_ = new RTTick_48();
            rTTick_.SetTickType(48);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     LTradeValue_Long, LTradeRatio_Long, LTradeValue_Short, LTradeRatio_Short
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is preset before any check, so every false return leaves the null marker in
            // value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // A tick built by another box fails this cast and the call returns false.
            RTTick_48 rTTick_ = tickbase as RTTick_48;
            if (rTTick_ == null)
            {
                return false;
            }

            // Only the four LTrade keys are handled; Time or Price returns false for this tick
            // type.
            switch (field)
            {
                default:
                    return false;
                case RTField.LTradeValue_Long:
                    value = rTTick_.lLTradeValue_Long;
                    break;
                case RTField.LTradeRatio_Long:
                    value = rTTick_.lLTradeRatio_Long;
                    break;
                case RTField.LTradeValue_Short:
                    value = rTTick_.lLTradeValue_Short;
                    break;
                case RTField.LTradeRatio_Short:
                    value = rTTick_.lLTradeRatio_Short;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     SLID
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The empty string is what the caller gets with a false return.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_48 rTTick_ = tickbase as RTTick_48;
            if (rTTick_ == null)
            {
                return false;
            }

            // The text is keyed by SLID, not ID, although it is stored in sID; passing RTField.ID
            // returns false.
            if (field != RTField.SLID)
            {
                return false;
            }

            value = rTTick_.sID;
            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     LTradeValue_Long, LTradeRatio_Long, LTradeValue_Short, LTradeRatio_Short
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_48 rTTick_ = tickbase as RTTick_48;
            if (rTTick_ == null)
            {
                return false;
            }

            // This mirrors the getter's four keys, so each written value is readable by the same
            // key.
            switch (field)
            {
                default:
                    return false;
                case RTField.LTradeValue_Long:
                    rTTick_.lLTradeValue_Long = value;
                    break;
                case RTField.LTradeRatio_Long:
                    rTTick_.lLTradeRatio_Long = value;
                    break;
                case RTField.LTradeValue_Short:
                    rTTick_.lLTradeValue_Short = value;
                    break;
                case RTField.LTradeRatio_Short:
                    rTTick_.lLTradeRatio_Short = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     SLID
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_48 rTTick_ = tickbase as RTTick_48;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.SLID)
            {
                return false;
            }

            // Clamps to 16 characters: a 20-character value keeps its first 16, and a shorter one
            // is kept whole. Unlike the alert symbol boxes, no extra character is dropped at 16.
            // value must be non-null.
            int length_ = Math.Min(value.Length, 16);
            rTTick_.sID = value.Substring(0, length_);

            return true;
        }
    }
}

/*
 * Builds type-38 ticks and reads or writes their fields by RTField key: four fields are exposed as
 * integers and the ID as text. Each accessor first rejects a null tick, then uses an as-cast to
 * reject a tick that is not an RTTick_38, and then switches on the field. An unhandled field
 * returns false without touching the tick. The getters preset their out value to
 * RTFieldValue._RT_NullValue or an empty string, so a caller gets a defined value even when the
 * call returns false. The ID setter truncates its input to at most 16 characters.
 */
namespace DAQEngineComm.RT
{
    using System;

    internal class TickBox_38 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            // SetTickType runs before the tick is returned, so every tick this box creates already
            // carries type 38.
            RTTick_38 rTTick_ = new RTTick_38();
            rTTick_.SetTickType(38);
            return rTTick_;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     RecallTime, EntrustTime, Volume, Price
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // This is assigned before any check, so the out parameter also holds the null marker
            // on each of the three false returns.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
            {
                return false;
            }

            // The as-cast yields null for a tick of another concrete type, such as an RTTick_39,
            // so a mismatched tick returns false instead of throwing.
            RTTick_38 rTTick_ = tickbase as RTTick_38;
            if (rTTick_ == null)
            {
                return false;
            }

            switch (field)
            {
                // The default case is listed first, but C# matches cases by value, so any field
                // other than the four below returns false and leaves value at the null marker.
                default:
                    return false;
                case RTField.RecallTime:
                    value = rTTick_.lRecallTime;
                    break;
                case RTField.EntrustTime:
                    value = rTTick_.lEntrustTime;
                    break;
                case RTField.Volume:
                    value = rTTick_.lVolume;
                    break;
                case RTField.Price:
                    value = rTTick_.lPrice;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     ID
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // An empty string is what the caller sees on every false return from this overload.
            value = "";
            if (tickbase == null)
            {
                return false;
            }

            RTTick_38 rTTick_ = tickbase as RTTick_38;
            if (rTTick_ == null)
            {
                return false;
            }

            // Only ID is served as text; asking this overload for Price or another integer field
            // returns false.
            if (field != RTField.ID)
            {
                return false;
            }

            value = rTTick_.sID;
            return true;
        }

        /// <summary>
        ///     Filed list(整數型態的 File):
        ///     RecallTime, EntrustTime, Volume, Price
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_38 rTTick_ = tickbase as RTTick_38;
            if (rTTick_ == null)
            {
                return false;
            }

            // The setter handles the same four fields as the integer getter, so a value written
            // here can be read back there; an unlisted field returns false and writes nothing.
            switch (field)
            {
                default:
                    return false;
                case RTField.RecallTime:
                    rTTick_.lRecallTime = value;
                    break;
                case RTField.EntrustTime:
                    rTTick_.lEntrustTime = value;
                    break;
                case RTField.Volume:
                    rTTick_.lVolume = value;
                    break;
                case RTField.Price:
                    rTTick_.lPrice = value;
                    break;
            }

            return true;
        }

        /// <summary>
        ///     Filed list(字串型態的 File):
        ///     ID
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
            {
                return false;
            }

            RTTick_38 rTTick_ = tickbase as RTTick_38;
            if (rTTick_ == null)
            {
                return false;
            }

            if (field != RTField.ID)
            {
                return false;
            }

            // Clamps the copy length to 16, so a 20-character ID keeps its first 16 characters and
            // a 5-character ID is kept whole. value must be non-null, because its Length is read
            // before any check.
            int length_ = Math.Min(value.Length, 16);
            rTTick_.sID = value.Substring(0, length_);

            return true;
        }
    }

}

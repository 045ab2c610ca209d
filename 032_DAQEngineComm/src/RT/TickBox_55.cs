
/*
 * Gives field-id access to an RTTick_55, which holds many double and int statistics for one tick.
 * CreateRTTick tags new ticks with type 55. The double overloads read and write the D* fields,
 * such as DDelta, DTheoryPrice and the order values. The int overloads read and write Time, the
 * Min delta date and time, and the size, volume and tick-count fields. Both string overloads
 * return false for every input, as this box maps no string field. Unlike the other boxes in this
 * folder, this class is public.
 */
namespace DAQEngineComm.RT
{
    /// <summary>
    /// 盤中成交期貨籌碼資訊
    /// </summary>
    public class TickBox_55 : TickBox
    {
        /// <summary>
        /// Returns a new RTTick_55 stamped with type code 55, for the caller to fill through
        /// SetValue.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_55 tick = new RTTick_55();
            tick.SetTickType(55);
            return tick;
        }

        /// <summary>
        /// Reads one double field. value gets RTFieldValue._RT_NullValue before the null check, so
        /// every false return carries that sentinel, including requests for int-only fields such as
        /// Time.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            // The as cast returns null for any other tick class, so a mismatched tick gives false
            // rather than an exception.
            RTTick_55 tick = tickbase as RTTick_55;
            if (tick == null)
                return false;

            switch (field)
            {

                // The first eleven cases, from DStockValue to DWAskImplyVolatility, are single
                // values. The cases after them are Out/In order-value pairs.
                case RTField.DStockValue:
                    value = tick.dStockValue;
                    break;
                case RTField.DDelta:
                    value = tick.dDelta;
                    break;
                case RTField.DGamma:
                    value = tick.dGamma;
                    break;
                case RTField.DTheta:
                    value = tick.dTheta;
                    break;
                case RTField.DVega:
                    value = tick.dVega;
                    break;
                case RTField.DRHO:
                    value = tick.dRHO;
                    break;
                case RTField.DTheoryPrice:
                    value = tick.dTheoryPrice;
                    break;
                case RTField.DVolatility:
                    value = tick.dVolatility;
                    break;
                case RTField.DVolatilityImply:
                    value = tick.dVolatilityImply;
                    break;
                case RTField.DWBidImplyVolatility:
                    value = tick.dWBidImplyVolatility;
                    break;
                case RTField.DWAskImplyVolatility:
                    value = tick.dWAskImplyVolatility;
                    break;
                // Each prefix XL, L, M, S and A has an Out and an In case, read from the matching
                // d*Value member. The int getter has matching volume and tick pairs for the same
                // prefixes.
                case RTField.DXLOrderOutValue:
                    value = tick.dXLOrderOutValue;
                    break;
                case RTField.DXLOrderInValue:
                    value = tick.dXLOrderInValue;
                    break;
                case RTField.DLOrderOutValue:
                    value = tick.dLOrderOutValue;
                    break;
                case RTField.DLOrderInValue:
                    value = tick.dLOrderInValue;
                    break;
                case RTField.DMOrderOutValue:
                    value = tick.dMOrderOutValue;
                    break;
                case RTField.DMOrderInValue:
                    value = tick.dMOrderInValue;
                    break;
                case RTField.DSOrderOutValue:
                    value = tick.dSOrderOutValue;
                    break;
                case RTField.DSOrderInValue:
                    value = tick.dSOrderInValue;
                    break;
                case RTField.DAOrderOutValue:
                    value = tick.dAOrderOutValue;
                    break;
                case RTField.DAOrderInValue:
                    value = tick.dAOrderInValue;
                    break;

                // Any field not listed, such as Price, returns false.
                default:
                    return false;
            }
            // True only after one of the listed cases has copied its member into value.
            return true;
        }

        /// <summary>
        /// Reads one int field; value is RTFieldValue._RT_NullValue on every false return. The
        /// double fields are not reachable here, so asking for DDelta through this overload returns
        /// false.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;

            // A tick built by another box, such as an RTTick_54, fails this cast and gives false.
            RTTick_55 tick = tickbase as RTTick_55;
            if (tick == null)
                return false;

            switch (field)
            {
                // Time, MinDeltaDate and MinDeltaTime share their names with fields of the type-49
                // and 50 boxes. The rest are specific to this tick.
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.MinDeltaDate:
                    value = tick.lMinDeltaDate;
                    break;
                case RTField.MinDeltaTime:
                    value = tick.lMinDeltaTime;
                    break;
                case RTField.InSize:
                    value = tick.lInSize;
                    break;
                case RTField.OutSize:
                    value = tick.lOutSize;
                    break;
                // ExpectTotalVolume, AvgPrice and VolumeRatio are returned as the stored ints,
                // with no conversion.
                case RTField.ExpectTotalVolume:
                    value = tick.lExpectTotalVolume;
                    break;
                case RTField.AvgPrice:
                    value = tick.lAvgPrice;
                    break;
                case RTField.VolumeRatio:
                    value = tick.lVolumeRatio;
                    break;
                // UpVolume and DownVolume, then TotalTicks with its In and Out split, are plain
                // copies of their l* members.
                case RTField.UpVolume:
                    value = tick.lUpVolume;
                    break;
                case RTField.DownVolume:
                    value = tick.lDownVolume;
                    break;
                case RTField.TotalTicks:
                    value = tick.lTotalTicks;
                    break;
                case RTField.TotalInTicks:
                    value = tick.lTotalInTicks;
                    break;
                case RTField.TotalOutTicks:
                    value = tick.lTotalOutTicks;
                    break;
                // From here the cases run in Out/In pairs per prefix: first volumes for XL, L, M
                // and S, then tick counts, with the A prefix's four fields last.
                case RTField.XLOrderOutVolume:
                    value = tick.lXLOrderOutVolume;
                    break;
                case RTField.XLOrderInVolume:
                    value = tick.lXLOrderInVolume;
                    break;
                case RTField.LOrderOutVolume:
                    value = tick.lLOrderOutVolume;
                    break;
                case RTField.LOrderInVolume:
                    value = tick.lLOrderInVolume;
                    break;
                case RTField.MOrderOutVolume:
                    value = tick.lMOrderOutVolume;
                    break;
                case RTField.MOrderInVolume:
                    value = tick.lMOrderInVolume;
                    break;
                case RTField.SOrderOutVolume:
                    value = tick.lSOrderOutVolume;
                    break;
                case RTField.SOrderInVolume:
                    value = tick.lSOrderInVolume;
                    break;
                // Tick-count pairs follow the volume pairs in the same XL, L, M, S order, each
                // reading its l*Ticks member.
                case RTField.XLOrderOutTicks:
                    value = tick.lXLOrderOutTicks;
                    break;
                case RTField.XLOrderInTicks:
                    value = tick.lXLOrderInTicks;
                    break;
                case RTField.LOrderOutTicks:
                    value = tick.lLOrderOutTicks;
                    break;
                case RTField.LOrderInTicks:
                    value = tick.lLOrderInTicks;
                    break;
                case RTField.MOrderOutTicks:
                    value = tick.lMOrderOutTicks;
                    break;
                case RTField.MOrderInTicks:
                    value = tick.lMOrderInTicks;
                    break;
                case RTField.SOrderOutTicks:
                    value = tick.lSOrderOutTicks;
                    break;
                case RTField.SOrderInTicks:
                    value = tick.lSOrderInTicks;
                    break;
                // The A-prefix volume and tick fields come after the S-prefix ticks rather than
                // beside the other volumes. Their order in the switch has no effect on the result.
                case RTField.AOrderOutVolume:
                    value = tick.lAOrderOutVolume;
                    break;
                case RTField.AOrderInVolume:
                    value = tick.lAOrderInVolume;
                    break;
                case RTField.AOrderOutTicks:
                    value = tick.lAOrderOutTicks;
                    break;
                case RTField.AOrderInTicks:
                    value = tick.lAOrderInTicks;
                    break;

                default:
                    return false;
            }
            // True only when a listed case matched; the sentinel set at the top is then replaced.
            return true;
        }

        /// <summary>
        /// This box maps no string field, so every call sets value to "" and returns false without
        /// looking at the arguments, even with a null tick.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";
            return false;
        }
        /// <summary>
        /// Writes one double field. The case list matches the double getter exactly, so anything
        /// readable as a double here can be written back. A null or foreign tick, or a field
        /// outside the list, returns false with no change.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            if (tickbase == null)
                return false;

            // A null or non-RTTick_55 tick exits here before any field is written.
            RTTick_55 tick = tickbase as RTTick_55;
            if (tick == null)
                return false;

            switch (field)
            {
                // Values are stored as given, with no range check, so NaN or a negative number is
                // kept and returned by the getter.
                case RTField.DStockValue:
                    tick.dStockValue= value;
                    break;
                case RTField.DDelta:
                    tick.dDelta = value;
                    break;
                case RTField.DGamma:
                    tick.dGamma = value;
                    break;
                case RTField.DTheta:
                    tick.dTheta = value;
                    break;
                case RTField.DVega:
                    tick.dVega = value;
                    break;
                case RTField.DRHO:
                    tick.dRHO = value;
                    break;
                case RTField.DTheoryPrice:
                    tick.dTheoryPrice = value;
                    break;
                // DVolatility and DVolatilityImply are separate members; writing one does not
                // change the other. The bid and ask imply values below are likewise independent.
                case RTField.DVolatility:
                    tick.dVolatility = value;
                    break;
                case RTField.DVolatilityImply:
                    tick.dVolatilityImply = value;
                    break;
                case RTField.DWBidImplyVolatility:
                    tick.dWBidImplyVolatility = value;
                    break;
                case RTField.DWAskImplyVolatility:
                    tick.dWAskImplyVolatility = value;
                    break;
                // The order-value setters mirror the getter's XL, L, M, S and A Out/In pairs, each
                // writing its d*Value member.
                case RTField.DXLOrderOutValue:
                    tick.dXLOrderOutValue = value;
                    break;
                case RTField.DXLOrderInValue:
                    tick.dXLOrderInValue = value;
                    break;
                case RTField.DLOrderOutValue:
                    tick.dLOrderOutValue = value;
                    break;
                case RTField.DLOrderInValue:
                    tick.dLOrderInValue = value;
                    break;
                case RTField.DMOrderOutValue:
                    tick.dMOrderOutValue = value;
                    break;
                case RTField.DMOrderInValue:
                    tick.dMOrderInValue = value;
                    break;
                case RTField.DSOrderOutValue:
                    tick.dSOrderOutValue = value;
                    break;
                case RTField.DSOrderInValue:
                    tick.dSOrderInValue = value;
                    break;
                case RTField.DAOrderOutValue:
                    tick.dAOrderOutValue = value;
                    break;
                case RTField.DAOrderInValue:
                    tick.dAOrderInValue = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes one int field. The case list matches the int getter one to one, so a value set
        /// here reads back unchanged through GetValue with the same field.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_55 tick = tickbase as RTTick_55;
            // Same downcast as the getters: a tick that is not an RTTick_55 yields false before
            // any field is touched.
            if (tick == null)
                return false;

            switch (field)
            {
                // Time goes to m_nTickTime, the same member every other box with a Time case uses.
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.MinDeltaDate:
                    tick.lMinDeltaDate = value;
                    break;
                case RTField.MinDeltaTime:
                    tick.lMinDeltaTime = value;
                    break;
                case RTField.InSize:
                    tick.lInSize = value;
                    break;
                case RTField.OutSize:
                    tick.lOutSize = value;
                    break;
                case RTField.ExpectTotalVolume:
                    tick.lExpectTotalVolume = value;
                    break;
                case RTField.AvgPrice:
                    tick.lAvgPrice = value;
                    break;
                case RTField.VolumeRatio:
                    tick.lVolumeRatio = value;
                    break;
                case RTField.UpVolume:
                    tick.lUpVolume = value;
                    break;
                case RTField.DownVolume:
                    tick.lDownVolume = value;
                    break;
                case RTField.TotalTicks:
                    tick.lTotalTicks = value;
                    break;
                case RTField.TotalInTicks:
                    tick.lTotalInTicks = value;
                    break;
                case RTField.TotalOutTicks:
                    tick.lTotalOutTicks = value;
                    break;
                // Volume and tick setters follow the same prefix and Out/In order as the int
                // getter, so a change to one list should be matched in the other.
                case RTField.XLOrderOutVolume:
                    tick.lXLOrderOutVolume = value;
                    break;
                case RTField.XLOrderInVolume:
                    tick.lXLOrderInVolume = value;
                    break;
                case RTField.LOrderOutVolume:
                    tick.lLOrderOutVolume = value;
                    break;
                case RTField.LOrderInVolume:
                    value = tick.lLOrderInVolume = value;
                    break;
                case RTField.MOrderOutVolume:
                    tick.lMOrderOutVolume = value;
                    break;
                case RTField.MOrderInVolume:
                    tick.lMOrderInVolume = value;
                    break;
                case RTField.SOrderOutVolume:
                    tick.lSOrderOutVolume = value;
                    break;
                case RTField.SOrderInVolume:
                    tick.lSOrderInVolume = value;
                    break;
                case RTField.XLOrderOutTicks:
                    tick.lXLOrderOutTicks = value;
                    break;
                case RTField.XLOrderInTicks:
                    tick.lXLOrderInTicks = value;
                    break;
                case RTField.LOrderOutTicks:
                    tick.lLOrderOutTicks = value;
                    break;
                case RTField.LOrderInTicks:
                    tick.lLOrderInTicks = value;
                    break;
                case RTField.MOrderOutTicks:
                    tick.lMOrderOutTicks = value;
                    break;
                case RTField.MOrderInTicks:
                    tick.lMOrderInTicks = value;
                    break;
                case RTField.SOrderOutTicks:
                    tick.lSOrderOutTicks = value;
                    break;
                case RTField.SOrderInTicks:
                    tick.lSOrderInTicks = value;
                    break;
                // The A-prefix fields are written last, after the S-prefix ticks, matching their
                // place in the getter.
                case RTField.AOrderOutVolume:
                    tick.lAOrderOutVolume = value;
                    break;
                case RTField.AOrderInVolume:
                    tick.lAOrderInVolume = value;
                    break;
                case RTField.AOrderOutTicks:
                    tick.lAOrderOutTicks = value;
                    break;
                case RTField.AOrderInTicks:
                    tick.lAOrderInTicks = value;
                    break;
                // Unlisted fields, including every D* double field, return false and leave the
                // tick unchanged.
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Always returns false without touching the tick, since this box maps no string field to
        /// set.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            return false;
        }

    }
}

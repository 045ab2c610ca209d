/*
 * Adapts a family of concrete real-time tick classes to the common TickBox interface, so callers
 * can create a tick and read or write its fields by an RTField key without knowing its concrete
 * class. Each TickBox_N is paired with one RTTick_N. CreateRTTick builds an empty instance and
 * calls SetTickType on it, and the GetValue/SetValue overloads (one per value type: int, double,
 * string) downcast the IRTTick and switch on the key to reach one member. Every accessor reports
 * success through its bool result: a null tick, a tick of another class, or a key that overload
 * does not serve gives false, and the getters then leave the null sentinel or an empty string in
 * the out value. A key is served only by the overload of its own value type. Int and double values
 * read back exactly as written, while char-backed string fields and the news GUID are normalised
 * on write.
 */
using System;
using System.Linq;

namespace DAQEngineComm.RT
{
    /// <summary>
    /// Accessor for RTTick_62 ticks: one double key (DStockValue) and five int keys, with Time
    /// stored in m_nTickTime and the rest in l-prefixed members. It is declared public; siblings
    /// declared with no modifier are internal to the assembly.
    /// </summary>
    public class TickBox_62 : TickBox
    {
        /// <summary>
        /// The tick is tagged with SetTickType before it is returned, so no caller ever receives an
        /// untagged RTTick_62 from this factory.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_62 tick = new RTTick_62();

            tick.SetTickType(62);

            return tick;
        }
        /* get double */
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // An out parameter must be assigned on every path, so the sentinel is written first
            // and every early false return below leaves it in place. For example, asking for
            // RTField.Time through this double overload falls to default and yields false with the
            // sentinel, even though the tick does hold a time.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            // The as cast yields null instead of throwing when the tick is some other class. For
            // example, an RTTick_63 passed here is reported through the false result rather than
            // an exception.
            RTTick_62 tick = tickbase as RTTick_62;
            if (tick == null)
                return false;
            // Only one key is served as a double here. Every other key, including those this tick
            // stores as int, falls through to default.
            switch (field)
            {
                case RTField.DStockValue: value = tick.dStockValue; break;

                default: return false;
            }
            return true;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Same guard sequence as the double getter: the sentinel first, then the null check,
            // then the type check. A caller can test the bool alone and ignore value on false.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_62 tick = tickbase as RTTick_62;
            if (tick == null)
                return false;
            // These five int keys mirror the cases in the int setter below, so a value written for
            // a key reads back from the same member. DStockValue is not in this list and can only
            // be reached through the double overload.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.MinDeltaDate: value = tick.lMinDeltaDate; break;
                case RTField.MinDeltaTime: value = tick.lMinDeltaTime; break;
                case RTField.AvgPrice: value = tick.lAvgPrice; break;
                case RTField.TotalTicks: value = tick.lTotalTicks; break;

                default: return false;
            }
            return true;
        }
        /* set double */
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            // Setters have no out value to prime, so they go straight to the null and type checks.
            // On any false result the tick is left unmodified.
            if (tickbase == null)
                return false;
            RTTick_62 tick = tickbase as RTTick_62;
            if (tick == null)
                return false;
            // The double is stored exactly as given; nothing here checks its range or whether it
            // is finite.
            switch (field)
            {
                case RTField.DStockValue: tick.dStockValue = value; break;

                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;
            RTTick_62 tick = tickbase as RTTick_62;
            if (tick == null)
                return false;
            // Writes one member per call and leaves all others unchanged. An unknown key returns
            // false without touching the tick.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.MinDeltaDate: tick.lMinDeltaDate = value; break;
                case RTField.MinDeltaTime: tick.lMinDeltaTime = value; break;
                case RTField.AvgPrice: tick.lAvgPrice = value; break;
                case RTField.TotalTicks: tick.lTotalTicks = value; break;

                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_63: four int Order* keys and one key (OrderInOut) backed by a char but
    /// exchanged as a string. With no access modifier the class is internal.
    /// </summary>
    class TickBox_63 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_63 tick = new RTTick_63();

            // The new tick is tagged 63 with SetTickType before it is handed back.
            tick.SetTickType(63);

            return tick;
        }

        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first, then the two guards; any failure leaves the sentinel in value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_63 tick = tickbase as RTTick_63;
            if (tick == null)
                return false;
            // All four int keys map to members of the same name with an l prefix. The setter below
            // lists the same four, so reads and writes stay paired.
            switch (field)
            {
                case RTField.OrderBeginIdx: value = tick.lOrderBeginIdx; break;
                case RTField.OrderEndIdx: value = tick.lOrderEndIdx; break;
                case RTField.OrderType: value = tick.lOrderType; break;
                case RTField.OrderTotalVolume: value = tick.lOrderTotalVolume; break;

                default: return false;
            }
            return true;
        }
        /* get string */
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // The string getter's failure value is the empty string rather than null. A caller
            // that ignores the false result still gets a usable string.
            value = "";
            if (tickbase == null)
                return false;
            RTTick_63 tick = tickbase as RTTick_63;
            if (tick == null)
                return false;
            switch (field)
            {
                // The stored char becomes a one-character string, so a stored 'B' comes back as
                // "B" and a stored space comes back as " ".
                case RTField.OrderInOut: value = tick.cOrderInOut.ToString(); break;

                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Null and type guards as in the getters; on failure the tick is untouched and false
            // is returned.
            if (tickbase == null)
                return false;
            RTTick_63 tick = tickbase as RTTick_63;
            if (tick == null)
                return false;
            // Each key writes exactly one member; keys outside these four return false.
            switch (field)
            {
                case RTField.OrderBeginIdx: tick.lOrderBeginIdx = value; break;
                case RTField.OrderEndIdx: tick.lOrderEndIdx = value; break;
                case RTField.OrderType: tick.lOrderType = value; break;
                case RTField.OrderTotalVolume: tick.lOrderTotalVolume = value; break;

                default: return false;
            }
            return true;
        }
        /* set string */
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            // String setter with the same guard sequence. The only key it accepts is the
            // char-backed OrderInOut.
            if (tickbase == null)
                return false;
            RTTick_63 tick = tickbase as RTTick_63;
            if (tick == null)
                return false;
            switch (field)
            {
                // Only a string of exactly one character is kept. Both "" and a longer input such
                // as "BS" store a space, and the call still returns true, so a later GetValue
                // returns " " rather than the input.
                case RTField.OrderInOut: if (value.Length == 1) tick.cOrderInOut = value[0]; else tick.cOrderInOut = ' '; break;

                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_64, which exposes thirty int keys and nothing of another type: time,
    /// price, volume and odd volume, plus In/Out/Flat splits of volume, odd volume, tick counts,
    /// small-order and main-order figures. Several keys reach members with different names, such as
    /// PVHInVolume to lInVolume and TotalTicks to lTicks, so the switch, not name matching, decides
    /// which member a key reaches.
    /// </summary>
    class TickBox_64 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_64 tick = new RTTick_64();
            // Tags the new tick with SetTickType before it is returned.
            tick.SetTickType(64);
            return tick;
        }

        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first, then the null and type guards; any early return leaves the sentinel.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_64 tick = tickbase as RTTick_64;
            if (tick == null)
                return false;
            // The cases run in groups of four (total, In, Out, Flat) for each family. The setter's
            // switch lists the same key-to-member pairs in the same order, and the two must stay
            // identical or a written value would read back from another member.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.Price: value = tick.lPrice; break;
                case RTField.Volume: value = tick.lVolume; break;
                case RTField.OddVolume: value = tick.lOddVolume; break;
                case RTField.PVHInVolume: value = tick.lInVolume; break;
                case RTField.PVHOutVolume: value = tick.lOutVolume; break;
                case RTField.PVHFlatVolume: value = tick.lFlatVolume; break;
                case RTField.PVHOddInVolume: value = tick.lOddInVolume; break;
                case RTField.PVHOddOutVolume: value = tick.lOddOutVolume; break;
                case RTField.PVHOddFlatVolume: value = tick.lOddFlatVolume; break;
                case RTField.TotalTicks: value = tick.lTicks; break;
                case RTField.TotalInTicks: value = tick.lInTicks; break;
                case RTField.TotalOutTicks: value = tick.lOutTicks; break;
                case RTField.TotalFlatTicks: value = tick.lFlatTicks; break;
                case RTField.SmallVolume: value = tick.lSmallVol; break;
                case RTField.SmallInVolume: value = tick.lSmallInVol; break;
                case RTField.SmallOutVolume: value = tick.lSmallOutVol; break;
                case RTField.SmallFlatVolume: value = tick.lSmallFlatVol; break;
                case RTField.SmallTicks: value = tick.lSmallTicks; break;
                case RTField.SmallInTicks: value = tick.lSmallInTicks; break;
                case RTField.SmallOutTicks: value = tick.lSmallOutTicks; break;
                case RTField.SmallFlatTicks: value = tick.lSmallFlatTicks; break;
                case RTField.MainVolume: value = tick.lMainVol; break;
                case RTField.MainInVolume: value = tick.lMainInVol; break;
                case RTField.MainOutVolume: value = tick.lMainOutVol; break;
                case RTField.MainFlatVolume: value = tick.lMainFlatVol; break;
                case RTField.MainTicks: value = tick.lMainTicks; break;
                case RTField.MainInTicks: value = tick.lMainInTicks; break;
                case RTField.MainOutTicks: value = tick.lMainOutTicks; break;
                case RTField.MainFlatTicks: value = tick.lMainFlatTicks; break;

                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Same guards as the getter; a failed check leaves every member as it was.
            if (tickbase == null)
                return false;
            RTTick_64 tick = tickbase as RTTick_64;
            if (tick == null)
                return false;
            // Each case is the mirror of the getter case with the same key, e.g. TotalFlatTicks
            // writes lFlatTicks, which the getter's TotalFlatTicks case reads back.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.Price: tick.lPrice = value; break;
                case RTField.Volume: tick.lVolume = value; break;
                case RTField.OddVolume: tick.lOddVolume = value; break;
                case RTField.PVHInVolume: tick.lInVolume = value; break;
                case RTField.PVHOutVolume: tick.lOutVolume = value; break;
                case RTField.PVHFlatVolume: tick.lFlatVolume = value; break;
                case RTField.PVHOddInVolume: tick.lOddInVolume = value; break;
                case RTField.PVHOddOutVolume: tick.lOddOutVolume = value; break;
                case RTField.PVHOddFlatVolume: tick.lOddFlatVolume = value; break;
                case RTField.TotalTicks: tick.lTicks = value; break;
                case RTField.TotalInTicks: tick.lInTicks = value; break;
                case RTField.TotalOutTicks: tick.lOutTicks = value; break;
                case RTField.TotalFlatTicks: tick.lFlatTicks = value; break;
                case RTField.SmallVolume: tick.lSmallVol = value; break;
                case RTField.SmallInVolume: tick.lSmallInVol = value; break;
                case RTField.SmallOutVolume: tick.lSmallOutVol = value; break;
                case RTField.SmallFlatVolume: tick.lSmallFlatVol = value; break;
                case RTField.SmallTicks: tick.lSmallTicks = value; break;
                case RTField.SmallInTicks: tick.lSmallInTicks = value; break;
                case RTField.SmallOutTicks: tick.lSmallOutTicks = value; break;
                case RTField.SmallFlatTicks: tick.lSmallFlatTicks = value; break;
                case RTField.MainVolume: tick.lMainVol = value; break;
                case RTField.MainInVolume: tick.lMainInVol = value; break;
                case RTField.MainOutVolume: tick.lMainOutVol = value; break;
                case RTField.MainFlatVolume: tick.lMainFlatVol = value; break;
                case RTField.MainTicks: tick.lMainTicks = value; break;
                case RTField.MainInTicks: tick.lMainInTicks = value; break;
                case RTField.MainOutTicks: tick.lMainOutTicks = value; break;
                case RTField.MainFlatTicks: tick.lMainFlatTicks = value; break;

                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_65: two double keys and three int keys (Time, MinDeltaDate,
    /// MinDeltaTime).
    /// </summary>
    public class TickBox_65 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_65 tick = new RTTick_65();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(65);
            return tick;
        }
        /* get double */
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Sentinel first; a null tick, a tick of another class or an int key all return false.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_65 tick = tickbase as RTTick_65;
            if (tick == null)
                return false;
            // The key names say Value while the members say Volume: DCallTotalValue reads
            // dCallTotalVolume and DPutTotalValue reads dPutTotalVolume. The double setter uses
            // the same members, so each pair round-trips.
            switch (field)
            {
                case RTField.DCallTotalValue: value = tick.dCallTotalVolume; break;
                case RTField.DPutTotalValue: value = tick.dPutTotalVolume; break;

                default: return false;
            }
            return true;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Int getter with the usual sentinel and guards.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_65 tick = tickbase as RTTick_65;
            if (tick == null)
                return false;
            // Only the time key and the two MinDelta keys are served as int; the double keys fall
            // to default here.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.MinDeltaDate: value = tick.lMinDeltaDate; break;
                case RTField.MinDeltaTime: value = tick.lMinDeltaTime; break;

                default: return false;
            }
            return true;
        }

        /* set double */
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            // Null and type guards; on failure no member is written.
            if (tickbase == null)
                return false;
            RTTick_65 tick = tickbase as RTTick_65;
            if (tick == null)
                return false;
            // Stores into the same members the double getter reads, so a value set for
            // DPutTotalValue reads back from dPutTotalVolume.
            switch (field)
            {
                case RTField.DCallTotalValue: tick.dCallTotalVolume = value; break;
                case RTField.DPutTotalValue: tick.dPutTotalVolume = value; break;

                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Same guard sequence for the int setter.
            if (tickbase == null)
                return false;
            RTTick_65 tick = tickbase as RTTick_65;
            if (tick == null)
                return false;
            // Writes one of the three int members, matching the int getter's cases one for one.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.MinDeltaDate: tick.lMinDeltaDate = value; break;
                case RTField.MinDeltaTime: tick.lMinDeltaTime = value; break;

                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_66: one int key (Time) and one string key, NewsGUID, which is held as a
    /// whole string rather than a single char. It is internal because it has no access modifier.
    /// </summary>
    class TickBox_66 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_66 tick = new RTTick_66();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(66);
            return tick;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first; every key but Time returns false here.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_66 tick = tickbase as RTTick_66;
            if (tick == null)
                return false;
            switch (field)
            {
                // Time is the only int this tick exposes.
                case RTField.Time: value = tick.m_nTickTime; break;

                default: return false;
            }
            return true;
        }
        /* get string */
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // Empty string on failure, as in the other string getters.
            value = "";
            if (tickbase == null)
                return false;
            RTTick_66 tick = tickbase as RTTick_66;
            if (tick == null)
                return false;
            switch (field)
            {
                // Returns the stored string as is, so the value comes back as SetValue left it, at
                // most 36 characters long.
                case RTField.NewsGUID: value = tick.sGUID; break;

                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Guards as in the other setters; only Time is accepted.
            if (tickbase == null)
                return false;
            RTTick_66 tick = tickbase as RTTick_66;
            if (tick == null)
                return false;
            switch (field)
            {
                // Writes the single int member; any other key returns false.
                case RTField.Time: tick.m_nTickTime = value; break;

                default: return false;
            }
            return true;
        }
        /* set string */
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            // Null and type guards; on failure sGUID keeps its previous value.
            if (tickbase == null)
                return false;
            RTTick_66 tick = tickbase as RTTick_66;
            if (tick == null)
                return false;
            switch (field)
            {
                // Math.Min keeps Substring within the input's bounds. A 40-character input keeps
                // its first 36 characters, a 10-character input is stored whole, and "" stores "".
                case RTField.NewsGUID:  int len = Math.Min(value.Length, 36);
                                        tick.sGUID = value.Substring(0, len);
                                        break;

                default: return false;
            }
            return true;
        }

    }

    /// <summary>
    /// Accessor for RTTick_67: four int keys (time, two MinDelta keys and AvgPrice). Its double
    /// overloads refuse every call.
    /// </summary>
    public class TickBox_67 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_67 tick = new RTTick_67();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(67);
            return tick;
        }

        /* get double */
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Ignores all of its arguments: every call, even with a valid RTTick_67 and any key,
            // gives false with the sentinel in value.
            value = RTFieldValue._RT_NullValue;
            return false;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Standard int getter: sentinel, null check, then type check.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_67 tick = tickbase as RTTick_67;
            if (tick == null)
                return false;
            // The same four keys appear in the int setter, so each value round-trips through its
            // own member.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.MinDeltaDate: value = tick.lMinDeltaDate; break;
                case RTField.MinDeltaTime: value = tick.lMinDeltaTime; break;
                case RTField.AvgPrice: value = tick.lAvgPrice; break;
            
                default: return false;
            }
            return true;
        }

        /* set double */
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            // Rejects every write without looking at the tick or the key, so no double can be
            // stored through this accessor.
            return false;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Guards as usual; a failed check leaves the tick unchanged.
            if (tickbase == null)
                return false;
            RTTick_67 tick = tickbase as RTTick_67;
            if (tick == null)
                return false;
            // One member per key, matching the int getter's cases exactly.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.MinDeltaDate: tick.lMinDeltaDate = value; break;
                case RTField.MinDeltaTime: tick.lMinDeltaTime = value; break;
                case RTField.AvgPrice: tick.lAvgPrice = value; break;
            
                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_68: eight int keys and two char-backed string keys (InOut and
    /// TickInfoFlag). The int keys are those of TickBox_7 without Date.
    /// </summary>
    public class TickBox_68 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_68 tick = new RTTick_68();
            tick.SetTickType(1);
            return tick;

        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first, then the two guards.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_68 tick = tickbase as RTTick_68;
            if (tick == null)
                return false;
            // Besides price, bid, ask and volumes, the int list includes BaseDif and MicroSecond.
            // The setter serves the same eight keys.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.Price: value = tick.lPrice; break;
                case RTField.Bid: value = tick.lBid; break;
                case RTField.Ask: value = tick.lAsk; break;
                case RTField.Volume: value = tick.lVolume; break;
                case RTField.TotalVolume: value = tick.lTotalVolume; break;
                case RTField.BaseDif: value = tick.lBaseDif; break;
                case RTField.MicroSecond: value = tick.lMicroSecond; break;
                default: return false;
            }
            return true;
        }
        /* get string */
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // Empty string on any failure.
            value = "";
            if (tickbase == null)
                return false;
            RTTick_68 tick = tickbase as RTTick_68;
            if (tick == null)
                return false;
            // Each of the two keys holds one char and is returned as a one-character string.
            switch (field)
            {
                case RTField.InOut: value = tick.cInOut.ToString(); break;
                case RTField.TickInfoFlag: value = tick.cTickInfoFlag.ToString(); break;
                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Null and type guards before any write.
            if (tickbase == null)
                return false;
            RTTick_68 tick = tickbase as RTTick_68;
            if (tick == null)
                return false;
            // Mirrors the int getter case for case, so values round-trip unchanged.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.Price: tick.lPrice = value; break;
                case RTField.Bid: tick.lBid = value; break;
                case RTField.Ask: tick.lAsk = value; break;
                case RTField.Volume: tick.lVolume = value; break;
                case RTField.TotalVolume: tick.lTotalVolume = value; break;
                case RTField.BaseDif: tick.lBaseDif = value; break;
                case RTField.MicroSecond: tick.lMicroSecond = value; break;
                default: return false;
            }
            return true;
        }
        /* set string */
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            // String setter guards; on failure neither char member changes.
            if (tickbase == null)
                return false;
            RTTick_68 tick = tickbase as RTTick_68;
            if (tick == null)
                return false;
            // Both keys follow the one-character rule: exactly one character is kept, and anything
            // else, including "", stores a space and still returns true. Writing one key never
            // touches the other.
            switch (field)
            {
                case RTField.InOut: if (value.Length == 1) tick.cInOut = value[0]; else tick.cInOut = ' '; break;
                case RTField.TickInfoFlag: if (value.Length == 1) tick.cTickInfoFlag = value[0]; else tick.cTickInfoFlag = ' '; break;
                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_69: nine int keys and two char-backed string keys. StockRS maps to lRS
    /// and TickType maps to the char member cType. It is internal.
    /// </summary>
    class TickBox_69 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_69 tick = new RTTick_69();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(69);

            return tick;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first; string keys such as InOut return false through this overload.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_69 tick = tickbase as RTTick_69;
            if (tick == null)
                return false;
            // Besides price, bid, ask and volumes, this tick carries LastIndex and OriginalIndex
            // as plain ints. The setter lists the same nine keys.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.Price: value = tick.lPrice; break;
                case RTField.Bid: value = tick.lBid; break;
                case RTField.Ask: value = tick.lAsk; break;
                case RTField.Volume: value = tick.lVolume; break;
                case RTField.TotalVolume: value = tick.lTotalVolume; break;
                case RTField.StockRS: value = tick.lRS; break;
                case RTField.LastIndex: value = tick.lLastIndex; break;
                case RTField.OriginalIndex: value = tick.lOriginalIndex; break;
                default: return false;
            }
            return true;
        }
        /* get string */
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // Empty string on failure.
            value = "";
            if (tickbase == null)
                return false;
            RTTick_69 tick = tickbase as RTTick_69;
            if (tick == null)
                return false;
            // The TickType key reads the cType char member and returns it as a one-character
            // string.
            switch (field)
            {
                case RTField.InOut: value = tick.cInOut.ToString(); break;
                case RTField.TickType: value = tick.cType.ToString(); break;
                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Guards first; on failure no member is written.
            if (tickbase == null)
                return false;
            RTTick_69 tick = tickbase as RTTick_69;
            if (tick == null)
                return false;
            // Each case mirrors its getter case, e.g. StockRS writes lRS, which the getter's
            // StockRS case reads.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.Price: tick.lPrice = value; break;
                case RTField.Bid: tick.lBid = value; break;
                case RTField.Ask: tick.lAsk = value; break;
                case RTField.Volume: tick.lVolume = value; break;
                case RTField.TotalVolume: tick.lTotalVolume = value; break;
                case RTField.StockRS: tick.lRS = value; break;
                case RTField.LastIndex: tick.lLastIndex = value; break;
                case RTField.OriginalIndex: tick.lOriginalIndex = value; break;
                default: return false;
            }
            return true;
        }
        /* set string */
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            // String setter guards before any write.
            if (tickbase == null)
                return false;
            RTTick_69 tick = tickbase as RTTick_69;
            if (tick == null)
                return false;
            // Both char keys keep a one-character input and store a space for any other length,
            // returning true either way.
            switch (field)
            {
                case RTField.InOut: if (value.Length == 1) tick.cInOut = value[0]; else tick.cInOut = ' '; break;
                case RTField.TickType: if (value.Length == 1) tick.cType = value[0]; else tick.cType = ' '; break;
                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_7: nine int keys, including a date stored as an int in lDate and a
    /// MicroSecond member, and one char-backed string key, InOut.
    /// </summary>
    class TickBox_7 : TickBox
    {

        public override IRTTick CreateRTTick()
        {
            RTTick_7 tick = new RTTick_7();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(7);
            return tick;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first, then null and type checks.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_7 tick = tickbase as RTTick_7;
            if (tick == null)
                return false;
            // The int setter lists the same nine keys, so each value reads back from the member it
            // was written to.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.Price: value = tick.lPrice; break;
                case RTField.Bid: value = tick.lBid; break;
                case RTField.Ask: value = tick.lAsk; break;
                case RTField.Volume: value = tick.lVolume; break;
                case RTField.TotalVolume: value = tick.lTotalVolume; break;
                case RTField.BaseDif: value = tick.lBaseDif; break;
                case RTField.Date: value = tick.lDate; break;
                case RTField.MicroSecond: value = tick.lMicroSecond; break;
                default: return false;
            }
            return true;
        }
        /* get string */
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            // Empty string on failure.
            value = "";
            if (tickbase == null)
                return false;
            RTTick_7 tick = tickbase as RTTick_7;
            if (tick == null)
                return false;
            // InOut is the only string key here; its char comes back as a one-character string.
            switch (field)
            {
                case RTField.InOut: value = tick.cInOut.ToString(); break;
                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Guards; on failure the tick is untouched.
            if (tickbase == null)
                return false;
            RTTick_7 tick = tickbase as RTTick_7;
            if (tick == null)
                return false;
            // Mirrors the int getter; an unknown key returns false without writing.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.Price: tick.lPrice = value; break;
                case RTField.Bid: tick.lBid = value; break;
                case RTField.Ask: tick.lAsk = value; break;
                case RTField.Volume: tick.lVolume = value; break;
                case RTField.TotalVolume: tick.lTotalVolume = value; break;
                case RTField.BaseDif: tick.lBaseDif = value; break;
                case RTField.Date: tick.lDate = value; break;
                case RTField.MicroSecond: tick.lMicroSecond = value; break;
                default: return false;
            }
            return true;
        }
        /* set string */
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            // String setter guards before the write.
            if (tickbase == null)
                return false;
            RTTick_7 tick = tickbase as RTTick_7;
            if (tick == null)
                return false;
            // One-character input is stored as is; any other length stores a space and still
            // returns true.
            switch (field)
            {
                case RTField.InOut: if (value.Length == 1) tick.cInOut = value[0]; else tick.cInOut = ' '; break;
                default: return false;
            }
            return true;
        }

    }

    /// <summary>
    /// Accessor for RTTick_70, which has sixteen int keys and no string or double ones: time, two
    /// MinDelta keys, start/end and map start/end indices, open/high/low/close, volumes and
    /// MinBaseDiff. MinBaseDiff is a separate key from the BaseDif served by other boxes.
    /// </summary>
    class TickBox_70 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_70 tick = new RTTick_70();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(70);

            return tick;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first; a null tick, a tick of another class or an unlisted key leaves it in
            // value.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_70 tick = tickbase as RTTick_70;
            if (tick == null)
                return false;
            // Every case reads a member named after its key with an l prefix. The setter lists the
            // same sixteen keys in the same order.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.MinDeltaDate: value = tick.lMinDeltaDate; break;
                case RTField.MinDeltaTime: value = tick.lMinDeltaTime; break;
                case RTField.MinStartIdx: value = tick.lMinStartIdx; break;
                case RTField.MinEndIdx: value = tick.lMinEndIdx; break;
                case RTField.MinOpen: value = tick.lMinOpen; break;
                case RTField.MinHigh: value = tick.lMinHigh; break;
                case RTField.MinLow: value = tick.lMinLow; break;
                case RTField.MinClose: value = tick.lMinClose; break;
                case RTField.MinVolume: value = tick.lMinVolume; break;
                case RTField.MinOddVolume: value = tick.lMinOddVolume; break;
                case RTField.MinTotalVolume: value = tick.lMinTotalVolume; break;
                case RTField.MinOddTotalVolume: value = tick.lMinOddTotalVolume; break;
                case RTField.MinBaseDiff: value = tick.lMinBaseDiff; break;
                case RTField.MinMapStartIdx: value = tick.lMinMapStartIdx; break;
                case RTField.MinMapEndIdx: value = tick.lMinMapEndIdx; break;
                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Null and type guards; on failure nothing is written.
            if (tickbase == null)
                return false;
            RTTick_70 tick = tickbase as RTTick_70;
            if (tick == null)
                return false;
            // Each key writes the member its getter case reads, so a write followed by a read
            // returns the same int.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.MinDeltaDate: tick.lMinDeltaDate = value; break;
                case RTField.MinDeltaTime: tick.lMinDeltaTime = value; break;
                case RTField.MinStartIdx: tick.lMinStartIdx = value; break;
                case RTField.MinEndIdx: tick.lMinEndIdx = value; break;
                case RTField.MinOpen: tick.lMinOpen = value; break;
                case RTField.MinHigh: tick.lMinHigh = value; break;
                case RTField.MinLow: tick.lMinLow = value; break;
                case RTField.MinClose: tick.lMinClose = value; break;
                case RTField.MinVolume: tick.lMinVolume = value; break;
                case RTField.MinOddVolume: tick.lMinOddVolume = value; break;
                case RTField.MinTotalVolume: tick.lMinTotalVolume = value; break;
                case RTField.MinOddTotalVolume: tick.lMinOddTotalVolume = value; break;
                case RTField.MinBaseDiff: tick.lMinBaseDiff = value; break;
                case RTField.MinMapStartIdx: tick.lMinMapStartIdx = value; break;
                case RTField.MinMapEndIdx: tick.lMinMapEndIdx = value; break;
                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_71. Three int keys are served by a switch, while double keys are served
    /// by position in the array arrDoubleValue, chosen from the key's numeric enum value rather
    /// than its name.
    /// </summary>
    public class TickBox_71 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_71 tick = new RTTick_71();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(71);
            return tick;
        }

        /* get double */
        public override bool GetValue(IRTTick tickbase, RTField field, out double value)
        {
            // Sentinel first, then the null and type guards.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_71 tick = tickbase as RTTick_71;
            if (tick == null)
                return false;

            // The key's numeric value is used as an array offset: values 879 through 928 inclusive
            // map to indices 0 through 49, so 879 reads index 0 and a key numbered 900 reads index
            // 21. Any key outside that span, including Time, returns false. Any key whose number
            // lies in the span is accepted whatever its name, so renumbering RTField changes which
            // slot a key reaches.
            int fieldTemp = (int)field;
            if (fieldTemp >= 879 &&
                fieldTemp <= 928)
            {
                value = tick.arrDoubleValue[fieldTemp - 879];
                return true;
            }

            return false;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Int getter with the usual sentinel and guards.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_71 tick = tickbase as RTTick_71;
			if (tick == null)
                return false;
            // Only Time and the two MinDelta keys are served as int; the array-backed keys are
            // reached through the double overload.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.MinDeltaDate: value = tick.lMinDeltaDate; break;
                case RTField.MinDeltaTime: value = tick.lMinDeltaTime; break;

                default: return false;
            }
            return true;
        }

        /* set double */
        public override bool SetValue(IRTTick tickbase, RTField field, double value)
        {
            // Null and type guards before any write.
            if (tickbase == null)
                return false;
            RTTick_71 tick = tickbase as RTTick_71;
            if (tick == null)
                return false;

            // Uses the same range and the same subtraction as the double getter, so a key numbered
            // 928 writes index 49, which that getter later reads. An out-of-span key returns false
            // and leaves the array unchanged.
            int fieldTemp = (int)field;
            if (fieldTemp >= 879 &&
                fieldTemp <= 928)
            {
                tick.arrDoubleValue[fieldTemp - 879] = value;
                return true;
            }

            return false;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Guards as in the other setters.
            if (tickbase == null)
                return false;
            RTTick_71 tick = tickbase as RTTick_71;
            if (tick == null)
                return false;
            // Writes one of the three int members, matching the int getter's cases exactly.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.MinDeltaDate: tick.lMinDeltaDate = value; break;
                case RTField.MinDeltaTime: tick.lMinDeltaTime = value; break;

                default: return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_72, serving only two int keys: Time and BaseDif. It is internal because
    /// it has no access modifier.
    /// </summary>
    class TickBox_72 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_72 tick = new RTTick_72();
            // SetTickType tags the tick before it is returned.
            tick.SetTickType(72);

            return tick;
        }
        /* get int */
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            // Sentinel first, then the null and type guards.
            value = RTFieldValue._RT_NullValue;
            if (tickbase == null)
                return false;
            RTTick_72 tick = tickbase as RTTick_72;
            if (tick == null)
                return false;
            // Any key other than these two returns false and leaves the sentinel in value.
            switch (field)
            {
                case RTField.Time: value = tick.m_nTickTime; break;
                case RTField.BaseDif: value = tick.lBaseDif; break;
                default: return false;
            }
            return true;
        }
        /* set int */
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            // Null and type guards; on failure the tick is untouched.
            if (tickbase == null)
                return false;
            RTTick_72 tick = tickbase as RTTick_72;
            if (tick == null)
                return false;
            // Mirrors the getter's two cases, so each written int reads back unchanged.
            switch (field)
            {
                case RTField.Time: tick.m_nTickTime = value; break;
                case RTField.BaseDif: tick.lBaseDif = value; break;
                default: return false;
            }
            return true;
        }
    }
}

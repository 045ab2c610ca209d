/*
 * Maps generic field requests onto concrete real-time tick records. Each TickBox subclass pairs
 * one RTTick class with one RTType tag. CreateRTTick builds a fresh tick and stamps its type. The
 * GetValue and SetValue overrides take an IRTTick and an RTField selector, downcast the tick to
 * their own class, and read or write the matching member through a switch. A null tick, a tick of
 * another class, or a selector the switch does not list makes the call return false, and getters
 * then leave their out value at the null integer constant or an empty string. String setters
 * shorten input to a fixed width before storing it.
 */
using System;

namespace DAQEngineComm.RT
{
    /// <summary>
    /// Accessor for RTTick_24 ticks tagged Futures1MTick. It exposes time, price, bid, ask, volume
    /// and total volume as integers, and a contributor code of at most four characters as text.
    /// </summary>
    internal class TickBox_24 : TickBox
    {
        /// <summary>
        /// Builds a new RTTick_24 and stamps it with Futures1MTick before returning it, so the
        /// caller gets a tick whose type tag already matches this box.
        /// </summary>
        public override IRTTick CreateRTTick()
        {
            RTTick_24 tickData = new RTTick_24();
            tickData.SetTickType(RTType.Futures1MTick);
            return tickData;
        }

        /// <summary>
        /// Reads one integer member of an RTTick_24. The out value is set to
        /// RTFieldValue._RT_NullValue before any check. Every false return, whether from a null
        /// tick, a tick of another class or an unlisted selector such as Contributor, therefore
        /// still leaves a defined value behind.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            // A null tick is rejected before the cast, so the switch below always works on a real
            // RTTick_24.
            if (tickbase == null)
                return false;

            // The as cast yields null rather than throwing when the tick belongs to another class,
            // which turns a mismatched tick into a plain false return.
            RTTick_24 tick = tickbase as RTTick_24;
            if (tick == null)
                return false;

            switch (field)
            {
                // Time is read from m_nTickTime, the member the integer accessors in this file use
                // for the Time selector.
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                // Selectors this tick does not carry, including the text selector Contributor,
                // fall through here and report false instead of raising an error.
                default:
                    return false;
            }

            // A true return means the selector matched and the member was copied into value.
            return true;
        }

        /// <summary>
        /// Text counterpart of the integer getter. Only Contributor is served, and value starts as
        /// an empty string so every failure hands back an empty result.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_24 tick = tickbase as RTTick_24;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Contributor:
                    value = tick.sContributor;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes an integer into the tick in place, with no range check. The six selectors
        /// accepted here are the same ones the integer getter reads, so anything written can be
        /// read back unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_24 tick = tickbase as RTTick_24;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the contributor code. value is dereferenced only on the Contributor path, so a
        /// null value throws there, while a null value with any other selector just returns false.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_24 tick = tickbase as RTTick_24;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Contributor:
                    // Keeps at most the first four characters: "ABCDEF" is stored as "ABCD", "AB"
                    // stays "AB" and an empty string stays empty. Because of the Min, Substring
                    // never runs past the end of the input.
                    int nLen = Math.Min(value.Length, 4);

                    tick.sContributor = value.Substring(0, nLen);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_25 ticks tagged Futures5MTick. It overrides only the string getter and
    /// setter, for the SLID selector stored in sID; integer requests are left to the base TickBox.
    /// </summary>
    internal class TickBox_25 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_25 tickData = new RTTick_25();
            tickData.SetTickType(RTType.Futures5MTick);
            return tickData;
        }

        /// <summary>
        /// Returns the sID text when SLID is asked for; any other selector yields false and an
        /// empty string.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_25 tick = tickbase as RTTick_25;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.SLID:
                    value = tick.sID;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes SLID into sID. As in the other string setters, value is dereferenced only on the
        /// listed path, after the tick checks have passed.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_25 tick = tickbase as RTTick_25;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.SLID:
                    // Clamps to sixteen characters: a 20-character id keeps its first 16, and a
                    // 10-character id is stored whole.
                    int nLen = Math.Min(value.Length, 16);

                    tick.sID = value.Substring(0, nLen);
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_26 ticks tagged IndicatorTaiexTick. Beyond the price, quote and volume
    /// members, it carries previous close and previous total volume as integers, plus a
    /// one-character in/out flag and a symbol id as text.
    /// </summary>
    internal class TickBox_26 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_26 tickData = new RTTick_26();
            tickData.SetTickType(RTType.IndicatorTaiexTick);
            return tickData;
        }

        /// <summary>
        /// Integer reads cover eight selectors: the six shared with TickBox_24 plus PreClose and
        /// PreTotalVolume.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_26 tick = tickbase as RTTick_26;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                case RTField.PreClose:
                    value = tick.lPreClose;
                    break;
                case RTField.PreTotalVolume:
                    value = tick.lPreTotalVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// cInOut is a single character and comes back through ToString as a one-character string.
        /// A blank flag therefore reads as a single space, not as an empty string.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_26 tick = tickbase as RTTick_26;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    value = tick.cInOut.ToString();
                    break;
                case RTField.AlertStockID:
                    value = tick.sSymbolID;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Mirror of the integer getter over the same eight selectors; each value is stored exactly
        /// as given.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_26 tick = tickbase as RTTick_26;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                case RTField.PreClose:
                    tick.lPreClose = value;
                    break;
                case RTField.PreTotalVolume:
                    tick.lPreTotalVolume = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the flag and the symbol id. Both listed paths read value.Length, so value must
        /// be non-null for either of them.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_26 tick = tickbase as RTTick_26;
            if (tick == null)
                return false;

            switch (field)
            {
                // The flag is taken only from a string of exactly one character: "B" stores 'B',
                // while "" or "BS" both store a space, which the getter then returns as " ".
                case RTField.InOut:
                    if (value.Length == 1)
                        tick.cInOut = value[0];
                    else
                        tick.cInOut = ' ';

                    break;
                case RTField.AlertStockID:
                    // The symbol id is held to at most 15 characters. A 20-character or a
                    // 16-character input both store their first 15, since Min yields 16 and the
                    // branch drops one more; a 15-character input gives len 15 and is kept whole.
                    int len = Math.Min(value.Length, 16);

                    if (len == 16)
                        tick.sSymbolID = value.Substring(0, len - 1);
                    else
                        tick.sSymbolID = value.Substring(0, len);

                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_27 ticks tagged FuopSpreadTick. It has no time selector, only price and
    /// broker size as integers and a broker id and a bid/ask type character as text.
    /// </summary>
    internal class TickBox_27 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_27 tickData = new RTTick_27();
            tickData.SetTickType(RTType.FuopSpreadTick);
            return tickData;
        }

        /// <summary>
        /// Time is not among the listed selectors here, so asking for it returns false with the
        /// null value.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_27 tick = tickbase as RTTick_27;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.BrokerSize:
                    value = tick.lBrokerSize;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// cBidAskType is returned through ToString, giving a one-character string that is a space
        /// when the setter stored a blank.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_27 tick = tickbase as RTTick_27;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BrokerID:
                    value = tick.sBrokerID;
                    break;
                case RTField.BidAskType:
                    value = tick.cBidAskType.ToString();
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_27 tick = tickbase as RTTick_27;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.BrokerSize:
                    tick.lBrokerSize = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Stores the broker id or the bid/ask type character. Each of these paths reads
        /// value.Length, so value must be non-null for them.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_27 tick = tickbase as RTTick_27;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BrokerID:
                    // Broker ids are held to at most eleven characters. An input of 12 or more
                    // characters keeps its first 11, because Min gives 12 and the branch trims one
                    // more; an 8-character id is kept whole.
                    int len = Math.Min(value.Length, 12);

                    if (len == 12)
                        tick.sBrokerID = value.Substring(0, len - 1);
                    else
                        tick.sBrokerID = value.Substring(0, len);

                    break;
                case RTField.BidAskType:
                    // Same one-character rule as the in/out flags: exactly one character is stored
                    // as given, and any other length stores a space.
                    if (value.Length == 1)
                        tick.cBidAskType = value[0];
                    else
                        tick.cBidAskType = ' ';

                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_28 ticks tagged OptionsGreeksTick. It exposes time and ten option
    /// measures as plain integers and overrides no string accessor.
    /// </summary>
    internal class TickBox_28 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_28 tickData = new RTTick_28();
            tickData.SetTickType(RTType.OptionsGreeksTick);
            return tickData;
        }

        /// <summary>
        /// Each listed member is copied straight out of the tick; no scaling or conversion happens
        /// here, so values come back exactly as they were stored.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_28 tick = tickbase as RTTick_28;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Delta:
                    value = tick.lDelta;
                    break;
                case RTField.Gamma:
                    value = tick.lGamma;
                    break;
                case RTField.Theta:
                    value = tick.lTheta;
                    break;
                case RTField.Vega:
                    value = tick.lVega;
                    break;
                case RTField.VolatilityImply:
                    value = tick.lVolatilityImply;
                    break;
                case RTField.TheoryPrice:
                    value = tick.lTheoryPrice;
                    break;
                case RTField.RHO:
                    value = tick.lRHO;
                    break;
                case RTField.ProbVolatility:
                    value = tick.lProbVolatility;
                    break;
                case RTField.ProbVolatilityImply:
                    value = tick.lProbVolatilityImply;
                    break;
                case RTField.TimeValue:
                    value = tick.lTimeValue;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes any of the eleven selectors the getter reads. A selector outside that list, such
        /// as Price, is rejected with false and leaves the tick untouched.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_28 tick = tickbase as RTTick_28;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Delta:
                    tick.lDelta = value;
                    break;
                case RTField.Gamma:
                    tick.lGamma = value;
                    break;
                case RTField.Theta:
                    tick.lTheta = value;
                    break;
                case RTField.Vega:
                    tick.lVega = value;
                    break;
                case RTField.VolatilityImply:
                    tick.lVolatilityImply = value;
                    break;
                case RTField.TheoryPrice:
                    tick.lTheoryPrice = value;
                    break;
                case RTField.RHO:
                    tick.lRHO = value;
                    break;
                case RTField.ProbVolatility:
                    tick.lProbVolatility = value;
                    break;
                case RTField.ProbVolatilityImply:
                    tick.lProbVolatilityImply = value;
                    break;
                case RTField.TimeValue:
                    tick.lTimeValue = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_29 ticks tagged OptionsVolaTick, with time and three volatility-related
    /// integers and no text selectors.
    /// </summary>
    internal class TickBox_29 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_29 tickData = new RTTick_29();
            tickData.SetTickType(RTType.OptionsVolaTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_29 tick = tickbase as RTTick_29;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Volatility:
                    value = tick.lVolatility;
                    break;
                case RTField.RatioVol:
                    value = tick.lRatioVol;
                    break;
                // IndexVolatilityImply is served from the member lImplyVola, so here the selector
                // name and the member name differ; the setter uses the same pairing.
                case RTField.IndexVolatilityImply:
                    value = tick.lImplyVola;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_29 tick = tickbase as RTTick_29;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Volatility:
                    tick.lVolatility = value;
                    break;
                case RTField.RatioVol:
                    tick.lRatioVol = value;
                    break;
                case RTField.IndexVolatilityImply:
                    tick.lImplyVola = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_3 ticks tagged TotalBidAskTick, declared public unlike the other boxes
    /// in this file. It exposes time plus bid, ask and Make totals by contract and by size, and bid
    /// and ask totals under the _UpDownLimit suffix, all as integers.
    /// </summary>
    public class TickBox_3 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_3 tickData = new RTTick_3();
            tickData.SetTickType(RTType.TotalBidAskTick);
            return tickData;
        }

        /// <summary>
        /// Reads one of eleven integer selectors. No string override exists in this box, so text
        /// access is not handled here.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_3 tick = tickbase as RTTick_3;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.TotalBidContract:
                    value = tick.lTotalBidContract;
                    break;
                case RTField.TotalBidSize:
                    value = tick.lTotalBidSize;
                    break;
                case RTField.TotalAskContract:
                    value = tick.lTotalAskContract;
                    break;
                case RTField.TotalAskSize:
                    value = tick.lTotalAskSize;
                    break;
                case RTField.TotalMakeContract:
                    value = tick.lTotalMakeContract;
                    break;
                case RTField.TotalMakeSize:
                    value = tick.lTotalMakeSize;
                    break;
                case RTField.TotalBidContract_UpDownLimit:
                    value = tick.lTotalBidContract_UpDownLimit;
                    break;
                case RTField.TotalBidSize_UpDownLimit:
                    value = tick.lTotalBidSize_UpDownLimit;
                    break;
                case RTField.TotalAskContract_UpDownLimit:
                    value = tick.lTotalAskContract_UpDownLimit;
                    break;
                case RTField.TotalAskSize_UpDownLimit:
                    value = tick.lTotalAskSize_UpDownLimit;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the same eleven selectors in place. A repeated write to one selector simply
        /// overwrites the earlier value.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_3 tick = tickbase as RTTick_3;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.TotalBidContract:
                    tick.lTotalBidContract = value;
                    break;
                case RTField.TotalBidSize:
                    tick.lTotalBidSize = value;
                    break;
                case RTField.TotalAskContract:
                    tick.lTotalAskContract = value;
                    break;
                case RTField.TotalAskSize:
                    tick.lTotalAskSize = value;
                    break;
                case RTField.TotalMakeContract:
                    tick.lTotalMakeContract = value;
                    break;
                case RTField.TotalMakeSize:
                    tick.lTotalMakeSize = value;
                    break;
                case RTField.TotalBidContract_UpDownLimit:
                    tick.lTotalBidContract_UpDownLimit = value;
                    break;
                case RTField.TotalBidSize_UpDownLimit:
                    tick.lTotalBidSize_UpDownLimit = value;
                    break;
                case RTField.TotalAskContract_UpDownLimit:
                    tick.lTotalAskContract_UpDownLimit = value;
                    break;
                case RTField.TotalAskSize_UpDownLimit:
                    tick.lTotalAskSize_UpDownLimit = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_30 ticks tagged StockADVTick. The ADVHighCount and ADVLowCount selectors
    /// map to lHighCount and lLowCount, alongside the time.
    /// </summary>
    internal class TickBox_30 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_30 tickData = new RTTick_30();
            tickData.SetTickType(RTType.StockADVTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_30 tick = tickbase as RTTick_30;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.ADVHighCount:
                    value = tick.lHighCount;
                    break;
                case RTField.ADVLowCount:
                    value = tick.lLowCount;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_30 tick = tickbase as RTTick_30;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.ADVHighCount:
                    tick.lHighCount = value;
                    break;
                case RTField.ADVLowCount:
                    tick.lLowCount = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_31 ticks tagged IndicatorWtxTick. It serves a single integer selector,
    /// Price, and no text selectors.
    /// </summary>
    internal class TickBox_31 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_31 tickData = new RTTick_31();
            tickData.SetTickType(RTType.IndicatorWtxTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_31 tick = tickbase as RTTick_31;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Price:
                    value = tick.m_nTickTime;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Writes the one supported selector in place; every other selector returns false without
        /// touching the tick.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_31 tick = tickbase as RTTick_31;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Price:
                    tick.m_nTickTime = value;
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_32 ticks tagged StockOverviewTick. The integer set adds previous close
    /// and StockRS, held in lRS, to the common quote members. The text set is the in/out flag and
    /// symbol id, handled by the same rules as TickBox_26.
    /// </summary>
    internal class TickBox_32 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_32 tickData = new RTTick_32();
            tickData.SetTickType(RTType.StockOverviewTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_32 tick = tickbase as RTTick_32;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                case RTField.PreClose:
                    value = tick.lPreClose;
                    break;
                case RTField.StockRS:
                    value = tick.lRS;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Same two text selectors as TickBox_26; the flag comes back as a one-character string and
        /// the symbol id as stored.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_32 tick = tickbase as RTTick_32;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    value = tick.cInOut.ToString();
                    break;
                case RTField.AlertStockID:
                    value = tick.sSymbolID;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_32 tick = tickbase as RTTick_32;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                case RTField.PreClose:
                    tick.lPreClose = value;
                    break;
                case RTField.StockRS:
                    tick.lRS = value;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the TickBox_26 rules: a one-character flag or else a space, and a symbol id of
        /// at most 15 characters.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_32 tick = tickbase as RTTick_32;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    if (value.Length == 1)
                        tick.cInOut = value[0];
                    else
                        tick.cInOut = ' ';

                    break;
                case RTField.AlertStockID:
                    // With Min at 16 and one more character dropped when the result is exactly 16,
                    // any input of 16 or more characters lands at 15; shorter input is stored as
                    // given.
                    int len = Math.Min(value.Length, 16);

                    if (len == 16)
                        tick.sSymbolID = value.Substring(0, len - 1);
                    else
                        tick.sSymbolID = value.Substring(0, len);

                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_33 ticks tagged StockTickTick. Besides the quote members, it keeps
    /// StockRS and LastIndex as integers and two single-character codes, the in/out flag and the
    /// tick type.
    /// </summary>
    internal class TickBox_33 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_33 tickData = new RTTick_33();
            tickData.SetTickType(RTType.StockTickTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_33 tick = tickbase as RTTick_33;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Bid:
                    value = tick.lBid;
                    break;
                case RTField.Ask:
                    value = tick.lAsk;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.TotalVolume:
                    value = tick.lTotalVolume;
                    break;
                case RTField.StockRS:
                    value = tick.lRS;
                    break;
                case RTField.LastIndex:
                    value = tick.lLastIndex;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Both text selectors return a single character converted with ToString, so each result is
        /// always exactly one character long.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_33 tick = tickbase as RTTick_33;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    value = tick.cInOut.ToString();
                    break;
                // The TickType selector reads the cType character stored in the record, not the
                // RTType that CreateRTTick stamps on the tick.
                case RTField.TickType:
                    value = tick.cType.ToString();
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_33 tick = tickbase as RTTick_33;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Bid:
                    tick.lBid = value;
                    break;
                case RTField.Ask:
                    tick.lAsk = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.TotalVolume:
                    tick.lTotalVolume = value;
                    break;
                case RTField.StockRS:
                    tick.lRS = value;
                    break;
                case RTField.LastIndex:
                    tick.lLastIndex = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_33 tick = tickbase as RTTick_33;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.InOut:
                    if (value.Length == 1)
                        tick.cInOut = value[0];
                    else
                        tick.cInOut = ' ';

                    break;
                // cType follows the same exactly-one-character rule as the flag, so "X1" or an
                // empty string stores a space.
                case RTField.TickType:
                    if (value.Length == 1)
                        tick.cType = value[0];
                    else
                        tick.cType = ' ';

                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_34 ticks tagged BondTickTick, integer-only. Four of its members are
    /// written through a short cast.
    /// </summary>
    internal class TickBox_34 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_34 tickData = new RTTick_34();
            tickData.SetTickType(RTType.BondTickTick);
            return tickData;
        }

        /// <summary>
        /// Reads one of eight integer selectors. IssueType, DealType, IssueDate and FrameType come
        /// back as whatever the setter's short cast left in them.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_34 tick = tickbase as RTTick_34;
            if (tick == null)
                return false;



            switch (field)
            {
                case RTField.Time:
                    value = tick.m_nTickTime;
                    break;
                case RTField.Price:
                    value = tick.lPrice;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.IssueType:
                    value = tick.nIssueType;
                    break;
                case RTField.DealType:
                    value = tick.nDealType;
                    break;
                case RTField.IssueDate:
                    value = tick.nIssueDate;
                    break;
                case RTField.FrameType:
                    value = tick.nFrameType;
                    break;
                case RTField.SerialNumber:
                    value = tick.nSeqNo;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// SerialNumber is stored from the full int, while the type, date and frame selectors pass
        /// through a short cast first.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_34 tick = tickbase as RTTick_34;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Time:
                    tick.m_nTickTime = value;
                    break;
                case RTField.Price:
                    tick.lPrice = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.IssueType:
                    // Values from -32768 to 32767 round-trip exactly. Outside that range the cast
                    // either throws OverflowException in a checked context, or in the default
                    // unchecked one keeps the low 16 bits, so 70000 would become 4464; the same
                    // applies to the three casts below.
                    tick.nIssueType = (short)value;
                    break;
                case RTField.DealType:
                    tick.nDealType = (short)value;
                    break;
                case RTField.IssueDate:
                    tick.nIssueDate = (short)value;
                    break;
                case RTField.FrameType:
                    tick.nFrameType = (short)value;
                    break;
                case RTField.SerialNumber:
                    tick.nSeqNo = value;
                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_35 ticks tagged TradeOfBondTick, with one integer selector, Volume, and
    /// one text selector, ID.
    /// </summary>
    internal class TickBox_35 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_35 tickData = new RTTick_35();
            tickData.SetTickType(RTType.TradeOfBondTick);
            return tickData;
        }

        /// <summary>
        /// Only Volume is served as an integer; Time, Price and the rest return false with the null
        /// value.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_35 tick = tickbase as RTTick_35;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns sID for the ID selector; nothing else is served as text.
        /// </summary>
        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_35 tick = tickbase as RTTick_35;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    value = tick.sID;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_35 tick = tickbase as RTTick_35;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_35 tick = tickbase as RTTick_35;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    // IDs longer than 16 characters are cut to their first 16. Unlike the symbol
                    // id rule, an exactly 16-character ID is kept whole, since there is no extra
                    // trim.
                    int nLen = Math.Min(value.Length, 16);

                    tick.sID = value.Substring(0, nLen);
                    break;
                default:
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_36 ticks tagged StockTradeTick. The integer selectors are BidVolume,
    /// Volume, Value and ValueSize, and ID is the only text selector.
    /// </summary>
    internal class TickBox_36 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_36 tickData = new RTTick_36();
            tickData.SetTickType(RTType.StockTradeTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_36 tick = tickbase as RTTick_36;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BidVolume:
                    value = tick.lBidVolume;
                    break;
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.Value:
                    value = tick.lValue;
                    break;
                case RTField.ValueSize:
                    value = tick.lValueSize;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_36 tick = tickbase as RTTick_36;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    value = tick.sID;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Time and Price are not handled by this box, so reads and writes of them return false.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_36 tick = tickbase as RTTick_36;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.BidVolume:
                    tick.lBidVolume = value;
                    break;
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.Value:
                    tick.lValue = value;
                    break;
                case RTField.ValueSize:
                    tick.lValueSize = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_36 tick = tickbase as RTTick_36;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    // Same 16-character cap as TickBox_35: a 20-character ID keeps its first 16,
                    // and shorter ones are stored whole.
                    int nLen = Math.Min(value.Length, 16);

                    tick.sID = value.Substring(0, nLen);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Accessor for RTTick_37 ticks tagged StockTradeVolumeTick, with Volume and Count as integers
    /// and the ID as text.
    /// </summary>
    internal class TickBox_37 : TickBox
    {
        public override IRTTick CreateRTTick()
        {
            RTTick_37 tickData = new RTTick_37();
            tickData.SetTickType(RTType.StockTradeVolumeTick);
            return tickData;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out int value)
        {
            value = RTFieldValue._RT_NullValue;

            if (tickbase == null)
                return false;

            RTTick_37 tick = tickbase as RTTick_37;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Volume:
                    value = tick.lVolume;
                    break;
                case RTField.Count:
                    value = tick.lCount;
                    break;
                default:
                    return false;
            }

            return true;
        }

        public override bool GetValue(IRTTick tickbase, RTField field, out string value)
        {
            value = "";

            if (tickbase == null)
                return false;

            RTTick_37 tick = tickbase as RTTick_37;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    value = tick.sID;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Writes Volume or Count in place; any other selector returns false and leaves the tick
        /// unchanged.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, int value)
        {
            if (tickbase == null)
                return false;

            RTTick_37 tick = tickbase as RTTick_37;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.Volume:
                    tick.lVolume = value;
                    break;
                case RTField.Count:
                    tick.lCount = value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Stores the ID with a 16-character cap. A null value throws only on the ID path, since
        /// other selectors return false before value is touched.
        /// </summary>
        public override bool SetValue(IRTTick tickbase, RTField field, string value)
        {
            if (tickbase == null)
                return false;

            RTTick_37 tick = tickbase as RTTick_37;
            if (tick == null)
                return false;

            switch (field)
            {
                case RTField.ID:
                    int nLen = Math.Min(value.Length, 16);

                    tick.sID = value.Substring(0, nLen);
                    break;
                default:
                    return false;
            }
            return true;
        }
    }
}

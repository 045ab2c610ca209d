/*
 * Low-level helpers that work on native-layout objects through raw pointers and fixed byte
 * offsets, plus a set of mappings from JT_* codes to Trade* values. Most methods take the object
 * as a pointer argument and read or write its fields directly. Copy, move, attach and detach
 * helpers cover BSTR and VARIANT wrappers, handles and registry keys, and several of the move and
 * detach helpers zero the source fields after taking them. Other helpers cover a heap-allocated
 * character array, a byte string with its size at offset 16, pointer ranges, overflow-checked
 * additions and power-of-two rounding. The mapping functions are pure switches that fall back to a
 * fixed default for unlisted input.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ATL;
using AtlString = ATL.dd;
using AtlCharArray = ATL.rp;
using StdPair = std.hv;
using SymbolAlertCompressedPair = std.abj;
using SymbolAlertAllocatorPair = std.abk;
using SymbolAlertVectorVal = std.abl;
using SymbolAlertVector = std.ack;
using SymbolAlertVectorResult = std.acl;
using StdString = std.dg;
using StdStringVal = std.gk;
using AtlStringRange = std.zu;
using StdStringVector = std.ado;
using StdStringVectorVal = std.adp;
using AtlStringVectorVal = std.adq;
using WStringAllocator = std.hn;
using AtlStringAllocator = std.ho;
using AtlStringCompressedPair = std.aem;
using SymbolAlertConstructTag = std.aen;
using SymbolAlertOther = std.aeo;
using AtlStringConstructTag = std.aep;
using CharTraits = std.io;
using AtlStringSimpleTypes = std.im;
using CharAutoBuffer = msclr.interop.details.ads;
using ClrPlacementNew = v.__clr_placement_new_t;

#pragma warning disable 414

#pragma warning disable 649
#pragma warning disable 169

internal unsafe partial class Module1
{
    internal static uint cwp(CWin32Heap* heap, void* p)
    {
        // Reads the heap handle stored at offset 4 of the heap object and asks HeapSize, with no
        // flags, for the size of block p.
        return HeapSize(*(void**)((nint)heap + 4), 0u, p);
    }

    /// <summary>
    /// Copy assignment for the BSTR wrapper: cwv duplicates the source string, and the copy
    /// replaces the pointer in self.
    /// </summary>
    [SpecialName]
    internal static CComBSTR* cwu(CComBSTR* self, CComBSTR* pSrc)
    {
        char* tmp;
        tmp = cwv(pSrc);
        *(char**)self = tmp;
        // A null result counts as a failure only when the source held a string, because copying a
        // null source legitimately yields null.
        if (*(char**)pSrc != null && tmp == null)
        {
            cwe(-2147024882);
        }
        return self;
    }

    /// <summary>
    /// Duplicates the BSTR by byte length rather than character count, so odd byte counts and
    /// embedded zero characters survive the copy; a null source gives null without allocating.
    /// </summary>
    internal static char* cwv(CComBSTR* self)
    {
        char* ptr;
        ptr = *(char**)self;
        if (ptr == null)
        {
            return null;
        }
        uint num;
        num = SysStringByteLen(ptr);
        return SysAllocStringByteLen((sbyte*)ptr, num);
    }

    /// <summary>
    /// True when the first 4 bytes of the wrapper, its string pointer, are zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool cww(CComBSTR* self)
    {
        return *(int*)self == 0;
    }

    /// <summary>
    /// Copy assignment for the VARIANT wrapper; on failure it leaves self holding the failure code
    /// instead of returning it.
    /// </summary>
    [SpecialName]
    internal static CComVariant* cyd(CComVariant* self, CComVariant* varSrc)
    {
        *(short*)self = 0;
        int num;
        // VariantCopy clears its destination before copying, so the zeroed type tag set just above
        // keeps it from releasing whatever bytes were in self.
        num = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (num >= 0)
        {
            // On failure the type tag is set to 10 and the failure code goes in the value field at
            // offset 8, then the code is passed to cwe.
            return self;
        }
        *(short*)self = 10;
        *(int*)((nint)self + 8) = num;
        cwe(num);
        return self;
    }

    /// <summary>
    /// Unlike cyd and cyf, this variant hands the VariantCopy result back to the caller and touches
    /// nothing else on failure.
    /// </summary>
    internal static int cye(CComVariant* self, tagVARIANT* pSrc)
    {
        int num;
        num = VariantCopy((tagVARIANT*)self, pSrc);
        return num;
    }

    /// <summary>
    /// Same failure handling as cyd, but self keeps whatever type tag it had before the copy.
    /// </summary>
    internal static void cyf(CComVariant* self, tagVARIANT* pSrc)
    {
        int num;
        num = VariantCopy((tagVARIANT*)self, pSrc);
        if (num < 0)
        {
            *(short*)self = 10;
            *(int*)((nint)self + 8) = num;
            cwe(num);
        }
    }

    /// <summary>
    /// Fills the nil string data: the fields at offsets 0, 4 and 8 are zeroed, offset 12 gets 2,
    /// and the two 16-bit slots at offsets 16 and 18 are zeroed so the data ends in a zero
    /// character.
    /// </summary>
    internal static CNilStringData* cyh(CNilStringData* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 12) = 2;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        *(short*)((nint)self + 16) = 0;
        *(short*)((nint)self + 18) = 0;
        return self;
    }

    /// <summary>
    /// Stores the manager pointer in the first field, the slot that cyh zeroed.
    /// </summary>
    internal static void cyi(CNilStringData* self, IAtlStringMgr* pMgr)
    {
        *(IAtlStringMgr**)self = pMgr;
    }

    /// <summary>
    /// The time span is a single 64-bit value, so assignment copies all 8 bytes at once.
    /// </summary>
    [SpecialName]
    internal static CFileTimeSpan* cyj(CFileTimeSpan* self, CFileTimeSpan* ts)
    {
        *(long*)self = *(long*)ts;
        return self;
    }

    /// <summary>
    /// Does no work and reports 0.
    /// </summary>
    internal static int _AfxInitManaged()
    {
        return 0;
    }

    /// <summary>
    /// Assignment only calls fos on the string at offset 20 of self; arSrc is never read.
    /// </summary>
    [SpecialName]
    internal static CArchive* cyk(CArchive* self, CArchive* arSrc)
    {
        fos((AtlString*)((nint)self + 20));
        return self;
    }

    /// <summary>
    /// Assignment leaves self unchanged and ignores dcSrc.
    /// </summary>
    [SpecialName]
    internal static CDumpContext* cyl(CDumpContext* self, CDumpContext* dcSrc)
    {
        return self;
    }

    /// <summary>
    /// Move assignment: the handle is taken from src and src is zeroed, so only self holds it
    /// afterwards.
    /// </summary>
    [SpecialName]
    internal static CHandle* cym(CHandle* self, CHandle* src)
    {
        void* h;
        h = *(void**)src;
        *(int*)src = 0;
        *(void**)self = h;
        return self;
    }

    /// <summary>
    /// Attach: stores h without looking at the previous value.
    /// </summary>
    internal static void cyn(CHandle* self, void* h)
    {
        *(void**)self = h;
    }

    /// <summary>
    /// Detach: returns the held handle and zeroes the slot, leaving the wrapper empty.
    /// </summary>
    internal static void* cyo(CHandle* self)
    {
        void* h;
        h = *(void**)self;
        *(int*)self = 0;
        return h;
    }

    internal static CAtlReleaseManagedClassFactories* cyy(CAtlReleaseManagedClassFactories* self)
    {
        return self;
    }

    /// <summary>
    /// Registers czb with _atexit_m so it runs at process exit.
    /// </summary>
    internal static void cza()
    {
        _atexit_m((delegate*<void>)(&czb));
    }

    /// <summary>
    /// Move assignment for the registry key wrapper: all three fields (key at 0, access mask at 4,
    /// transaction manager at 8) are read from key2 before any of them are cleared.
    /// </summary>
    [SpecialName]
    internal static CRegKey* czc(CRegKey* self, CRegKey* key2)
    {
        HKEY__* m_hKey;
        uint m_REGSAM;
        CAtlTransactionManager* m_spTransactionManager;
        m_REGSAM = (uint)(*(int*)((nint)key2 + 4));
        m_spTransactionManager = *(CAtlTransactionManager**)((nint)key2 + 8);
        m_hKey = *(HKEY__**)key2;
        *(int*)key2 = 0;
        *(int*)((nint)key2 + 4) = 0;
        *(int*)((nint)key2 + 8) = 0;
        *(HKEY__**)self = m_hKey;
        *(int*)((nint)self + 4) = (int)m_REGSAM;
        *(CAtlTransactionManager**)((nint)self + 8) = m_spTransactionManager;
        return self;
    }

    /// <summary>
    /// Detach: returns the key handle and zeroes all three fields, the access mask and transaction
    /// manager included.
    /// </summary>
    internal static HKEY__* czd(CRegKey* self)
    {
        HKEY__* m_hKey;
        m_hKey = *(HKEY__**)self;
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return m_hKey;
    }

    /// <summary>
    /// Attach: stores hKey and resets the access mask and transaction manager to zero, so none of
    /// the previous values are kept.
    /// </summary>
    internal static void cze(CRegKey* self, HKEY__* hKey)
    {
        *(HKEY__**)self = hKey;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
    }

    /// <summary>
    /// Validates the module block before setting it up: a null pointer or a leading size field
    /// other than 44 returns a negative code without writing anything.
    /// </summary>
    internal static int czg(_ATL_WIN_MODULE70* pWinModule)
    {
        if (pWinModule == null)
        {
            return -2147024809;
        }
        if (*(int*)pWinModule != 44)
        {
            return -2147024809;
        }
        *(int*)((nint)pWinModule + 28) = 0;
        return cwh((CComCriticalSection*)((nint)pWinModule + 4));
    }

    /// <summary>
    /// A plain pointer cast; the manager object is used directly as its interface pointer.
    /// </summary>
    internal static IAtlStringMgr* czo(CAtlStringMgr* self)
    {
        return (IAtlStringMgr*)self;
    }

    /// <summary>
    /// Constructing the initializer only runs czj; czu runs the same call without an object.
    /// </summary>
    internal static unsafe CAtlStringMgrStaticInitializer* czs(CAtlStringMgrStaticInitializer* self)
    {
        czj();
        return self;
    }

    internal static unsafe void* czt(CAtlStringMgrStaticInitializer* self)
    {
        return self;
    }

    internal static unsafe void czu()
    {
        czj();
    }

    /// <summary>
    /// Unsigned addition with an overflow check: if the room left above tLeft is less than tRight,
    /// nothing is written and a negative code is returned. Example: tLeft = 4294967290, tRight = 10
    /// leaves room of 5, which is below 10, so it fails.
    /// </summary>
    internal static unsafe int czy(uint* ptResult, uint tLeft, uint tRight)
    {
        if (4294967295u - tLeft < tRight)
        {
            return -2147024362;
        }
        *(int*)ptResult = (int)(tLeft + tRight);
        return 0;
    }

    /// <summary>
    /// Same check and result as czy.
    /// </summary>
    internal static unsafe int czz(uint* ptResult, uint tLeft, uint tRight)
    {
        if (4294967295u - tLeft < tRight)
        {
            return -2147024362;
        }
        *(int*)ptResult = (int)(tLeft + tRight);
        return 0;
    }

    /// <summary>
    /// Signed version of the same check. Example: tLeft = 2147483640, tRight = 8 leaves room of 7,
    /// which is below 8, so it fails; with tRight = 7 the sum 2147483647 is stored and 0 is
    /// returned.
    /// </summary>
    internal static unsafe int daa(int* ptResult, int tLeft, int tRight)
    {
        if (2147483647 - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// Rounds n up to the next multiple of nAlign; the mask trick is correct only when nAlign is a
    /// power of two. Example: n = 13, nAlign = 8 gives (13 + 7) &amp; ~7 = 20 &amp; ~7 = 16.
    /// </summary>
    internal static int dab(int n, uint nAlign)
    {
        return (n + (int)nAlign - 1) & ~((int)nAlign - 1);
    }

    /// <summary>
    /// Tears the array down through dag.
    /// </summary>
    internal static unsafe void dac(AtlCharArray* pThis)
    {
        dag(pThis);
    }

    /// <summary>
    /// Bounds-checked element access: an index below 0 or at or above the count at offset 4 passes
    /// a failure code to cwe and yields null. Otherwise it returns the address of element nIndex in
    /// the buffer, stepping by 2-byte elements.
    /// </summary>
    internal static ushort* daf(AtlCharArray* pThis, int nIndex)
    {
        if (nIndex < 0 || nIndex >= *(int*)((nint)pThis + 4))
        {
            cwe(-2147483637);
            return null;
        }
        return *(ushort**)pThis + nIndex;
    }

    /// <summary>
    /// Frees the buffer when there is one, then zeroes the count at offset 4 and the field at
    /// offset 8; the pointer slot is cleared only when a buffer was freed.
    /// </summary>
    internal static void dag(AtlCharArray* pThis)
    {
        void* ptr;
        ptr = *(void**)pThis;
        if (ptr != null)
        {
            free(ptr);
            *(int*)pThis = 0;
        }
        *(int*)((nint)pThis + 4) = 0;
        *(int*)((nint)pThis + 8) = 0;
    }

    /// <summary>
    /// Element count, the field that daf checks indexes against.
    /// </summary>
    internal static int dah(AtlCharArray* pThis)
    {
        return *(int*)((nint)pThis + 4);
    }

    /// <summary>
    /// Empty state: null buffer and zero in the fields at 4 and 8, the same state dag leaves
    /// behind.
    /// </summary>
    internal static unsafe AtlCharArray* dai(AtlCharArray* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Maps the JT buy/sell code to the trade type of the same name; any value not listed falls
    /// through to FINANCE_BUY, not to a neutral value.
    /// </summary>
    internal static unsafe TradeBuySellType daq(JT_BS bs)
    {
        switch (bs)
        {
            case JT_BS.JT_BS_BUY:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_BUY;
                }
            case JT_BS.JT_BS_CONVERT_STOCK:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_CONVERT_STOCK;
                }
            case JT_BS.JT_BS_COMMON_REPAY:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_COMMON_REPAY;
                }
            case JT_BS.JT_BS_FINANCE_BUY:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_FINANCE_BUY;
                }
            case JT_BS.JT_BS_MARGIN_REPAY:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_MARGIN_REPAY;
                }
            case JT_BS.JT_BS_SECURITIES_REPAY:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_SECURITIES_REPAY;
                }
            case JT_BS.JT_BS_SELL:
                {
                    return TradeBuySellType.XSZC_TRADE_BUYSELL_SELL;
                }
        }
        return TradeBuySellType.XSZC_TRADE_BUYSELL_FINANCE_BUY;
    }

    /// <summary>
    /// Maps each JT order type to the trade order type of the same name; an unlisted value becomes
    /// LIMIT.
    /// </summary>
    internal static unsafe TradeOrderType dar(JT_OT ot)
    {
        switch (ot)
        {
            case JT_OT.JT_OT_LIMIT:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_LIMIT;
                }
            case JT_OT.JT_OT_MARKET:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_MARKET;
                }
            case JT_OT.JT_OT_STOP:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_STOP;
                }
            case JT_OT.JT_OT_STOP_LIMIT:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_STOP_LIMIT;
                }
            case JT_OT.JT_OT_STOP_MARKET:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_STOP_MARKET;
                }
            case JT_OT.JT_OT_TRAILING_STOP:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_TRAILING_STOP;
                }
            case JT_OT.JT_OT_TRAILING_STOP_LIMIT:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_TRAILING_STOP_LIMIT;
                }
            case JT_OT.JT_OT_TRAILING_STOP_MARKET:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_TRAILING_STOP_MARKET;
                }
            case JT_OT.JT_OT_MARKET_ON_CLOSE:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_MARKET_ON_CLOSE;
                }
            case JT_OT.JT_OT_LIMIT_ON_CLOSE:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_LIMIT_ON_CLOSE;
                }
            case JT_OT.JT_OT_EXERCISE:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_EXERCISE;
                }
            case JT_OT.JT_OT_REVERSE_EXERCISE:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_REVERSE_EXERCISE;
                }
            case JT_OT.JT_OT_BEST_5_OR_CANCEL:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_BEST_5_OR_CANCEL;
                }
            case JT_OT.JT_OT_BEST5_TO_LIMIT:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_BEST5_TO_LIMIT;
                }
            case JT_OT.JT_OT_BEST1_TO_LIMIT:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_BEST1_TO_LIMIT;
                }
            case JT_OT.JT_OT_BEST_OR_CANCEL:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_BEST_OR_CANCEL;
                }
            case JT_OT.JT_OT_ALL_OR_CANCEL:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_ALL_OR_CANCEL;
                }
            default:
                {
                    return TradeOrderType.XSZC_TRADE_ORDERTYPE_LIMIT;
                }
        }
    }

    /// <summary>
    /// Maps JT price types one to one; an unlisted value becomes FIX.
    /// </summary>
    internal static unsafe TradePriceType das(JT_PT pt)
    {
        switch (pt)
        {
            case JT_PT.JT_PT_FIX:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_FIX;
                }
            case JT_PT.JT_PT_MKT:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_MKT;
                }
            case JT_PT.JT_PT_MARKETPRICE_OPTIMAL_PRICE:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_MARKETPRICE_OPTIMAL_PRICE;
                }
            case JT_PT.JT_PT_MARKETPRICE_LAST_ONE:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_MARKETPRICE_LAST_ONE;
                }
            case JT_PT.JT_PT_MARKETPRICE_SELF_BEST_A_B:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_MARKETPRICE_SELF_BEST_A_B;
                }
            case JT_PT.JT_PT_MARKETPRICE_OPPOSITE_BEST_A_B:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_MARKETPRICE_OPPOSITE_BEST_A_B;
                }
            case JT_PT.JT_PT_MARKETPRICE_CLOSE:
                {
                    return TradePriceType.XSZC_TRADE_PRICETYPE_MARKETPRICE_CLOSE;
                }
        }
        return TradePriceType.XSZC_TRADE_PRICETYPE_FIX;
    }

    /// <summary>
    /// Maps the numeric operation code to an order state; only the 17 listed codes are recognized,
    /// and any other number becomes NOUSE.
    /// </summary>
    internal static unsafe TradeOrderState dat(int nOPCode)
    {
        switch (nOPCode)
        {
            case 11:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_REJECTED;
                }
            case 12:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_PUT_THROUGH;
                }
            case 13:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_CAN_CAN;
                }
            case 21:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_PART_SUCC_CANCEL;
                }
            case 22:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_PART_SUCC;
                }
            case 23:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_REPORTED;
                }
            case 31:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_MARKET_REJECTED;
                }
            case 32:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_REPORTING;
                }
            case 40:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_USER_REJECTED;
                }
            case 41:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_REPORTED_CANCEL;
                }
            case 61:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_FILLED;
                }
            case 62:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_QUEQED;
                }
            case 63:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_PART_CANCEL;
                }
            case 70:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_USER_CANCELED;
                }
            case 71:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_UNREPORTED;
                }
            case 72:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_WAIT_REPORTING;
                }
            case 73:
                {
                    return TradeOrderState.XSZC_TRADE_ORDERSTATE_REPORTED_UNDEAL;
                }
        }
        return TradeOrderState.XSZC_TRADE_ORDERSTATE_NOUSE;
    }

    /// <summary>
    /// FOK and IOC map across; every other condition becomes NONE.
    /// </summary>
    internal static unsafe TradeCondition dau(JT_COND cond)
    {
        return cond switch
        {
            JT_COND.JT_COND_FOK => TradeCondition.XSZC_TRADE_CON_FOK,
            JT_COND.JT_COND_IOC => TradeCondition.XSZC_TRADE_CON_IOC,
            _ => TradeCondition.XSZC_TRADE_CON_NONE,
        };
    }

    /// <summary>
    /// Maps the five offset kinds one to one; anything else becomes NOUSE.
    /// </summary>
    internal static unsafe TradeOffset dav(JT_OFFSET offset)
    {
        switch (offset)
        {
            case JT_OFFSET.JT_OFFSET_OPEN:
                {
                    return TradeOffset.XSZC_TRADE_OFFSET_OPEN;
                }
            case JT_OFFSET.JT_OFFSET_CLOSE_YESTERDAY:
                {
                    return TradeOffset.XSZC_TRADE_OFFSET_CLOSE_YESTERDAY;
                }
            case JT_OFFSET.JT_OFFSET_CLOSE:
                {
                    return TradeOffset.XSZC_TRADE_OFFSET_CLOSE;
                }
            case JT_OFFSET.JT_OFFSET_CLOSETODAY:
                {
                    return TradeOffset.XSZC_TRADE_OFFSET_CLOSETODAY;
                }
            case JT_OFFSET.JT_OFFSET_FORCECLOSE:
                {
                    return TradeOffset.XSZC_TRADE_OFFSET_FORCECLOSE;
                }
        }
        return TradeOffset.XSZC_TRADE_OFFSET_NOUSE;
    }

    /// <summary>
    /// Maps the eight deal kinds one to one; anything else becomes NONE.
    /// </summary>
    internal static unsafe TradeDealType daw(JT_DEAL deal)
    {
        switch (deal)
        {
            case JT_DEAL.JT_DEAL_FULL:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_FULL;
                }
            case JT_DEAL.JT_DEAL_PART:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_PART;
                }
            case JT_DEAL.JT_DEAL_FULL_CANCEL:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_FULL_CANCEL;
                }
            case JT_DEAL.JT_DEAL_ADVANCE_CANCEL:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_ADVANCE_CANCEL;
                }
            case JT_DEAL.JT_DEAL_PART_CANCEL:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_PART_CANCEL;
                }
            case JT_DEAL.JT_DEAL_INVALID_DEAL:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_INVALID_DEAL;
                }
            case JT_DEAL.JT_DEAL_INVALID_CANCEL:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_INVALID_CANCEL;
                }
            case JT_DEAL.JT_DEAL_INVALID:
                {
                    return TradeDealType.XSZC_TRADE_DEALTYPE_INVALID;
                }
        }
        return TradeDealType.XSZC_TRADE_DEALTYPE_NONE;
    }

    /// <summary>
    /// Maps the integer login status: 1 logged in, 0 logging in, -1 failed, -2 disconnected, -3
    /// disabled, 2 logged out; any other number becomes Unkown.
    /// </summary>
    internal static unsafe TradeAccountLoginStatus dax(int accStatus)
    {
        switch (accStatus)
        {
            case 1:
                {
                    return TradeAccountLoginStatus.XSZC_TRADE_ACCSTATUS_LOGINED;
                }
            case 0:
                {
                    return TradeAccountLoginStatus.XSZC_TRADE_ACCSTATUS_LOGINING;
                }
            case -1:
                {
                    return TradeAccountLoginStatus.XSZC_TRADE_ACCSTATUS_LOGIN_FAILED;
                }
            case -2:
                {
                    return TradeAccountLoginStatus.XSZC_TRADE_ACCSTATUS_DISCONNECTED;
                }
            case -3:
                {
                    return TradeAccountLoginStatus.XSZC_TRADE_ACCSTATUS_DISABLED;
                }
            case 2:
                {
                    return TradeAccountLoginStatus.XSZC_TRADE_ACCSTATUS_LOGOUT;
                }
            default:
                {
                    return TradeAccountLoginStatus.Unkown;
                }
        }
    }

    /// <summary>
    /// Matches the placement form of new below; it has no memory to release, so it does nothing.
    /// </summary>
    internal unsafe static void delete(void* ptr, void* place, ClrPlacementNew tag)
    {
    }

    /// <summary>
    /// Placement new: returns the caller's storage unchanged and ignores size, so the caller must
    /// supply a block that is large enough.
    /// </summary>
    internal static void* @new(uint size, void* _Where, ClrPlacementNew tag)
    {
        return _Where;
    }

    /// <summary>
    /// Assignment copies the two 32-bit fields as they are.
    /// </summary>
    [SpecialName]
    internal static unsafe StdPair* ddn(StdPair* self, StdPair* other)
    {
        *(int*)self = *(int*)other;
        *(int*)((nint)self + 4) = *(int*)((nint)other + 4);
        return self;
    }

    internal static unsafe XQSensorTriggerItem* ddo(XQSensorTriggerItem* self)
    {
        return self;
    }

    internal static unsafe void ddp(XQSensorTriggerItem* self)
    {
    }

    /// <summary>
    /// Zeroes both pointer-sized fields, giving an empty pair.
    /// </summary>
    internal static unsafe SymbolAlertCompressedPair* ddx(SymbolAlertCompressedPair* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    internal static unsafe SymbolAlertAllocatorPair* ddy(SymbolAlertAllocatorPair* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        return self;
    }

    /// <summary>
    /// Destroys the value by passing it to fot as a string.
    /// </summary>
    internal static unsafe void dea(SymbolAlertVectorVal* self)
    {
        fot((AtlString*)self);
    }

    /// <summary>
    /// Returns the first stored pointer; deq and fth work with the second one at offset 4.
    /// </summary>
    internal static unsafe XQSymbolAlertCenterDataItem* deg(SymbolAlertCompressedPair* self)
    {
        return *(XQSymbolAlertCenterDataItem**)self;
    }

    /// <summary>
    /// Forwards unchanged to dfd.
    /// </summary>
    internal static unsafe SymbolAlertVectorResult* deh(SymbolAlertVector* _Pr, StdString* _First, StdString* _Last)
    {
        return dfd(_Pr, _First, _Last);
    }

    /// <summary>
    /// Stores the first and last pointers of the range at offsets 0 and 4; dfs and dfr read them
    /// back, and dfq counts the elements between them.
    /// </summary>
    internal static unsafe AtlStringRange* dei(AtlStringRange* self, AtlString* _First_arg, AtlString* _Last_arg)
    {
        *(AtlString**)self = _First_arg;
        *(AtlString**)((nint)self + 4) = _Last_arg;
        return self;
    }

    /// <summary>
    /// Address of the character at offset _Off within the buffer from cpl; nothing here checks _Off
    /// against the size at offset 16, so the caller must keep it in range.
    /// </summary>
    internal static unsafe sbyte* dej(StdString* self, uint _Off)
    {
        return (sbyte*)((nint)cpl((StdStringVal*)self) + (int)_Off);
    }

    internal static unsafe void dek(SymbolAlertVector* self)
    {
        dfv(self);
    }

    /// <summary>
    /// Zeroes all three pointer fields, giving an empty vector.
    /// </summary>
    internal static unsafe SymbolAlertVector* del(SymbolAlertVector* self)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Copy construction: self starts empty, then dfg copies the source elements between its first
    /// pointer and the pointer at offset 4.
    /// </summary>
    [SpecialName]
    internal static unsafe StdStringVector* dem(StdStringVector* self, StdStringVector* _Right)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        StdStringVector* last;
        last = (StdStringVector*)((nint)_Right + 4);
        // The element count is the byte distance divided by 24, the element size here. Example:
        // pointers 72 bytes apart give 3 elements.
        dfg(self, (uint)((*(int*)last - *(int*)_Right) / 24), (StdString**)_Right, (StdString**)last);
        return self;
    }

    internal static unsafe void den(StdStringVectorVal* self)
    {
        dfz(self);
    }

    internal static unsafe AtlStringVectorVal* dep(AtlStringVectorVal* self)
    {
        return self;
    }

    /// <summary>
    /// Calls cnw on the pointer at offset 4 when it is set; a null pointer does nothing.
    /// </summary>
    internal static unsafe void deq(SymbolAlertCompressedPair* self)
    {
        XQSymbolAlertCenterDataItem* mypfirst;
        mypfirst = *(XQSymbolAlertCenterDataItem**)((nint)self + 4);
        if (mypfirst != null)
        {
            cnw(mypfirst);
        }
    }

    /// <summary>
    /// Move: copies both fields from _Right, then zeroes _Right so only self holds them.
    /// </summary>
    internal static unsafe SymbolAlertCompressedPair* fth(SymbolAlertCompressedPair* self, SymbolAlertCompressedPair* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
        return self;
    }

    internal static unsafe void des(WStringAllocator* self)
    {
    }

    internal static unsafe void det(AtlStringAllocator* self)
    {
    }

    /// <summary>
    /// Resizes the string to _New_size. Growing goes through dgg with the number of extra
    /// characters and the fill character _Ch; shrinking or keeping the size stores the new size at
    /// offset 16 and writes a zero terminator at that position.
    /// </summary>
    internal static unsafe void dev(StdString* self, uint _New_size, sbyte _Ch)
    {
        uint myres;
        myres = (uint)(*(int*)((nint)self + 16));
        if (_New_size > myres)
        {
            // Example: a size of 3 and a requested size of 5 asks dgg for 2 more copies of _Ch.
            dgg(self, _New_size - myres, _Ch);
            return;
        }
        *(int*)((nint)self + 16) = (int)_New_size;
        *(sbyte*)((nint)cpl((StdStringVal*)self) + (int)_New_size) = 0;
    }

    /// <summary>
    /// Current length, the value kept at offset 16 that dev updates.
    /// </summary>
    internal static unsafe uint dew(StdString* self)
    {
        return (uint)(*(int*)((nint)self + 16));
    }

    /// <summary>
    /// Assigns from a zero-terminated byte string: the loop finds its length, and ctq takes the
    /// pointer and that count. Example: "abc" moves p 3 bytes, so the count is 3; an empty string
    /// skips the loop and gives 0.
    /// </summary>
    internal static unsafe StdString* dex(StdString* self, sbyte* _Ptr)
    {
        int _Count;
        sbyte* p;
        p = _Ptr;
        if (*_Ptr != 0)
        {
            do
            {
                p = (sbyte*)((nint)p + 1);
            } while (*p != 0);
        }
        _Count = (int)((nint)p - (nint)_Ptr);
        return ctq(self, _Ptr, (uint)_Count);
    }

    /// <summary>
    /// String assignment: returns at once when the two objects are the same, so crq does not run on
    /// the source before crt copies from it.
    /// </summary>
    internal static unsafe StdString* dex(StdString* self, StdString* _Right)
    {
        if (self == _Right)
        {
            return self;
        }
        crq(self);
        crt(self, _Right);
        return self;
    }

    /// <summary>
    /// Release: hands the buffer pointer to the caller and clears the slot, so dfa on this buffer
    /// afterwards passes a null pointer to fov.
    /// </summary>
    internal static unsafe sbyte* dey(CharAutoBuffer* self)
    {
        sbyte* myptr;
        myptr = *(sbyte**)self;
        *(int*)self = 0;
        return myptr;
    }

    internal static unsafe sbyte* dez(CharAutoBuffer* self)
    {
        return *(sbyte**)self;
    }

    /// <summary>
    /// Passes the held buffer to fov; the slot keeps its old value.
    /// </summary>
    internal static unsafe void dfa(CharAutoBuffer* self)
    {
        fov(*(sbyte**)self);
    }

    /// <summary>
    /// Stores the buffer returned by fpg for _size bytes.
    /// </summary>
    internal static unsafe CharAutoBuffer* dfb(CharAutoBuffer* self, uint _size)
    {
        *(sbyte**)self = fpg(_size);
        return self;
    }

    internal static unsafe StdString* dfc(StdString* _Right)
    {
        return _Right;
    }

    /// <summary>
    /// When the pointer at offset 4 differs from the one at offset 8, dgn handles the insertion;
    /// when they are equal, dgo receives the offset-4 pointer converted to an int.
    /// </summary>
    internal static unsafe SymbolAlertVectorResult* dfd(SymbolAlertVector* pair, StdString* _First, StdString* _Last)
    {
        XQSymbolAlertCenterDataItem* mylast;
        mylast = *(XQSymbolAlertCenterDataItem**)((nint)pair + 4);
        if (mylast != *(XQSymbolAlertCenterDataItem**)((nint)pair + 8))
        {
            return dgn(pair, _First, _Last);
        }
        int _Ind;
        _Ind = (int)mylast;
        return dgo(pair, _Ind, _First, _Last);
    }

    /// <summary>
    /// The tag argument only picks this overload; all three fields start at zero.
    /// </summary>
    internal static unsafe AtlStringCompressedPair* dfe(AtlStringCompressedPair* self, std._Zero_then_variadic_args_t tag)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    /// <summary>
    /// Zeroes the three fields and does not read _Val1; dfh below does the same.
    /// </summary>
    internal static unsafe SymbolAlertConstructTag* dff(SymbolAlertConstructTag* self, std._One_then_variadic_args_t tag, SymbolAlertOther* _Val1)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe AtlStringConstructTag* dfh(AtlStringConstructTag* self, std._One_then_variadic_args_t tag, AtlStringVectorVal* _Val1)
    {
        *(int*)self = 0;
        *(int*)((nint)self + 4) = 0;
        *(int*)((nint)self + 8) = 0;
        return self;
    }

    internal static unsafe SymbolAlertCompressedPair* dfj(SymbolAlertCompressedPair* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Move: same transfer as fth, with nothing returned.
    /// </summary>
    internal static unsafe void dfk(SymbolAlertAllocatorPair* self, SymbolAlertAllocatorPair* _Right)
    {
        *(int*)self = *(int*)_Right;
        *(int*)((nint)self + 4) = *(int*)((nint)_Right + 4);
        *(int*)_Right = 0;
        *(int*)((nint)_Right + 4) = 0;
    }

    internal static unsafe CharTraits* dfm(CharTraits* _Arg)
    {
        return _Arg;
    }

    internal static unsafe StdString* dfo(StdString* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Takes no action for these types.
    /// </summary>
    internal static unsafe void dfp(AtlStringSimpleTypes* _Left, AtlStringSimpleTypes* _Right)
    {
    }

    /// <summary>
    /// Element count of the range: byte distance shifted right by 2, which assumes 4-byte elements.
    /// Example: first 0x1000 and last 0x100C give 12 &gt;&gt; 2 = 3.
    /// </summary>
    internal static unsafe uint dfq(AtlStringRange* self)
    {
        return (uint)((*(int*)((nint)self + 4) - *(int*)self) >> 2);
    }

    internal static unsafe AtlString* dfr(AtlStringRange* self)
    {
        return *(AtlString**)((nint)self + 4);
    }

    internal static unsafe AtlString* dfs(AtlStringRange* self)
    {
        return *(AtlString**)self;
    }

    /// <summary>
    /// Same cleanup as deq: cnw runs on the pointer at offset 4 only when it is not null.
    /// </summary>
    internal static unsafe void dft(SymbolAlertAllocatorPair* self)
    {
        XQSymbolAlertCenterDataItem* mylast;
        mylast = *(XQSymbolAlertCenterDataItem**)((nint)self + 4);
        if (mylast != null)
        {
            cnw(mylast);
        }
    }

    /// <summary>
    /// Returns the first stored pointer, as deg does for the other pair type.
    /// </summary>
    internal static unsafe XQSymbolAlertCenterDataItem* dfu(SymbolAlertAllocatorPair* self)
    {
        return *(XQSymbolAlertCenterDataItem**)self;
    }
}

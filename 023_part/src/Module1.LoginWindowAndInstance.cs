/*
 * Provides method bodies for native classes as static functions on Module1. Each function takes
 * the object as a raw self pointer and reaches its fields by fixed byte offsets, so every offset
 * must match the native layout. The HTML-external and login-window callbacks mostly return fixed
 * values. The instance code keeps an active flag at offset 408: bxw clears it after removing
 * notifications, and byi checks it. The shared counter Module1.arp decides when DJTradeFini runs.
 * Small holder types keep a 32-bit value in their first four bytes; for qp and qq that value is a
 * GCHandle that must be allocated before it is set or read, and freed last.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ATL;
using ZentaVio;


internal partial class Module1
{
    #region CHtmlExternal

    /// <summary>
    /// Each handler in this region returns without reading its arguments or writing through its out
    /// pointers, so strRet and pbExist keep whatever the caller put there; the int and bool results
    /// are always 0 or false.
    /// </summary>
    unsafe internal static void bqq(CHtmlExternal* self, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void bqr(CHtmlExternal* self, dt* strID, dt* strType, dt* strParam, dt* strRet) { }
    unsafe internal static void bqs(CHtmlExternal* self, dt* strUiType, dt* strState) { }
    unsafe internal static void bqt(CHtmlExternal* self, dt* strUrl) { }
    unsafe internal static void bqu(CHtmlExternal* self, dt* strSymbolID) { }
    unsafe internal static void bqv(CHtmlExternal* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bqw(CHtmlExternal* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void bqx(CHtmlExternal* self, dt* strPath, int* pbExist) { }
    unsafe internal static void bqy(CHtmlExternal* self, dt* strTitle, dt* strSrcUrl, dt* strCommand, int* pbExist) { }
    unsafe internal static void bqz(CHtmlExternal* self) { }
    unsafe internal static int bra(CHtmlExternal* self, dt* strIDs) { return 0; }
    unsafe internal static int brb(CHtmlExternal* self, dt* strIDs, dt* strTickIDs) { return 0; }
    unsafe internal static void brc(CHtmlExternal* self) { }
    unsafe internal static void brd(CHtmlExternal* self, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int bre(CHtmlExternal* self, dt* strIDs, dt* strFieldIDs, dt* strRet) { return 0; }
    unsafe internal static int brf(CHtmlExternal* self, dt* strID, dt* strFieldIDs, dt* strTick, dt* strRet) { return 0; }
    unsafe internal static void brg(CHtmlExternal* self, dt* strGroupID) { }
    unsafe internal static void brh(CHtmlExternal* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bri(CHtmlExternal* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void brj(CHtmlExternal* self, dt* strType, dt* strRet) { }
    unsafe internal static void brk(CHtmlExternal* self, dt* strType, dt* strRet) { }
    unsafe internal static void brl(CHtmlExternal* self, dt* strAccount, dt* strRet) { }
    unsafe internal static void brm(CHtmlExternal* self, dt* strIDs) { }
    unsafe internal static void brn(CHtmlExternal* self, dt* strParam) { }
    unsafe internal static void bro(CHtmlExternal* self, dt* strParam, dt* strContent) { }
    unsafe internal static void brp(CHtmlExternal* self, dt* strParam, dt* strContent) { }
    unsafe internal static void brr(CHtmlExternal* self, dt* strXml) { }
    unsafe internal static void brs(CHtmlExternal* self, dt* strParams) { }
    unsafe internal static void brt(CHtmlExternal* self, dt* strMenuItemID) { }
    unsafe internal static void bru(CHtmlExternal* self, dt* strID, dt* strRet) { }
    unsafe internal static void brv(CHtmlExternal* self, dt* strID) { }
    unsafe internal static int brw(CHtmlExternal* self, dt* strJSON) { return 0; }
    unsafe internal static int brx(CHtmlExternal* self, dt* strJSON) { return 0; }
    unsafe internal static void bry(CHtmlExternal* self) { }
    unsafe internal static void brz(CHtmlExternal* self, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int bsa(CHtmlExternal* self, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static int bsb(CHtmlExternal* self, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static void bsc(CHtmlExternal* self, dt* strID, dt* strContent) { }
    unsafe internal static void bsd(CHtmlExternal* self, dt* strID, dt* strContent) { }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bse(CHtmlExternal* self, dt* strTitle, dt* strExt, dt* strDesc, dt* strFileName) { return false; }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bsf(CHtmlExternal* self, dt* strFileName, dt* strData) { return false; }
    unsafe internal static void bsg(CHtmlExternal* self, dt* strAction) { }
    unsafe internal static void bsh(CHtmlExternal* self, dt* strRet) { }
    unsafe internal static int bsi(CHtmlExternal* self, dt* strUrl, dt* strJason, int bCache) { return 0; }
    unsafe internal static int bsj(CHtmlExternal* self, dt* strUrl, dt* strJason, int bCache, dt* strRet) { return 0; }
    unsafe internal static int bsk(CHtmlExternal* self, dt* strType, dt* strDataKey, dt* strJason, int bCache) { return 0; }
    unsafe internal static int bsl(CHtmlExternal* self, dt* strType, dt* strDataKey, dt* strJason, int bCache, dt* strRet) { return 0; }
    unsafe internal static int bsm(CHtmlExternal* self, dt* strActionType, dt* strJason, dt* strRet) { return 0; }
    unsafe internal static void bsn(CHtmlExternal* self) { }
    unsafe internal static int bso(CHtmlExternal* self) { return 0; }

    #endregion// CHtmlExternal

    #region CIBLoginWnd

    unsafe internal static void bsq(CIBLoginWnd* self, dt* strUrl, dt* strTitle) { }
    unsafe internal static void bsr(CIBLoginWnd* self, dt* strUrl, dt* strTitle, dt* strParam) { }
    unsafe internal static void bss(CIBLoginWnd* self, dt* strArea, dt* strSymbolID, dt* strMode) { }
    unsafe internal static void bst(CIBLoginWnd* self, dt* strList1, dt* strList2, dt* strList3, dt* strSymbolID) { }
    unsafe internal static void bsu(CIBLoginWnd* self, dt* strSymbolID, sbyte cParam) { }
    unsafe internal static void bsv(CIBLoginWnd* self, dt* strSymbolID, sbyte cParam) { }
    unsafe internal static void bsw(CIBLoginWnd* self, dt* strList, dt* strGroup) { }
    unsafe internal static void bsx(CIBLoginWnd* self, dt* strInput) { }
    unsafe internal static void bsy(CIBLoginWnd* self, dt* strData1, dt* strData2, dt* strData3) { }
    unsafe internal static void bsz(CIBLoginWnd* self, int nData, dt* strData) { }
    unsafe internal static void bta(CIBLoginWnd* self, dt* strPrevSymbolID, dt* strNextSymbolID) { }
    unsafe internal static void btb(CIBLoginWnd* self, dt* strData) { }
    unsafe internal static void btc(CIBLoginWnd* self, int nProgress, int nProgressMax) { }
    unsafe internal static void btd(CIBLoginWnd* self, sbyte* lpszURL, uint nFlags, sbyte* lpszTargetFrameName, CByteArray* baPostedData, sbyte* lpszHeaders, int* pbCancel) { }
    unsafe internal static void bte(CIBLoginWnd* self, int* pbActiveWS) { }
    unsafe internal static void btf(CIBLoginWnd* self, dt* strSymbolID) { }
    unsafe internal static void btg(CIBLoginWnd* self, dt* strTag, dt* strData) { }
    unsafe internal static void bth(CIBLoginWnd* self, dt* strTag, dt* strData) { }
    unsafe internal static void bti(CIBLoginWnd* self, dt* strLog) { }
    unsafe internal static void btj(CIBLoginWnd* self, dt* strID, dt* strType, dt* strParam, dt* strData) { }
    unsafe internal static void btk(CIBLoginWnd* self, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void btl(CIBLoginWnd* self, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void btm(CIBLoginWnd* self, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void btn(CIBLoginWnd* self, dt* strID, dt* strType, dt* strParam, dt* strRet) { }
    unsafe internal static void bto(CIBLoginWnd* self, dt* strUiType, dt* strState) { }
    unsafe internal static void btp(CIBLoginWnd* self, dt* strUrl) { }
    unsafe internal static void btq(CIBLoginWnd* self, dt* strSymbolID) { }
    unsafe internal static void btr(CIBLoginWnd* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bts(CIBLoginWnd* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void btt(CIBLoginWnd* self, dt* strPath, int* pbExist) { }
    unsafe internal static void btu(CIBLoginWnd* self, dt* strTitle, dt* strSrcUrl, dt* strCommand, int* pbExist) { }
    unsafe internal static void btv(CIBLoginWnd* self) { }
    unsafe internal static int btw(CIBLoginWnd* self, dt* strIDs) { return 0; }
    unsafe internal static int btx(CIBLoginWnd* self, dt* strIDs, dt* strTickIDs) { return 0; }
    unsafe internal static void bty(CIBLoginWnd* self) { }
    unsafe internal static void btz(CIBLoginWnd* self, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int bua(CIBLoginWnd* self, dt* strIDs, dt* strFieldIDs, dt* strRet) { return 0; }
    unsafe internal static int bub(CIBLoginWnd* self, dt* strID, dt* strFieldIDs, dt* strTick, dt* strRet) { return 0; }
    unsafe internal static void buc(CIBLoginWnd* self, dt* strGroupID) { }
    unsafe internal static void bud(CIBLoginWnd* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bue(CIBLoginWnd* self, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void buf(CIBLoginWnd* self, dt* strType, dt* strRet) { }
    unsafe internal static void bug(CIBLoginWnd* self, dt* strType, dt* strRet) { }
    unsafe internal static void buh(CIBLoginWnd* self, dt* strAccount, dt* strRet) { }
    unsafe internal static void bui(CIBLoginWnd* self, dt* strIDs) { }
    unsafe internal static void buj(CIBLoginWnd* self, dt* strParam) { }
    unsafe internal static void buk(CIBLoginWnd* self, dt* strParam, dt* strContent) { }
    unsafe internal static void bul(CIBLoginWnd* self, dt* strParam, dt* strContent) { }
    unsafe internal static void bun(CIBLoginWnd* self, dt* strXml) { }
    unsafe internal static void buo(CIBLoginWnd* self, dt* strParams) { }
    unsafe internal static void bup(CIBLoginWnd* self, dt* strMenuItemID) { }
    unsafe internal static void buq(CIBLoginWnd* self, dt* strID, dt* strRet) { }
    unsafe internal static void bur(CIBLoginWnd* self, dt* strID) { }
    unsafe internal static int bus(CIBLoginWnd* self, dt* strJSON) { return 0; }
    unsafe internal static int but(CIBLoginWnd* self, dt* strJSON) { return 0; }
    unsafe internal static void buu(CIBLoginWnd* self) { }
    unsafe internal static void buv(CIBLoginWnd* self, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int buw(CIBLoginWnd* self, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static int bux(CIBLoginWnd* self, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static void buy(CIBLoginWnd* self, dt* strID, dt* strContent) { }
    unsafe internal static void buz(CIBLoginWnd* self, dt* strID, dt* strContent) { }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bva(CIBLoginWnd* self, dt* strTitle, dt* strExt, dt* strDesc, dt* strFileName) { return false; }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bvb(CIBLoginWnd* self, dt* strFileName, dt* strData) { return false; }
    unsafe internal static void bvc(CIBLoginWnd* self, dt* strAction) { }
    unsafe internal static void bvd(CIBLoginWnd* self, dt* strRet) { }
    /// <summary>
    /// These four return 1 for any input, including null pointers, and leave strRet untouched,
    /// while the matching CHtmlExternal handlers bsi to bsl return 0.
    /// </summary>
    unsafe internal static int bve(CIBLoginWnd* self, dt* strUrl, dt* strJason, int bCache) { return 1; }
    unsafe internal static int bvf(CIBLoginWnd* self, dt* strUrl, dt* strJason, int bCache, dt* strRet) { return 1; }
    unsafe internal static int bvg(CIBLoginWnd* self, dt* strType, dt* strDataKey, dt* strJason, int bCache) { return 1; }
    unsafe internal static int bvh(CIBLoginWnd* self, dt* strType, dt* strDataKey, dt* strJason, int bCache, dt* strRet) { return 1; }
    unsafe internal static int bvi(CIBLoginWnd* self) { return 0; }
    /// <summary>
    /// Hands the dt field at byte offset 144 of the window, together with the caller's URL, to ctt.
    /// </summary>
    unsafe internal static void bvj(CIBLoginWnd* self, dt* strUrl) { ctt((dt*)(((byte*)self) + 144), strUrl); }
    /// <summary>
    /// Returns whatever bvm yields, without reading self.
    /// </summary>
    unsafe internal static AFX_MSGMAP* bvl(CIBLoginWnd* self) { return bvm(); }
    /// <summary>
    /// Stores the parent dialog at offset 132 and the instance at offset 136, but only when both
    /// are non-null. If either is null, nothing is written, the earlier values stay and false is
    /// returned. Example: (dlg, null) leaves both offsets unchanged and returns false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bvr(CIBLoginWnd* self, CIBLoginDlg* pParentDlg, CInstanceImpl* pInstanceImpl)
    {
        if (pParentDlg != null && pInstanceImpl != null)
        {
            *(CIBLoginDlg**)(((byte*)self) + 132) = pParentDlg;
            *(CInstanceImpl**)(((byte*)self) + 136) = pInstanceImpl;
            return true;
        }
        return false;
    }

    #endregion // CIBLoginWnd

    #region ActionEventParam

    /// <summary>
    /// Runs ctd on the dt at the start of the object and returns the same pointer so the call can
    /// be chained. bvx later runs ctj on that same address, and bvw and bvy do the same pair for
    /// AdaptorEventBase.
    /// </summary>
    unsafe internal static ActionEventParam* bvv (ActionEventParam* self) { ctd((dt*)self); return self; }

    #endregion // ActionEventParam

    #region AdaptorEventBase

    unsafe internal static AdaptorEventBase* bvw (AdaptorEventBase* self) { ctd((dt*)self); return self; }

    #endregion // AdaptorEventBase

    #region ActionEventParam

    unsafe internal static void bvx(ActionEventParam* self) { ctj((dt*)self); }

    #endregion // ActionEventParam

    #region AdaptorEventBase

    unsafe internal static void bvy(AdaptorEventBase* self) { ctj((dt*)self); }

    #endregion // AdaptorEventBase

    #region CIBLoginWnd

    unsafe internal static void bwe(CIBLoginWnd* self, int bBringWindowToTop) { }
    unsafe internal static void bwf(CIBLoginWnd* self, CDC* pDC) { }

    #endregion // CIBLoginWnd

    #region CWnd

    /// <summary>
    /// Reads the window handle from byte offset 32 and passes it with lpRect to Win32 ValidateRect,
    /// which removes that rectangle from the window's update region. bwj reads the same handle
    /// field.
    /// </summary>
    unsafe internal static void bwi (CWnd* self, tagRECT* lpRect) { ValidateRect(*(HWND__**)(((byte*)self) + 32), lpRect); }
    /// <summary>
    /// The handle returned by GetParent is passed to cvz, and cvz's result is what the caller
    /// receives.
    /// </summary>
    unsafe internal static CWnd* bwj (CWnd* self) { return cvz(GetParent(*(HWND__**)(((byte*)self) + 32))); }

    #endregion // CWnd

    #region Global Functions

    internal static int _AfxInitManaged() { return 0; }
    unsafe internal static void delete(void* memory, void* place, __clr_placement_new_t tag) { }
    /// <summary>
    /// The placement form returns _Where unchanged, so construction happens in memory the caller
    /// already holds. The matching delete does nothing, so no memory is released here.
    /// </summary>
    unsafe internal static void* @new(uint __unnamed000, void* _Where, __clr_placement_new_t __unnamed002) { return _Where; }

    #endregion // Global Functions

    #region CTradeSetting

    /// <summary>
    /// Passes the address of the en field at offset 16 to cth and returns its result. The
    /// CTradeAccount accessors below follow the same pattern for offsets 4, 8, 12, 16, 36 and 44.
    /// </summary>
    unsafe internal static sbyte* bwk (CTradeSetting* self) { return cth((en*)(((byte*)self) + 16)); }

    #endregion // CTradeSetting

    #region CTradeAccount

    unsafe internal static sbyte* bwl (CTradeAccount* self) { return cth((en*)(((byte*)self) + 4)); }
    unsafe internal static sbyte* bwm (CTradeAccount* self) { return cth((en*)(((byte*)self) + 8)); }
    unsafe internal static sbyte* bwn (CTradeAccount* self) { return cth((en*)(((byte*)self) + 12)); }
    unsafe internal static sbyte* bwo (CTradeAccount* self) { return cth((en*)(((byte*)self) + 16)); }
    /// <summary>
    /// The int accessors read offsets 28, 32 and 40 directly, without going through cth.
    /// </summary>
    unsafe internal static int bwp (CTradeAccount* self) { return *(int*)(((byte*)self) + 28); }
    unsafe internal static int bwq (CTradeAccount* self) { return *(int*)(((byte*)self) + 32); }
    unsafe internal static sbyte* bwr (CTradeAccount* self) { return cth((en*)(((byte*)self) + 36)); }
    unsafe internal static int bws (CTradeAccount* self) { return *(int*)(((byte*)self) + 40); }
    unsafe internal static sbyte* bwt (CTradeAccount* self) { return cth((en*)(((byte*)self) + 44)); }

    #endregion // CTradeAccount

    #region CInstanceImpl

    unsafe internal static int bwv (CInstanceImpl* self, HWND__* hWndParent) { return 1; }
    /// <summary>
    /// Returns the address of a byte area inside the instance (offset 136 here, 8 and 264 in the
    /// next two), not a copy. The pointer is valid only while the instance lives, and writes
    /// through it change the instance.
    /// </summary>
    unsafe internal static sbyte* bww (CInstanceImpl* self) { return (sbyte*)(((byte*)self) + 136); }
    unsafe internal static sbyte* bwx (CInstanceImpl* self) { return (sbyte*)(((byte*)self) + 8); }
    unsafe internal static sbyte* bwy (CInstanceImpl* self) { return (sbyte*)(((byte*)self) + 264); }
    unsafe internal static int bwz (CInstanceImpl* self, sbyte* lpszAccountID, int nAccType, sbyte* lpszJsonParam, dt* strResult) { return 0; }

    #endregion // CInstanceImpl

    #region CXmlDoc

    /// <summary>
    /// Reads the pointer stored at offset 4 and casts it to IXMLDOMElement*, with no null check and
    /// no AddRef call.
    /// </summary>
    unsafe internal static IXMLDOMElement* bxa (CXmlDoc* self) { return (IXMLDOMElement*)(*(CXmlDoc**)(((byte*)self) + 4)); }

    #endregion // CXmlDoc

    #region CInstanceImpl

    unsafe internal static int bxm (CInstanceImpl* self) { return 1; }
    /// <summary>
    /// The qp slot embedded at offset 596 holds a GCHandle. Logout runs only when that handle's
    /// target is non-null. The handle itself must already exist, because FromIntPtr on a zero slot
    /// throws.
    /// </summary>
    unsafe internal static void bxp (CInstanceImpl* self)
    {
        CInstanceImpl* CInstanceImpl_ptr = (CInstanceImpl*)(((byte*)self) + 596);
        if (cab((qp*)CInstanceImpl_ptr) != null)
            caa((qp*)CInstanceImpl_ptr).Logout();
    }

    #endregion // CInstanceImpl

    #region LoginStatusEventParam

    /// <summary>
    /// Works like bvv but on the dt at offset 4 of the event parameter. bxt pairs with it by
    /// running ctj on that same offset.
    /// </summary>
    unsafe internal static LoginStatusEventParam* bxs(LoginStatusEventParam* self) { ctd((dt*)(((byte*)self) + 4)); return self; }

    #endregion // LoginStatusEventParam

    #region LoginStatusEventParam

    unsafe internal static void bxt(LoginStatusEventParam* self) { ctj((dt*)(((byte*)self) + 4)); }

    #endregion // LoginStatusEventParam

    #region CInstanceImpl

    /// <summary>
    /// Tears down notification registration once, using the int at offset 408 as the active flag.
    /// When the flag is set, the notify interface embedded at offset 4 is removed and Module1.arp
    /// is lowered. DJTradeFini runs when arp was already at or below 0, or reaches 0 after the
    /// decrement. Example: arp 2 becomes 1 with no Fini; arp 1 becomes 0 and Fini runs; arp 0 stays
    /// 0 and Fini runs. The flag is cleared in every case, so a second call does nothing.
    /// </summary>
    unsafe internal static void bxw(CInstanceImpl* self)
    {
        if (*(int*)(((byte*)self) + 408) != 0)
        {
            DJTradeRemoveNotify((IDJTradeNotify*)(((byte*)self) + 4));
            // Because of the short-circuit, arp is decremented only when it starts positive, so it
            // never drops below 0 here.
            if (Module1.arp <= 0 || --Module1.arp <= 0) { DJTradeFini(); }
        }
        *(int*)(((byte*)self) + 408) = 0;
    }

    #endregion // CInstanceImpl

    #region qk

    /// <summary>
    /// Zeroes the stored pointer in the first four bytes and returns the same object. The overload
    /// taking an int does the same, then raises a COM error through _com_issue_error when that
    /// argument is non-zero.
    /// </summary>
    unsafe internal static qk* bxy (qk* self) { *(int*)self = 0; return self; }

    #endregion // qk

    #region CInstanceImpl

    /// <summary>
    /// Passes the int at offset 424 to con and returns its result.
    /// </summary>
    unsafe internal static sbyte* byh(CInstanceImpl* self) { return con(*(int*)(((byte*)self) + 424)); }
    /// <summary>
    /// Returns 1 only when the flag at offset 408 is set and the int at offset 412 is non-zero.
    /// With the flag clear, as after bxw, it returns 0 whatever offset 412 holds.
    /// </summary>
    unsafe internal static int byi(CInstanceImpl* self)
    {
        if (*(int*)(((byte*)self) + 408) != 0)
            return *(int*)(((byte*)self) + 412) != 0 ? 1 : 0;
        return 0;
    }
    /// <summary>
    /// These instance queries return fixed values (1, null, 1) and leave ppszOutput and pAccount
    /// untouched.
    /// </summary>
    unsafe internal static int byk (CInstanceImpl* self, sbyte* lpszAccountID, int nInfoKey, sbyte* lpszParam, sbyte** ppszOutput) { return 1; }
    unsafe internal static sbyte* byr (CInstanceImpl* self) { return null; }
    unsafe internal static int byt(CInstanceImpl* self, XTP_ACCOUNT* pAccount) { return 1; }
    unsafe internal static void byu (CInstanceImpl* self, sbyte* szAccountID) { }
    /// <summary>
    /// Hands the dt field at offset 536 of the instance, together with the caption, to ctt.
    /// </summary>
    unsafe internal static void byz (CInstanceImpl* self, sbyte* sCaption) { ctt((dt*)(((byte*)self) + 536), sCaption); }

    #endregion // CInstanceImpl

    #region CBrokerInfoData

    /// <summary>
    /// Always runs bzg. The 16 bytes are freed only when bit 0 of flags is set. The pointer is
    /// returned in both cases.
    /// </summary>
    unsafe internal static void* bzf (CBrokerInfoData* self, uint flags) { bzg(self); if ((flags & 1) != 0u) delete(self, (uint)16); return self; }

    #endregion // CBrokerInfoData

    #region CInstanceImpl

    /// <summary>
    /// Reads the int stored at offset 548 directly.
    /// </summary>
    unsafe internal static int bzh(CInstanceImpl* self) { return *(int*)(((byte*)self) + 548); }
    /// <summary>
    /// A non-zero argument raises a COM error through _com_issue_error with a fixed code before
    /// anything is read. Otherwise it returns true when the stored pointer in the first four bytes
    /// is zero. bzq and bzr apply the same test to qk, with bzq taking its arguments in reverse
    /// order.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bzl(qm* self, int @null) { if (@null != 0) _com_issue_error(-2147467261); return (*(int*)self == 0) ? true : false; }
    /// <summary>
    /// Returns the stored pointer as IXMLDOMNodeList* when it is non-zero. For zero it raises the
    /// COM error, and the trailing null return is reached only if _com_issue_error returns. bzs
    /// does the same for qk, while bzu skips the check and hands back zero as null.
    /// </summary>
    unsafe internal static IXMLDOMNodeList* bzm(qm* self) { uint m = (uint)*(int*)self; if (m != 0) return (IXMLDOMNodeList*)m; _com_issue_error(-2147467261); return null; }
    
    #endregion // CInstanceImpl

    #region qm

    /// <summary>
    /// The slot is cleared before the argument is checked, so it is zero even when a non-zero
    /// argument then raises the COM error.
    /// </summary>
    unsafe internal static qm* bzp(qm* self, int @null) { *(int*)self = 0; if (@null != 0) _com_issue_error(-2147467261); return self; }

    #endregion // qm

    #region qk

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bzq(int @null, qk* _This) { if (@null != 0) _com_issue_error(-2147467261); return (*(int*)_This == 0) ? true : false; }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bzr(qk* self, int @null) { if (@null != 0) _com_issue_error(-2147467261); return (*(int*)self == 0) ? true : false; }
    unsafe internal static IXMLDOMNode* bzs(qk* self) { uint m = (uint)*(int*)self; if (m != 0) return (IXMLDOMNode*)m; _com_issue_error(-2147467261); return null; }
    unsafe internal static IXMLDOMNode* bzu(qk* self) { return (IXMLDOMNode*)*(int*)self; }
    unsafe internal static qk* bxy (qk* self, int @null) { *(int*)self = 0; if (@null != 0) _com_issue_error(-2147467261); return self; }

    #endregion // qk

    #region qn

    /// <summary>
    /// Detaches the stored pointer: it returns the pointer and zeroes the slot, so the caller now
    /// holds it. A later bzy on this holder passes null to cts. Example: a slot holding 0x1000
    /// returns 0x1000 and becomes 0.
    /// </summary>
    unsafe internal static sbyte* bzw(msclr.interop.details.qn* self) { int i = *(int*)self; *(int*)self = 0; return (sbyte*)i; }
    /// <summary>
    /// Reads the stored pointer without clearing it, so it stays with the holder.
    /// </summary>
    unsafe internal static sbyte* bzx(msclr.interop.details.qn* self) { return (sbyte*)*(int*)self; }
    /// <summary>
    /// Passes whatever pointer the slot currently holds to cts, which is null after bzw has
    /// detached it.
    /// </summary>
    unsafe internal static void bzy(msclr.interop.details.qn* self) { cts(*(sbyte**)self); }
    /// <summary>
    /// Stores the result of cxa(_size) in the slot as a 32-bit int, like the other holders here.
    /// </summary>
    unsafe internal static msclr.interop.details.qn* bzz(msclr.interop.details.qn* self, uint _size) { *(int*)self = (int)cxa(_size); return self; }

    #endregion // qn

    #region qp

    /// <summary>
    /// The qp slot holds a GCHandle value as a 32-bit int. caa and cab both rebuild the handle with
    /// FromIntPtr and return its target cast to TalteVelAgent, which is null while no target is
    /// set. A zero slot, before cae or after cad, makes FromIntPtr throw.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CyreLia.TalteVelAgent caa(qp* self) => (CyreLia.TalteVelAgent)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)self)).Target;

    [System.Security.SecuritySafeCritical]
    unsafe internal static CyreLia.TalteVelAgent cab(qp* self) => (CyreLia.TalteVelAgent)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)self)).Target;
    
    /// <summary>
    /// Changes the target of the existing handle without allocating one. The slot value stays the
    /// same, so cae must have run first.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qp* cac(qp* self, CyreLia.TalteVelAgent t) { System.IntPtr i = new System.IntPtr(*(int*)self); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Target = t; return self; }
    
    /// <summary>
    /// Frees the handle and zeroes the slot. Afterwards the getters would call FromIntPtr on zero,
    /// which throws, until cae allocates again.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void cad(qp* self) { System.IntPtr i = new System.IntPtr(*(int*)self); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Free(); *(int*)self = 0; }
    
    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores its value in the slot. This is the
    /// first step in the order: allocate (cae), set (cac), read (caa/cab), free (cad).
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qp* cae(qp* self) { System.IntPtr p = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null); *(int*)self = (int)p.ToPointer(); return self; }

    #endregion // qp

    #region qq

    /// <summary>
    /// The qq functions mirror the qp ones for ManagedWrapper targets, in the same order: caj
    /// allocates, cah sets, caf and cag read, and cai frees.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static IBManageHelper.ManagedWrapper caf(qq* self) => (IBManageHelper.ManagedWrapper)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)self)).Target;

    [System.Security.SecuritySafeCritical]
    unsafe internal static IBManageHelper.ManagedWrapper cag(qq* self) => (IBManageHelper.ManagedWrapper)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)self)).Target;
    
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qq* cah(qq* self, IBManageHelper.ManagedWrapper t) { System.IntPtr i = new System.IntPtr(*(int*)self); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Target = t; return self; }
    
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void cai(qq* self) { System.IntPtr i = new System.IntPtr(*(int*)self); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Free(); *(int*)self = 0; }
    
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qq* caj(qq* self) { System.IntPtr p = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null); *(int*)self = (int)p.ToPointer(); return self; }

    #endregion // qq

    #region jp

    /// <summary>
    /// Reads the element count stored at offset 8. The element block pointer sits at offset 4, with
    /// four bytes per entry.
    /// </summary>
    unsafe internal static int can(jp* self) { return *(int*)(((byte*)self) + 8); }
    /// <summary>
    /// Passes 0 and -1 to caw, the same call cas makes with a count read from an archive.
    /// </summary>
    unsafe internal static void cao (jp* self) { caw(self, 0, -1); }
    /// <summary>
    /// Checks nIndex against the count at offset 8 and returns the address of that slot, base +
    /// nIndex*4. Example: with count 3 and base 0x2000, index 2 gives 0x2008, while index 3 or -1
    /// calls AfxThrowInvalidArgException.
    /// </summary>
    unsafe internal static CBrokerInfoData** cap (jp* self, int nIndex) { if ((nIndex >= 0) && (nIndex < *(int*)(((byte*)self) + 8))) return (CBrokerInfoData**)((nIndex * 4) + *(int*)(((byte*)self) + 4)); AfxThrowInvalidArgException(); return null; }
    /// <summary>
    /// Serializes the pointer array: the count comes first, then the raw element block via cay. Bit
    /// 0 of the int at offset 24 of the archive chooses the branch. When the bit is clear, the
    /// count at offset 8 goes to cwk. When it is set, a count comes from cwj and caw resizes the
    /// array to it.
    /// </summary>
    unsafe internal static void cas(jp* self, CArchive* ar)
    {
        if ((*(int*)(((byte*)ar) + 24) & 1) == 0)
            cwk(ar, (uint)*(int*)(((byte*)self) + 8));
        else
        {
            uint n = cwj(ar);
            caw(self, (int)n, -1);
        }
        // The block pointer and count are read only here, after any resize, so the set-bit branch
        // fills the newly sized block.
        cay(ar, *(CBrokerInfoData***)(((byte*)self) + 4), *(int*)(((byte*)self) + 8));
    }

    #endregion // jp

    #region std.thread

    /// <summary>
    /// Hands _Fx to cba and returns self for chaining.
    /// </summary>
    unsafe internal static std.thread* cat(std.thread* self, am.__l2.ql* _Fx) { cba(self, _Fx); return self; }

    #endregion // std.thread

    #region CInstanceImpl

    /// <summary>
    /// Moves nCount four-byte element pointers between the archive and pElements in chunks, in the
    /// direction chosen by bit 0 of the int at offset 24. A null pElements is accepted only with
    /// nCount 0, which moves nothing.
    /// </summary>
    unsafe internal static void cay(CArchive* ar, CBrokerInfoData** pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null)) AfxThrowInvalidArgException();
        if ((*(int*)(((byte*)ar) + 24) & 1) == 0)
        {
            uint nElementsLeft = (uint)nCount;
            CBrokerInfoData** pElementsLoop = pElements;
            uint nElementsThisTime;
            if (nCount != 0)
            {
                do
                {
                    // Caps a chunk at 536870911 elements so its byte size, at most 2147483644,
                    // still fits a positive int for the pointer step. Example: nCount 3 gives a
                    // single 12-byte chunk.
                    if (nElementsLeft >= 536870911u)
                        nElementsThisTime = 536870911u;
                    else
                        nElementsThisTime = nElementsLeft;
                    cwi(ar, (void*)pElementsLoop, nElementsThisTime * 4);
                    nElementsLeft -= nElementsThisTime;
                    pElementsLoop = (CBrokerInfoData**)(((int)(nElementsThisTime * 4)) + ((byte*)pElementsLoop));
                } while (nElementsLeft > 0);
            }
        }
        else
        {
            uint nElementsLeft = (uint)nCount;
            CBrokerInfoData** pElementsLoop = pElements;
            uint nElementsThisTime;
            uint n;
            if (nCount != 0)
            {
                do
                {
                    if (nElementsLeft >= 536870911u)
                        nElementsThisTime = 536870911u;
                    else
                        nElementsThisTime = nElementsLeft;
                    n = nElementsThisTime * 4;
                    // If cwh returns fewer bytes than asked, an archive exception with code 3 is
                    // thrown and the loop stops, leaving earlier chunks already filled.
                    if (cwh(ar, pElementsLoop, n) != n)
                    {
                        AfxThrowArchiveException(3, null);
                        return;
                    }
                    nElementsLeft -= nElementsThisTime;
                    pElementsLoop = (CBrokerInfoData**)(((int)(nElementsThisTime * 4)) + ((byte*)pElementsLoop));
                } while (nElementsLeft > 0);
            }
        }
    }

    #endregion // CInstanceImpl

    #region __l2.ql

    unsafe internal static am.__l2.ql* caz (am.__l2.ql* _Arg) { return _Arg; }

    #endregion // __l2.ql

    #region std.qr

    /// <summary>
    /// Returns the held pointer and nulls the slot, so a later cbd on this holder does nothing.
    /// </summary>
    unsafe internal static std.qs* cbb(std.qr* self) { std.qs* _Ptr = *(std.qs**)self; *((std.qs**)self) = null; return _Ptr; }
    unsafe internal static std.qs* cbc(std.qr* self) { return *(std.qs**)self; }
    /// <summary>
    /// When the slot is non-null, runs byf on the pointee and then deletes its 20 bytes.
    /// </summary>
    unsafe internal static void cbd(std.qr* self) { std.qs* p; std.qs* _Ptr2 = *(std.qs**)self; if (_Ptr2 != null) { p = _Ptr2; byf((am.__l2.ql*)p); delete(p, 20u); } }

    #endregion // std.qr

    #region std.qt

    /// <summary>
    /// Reinterprets the same address as std.qu* without reading memory.
    /// </summary>
    unsafe internal static std.qu* cbe(std.qt* self) { return (std.qu*)self; }

    #endregion // std.qt
}

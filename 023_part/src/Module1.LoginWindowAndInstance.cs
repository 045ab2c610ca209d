using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ATL;
using ZentaVio;


internal partial class Module1
{
    #region CHtmlExternal

    unsafe internal static void bqq(CHtmlExternal* b, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void bqr(CHtmlExternal* b, dt* strID, dt* strType, dt* strParam, dt* strRet) { }
    unsafe internal static void bqs(CHtmlExternal* b, dt* strUiType, dt* strState) { }
    unsafe internal static void bqt(CHtmlExternal* b, dt* strUrl) { }
    unsafe internal static void bqu(CHtmlExternal* b, dt* strSymbolID) { }
    unsafe internal static void bqv(CHtmlExternal* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bqw(CHtmlExternal* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void bqx(CHtmlExternal* b, dt* strPath, int* pbExist) { }
    unsafe internal static void bqy(CHtmlExternal* b, dt* strTitle, dt* strSrcUrl, dt* strCommand, int* pbExist) { }
    unsafe internal static void bqz(CHtmlExternal* b) { }
    unsafe internal static int bra(CHtmlExternal* b, dt* strIDs) { return 0; }
    unsafe internal static int brb(CHtmlExternal* b, dt* strIDs, dt* strTickIDs) { return 0; }
    unsafe internal static void brc(CHtmlExternal* b) { }
    unsafe internal static void brd(CHtmlExternal* b, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int bre(CHtmlExternal* b, dt* strIDs, dt* strFieldIDs, dt* strRet) { return 0; }
    unsafe internal static int brf(CHtmlExternal* b, dt* strID, dt* strFieldIDs, dt* strTick, dt* strRet) { return 0; }
    unsafe internal static void brg(CHtmlExternal* b, dt* strGroupID) { }
    unsafe internal static void brh(CHtmlExternal* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bri(CHtmlExternal* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void brj(CHtmlExternal* b, dt* strType, dt* strRet) { }
    unsafe internal static void brk(CHtmlExternal* b, dt* strType, dt* strRet) { }
    unsafe internal static void brl(CHtmlExternal* b, dt* strAccount, dt* strRet) { }
    unsafe internal static void brm(CHtmlExternal* b, dt* strIDs) { }
    unsafe internal static void brn(CHtmlExternal* b, dt* strParam) { }
    unsafe internal static void bro(CHtmlExternal* b, dt* strParam, dt* strContent) { }
    unsafe internal static void brp(CHtmlExternal* b, dt* strParam, dt* strContent) { }
    unsafe internal static void brr(CHtmlExternal* b, dt* strXml) { }
    unsafe internal static void brs(CHtmlExternal* b, dt* strParams) { }
    unsafe internal static void brt(CHtmlExternal* b, dt* strMenuItemID) { }
    unsafe internal static void bru(CHtmlExternal* b, dt* strID, dt* strRet) { }
    unsafe internal static void brv(CHtmlExternal* b, dt* strID) { }
    unsafe internal static int brw(CHtmlExternal* b, dt* strJSON) { return 0; }
    unsafe internal static int brx(CHtmlExternal* b, dt* strJSON) { return 0; }
    unsafe internal static void bry(CHtmlExternal* b) { }
    unsafe internal static void brz(CHtmlExternal* b, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int bsa(CHtmlExternal* b, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static int bsb(CHtmlExternal* b, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static void bsc(CHtmlExternal* b, dt* strID, dt* strContent) { }
    unsafe internal static void bsd(CHtmlExternal* b, dt* strID, dt* strContent) { }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bse(CHtmlExternal* b, dt* strTitle, dt* strExt, dt* strDesc, dt* strFileName) { return false; }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bsf(CHtmlExternal* b, dt* strFileName, dt* strData) { return false; }
    unsafe internal static void bsg(CHtmlExternal* b, dt* strAction) { }
    unsafe internal static void bsh(CHtmlExternal* b, dt* strRet) { }
    unsafe internal static int bsi(CHtmlExternal* b, dt* strUrl, dt* strJason, int bCache) { return 0; }
    unsafe internal static int bsj(CHtmlExternal* b, dt* strUrl, dt* strJason, int bCache, dt* strRet) { return 0; }
    unsafe internal static int bsk(CHtmlExternal* b, dt* strType, dt* strDataKey, dt* strJason, int bCache) { return 0; }
    unsafe internal static int bsl(CHtmlExternal* b, dt* strType, dt* strDataKey, dt* strJason, int bCache, dt* strRet) { return 0; }
    unsafe internal static int bsm(CHtmlExternal* b, dt* strActionType, dt* strJason, dt* strRet) { return 0; }
    unsafe internal static void bsn(CHtmlExternal* b) { }
    unsafe internal static int bso(CHtmlExternal* b) { return 0; }

    #endregion// CHtmlExternal

    #region CIBLoginWnd

    unsafe internal static void bsq(CIBLoginWnd* b, dt* strUrl, dt* strTitle) { }
    unsafe internal static void bsr(CIBLoginWnd* b, dt* strUrl, dt* strTitle, dt* strParam) { }
    unsafe internal static void bss(CIBLoginWnd* b, dt* strArea, dt* strSymbolID, dt* strMode) { }
    unsafe internal static void bst(CIBLoginWnd* b, dt* strList1, dt* strList2, dt* strList3, dt* strSymbolID) { }
    unsafe internal static void bsu(CIBLoginWnd* b, dt* strSymbolID, sbyte cParam) { }
    unsafe internal static void bsv(CIBLoginWnd* b, dt* strSymbolID, sbyte cParam) { }
    unsafe internal static void bsw(CIBLoginWnd* b, dt* strList, dt* strGroup) { }
    unsafe internal static void bsx(CIBLoginWnd* b, dt* strInput) { }
    unsafe internal static void bsy(CIBLoginWnd* b, dt* strData1, dt* strData2, dt* strData3) { }
    unsafe internal static void bsz(CIBLoginWnd* b, int nData, dt* strData) { }
    unsafe internal static void bta(CIBLoginWnd* b, dt* strPrevSymbolID, dt* strNextSymbolID) { }
    unsafe internal static void btb(CIBLoginWnd* b, dt* strData) { }
    unsafe internal static void btc(CIBLoginWnd* b, int nProgress, int nProgressMax) { }
    unsafe internal static void btd(CIBLoginWnd* b, sbyte* lpszURL, uint nFlags, sbyte* lpszTargetFrameName, CByteArray* baPostedData, sbyte* lpszHeaders, int* pbCancel) { }
    unsafe internal static void bte(CIBLoginWnd* b, int* pbActiveWS) { }
    unsafe internal static void btf(CIBLoginWnd* b, dt* strSymbolID) { }
    unsafe internal static void btg(CIBLoginWnd* b, dt* strTag, dt* strData) { }
    unsafe internal static void bth(CIBLoginWnd* b, dt* strTag, dt* strData) { }
    unsafe internal static void bti(CIBLoginWnd* b, dt* strLog) { }
    unsafe internal static void btj(CIBLoginWnd* b, dt* strID, dt* strType, dt* strParam, dt* strData) { }
    unsafe internal static void btk(CIBLoginWnd* b, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void btl(CIBLoginWnd* b, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void btm(CIBLoginWnd* b, dt* strID, dt* strType, dt* strParam) { }
    unsafe internal static void btn(CIBLoginWnd* b, dt* strID, dt* strType, dt* strParam, dt* strRet) { }
    unsafe internal static void bto(CIBLoginWnd* b, dt* strUiType, dt* strState) { }
    unsafe internal static void btp(CIBLoginWnd* b, dt* strUrl) { }
    unsafe internal static void btq(CIBLoginWnd* b, dt* strSymbolID) { }
    unsafe internal static void btr(CIBLoginWnd* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bts(CIBLoginWnd* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void btt(CIBLoginWnd* b, dt* strPath, int* pbExist) { }
    unsafe internal static void btu(CIBLoginWnd* b, dt* strTitle, dt* strSrcUrl, dt* strCommand, int* pbExist) { }
    unsafe internal static void btv(CIBLoginWnd* b) { }
    unsafe internal static int btw(CIBLoginWnd* b, dt* strIDs) { return 0; }
    unsafe internal static int btx(CIBLoginWnd* b, dt* strIDs, dt* strTickIDs) { return 0; }
    unsafe internal static void bty(CIBLoginWnd* b) { }
    unsafe internal static void btz(CIBLoginWnd* b, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int bua(CIBLoginWnd* b, dt* strIDs, dt* strFieldIDs, dt* strRet) { return 0; }
    unsafe internal static int bub(CIBLoginWnd* b, dt* strID, dt* strFieldIDs, dt* strTick, dt* strRet) { return 0; }
    unsafe internal static void buc(CIBLoginWnd* b, dt* strGroupID) { }
    unsafe internal static void bud(CIBLoginWnd* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort) { }
    unsafe internal static void bue(CIBLoginWnd* b, dt* strTimeSpan, dt* strBaseLine, dt* strSort, dt* strRet) { }
    unsafe internal static void buf(CIBLoginWnd* b, dt* strType, dt* strRet) { }
    unsafe internal static void bug(CIBLoginWnd* b, dt* strType, dt* strRet) { }
    unsafe internal static void buh(CIBLoginWnd* b, dt* strAccount, dt* strRet) { }
    unsafe internal static void bui(CIBLoginWnd* b, dt* strIDs) { }
    unsafe internal static void buj(CIBLoginWnd* b, dt* strParam) { }
    unsafe internal static void buk(CIBLoginWnd* b, dt* strParam, dt* strContent) { }
    unsafe internal static void bul(CIBLoginWnd* b, dt* strParam, dt* strContent) { }
    unsafe internal static void bun(CIBLoginWnd* b, dt* strXml) { }
    unsafe internal static void buo(CIBLoginWnd* b, dt* strParams) { }
    unsafe internal static void bup(CIBLoginWnd* b, dt* strMenuItemID) { }
    unsafe internal static void buq(CIBLoginWnd* b, dt* strID, dt* strRet) { }
    unsafe internal static void bur(CIBLoginWnd* b, dt* strID) { }
    unsafe internal static int bus(CIBLoginWnd* b, dt* strJSON) { return 0; }
    unsafe internal static int but(CIBLoginWnd* b, dt* strJSON) { return 0; }
    unsafe internal static void buu(CIBLoginWnd* b) { }
    unsafe internal static void buv(CIBLoginWnd* b, dt* strIDs, dt* strTickIDs) { }
    unsafe internal static int buw(CIBLoginWnd* b, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static int bux(CIBLoginWnd* b, dt* strJSON, dt* strRet) { return 0; }
    unsafe internal static void buy(CIBLoginWnd* b, dt* strID, dt* strContent) { }
    unsafe internal static void buz(CIBLoginWnd* b, dt* strID, dt* strContent) { }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bva(CIBLoginWnd* b, dt* strTitle, dt* strExt, dt* strDesc, dt* strFileName) { return false; }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bvb(CIBLoginWnd* b, dt* strFileName, dt* strData) { return false; }
    unsafe internal static void bvc(CIBLoginWnd* b, dt* strAction) { }
    unsafe internal static void bvd(CIBLoginWnd* b, dt* strRet) { }
    /// <summary>
    /// Unlike the matching CHtmlExternal hooks, these four always return 1 and do not read their
    /// arguments.
    /// </summary>
    unsafe internal static int bve(CIBLoginWnd* b, dt* strUrl, dt* strJason, int bCache) { return 1; }
    unsafe internal static int bvf(CIBLoginWnd* b, dt* strUrl, dt* strJason, int bCache, dt* strRet) { return 1; }
    unsafe internal static int bvg(CIBLoginWnd* b, dt* strType, dt* strDataKey, dt* strJason, int bCache) { return 1; }
    unsafe internal static int bvh(CIBLoginWnd* b, dt* strType, dt* strDataKey, dt* strJason, int bCache, dt* strRet) { return 1; }
    unsafe internal static int bvi(CIBLoginWnd* b) { return 0; }
    /// <summary>
    /// Copies the URL into the string member at offset 144.
    /// </summary>
    unsafe internal static void bvj(CIBLoginWnd* b, dt* strUrl) { ctt((dt*)(((byte*)b) + 144), strUrl); }
    unsafe internal static AFX_MSGMAP* bvl(CIBLoginWnd* b) { return bvm(); }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bvr(CIBLoginWnd* b, CIBLoginDlg* pParentDlg, CInstanceImpl* pInstanceImpl)
    {
        // Both pointers must be non-null. Otherwise neither field is written and false is
        // returned, so partly set state never occurs.
        if (pParentDlg != null && pInstanceImpl != null)
        {
            *(CIBLoginDlg**)(((byte*)b) + 132) = pParentDlg;
            *(CInstanceImpl**)(((byte*)b) + 136) = pInstanceImpl;
            return true;
        }
        return false;
    }

    #endregion // CIBLoginWnd

    #region ActionEventParam

    /// <summary>
    /// Builds the string member at offset 0. bvx destroys it.
    /// </summary>
    unsafe internal static ActionEventParam* bvv (ActionEventParam* b) { ctd((dt*)b); return b; }

    #endregion // ActionEventParam

    #region AdaptorEventBase

    unsafe internal static AdaptorEventBase* bvw (AdaptorEventBase* b) { ctd((dt*)b); return b; }

    #endregion // AdaptorEventBase

    #region ActionEventParam

    unsafe internal static void bvx(ActionEventParam* b) { ctj((dt*)b); }

    #endregion // ActionEventParam

    #region AdaptorEventBase

    unsafe internal static void bvy(AdaptorEventBase* b) { ctj((dt*)b); }

    #endregion // AdaptorEventBase

    #region CIBLoginWnd

    unsafe internal static void bwe(CIBLoginWnd* b, int bBringWindowToTop) { }
    unsafe internal static void bwf(CIBLoginWnd* b, CDC* pDC) { }

    #endregion // CIBLoginWnd

    #region CWnd

    /// <summary>
    /// The window handle is read from offset 32 of the CWnd.
    /// </summary>
    unsafe internal static void bwi (CWnd* b, tagRECT* lpRect) { ValidateRect(*(HWND__**)(((byte*)b) + 32), lpRect); }
    /// <summary>
    /// cvz maps the parent handle back to a CWnd.
    /// </summary>
    unsafe internal static CWnd* bwj (CWnd* b) { return cvz(GetParent(*(HWND__**)(((byte*)b) + 32))); }

    #endregion // CWnd

    #region Global Functions

    internal static int _AfxInitManaged() { return 0; }
    /// <summary>
    /// The matching placement delete frees nothing.
    /// </summary>
    unsafe internal static void delete(void* A_0, void* A_1, __clr_placement_new_t A_2) { }
    /// <summary>
    /// Placement form: nothing is allocated, and the given address is returned as is.
    /// </summary>
    unsafe internal static void* @new(uint __unnamed000, void* _Where, __clr_placement_new_t __unnamed002) { return _Where; }

    #endregion // Global Functions

    #region CTradeSetting

    /// <summary>
    /// cth returns the text of the string member at the given offset. Its lifetime is bound to the
    /// object.
    /// </summary>
    unsafe internal static sbyte* bwk (CTradeSetting* b) { return cth((en*)(((byte*)b) + 16)); }

    #endregion // CTradeSetting

    #region CTradeAccount

    unsafe internal static sbyte* bwl (CTradeAccount* b) { return cth((en*)(((byte*)b) + 4)); }
    unsafe internal static sbyte* bwm (CTradeAccount* b) { return cth((en*)(((byte*)b) + 8)); }
    unsafe internal static sbyte* bwn (CTradeAccount* b) { return cth((en*)(((byte*)b) + 12)); }
    unsafe internal static sbyte* bwo (CTradeAccount* b) { return cth((en*)(((byte*)b) + 16)); }
    unsafe internal static int bwp (CTradeAccount* b) { return *(int*)(((byte*)b) + 28); }
    unsafe internal static int bwq (CTradeAccount* b) { return *(int*)(((byte*)b) + 32); }
    unsafe internal static sbyte* bwr (CTradeAccount* b) { return cth((en*)(((byte*)b) + 36)); }
    unsafe internal static int bws (CTradeAccount* b) { return *(int*)(((byte*)b) + 40); }
    unsafe internal static sbyte* bwt (CTradeAccount* b) { return cth((en*)(((byte*)b) + 44)); }

    #endregion // CTradeAccount

    #region CInstanceImpl

    unsafe internal static int bwv (CInstanceImpl* b, HWND__* hWndParent) { return 1; }
    /// <summary>
    /// These three return addresses of buffers inside the object, not copies, so they stay valid
    /// only as long as the object does.
    /// </summary>
    unsafe internal static sbyte* bww (CInstanceImpl* b) { return (sbyte*)(((byte*)b) + 136); }
    unsafe internal static sbyte* bwx (CInstanceImpl* b) { return (sbyte*)(((byte*)b) + 8); }
    unsafe internal static sbyte* bwy (CInstanceImpl* b) { return (sbyte*)(((byte*)b) + 264); }
    unsafe internal static int bwz (CInstanceImpl* b, sbyte* lpszAccountID, int nAccType, sbyte* lpszJsonParam, dt* strResult) { return 0; }

    #endregion // CInstanceImpl

    #region CXmlDoc

    /// <summary>
    /// Reads the pointer stored at offset 4 and returns it as the element interface.
    /// </summary>
    unsafe internal static IXMLDOMElement* bxa (CXmlDoc* b) { return (IXMLDOMElement*)(*(CXmlDoc**)(((byte*)b) + 4)); }

    #endregion // CXmlDoc

    #region CInstanceImpl

    unsafe internal static int bxm (CInstanceImpl* b) { return 1; }
    unsafe internal static void bxp (CInstanceImpl* b)
    {
        // The slot at offset 596 holds a GCHandle to the client agent. Logout is skipped when that
        // handle's target is null.
        CInstanceImpl* CInstanceImpl_ptr = (CInstanceImpl*)(((byte*)b) + 596);
        if (cab((qp*)CInstanceImpl_ptr) != null)
            caa((qp*)CInstanceImpl_ptr).Logout();
    }

    #endregion // CInstanceImpl

    #region LoginStatusEventParam

    /// <summary>
    /// The string member sits at offset 4 here, while in ActionEventParam and AdaptorEventBase it
    /// sits at offset 0. The constructor and destructor must use the same offset.
    /// </summary>
    unsafe internal static LoginStatusEventParam* bxs(LoginStatusEventParam* b) { ctd((dt*)(((byte*)b) + 4)); return b; }

    #endregion // LoginStatusEventParam

    #region LoginStatusEventParam

    /// <summary>
    /// Destroys the string built by bxs at the same offset.
    /// </summary>
    unsafe internal static void bxt(LoginStatusEventParam* b) { ctj((dt*)(((byte*)b) + 4)); }

    #endregion // LoginStatusEventParam

    #region CInstanceImpl

    /// <summary>
    /// The flag at offset 408 marks an active notify registration. Only then is the notifier
    /// removed and the shared counter arp released. The flag is cleared either way, so a second
    /// call does nothing.
    /// </summary>
    unsafe internal static void bxw(CInstanceImpl* b)
    {
        if (*(int*)(((byte*)b) + 408) != 0)
        {
            DJTradeRemoveNotify((IDJTradeNotify*)(((byte*)b) + 4));
            // DJTradeFini runs when this release drops arp to zero. It also runs when arp is
            // already zero or below; in that case arp is not decremented again.
            if (Module1.arp <= 0 || --Module1.arp <= 0) { DJTradeFini(); }
        }
        *(int*)(((byte*)b) + 408) = 0;
    }

    #endregion // CInstanceImpl

    #region qk

    /// <summary>
    /// Only clears the held pointer. No release is done here.
    /// </summary>
    unsafe internal static qk* bxy (qk* b) { *(int*)b = 0; return b; }

    #endregion // qk

    #region CInstanceImpl

    unsafe internal static sbyte* byh(CInstanceImpl* b) { return con(*(int*)(((byte*)b) + 424)); }
    /// <summary>
    /// Returns 1 only when both the flag at 408 and the value at 412 are nonzero. If 408 is zero,
    /// 412 is not read.
    /// </summary>
    unsafe internal static int byi(CInstanceImpl* b)
    {
        if (*(int*)(((byte*)b) + 408) != 0)
            return *(int*)(((byte*)b) + 412) != 0 ? 1 : 0;
        return 0;
    }
    unsafe internal static int byk (CInstanceImpl* b, sbyte* lpszAccountID, int nInfoKey, sbyte* lpszParam, sbyte** ppszOutput) { return 1; }
    unsafe internal static sbyte* byr (CInstanceImpl* b) { return null; }
    unsafe internal static int byt(CInstanceImpl* b, XTP_ACCOUNT* pAccount) { return 1; }
    unsafe internal static void byu (CInstanceImpl* b, sbyte* szAccountID) { }
    /// <summary>
    /// Copies the caption into the string member at offset 536.
    /// </summary>
    unsafe internal static void byz (CInstanceImpl* b, sbyte* sCaption) { ctt((dt*)(((byte*)b) + 536), sCaption); }

    #endregion // CInstanceImpl

    #region CBrokerInfoData

    /// <summary>
    /// Always runs bzg. The 16 bytes are freed only when bit 0 of A_0 is set. The pointer is
    /// returned in both cases.
    /// </summary>
    unsafe internal static void* bzf (CBrokerInfoData* b, uint A_0) { bzg((CBrokerInfoData*)b); if ((A_0 & 1) != 0u) delete(b, (uint)16); return b; }

    #endregion // CBrokerInfoData

    #region CInstanceImpl

    unsafe internal static int bzh(CInstanceImpl* b) { return *(int*)(((byte*)b) + 548); }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bzl(qm* b, int @null) { if (@null != 0) _com_issue_error(-2147467261); return (*(int*)b == 0) ? true : false; }
    /// <summary>
    /// Raises a COM error instead of returning a null list pointer, so callers get either a usable
    /// pointer or an error.
    /// </summary>
    unsafe internal static IXMLDOMNodeList* bzm(qm* b) { uint m = (uint)*(int*)b; if (m != 0) return (IXMLDOMNodeList*)m; _com_issue_error(-2147467261); return null; }
    
    #endregion // CInstanceImpl

    #region qm

    /// <summary>
    /// Same order as bxy: the holder is cleared before any error is raised.
    /// </summary>
    unsafe internal static qm* bzp(qm* b, int @null) { *(int*)b = 0; if (@null != 0) _com_issue_error(-2147467261); return b; }

    #endregion // qm

    #region qk

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bzq(int @null, qk* _This) { if (@null != 0) _com_issue_error(-2147467261); return (*(int*)_This == 0) ? true : false; }
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe internal static bool bzr(qk* b, int @null) { if (@null != 0) _com_issue_error(-2147467261); return (*(int*)b == 0) ? true : false; }
    /// <summary>
    /// Checked access that raises a COM error when empty. bzu below returns the raw value without
    /// this check.
    /// </summary>
    unsafe internal static IXMLDOMNode* bzs(qk* b) { uint m = (uint)*(int*)b; if (m != 0) return (IXMLDOMNode*)m; _com_issue_error(-2147467261); return null; }
    unsafe internal static IXMLDOMNode* bzu(qk* b) { return (IXMLDOMNode*)*(int*)b; }
    /// <summary>
    /// Starts the holder empty. A nonzero argument then raises a COM error, leaving the holder
    /// zeroed.
    /// </summary>
    unsafe internal static qk* bxy (qk* b, int @null) { *(int*)b = 0; if (@null != 0) _com_issue_error(-2147467261); return b; }

    #endregion // qk

    #region qn

    /// <summary>
    /// Hands the buffer to the caller and zeroes the holder, so bzy will not free it afterward. The
    /// caller then owns the memory.
    /// </summary>
    unsafe internal static sbyte* bzw(msclr.interop.details.qn* b) { int i = *(int*)b; *(int*)b = 0; return (sbyte*)i; }
    unsafe internal static sbyte* bzx(msclr.interop.details.qn* b) { return (sbyte*)*(int*)b; }
    /// <summary>
    /// Frees whatever the holder still owns. After bzw this is the zeroed value.
    /// </summary>
    unsafe internal static void bzy(msclr.interop.details.qn* b) { cts(*(sbyte**)b); }
    /// <summary>
    /// Stores a fresh buffer of _size bytes from cxa. Any earlier pointer is overwritten, not
    /// freed.
    /// </summary>
    unsafe internal static msclr.interop.details.qn* bzz(msclr.interop.details.qn* b, uint _size) { *(int*)b = (int)cxa(_size); return b; }

    #endregion // qn

    #region qp

    /// <summary>
    /// The slot holds a GCHandle as an int. A slot that cad has zeroed, or that cae never set,
    /// makes GCHandle.FromIntPtr throw, so cae must run before any of these accessors.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static CyreLia.TalteVelAgent caa(qp* b) => (CyreLia.TalteVelAgent)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)b)).Target;

    [System.Security.SecuritySafeCritical]
    unsafe internal static CyreLia.TalteVelAgent cab(qp* b) => (CyreLia.TalteVelAgent)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)b)).Target;
    
    /// <summary>
    /// Changes the target of the existing handle in place, and the slot value stays the same. The
    /// handle must already be allocated by cae.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qp* cac(qp* b, CyreLia.TalteVelAgent t) { System.IntPtr i = new System.IntPtr(*(int*)b); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Target = t; return b; }
    
    /// <summary>
    /// Frees the handle and zeroes the slot. Any later access through caa or cab then throws
    /// instead of reaching a freed handle.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void cad(qp* b) { System.IntPtr i = new System.IntPtr(*(int*)b); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Free(); *(int*)b = 0; }
    
    /// <summary>
    /// Allocates a handle with a null target. A target is attached later through cac.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qp* cae(qp* b) { System.IntPtr p = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null); *(int*)b = (int)p.ToPointer(); return b; }

    #endregion // qp

    #region qq

    /// <summary>
    /// Same handle rules as the qp slot above: caj allocates, cah sets the target, cai frees and
    /// zeroes.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    unsafe internal static IBManageHelper.ManagedWrapper caf(qq* b) => (IBManageHelper.ManagedWrapper)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)b)).Target;

    [System.Security.SecuritySafeCritical]
    unsafe internal static IBManageHelper.ManagedWrapper cag(qq* b) => (IBManageHelper.ManagedWrapper)System.Runtime.InteropServices.GCHandle.FromIntPtr(new System.IntPtr(*(int*)b)).Target;
    
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qq* cah(qq* b, IBManageHelper.ManagedWrapper t) { System.IntPtr i = new System.IntPtr(*(int*)b); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Target = t; return b; }
    
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static void cai(qq* b) { System.IntPtr i = new System.IntPtr(*(int*)b); System.Runtime.InteropServices.GCHandle h = (System.Runtime.InteropServices.GCHandle)i; h.Free(); *(int*)b = 0; }
    
    [System.Security.SecuritySafeCritical]
    [System.Diagnostics.DebuggerStepThrough]
    unsafe internal static qq* caj(qq* b) { System.IntPtr p = (System.IntPtr)System.Runtime.InteropServices.GCHandle.Alloc(null); *(int*)b = (int)p.ToPointer(); return b; }

    #endregion // qq

    #region jp

    unsafe internal static int can(jp* b) { return *(int*)(((byte*)b) + 8); }
    /// <summary>
    /// Passing 0 as the new size empties the array.
    /// </summary>
    unsafe internal static void cao (jp* b) { caw(b, 0, -1); }
    /// <summary>
    /// Returns the address of slot nIndex, not its content. The slots are 4 bytes each, starting at
    /// the pointer stored at offset 4, and the count is at offset 8. Index 2 gives base + 8. Any
    /// index below 0 or at or above the count throws an invalid-argument exception.
    /// </summary>
    unsafe internal static CBrokerInfoData** cap (jp* b, int nIndex) { if ((nIndex >= 0) && (nIndex < *(int*)(((byte*)b) + 8))) return (CBrokerInfoData**)((nIndex * 4) + *(int*)(((byte*)b) + 4)); AfxThrowInvalidArgException(); return null; }
    /// <summary>
    /// Uses the same archive flag as cay. When the flag is clear, the element count is written
    /// first. When it is set, the count is read and the array is resized to it before cay fills the
    /// slots, so the array always matches the stored count.
    /// </summary>
    unsafe internal static void cas(jp* b, CArchive* A_0)
    {
        if ((*(int*)(((byte*)A_0) + 24) & 1) == 0)
            cwk(A_0, (uint)*(int*)(((byte*)b) + 8));
        else
        {
            uint n = cwj(A_0);
            caw(b, (int)n, -1);
        }
        cay((CArchive*)(A_0), *(CBrokerInfoData***)(((byte*)b) + 4), *(int*)(((byte*)b) + 8));
    }

    #endregion // jp

    #region std.thread

    unsafe internal static std.thread* cat(std.thread* b, am.__l2.ql* _Fx) { cba(b, _Fx); return b; }

    #endregion // std.thread

    #region CInstanceImpl

    /// <summary>
    /// Reads or writes nCount element pointers of 4 bytes each. The archive flag bit at offset 24
    /// picks the direction: when it is clear the elements go through cwi, and when it is set they
    /// come back through cwh. A zero count touches nothing, but a nonzero count with a null array
    /// throws an invalid-argument exception first.
    /// </summary>
    unsafe internal static void cay(CArchive* ar, CBrokerInfoData** pElements, int nCount)
    {
        if ((nCount != 0) && (pElements == null)) AfxThrowInvalidArgException();
        if ((*(int*)(((byte*)ar) + 24) & 1) == 0)
        {
            uint nBytesLeft = (uint)nCount;
            CBrokerInfoData** pElementsLoop = pElements;
            uint nBytesThisTime;
            uint num;
            if (nCount != 0)
            {
                do
                {
                    // Chunks are capped at 536870911 elements, so the byte count of 536870911 * 4
                    // = 2147483644 still fits in both uint and int. For example, 3 elements move
                    // in one pass of 12 bytes.
                    if (nBytesLeft >= 536870911u)
                        num = 536870911u;
                    else
                        num = nBytesLeft;
                    nBytesThisTime = num;
                    cwi(ar, (void*)pElementsLoop, nBytesThisTime * 4);
                    nBytesLeft -= nBytesThisTime;
                    // Advances by the bytes just moved, so the next chunk starts right after the
                    // last element handled.
                    pElementsLoop = (CBrokerInfoData**)(((int)(nBytesThisTime * 4)) + ((byte*)pElementsLoop));
                } while (nBytesLeft > 0);
            }
        }
        else
        {
            uint nBytesLeft = (uint)nCount;
            CBrokerInfoData** pElementsLoop = pElements;
            uint nBytesThisTime;
            uint num;
            uint n;
            if (nCount != 0)
            {
                do
                {
                    if (nBytesLeft >= 536870911u)
                        num = 536870911u;
                    else
                        num = nBytesLeft;
                    nBytesThisTime = num;
                    n = nBytesThisTime * 4;
                    // A short transfer raises an archive exception with cause 3. The remaining
                    // elements are left as they are.
                    if (cwh((CArchive*)(ar), pElementsLoop, (uint)n) != n)
                    {
                        AfxThrowArchiveException(3, null);
                        return;
                    }
                    nBytesLeft -= nBytesThisTime;
                    pElementsLoop = (CBrokerInfoData**)(((int)(nBytesThisTime * 4)) + ((byte*)pElementsLoop));
                } while (nBytesLeft > 0);
            }
        }
    }

    #endregion // CInstanceImpl

    #region __l2.ql

    unsafe internal static am.__l2.ql* caz (am.__l2.ql* _Arg) { return _Arg; }

    #endregion // __l2.ql

    #region std.qr

    /// <summary>
    /// Gives up ownership: it returns the node and nulls the holder, so cbd no longer frees it.
    /// </summary>
    unsafe internal static std.qs* cbb(std.qr* b) { std.qs* _Ptr = *(std.qs**)b; *((std.qs**)b) = null; return _Ptr; }
    unsafe internal static std.qs* cbc(std.qr* b) { return *(std.qs**)b; }
    /// <summary>
    /// Frees only a non-null node. byf runs first, then the node's 20 bytes are released. The
    /// holder is not nulled here.
    /// </summary>
    unsafe internal static void cbd(std.qr* b) { std.qs* p; std.qs* _Ptr2 = *(std.qs**)b; if (_Ptr2 != null) { p = _Ptr2; byf((am.__l2.ql*)p); delete(p, 20u); } }

    #endregion // std.qr

    #region std.qt

    unsafe internal static std.qu* cbe(std.qt* b) { return (std.qu*)b; }

    #endregion // std.qt
}

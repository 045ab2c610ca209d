// Stand-in for the native runtime 023_part was compiled against: the C++ standard library (std.*),
// ATL (CString ...), the C runtime, Win32/COM structs, the broker's native trade API (DJTrade*) and the
// host's native classes, under the short names the translated code uses. Declarations only, for
// compiling the translated code: empty structs and extern functions written from the calls in 023's files.
#pragma warning disable CS0626

public struct AFX_MSGMAP { }
namespace ATL
{
    public struct CAtlBaseModule { }
    public struct CComBSTR { }
    public struct CComCriticalSection { }
    public struct CComVariant { }
    public struct CFileTimeSpan { }
    public struct CNilStringData { }
    public struct CTime { }
    public struct CWin32Heap { }
    public struct IAtlStringMgr { }
    public struct dt { }
    public struct en { }
}
public struct ActionEventParam { }
public struct AdaptorEventBase { }
public struct CAdaptorIBApp { }
public struct CAdaptorImpl { }
public struct CArchive { }
public struct CBrokerInfoData { }
public struct CByteArray { }
public struct CChPswDlg { }
public struct CComboAuto { }
public struct CComboBox { }
public struct CCriticalSection { }
public struct CDC { }
public struct CDataExchange { }
public struct CDialog { }
public struct CDumpContext { }
public struct CEdit { }
public struct CFirstRec { }
public struct CHtmlExternal { }
public struct CIBLoginDlg { }
public struct CIBLoginWnd { }
public struct CInstanceImpl { }
public struct CInstanceSettingDlg { }
public struct CListBox { }
public struct CMapStringToPtr { }
public struct CMemBuffer { }
public struct CMenu { }
public struct CObject { }
public struct CPoint { }
public struct CPropertyPage { }
public struct CPtrArray { }
public struct CRect { }
public struct CRuntimeClass { }
public struct CSingleLock { }
public struct CStringArray { }
public struct CSyncObject { }
public struct CTradeAccount { }
public struct CTradeFmt { }
public struct CTradeSetting { }
public struct CUIntArray { }
public struct CWinApp { }
public struct CWnd { }
public struct CXmlDoc { }
public struct DAS_TDATE { }
public struct HBRUSH__ { }
public struct HICON__ { }
public struct HINSTANCE__ { }
public struct HMENU__ { }
public struct HWND__ { }
namespace IBManageHelper
{
    public struct ManagedWrapper { }
}
public struct IDJTradeNotify { }
public struct IJTLotSize { }
public struct IXMLDOMElement { }
public struct IXMLDOMNode { }
public struct IXMLDOMNodeList { }
public struct LoginStatusEventParam { }
public struct XTP_ACCOUNT { }
public struct XTP_MATCHRECORDLIST { }
public struct XTP_ORDERRECORDLIST { }
public struct XTP_QUERYOPTION { }
public struct XTP_QUERY_INFO { }
public struct _RTL_CRITICAL_SECTION { }
public struct __clr_placement_new_t { }
public struct _bstr_t
{
    public struct Data_t { }
}
namespace ag
{
    public struct __clr_placement_new_t { }
}
namespace ah
{
    public struct __clr_placement_new_t { }
}
namespace ak
{
    public struct __clr_placement_new_t { }
}
namespace al
{
    namespace __l2
    {
        public struct du { }
    }
}
namespace am
{
    namespace __l2
    {
        public struct ql { }
    }
}
public struct dt { }
public struct dv { }
namespace e
{
    public struct __clr_placement_new_t { }
}
public struct en { }
namespace f
{
    public struct __clr_placement_new_t { }
}
namespace i
{
    public struct __clr_placement_new_t { }
}
public struct jp { }
namespace m
{
    public struct __clr_placement_new_t { }
}
namespace msclr
{
    namespace interop
    {
        namespace details
        {
            public struct qn { }
        }
    }
}
namespace q
{
    public struct __clr_placement_new_t { }
}
public struct qk { }
public struct qm { }
public struct qp { }
public struct qq { }
namespace std
{
    public struct _Container_base0 { }
    public struct _Exact_args_t { }
    public struct _Fake_allocator { }
    public struct _Fake_proxy_ptr_impl { }
    public struct _Iterator_base12 { }
    public struct _One_then_variadic_args_t { }
    public struct _Zero_then_variadic_args_t { }
    public struct dq { }
    public struct ds { }
    public struct eg { }
    public struct ek
    {
        public struct _Bxty { }
    }
    public struct em { }
    public struct exception_ptr { }
    public struct fn { }
    public struct fo { }
    public struct fp { }
    public struct fq { }
    public struct qr { }
    public struct qs { }
    public struct qt { }
    public struct qu { }
    public struct qv { }
    public struct thread { }
}
public struct tagCOMBOBOXINFO { }
public struct tagCREATESTRUCTA { }
public struct tagMSG { }
/// <summary>
/// tagRECT has no fields here, unlike the Win32 RECT, which holds four LONGs (left, top, right,
/// bottom), so a tagRECT* passed below points at no usable layout.
/// </summary>
public struct tagRECT { }
public struct tagVARIANT { }

public static unsafe partial class NativeRuntime
{
    public static extern void* AfxGetModuleState();
    public static extern ATL.IAtlStringMgr* AfxGetStringManager();
    public static extern void AfxThrowArchiveException(int p0, void* p1);
    public static extern void AfxThrowInvalidArgException();
    public static extern void AfxThrowMemoryException();
    public static extern void AfxThrowOleException(int p0);
    public static extern void DDX_Control(CDataExchange* p0, int p1, CWnd* p2);
    public static extern void DDX_Text(CDataExchange* p0, int p1, ATL.dt* p2);
    public static extern void DJTradeFini();
    public static extern int DJTradeIB_QueryCredit(sbyte* p0, ATL.dt* p1);
    public static extern int DJTradeIB_QueryMatch(sbyte* p0, int p1, ATL.dt* p2);
    public static extern int DJTradeIB_QueryOrder(sbyte* p0, int p1, ATL.dt* p2);
    public static extern int DJTradeIB_QueryTrans(sbyte* p0, int p1, int p2, ATL.dt* p3);
    public static extern int DJTradeMIX_QueryData(sbyte* p0, int p1, sbyte* p2, sbyte* p3, ATL.dt* p4);
    public static extern void DJTradeRemoveNotify(IDJTradeNotify* p0);
    public static extern int DJTradeSetILotSize(IJTLotSize* p0);
    public static extern int DJTrade_SetTDate(sbyte* p0, int p1, DAS_TDATE* p2);
    public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
    public static extern uint EnableMenuItem(HMENU__* p0, uint p1, uint p2);
    /// <summary>
    /// EnableWindow returns nothing here, while Win32 returns a BOOL telling whether the window was
    /// disabled before the call.
    /// </summary>
    public static extern void EnableWindow(HWND__* p0, int p1);
    public static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
    /// <summary>
    /// GetClientRect here, and GetWindowRect and ValidateRect below, return nothing, while Win32
    /// returns a BOOL that is zero on failure.
    /// </summary>
    public static extern void GetClientRect(HWND__* p0, tagRECT* p1);
    public static extern int GetComboBoxInfo(HWND__* p0, tagCOMBOBOXINFO* p1);
    public static extern uint GetLastError();
    public static extern void* GetParent(HWND__* p0);
    public static extern void* GetSystemMenu(HWND__* p0, int p1);
    public static extern void GetWindowRect(HWND__* p0, tagRECT* p1);
    public static extern void* HeapAlloc(void* p0, uint p1, uint p2);
    /// <summary>
    /// HeapFree returns nothing here, while Win32 returns a BOOL that is zero on failure.
    /// </summary>
    public static extern void HeapFree(void* p0, uint p1, void* p2);
    public static extern uint HeapSize(void* p0, uint p1, void* p2);
    public static extern int InitializeCriticalSectionAndSpinCount(_RTL_CRITICAL_SECTION* p0, uint p1);
    public static extern int KillTimer(HWND__* p0, uint p1);
    public static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
    public static extern HICON__* LoadCursorA(void* p0, sbyte* p1);
    public static extern int MessageBoxA(HWND__* p0, sbyte* p1, sbyte* p2, uint p3);
    public static extern int PostMessageA(HWND__* p0, uint p1, uint p2, int p3);
    public static extern void RaiseException(uint p0, uint p1, uint p2, void* p3);
    public static extern int SendMessageA(HWND__* p0, uint p1, uint p2, int p3);
    /// <summary>
    /// SetTimer returns nothing here, while Win32 returns the timer identifier, or zero on failure.
    /// </summary>
    public static extern void SetTimer(HWND__* p0, uint p1, uint p2, void* p3);
    /// <summary>
    /// The byte count is typed void* here, while Win32 SysAllocStringByteLen takes it as a UINT.
    /// </summary>
    public static extern char* SysAllocStringByteLen(sbyte* p0, void* p1);
    public static extern void SysFreeString(char* p0);
    /// <summary>
    /// SysStringByteLen returns void* here, while Win32 returns the UINT byte length.
    /// </summary>
    public static extern void* SysStringByteLen(char* p0);
    public static extern void ValidateRect(HWND__* p0, tagRECT* p1);
    public static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);
    public static extern void __ExceptionPtrCopy(void* p0, void* p1);
    public static extern void __ExceptionPtrDestroy(void* p0);
    public static extern void _com_issue_error(int p0);
    public static extern void _invalid_parameter_noinfo_noreturn();
    public static extern void* _mbsnbcpy(byte* p0, byte* p1, uint p2);
    public static extern long _time64(void* p0);
    public static extern void bha(std.thread* p0, al.__l2.du* p1);
    public static extern void bim();
    public static extern AFX_MSGMAP* blq();
    public static extern int bmb(CDialog* p0, ushort p1, CWnd* p2);
    public static extern AFX_MSGMAP* bmw();
    public static extern AFX_MSGMAP* boi();
    public static extern std.dq* bpe(std.dq* p0, sbyte* p1, uint p2);
    public static extern void bpq(CWnd* p0, int p1, int p2, int p3, int p4, int p5);
    public static extern AFX_MSGMAP* bvm();
    public static extern void byd(am.__l2.ql* p0);
    public static extern void bye(am.__l2.ql* p0, am.__l2.ql* p1);
    public static extern void byf(am.__l2.ql* p0);
    public static extern void bzg(CBrokerInfoData* p0);
    public static extern void caw(jp* p0, int p1, int p2);
    public static extern void cba(std.thread* p0, am.__l2.ql* p1);
    public static extern void ccv(uint p0);
    public static extern int cdc(void* p0, uint p1, void* p2, uint p3);
    public static extern AFX_MSGMAP* cfw();
    public static extern void cgc(CInstanceSettingDlg* p0);
    public static extern int cnp(CTradeFmt* p0, ATL.dt* p1);
    public static extern sbyte* con(int p0);
    public static extern void ctd(dt* p0);
    public static extern sbyte* cth(void* p0);
    public static extern void ctj(dt* p0);
    public static extern void ctr(int p0);
    public static extern void cts(uint p0);
    public static extern void cts(sbyte* p0);
    public static extern void ctt(void* p0, void* p1);
    public static extern void ctu(ATL.en* p0);
    public static extern int cuc(ATL.dt* p0, sbyte* p1);
    public static extern void cue(CDialog* p0);
    public static extern void cuf(CWnd* p0, int p1);
    public static extern void cuj(CDialog* p0);
    public static extern void cuk(CDialog* p0);
    public static extern void cul(CWnd* p0, int p1);
    public static extern int cun(CWnd* p0, sbyte* p1, sbyte* p2, uint p3);
    public static extern CWnd* cuo(CWnd* p0, int p1);
    public static extern void cuy(CWnd* p0);
    public static extern void cuz(CWnd* p0);
    public static extern HBRUSH__* cva(CWnd* p0, CDC* p1, CWnd* p2, uint p3);
    public static extern void cvb(CWnd* p0, HWND__* p1);
    public static extern int cvc(CWnd* p0);
    public static extern int cvg(CWnd* p0, tagCREATESTRUCTA* p1);
    public static extern int cvh(CWnd* p0, tagMSG* p1);
    public static extern CMenu* cvr(void* p0);
    public static extern void cvs(sbyte* p0, CDefaultBrowserUtil.BrowserOP p1);
    public static extern int cvu(CDialog* p0, tagMSG* p1);
    public static extern CWnd* cvz(void* p0);
    public static extern uint cwh(CArchive* p0, void* p1, uint p2);
    public static extern void cwi(CArchive* p0, void* p1, uint p2);
    public static extern uint cwj(CArchive* p0);
    public static extern void cwk(CArchive* p0, uint p1);
    public static extern void* cwn(CMapStringToPtr* p0, sbyte* p1);
    public static extern char* cwr(sbyte* p0);
    public static extern void cws(CSingleLock* p0);
    public static extern int cxa(uint p0);
    public static extern void cxe(CStringArray* p0, int p1, sbyte* p2);
    public static extern void cxj(CPropertyPage* p0);
    public static extern CRuntimeClass* cxn();
    public static extern int cxo(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);
    public static extern void free(void* p0);
    public static extern void* malloc(uint p0);
    public static extern void memmove(void* p0, void* p1, uint p2);
    public static extern void* realloc(void* p0, uint p1);
    public static extern void terminate();
}

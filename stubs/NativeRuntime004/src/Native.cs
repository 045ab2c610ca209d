// Stand-in for the native runtime 004_MFCMIFC80 was compiled against: the C++ standard library (std.*),
// ATL/MFC classes (CWnd, CDialog, CString ...), Win32/COM/GDI+ structs, the C runtime and the toolkit's
// CXTP types, under the short names the translated code uses. Declarations only, for compiling the
// translated code: empty structs and extern functions written from the calls in 004's files.
#pragma warning disable CS0626

public struct AFX_MSGMAP { }
namespace ATL
{
    namespace ATLImplementationDetails
    {
        public struct CAtlStringMgrStaticInitializer { }
        public struct CImageStaticInitializer { }
    }
    public struct CAtlBaseModule { }
    public struct CAtlReleaseManagedClassFactories { }
    public struct CAtlStringMgr { }
    public struct CAtlTransactionManager { }
    public struct CComBSTR { }
    public struct CComCriticalSection { }
    public struct CComVariant { }
    public struct CFileTimeSpan { }
    public struct CHandle { }
    namespace CImage
    {
        public struct CDCCache { }
        public struct CInitGDIPlus { }
    }
    public struct CNilStringData { }
    public struct COleDateTime { }
    public struct CRegKey { }
    public struct CTime { }
    public struct CTimeSpan { }
    public struct CWin32Heap { }
    public struct IAtlStringMgr { }
    public struct _ATL_WIN_MODULE70 { }
    public struct dr { }
    public struct gc { }
    public struct gr { }
    public struct gt { }
    public struct gv { }
    public struct gx { }
    public struct gz { }
    public struct hb { }
    public struct hd { }
    public struct hf { }
    public struct hh { }
    public struct hj { }
    public struct hl { }
    public struct hn { }
    public struct hp { }
    public struct hs { }
    public struct hu { }
    public struct hw { }
    public struct hy { }
    public struct ia { }
    public struct ic { }
    public struct ig { }
    public struct ii { }
    public struct ik { }
    public struct im { }
    public struct pg { }
}
public struct CAdjudtListCtrl { }
public struct CAdjudtListCtrl2 { }
public struct CArchive { }
public struct CBitmap { }
public struct CBrush { }
public struct CDC { }
public struct CDataExchange { }
public struct CDateTimeCtrl { }
public struct CDialog { }
public struct CDropTreeCtrl { }
public struct CDumpContext { }
public struct CFont { }
public struct CFrameBackground { }
public struct CGdiObject { }
public struct CHeaderCtrl { }
public struct CImageList { }
public struct CListCtrl { }
public struct CListDropTarget { }
public struct CMFCRestoredTabInfo { }
public struct CMenu { }
public struct CObject { }
public struct COleControlSite { }
public struct COleDataObject { }
public struct COleDataSource { }
public struct COleDropTarget { }
public struct CPlex { }
public struct CPoint { }
public struct CRect { }
public struct CRuntimeClass { }
public struct CScrollBar { }
public struct CSetNormalSensorTime { }
public struct CSetSingleSensorTime { }
public struct CStringArray { }
public struct CToolTipCtrl { }
public struct CTreeCtrl { }
public struct CWinApp { }
public struct CWnd { }
public struct CXSScheduleMessageDlg { }
public struct CXSScheduleUIDlg { }
public struct CXSScheduleUIDlg2 { }
public struct CXTPCalendarEvent { }
namespace CXTPCalendarView
{
    namespace CUndoBuffer
    {
        public struct SUndoAction { }
    }
}
public struct CXTPImageManagerIcon { }
public struct CixbeRioApp { }
namespace Gdiplus
{
    public struct GpPath { }
    public struct GpStringFormat { }
    public struct GraphicsPath { }
    public struct Point { }
    public struct PointF { }
    public struct Size { }
    public struct SizeF { }
    public struct StringFormat { }
}
public struct HBITMAP__ { }
public struct HBRUSH__ { }
public struct HDC__ { }
public struct HICON__ { }
public struct HINSTANCE__ { }
public struct HKEY__ { }
public struct HMENU__ { }
public struct HWND__ { }
public struct MapSensor { }
namespace Microsoft
{
    namespace VisualC
    {
        namespace MFC
        {
            public struct CWinFormsControlSite { }
        }
    }
}
public struct XQSensorTriggerItem { }
public struct XSScheduleData { }
public struct _IMAGELIST { }
public struct _RTL_CRITICAL_SECTION { }
public struct _SECURITY_ATTRIBUTES { }
public struct _SYSTEMTIME { }
public struct _TREEITEM { }
public struct __POSITION { }
public struct _variant_t { }
namespace g
{
    public struct __clr_placement_new_t { }
}
namespace j
{
    public struct __clr_placement_new_t { }
}
public struct ne { }
public struct re
{
    public struct CNode { }
}
public struct rw
{
    public struct CAssoc { }
    public struct CPair { }
}
namespace std
{
    public struct _Container_base0 { }
    public struct _Exact_args_t { }
    public struct _Fake_allocator { }
    public struct _Fake_proxy_ptr_impl { }
    public struct _Iterator_base0 { }
    public struct _Iterator_base12 { }
    public struct _Zero_then_variadic_args_t { }
    public struct akx { }
    public struct aky { }
    public struct anx { }
    public struct any { }
    public struct anz { }
    public struct aoa { }
    public struct aob { }
    public struct aoc { }
    public struct aod { }
    public struct aoe { }
    public struct aof { }
    public struct aog { }
    public struct aoh { }
    public struct aoi { }
    public struct aoj { }
    public struct asn { }
    public struct aso { }
    public struct asp { }
    public struct asq { }
    public struct asu { }
    public struct asv { }
    public struct asw { }
    public struct asx { }
    public struct asy { }
    public struct ata { }
    public struct atq { }
    public struct atr { }
    public struct att { }
    public struct ava { }
    public struct awd { }
    public struct awf { }
    public struct awo { }
    public struct awx { }
    public struct awy { }
    public struct axb { }
    public struct dz { }
    public struct el { }
    public struct em { }
    public struct en { }
    public struct eo { }
    public struct et { }
    public struct eu { }
    public struct ev { }
    public struct ew { }
    public struct exception_ptr { }
    public struct fh { }
    public struct fn { }
    public struct ld { }
    public struct piecewise_construct_t { }
}
/// <summary>
/// These structs have no fields, unlike the Win32 types they are named after, so their size and
/// layout do not match the native ones.
/// </summary>
public struct tagCREATESTRUCTA { }
public struct tagLVHITTESTINFO { }
public struct tagLVITEMA { }
public struct tagMEASUREITEMSTRUCT { }
public struct tagMSG { }
public struct tagNMHDR { }
public struct tagPOINT { }
public struct tagRECT { }
public struct tagSCROLLINFO { }
public struct tagVARIANT { }

public static unsafe partial class NativeRuntime
{
    public static extern void AfxEnableControlContainer(void* p0);
    public static extern void* AfxFindResourceHandle(ushort p0, int p1);
    public static extern int AfxGetModuleState();
    public static extern void AfxThrowArchiveException(int p0, void* p1);
    public static extern void AfxThrowArchiveException(int p0, int p1);
    public static extern void AfxThrowInvalidArgException();
    public static extern void AfxThrowMemoryException();
    public static extern void AfxThrowOleException(int p0);
    public static extern int BitBlt(HDC__* p0, int p1, int p2, int p3, int p4, HDC__* p5, int p6, int p7, uint p8);
    public static extern void ClientToScreen(HWND__* p0, tagPOINT* p1);
    public static extern void CoInitialize(void* p0);
    public static extern void CopyRect(tagRECT* p0, tagRECT* p1);
    public static extern void* CreateCompatibleDC(HDC__* p0);
    public static extern int CreateDirectoryA(sbyte* p0, _SECURITY_ATTRIBUTES* p1);
    public static extern void* CreateFontA(int p0, int p1, int p2, int p3, int p4, byte p5, byte p6, byte p7, byte p8, byte p9, byte p10, byte p11, byte p12, sbyte* p13);
    public static extern void* CreateSolidBrush(uint p0);
    public static extern void DDX_Control(CDataExchange* p0, int p1, CWnd* p2);
    public static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
    public static extern void DeleteDC(HDC__* p0);
    public static extern int EnableScrollBar(HWND__* p0, uint p1, uint p2);
    public static extern void EnableWindow(HWND__* p0, int p1);
    public static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
    public static extern void FillRect(HDC__* p0, tagRECT* p1, HBRUSH__* p2);
    public static extern void FrameRect(HDC__* p0, tagRECT* p1, HBRUSH__* p2);
    public static extern int GdipCloneStringFormat(Gdiplus.GpStringFormat* p0, Gdiplus.GpStringFormat** p1);
    public static extern void GdiplusShutdown(uint p0);
    public static extern void GetClientRect(HWND__* p0, tagRECT* p1);
    public static extern void* GetDC(HWND__* p0);
    public static extern void* GetFocus();
    public static extern uint GetLastError();
    public static extern int GetScrollPos(HWND__* p0, int p1);
    public static extern void* GetSubMenu(HMENU__* p0, int p1);
    public static extern void GetWindowRect(HWND__* p0, tagRECT* p1);
    public static extern void* GlobalAlloc(int p0, uint p1);
    public static extern void* GlobalLock(void* p0);
    public static extern void GlobalUnlock(void* p0);
    public static extern void* HeapAlloc(void* p0, uint p1, uint p2);
    public static extern void HeapFree(void* p0, uint p1, void* p2);
    public static extern uint HeapSize(void* p0, uint p1, void* p2);
    public static extern int ImageList_AddMasked(_IMAGELIST* p0, HBITMAP__* p1, uint p2);
    public static extern HICON__* ImageList_GetIcon(_IMAGELIST* p0, int p1, int p2);
    public static extern void InvalidateRect(HWND__* p0, void* p1, int p2);
    public static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
    public static extern void* LoadBitmapW(void* p0, ushort p1);
    public static extern HICON__* LoadIconW(void* p0, ushort p1);
    public static extern void* LoadMenuW(void* p0, ushort p1);
    public static extern uint RegisterWindowMessageA(sbyte* p0);
    public static extern int ReleaseDC(HWND__* p0, HDC__* p1);
    public static extern void ScreenToClient(HWND__* p0, tagPOINT* p1);
    public static extern int SendMessageA(HWND__* p0, uint p1, uint p2, int p3);
    public static extern void* SetActiveWindow(HWND__* p0);
    public static extern int SetMenuItemBitmaps(HMENU__* p0, uint p1, uint p2, HBITMAP__* p3, HBITMAP__* p4);
    public static extern void SetRect(tagRECT* p0, int p1, int p2, int p3, int p4);
    public static extern int SetScrollPos(HWND__* p0, int p1, int p2, int p3);
    public static extern void SetScrollRange(HWND__* p0, int p1, int p2, int p3, int p4);
    public static extern void ShowScrollBar(HWND__* p0, int p1, int p2);
    public static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);
    public static extern uint SysStringByteLen(char* p0);
    public static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);
    public static extern void VariantInit(tagVARIANT* p0);
    public static extern void __ExceptionPtrCopy(void* p0, void* p1);
    public static extern void __ExceptionPtrDestroy(void* p0);
    public static extern void ___CxxCallUnwindDelDtor(delegate*<void*, void> p0, void* p1);
    public static extern void _atexit_m(delegate*<void> p0);
    public static extern void _com_issue_error(int p0);
    public static extern void _invalid_parameter_noinfo_noreturn();
    public static extern long _time64(void* p0);
    public static extern void cky(void* p0, uint p1);
    public static extern int cod(_SYSTEMTIME* p0, double* p1);
    public static extern void crg();
    public static extern void csk();
    public static extern void csl();
    public static extern void cud(ne* p0, ne* p1);
    public static extern void* cvw(rw* p0, uint p1);
    public static extern XSScheduleData* cyo(XSScheduleData* p0, XSScheduleData* p1);
    public static extern AFX_MSGMAP* cza();
    public static extern void czz(CXSScheduleUIDlg* p0);
    public static extern void dab(CXSScheduleUIDlg* p0);
    public static extern void dac(CXSScheduleUIDlg* p0);
    public static extern void dad(CXSScheduleUIDlg* p0);
    public static extern void dae(CXSScheduleUIDlg* p0);
    public static extern void dag(CXSScheduleUIDlg* p0);
    public static extern void dah(XSScheduleData* p0);
    public static extern void dak(CXSScheduleUIDlg* p0);
    public static extern void dal(CXSScheduleUIDlg* p0);
    public static extern void daq(CXSScheduleUIDlg* p0);
    public static extern void dat(CXSScheduleUIDlg* p0);
    public static extern void dbj(CXSScheduleUIDlg* p0);
    public static extern AFX_MSGMAP* dbn();
    public static extern AFX_MSGMAP* dby();
    public static extern CDropTreeCtrl* dbz(CDropTreeCtrl* p0);
    public static extern AFX_MSGMAP* dcp();
    public static extern CAdjudtListCtrl* dcq(CAdjudtListCtrl* p0);
    public static extern void ddl(CXSScheduleUIDlg* p0);
    public static extern void dhf(std.aoj* p0);
    public static extern void dhw(std.asu* p0);
    public static extern void dhx(std.asu* p0);
    public static extern void die(std.aoh* p0);
    public static extern void dig(std.aoi* p0);
    public static extern void djo(std.anz* p0, int* p1);
    public static extern void djw(std.aog* p0, std.aof* p1, std.akx p2, XSScheduleData* p3);
    public static extern int dka(std.aoh* p0, std.aoa* p1);
    public static extern void dkb(std.aso* p0, std.asy* p1, std.asn* p2);
    public static extern void dkc(std.aso* p0, std.asy* p1);
    public static extern int dkd(std.aoi* p0, ATL.dr* p1);
    public static extern void dke(std.asq* p0, std.ata* p1, std.asp* p2);
    public static extern void dkf(std.asq* p0, std.ata* p1);
    public static extern void dnt(std.asy* p0, std.asn* p1);
    public static extern void dny(std.ata* p0, std.asp* p1);
    public static extern void* dov(uint p0);
    public static extern void dsk(std.aoc* p0, int p1);
    public static extern void dtl(std.aoc* p0, std.piecewise_construct_t* p1, std.awf* p2, std.ld* p3);
    public static extern void dul();
    public static extern AFX_MSGMAP* dyo();
    public static extern void eaq(CXSScheduleUIDlg2* p0);
    public static extern void eho(CWinApp* p0);
    public static extern void ehp(void* p0);
    public static extern CRuntimeClass* eid();
    public static extern void eie(ATL.dr* p0);
    public static extern ATL.dr* eie(ATL.dr* p0, ATL.dr* p1);
    public static extern void eig(ATL.dr* p0, ATL.dr* p1);
    public static extern void* eih(ATL.gc* p0);
    public static extern void eii(ATL.dr* p0);
    public static extern int eij(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);
    public static extern void* eio(uint p0);
    public static extern void eip(COleControlSite* p0);
    public static extern uint eiq(CArchive* p0, void* p1, uint p2);
    public static extern void eir(CArchive* p0, void* p1, uint p2);
    public static extern void eiu(Microsoft.VisualC.MFC.CWinFormsControlSite* p0);
    public static extern void eiw(CPlex* p0);
    public static extern int ejc(ATL.gc* p0);
    public static extern CDC* ejd(void* p0);
    public static extern int ejq(CTreeCtrl* p0, _TREEITEM* p1);
    public static extern int ejs(CTreeCtrl* p0, _TREEITEM* p1, int p2, int p3, int p4, int p5, int p6, int p7, int p8);
    public static extern int ejv(COleDataObject* p0, int p1, void* p2);
    public static extern void ekd(COleDropTarget* p0);
    public static extern CRuntimeClass* ekg();
    public static extern void ekh(COleDataSource* p0, int p1, void* p2, void* p3);
    public static extern CRuntimeClass* ekp();
    public static extern int ekr(CDC* p0, void* p1);
    public static extern void ekx(CListCtrl* p0, int p1, int p2, int p3);
    public static extern CMenu* ela(void* p0);
    public static extern int elb(CMenu* p0, void* p1);
    public static extern void eld(CWnd* p0, int p1);
    public static extern void ele(CWnd* p0, int p1);
    public static extern int elp(CWnd* p0, int p1, tagSCROLLINFO* p2, int p3);
    public static extern CImageList* elq(_IMAGELIST* p0);
    public static extern int els(CGdiObject* p0, void* p1);
    public static extern void elt(CWnd* p0, int p1, int p2, int p3);
    public static extern void elu(CWnd* p0, uint p1, uint p2, CScrollBar* p3);
    public static extern int ely(CWnd* p0);
    public static extern int elz(CDialog* p0, tagMSG* p1);
    public static extern CWnd* emd(void* p0);
    public static extern int emo(CWnd* p0, tagMSG* p1);
    public static extern void emr(CStringArray* p0, int p1, int p2);
    public static extern int emv(ATL.dr* p0, void* p1);
    public static extern sbyte* emx(ATL.gc* p0);
    public static extern XSScheduleData* eop(XSScheduleData* p0, XSScheduleData* p1);
    public static extern void free(void* p0);
    public static extern void lstrcpyA(sbyte* p0, sbyte* p1);
    public static extern int lstrlenA(sbyte* p0);
    public static extern void memmove(void* p0, void* p1, uint p2);
}

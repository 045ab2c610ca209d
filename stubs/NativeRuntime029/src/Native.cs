// Stand-in for the native runtime 029_part was compiled against: the C++ standard library (std.*),
// ATL (CString ...), boost (signals2, variant, function), the C runtime, Win32 structs, msclr
// marshalling helpers, the host's native classes and the trade API's enums (JT_*, XSZC_* members in
// the order the code first names them), under the short names the translated code uses.
// Declarations only, for compiling the translated code: empty structs and extern functions written
// from the calls in 029's files.
#pragma warning disable CS0626

namespace ATL
{
    public struct CString { }
    public struct dd { }
    public struct no { }
    public struct rp { }
}
namespace Binding
{
    public struct ObserverMemberFunction { }
}
public struct CArchive { }
public struct CAtlReleaseManagedClassFactories { }
public struct CAtlStringMgr { }
public struct CAtlStringMgrStaticInitializer { }
public struct CAtlTransactionManager { }
public struct CComBSTR { }
public struct CComCriticalSection { }
public struct CComVariant { }
public struct CDumpContext { }
public struct CFileTimeSpan { }
public struct CHandle { }
public struct CNilStringData { }
public struct CObject { }
public struct CPlex { }
public struct CPtrArray { }
public struct CRegKey { }
public struct CStringArray { }
public struct CWin32Heap { }
public struct CWnd { }
public struct CXQStrategyResultSymbol { }
public struct CXTPImageManagerIcon { }
namespace Crt
{
    public struct __clr_placement_new_t { }
}
namespace FieldPool
{
    public struct FieldDataUpdateArgs { }
    public struct NotifyState { }
}
public struct HKEY__ { }
public struct HWND__ { }
public struct IAtlStringMgr { }
public struct IDAQProxyClient { }
public struct ITEMPROPERTY_SCRIPT_AUTOTRADE { }
public struct IXQTradeQueryDataTable { }
public struct IXSBundleFile { }
public struct IXSScriptNode { }
namespace IXSScriptSvc
{
    public struct ExportScriptItem { }
}
public struct IXSTradeProxyClient { }
public struct IXSTradeProxyClientEvent { }
public struct IconMap
{
    public struct CAssoc { }
    public struct CPair { }
}
public struct ImportFilterSetting { }
public struct ImportResult { }
public enum JT_BS { JT_BS_BUY, JT_BS_CONVERT_STOCK, JT_BS_COMMON_REPAY, JT_BS_FINANCE_BUY, JT_BS_MARGIN_REPAY, JT_BS_SECURITIES_REPAY, JT_BS_SELL }
public enum JT_COND { JT_COND_FOK, JT_COND_IOC }
public enum JT_DEAL { JT_DEAL_FULL, JT_DEAL_PART, JT_DEAL_FULL_CANCEL, JT_DEAL_ADVANCE_CANCEL, JT_DEAL_PART_CANCEL, JT_DEAL_INVALID_DEAL, JT_DEAL_INVALID_CANCEL, JT_DEAL_INVALID }
public enum JT_OFFSET { JT_OFFSET_OPEN, JT_OFFSET_CLOSE_YESTERDAY, JT_OFFSET_CLOSE, JT_OFFSET_CLOSETODAY, JT_OFFSET_FORCECLOSE }
public enum JT_OT { JT_OT_LIMIT, JT_OT_MARKET, JT_OT_STOP, JT_OT_STOP_LIMIT, JT_OT_STOP_MARKET, JT_OT_TRAILING_STOP, JT_OT_TRAILING_STOP_LIMIT, JT_OT_TRAILING_STOP_MARKET, JT_OT_MARKET_ON_CLOSE, JT_OT_LIMIT_ON_CLOSE, JT_OT_EXERCISE, JT_OT_REVERSE_EXERCISE, JT_OT_BEST_5_OR_CANCEL, JT_OT_BEST5_TO_LIMIT, JT_OT_BEST1_TO_LIMIT, JT_OT_BEST_OR_CANCEL, JT_OT_ALL_OR_CANCEL }
public enum JT_PT { JT_PT_FIX, JT_PT_MKT, JT_PT_MARKETPRICE_OPTIMAL_PRICE, JT_PT_MARKETPRICE_LAST_ONE, JT_PT_MARKETPRICE_SELF_BEST_A_B, JT_PT_MARKETPRICE_OPPOSITE_BEST_A_B, JT_PT_MARKETPRICE_CLOSE }
namespace Mfc
{
    public struct __clr_placement_new_t { }
}
public enum TradeAccountLoginStatus { XSZC_TRADE_ACCSTATUS_LOGINED, XSZC_TRADE_ACCSTATUS_LOGINING, XSZC_TRADE_ACCSTATUS_LOGIN_FAILED, XSZC_TRADE_ACCSTATUS_DISCONNECTED, XSZC_TRADE_ACCSTATUS_DISABLED, XSZC_TRADE_ACCSTATUS_LOGOUT, Unkown }
public enum TradeBuySellType { XSZC_TRADE_BUYSELL_BUY, XSZC_TRADE_BUYSELL_CONVERT_STOCK, XSZC_TRADE_BUYSELL_COMMON_REPAY, XSZC_TRADE_BUYSELL_FINANCE_BUY, XSZC_TRADE_BUYSELL_MARGIN_REPAY, XSZC_TRADE_BUYSELL_SECURITIES_REPAY, XSZC_TRADE_BUYSELL_SELL }
public enum TradeCondition { XSZC_TRADE_CON_FOK, XSZC_TRADE_CON_IOC, XSZC_TRADE_CON_NONE }
public enum TradeDealType { XSZC_TRADE_DEALTYPE_FULL, XSZC_TRADE_DEALTYPE_PART, XSZC_TRADE_DEALTYPE_FULL_CANCEL, XSZC_TRADE_DEALTYPE_ADVANCE_CANCEL, XSZC_TRADE_DEALTYPE_PART_CANCEL, XSZC_TRADE_DEALTYPE_INVALID_DEAL, XSZC_TRADE_DEALTYPE_INVALID_CANCEL, XSZC_TRADE_DEALTYPE_INVALID, XSZC_TRADE_DEALTYPE_NONE }
public struct TradeHelperWrapperRoot { }
public enum TradeOffset { XSZC_TRADE_OFFSET_OPEN, XSZC_TRADE_OFFSET_CLOSE_YESTERDAY, XSZC_TRADE_OFFSET_CLOSE, XSZC_TRADE_OFFSET_CLOSETODAY, XSZC_TRADE_OFFSET_FORCECLOSE, XSZC_TRADE_OFFSET_NOUSE }
public enum TradeOrderState { XSZC_TRADE_ORDERSTATE_REJECTED, XSZC_TRADE_ORDERSTATE_PUT_THROUGH, XSZC_TRADE_ORDERSTATE_CAN_CAN, XSZC_TRADE_ORDERSTATE_PART_SUCC_CANCEL, XSZC_TRADE_ORDERSTATE_PART_SUCC, XSZC_TRADE_ORDERSTATE_REPORTED, XSZC_TRADE_ORDERSTATE_MARKET_REJECTED, XSZC_TRADE_ORDERSTATE_REPORTING, XSZC_TRADE_ORDERSTATE_USER_REJECTED, XSZC_TRADE_ORDERSTATE_REPORTED_CANCEL, XSZC_TRADE_ORDERSTATE_FILLED, XSZC_TRADE_ORDERSTATE_QUEQED, XSZC_TRADE_ORDERSTATE_PART_CANCEL, XSZC_TRADE_ORDERSTATE_USER_CANCELED, XSZC_TRADE_ORDERSTATE_UNREPORTED, XSZC_TRADE_ORDERSTATE_WAIT_REPORTING, XSZC_TRADE_ORDERSTATE_REPORTED_UNDEAL, XSZC_TRADE_ORDERSTATE_NOUSE }
public enum TradeOrderType { XSZC_TRADE_ORDERTYPE_LIMIT, XSZC_TRADE_ORDERTYPE_MARKET, XSZC_TRADE_ORDERTYPE_STOP, XSZC_TRADE_ORDERTYPE_STOP_LIMIT, XSZC_TRADE_ORDERTYPE_STOP_MARKET, XSZC_TRADE_ORDERTYPE_TRAILING_STOP, XSZC_TRADE_ORDERTYPE_TRAILING_STOP_LIMIT, XSZC_TRADE_ORDERTYPE_TRAILING_STOP_MARKET, XSZC_TRADE_ORDERTYPE_MARKET_ON_CLOSE, XSZC_TRADE_ORDERTYPE_LIMIT_ON_CLOSE, XSZC_TRADE_ORDERTYPE_EXERCISE, XSZC_TRADE_ORDERTYPE_REVERSE_EXERCISE, XSZC_TRADE_ORDERTYPE_BEST_5_OR_CANCEL, XSZC_TRADE_ORDERTYPE_BEST5_TO_LIMIT, XSZC_TRADE_ORDERTYPE_BEST1_TO_LIMIT, XSZC_TRADE_ORDERTYPE_BEST_OR_CANCEL, XSZC_TRADE_ORDERTYPE_ALL_OR_CANCEL }
public struct TradePositionHelperRoot { }
public enum TradePriceType { XSZC_TRADE_PRICETYPE_FIX, XSZC_TRADE_PRICETYPE_MKT, XSZC_TRADE_PRICETYPE_MARKETPRICE_OPTIMAL_PRICE, XSZC_TRADE_PRICETYPE_MARKETPRICE_LAST_ONE, XSZC_TRADE_PRICETYPE_MARKETPRICE_SELF_BEST_A_B, XSZC_TRADE_PRICETYPE_MARKETPRICE_OPPOSITE_BEST_A_B, XSZC_TRADE_PRICETYPE_MARKETPRICE_CLOSE }
public struct TradeProxyClientWrapperRoot { }
namespace XQAppWrapper
{
    public struct AccountQueryObserverWrapper { }
    public struct CloudFilterStockResultObserverWrapper { }
    public struct FieldDataAdapterWrapper { }
    public struct FilterStockResultObserverWrapper { }
    public struct XSTradeProxyClientObserverWrapper { }
    namespace ae
    {
        namespace __l2
        {
            public struct als { }
        }
    }
}
public struct XQSensorTriggerItem { }
public struct XQSymbolAlertCenterDataItem { }
namespace XSTradeAPI
{
    public struct BaseMessage { }
    public struct CancelMultiOrderMessage { }
    public struct CancelOrderMessage { }
    public struct MsgConnStateEventMessage { }
    public struct OrderRecord { }
}
public struct _ATL_WIN_MODULE70 { }
/// <summary>
/// _variant_t is empty here, while the comutil _variant_t derives from VARIANT and carries its type
/// tag and value.
/// </summary>
public struct _variant_t { }
public struct amj { }
public struct atz { }
namespace boost
{
    public struct akz
    {
        public struct has_fallback_type_ { }
    }
    public struct ala
    {
        public struct has_fallback_type_ { }
    }
    public struct alf { }
    public struct alg { }
    public struct ali { }
    public struct alj { }
    public struct alw { }
    public struct ano { }
    public struct apw { }
    namespace detail
    {
        namespace aligned_storage
        {
            public struct apf { }
        }
        public struct apd { }
        /// <summary>
        /// shared_count is empty here, while boost's holds a pointer to the sp_counted_base that
        /// keeps the reference counts.
        /// </summary>
        public struct shared_count { }
        public struct sp_any_pointer { }
        public struct sp_counted_base { }
        namespace variant
        {
            public struct apply_visitor_unrolled { }
            public struct apt { }
            public struct copy_into { }
        }
    }
    namespace exception_detail
    {
        public struct amp { }
        public struct error_info_container { }
    }
    namespace mpl
    {
        public struct alb { }
        public struct are { }
    }
    namespace signals2
    {
        namespace detail
        {
            public struct foreign_void_shared_ptr { }
            public struct foreign_void_weak_ptr { }
            public struct foreign_weak_ptr_impl_base { }
            public struct scope_guard_impl_base { }
            public struct trackable_pointee { }
        }
    }
}
namespace f
{
    public struct __clr_placement_new_t { }
}
namespace k
{
    public struct __clr_placement_new_t { }
}
namespace msclr
{
    namespace interop
    {
        namespace details
        {
            public struct ads { }
        }
    }
}
namespace std
{
    public struct BaseMessageHolder { }
    public struct BaseMessagePtr { }
    public struct BoundArgsTuple { }
    public struct BoundObserverCall { }
    public struct BoundObserverCallPair { }
    public struct CancelMultiOrderMessageHolder { }
    public struct CancelMultiOrderMessagePtr { }
    public struct CancelOrderMessageHolder { }
    public struct CancelOrderMessagePtr { }
    public struct DaqProxyClientHolder { }
    public struct DaqProxyClientPtr { }
    public struct DataHandlerPtr { }
    public struct GenericSharedPtr { }
    public struct IntRefTuple { }
    public struct MsgConnStateEventMessageHolder { }
    public struct MsgConnStateEventMessagePtr { }
    public struct ObserverCallback { }
    public struct ObserverCallbackBase { }
    public struct ObserverDeleter { }
    public struct ObserverRawHolder { }
    public struct ObserverWrapperPtr { }
    public struct OrderRecordHolder { }
    public struct OrderRecordPtr { }
    public struct OrderRecordPtrAllocator { }
    public struct OrderRecordPtrVector { }
    public struct OrderRecordPtrVectorPair { }
    public struct OrderRecordPtrVectorStorage { }
    public struct PlaceholderArg { }
    public struct StdString { }
    public struct StringValue { }
    public struct TradeProxyClientEventPtr { }
    public struct TradeProxyClientHolder { }
    public struct TradeProxyClientPtr { }
    public struct _Container_base0 { }
    public struct _Exact_args_t { }
    public struct _One_then_variadic_args_t { }
    public struct _Ref_count_base { }
    public struct _Value_init_tag { }
    public struct _Zero_then_variadic_args_t { }
    public struct aaf { }
    public struct abj { }
    public struct abk { }
    public struct abl { }
    public struct ack
    {
        public struct _Simple_reallocation_guard { }
    }
    public struct acl { }
    public struct adn { }
    public struct ado { }
    public struct adp
    {
        public struct _Reallocation_guard { }
    }
    public struct adq { }
    public struct ael { }
    public struct aem { }
    public struct aen { }
    public struct aeo { }
    public struct aep { }
    public struct aew { }
    public struct aff { }
    public struct afh { }
    public struct afo { }
    public struct afp { }
    public struct aft { }
    public struct aga { }
    public struct agb { }
    public struct agd { }
    public struct aip { }
    public struct aiq { }
    public struct ais { }
    public struct aiw { }
    public struct aix { }
    public struct ajc
    {
        public struct _Reallocation_guard { }
        public struct _Simple_reallocation_guard { }
    }
    public struct aje { }
    public struct ajf { }
    public struct ajg { }
    public struct ajh { }
    public struct ajm { }
    public struct ajn { }
    public struct ajq { }
    public struct ajr { }
    public struct ajv { }
    public struct ajw { }
    public struct ajx { }
    public struct ajz { }
    public struct akd { }
    public struct ake { }
    public struct akf { }
    public struct akh { }
    public struct akv { }
    public struct akx { }
    public struct aky { }
    public struct alo
    {
        public struct _Clear_guard { }
        public struct _Range_eraser { }
    }
    public struct alq
    {
        public struct _Clear_guard { }
        public struct _Range_eraser { }
    }
    public struct alr { }
    public struct alt { }
    public struct alu { }
    public struct alv { }
    public struct alx { }
    public struct alz { }
    public struct ama { }
    public struct amb { }
    public struct amc { }
    public struct amd { }
    public struct ame { }
    public struct amf { }
    public struct amg { }
    public struct amh { }
    public struct ami { }
    public struct amt { }
    public struct amu { }
    public struct amx { }
    public struct amz { }
    public struct ana { }
    public struct anb { }
    public struct anc { }
    public struct ane { }
    public struct anf { }
    public struct anj { }
    public struct anl { }
    public struct anm { }
    public struct anp { }
    public struct anq { }
    public struct ant { }
    public struct anw { }
    public struct any { }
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
    public struct aok { }
    public struct aol { }
    public struct aov { }
    public struct aox { }
    public struct apb { }
    public struct ape { }
    public struct apm { }
    public struct apn { }
    public struct apo { }
    public struct app { }
    public struct apu { }
    public struct arl { }
    public struct arm { }
    public struct arn { }
    public struct arr { }
    public struct ars { }
    public struct art { }
    public struct aru { }
    public struct arv { }
    public struct arw { }
    public struct arx { }
    public struct atu { }
    public struct atv { }
    public struct atw { }
    public struct atx { }
    public struct aty { }
    public struct aua { }
    public struct aub { }
    public struct auc { }
    public struct aud { }
    public struct aue { }
    public struct auf { }
    public struct aug { }
    public struct auh { }
    public struct auj { }
    public struct auk { }
    public struct aul { }
    public struct aum { }
    public struct aun { }
    public struct auo { }
    public struct aup { }
    public struct auq { }
    public struct aur { }
    public struct aus { }
    public struct auv { }
    public struct auw { }
    public struct aux { }
    public struct auy { }
    public struct auz { }
    public struct ava { }
    public struct avb { }
    public struct avc { }
    public struct avd { }
    public struct avg { }
    public struct dg { }
    public struct ep { }
    public struct fu { }
    public struct gk { }
    public struct hn { }
    public struct ho { }
    public struct hv { }
    public struct im { }
    public struct io { }
    public struct ir { }
    public struct jd { }
    public struct jq { }
    public struct ka { }
    public struct piecewise_construct_t { }
    public struct zu { }
}
namespace symbolcache
{
    public struct CSymbol { }
}
/// <summary>
/// tagVARIANT has no fields here, unlike the Win32 VARIANT with its vt tag and value union, so
/// VariantInit and VariantCopy below are given no layout to work on.
/// </summary>
public struct tagVARIANT { }
public struct type_info { }
namespace v
{
    public struct __clr_placement_new_t { }
}

public static unsafe partial class NativeRuntime
{
    /// <summary>
    /// The second parameter is int here, while MFC's AfxThrowArchiveException takes the archive
    /// name as an LPCTSTR that defaults to NULL.
    /// </summary>
    public static extern void AfxThrowArchiveException(int p0, int p1);
    public static extern void AfxThrowInvalidArgException();
    public static extern uint HeapSize(void* p0, uint p1, void* p2);
    public static extern int MessageBoxA(HWND__* p0, sbyte* p1, sbyte* p2, uint p3);
    public static extern char* SysAllocStringByteLen(sbyte* p0, uint p1);
    public static extern uint SysStringByteLen(char* p0);
    public static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);
    public static extern void VariantInit(tagVARIANT* p0);
    public static extern void _atexit_m(void* p0);
    public static extern void _com_issue_error(int p0);
    public static extern void cmr();
    public static extern void cnw(uint p0);
    public static extern void cnw(XQSymbolAlertCenterDataItem* p0);
    public static extern sbyte* cpl(std.gk* p0);
    public static extern void cpr(int p0);
    public static extern std.dg* cpr(std.dg* p0);
    public static extern void crq(std.dg* p0);
    public static extern void crt(std.dg* p0, std.dg* p1);
    public static extern void csx(void* p0, uint p1);
    public static extern void csx(uint p0, uint p1);
    public static extern void csx(int p0, uint p1);
    public static extern std.dg* ctq(std.dg* p0, sbyte* p1, uint p2);
    public static extern int cun(uint p0);
    public static extern void cwe(int p0);
    public static extern int cwh(CComCriticalSection* p0);
    public static extern void czj();
    public static extern void dfg(std.ado* p0, uint p1, std.dg** p2, std.dg** p3);
    public static extern void dfv(std.ack* p0);
    public static extern void dfv(uint p0);
    public static extern void dfy(std.ado* p0);
    public static extern void dfz(std.adp* p0);
    public static extern std.acl* dgn(std.ack* p0, std.dg* p1, std.dg* p2);
    public static extern std.acl* dgo(std.ack* p0, int p1, std.dg* p2, std.dg* p3);
    public static extern void djr();
    public static extern uint dju(std.ack* p0);
    public static extern uint djx(std.ado* p0);
    public static extern uint dka(std.adp* p0);
    public static extern void dqf(std.ack* p0, uint p1, std.acl** p2, std.acl** p3);
    public static extern std.ais* dry(std.ajc* p0, int p1, std.ais* p2);
    public static extern std.acl* dsb(std.ack* p0, int p1, std.acl* p2);
    public static extern void dtq(std.ais* p0, std.ais* p1);
    public static extern void dum();
    public static extern void dux(std.ais* p0, std.ais* p1);
    public static extern void duy(std.acl* p0, std.acl* p1);
    public static extern void dvi(std.acl* p0, std.acl* p1);
    public static extern void dvw(uint p0);
    public static extern void dxd(XQAppWrapper.FieldDataAdapterWrapper* p0);
    public static extern void dxh(XQAppWrapper.ae.__l2.als* p0, FieldPool.NotifyState p1, ATL.dd* p2, std.alt* p3);
    public static extern uint dzx(std.alo* p0, std.dg* p1);
    public static extern void ebb(std.alz* p0);
    public static extern void ebl(std.ame* p0);
    public static extern void ebs(std.amh* p0);
    public static extern void eci(boost.exception_detail.amp* p0, boost.exception_detail.error_info_container* p1);
    public static extern void ege(std.alo* p0, void* p1);
    public static extern void* egf(std.alo* p0, uint p1);
    public static extern void egw(std.alr* p0, std.dg* p1, uint* p2);
    public static extern void ejk(std.ame* p0);
    public static extern void ejm(std.alq* p0, void* p1);
    public static extern void* ejn(std.alq* p0, uint p1);
    public static extern void ekh(std.amh* p0);
    public static extern void ekq();
    public static extern void elg(std.amd* p0, std.piecewise_construct_t* p1, std.anw* p2, std.ep* p3);
    public static extern void elh(std.alr* p0, std.piecewise_construct_t* p1, std.anw* p2, std.ep* p3);
    public static extern void eni(uint p0);
    public static extern void enm(std.amd* p0, uint p1);
    public static extern void enu(int p0, std.akx* p1);
    public static extern void enw(int p0, std.aky* p1);
    public static extern void eoc(uint p0);
    public static extern void eqt();
    public static extern void ert(ImportResult* p0);
    public static extern int eud(std.art* p0, std.dg* p1);
    public static extern void eue(std.auf* p0, std.auj* p1);
    public static extern void eui(std.auh* p0, std.aum* p1);
    public static extern void euo(std.ado* p0, uint p1);
    public static extern void eut(std.adp* p0, uint p1, ATL.dd** p2, ATL.dd** p3);
    public static extern void evd(std.aus* p0);
    public static extern std.dg* evo(std.ado* p0, int p1, std.dg* p2);
    public static extern void ewb(std.adp* p0, uint p1, std._Value_init_tag* p2);
    public static extern int ewc(ATL.dd* p0, uint p1, std.adq* p2);
    public static extern int ewo(sbyte* p0, uint p1, sbyte* p2, uint p3);
    public static extern int eyo(std.auj* p0);
    public static extern int eyp(std.aum* p0);
    public static extern bool ezb(std.aur* p0, std.dg* p1, std.dg* p2);
    public static extern void ezk(std.avg* p0, std.piecewise_construct_t* p1, std.anw* p2, std.ep* p3);
    public static extern void far(std.avg* p0, uint p1);
    public static extern void fat(std.arn* p0);
    public static extern void* fgg(IconMap* p0, uint p1);
    public static extern void fjq(std.ObserverCallbackBase* p0);
    public static extern void fkh(std.BoundObserverCallPair* p0, std._One_then_variadic_args_t p1, Binding.ObserverMemberFunction* p2, XQAppWrapper.XSTradeProxyClientObserverWrapper** p3, std.PlaceholderArg* p4);
    public static extern ATL.dd* fos(ATL.dd* p0);
    public static extern void fos(int p0);
    public static extern void fos(int p0, ATL.dd* p1);
    public static extern ATL.dd* fos(ATL.dd* p0, ATL.dd* p1);
    public static extern void fot(ATL.dd* p0);
    public static extern void fov(sbyte* p0);
    public static extern sbyte* fpg(uint p0);
    public static extern char* fpw(ATL.no* p0);
    public static extern uint fqo(uint p0);
    public static extern void fqz(CStringArray* p0, int p1, ATL.dd* p2);
    public static extern void free(void* p0);
    public static extern int frg(ATL.CString* p0, sbyte* p1);
    public static extern uint frk(CArchive* p0, void* p1, uint p2);
    public static extern void frl(CArchive* p0, void* p1, uint p2);
    public static extern sbyte* ftd(void* p0);
    public static extern std.dg* fte(std.dg* p0, std.dg* p1);
    public static extern void fte(int p0, std.dg* p1);
}

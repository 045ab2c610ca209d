// Native functions the translated code calls beside same-named ones it holds (overloads of new,
// delete and of MFC members: the native module's own, no body here), and the module data it reads.
namespace MFCMIFC80;

internal partial class Module1
{
    internal static unsafe extern void cvd(re* p0, uint* p1);
    internal static unsafe extern void cwk(CWnd* p0, int p1, int p2, int p3, int p4, int p5);
    internal static unsafe extern void delete(void* p0);
    internal static unsafe extern void delete(void* p0, uint p1);
    internal static unsafe extern _TREEITEM* dwr(CTreeCtrl* p0, int p1, sbyte* p2, int p3, int p4, int p5, int p6, int p7, _TREEITEM* p8, _TREEITEM* p9);
    internal static unsafe extern int dws(CListCtrl* p0, int p1, int p2, sbyte* p3, int p4, int p5, int p6, int p7);
    internal static unsafe extern void* @new(uint p0);

    // the module's exit routine and data: the string with the message name and the registered id
    internal static unsafe extern void cqy();
    internal static unsafe sbyte* bju;
    internal static uint bmb;
}

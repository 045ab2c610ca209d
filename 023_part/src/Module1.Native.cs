// Native functions the translated code calls beside same-named ones it holds (native overloads,
// no body here), and the module data it reads.
internal partial class Module1
{
    internal static unsafe extern void delete(void* p0, uint p1);
    internal static unsafe extern void delete(void* p0);
    internal static unsafe extern void* @new(uint p0);

    // the module data: how many instances hold the trade API open
    internal static int arp;
}

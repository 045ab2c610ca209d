// Native functions the translated code calls beside same-named ones it holds (native overloads,
// no body here), and the module data it reads.
internal partial class Module1
{
    internal static unsafe extern void dgg(std.dg* p0, uint p1, sbyte p2);
    internal static unsafe extern std.dg* dgg(std.dg* p0, sbyte* p1, uint p2);

    // the module's exit routine and data
    internal static extern void czb();
    internal static unsafe void* bzw;
}

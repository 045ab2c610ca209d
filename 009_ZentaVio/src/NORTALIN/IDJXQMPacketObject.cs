/*
 * Contract for objects exposing a readable and writable string property Pt.
 */
namespace ZentaVio.NORTALIN
{
    public interface IDJXQMPacketObject
    {
        string Pt { get; set; }
    }
}

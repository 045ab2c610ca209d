/*
 * Names an equal (0) or not-equal (1) relation as an int-backed enum.
 */
namespace XQScriptParser.Object
{
    internal enum ArgRelation : int
    {
        equ = 0,
        neq = 1,
    }
}

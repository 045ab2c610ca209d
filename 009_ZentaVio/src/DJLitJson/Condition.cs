/*
 * Explicit values give the order InArray 0, InObject 1, NotAProperty 2, Property 3, Value 4.
 */
namespace DJLitJson
{
    using System.Runtime.CompilerServices;

    internal enum Condition
    {
        Property = 3,
        NotAProperty = 2,
        InObject = 1,
        InArray = 0,
        Value = 4
    }
}

/*
 * Internal delegate converting one untyped object into another object.
 */
namespace DJLitJson
{
    using System.Runtime.CompilerServices;

    internal delegate object ImporterFunc(object input);
}

/*
 * Internal delegate writing an untyped object to a LitJson JsonWriter.
 */
using LitJson;

namespace DJLitJson
{
    using System.Runtime.CompilerServices;

    internal delegate void ExporterFunc(object obj, JsonWriter writer);
}

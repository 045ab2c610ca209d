/*
 * Generic delegate writing a value of type T to a LitJson JsonWriter.
 */
using LitJson;

namespace DJLitJson
{
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}

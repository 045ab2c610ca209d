/*
 * Parameterless delegate returning an IJsonWrapper.
 */
using LitJson;

namespace DJLitJson
{
    public delegate IJsonWrapper WrapperFactory();
}

using LitJson;

namespace ZentaVio
{
    /// <summary>
    /// Inst_Object of the library's JsonData: the object members, or null when the value is not a
    /// JSON object (the LitJson package keeps that field private).
    /// </summary>
    public static class DJJsonDataExtension
    {
        extension(JsonData jsonData)
        {
            public JsonData Inst_Object
            {
                get { return jsonData.IsObject ? jsonData : null; }
            }
        }
    }
}

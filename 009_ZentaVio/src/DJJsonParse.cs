using System;
using System.Collections;
using System.Text;
using LitJson;

namespace ZentaVio
{
    /// <summary>
    /// IDJEventParse over JSON, the counterpart of DJXmlSaxParse: Serialize reads the members of a
    /// JSON object into the item map (values as text), Deserialize writes the map as a JSON object.
    /// </summary>
    public class DJJsonParse : IDJEventParse
    {
        public int Serialize(string mesg, EventParseSerializeCallback callback)
        {
            Hashtable itemMap = new Hashtable();
            // The callback only runs on success.
            int ret = Serialize(mesg, ref itemMap);
            if (ret == DJError.SUCCESS)
            {
                callback(itemMap);
            }
            return ret;
        }

        public int Serialize(string mesg, ref Hashtable itemMap)
        {
            int ret = DJError.SUCCESS;
            try
            {
                // Cleared first, so a parse failure leaves an empty map.
                itemMap.Clear();
                JsonData data = JsonMapper.ToObject(mesg);
                // Input that parses but is not an object, such as an array, gives an empty map and
                // still returns SUCCESS.
                if (data.IsObject)
                {
                    foreach (string key in ((IDictionary)data).Keys)
                    {
                        JsonData value = data[key];
                        // Strings are stored bare and everything else as JSON text.
                        // {"a":"x","b":5,"c":{"d":1}} gives a=x, b=5, c={"d":1}.
                        itemMap[key] = (value == null) ? null : (value.IsString ? (string)value : value.ToJson());
                    }
                }
            }
            catch (Exception ex)
            {
                ret = DJError.FAILED;
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("DJJsonParse::Serialize() Error {0}", ex.Message);
                FenroDex.LogException(sb, ex, 10);
            }
            return ret;
        }

        public int Deserialize(Hashtable itemMap, EventParseDeserializeCallback callback)
        {
            // Always returns SUCCESS.
            callback(Deserialize(itemMap));
            return DJError.SUCCESS;
        }

        public string Deserialize(Hashtable itemMap)
        {
            JsonData data = new JsonData();
            // Forces object type so an empty map yields {} rather than no text.
            data.SetJsonType(JsonType.Object);
            foreach (DictionaryEntry entry in itemMap)
            {
                if (entry.Key != null)
                {
                    // Every value is written as a JSON string, so 5 comes out as "5". A
                    // Serialize/Deserialize round trip turns numbers and nested objects into
                    // strings.
                    data[entry.Key.ToString()] = (entry.Value == null) ? null : new JsonData(entry.Value.ToString());
                }
            }
            return data.ToJson();
        }
    }
}

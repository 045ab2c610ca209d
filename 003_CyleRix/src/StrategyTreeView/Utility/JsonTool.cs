/*
 * Reads JSON from a file or a string into an object, and writes an object to a file as JSON, using
 * Newtonsoft.Json. The two loaders turn every failure into default(T), while the saver lets
 * exceptions escape to the caller.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace CyleRix.StrategyTreeView.Utility
{
    public static class JsonTool
    {
        /// <summary>
        /// JSON文件 反序列化对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static T JsonLoadByField<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return default(T);
            }
            T t;
            try
            {
                // Parsing goes through JArray, so the top-level JSON must be an array; malformed
                // text, a top-level object or a failed conversion is caught and gives default(T).
                t = JsonConvert.DeserializeObject<JArray>(
                    File.ReadAllText(filePath, Encoding.UTF8)).ToObject<T>();
            }
            catch (Exception)
            {
                t = default(T);
            }
            return t;
        }

        /// <summary>
        /// JSON字符串 反序列化对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="jsonCode"></param>
        /// <returns></returns>
        public static T JsonLoadByString<T>(string jsonCode)
        {
            // Null is not stopped here; GetBytes throws inside the try, so a null string also ends
            // as default(T).
            if (jsonCode == "")
            {
                return default(T);
            }
            T t;
            try
            {
                var utf8 = new UTF8Encoding();
                byte[] encodedBytes = Encoding.UTF8.GetBytes(jsonCode);
                t = JsonConvert.DeserializeObject<JArray>(
                    utf8.GetString(encodedBytes)).ToObject<T>();
            }
            catch (Exception)
            {
                t = default(T);
            }
            return t;
        }

        /// <summary>
        /// 保存为JSON文件
        /// </summary>
        public static bool JsonSave<T>(string filePath, T source)
        {
            // CreateText overwrites an existing file, and errors are not caught, so the method
            // never returns false.
            using (var file = File.CreateText(filePath))
            {
                JsonSerializer jsonSerializer = new JsonSerializer();
                jsonSerializer.Serialize(file, source);
            }
            return true;
        }

    }
}

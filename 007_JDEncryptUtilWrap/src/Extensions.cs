/*
 * Turns an object into a byte array for the encryption calls. A byte[] is returned as the same
 * instance, any other byte sequence is copied into a new array, and a string is encoded with
 * JDEncryptUtil.Encoding. That property is read on every call, so changing it beforehand changes
 * how strings become bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ConstrainedExecution;
using System.Text;

using EncryptUtil;
 
namespace JDEncryptUtilWrap
{
    static class Extensions
    {
        // 說明：
        // 目前暫不支援字串轉 byte[] 時可以指定編碼表，使用前可以先設置好，否則預設為 UTF8。

        static Encoding Encoding => JDEncryptUtil.Encoding;

        /// <summary>
        /// 永將物件轉換成位元組陣列。
        /// </summary>
        /// <param name="o">欲轉換的物件。</param>
        /// <returns>指定物件的位元組陣列。</returns>
        public static byte[] ToBytes(this object o)
        {
            byte[] res = null;

            if (o is byte[])
            {
                // NOTE: 放第一個是可能預期 byte[] 最常出現。 
                res = o as byte[];
            }
            else if (o is IEnumerable<byte>)
            {
                res = (o as IEnumerable<byte>).ToArray();
            }
            else if (o is string)
            {
                res = Encoding.GetBytes(o as string);
            }
            else
            {
                // Any other type ends here. A null argument also reaches this line, because every
                // `is` test fails on null, and o.GetType() then throws NullReferenceException.
                throw new InvalidOperationException($"不支援的類型，無法轉換 \"{o.GetType()}\" 到位元組。");
            }

            return res;
        }
    }
}

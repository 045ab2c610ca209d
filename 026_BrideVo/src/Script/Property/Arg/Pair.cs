/*
 * Key and value strings held together as an XML-serializable script argument, with a copy
 * constructor and a case-insensitive equality check.
 */
using static BrideVo.Xml.XmlHelper;
using System;

namespace BrideVo.Script.Property.Arg
{
    public class Pair : XmlSerializable
    {
        public Pair()
        {
        }

        public Pair(string s_key, string s_vlaue)
        {
            key = s_key;
            value = s_vlaue;
        }

        /// <summary>
        /// 複製建構式
        /// </summary>
        public Pair(Pair rhs)
        {
            key = rhs.key;
            value = rhs.value;
        }

        public string key { get; set; }
        public string value { get; set; }

        /// <summary>
        /// Two pairs match when both key and value are equal ignoring case. A null key or value on
        /// this side throws, and objects that are not a Pair fall back to the base comparison.
        /// </summary>
        public override bool Equals(XmlSerializable obj)
        {
            if (obj is Pair)
            {
                Pair obj2 = obj as Pair;

                return key.Equals(obj2.key, StringComparison.OrdinalIgnoreCase)
                    && value.Equals(obj2.value, StringComparison.OrdinalIgnoreCase);
            }
            else
                return base.Equals(obj);
        }
    }
}

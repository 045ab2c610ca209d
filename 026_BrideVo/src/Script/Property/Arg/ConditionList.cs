/*
 * XML-serializable condition types: a list type with no members of its own, and SubCondition,
 * which carries only a name that its copy constructor copies.
 */
using static BrideVo.Xml.XmlHelper;
using System.Xml.Serialization;

namespace BrideVo.Script.Property.Arg
{
    public class SubConditionList : XmlSerializable
    {
        public SubConditionList()
        {
        }
    }

    public class SubCondition : XmlSerializable
    {
        public SubCondition()
        {
        }

        public SubCondition(SubCondition rhs)
        {
            name = rhs.name;
        }

        public SubCondition(string s_name)
        {
            name = s_name;
        }

        public string name { get; set; }
    }
}

/*
 * Holds one constant's serialized attributes as plain strings (name, value, assembly, type, enum
 * value and return type), with no logic of its own.
 */
using System;
using static BrideVo.Xml.XmlHelper;

#pragma warning disable CS1591

namespace XQScriptParser.Object.ConstantName
{
    using XmlSerializable = BrideVo.Xml.XmlHelper.XmlSerializable;

    public class constant : XmlSerializable
    {
        public string name { get; set; }
        public string value { get; set; }
        public string assembly { get; set; }
        public string type { get; set; }
        public string enum_value {get; set; }
        public string rettype { get; set; }
    }
}

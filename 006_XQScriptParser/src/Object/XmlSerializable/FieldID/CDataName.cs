/*
 * Wraps a single string as a child marked XmlCDataNode, whose text and equality both come from
 * that string.
 */
using System;

using BrideVo.Attributes;
using static BrideVo.Xml.XmlHelper;

#pragma warning disable CS1591

namespace XQScriptParser.Object.XmlSerializable.FieldID
{
    using XmlSerializable = BrideVo.Xml.XmlHelper.XmlSerializable;

    [XmlCDataNode]
    public class CDataName : XmlSerializable
    {
        public string Value { get; set; }

        public CDataName(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }

        /// <summary>
        /// Compares ordinally, ignoring case, against obj's ToString, so a node holding "ABC"
        /// equals one holding "abc"; a null Value throws.
        /// </summary>
        public override bool Equals(XmlSerializable obj)
        {
            return Value.Equals(obj.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}

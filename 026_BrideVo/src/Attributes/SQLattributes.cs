/*
 * Declares five marker attributes that carry no data, so only their presence matters to the code
 * that looks them up. Three of them apply to properties and fields, and two apply to classes.
 * XmlName alone carries a value, the string Name, and it can be applied to any target.
 */
using System;

namespace BrideVo.Attributes
{
    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class SqliteIgnoreAttribute : Attribute
    {

    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class SQLiteIgnoreCaseAttribute : Attribute
    {

    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class XmlCDataNode : Attribute
    {

    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class XmlPCDataNode : Attribute
    {

    }

    [System.AttributeUsage(System.AttributeTargets.Property | System.AttributeTargets.Field)]
    public class IgnoreToString : Attribute
    {

    }

    [System.AttributeUsage(System.AttributeTargets.All)]
    public class XmlName : System.Attribute
    {
        public readonly string Name;
        public XmlName(string name)
        {
            Name = name;
        }
    }
}

/*
 * Loads the named constants of the embedded Constant.xml into one shared, case-insensitive table
 * and answers lookups on it. It can return the raw value of a constant, or an enum member or
 * object built by reflection from the assembly and type the constant names. It can also give a
 * constant's integer form when it belongs to a given enum, and its configured return type. Every
 * static method reads the single Global instance.
 */
using System;
using BrideVo.Common;
using System.Xml;
using System.Reflection;
using XQScriptParser.Node;

namespace XQScriptParser.Object
{
    internal class ConstantNameParser : DictionaryTemp<string, ConstantName.constant>
    {
        /// <summary>
        /// Keys are the constants' name fields, compared ignoring case under the current culture.
        /// Each constant element under /ConstantSec is deserialized and added. Any failure,
        /// including a missing resource, is rethrown wrapped with Constant.xml named in the
        /// message.
        /// </summary>
        public ConstantNameParser() : base(StringComparer.CurrentCultureIgnoreCase)
        {
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                string strConfig;
                using (System.IO.StreamReader sr = new System.IO.StreamReader(asm.GetManifestResourceStream("XQScriptParser.Config.Constant.xml")))
                {
                    strConfig = sr.ReadToEnd();
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strConfig);
                foreach (XmlElement eFunName in doc.SelectNodes("/ConstantSec/constant"))
                {
                    ConstantName.constant fun = BrideVo.Xml.XmlHelper.Deserialize<ConstantName.constant>(eFunName); ;
                    Add(fun.name, fun);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Parse Constant.xml with exception",ex);
            }
        }

        /// <summary>
        /// Set by a static field initializer, so a failure in the constructor surfaces on first use
        /// of the class, wrapped in a TypeInitializationException.
        /// </summary>
        protected static ConstantNameParser Global = new ConstantNameParser();

        /// <summary>
        /// Returns null for an unknown token, otherwise the value field of the matching constant.
        /// </summary>
        public static string ParseToValue(string strToken)
        {
            if (!ConstantNameParser.Global.ContainsKey(strToken))
            {
                return null;
            }
            return ConstantNameParser.Global[strToken].value;
        }

        public static T ParseToObject<T>(string strToken)
        {
            if (ConstantNameParser.Global.ContainsKey(strToken) == false)
                return default(T);
            // The constant's assembly field is loaded by name and searched for its type field; an
            // unknown type name gives null and thus default(T).
            Type ttype = System.Reflection.Assembly.Load(ConstantNameParser.Global[strToken].assembly).GetType(ConstantNameParser.Global[strToken].type);
            if (ttype == null)
                return default(T);
            // Enum types yield a named member. Any other type is instantiated through its
            // parameterless constructor and cast to T.
            if (ttype.IsEnum)
            {
                // Enum members are matched by exact, case-sensitive name. If no member matches,
                // default(T) is returned.
                // By member name: the enums carry aliases, and an alias value prints under one
                // of its names only.
                if (Enum.IsDefined(ttype, ConstantNameParser.Global[strToken].enum_value))
                    return (T)Enum.Parse(ttype, ConstantNameParser.Global[strToken].enum_value);
                return default(T);
            }
            else
                return (T)Activator.CreateInstance(ttype);
        }

        /// <summary>
        /// Value of a constant of enum T (as Constant.xml names its type), or -1 when the token is
        /// no constant of T.
        /// </summary>
        public static int ParseToIntOfExactEnum<T>(string strToken) where T : struct
        {
            // The constant's stored type must equal T's full name exactly, so a constant typed to
            // another enum returns -1 even when the member names agree. A constant of T whose
            // enum_value names no member still passes this check and yields 0, because
            // ParseToObject then returns default(T).
            if (!IsDefined(strToken) || ConstantNameParser.Global[strToken].type != typeof(T).FullName)
                return -1;
            return Convert.ToInt32(ParseToObject<T>(strToken));
        }

        public static bool IsDefined(string strFuncName)
        {
            return ConstantNameParser.Global.ContainsKey(strFuncName);
        }

        public static int GetReturnType(string strToken)
        {
            if (ConstantNameParser.Global.ContainsKey(strToken) == false)
                return 0;
            Type ttype = System.Reflection.Assembly.Load(ConstantNameParser.Global[strToken].assembly).GetType(ConstantNameParser.Global[strToken].type);
            if (ttype == null)
                return 0;
            int returnType;

            // For a non-enum type, the new instance is unboxed to int, which needs it to be a
            // boxed Int32.
            if (ttype.IsEnum)
            {
                // Members are compared by their ToString text, ordinal and case-sensitive, so a
                // member matches only under the name it prints as. The rettype field must also
                // parse as an integer, otherwise the loop goes on and 0 results.
                foreach (object item in Enum.GetValues(ttype))
                    if (item.ToString().Equals(ConstantNameParser.Global[strToken].enum_value) && int.TryParse(ConstantNameParser.Global[strToken].rettype, out returnType))
                        return returnType;
                return 0;
            }
            else
                return (int)Activator.CreateInstance(ttype);
        }



    }
}

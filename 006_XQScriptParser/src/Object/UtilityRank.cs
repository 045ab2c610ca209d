/*
 * Models the rank schema read from XML: identifiers, typed methods, an external service with its
 * supported script types, namespaces that own methods and a service, and functions with argument
 * lists. A namespace turns a positional Query into a call string for its service, with RankGroup
 * and RankRank giving the two formats, while RankFunctions checks a called function name against
 * the defined functions and the current script type. The name indexers do a linear,
 * case-insensitive scan that returns the first match or null.
 */
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Xml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace XQScriptParser.Object
{
    #region Rank Schema Definition - xml fields relative definotions

    internal class RankIdentifier
    {
        protected string m_strName;

        protected string m_strID;

        public string Name { get { return m_strName; } set { m_strName = value; } }

        public string ID { get { return m_strID; } set { m_strID = value; } }

        public override string ToString()
        {
            return string.Format("{0} {1}", Name, ID);
        }
    }

    internal class RankIdentifierCollection : ListTemp<RankIdentifier>
    {
        public bool Contains(String sName)
        {
            if (null != this[sName])
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks the list in order and returns the first identifier whose Name equals sName
        /// ignoring case, or null; an entry with a null Name throws when reached.
        /// </summary>
        public RankIdentifier this[string sName]
        {
            get
            {
                foreach (RankIdentifier ri in this)
                {
                    if (ri.Name.Equals(sName, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return ri;
                    }
                }
                return null;
            }
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }
    }

    internal class RankMethod : RankIdentifier
    {
        private RankType m_Type;

        public RankType Type { get { return m_Type; } set { m_Type = value; } }

        /// <summary>
        /// Converts the stored RankType to ELType and back with plain enum casts, so both enums
        /// must give each matching type the same numeric value.
        /// </summary>
        public ELType CommonType { get { return (ELType)m_Type; } set { m_Type = (RankType)value; } }

        public RankMethod()
        {
        }

        public RankMethod(RankMethod field)
        {
            this.m_Type = field.m_Type;
            this.m_strID = field.m_strID;
            this.m_strName = field.m_strName;
        }
    }

    internal class RankMethodCollection : ListTemp<RankMethod>
    {
        /// <summary>
        /// Builds a method from the element's attributes by passing it to
        /// XmlHelper.MappingAttributesToFields with public instance binding, then appends it.
        /// </summary>
        public void Add(XmlElement node)
        {
            RankMethod rm = new RankMethod();
            XmlHelper.MappingAttributesToFields<RankMethod>(node, rm, BindingFlags.Instance | BindingFlags.Public);
            Add(rm);
        }

        public bool Contains(string strName)
        {
            if (null != this[strName])
            {
                return true;
            }
            return false;
        }

        public RankMethod this[string strField]
        {
            get
            {
                foreach (RankMethod rm in this)
                {
                    if (rm.Name.Equals(strField, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return rm;
                    }
                }
                return null;
            }
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }
    }

    internal class RankExtSvc
    {
        private string m_sName;
        private string m_sType;
        private string m_sEnum;
        private string m_sSupport;

        private IEnumerable<ScriptType> ScriptTypes { get; set; }

        public RankExtSvc()
        {
        }

        /// <summary>
	    /// 解構
	    /// </summary>
        ~RankExtSvc()
        {
        }

        public string Name { get { return m_sName; } set { m_sName = value; } }

        public string Type { get { return m_sType; } set { m_sType = value; } }

        public string Enum { get { return m_sEnum; } set { m_sEnum = value; } }

        public string Support
        {
            get { return m_sSupport; }
            set
            {
                m_sSupport = value;
                // Select is deferred, so Enum.Parse runs, case-sensitively, each time ScriptTypes
                // is enumerated rather than here; an unknown or empty name throws only when
                // IsSupport runs.
                ScriptTypes = value.Split(';').Distinct().Select(s => System.Enum.Parse(typeof(ScriptType), s)).Cast<ScriptType>();
            }
        }

        /// <summary>
        /// Needs Support to have been set, since ScriptTypes starts null. An empty list counts as
        /// supporting every type; otherwise type must be among the parsed values.
        /// </summary>
        public bool IsSupport(ScriptType type)
        {
            if (!ScriptTypes.Any()) return true;

            return ScriptTypes.Contains(type);
        }

        public override string ToString()
        {
            return string.Format("{0} {1} {2} {3}", this.Name, this.Type, this.Enum, this.Support);
        }
    }

    /// <summary>
    /// Identifiers of one namespace, plus the method collection and service used to compose calls;
    /// the base Compose returns null and subclasses supply the format.
    /// </summary>
    internal class RankNamespace : ListTemp<RankIdentifier>
    {
        private RankExtSvc m_ExtSvc;

        private RankMethodCollection m_Methods = new RankMethodCollection();

        public RankNamespace()
        {
        }

        public RankIdentifier Add(XmlElement node)
        {
            RankIdentifier ri = new RankIdentifier();
            XmlHelper.MappingAttributesToFields<RankIdentifier>(node, ri, BindingFlags.Instance | BindingFlags.Public);
            Add(ri);
            return ri;
        }

        public bool Contains(string strIdentifier)
        {
            if (null != this[strIdentifier])
            {
                return true;
            }
            return false;
        }

        public RankIdentifier this[string strIdentifier]
        {
            get
            {
                foreach (RankIdentifier ri in this)
                {
                    if (ri.Name.Equals(strIdentifier, System.StringComparison.OrdinalIgnoreCase))
                    {
                        return ri;
                    }
                }
                return null;
            }
        }

        public virtual string Compose(Query queries)
        {
            return null;
        }

        public RankExtSvc Svc
        {
            get { return m_ExtSvc; }
            set { m_ExtSvc = value; }
        }

        public RankMethodCollection Methods
        {
            get { return m_Methods; }
            set { m_Methods = value; }
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }

        /// <summary>
        /// A list fixed at six slots, all starting null, that the named properties read and write
        /// by position: method name, group, symbol ID, field ID, back reference and frequency. Code
        /// that indexes it directly must use the same positions.
        /// </summary>
        public class Query : ListTemp<string>
        {
            public Query(string sMethodName = null, string sGroup = null, string sSymbolID = null, string sFieldID = null, string sBackRef = null, string sFreq = null) 
                : base(Enumerable.Repeat<string>(null, 6))
            {
                this[0] = sMethodName;
                this[1] = sGroup;
                this[2] = sSymbolID;
                this[3] = sFieldID;
                this[4] = sBackRef;
                this[5] = sFreq;
            }
            public string MethodName { get { return this[0]; } set { this[0] = value; } }
            public string Group { get { return this[1]; } set { this[1] = value; } }
            public string SymbolID { get { return this[2]; } set { this[2] = value; } }
            public string FieldID { get { return this[3]; } set { this[3] = value; } }
            public string BackRef { get { return this[4]; } set { this[4] = value; } }
            public string Freq { get { return this[5]; } set { this[5] = value; } }
        }
    }

    internal class RankGroup : RankNamespace
    {
        /// <summary>
        /// Picks the getter from the method's RankType and formats the call. MethodName must name
        /// an existing method, since a failed lookup gives null and reading Type then throws.
        /// Example: service S, a Numeric method with ID 7, group g, symbol X and no field, back
        /// reference or frequency gives S-&gt;GetGroupValue_Double(g, "X", 7, 0, 0).
        /// </summary>
        public override string Compose(Query queries)
        {
            string sReturnMethod;
            switch (Methods[queries.MethodName].Type)
            {
                case RankType.Numeric:
                    sReturnMethod = "GetGroupValue_Double";
                    break;
                case RankType.String:
                    sReturnMethod = "GetGroupValue_String";
                    break;
                case RankType.Bool:
                    sReturnMethod = "GetGroupValue_Bool";
                    break;
                default:
                    throw new System.Exception("Not support RankType.");
            }

            // Only the symbol ID is quoted; the other arguments go in as raw code text, and an
            // empty field, back reference or frequency falls back to the method's ID, 0 and 0.
            string sCompose = string.Format("{0}->{1}({2}, \"{3}\", {4}, {5}, {6})", 
                Svc.Name, 
                sReturnMethod,
                queries.Group, 
                queries.SymbolID, 
                string.IsNullOrEmpty(queries.FieldID) ? Methods[queries.MethodName].ID : queries.FieldID,
                string.IsNullOrEmpty(queries.BackRef) ? "0" : queries.BackRef, 
                string.IsNullOrEmpty(queries.Freq) ? "0" : queries.Freq);
            return sCompose;
        }
    }

    internal class RankRank : RankNamespace
    {
        /// <summary>
        /// Formats a call with an empty first argument, the method's ID and the back reference or
        /// 0. Example: service S, method ID 3 and back reference 2 give S-&gt;GetValue("", 3, 2).
        /// </summary>
        public override string Compose(Query queries)
        {
            return string.Format("{0}->GetValue(\"\", {1}, {2})", Svc.Name, Methods[queries.MethodName].ID, string.IsNullOrEmpty(queries.BackRef) ? "0" : queries.BackRef);
        }
    }

    internal class RankFunctionArgument
    {
        private RankIdentifierCollection m_Identifier;
        private string m_sType;

        public string Type { get { return m_sType; } set { m_sType = value; } }

        public RankFunctionArgument(RankIdentifierCollection ric)
        {
            m_Identifier = ric;
        }

        /// <summary>
        /// True when arg names one of this argument's identifiers, ignoring case.
        /// </summary>
        public bool Match(string arg)
        {
            return m_Identifier.Contains(arg.ToString());
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", Type, m_Identifier);
        }
    }

    internal class RankFunction : ListTemp<RankFunctionArgument>
    {
        private string m_sName;
        private string m_sProtoType;
        private string m_sSupport;

        public string Name { get { return m_sName; } set { m_sName = value; } }
        public string ProtoType { get { return m_sProtoType; } set { m_sProtoType = value; } }
        public string Support
        {
            get { return m_sSupport; }
            set
            {
                m_sSupport = value;
                ScriptTypes = value.Split(';').Distinct().Select(s => Enum.Parse(typeof(ScriptType), s)).Cast<ScriptType>();
            }
        }

        private IEnumerable<ScriptType> ScriptTypes { get; set; }

        public bool IsSupport(ScriptType type)
        {
            if (!ScriptTypes.Any()) return true;

            return ScriptTypes.Contains(type);
        }

        /// <summary>
        /// Compares only the function name with args[0], ignoring case, and args must hold at least
        /// one item; support for the script type is checked separately through IsSupport.
        /// </summary>
        public bool Match(ScriptType CurType, params string[] args)
        {
            return m_sName.Equals(args[0], StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Fills the numbered placeholders of ProtoType from args with string.Format; a placeholder
        /// beyond the supplied args throws FormatException. Example: prototype "F({0}, {1})" with
        /// args a and b gives F(a, b).
        /// </summary>
        public string Compose(string sBackRef, params object[] args)
        {
            return string.Format(m_sProtoType, args);
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }
    }

    internal class RankFunctions : ListTemp<RankFunction>
    {
        /// <summary>
        /// Stops at the first function whose name matches args[0]. It returns true when that
        /// function supports CurType and throws ELException E1030 with the position, the name and
        /// the type's culture name when it does not. Later functions with the same name are never
        /// checked, and false means no name matched.
        /// </summary>
        public bool Match(ScriptType CurType, int nLine, int nPos, params string[] args)
        {
            bool bMatch = false;
            foreach (RankFunction rf in this)
            {
                if (rf.Match(CurType, args))
                {
                    if (!rf.IsSupport(CurType))
                    {
                        throw (new ELException("E1030", nLine, nPos, args[0], CurType.ToCultureName()));
                    }
                    bMatch = true;
                    break;
                }
            }
            return bMatch;
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", this) + "]";
        }
    }
    #endregion
}

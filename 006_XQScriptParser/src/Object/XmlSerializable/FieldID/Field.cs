/*
 * Models field definitions held as trees. A Field carries scalar attributes plus child Names
 * (per-encoding names), an Abbrs list and an optional FieldParam. FieldSec holds the fields, and
 * each one added through Add or AddRange is checked against the existing fields and indexed by
 * name and abbreviation. As a result, FindByName and FindByAbbr are dictionary lookups, while
 * FindByELId and FindByXQTAId scan the children.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using BrideVo.Attributes;
using static BrideVo.Xml.XmlHelper;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object.XmlSerializable.FieldID;
using XQScriptParser.Object.ConstantName;

#pragma warning disable CS1591

namespace XQScriptParser.Object.XmlSerializable.FieldID
{
    using XmlSerializable = BrideVo.Xml.XmlHelper.XmlSerializable;

    public class Abbrs : XmlSerializable
    {
        /// <summary>
        /// Two lists are equal as soon as one abbreviation here is found in the other, e.g.
        /// [MA,SMA] equals [SMA,EMA]. An empty list equals nothing.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Abbrs))
                return false;

            foreach(var item in this)
            {
                if ((obj as Abbrs).Contains(item))
                    return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return  string.Format("[{0}]", string.Join(",", this.Select(item => item.ToString())));
        }

        /// <summary>
        /// Each child is cast to CDataName and compared case-insensitively, so "ma" matches "MA".
        /// </summary>
        public bool Contains(CDataName abbr)
        {
            foreach (var item in this)
            {
                if ((item as CDataName).Equals(abbr))
                    return true;
            }

            return false;
        }

        public List<string> GetNames()
        {
            return new List<string>(from item in GetChilds<CDataName>() select item.Value);
        }
    }

    public class Names : XmlSerializable
    {
        [XmlIgnore]
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Rebuilt from the children's text on every access, so changing the returned list does not
        /// change this Names.
        /// </summary>
        [XmlIgnore]
        public List<string> names { get { return this.Select(item => item.ToString()).ToList(); } }

        public Names(Encoding encoding)
        {
            Encoding = encoding;
        }

        /// <summary>
        /// Setting a code page replaces Encoding through Encoding.GetEncoding, which throws for an
        /// unknown code page.
        /// </summary>
        public int codepage
        {
            get { return Encoding.CodePage; }
            set { Encoding = Encoding.GetEncoding(value); }
        }

        public override string ToString()
        {
            return string.Format("{{{0},[{1}]}}", Encoding.EncodingName, string.Join(",", this.Select(item => item.ToString())));
        }

        public bool Contains(string name)
        {
            return this.Select(item => item.ToString()).Any(item => item.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Equal when the code pages match and every name here also appears in the other, by
        /// case-sensitive set difference. Extra names in the other object do not matter.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Names)
            {
                var o = obj as Names;
                return codepage == o.codepage && this.names.Except(o.names).Count() == 0;
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class NamesCollection : IEnumerable<Names>
    {
        private List<Names> m_collection = new List<Names>();

        public NamesCollection()
        {
            
        }

        public NamesCollection(IEnumerable<Names> collection)
        {
            m_collection = new List<Names>(collection);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable)m_collection).GetEnumerator();
        }
        
        IEnumerator<Names> IEnumerable<Names>.GetEnumerator()
        {
            return ((IEnumerable<Names>)m_collection).GetEnumerator();
        }

        /// <summary>
        /// With no encoding, returns the names from every group. Otherwise it returns only the
        /// groups whose Encoding is == to the argument.
        /// </summary>
        public List<string> GetNames(Encoding encoding = null)
        {
            List<string> ls = new List<string>();

            foreach (var item in this)
            {
                if (encoding != null)
                {
                    if(item.Encoding == encoding)
                        ls.AddRange(item.names);
                }
                else
                    ls.AddRange(item.names);
            }

            return ls;
        }

        /// <summary>
        /// If a group with the same Encoding exists, the new names are appended to it as CDataName
        /// children and item itself is not stored. Otherwise item becomes a new group.
        /// </summary>
        public void Add(Names item)
        {
            foreach(var element in this)
            {
                if(element.Encoding == item.Encoding)
                {
                    item.names.ForEach(n => element.Add(new CDataName(n)));
                    return;
                }
            }

            m_collection.Add(item);
        }

        /// <summary>
        /// Against another collection, the result is true when each of its groups equals some group
        /// here, and also true for an empty collection. Against a string, it is true when any group
        /// holds exactly that name, compared case-sensitively.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj is NamesCollection)
            {
                var coll = obj as NamesCollection;
                bool result = true;

                foreach(var item in coll)
                {
                    result = Contains(item);

                    if(!result)
                        break;
                }

                return result;
            }

            if(obj is string)
            {
                foreach(var item in this)
                {
                    if(item.names.Contains(obj as string))
                        return true;
                }

                return false;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public bool Contains(Names names)
        {
            foreach(var item in this)
            {
                if (item.Equals(names))
                    return true;
            }

            return false;
        }
    }

    [XmlName("Param")]
    public class FieldParam : XmlSerializable
    {
        public ELType Type;
        public string List;
        public string Default;

        /// <summary>
        /// Splits List on ';' and keeps empty entries, so "a;;b" gives three items, the middle one
        /// empty; a null List throws.
        /// </summary>
        public List<string> GetParamListCollection()
        {
            List<string> collection = new List<string>();
            string[] keys = List.Split(';');

            foreach (string key in keys)
            {
                collection.Add(key);
            }

            return collection;
        }
    }

    public class Field : XmlSerializable
    {
        public string ScriptType { get; set; }

        /// <summary>
        /// Parsed on every access: "A;A;B" yields A and B once each. A name that is not a
        /// ScriptType member makes Enum.Parse throw.
        /// </summary>
        public IEnumerable<ScriptType> ScriptTypes
        {
            get { return ScriptType.Split(';').Distinct().Select(s => Enum.Parse(typeof(ScriptType), s)).Cast<ScriptType>(); }
        }

        public string ELId;
        public string XQField;
        public int XQTAId;
        public ELType Type;
        public FieldType FieldType;
        public string Category;
        public string Description;
        public string Freq;
        public string Unit;
        public int Group;
        public int Realtime;

        /// <summary>
        /// Joins in braces the values of public fields not marked IgnoreToString, skipping nulls.
        /// Properties such as ScriptType are left out, and int fields always appear.
        /// </summary>
        public override string ToString()
        {
            var str = "{";
            bool first = true;

            foreach (var field in this.GetType().GetFields().Where(item => item.GetCustomAttributes(typeof(IgnoreToString), false).FirstOrDefault() == null))
            {
                var value = field.GetValue(this);

                if (value != null)
                {
                    if (!first)
                        str += ",";
                    else
                        first = false;

                    str += string.Format("{0}", value.ToString());
                }
            }

            str += "}";

            return str;
        }

        /// <summary>
        /// Each ';'-separated part is parsed as an integer and cast, e.g. "1;5" gives 1 and 5. The
        /// sequence is lazy, so a non-numeric part throws only when the sequence is enumerated.
        /// </summary>
        public IEnumerable<XSFreq> GetXSFreqCollection()
        {
            return Freq.Split(';').Select(x => (XSFreq)Int32.Parse(x));
        }

        public NamesCollection GetNames()
        {
            return new NamesCollection(GetChilds<Names>());
        }

       /// <summary>
       /// Returns the first Abbrs child, or null when the field has none.
       /// </summary>
       public Abbrs GetAbbrs()
        {
            return GetChilds<Abbrs>().FirstOrDefault();
        }

        public FieldParam GetParam()
        {
            return GetChilds<FieldParam>().FirstOrDefault();
        }
    }

    public class FieldSec : XmlSerializable
    {
        /// <summary>
        /// Maps a name, ignoring case, to fields; only the first field registered under that name
        /// is kept.
        /// </summary>
        private Dictionary<string, List<Field>> NameCache = new Dictionary<string, List<Field>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps an abbreviation to every field declaring it, in insertion order; lookups return the
        /// first.
        /// </summary>
        private Dictionary<string, List<Field>> AbbrCache = new Dictionary<string, List<Field>>(StringComparer.OrdinalIgnoreCase);

        public FieldSec()
        {
        }

        public FieldSec(IEnumerable<Field> fids)
            : base(fids)
        {
        }

        public Field FindByName(string name)
        {
            if (!NameCache.ContainsKey(name))
                return null;

            return NameCache[name].FirstOrDefault();
        }

        public Field FindByAbbr(string abbr)
        {
            if (!AbbrCache.ContainsKey(abbr))
                return null;

            return AbbrCache[abbr].FirstOrDefault();
        }

        /// <summary>
        /// Linear scan with case-sensitive Equals; a field whose ELId is null throws.
        /// </summary>
        public Field FindByELId(string elid)
        {
            foreach (Field field in this)
            {
                if (field.ELId.Equals(elid))
                    return field;
            }

            return null;
        }

        public Field FindByXQTAId(int xqtaid)
        {
            foreach (Field field in this)
            {
                if (field.XQTAId == xqtaid)
                    return field;
            }

            return null;
        }

        /// <summary>
        /// Throws InvalidDataException when an existing field shares a script type, has equal Abbrs
        /// (one common abbreviation is enough) and has a different XQTAId. A field that passes is
        /// then indexed in both caches. Non-Field items skip the checks and go straight to the base
        /// list.
        /// </summary>
        public override void Add(XmlSerializable item)
        {
            if(item is Field)
            {
                var tt = item as Field;

                foreach(var element in GetChilds<Field>())
                {

                    foreach(var st1 in element.ScriptTypes)
                    {
                        if(tt.ScriptTypes.Contains(st1))
                            if (tt.GetAbbrs() != null &&
                                element.GetAbbrs() != null &&
                                tt.GetAbbrs().Equals(element.GetAbbrs()) &&
                                tt.XQTAId != element.XQTAId)
                                {
                                    throw new InvalidDataException(string.Format("不同欄位同時支援同種腳本且縮寫字與 XQTAId 一樣，會引起混淆。\n{0}\n{1}\n", element.ToString(), item.ToString()));
                                }
                    }
                }

                // A name already present keeps pointing at the earlier field, so FindByName
                // returns the first field added under that name.
                foreach (var name in tt.GetNames().GetNames())
                {
                    if (!NameCache.ContainsKey(name))
                        NameCache.Add(name, new List<Field>(new Field[] { tt }));
                }

                if (tt.GetAbbrs() != null)
                {
                    foreach (var abbr in tt.GetAbbrs().GetNames())
                    {
                        if (!AbbrCache.ContainsKey(abbr))
                            AbbrCache.Add(abbr, new List<Field>());

                        AbbrCache[abbr].Add(tt);
                    }
                }
            }
             
            base.Add(item);
        }

        /// <summary>
        /// Routes each item through Add so that validation and caching also apply to ranges.
        /// </summary>
        public override void AddRange(IEnumerable<XmlSerializable> list)
        {
            foreach (var item in list)
            {
                Add(item);
            }
        }
    }
}

/*
 * Loads field definitions from four XML configuration files under the system directory into one
 * list, then indexes them by script type, by field type, and by both together. A single private
 * instance, created when the class is first used, holds the list and the three index dictionaries.
 * Static query methods read them under a shared reader lock. Reload builds fresh collections
 * outside the lock and then swaps all four references in under a writer lock. Queries hand back
 * the cached collections and Field objects themselves, not copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Xml;
using System.IO;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Xml;
using XQScriptParser.Object.XmlSerializable.FieldID;

namespace XQScriptParser.Object
{
    public class FieldIDParser
    {
        /// <summary>
        /// The private constructor loads at once, so the shared instance never exists without its
        /// indexes.
        /// </summary>
        private FieldIDParser()
        {
            Reload();
        }

        public void Reload()
        {
            // Files are appended in this fixed order, so m_Fields keeps file order and document
            // order within each file. If any read throws, nothing below is assigned and the
            // previous indexes stay in use.
            var fids = ReadFieldFromXmlFile(GlobalConfig.SystemDir + $"Config\\XSTAField.xml");
            fids.AddRange(ReadFieldFromXmlFile(GlobalConfig.SystemDir + $"Config\\XSQuoteField.xml"));
            fids.AddRange(ReadFieldFromXmlFile(GlobalConfig.SystemDir + $"Config\\XSFilterField.xml"));
            fids.AddRange(ReadFieldFromXmlFile(GlobalConfig.SystemDir + $"Config\\XSSymbolInfoField.xml"));
            // scripttype_cache is filled as a side effect of the aggregate below. For each script
            // type it gets the per-field-type sets concatenated in FieldType enum order, so its
            // order can differ from file order.
            var scripttype_cache = new Dictionary<ScriptType, FieldSec>();
            // ScriptType.None gets no entry in any index, and FieldType.KData is skipped at every
            // level. Fields of the KData type therefore appear only in m_Fields.
            var cached = (from st in Enum.GetValues(typeof(ScriptType)).Cast<ScriptType>().Distinct()
                             where (!st.Is(ScriptType.None))
                             select st).Aggregate(new Dictionary<ScriptType, Dictionary<FieldType, FieldSec>>(), (Dictionary<ScriptType, Dictionary<FieldType, FieldSec>> L1, ScriptType stype) =>
                             {
                                 var stype_cache = new FieldSec();
                                 L1.Add(stype, (from ft in Enum.GetValues(typeof(FieldType)).Cast<FieldType>().Distinct()
                                                   where (!ft.Is(FieldType.KData))
                                                   select ft).Aggregate(new Dictionary<FieldType, FieldSec>(), (Dictionary<FieldType, FieldSec> L2, FieldType ftype) =>
                                                   {
                                                       // A field lands in a bucket only when its
                                                       // ScriptTypes lists this script type and its
                                                       // FieldType matches exactly. A field listing several
                                                       // script types is added to each of their buckets as
                                                       // the same object.
                                                       var b = fids.GetChilds<Field>().Aggregate(new FieldSec(), (FieldSec L3, Field fid) =>
                                                       {
                                                           if (fid.ScriptTypes.Contains(stype) && fid.FieldType.Equals(ftype))
                                                           {
                                                               L3.Add(fid);
                                                           }
                                                           return L3;
                                                       });
                                                       stype_cache.AddRange(b);
                                                       L2.Add(ftype, b);
                                                       return L2;
                                                   }));                                 
                                 scripttype_cache.Add(stype, stype_cache);
                                 return L1;
                             });
            // FieldTypeCache ignores script types: each key holds every loaded field of that type,
            // in file order.
            var _f = (from ft in Enum.GetValues(typeof(FieldType)).Cast<FieldType>().Distinct()
                         where (!ft.Is(FieldType.KData))
                         select ft).Aggregate(new Dictionary<FieldType, FieldSec>(), (Dictionary<FieldType, FieldSec> L1, FieldType ftype) =>
                         {
                             L1.Add(ftype, (from fid in fids.GetChilds<Field>()
                                            where (fid.FieldType.Equals(ftype))
                                            select fid).Aggregate(new FieldSec(), (FieldSec L2, Field fid) =>
                                            {
                                                L2.Add(fid);
                                                return L2;
                                            }));
                             return L1;
                         });
            try
            {
                // All four indexes are built before the writer lock is taken, so readers wait only
                // for these reference assignments. A reader that already obtained a collection
                // keeps the old one, which is replaced rather than modified.
                s_lock.AcquireWriterLock(s_lock_timeout);
                m_Fields = fids;
                Cached = cached;
                ScriptTypeCache = scripttype_cache;
                FieldTypeCache = _f;
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        private FieldSec m_Fields { get; set; }
        private Dictionary<ScriptType, FieldSec> ScriptTypeCache { get; set; }
        private Dictionary<FieldType, FieldSec> FieldTypeCache { get; set; }
        private Dictionary<ScriptType, Dictionary<FieldType, FieldSec>> Cached { get; set; }

        protected FieldSec ReadFieldFromXml(XmlDocument doc)
        {
            var fids = new FieldSec();
            foreach (XmlElement field_elem in doc.SelectNodes("/FieldSec/Field"))
            {
                Field field_obj = new Field();
                // Attributes of the Field element are copied by the helper onto public instance
                // members of the new Field.
                BrideVo.Xml.XmlHelper.MappingAttributesToFields(field_elem, field_obj, BindingFlags.Instance | BindingFlags.Public);
                foreach (XmlElement names_elem in field_elem.SelectNodes("Names"))
                {
                    // int.Parse throws if the codepage attribute is absent or not a number, and
                    // Encoding.GetEncoding throws for an unknown codepage. Either failure aborts
                    // the whole load.
                    var names_obj = new Names(Encoding.GetEncoding(int.Parse(names_elem.GetAttribute("codepage"))));
                    // Every child node, not only elements, contributes its InnerText as a name.
                    foreach (XmlNode name_child_elem in names_elem.ChildNodes)
                    {
                        names_obj.Add(new CDataName(name_child_elem.InnerText));
                    }
                    field_obj.Add(names_obj);
                }
                foreach (XmlElement abbrs_elem in field_elem.SelectNodes("Abbrs"))
                {
                    var abbrs_obj = new Abbrs();
                    foreach (XmlNode name_child_elem in abbrs_elem.ChildNodes)
                    {
                        abbrs_obj.Add(new CDataName(name_child_elem.InnerText));
                    }
                    field_obj.Add(abbrs_obj);
                }

                //获取字段参数
                FieldParam param_obj = new FieldParam();
                var param_elem = field_elem.SelectSingleNode("Param");
                if (param_elem != null)
                {
                    if (param_elem.NodeType == XmlNodeType.Element)
                    {
                        BrideVo.Xml.XmlHelper.MappingAttributesToFields(param_elem as XmlElement, param_obj, BindingFlags.Instance | BindingFlags.Public);
                    }
                }

                // A FieldParam is added even when no Param element exists, left with its defaults,
                // so every loaded Field carries one.
                field_obj.Add(param_obj);
                fids.Add(field_obj);
            }
            return fids;
        }

        protected FieldSec ReadFieldFromResource(string sResourceName)
        {
            // GetManifestResourceStream returns null for an unknown resource name, which makes the
            // StreamReader constructor throw ArgumentNullException.
            using (var sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(sResourceName)))
            {
                var doc = new XmlDocument();
                string strXmlContent = sr.ReadToEnd();
                doc.LoadXml(strXmlContent);
                return ReadFieldFromXml(doc);
            }
        }

        protected FieldSec ReadFieldFromXmlFile(string sFilepath)
        {
            return ReadFieldFromXml(XmlHelper.LoadXmlWithEncoding(sFilepath));
        }

        public static Field FindByNameAndScriptType(string name, ScriptType script_type)
        {
            try
            {
                s_lock.AcquireReaderLock(s_lock_timeout);
                // Surrounding double quotes are trimmed first. ScriptTypeCache has no
                // ScriptType.None key, so passing None throws KeyNotFoundException.
                return Global.ScriptTypeCache[script_type].FindByName(name.Trim('\"')); 
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        public static Field QueryByAbbr(string abbr, ScriptType script_type, params FieldType[] ftype)
        {
            try
            {
                s_lock.AcquireReaderLock(s_lock_timeout);
                FieldSec fsec = null;
                // Narrowing by field type applies only with a real script type. With None, any
                // ftype values are ignored and every loaded field is searched.
                if ((!(script_type.Is(ScriptType.None))) && ftype.Any())
                {
                    fsec = new FieldSec();
                    foreach (FieldType _ftype in ftype)
                    {
                        // Each pass unions the next bucket into the set built so far. For ftype
                        // {A, B}, the result holds A's fields, then those of B not already
                        // present.
                        fsec = new FieldSec(fsec.Union(Global.Cached[script_type][_ftype]).Cast<Field>());
                    }
                }
                else
                {
                    fsec = script_type.Is(ScriptType.None) ? Global.m_Fields : Global.ScriptTypeCache[script_type];
                }

                // Both the query and each stored abbreviation are lowercased, so "\"MA\"" matches
                // a stored "ma". The first match in set order wins, and null means none matched.
                abbr = abbr.Trim('\"').ToLower();
                Field fid = null;
                foreach (var _fid in fsec.GetChilds<Field>())
                {
                    Abbrs abbrs = _fid.GetAbbrs();
                    if (abbrs != null)
                    {
                        if (abbrs.GetNames().Any(name => { return name.ToLower() == abbr; }))
                        {
                            fid = _fid;
                            break;
                        }
                    }
                }
                return fid;
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        /// <summary>
        /// Returns 1 when the abbreviation is found for the given script type, 0 when only another
        /// script type knows it, and -1 when no script type does.
        /// </summary>
        public static int IsSupportedByAbbrAndScriptType(string abbr, ScriptType scrript_type)
        {
            try
            {
                s_lock.AcquireReaderLock(s_lock_timeout);
                if (QueryByAbbr(abbr, scrript_type) != null)
                {
                    return 1;
                }

                // This stage passes abbr to CDataName unchanged, without the quote trimming and
                // lowercasing that QueryByAbbr applies.
                CDataName o_abbr = new CDataName(abbr);
                foreach (ScriptType st in (from _st in Enum.GetValues(typeof(ScriptType)).Cast<ScriptType>().Distinct()
                                           where (!_st.Is(ScriptType.None))
                                           select _st))
                {
                    if (st != scrript_type)
                    {
                        var lists = Global.ScriptTypeCache[st];
                        foreach (var list in lists)
                        {
                            // Each FieldSec entry is cast to Field, and its children are scanned
                            // for the Abbrs object that holds its abbreviations.
                            foreach (var xobj in (Field)list)
                            {
                                if (xobj is Abbrs && (xobj as Abbrs).Contains(o_abbr))
                                {
                                    return 0;
                                }
                            }
                        }
                    }
                }
                return -1;
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        public static FieldSec GetFields(ScriptType script_type)
        {
            try
            {
                s_lock.AcquireReaderLock(s_lock_timeout);
                // The cached FieldSec itself is returned, so changes a caller makes to it alter
                // the shared index until the next Reload. ScriptType.None has no key and throws.
                return Global.ScriptTypeCache[script_type];
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        public static FieldSec GetFields(FieldType field_type)
        {
            try
            {
                s_lock.AcquireReaderLock(s_lock_timeout);
                // FieldType.KData has no key here, so requesting it throws KeyNotFoundException.
                return Global.FieldTypeCache[field_type];
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        public static FieldSec Fields
        {
            get
            {
                try
                {
                    s_lock.AcquireReaderLock(s_lock_timeout);
                    // Unlike the indexes, this list includes fields of the KData type.
                    return Global.m_Fields;
                }
                finally
                {
                    s_lock.ReleaseLock();
                }
            }
        }
        /// <summary>
        /// Without a script type, the whole loaded list is searched, and any ftype values are
        /// ignored.
        /// </summary>
        public static Field QueryByName(string fname, ScriptType stype = ScriptType.None, params FieldType[] ftype)
        {
            try
            {
                s_lock.AcquireReaderLock(s_lock_timeout);
                fname = fname.Trim('\"');
                FieldSec fsec = null;
                if ((!(stype.Is(ScriptType.None))) && ftype.Any())
                {
                    fsec = new FieldSec();
                    foreach (FieldType _ftype in ftype)
                    {
                        fsec = new FieldSec(fsec.Union(Global.Cached[stype][_ftype]).Cast<Field>());
                    }
                }
                else
                {
                    fsec = stype.Is(ScriptType.None) ? Global.m_Fields : Global.ScriptTypeCache[stype];
                }

                // Matching is by substring, not equality, so "Close" also finds a field whose name
                // is "PrevClose". The first such field in set order is returned, or null.
                return fsec.GetChilds<Field>().FirstOrDefault(fid => fid.GetNames().Any(name => name.Contains(fname)));
            }
            finally
            {
                s_lock.ReleaseLock();
            }
        }

        private static ReaderWriterLock s_lock = new ReaderWriterLock();
        /// <summary>
        /// Both reader and writer acquisitions wait at most five seconds.
        /// </summary>
        private static TimeSpan s_lock_timeout = new TimeSpan(0, 0, 5);
        /// <summary>
        /// Static initializers run in textual order, so s_lock and s_lock_timeout already exist
        /// when this constructor calls Reload. Moving this line above them would leave the lock
        /// null during the first load.
        /// </summary>
        private static FieldIDParser Global = new FieldIDParser();

    }
}

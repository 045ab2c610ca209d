/*
 * Models the script field catalog and answers field lookups for the parser. XSFieldManager loads
 * the four field XML files from the system config folder in parallel into one shared task. XSField
 * and its helper classes wrap single XML elements and read their attributes on each access rather
 * than caching them. Lookups filter and order fields by the field-type priority XSFieldExtension
 * gives each script type. They then match a text first against names in any code page and then
 * against abbreviations.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;

using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using System.Xml.Linq;
using System.IO;
using System.Threading.Tasks;

namespace XQScriptParser.Object
{
    /// <summary>
    /// A view over one Field element: each property reads the element anew, so edits to Source show
    /// at once, and a missing attribute makes the casting properties throw on access.
    /// </summary>
    internal class XSField : IEquatable<XSField>
    {
        public string ELId => this.Source.Attribute("ELId").Value;
        public string XQField => this.Source.Attribute("XQField").Value;
        public int XQTAId => (int)this.Source.Attribute("XQTAId");
        public ELType Type => (ELType)(int)this.Source.Attribute("Type");
        /// <summary>
        /// Semicolon-separated integers, e.g. "1;3" gives script types 1 and 3.
        /// </summary>
        public IEnumerable<ScriptType> ScriptTypes => this.Source.Attribute("ScriptType").Value.Split(';').Select(i => (ScriptType)int.Parse(i));
        public FieldType FieldType => (FieldType)(int)this.Source.Attribute("FieldType");
        public IEnumerable<int> Category => this.Source.Attribute("Category").Value.Split(';').Select(i => int.Parse(i));
        public string Description => this.Source.Element("Desc").Value;
        /// <summary>
        /// Unlike the others, this returns null rather than an empty sequence when the Freq
        /// attribute is absent.
        /// </summary>
        public IEnumerable<XSFreq> Freqs => this.Source.Attribute("Freq")?.Value.Split(';').Select(i => (XSFreq)int.Parse(i));
        public string Unit => this.Source.Attribute("Unit").Value;
        public int Group => (int)this.Source.Attribute("Group");
        public int Realtime => (int)this.Source.Attribute("Realtime");
        public XSFieldNames Names => new XSFieldNames(this.Source);
        public XSFieldAbbrs Abbrs => this.Source.Element("Abbrs") != null ? new XSFieldAbbrs(this.Source.Element("Abbrs")) : null;
        public XSFieldParam Param => this.Source.Element("Param") != null ? new XSFieldParam(this.Source.Element("Param")) : null;
        public bool IsSupportTA => (bool)this.Source.Attribute("IsSupportTA");

        public XElement Source { get; set; }

        public XSField(XElement e)
        {
            this.Source = e;
        }

        /// <summary>
        /// Copies the other field's element, so the new field gets its own XQField and XQTAId
        /// without changing the original.
        /// </summary>
        public XSField(Tuple<string, int> tuple, XSField field)
        {
            XElement newSource = new XElement(field.Source);
            newSource.Attribute("XQField").Value = tuple.Item1;
            newSource.Attribute("XQTAId").Value = tuple.Item2.ToString();
            this.Source = newSource;
        }

        /// <summary>
        /// Equality is by XQField only, ordinal and case-sensitive; a null argument throws instead
        /// of returning false.
        /// </summary>
        public bool Equals(XSField other)
        {
            if (other == null)
                throw new System.ArgumentNullException(nameof(other));

            return this.XQField.Equals(other.XQField);
        }
    }

    internal class XSFieldAbbrs
    {
        public XElement Source { get; }

        /// <summary>
        /// Every child node must be a CDATA section, since each is cast to XCData.
        /// </summary>
        public IEnumerable<string> Values => this.Source.Nodes().Cast<XCData>().Select(i => i.Value);

        public XSFieldAbbrs(XElement e)
        {
            this.Source = e;
        }

        public bool Contains(string abbr)
        {
            // Compared with the manager's shared comparer, which ignores case ordinally unless it
            // is replaced.
            return this.Values.Contains(abbr, XSFieldManager.StringComparer);
        }

        public override string ToString()
        {
            return "[ " + string.Join(", ", this.Values) + " ]";
        }
    }

    public static class XSFieldExtension
    {
        /// <summary>
        /// The list order is the priority: lookups sort fields by the index of their FieldType in
        /// it. Script types outside the three groups throw.
        /// </summary>
        public static List<FieldType> GetFieldPriority(this ScriptType stype, EngineMode mode = default(EngineMode))
        {
            switch (stype)
            {
                case ScriptType.Indicator:
                case ScriptType.AutoTrade:
                case ScriptType.Sensor:
                    return new List<FieldType>() { FieldType.TA, FieldType.Quote };

                case ScriptType.Filter:
                case ScriptType.Rank:
                case ScriptType.ValueFunction:
                    return new List<FieldType> { FieldType.Filter, FieldType.Quote };

                case ScriptType.Function:
                    return new List<FieldType>() { FieldType.TA, FieldType.Quote, FieldType.SymbolInfo, FieldType.Filter };

                default:
                    throw new Exception($"腳本類型 \"{stype}\" 未定義適當的欄位順序。");
            }
        }
    }

    internal class XSFieldManager
    {
        /// <summary>
        /// Code page whose first name XSFieldNames.DefaultName returns.
        /// </summary>
        public static int DefaultCodePage { get; set; } = 1252;
        public static StringComparer StringComparer { get; set; } = StringComparer.OrdinalIgnoreCase;

        /// <summary>
        /// Loaded in this order, which Task.WhenAll keeps, so the combined sequence lists TA,
        /// quote, filter and symbol-info fields in turn.
        /// </summary>
        public static IEnumerable<string> FieldFiles { get; set; } = new string[]
        {
            "XSTAField.xml",
            "XSQuoteField.xml",
            "XSFilterField.xml",
            "XSSymbolInfoField.xml"
        };

        /// <summary>
        /// Set by its initializer before the static constructor body runs, and that body then
        /// starts loading at once.
        /// </summary>
        protected static XSFieldManager Manager { get; set; } = new XSFieldManager();

        private Task<IEnumerable<XSField>> m_task;
        private object m_mtx = new object();

        /// <summary>
        /// Waits for the current load while holding the lock, so concurrent callers queue behind
        /// one another. A failed file load surfaces as an AggregateException from Result. When no
        /// task exists yet, a reload starts and is awaited.
        /// </summary>
        public IEnumerable<XSField> AllFields
        {
            get
            {
                lock (m_mtx)
                {
                    if (this.m_task != null)
                        return this.m_task.Result;

                    var task = this.Reload();
                    this.m_task = task;
                    return task.Result;
                }
            }
        }

        #region Static constructor
        static XSFieldManager()
        {
            Manager.Reload();
        }
        #endregion

        protected Task<IEnumerable<XSField>> LoadFieldsAsync(IEnumerable<string> files)
        {
            return Task.Run(() =>
            {
                var tasks = files.Select(file => Task.Run(() =>
                {
                    // Opened for asynchronous reads with a 4096-byte buffer, while still letting
                    // others read the file.
                    using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
                    {
                        return XDocument.Load(fs);
                    }
                })).ToArray();

                // The outer Task.Run unwraps this continuation's task. The sequence it yields is
                // deferred, so each enumeration of AllFields builds new XSField wrappers over the
                // same loaded elements.
                return Task.WhenAll(tasks).ContinueWith(prev =>
                    prev.Result.SelectMany(doc =>
                        doc.Root.Elements("Field").Select(i => new XSField(i))));
            });
        }

        protected static XSField QueryByNameOrAbbr(string name_or_abbr, IEnumerable<XSField> fields)
        {
            // Names of every field are tried before any abbreviation, so a name in a low-priority
            // field wins over an abbreviation in a high-priority one.
            XSField match_by_name = fields.FirstOrDefault(f => f.Names.Contains(name_or_abbr));
            if (match_by_name != null)
                return match_by_name;
            else
                return fields.FirstOrDefault(f => f.Abbrs?.Contains(name_or_abbr) ?? false);
        }

        public Task<IEnumerable<XSField>> Reload()
        {
            lock (this.m_mtx)
            {
                // Paths are SystemDir followed by Config\ and the file name, so SystemDir must end
                // with a path separator.
                var task = this.LoadFieldsAsync(FieldFiles.Select(file => GlobalConfig.SystemDir + $@"Config\{file}"));
                // Replacing the task under the lock means AllFields returns the newest load;
                // earlier results are not merged.
                this.m_task = task;
                return task;
            }
        }

        public static IEnumerable<XSField> QueryAllByAbbr(string abbr, ScriptType script_type, EngineMode mode)
        {
            var index_priority = script_type.GetFieldPriority(mode);
            // Not filtered by script type or priority list, and a FieldType outside the list gets
            // index -1, so it sorts ahead of listed ones. OrderBy is stable, so ties keep file
            // order.
            return Manager.AllFields.OrderBy(f => index_priority.IndexOf(f.FieldType))
                             .Where(f => f.Abbrs?.Contains(abbr) ?? false);
        }

        public static XSField QueryExact(string name_or_abbr, ScriptType script_type, IEnumerable<FieldType> field_priority = null)
        {
            // Surrounding double quotes are dropped, so the token Close written in quotes becomes
            // Close.
            name_or_abbr = name_or_abbr.Trim('"');
            // An explicit field_priority replaces the script type's default list, and only field
            // types in the chosen list are searched.
            var index_priority = field_priority?.ToList() ?? script_type.GetFieldPriority();
            var sorted_orefraw_fields = Manager.AllFields.Where(i => i.ScriptTypes.Contains(script_type))
                                                 .Where(i => index_priority.Contains(i.FieldType))
                                                 .OrderBy(f => index_priority.IndexOf(f.FieldType));
            return QueryByNameOrAbbr(name_or_abbr, sorted_orefraw_fields);
        }

        public static XSField QueryIsFieldExist(string name_or_abbr)
        {
            name_or_abbr = name_or_abbr.Trim('"');
            // Ignores script type and priority, taking the first field in file order whose name or
            // abbreviation matches.
            return Manager.AllFields.Where(i => i.Names.Contains(name_or_abbr) || (i.Abbrs?.Contains(name_or_abbr) ?? false)).FirstOrDefault();
        }
    }

    internal class XSFieldNames
    {
        public XElement Source { get; }

        /// <summary>
        /// One item per Names element, holding its codepage attribute and its CDATA values.
        /// </summary>
        public IEnumerable<XSFieldNameItem> Values => this.Source.Elements("Names").Select(i => new XSFieldNameItem()
        {
            CodePage = (int)i.Attribute("codepage"),
            Values = i.Nodes().Cast<XCData>().Select(ii => ii.Value) 
        });

        /// <summary>
        /// First name under the default code page. It throws InvalidOperationException when no
        /// Names element has that code page or that element has no value; the indexer does the same
        /// for any code page.
        /// </summary>
        public string DefaultName => this.Values.First(i => i.CodePage == XSFieldManager.DefaultCodePage).Values.First();
        public string this[int codePage] => this.Values.First(i => i.CodePage == codePage).Values.First();

        public XSFieldNames(XElement e)
        {
            this.Source = e;
        }

        public bool Contains(string name)
        {
            // Searches the names of every code page.
            return this.Values.Any(i => i.Values.Contains(name, XSFieldManager.StringComparer));
        }

        public override string ToString()
        {
            return "[ " + string.Join(", ", this.Values) + " ]";
        }
    }

    internal class XSFieldNameItem
    {
        public int CodePage { get; set; }
        public IEnumerable<string> Values { get; set; }

        public override string ToString()
        {
            // With code page 1252 and names Close and C this prints (1252)[ "Close", "C" ], and
            // with no names (1252)[ ].
            return $"({CodePage})[ { (this.Values.Any() ? string.Join(", ", this.Values.Select(i => "\"" + i + "\"")) + " " : null)}]";
        }
    }

    internal class XSFieldParam
    {
        public XElement Source { get; }
        public ELType ELType => (ELType)(int)this.Source.Attribute("Type");
        /// <summary>
        /// Semicolon-separated allowed values; the List attribute must exist.
        /// </summary>
        public IEnumerable<string> Values => this.Source.Attribute("List").Value.Split(';');
        /// <summary>
        /// Empty string when there is no Default attribute.
        /// </summary>
        public string DefaultValue => this.Source.Attribute("Default")?.Value??string.Empty;

        public XSFieldParam(XElement e)
        {
            this.Source = e;
        }

        public bool Contains(string name)
        {
            return this.Values.Contains(name, XSFieldManager.StringComparer);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Antlr;
using Antlr4.Runtime;
using Antlr4.Runtime.Tree;
using Newtonsoft.Json;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Extra;
using XQScriptParser.Node;
using XQScriptParser.Var;
using static BrideVo.Util.Utils;

namespace XQScriptParser
{
    /// <summary>
    /// The ANTLR driver of the parser: the grammar in 021 parses the script, ELListenerImp builds
    /// the declaration and expression nodes into NodeMap, ELVisitorImp builds the statements, and
    /// the first error collected on the way is raised.
    /// </summary>
    public partial class ELParserImp
    {
        internal int m_seqNo;
        internal VarMap m_varmap;
        internal GlobalConfig m_config = null;
        internal BrideVo.Script.IFunctionTracker functionTracker;

        public ELParserImp(BrideVo.Script.IFunctionTracker tracker, GlobalConfig config)
        {
            functionTracker = tracker;
            m_config = config;
        }

        /// <summary>
        /// The script being parsed; its inputs, plots and extras are filled while parsing.
        /// </summary>
        public ScriptDoc CurrentScript { get; internal set; }

        public EngineMode engineMode => functionTracker?.Mode ?? default(EngineMode);

        public List<FieldType> FieldPriority { get; set; }

        /// <summary>Frequencies every field call of the script supports (their intersection).</summary>
        public List<XSFreq> UsedFreqs { get; set; } = new List<XSFreq>();

        /// <summary>Frequencies given explicitly to field calls, smallest first.</summary>
        public List<XSFreq> FieldUsedFreqs { get; set; } = new List<XSFreq>();

        /// <summary>Frequencies the script prefers (SetBarFreq), which win over UsedFreqs.</summary>
        public IEnumerable<XSFreq> PreferFreqs { get; set; } = Enumerable.Empty<XSFreq>();

        public Dictionary<AlignMode, string> UsedAlignMode { get; set; } = new Dictionary<AlignMode, string>();

        /// <summary>Node built for each parse rule, keyed by its context.</summary>
        internal ParseTreeProperty<SENode> NodeMap { get; private set; } = new ParseTreeProperty<SENode>();

        /// <summary>Errors of the lexer, the parser and every rule, in the order they were found.</summary>
        internal List<Exception> ParseExceptions { get; private set; } = new List<Exception>();

        /// <summary>The input declarations seen so far ("input:...;" lines); local ranks start with them.</summary>
        internal StringBuilder ParentInputContext { get; private set; } = new StringBuilder();

        /// <summary>
        /// Position of the rule whose node is being built: nodes of the constructor form that
        /// takes the parser read it.
        /// </summary>
        internal ELNodeInfo CurrentNodeInfo { get; set; }

        /// <summary>Line and 0-based column of CurrentNodeInfo, as nodes of the older form read them.</summary>
        internal TokenPosition m_parser => new TokenPosition(CurrentNodeInfo);

        internal class TokenPosition
        {
            public TokenPosition(ELNodeInfo info)
            {
                LineNumber = info?.LineNumber ?? 0;
                LinePosition = info == null ? 0 : info.LinePosition - 1;
            }

            public int LineNumber { get; }
            public int LinePosition { get; }
        }

        /// <summary>The parser running on this flow (set by Parse).</summary>
        private static readonly System.Threading.AsyncLocal<ELParserImp> s_current = new System.Threading.AsyncLocal<ELParserImp>();

        /// <summary>
        /// Nodes of the older constructor form take the parser; the listener and visitor hand them
        /// the node info of the rule instead, which stands for the running parser placed at that
        /// rule.
        /// </summary>
        public static implicit operator ELParserImp(ELNodeInfo info)
        {
            var parser = s_current.Value;
            if (parser == null)
                throw new InvalidOperationException("No script is being parsed.");
            parser.CurrentNodeInfo = info;
            return parser;
        }

        internal int GetNextSeqNo()
        {
            return m_seqNo++;
        }

        internal string GetTokenText(int nIndex) => CurrentNodeInfo?.TokenText ?? string.Empty;

        internal int GetTokenLineNumber(int nIndex) => m_parser.LineNumber;

        internal int GetTokenLinePosition(int nIndex) => m_parser.LinePosition;

        public bool AnalysisMode { get; set; }
        public int m_ScriptScore { get; set; } = 0;
        public bool SolveDependency { get; set; }
        public bool SetExecType { get; set; } = false;
        public uint SetTimerModeTimes { get; set; } = 0;

        /// <summary>Outlier methods set at script level so far; each may be set once.</summary>
        public HashSet<string> HaveSetRemoveOutlier { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void SetAnalysisMode(bool mode)
        {
            AnalysisMode = mode;
        }

        /// <summary>
        /// Parse the script into tree.
        /// </summary>
        /// <param name="script">script document</param>
        /// <returns>tree structure</returns>
        public IELTree Parse(ScriptDoc script)
        {
            using (new TimeMeasureLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, script))
            {
                s_current.Value = this;
                CurrentScript = script;
                m_seqNo = 0;
                NodeMap = new ParseTreeProperty<SENode>();
                ParseExceptions = new List<Exception>();
                ParentInputContext = new StringBuilder();
                UsedFreqs = new List<XSFreq>();
                FieldUsedFreqs = new List<XSFreq>();
                PreferFreqs = Enumerable.Empty<XSFreq>();
                UsedAlignMode = new Dictionary<AlignMode, string>();
                HaveSetRemoveOutlier = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                ELTreeImp tree = new ELTreeImp((ScriptType)script.Scripttype);
                m_varmap = tree.GetCurrentVarMap();

                // A function (and a value function) returns through RetVal, which takes the
                // script's return type; sensor, filter, rank and auto-trade scripts have a numeric
                // RetVal (their translators declare _RetVal).
                if (script.Scripttype == (int)ScriptType.Function || script.Scripttype == (int)ScriptType.ValueFunction)
                    m_varmap.CreateVar(0, "RetVal", script.RetType, true, false, true, false, 0);
                else if (script.Scripttype == (int)ScriptType.Sensor || script.Scripttype == (int)ScriptType.Filter
                    || script.Scripttype == (int)ScriptType.Rank || script.Scripttype == (int)ScriptType.AutoTrade)
                    m_varmap.CreateVar(0, "RetVal", ELType.Numeric, false, false, true, false, 0);

                string strEL = script.XS ?? string.Empty;
                // The source text is passed through this transform before the grammar sees it, so
                // error positions refer to the transformed text.
                UnityWord.Global.transfer(ref strEL);

                var errorListener = new ELErrorListenerImp(ParseExceptions);
                var lexer = new ELLexer(new AntlrInputStream(strEL));
                lexer.RemoveErrorListeners();
                lexer.AddErrorListener(errorListener);
                var tokens = new CommonTokenStream(lexer);
                var parser = new ELParser(tokens) { ErrorHandler = new ELErrorStrategy() };
                parser.RemoveErrorListeners();
                parser.AddErrorListener(errorListener);

                var program = parser.program();
                ThrowFirstError();

                ParseTreeWalker.Default.Walk(new ELListenerImp(ref tree, this), program);
                ThrowFirstError();

                tree.Root = new ELVisitorImp(ref tree, tokens, this).Visit(program) as SEStatement;
                ThrowFirstError();

                Fin();
                return tree;
            }
        }

        /// <summary>
        /// Raises the first collected error: an ELException as it is, any other exception as E1001
        /// holding it.
        /// </summary>
        private void ThrowFirstError()
        {
            var first = ParseExceptions.FirstOrDefault();
            if (first == null)
                return;
            if (first is ELException)
                throw first;
            throw new ELException("E1001", (ELNodeInfo)null, first.Message) { };
        }

        /// <summary>
        /// Writes what the walk gathered into the script: supported frequencies, alignment,
        /// sorted plots and, in analysis mode, score and used fields.
        /// </summary>
        protected void Fin()
        {
            List<XSFreq> freqs = null;
            if (PreferFreqs.Any())
            {
                freqs = PreferFreqs.ToList();
            }
            else
            {
                if (FieldUsedFreqs.Any())
                {
                    UsedFreqs.Remove(FieldUsedFreqs.Min());
                    UsedFreqs.Insert(0, FieldUsedFreqs.Min());
                }
                freqs = UsedFreqs;
            }
            if (freqs.Any())
            {
                if (freqs.Contains(XSFreq.OneMinute) && !freqs.Contains(XSFreq.TenSec))
                    freqs.Insert(freqs.IndexOf(XSFreq.OneMinute) + 1, XSFreq.TenSec);
                if (freqs.Contains(XSFreq.OneMonth) && !freqs.Contains(XSFreq.ThreeMonth))
                    freqs.Insert(freqs.IndexOf(XSFreq.OneMonth) + 1, XSFreq.ThreeMonth);
                if (freqs.Contains(XSFreq.Aggregate3Day) && !freqs.Contains(XSFreq.Min3))
                    freqs.Insert(freqs.IndexOf(XSFreq.Aggregate3Day) + 1, XSFreq.Min3);

                var scriptExtra = new BrideVo.Script.Property.Extra.script();
                scriptExtra.Query<freq>().support = string.Join(";", freqs.Select(p => ((int)p).ToString()));
                CurrentScript.Extra.Set(scriptExtra);
            }

            CurrentScript.PlotList.Sort();

            if (UsedAlignMode.Any())
            {
                SetAlign x = new SetAlign();
                x.val = string.Join(";", UsedAlignMode.Select(p => $"{(int)p.Key},{p.Value}"));
                CurrentScript.Extra.Set(x);
            }

            if (AnalysisMode == true)
            {
                CurrentScript.Extra.Query<ScriptScore>().val = $"{CurrentScript.ScriptScore}";
                UsedFieldList x = new UsedFieldList();
                x.val = JsonConvert.SerializeObject(CurrentScript.AnalysisField);
                CurrentScript.Extra.Set(x);
            }
            CurrentScript = null;
        }
    }
}

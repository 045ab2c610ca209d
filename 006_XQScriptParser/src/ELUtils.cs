using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Antlr;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Node;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser
{
    /// <summary>
    /// Name resolution the listener and visitor share: declared and pre-declared variables, return
    /// values, local ranks, built-in and user functions.
    /// </summary>
    internal static class ELUtils
    {
        /// <summary>
        /// The variable of that name in the scope. Value1..99 and Condition1..99 need no
        /// declaration: the first use declares them (number and bool) in the scope.
        /// </summary>
        public static IVarBase HandleAlreadyDeclaredVar(int nScopeIndex, string strText, VarMap varMap)
        {
            // A variable already declared in the scope takes precedence over the pre-declared
            // names.
            IVarBase varBase = varMap.GetVar(nScopeIndex, strText);
            if (varBase != null)
                return varBase;
            // The created variable is stored in the asked scope, so later uses of the name find it
            // above.
            if (UtilityTranslate.isPreDeclNum(strText))
                return varMap.CreateVar(nScopeIndex, strText, ELType.Numeric, false, false, true, false, 0);
            if (UtilityTranslate.isPreDeclCond(strText))
                return varMap.CreateVar(nScopeIndex, strText, ELType.TrueFalse, false, false, true, false, 0);
            return null;
        }

        /// <summary>
        /// A function returns by assigning its own name (or RetVal); inside a local rank the
        /// rank's name stands for its RetVal; Ret is RetVal's short name wherever RetVal is
        /// declared (the value-function wrappers 010 and 030 write "ret = value1"). Returns null
        /// for any other name.
        /// </summary>
        public static IVarBase HandleReturnValue(int nScopeIndex, string strText, VarMap varMap, ScriptDoc script, string strLocalRankName, ELNodeInfo info)
        {
            // Three cases apply. The rank's name counts only inside that rank. The script's name
            // and RetVal count only in functions and value functions. Ret counts everywhere.
            bool isReturnName =
                (!string.IsNullOrEmpty(strLocalRankName) && strText.Equals(strLocalRankName, StringComparison.OrdinalIgnoreCase))
                || ((script.Scripttype == (int)ScriptType.Function || script.Scripttype == (int)ScriptType.ValueFunction)
                    && (strText.Equals(script.Name, StringComparison.OrdinalIgnoreCase) || strText.Equals("RetVal", StringComparison.OrdinalIgnoreCase)))
                || strText.Equals("Ret", StringComparison.OrdinalIgnoreCase);
            if (!isReturnName)
                return null;
            // Falling back to scope 0 lets inner scopes reach the script-level RetVal. The result
            // is null when neither scope declares it.
            return varMap.GetVar(nScopeIndex, "RetVal") ?? varMap.GetVar(0, "RetVal");
        }

        public static SELocalRankBase IsExistLocalRank(string strText, VarMap varMap)
        {
            return varMap.GetLocalRank(strText);
        }

        /// <summary>
        /// A local rank script of the function tracker called by name, or null.
        /// </summary>
        public static SENode HandleUserLocalRankFuncCall(string strText, ELParserImp parser, SENodeList args, ELNodeInfo info)
        {
            // The match is case-insensitive and the first one wins. A missing tracker or list
            // gives null.
            var rank = parser.functionTracker?.GetLocalRankList()?.FirstOrDefault(s => s.Name != null && s.Name.Equals(strText, StringComparison.OrdinalIgnoreCase));
            if (rank == null)
                return null;
            ELParserImp p = info;
            // A missing argument list becomes an empty one, so nodes never get null.
            return new SEUserFuncCall(p, rank, args ?? new SENodeList(p), p.CurrentScript);
        }

        /// <summary>
        /// Built-in functions that have a node class of their own; null for any other name.
        /// </summary>
        public static SENode IsFunctionNode(string strIdentifier, ELNodeInfo info, ELParserImp parser, SENodeList args, VarMap varMap)
        {
            ELParserImp p = info;
            // This is set before any node is built, and it stays set even when no name matches.
            parser.m_varmap = varMap;
            args = args ?? new SENodeList(p);
            // The canonical spelling from the built-in table is passed to nodes when known;
            // otherwise the text as written is used.
            string FunctionLiteral = BIFNameParser.Global.ParseToString(strIdentifier);
            if (FunctionLiteral == null)
            {
                FunctionLiteral = strIdentifier;
            }
            // The keys ignore case. The constructors sit behind lambdas so that only the matched
            // node is built. Names that share a node class, such as Buy, Sell, Short and Cover,
            // get told apart through FunctionLiteral. SetBackBar and SetBarBack are one function,
            // as are GetBackBar and GetBarBack.
            var dict = new Dictionary<string, Func<SENode>>(StringComparer.OrdinalIgnoreCase)
            {
                { "GetQuote", () => new SEGetQuote(p, args) },
                { "GetField", () => new SEGetField(p, args) },
                { "GetSymbolField", () => new SEGetSymbolField(p, args) },
                { "SetBarFreq", () => new SESetBarFreq(p, args, p.CurrentScript) },
                { "GetFieldName", () => new SEGetFieldName(p, args)},
                { "GetFreq", () => new SEGetFreq(p, args) },
                { "File", () => new SEFile(p, args) },
                { "NoPlot", () => new SENoPlot(p, args, null) },
                { "SetAlign", () => new SESetAlign(p, args, p.CurrentScript) },
                { "CurrentDate", () => new SECurrentDate(p, FunctionLiteral, args) },
                { "CurrentTime", () => new SECurrentTime(p, FunctionLiteral, args) },
                { "Print", () => new SEPrint(p, FunctionLiteral, args) },
                { "Text", () => new SEText(p, FunctionLiteral, args) },
                { "StrCompare", () => new SEStrCompare(p, FunctionLiteral, args) },
                { "SetTotalBar", () => new SESetTotalBar(p, FunctionLiteral, args) },

                { "SetFirstBarDate", () => new SESetFirstBarDate(p, FunctionLiteral, args) },
                { "GetInfo", () => new SEGetInfo(p, FunctionLiteral, args) },
                { "SetTBMode", () => new SESetTBMode(p, FunctionLiteral, args) },
                { "SetBarMode", () => new SESetBarMode(p, FunctionLiteral, args) },

                { "SetValueFunction", () => new SESetValueFunction(p, FunctionLiteral, args) },
                { "GetBarOffset", () => new SEGetBarOffset(p, FunctionLiteral, args) },

                { "GetSymbolInfo", () => new SEGetSymbolInfo(p, args) },
                { "GetSymbolFieldDate", () => new SEGetSymbolFieldDate(p, args) },
                { "GetFieldStartOffset", () => new SEGetFieldStartOffset(p, args) },
                { "GetSymbolFieldStartOffset", () => new SEGetSymbolFieldStartOffset(p, args)},
                { "GetFieldTotalCount", () => new SEGetFieldTotalCount(p, args)},
                { "GetSymbolFieldTotalCount", () => new SEGetSymbolFieldTotalCount(p, args)},

                { "Buy", () => new SESetPosition(p, FunctionLiteral, args) },
                { "Sell", () => new SESetPosition(p, FunctionLiteral, args) },
                { "Short", () => new SESetPosition(p, FunctionLiteral, args) },
                { "Cover", () => new SESetPosition(p, FunctionLiteral, args) },
                { "SetPosition", () => new SESetPosition(p, FunctionLiteral, args) },
                { "Position", () => new SEPosition(p, FunctionLiteral, args) },

                { "Filled", () => new SEFilled(p, FunctionLiteral, args) },
                { "FilledRecordCount", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordDate", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordTime", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordTimeMS", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordPrice", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordQty", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordBS", () => new SEFilledRecord(p, FunctionLiteral, args) },
                { "FilledRecordIsRealTime", () => new SEFilledRecord(p, FunctionLiteral, args) },

                { "Alert", () => new SEAlert(p, FunctionLiteral, args) },
                { "AddSpread", () => new SEAddSpread(p, FunctionLiteral, args) },
                { "FilledAvgPrice", () => new SEFilledAvgPrice(p, FunctionLiteral, args) },
                { "Market", () => new SEMarket(p, FunctionLiteral, args) },
                { "MaxList", () => new SEMaxMinList(p, FunctionLiteral, args) },
                { "MaxList2", () => new SEMaxMinList(p, FunctionLiteral, args) },
                { "MinList", () => new SEMaxMinList(p, FunctionLiteral, args) },
                { "MinList2", () => new SEMaxMinList(p, FunctionLiteral, args) },

                { "GetFieldTime", () => new SEGetFieldTime(p, args) },
                { "GetSymbolFieldTime", () => new SEGetSymbolFieldTime(p, args)},
                { "SetBackBar", () => new SetBackBar(p, FunctionLiteral, args) },
                { "SetBarBack", () => new SetBackBar(p, FunctionLiteral, args) },
                { "DefaultBuyPrice", () => new SEDefaultBuyPrice(p, FunctionLiteral, args) },
                { "DefaultSellPrice", () => new SEDefaultSellPrice(p, FunctionLiteral, args) },
                { "IsMarketPrice", () => new SEIsMarketPrice(p, FunctionLiteral, args) },
                { "GetBackBar", () => new SEGetBackBar(p, FunctionLiteral, args) },
                { "GetBarBack", () => new SEGetBackBar(p, FunctionLiteral, args) },
                { "SetPlotStyle", () => new SESetPlotSytle(p, FunctionLiteral, args) },
                { "RGB", () => new SERGB(p, FunctionLiteral, args) },
                { "PlaySound", () => new SEPlaySound(p, FunctionLiteral, args) },
                { "CancelAllOrders", () => new SECancelAllOrders(p, FunctionLiteral, args) },
                { "PlotLine", () => new SEPlotLine(p, FunctionLiteral, args) },
                { "PlotK", () => new SEPlotK(p, FunctionLiteral, args) },
                { "PlotFill", () => new SEPlotFill(p, FunctionLiteral, args) },
                { "EncodeTime", () => new SEEncodeTime(p, FunctionLiteral, args) },
                { "StrStartWith", () => new SEStrStartWith(p, FunctionLiteral, args) },
                { "StrEndWith", () => new SEStrEndWith(p, FunctionLiteral, args) },
                { "InStr", () => new SEInStr(p, FunctionLiteral, args) },
                { "StrTrim", () => new SEStrTrim(p, FunctionLiteral, args) },
                { "IsFirstCall", () => new SEIsFirstCall(p, FunctionLiteral, args)},
                { "GetFieldDate", () => new SEGetFieldDate(p, args) },
                { "SetTimerMode", () => new SESetTimerMode(p, FunctionLiteral, args)},
                { "GetFieldFiscalQ", () => new SEGetFieldFiscalQ(p, FunctionLiteral, args)},
                { "GetFieldFiscalY", () => new SEGetFieldFiscalY(p, FunctionLiteral, args)},
                { "GetFieldPublishDate", () => new SEGetFieldPublishDate(p, FunctionLiteral, args)},
                { "IsListedSymbol", () => new SEIsListedSymbol(p, FunctionLiteral, args)},
            };
            // The lookup uses the name as written. FunctionLiteral only goes into the nodes.
            if (dict.TryGetValue(strIdentifier, out var result))
            {
                return result();
            }
            return null;
        }

        /// <summary>
        /// A user function the function tracker finds ("ns.name" or name), or null.
        /// </summary>
        public static async Task<SENode> HandleUserFuncCallAsync(string strText, ELParserImp parser, SENodeList args, ELNodeInfo info)
        {
            // Without a tracker there are no user functions.
            if (parser.functionTracker == null)
                return null;
            // A plain name is a function of the script's own user (the tracker keys user functions by user id).
            string ns = parser.CurrentScript?.UserID ?? string.Empty;
            string name = strText;
            int dot = strText.LastIndexOf('.');
            // The last dot splits the name, so "a.b.c" gives namespace "a.b" and name "c". A
            // leading dot does not split, and the whole text is looked up.
            if (dot > 0)
            {
                ns = strText.Substring(0, dot);
                name = strText.Substring(dot + 1);
            }
            ScriptDoc fnc = await parser.functionTracker.GetFuncAsync(ns, name);
            if (fnc == null)
                return null;
            // The dependency graph (010) orders scripts by the functions their parse found.
            parser.CurrentScript?.UsedFunctions.Add(fnc);
            ELParserImp p = info;
            return new SEUserFuncCall(p, fnc, args ?? new SENodeList(p), p.CurrentScript);
        }

        /// <summary>
        /// A function named without brackets (f; f[1]; a crosses over b): built-in node, built-in
        /// function, user function or rank; CallFunction("name", args) calls a user function by
        /// name. An unknown name ends in E1031, E1054 or E1013.
        /// </summary>
        public static async Task<SENode> HandleFuncReferenceAsync(string strIdentifier, ELParserImp parser, SENodeList args, VarMap varMap, ELNodeInfo info)
        {
            ELParserImp p = info;
            args = args ?? new SENodeList(p);
            // CurrentScript must be set here. Otherwise reading Scripttype throws.
            ScriptType stype = (ScriptType)parser.CurrentScript.Scripttype;
            SENode node;
            // The first argument names the function, and the rest are passed on. For example,
            // CallFunction("ns.f", 1, 2) calls f of ns with (1, 2). E1036 means there is no
            // argument at all.
            if (strIdentifier.Equals("CallFunction", StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count < 1)
                    throw new ELException("E1036", info, "CallFunction", 1);
                // Only a string literal is accepted. A string variable ends in E1037.
                if (!(args[0] is SEString))
                    throw new ELException("E1037", info, "CallFunction", 1, ELType.String);
                SENodeList nodeList = new SENodeList(p);
                for (int i = 1; i < args.Count; ++i)
                    nodeList.Add(args[i]);
                string functionName = (args[0] as SEString).Value;
                node = await HandleUserFuncCallAsync(functionName, parser, nodeList, info);
                if (node != null)
                    return node;
                throw new ELException("E1013", info, functionName);
            }

            // The order decides which meaning wins. Node classes come first, then table built-ins,
            // then user functions, then ranks. A user function can therefore never hide a
            // built-in.
            node = IsFunctionNode(strIdentifier, info, parser, args, varMap);
            if (node != null)
                return node;
            if (BIFNameParser.Global.IsDefined(strIdentifier))
                return new SEFunction(p, strIdentifier, args, stype, parser.CurrentScript);
            node = await HandleUserFuncCallAsync(strIdentifier, parser, args, info);
            if (node != null)
                return node;
            if (RankNameParser.Global.Match(strIdentifier, stype, info))
                return new SERank(p, strIdentifier, args);
            // E1031 is for a whole unsupported word. E1054 is for an identifier that begins with a
            // reserved word, and it reports both the word and the identifier.
            if (NotSupportWordParser.Global.IsDefined(strIdentifier))
                throw new ELException("E1031", info, strIdentifier);
            string unsupportWord = string.Empty;
            if (NotSupportWordParser.Global.IsBeginWithReserve(strIdentifier, ref unsupportWord))
                throw new ELException("E1054", info, unsupportWord, strIdentifier);
            throw new ELException("E1013", info, strIdentifier);
        }

        /// <summary>
        /// A function called with brackets, f(args): PlotN, OutputFieldN and SetOutputNameN build
        /// their own nodes; any other name resolves like a reference.
        /// </summary>
        public static Task<SENode> HandleFuncParenSemiAsync(string strIdentifier, ELParserImp parser, SENodeList args, VarMap varMap, ELNodeInfo info)
        {
            ELParserImp p = info;
            SENodeList arguments = args ?? new SENodeList(p);
            // These prefixes are only recognised in bracketed calls. Without brackets, the same
            // names go through the reference path.
            if (UtilityTranslate.isPlot(strIdentifier))
                return Task.FromResult<SENode>(new SEPlot(p, strIdentifier, arguments, null));
            if (UtilityTranslate.isOutputField(strIdentifier))
                return Task.FromResult<SENode>(new SEOutputField(p, strIdentifier, arguments));
            if (UtilityTranslate.isSetOutputName(strIdentifier))
                return Task.FromResult<SENode>(new SESetOutputName(p, strIdentifier, arguments));
            // A null args is replaced there as well.
            return HandleFuncReferenceAsync(strIdentifier, parser, args, varMap, info);
        }

        /// <summary>
        /// True when the node's value is fixed before the script runs: a literal, a constant, or a
        /// reference to a pre-execution constant input (which is then marked so in the script's
        /// parameters).
        /// </summary>
        public static bool UpdateAndCheckPreExecConstOfNode(SENode node, ScriptDoc script)
        {
            if (node is SENumber || node is SEString || node is SEBoolean || node is SEConstant)
                return true;
            var varRef = node as SEVarRefNode;
            // Any other node, including every expression, is not a pre-execution constant.
            if (varRef?.GetVar == null || !varRef.GetVar.IsPreExecConst)
                return false;
            // The parameter is matched by exact, case-sensitive name. When no parameter matches,
            // the result is still true.
            var param = script.ParamList.GetChilds<BrideVo.Script.Property.Arg.Param>().FirstOrDefault(s => s.varname == varRef.GetVar.Name);
            if (param != null)
                param.isPreExecConst = true;
            return true;
        }
    }
}

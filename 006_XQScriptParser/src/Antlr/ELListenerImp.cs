/*
 * Builds semantic nodes from an ANTLR parse tree of a script language, bottom-up: each Exit
 * handler reads the nodes its children already stored in m_parser.NodeMap and stores its own node
 * under its context. Declaration handlers (inputs, variables, arrays, groups, local ranks) check
 * names against scopes and reserved vocabularies, then create variables in the current VarMap.
 * Input declarations also add Param entries to the current script's parameter list. Expressions
 * become binary and unary nodes; CrossesAbove and CrossesBelow become function calls, and
 * identifiers are resolved through a fixed lookup order. Most handlers catch every exception into
 * m_parser.ParseExceptions, so the walk goes on and collects errors instead of stopping at the
 * first one.
 */
using BrideVo;
using Antlr4.Runtime.Misc;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Arg;
using BrideVo.Xml;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using XQScriptParser;
using XQScriptParser.Node;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace Antlr
{
    /// <summary>
    /// Listener over the generated ELBaseListener. The Exit overrides run after all their children
    /// have been visited, so a child's node is already in NodeMap when the parent asks for it.
    /// EnterRankDeclStmt runs before its children and opens the scope that ExitRankDeclStmt closes.
    /// </summary>
    public class ELListenerImp : ELBaseListener
    {
        /// <summary>
        /// Tree that owns the VarMap scopes, the script type and the symbol-group registrations.
        /// Every declaration handler reads and writes through it.
        /// </summary>
        private XQScriptParser.ELTreeImp m_scriptTree { set; get; }
        /// <summary>
        /// Parser state shared with the rest of the pipeline: NodeMap (context to node),
        /// ParseExceptions, the current script with its ParamList, configuration and engine mode.
        /// </summary>
        private XQScriptParser.ELParserImp m_parser { set; get; }
        /// <summary>
        /// Running index of function inputs, starting at 0. It is handed to each SEFunctionInput
        /// and then incremented, so inputs are numbered in declaration order, and INPUT_GROUP
        /// entries share the same sequence.
        /// </summary>
        private int m_functionInputNo { set; get; }

        /// <summary>
        /// Returns true when the optional declared type agrees with the node's type. With no
        /// declared type, only a node whose type is the default ELType fails.
        /// </summary>
        private bool DeclTypeCheck(ELParser.DeclTypeContext declType, XQScriptParser.Node.SENode node)
        {
            if (declType == null)
            {
                //不曾宣告執行形態
                if (node.Type.Is(default(ELType)))
                    return false;

                return true;
            }

            // Upper-casing makes the keyword match case-insensitive, so "int", "Int" and "INT" are
            // treated alike.
            string declText = declType.GetText().ToUpper();

            // INT, FLOAT and DOUBLE all map to the single number_ type, so "float x = 3" and "int
            // x = 3.5" both pass. Any keyword not listed here, for example a misspelled one,
            // returns false.
            if ((declText == "INT" || declText == "FLOAT" || declText == "DOUBLE") && node.Type.Is(ELType.number_))
                return true;
            else if (declText == "STRING" && node.Type.Is(ELType.string_))
                return true;
            else if (declText == "BOOL" && node.Type.Is(ELType.bool_))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 建立新變數
        /// </summary>
        /// <param name="strVarName">變數名稱</param>
        /// <param name="info">變數定義資訊</param>
        /// <param name="valueNode">小括號中的等式操作</param>
        /// <param name="bIsIntrabarpersist">是否為儲存值類型</param>
        /// <returns>新的變數宣告Node</returns>
        private SEVarNode CreatVariable(string strVarName, ELNodeInfo info, XQScriptParser.Node.SENode valueNode, bool bIsIntrabarpersist)
        {
            // Duplicate and reserved-name checks run before CreateVar, so a rejected name never
            // reaches the VarMap. The variable takes its type from the initial value node and
            // lives in the current scope.
            VarMap varMap = m_scriptTree.GetCurrentVarMap();
            VariableCheck(varMap, strVarName, info);

            // Positional flags: the dimension count is 0 for a scalar, and bIsIntrabarpersist is
            // passed through from the declaration. The SEVarNode returned below keeps the value
            // node, which is the declaration's initial expression.
            IVarBase createVar = varMap.CreateVar(
                varMap.GetCurrentScopeIndex()
                , strVarName
                , valueNode.Type
                , false
                , false
                , true
                , false
                , 0
                , bIsIntrabarpersist
                , false
                , false);

            XQScriptParser.Node.SEVarNode varNode = new XQScriptParser.Node.SEVarNode(info, createVar, valueNode);
            return varNode;
        }

        /// <summary>
        /// Array counterpart of CreatVariable. dimNodelist comes from ExitArrayRankList, or is an
        /// empty list when the brackets were empty, and its Count is used as the dimension count.
        /// </summary>
        private SEVarNode CreateArray(string strVarName, ELNodeInfo info, XQScriptParser.Node.SENode valueNode, XQScriptParser.Node.SENodeList dimNodelist, bool bIsIntrabarpersist)
        {
            VarMap varMap = m_scriptTree.GetCurrentVarMap();
            VariableCheck(varMap, strVarName, info);

            // The two branches differ only in the dimension argument. An empty dimension list
            // becomes 1, so "Z[]" is declared like "Z[1]", and a list with two entries passes 2.
            IVarBase createVar;
            //Z[] => Z[1]
            if (dimNodelist.Count == 0)
            {
                createVar = varMap.CreateVar(
                    varMap.GetCurrentScopeIndex()
                    , strVarName
                    , valueNode.Type
                    , false
                    , true
                    , true
                    , false
                    , 1
                    , bIsIntrabarpersist
                    , false
                    , false);
            }
            else
            {
                createVar = varMap.CreateVar(
                    varMap.GetCurrentScopeIndex()
                    , strVarName
                    , valueNode.Type
                    , false
                    , true
                    , true
                    , false
                    , dimNodelist.Count
                    , bIsIntrabarpersist
                    , false
                    , false);
            }
            XQScriptParser.Node.SEVarNode varNode = new XQScriptParser.Node.SEVarNode(info, createVar, valueNode, dimNodelist);
            return varNode;
        }

        /// <summary>
        /// Group variables are created as string, array-flagged with one dimension, and without
        /// intrabar persistence. No initial value node is attached to the SEVarNode.
        /// </summary>
        private SEVarNode CreateGroup(string strVarName, ELNodeInfo info)
        {
            VarMap varMap = m_scriptTree.GetCurrentVarMap();
            VariableCheck(varMap, strVarName, info);

            // The string type here is a placeholder that the group block later replaces with the
            // type shared by its inputs, as the inline remark states.
            IVarBase createVar = varMap.CreateVar(
                    varMap.GetCurrentScopeIndex()
                    , strVarName
                    , ELType.string_  //Group block will set same type of all input
                    , false
                    , true
                    , false
                    , false
                    , 1
                    , false
                    , true
                    , false);   //Group variable not need check unused

            XQScriptParser.Node.SEVarNode varNode = new XQScriptParser.Node.SEVarNode(info, createVar);
            return varNode;
        }

        /// <summary>
        /// 檢查變數名稱，不符規定時丟出ELException
        /// </summary>
        /// <param name="varMap">Varmap</param>
        /// <param name="strVarName">變數名稱</param>
        /// <param name="info">資訊</param>
        private void VariableAndLocalRankNameCheck(VarMap varMap, string strVarName, ELNodeInfo info)
        {
            //檢查該變數名是否符合規定
            if (!IsValidVariableName(strVarName, info))
                throw new ELException("E1005", info, strVarName);

            // A dotted name is rejected separately from the vocabulary checks above, with its own
            // code, E1050.
            if (strVarName.Contains("."))
                throw new ELException("E1050", info, strVarName);

            // A variable may not share its name with an existing local rank. It reuses the
            // duplicate code, E1006.
            if (varMap.ContainsLocalRank(strVarName))
                throw new ELException("E1006", info, strVarName);
        }

        /// <summary>
        /// Checks only the current scope for an existing variable, so shadowing a name from an
        /// outer scope is allowed here. LocalRankNameCheck is stricter and checks every scope.
        /// </summary>
        private void VariableCheck(VarMap varMap, string strVarName, ELNodeInfo info)
        {
            //檢查目前作用域中是否有該變數名
            if (varMap.ContainsVar(varMap.GetCurrentScopeIndex(), strVarName))
                throw new ELException("E1006", info, strVarName);

            // The common vocabulary, dot and local-rank checks run only after the scope check, so
            // a name that is both duplicate and reserved reports E1006.
            VariableAndLocalRankNameCheck(varMap, strVarName, info);
        }

        /// <summary>
        /// Name check for a new local rank. Unlike VariableCheck, it rejects a name held by a
        /// variable in any scope, as well as global namespace names and configured presets.
        /// </summary>
        private void LocalRankNameCheck(VarMap varMap, string strVarName, ELNodeInfo info)
        {
            //檢查目前作用域是否有相同變數名(包含所有Scope)
            for (int nScopeIndex = 0; nScopeIndex < varMap.GetScopeCount(); nScopeIndex++)
            {
                // Walks scope indices from 0 up to GetScopeCount(), so variables of enclosing and
                // outer scopes also block the rank name.
                if (varMap.ContainsVar(nScopeIndex, strVarName))
                    throw new ELException("E1006", info, strVarName);
            }

            //發生重複定義保留字的情況
            if (NamespaceParser.Global.IsDefined(strVarName) || m_parser.m_config.Preset.IsPreset(strVarName))
                throw new ELException("E1005", info, strVarName);

            // The shared checks last: reserved words, dot, and an existing local rank of the same
            // name.
            VariableAndLocalRankNameCheck(varMap, strVarName, info);
        }

        /// <summary>
        /// 檢測是否非保留字
        /// </summary>
        /// <param name="strName">檢測字</param>
        /// <returns>非保留字則為true，反之為false</returns>
        private bool IsValidVariableName(string strName, ELNodeInfo info)
        {
            // 符合 fieldname (ex : tselist、displaymarket、extradelay、spark、volatility、country、market、peratio、sector、subsector)
            if (XSFieldManager.QueryAllByAbbr(strName, (ScriptType)m_parser.CurrentScript.Scripttype, m_parser.engineMode).Any())
                return false;

            // 符合 BIF
            if (BIFNameParser.Global.IsDefined(strName))
                return false;

            // 符合 reserve word
            if (ReservedWord.Global.IsDefined(strName))
                return false;

            //符合 constant
            if (ConstantNameParser.IsDefined(strName))
                return false;

            //符合 keyword
            if (KeywordParser.Global.IsDefined(strName))
                return false;

            // 符合predefine向後兼容
            if (UtilityTranslate.isPreDeclCond(strName))
                return false;
            else if (UtilityTranslate.isPreDeclNum(strName))
                return false;

            // 符合 NotSupportWord
            if (NotSupportWordParser.Global.IsDefined(strName))
                return false;

            string sReserveWord = string.Empty;
            // Names that are not reserved themselves but start with a reserved prefix are rejected
            // outright. sReserveWord receives the matched prefix, and the error reports that
            // prefix instead of the whole name.
            if (NotSupportWordParser.Global.IsBeginWithReserve(strName, ref sReserveWord))
                throw new ELException("E1081", info, sReserveWord);

            return true;
        }

        /// <summary>
        /// Reads an inputkind named parameter. It sets the flag, returns the kind, and copies the
        /// entry list for the kinds that carry one.
        /// </summary>
        private void setInputkind(SENamedParam _namedParamNode, ref SENodeList nodeList, ref ELInputkindType Inputkind, ref bool bIsInputkind)
        {
            // The flag is set before validation. If the value is not an inputkind node, the
            // exception below leaves the caller's other out-values unchanged.
            bIsInputkind = true;
            SEInputkindBase obj = _namedParamNode.Value as SEInputkindBase;
            if (obj == null)
                throw new ELException("E1069", _namedParamNode.NodeInfo, _namedParamNode.Name, "Dict/NumRange/Symbolprice/DateRange/ExchangeRange/SymbolGroup");

            // The kind is published before the switch, so the caller sees it even for SymbolPrice,
            // which has no list.
            Inputkind = obj.InputkindType;

            switch (obj.InputkindType)
            {
                case ELInputkindType.Dict:
                case ELInputkindType.NumRange:
                case ELInputkindType.DateRange:
                case ELInputkindType.ExchangeRange:
                case ELInputkindType.SymbolGroup:
                    // These five kinds carry arguments (pairs, bounds, exchange name or group
                    // type), and SetInputkindNode reads them from this list by position.
                    nodeList = obj.getList();
                    break;
                // SymbolPrice has no argument list, so nodeList keeps whatever the caller passed
                // in; ExitINPUT_ARGUMENT passes null.
                case ELInputkindType.SymbolPrice:
                    break;
                default:
                    throw new ELException("E1069", _namedParamNode.NodeInfo, _namedParamNode.Name, "Dict/NumRange/Symbolprice/DateRange/ExchangeRange/SymbolGroup");
            }

            return;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_nodeList"></param>
        /// <param name="_sInputName"></param>
        /// <param name="varBase"></param>
        /// <param name="_initValue"></param>
        /// <param name="_sInitValue"></param>
        /// <param name="_Subtype"></param>
        /// <param name="_bQuickEdit"></param>
        /// <param name="Inputkind">Dict/NumRange/Symbolprice/DateRange/ExchangeRange/SymbolGroup</param>
        private void SetInputkindNode(SENodeList _nodeList, string _sInputName, IVarBase varBase, XQScriptParser.Node.SENode _initValue, string _sInitValue, ArgSubType _Subtype, bool _bQuickEdit, ELInputkindType Inputkind)
        {
            // Fallback bounds and frequency. The NumRange and DateRange branches overwrite the
            // bounds from the list, and the frequency stays Daily unless DateRange gives a third
            // entry.
            double dMaximum = 9999;
            double dMinimum = -9999;
            int nFreqArgIndex = (int)XSFreq.Daily;

            // Every inputkind requires a default value; a declaration without one throws E0004
            // before any kind-specific check.
            if (_initValue == null)
                throw new ELException("E0004", _nodeList.NodeInfo, "inputkind", "Default Value");

            //inputkind check
            switch (Inputkind)
            {
                case ELInputkindType.Dict:
                    {
                        //inputkind添加 Pair
                        SENodeList pair = _nodeList[0] as SENodeList;
                        // One Param is built up front for the whole dictionary. Its element type
                        // comes from the key of the first pair, and each pair is then added to it
                        // in source order.
                        Param param = new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, Inputkind, pair[0].Type);
                        bool bIsMatch = false;
                        for (int i = 0; i < _nodeList.Count; i++)
                        {
                            pair = _nodeList[i] as SENodeList;

                            // Each pair's value must have the same type as the input's default. A
                            // number default with a string value in any pair throws E1070.
                            if (pair[1].Type != _initValue.Type)
                                throw new ELException("E1070", _nodeList.NodeInfo, "inputkind := Dict([Key,Value])", _initValue.Type);

                            // Key and value are taken from token text. A unary value such as -1
                            // uses GetELCode so the sign is kept.
                            string sKey = pair[0].TokenText;
                            string sValue = pair[1].TokenText;
                            // String tokens still carry their quotes, which are cut off below, so
                            // "\"A\"" becomes A.
                            if (pair[1] is SEUnaryExpression)
                                sValue = pair[1].GetELCode();

                            //針對Key 移除雙引號
                            if (pair[0] is SEString)
                                sKey = sKey.Substring(1, sKey.Length - 2);
                            //針對Value 移除雙引號獲為true/false轉數值
                            if (pair[1] is SEString)
                                sValue = sValue.Substring(1, sValue.Length - 2);
                            else if (pair[1] is SEBoolean)
                            {
                                if (sValue.ToLower() == "true")
                                    sValue = "1";
                                else if (sValue.ToLower() == "false")
                                    sValue = "0";
                            }

                            // Matching is a plain string comparison against the default's code
                            // text. With pairs ["A",1] and ["B",2] and default 2, the second pair
                            // sets bIsMatch. Booleans match because both sides were converted to
                            // "1"/"0".
                            if (sValue == _sInitValue)
                                bIsMatch = true;

                            param.Add(new Pair(sKey, sValue));
                        }

                        // The default must appear among the dictionary values. Otherwise E1075 is
                        // thrown and no Param is added.
                        if (!bIsMatch)
                            throw new ELException("E1075", _nodeList.NodeInfo, varBase.Name, 1);

                        m_parser.CurrentScript.ParamList.Add(param);
                    }
                    break;
                case ELInputkindType.NumRange:
                    // NumRange needs a numeric default, written either as a plain number or as a
                    // unary expression such as -5.
                    if (!(_initValue is SENumber) && !(_initValue is SEUnaryExpression))
                        throw new ELException("E1037", _nodeList.NodeInfo, varBase.Name, 1, ELType.number_);

                    // Entries 0 and 1 are parsed as the lower and upper bound. GetELCode is used
                    // so that signed bounds like -10 keep their sign.
                    dMinimum = double.Parse(_nodeList[0].GetELCode());

                    dMaximum = double.Parse(_nodeList[1].GetELCode());

                    // Both bounds are inclusive. With NumRange(1, 10, 1), a default of 5 or 10
                    // passes and a default of 12 throws E1074 with the bounds in the message.
                    if (double.Parse(_sInitValue) > dMaximum || double.Parse(_sInitValue) < dMinimum)
                        throw new ELException("E1074", _nodeList.NodeInfo, "NumRange", 1, dMinimum, dMaximum);

                    // The third entry's token is parsed as a double and stored with the bounds, so
                    // NumRange needs three entries to reach this point.
                    m_parser.CurrentScript.ParamList.Add(new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, Inputkind, dMinimum, dMaximum, double.Parse(_nodeList[2].TokenText)));

                    break;
                case ELInputkindType.SymbolPrice:
                    m_parser.CurrentScript.ParamList.Add(new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, Inputkind));
                    break;
                case ELInputkindType.DateRange:
                    // DateRange accepts only a plain number node as default. A unary expression,
                    // allowed for NumRange, is rejected with E1037.
                    if (!(_initValue is SENumber))
                        throw new ELException("E1037", _nodeList.NodeInfo, varBase.Name, 1, ELType.number_);

                    dMinimum = double.Parse(_nodeList[0].GetELCode());
                    dMaximum = double.Parse(_nodeList[1].GetELCode());

                    // The default text must pass IsDate before the numeric range check, so a
                    // number that is not a valid date fails with E1052 even if it lies between the
                    // bounds.
                    if (!_sInitValue.IsDate())
                        throw new ELException("E1052", _nodeList.NodeInfo, _sInputName, 1, _sInitValue);

                    if (double.Parse(_sInitValue) > dMaximum || double.Parse(_sInitValue) < dMinimum)
                        throw new ELException("E1074", _nodeList.NodeInfo, "DateRange", 1, dMinimum, dMaximum);

                    // The optional third entry names a frequency; its token is parsed as an exact
                    // XSFreq name into its integer value.
                    if (_nodeList.Count >= 3)
                        nFreqArgIndex = ConstantNameParser.ParseToIntOfExactEnum<XSFreq>(_nodeList[2].TokenText);

                    // Only six frequencies are accepted. Any other parsed value throws E0003,
                    // reporting the third entry's text without quotes.
                    if (nFreqArgIndex != (int)XSFreq.Daily && nFreqArgIndex != (int)XSFreq.Weekly && nFreqArgIndex != (int)XSFreq.Monthly
                        && nFreqArgIndex != (int)XSFreq.Once && nFreqArgIndex != (int)XSFreq.ExposeWeekly && nFreqArgIndex != (int)XSFreq.ExposeMonthly)
                        throw new ELException("E0003", _nodeList[2].NodeInfo, _nodeList[2].TokenText.Trim('\"'));

                    // Bounds are stored truncated to int, so a bound of 20200101.9 is stored as
                    // 20200101.
                    m_parser.CurrentScript.ParamList.Add(new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, Inputkind, (int)dMinimum, (int)dMaximum, nFreqArgIndex));
                    break;
                case ELInputkindType.ExchangeRange:
                    // The exchange name is optional. When an entry exists, its first and last
                    // characters (the quotes) are removed; otherwise an empty string is stored.
                    string sExchange = string.Empty;
                    if (_nodeList.Count > 0)
                        sExchange = _nodeList[0].TokenText.Substring(1, _nodeList[0].TokenText.Length - 2);

                    m_parser.CurrentScript.ParamList.Add(new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, Inputkind, sExchange));
                    break;
                case ELInputkindType.SymbolGroup:
                    // SymbolGroup requires a string default; any other default type throws E1037.
                    if (_initValue.Type != ELType.string_)
                        throw new ELException("E1037", _nodeList.NodeInfo, varBase.Name, 1, ELType.string_);

                    // The first entry's code is lowercased and matched against the Chinese and
                    // English aliases below; each alias pair selects one ListType.
                    string stype = _nodeList[0].GetELCode();
                    ListType ltype;

                    switch (stype.ToLower())
                    {
                        case "成分股":
                        case "成份股":
                        case "component":
                            ltype = ListType.Component;
                            break;
                        case "權證":
                        case "warrant":
                            ltype = ListType.Warrant;
                            break;
                        case "期貨":
                        case "股期":
                        case "future":
                            ltype = ListType.Future;
                            break;
                        case "可轉債":
                        case "cb":
                            ltype = ListType.CB;
                            break;
                        case "選擇權":
                        case "option":
                            ltype = ListType.Option;
                            break;
                        default:
                            throw new ELException("E1037", _nodeList.NodeInfo, "SymbolGroup", 1, "成分股(Component)/權證(Warrant)/期貨(Future)/可轉債(CB)/選擇權(Option)");
                    }
                    m_parser.CurrentScript.ParamList.Add(new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, Inputkind, ltype));
                    break;
                default:
                    // Fallback for any other kind value: the Param is stored as a plain input with
                    // kind None.
                    m_parser.CurrentScript.ParamList.Add(new Param(_sInputName, varBase.Name, _initValue.Type, _Subtype, _sInitValue, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, _bQuickEdit, ELInputkindType.None));
                    break;
            }

            return;
        }

        /// <summary>
        /// 考慮ConstWord與initvalue
        /// </summary>
        /// <param name="initValue"></param>
        /// <param name="strInputName"></param>
        /// <param name="varBase"></param>
        /// <param name="bQuickEdit"></param>
        private void SetInputParamList(XQScriptParser.Node.SENode initValue, string strInputName, IVarBase varBase, bool bQuickEdit, bool bIsInputkind, ELInputkindType Inputkind, XQScriptParser.Node.SENodeList inputkindList)
        {
            //無預設值or inputgroup
            if (initValue == null && strInputName == string.Empty && !bIsInputkind)
            {
                // Only an input with no default value, no display name and no inputkind takes this
                // path. A named INPUT_GROUP continues below instead.
                m_parser.CurrentScript.ParamList.Add(ParseHelper.IVarBaseToInputParam(varBase));    // input: group type
                return;
            }

            // Defaults for inputs without an initial value: no subtype and an empty default
            // string.
            ArgSubType subType = ArgSubType.None;
            string sInitValueCode = string.Empty;
            if (initValue != null)
            {
                // The default's type must equal the variable's base type; a string default on a
                // numeric input throws E1016.
                if (varBase.BaseType != initValue.Type)
                    throw new ELException("E1016", initValue.NodeInfo);

                // A field default is limited to the price fields close/open/high/low and their
                // one-letter forms c/o/h/l. The check ignores case and surrounding quotes, so
                // "Close" and C pass and volume fails with E1028.
                if (initValue is SEField)
                {
                    if (!initValue.TokenText.Trim('\"').Equals("close", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("open", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("high", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("low", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("c", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("o", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("h", StringComparison.OrdinalIgnoreCase)
                        && !initValue.TokenText.Trim('\"').Equals("l", StringComparison.OrdinalIgnoreCase))
                        throw new ELException("E1028", initValue.NodeInfo);
                    else if (varBase.BaseType != ELType.number_)
                        throw new ELException("E1028", initValue.NodeInfo);
                    else
                        subType = ArgSubType.Subsitute;
                }
                else if (initValue is SEBinaryExpression) //加減乘除
                {
                    // An arithmetic default such as 10*2 is accepted only on numeric inputs and is
                    // marked as an Expression subtype.
                    if (varBase.BaseType != ELType.number_)
                        throw new ELException("E1028", initValue.NodeInfo);
                    else
                        subType = ArgSubType.Expression;
                }

                // The stored default is the source code of the value node, not an evaluated
                // result; for 10*2 it is that expression's code.
                sInitValueCode = initValue.GetELCode();

                // Boolean defaults are stored as "1" or "0", the same form the Dict branch of
                // SetInputkindNode compares against.
                if (initValue.Type == ELType.bool_)
                {
                    if (sInitValueCode.ToUpper() == "TRUE")
                        sInitValueCode = "1";
                    else if (sInitValueCode.ToUpper() == "FALSE")
                        sInitValueCode = "0";
                }
            }
            
            // A string group input is marked Subsitute even without a default; this also covers a
            // named INPUT_GROUP reaching this point.
            if (varBase.BaseType == ELType.string_ && varBase.IsGroup)
                subType = ArgSubType.Subsitute;     //20150728 因為要區分是否為Symbol Input 須與ValsaTro統一                

            // An empty display name falls back to the variable name, so every Param ends up with a
            // name.
            if (strInputName == string.Empty)
                strInputName = varBase.Name;

            // For inputkind the Param is created inside SetInputkindNode, and returning here keeps
            // a second plain Param from being added.
            if (bIsInputkind)
            {
                SetInputkindNode(inputkindList, strInputName, varBase, initValue, sInitValueCode, subType, bQuickEdit, Inputkind);
                return;
            }
            // Plain input Param, built from the variable's base type and its serial, array, ref
            // and preexec flags plus the QuickEdit choice.
            m_parser.CurrentScript.ParamList.Add(new Param(strInputName, varBase.Name, varBase.BaseType, subType, sInitValueCode, varBase.IsSerial, varBase.IsArray, varBase.IsRef, varBase.IsPreExecConst, bQuickEdit, ELInputkindType.None));
        }

        //這個函式忽略 conditon 及 number，因此可能會有condition及number被handle錯誤!!
        private async Task<XQScriptParser.Node.SENode> HandleIdentifierReferenceAsync(string strText, ELNodeInfo info)
        {
            // Resolves a bare identifier to a node. The order of checks decides which meaning wins
            // when a name matches more than one category; each match returns at once.
            VarMap varMap = m_scriptTree.GetCurrentVarMap();

            ScriptType stype = (ScriptType)m_parser.CurrentScript.Scripttype;

            // Data fields for the current script type and engine mode are checked first, ahead of
            // user variables; IsValidVariableName keeps such names from being declared as
            // variables.
            if (XSFieldManager.QueryAllByAbbr(strText, stype, m_parser.engineMode).Any())
            {
                return new SEField(info, m_parser, varMap, strText, stype);
            }
            //是否為已經宣告過之變數
            IVarBase varBase = ELUtils.HandleAlreadyDeclaredVar(varMap.GetCurrentScopeIndex(), strText, varMap);
            // A declared variable becomes a reference node tagged with the script type.
            if (varBase != null)
            {
                return new SEVarRefNode(info, varBase, stype);
            }
            // Next comes the script's return-value name, which resolves like a variable.
            varBase = ELUtils.HandleReturnValue(varMap.GetCurrentScopeIndex(), strText, varMap, m_parser.CurrentScript, string.Empty, info);
            if (varBase != null)
            {
                return new SEVarRefNode(info, varBase, stype);
            }
            // Plot names resolve to a plot reference before any function lookup.
            if (UtilityTranslate.isPlot(strText))
            {
                return new SEPlotReference(info, stype, strText);
            }
            // User local-rank functions, local ranks and function nodes are tried with an empty
            // argument list, because a bare identifier carries no arguments.
            XQScriptParser.Node.SENode node = ELUtils.HandleUserLocalRankFuncCall(strText, m_parser, new SENodeList(info), info);
            if (node != null)
            {
                return node;
            }
            XQScriptParser.Node.SELocalRankBase localRankBase = ELUtils.IsExistLocalRank(strText, varMap);
            if (localRankBase != null)
            {
                return new SELocalRank(info, strText, localRankBase.RankIndex);
            }
            // If nothing earlier matched, an identifier used without parentheses may still resolve
            // as a call with no arguments.
            node = ELUtils.IsFunctionNode(strText, info, m_parser, new SENodeList(info), varMap);
            if (node != null)
            {
                return node;
            }

            // Built-in functions referenced without parentheses become SEFunction nodes with null
            // arguments.
            if (BIFNameParser.Global.IsDefined(strText))
            {
                return new SEFunction(info, strText, null, stype);
            }
            // User-defined function lookup is the one awaited step. The caller blocks on the whole
            // method with GetAwaiter().GetResult().
            node = await ELUtils.HandleUserFuncCallAsync(strText, m_parser, new SENodeList(info), info);
            if (node != null)
            {
                return node;
            }
            // Rank names are matched against the script type and node info, ahead of constants.
            if (RankNameParser.Global.Match(strText, stype, info))
            {
                return new SERank(info, strText);
            }
            if (ConstantNameParser.ParseToValue(strText) != null)
            {
                return new SEConstant(info, strText);
            }
            // Words listed as not supported fail with E1031, and names starting with a reserved
            // prefix fail with E1054.
            if (NotSupportWordParser.Global.IsDefined(strText))
            {
                throw new ELException("E1031", info, strText);
            }
            string sReserveWord = string.Empty;
            if (NotSupportWordParser.Global.IsBeginWithReserve(strText, ref sReserveWord))
            {
                throw new ELException("E1054", info, sReserveWord, strText);
            }
            // Inside a nested scope (index above 0), the name is looked up once more in scope 0.
            // Only an input found there resolves; any other scope-0 variable gives E1008. In scope
            // 0 an unresolved name ends with E1013.
            if ((varBase ?? null) == null && varMap.GetCurrentScopeIndex() != 0)
            {
                varBase = ELUtils.HandleAlreadyDeclaredVar(0, strText, varMap);
                if (varBase == null || !varBase.IsInput)
                {
                    throw new ELException("E1008", info, strText);
                }
                return new SEVarRefNode(info, varBase, stype);
            }
            throw new ELException("E1013", info, strText);
        }

        /// <summary>
        /// 其建構式，將ELTreeImp與ELParser相互連結
        /// </summary>
        public ELListenerImp(ref XQScriptParser.ELTreeImp tree,XQScriptParser.ELParserImp parser)
        {
            // The constructor only stores both references; the tree is read through ref but not
            // reassigned.
            m_scriptTree = tree;
            m_parser = parser;
        }

        /// <summary>
        /// Input Argument定義
        /// </summary>
        public override void ExitINPUT_ARGUMENT([NotNull] ELParser.INPUT_ARGUMENTContext context)
        {
            // Handles an input declaration. It sorts the argument node into default value, type,
            // display name and named options, validates them, creates the variable, adds the
            // Param, and stores a node for the context.
            try
            {
                VarMap varMap = m_scriptTree.GetCurrentVarMap();
                ELNodeInfo info = new ELNodeInfo(context);
                // The declaration's source text is recorded as "input:<text>;" before any
                // validation, so it is appended even for a declaration that later fails.
                m_parser.ParentInputContext.AppendLine("input:" + context.GetText() + ";");

                SEInitType initTypeNode = null;
                XQScriptParser.Node.SENode initValueNode = null;
                string strInputName = string.Empty;
                string strVarName = context.Identifier().GetText();
                IVarBase varBase = null;

                SENodeList arrayRankList = null;
                // Array dimensions come from ExitInputArrayRankList, which has already run because
                // it is a child context.
                if (context.inputArrayRankList() != null)
                {
                    arrayRankList = m_parser.NodeMap.Get(context.inputArrayRankList()) as SENodeList;
                }

                #region UI控件欄位定義
                bool bQuickEdit = false;

                //inputkind 
                bool bIsInputkind = false;
                ELInputkindType Inputkind = ELInputkindType.None;
                SENodeList inputkindList = null;
                #endregion

                // The arguments node is one of three shapes: a single type, a single value, or an
                // SENodeList built by ExitARGUMENTS_COMMA or ExitNamedParameter.
                XQScriptParser.Node.SENode argumentNode = m_parser.NodeMap.Get(context.arguments());

                // A lone type (Function scripts) gives no default value.
                if (argumentNode is SEInitType)
                {
                    initTypeNode = argumentNode as SEInitType;
                }
                else if (argumentNode is SEUnaryExpression)
                {
                    // A unary default must be a literal such as -5; a unary over a variable or
                    // call throws E1028.
                    if (!((argumentNode as SEUnaryExpression).IsLiteral))
                        throw new ELException("E1028", argumentNode.NodeInfo);

                    initValueNode = argumentNode;
                }
                else if (argumentNode is SEField || argumentNode is SEConstant || argumentNode is SENumber || argumentNode is SEBoolean || argumentNode is SEString)
                {
                    initValueNode = argumentNode;
                }
                else if (argumentNode is SENodeList)
                {
                    // In a list, only position 0 can be the default value. When it is, argIndex
                    // starts at 1 and the rest are options. The list [10, "Length"] gives default
                    // 10 and display name Length.
                    int argIndex = 0;
                    SENodeList argList = argumentNode as SENodeList;
                    // A string at position 0 is taken as the default, so a display name string is
                    // read as a name only after a default has been given.
                    if (argList[0] is SEUnaryExpression)
                    {
                        if (!(argList[0] as SEUnaryExpression).IsLiteral)
                            throw new ELException("E1028", argList[0].NodeInfo);

                        initValueNode = argList[0];
                        argIndex = 1;
                    }
                    else if (argList[0] is SEField || argList[0] is SEConstant || argList[0] is SENumber || argList[0] is SEBoolean || argList[0] is SEString)
                    {
                        initValueNode = argList[0];
                        argIndex = 1;
                    }

                    // Options may come in any order after the default, but each kind is allowed
                    // once: a second type or a second name string throws E1068.
                    while (argIndex < argList.Count)
                    {
                        if (argList[argIndex] is SEInitType)
                        {
                            if (initTypeNode != null)
                                throw new ELException("E1068", argList[argIndex].NodeInfo, "Input Type", "Type", "1");

                            initTypeNode = argList[argIndex] as SEInitType;
                        }
                        else if (argList[argIndex] is SEString)
                        {
                            if (strInputName != string.Empty)
                                throw new ELException("E1068", argList[argIndex].NodeInfo, "Input Name", "Name", "1");

                            // The display name is the string token without its surrounding quotes.
                            strInputName = argList[argIndex].TokenText.Substring(1, argList[argIndex].TokenText.Length - 2);
                        }
                        else if (argList[argIndex] is SENamedParam)
                        {
                            SENamedParam namedParamNode = argList[argIndex] as XQScriptParser.Node.SENamedParam;
                            // Named parameter names are compared in lower case. quickedit accepts
                            // only the tokens true/false in any case; other values throw E1064.
                            if (namedParamNode.Name.ToLower() == "quickedit")
                            {
                                if (namedParamNode.Value.TokenText.ToLower() == "true")
                                    bQuickEdit = true;
                                else if (namedParamNode.Value.TokenText.ToLower() == "false")
                                    bQuickEdit = false;
                                else
                                    throw new ELException("E1064", namedParamNode.NodeInfo, "quickedit", ELType.bool_);
                            }
                            //inputkind功能
                            else if (namedParamNode.Name.ToLower() == "inputkind")
                            {
                                // inputkind hands the value to setInputkind, which fills the list,
                                // kind and flag that are later passed to SetInputParamList.
                                setInputkind(namedParamNode, ref inputkindList, ref Inputkind, ref bIsInputkind);
                            }
                            else
                                throw new ELException("E1052", argList[argIndex].NodeInfo, "Input " + context.GetToken(64, 0).GetText(), argIndex + 1, argList[argIndex].TokenText);
                        }
                        else
                            throw new ELException("E1052", argList[argIndex].NodeInfo, "Input " + context.GetToken(64, 0).GetText(), argIndex + 1, argList[argIndex].TokenText);

                        argIndex++;
                    }
                }
                else
                    throw new ELException("E1028", info);

                // The declared type is checked against the default here and, for Function scripts,
                // against the created input node again further down.
                if (initValueNode != null && !DeclTypeCheck(context.declType(), initValueNode))
                    throw new ELException("E1016", info);

                // The name is checked before any script-type branch, so a duplicate or reserved
                // name fails even when other errors follow.
                VariableCheck(varMap, strVarName, info);

                // Function scripts require an explicit parameter type (E1023). Scalar and array
                // types are accepted only in their matching branch: an array type on a scalar
                // input throws E1048, and a scalar type on an array input throws E1049.
                if (m_scriptTree.ScriptType == ScriptType.Function)     // is Function
                {
                    if (initTypeNode == null)
                        throw new ELException("E1023", info);

                    if (arrayRankList == null)
                    {
                        switch (initTypeNode.GetELCode().ToLower())
                        {
                            case "numeric":
                            case "numericsimple":
                                // The type keyword is lowercased, so NumericSeries and
                                // numericseries match. Simple, Ref and Series forms differ in the
                                // boolean flags passed to CreateVar, and Numeric equals
                                // NumericSimple.
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.number_, false, false, false, true);
                                break;
                            case "numericref":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.number_, false, false, true, true);
                                break;
                            case "numericseries":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.number_, true, false, false, true);
                                break;
                            case "string":
                            case "stringsimple":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.string_, false, false, false, true);
                                break;
                            case "stringref":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.string_, false, false, true, true);
                                break;
                            case "stringseries":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.string_, true, false, false, true);
                                break;
                            case "truefalse":
                            case "truefalsesimple":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.bool_, false, false, false, true);
                                break;
                            case "truefalseref":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.bool_, false, false, true, true);
                                break;
                            case "truefalseseries":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.bool_, true, false, false, true);
                                break;
                            default:
                                throw new ELException("E1048", initTypeNode.NodeInfo);
                        }

                        // A null result from CreateVar is reported as E1001 at the type node.
                        if (varBase == null)
                            throw new ELException("E1001", initTypeNode.NodeInfo);

                        // The parameter takes the current value of the running counter; the
                        // counter is incremented only after SetInputParamList, so a failed Param
                        // keeps the number for the next input.
                        FunctionParameter fp = new FunctionParameter(initTypeNode.NodeInfo, varBase);
                        SEFunctionInput node = new SEFunctionInput(info, fp, m_functionInputNo);
                        if (!DeclTypeCheck(context.declType(), node))
                            throw new ELException("E1016", info);

                        SetInputParamList(initValueNode, strInputName, varBase, bQuickEdit, bIsInputkind, Inputkind, inputkindList);
                        m_functionInputNo++;
                        m_parser.NodeMap.Put(context, node);
                    }
                    else
                    {
                        // For arrays the plain and Ref forms create the same variable, and the
                        // dimension count is the number of entries in arrayRankList.
                        switch (initTypeNode.GetELCode().ToLower())
                        {
                            case "numericarray":
                            case "numericarrayref":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.number_, false, true, true, true, arrayRankList.Count);
                                break;
                            case "stringarray":
                            case "stringarrayref":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.string_, false, true, true, true, arrayRankList.Count);
                                break;
                            case "truefalsearray":
                            case "truefalsearrayref":
                                varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.bool_, false, true, true, true, arrayRankList.Count);
                                break;
                            default:
                                throw new ELException("E1049", initTypeNode.NodeInfo);
                        }

                        if (varBase == null)
                            throw new ELException("E1001", initTypeNode.NodeInfo);

                        FunctionParameter fp = new FunctionParameter(initTypeNode.NodeInfo, varBase, arrayRankList);
                        SEFunctionInput node = new SEFunctionInput(info, fp, m_functionInputNo);
                        if (!DeclTypeCheck(context.declType(), node))
                            throw new ELException("E1016", info);

                        SetInputParamList(initValueNode, strInputName, varBase, bQuickEdit, bIsInputkind, Inputkind, inputkindList);
                        m_functionInputNo++;
                        m_parser.NodeMap.Put(context, node);
                    }
                }
                else    //Input only for Function
                {
                    // Indicator and other non-Function scripts reject an explicit type (E1022),
                    // reject array inputs (E1090) and require a default value (E1037).
                    if (initTypeNode != null)
                        throw new ELException("E1022", initTypeNode.NodeInfo);

                    //define only support for func
                    if (arrayRankList != null)
                        throw new ELException("E1090", arrayRankList.NodeInfo);

                    if (initValueNode == null)
                        throw new ELException("E1037", info, "Input", 1, "Numeric/String/TrueFalse");

                    //def & not check new IVarBase                   
                    varBase = m_scriptTree.GetCurrentVarMap().CreateVar(varMap.GetCurrentScopeIndex(), strVarName, initValueNode.Type, false, false, false, true, 0, false, false, true);

                    // The variable was created above from the default value's type, and the Param
                    // is then built from that variable.
                    SetInputParamList(initValueNode, strInputName, varBase, bQuickEdit, bIsInputkind, Inputkind, inputkindList);
                    // Non-function inputs are stored as SEInputArgument with their default node
                    // and the current VarMap.
                    m_parser.NodeMap.Put(context, new SEInputArgument(info, m_scriptTree.ScriptType, varBase, initValueNode, m_scriptTree.GetCurrentVarMap()));
                }
            }
            catch (Exception e)
            {
                // Any failure in the steps above, including an ELException, is collected. No node
                // is stored for this context, and the walk continues.
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// InputArrayRankList處理
        /// </summary>
        public override void ExitInputArrayRankList([NotNull] ELParser.InputArrayRankListContext context)
        {
            try
            {
                VarMap varMap = m_scriptTree.GetCurrentVarMap();
                string strVarName = context.Identifier().GetText();

                // Each dimension of a function input array is named by an identifier, and that
                // identifier is declared as a number variable in the current scope. A name already
                // in use throws E1006.
                if (!varMap.ContainsVar(varMap.GetCurrentScopeIndex(), strVarName))
                {
                    IVarBase varBase = varMap.CreateVar(varMap.GetCurrentScopeIndex(), strVarName, ELType.number_, false, false, false, false);
                    ELNodeInfo nodeInfo = new ELNodeInfo(context);

                    // Earlier dimensions come from the nested child list, so the list for [a, b]
                    // holds the node list for a and then the node for b.
                    if (context.inputArrayRankList() == null) //the start must be equals to end
                        m_parser.NodeMap.Put(context, new XQScriptParser.Node.SENodeList(nodeInfo, new XQScriptParser.Node.SENode[] { new XQScriptParser.Node.SEVarNode(nodeInfo, varBase) }));
                    else
                        m_parser.NodeMap.Put(context, new XQScriptParser.Node.SENodeList(nodeInfo, new XQScriptParser.Node.SENode[] { m_parser.NodeMap.Get(context.inputArrayRankList()), new XQScriptParser.Node.SEVarNode(nodeInfo, varBase) }));
                }
                else
                {
                    ELNodeInfo nodeInfo = new ELNodeInfo(context);
                    throw new ELException("E1006", nodeInfo, strVarName);
                }
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// InputGroup定義
        /// </summary>
        public override void ExitINPUT_GROUP([NotNull] ELParser.INPUT_GROUPContext context)
        {
            try
            {
                VarMap varMap = m_scriptTree.GetCurrentVarMap();
                ELNodeInfo info = new ELNodeInfo(context);
                string strVarName = context.Identifier().GetText();
                string strInputName = string.Empty;

                //name設為""為預設input name
                if (context.StringLiteral() != null)
                    strInputName = context.StringLiteral().GetText().Substring(1, context.StringLiteral().GetText().Length - 2);

                // Group inputs pass through the same duplicate and vocabulary checks as other
                // inputs.
                VariableCheck(varMap, strVarName, info);

                // The group input is declared as a one-dimension string array flagged as an input
                // group. The last flag is true only for non-Function scripts.
                IVarBase varBase = varMap.CreateVar(
                varMap.GetCurrentScopeIndex()
                , strVarName
                , ELType.string_
                , false     //Group not input serial attribute
                , true
                , false
                , true
                , 1
                , false
                , true
                , m_scriptTree.ScriptType != ScriptType.Function);

                //和ValsaTro統一: 空白input blcok會抓name屬性當成input名稱
                SetInputParamList(null, strInputName, varBase, false, false, ELInputkindType.None, null);

                // As with INPUT_ARGUMENT, a Function script gets a numbered SEFunctionInput, and
                // every other script type gets an SEInputArgument with no default.
                if (m_scriptTree.ScriptType == ScriptType.Function)
                {
                    FunctionParameter fp = new FunctionParameter(info, varBase);
                    SEFunctionInput node = new SEFunctionInput(info, fp, m_functionInputNo);
                    m_functionInputNo++;
                    m_parser.NodeMap.Put(context, node);
                }
                else
                {
                    m_parser.NodeMap.Put(context, new SEInputArgument(info, m_scriptTree.ScriptType, varBase, null, varMap));
                }

                //暫時為了 SymbolGroup preset function
                string sRealName = "_" + varMap.GetInputIndex(strVarName);
                // The group is also registered on the tree under the name "_" plus its input
                // index; an index of 2 gives "_2".
                m_scriptTree.AddSymbolGroup(strVarName, sRealName);

            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// 變數宣告處理
        /// </summary>
        public override void ExitVarDeclaration([NotNull] ELParser.VarDeclarationContext context)
        {
            try
            {
                ELNodeInfo info = new ELNodeInfo(context);
                // The Intrabarpersist keyword is optional; its presence alone sets the flag.
                bool bIsIntrabarpersist = context.Intrabarpersist() != null;
                string strVarName = context.Identifier().GetText();
                XQScriptParser.Node.SENode varValueNode = m_parser.NodeMap.Get(context.expression());

                // A declaration whose initial expression produced no node fails with E1016 before
                // the type check.
                if (varValueNode == null)
                    throw new ELException("E1016", info);

                if (!DeclTypeCheck(context.declType(), varValueNode))
                {
                    throw new ELException("E1016", info);
                }
                // CreatVariable runs the name checks and creates the variable; the returned
                // SEVarNode is stored for this context.
                m_parser.NodeMap.Put(context, CreatVariable(strVarName, info, varValueNode, bIsIntrabarpersist));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// 群創建
        /// </summary>
        public override void ExitGroupDeclaration([NotNull] ELParser.GroupDeclarationContext context)
        {
            try
            {
                ELNodeInfo info = new ELNodeInfo(context);
                string strVarName = context.Identifier().GetText();
                // Group declarations carry no value or type; CreateGroup supplies both.
                m_parser.NodeMap.Put(context, CreateGroup(strVarName, info));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// LocalRankDecl定義起點
        /// </summary>
        public override void EnterRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context)
        {
            VarMap VarMap = m_scriptTree.GetCurrentVarMap();
            // A new scope opens before the rank body is walked, so variables declared inside the
            // body are local to the rank, and RetVal is declared in it first.
            VarMap.EnterNewScope();
            //創建rank的內建變數
            VarMap.CreateVar(
                VarMap.GetCurrentScopeIndex()
                , "RetVal"
                , ELType.number_
                , false
                , false
                , true
                , false
                , 0);
        }

        /// <summary>
        /// LocalRankDecl結束
        /// </summary>
        public override void ExitRankDeclStmt([NotNull] ELParser.RankDeclStmtContext context)
        {
            // The VarMap is fetched outside the try so that the finally block can close the scope
            // even when a check throws.
            VarMap varMap = m_scriptTree.GetCurrentVarMap();
            try
            {
                ELNodeInfo info = new ELNodeInfo(context);
                string strVarName = context.Identifier().GetText();

                // The rank name is validated only now, after the body has been parsed, against
                // every scope, global names and presets.
                LocalRankNameCheck(varMap, strVarName, info);

                // The rank node comes from the VarMap; RetVal is then declared again in whatever
                // scope is current at that point.
                SELocalRankBase rank = varMap.CreateLocalRank(info, strVarName);

                //創建rank的內建變數
                varMap.CreateVar(
                    varMap.GetCurrentScopeIndex()
                    , "RetVal"
                    , ELType.number_
                    , false
                    , false
                    , true
                    , false
                    , 0);

                m_parser.NodeMap.Put(context, rank);
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
            //離開LocalRankDecl作用域
            finally
            {
                // The scope is closed on every path, success or error, which keeps the enter/exit
                // scope pairing balanced for the rest of the walk.
                varMap.ExitCurrentScope();
            }
        }

        public override void ExitArrayDeclaration([NotNull] ELParser.ArrayDeclarationContext context)
        {
            try
            {
                ELNodeInfo info = new ELNodeInfo(context);
                bool bIsIntrabarpersist = (context.Intrabarpersist() != null) ? true : false;
                string strVarName = context.Identifier().GetText();

                SENodeList rankList;
                // With no rank list, a list built from info alone is used; CreateArray turns its
                // zero count into one dimension.
                if (context.arrayRankList() == null)
                {
                    rankList = new SENodeList(info); //Z[]:= Z[1]:=填滿
                }
                else
                {
                    rankList = m_parser.NodeMap.Get(context.arrayRankList()) as XQScriptParser.Node.SENodeList;
                }
                XQScriptParser.Node.SENode varValueNode = m_parser.NodeMap.Get(context.expression());

                if (varValueNode == null)
                    throw new ELException("E1016", info);

                // Array declarations use the same type rule as variables, and a mismatch throws
                // E1016.
                if (DeclTypeCheck(context.declType(), varValueNode))
                {
                    m_parser.NodeMap.Put(context, CreateArray(strVarName, info, varValueNode, rankList, bIsIntrabarpersist));
                }
                else
                {
                    throw new ELException("E1016", info);
                }
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// 陣列長度定義處理
        /// </summary>
        public override void ExitArrayRankList([NotNull] ELParser.ArrayRankListContext context)
        {
            try
            {
                ELNodeInfo info = new ELNodeInfo(context);

                // Each dimension is an integer literal wrapped as SENumber. A previous dimension
                // list, when present, comes first, so [3,4] is built as the list for 3 followed by
                // 4.
                SENumber sr = new SENumber(info, context.DecLiteral().GetText());

                if (context.arrayRankList() == null)    //the start must be equals to end
                    m_parser.NodeMap.Put(context, new XQScriptParser.Node.SENodeList(info, new XQScriptParser.Node.SENode[] { sr }));
                else
                    m_parser.NodeMap.Put(context, new XQScriptParser.Node.SENodeList(info, new XQScriptParser.Node.SENode[] { m_parser.NodeMap.Get(context.arrayRankList()), sr }));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        #region 比較運算子
        #region EXP
        /// <summary>
        /// Or處理
        /// </summary>
        public override void ExitEXP_OR([NotNull] ELParser.EXP_ORContext context)
        {
            try
            {
                // The left operand is the recursive expression and the right operand the
                // next-tighter level, which makes OR left-associative: a OR b OR c groups as (a OR
                // b) OR c.
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.expression()), "OR", m_parser.NodeMap.Get(context.xorExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// Pass-through rule: the child's node is reused unchanged. These forwarding handlers have
        /// no try, since they only copy a map entry.
        /// </summary>
        public override void ExitEXP([NotNull] ELParser.EXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.xorExp()));
        }
        #endregion

        #region XorExp
        /// <summary>
        /// Xor處理
        /// </summary>
        public override void ExitXOREXP_XOR([NotNull] ELParser.XOREXP_XORContext context)
        {
            try
            {
                // Same left-associative pattern one level tighter, with the fixed operator text
                // XOR.
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.xorExp()), "XOR", m_parser.NodeMap.Get(context.andExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitXOREXP([NotNull] ELParser.XOREXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.andExp()));
        }
        #endregion

        #region AndExp
        /// <summary>
        /// AndExp處理
        /// </summary> 
        public override void ExitANDEXP_AND([NotNull] ELParser.ANDEXP_ANDContext context)
        {
            try
            {
                // AND binds tighter than XOR and OR, because its operands come from equalityExp.
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.andExp()), "AND", m_parser.NodeMap.Get(context.equalityExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitANDEXP([NotNull] ELParser.ANDEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.equalityExp()));
        }
        #endregion

        #region EqualityExp
        /// <summary>
        /// EualityExp處理
        /// </summary>
        public override void ExitEQUALITYEXP_EQUALITY([NotNull] ELParser.EQUALITYEXP_EQUALITYContext context)
        {
            try
            {
                // The operator text is copied from the op token, so one handler covers each
                // operator of this rule.
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.equalityExp()), context.op.Text, m_parser.NodeMap.Get(context.compareExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitEQUALITYEXP([NotNull] ELParser.EQUALITYEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.compareExp()));
        }
        #endregion

        #region CompareExp
        /// <summary>
        /// "crosses above" is not a binary node; it becomes a call to the CrossOver function with
        /// the left and right operands as its two arguments.
        /// </summary>
        public override void ExitCOMPAREEXP_CROSSESABOVE([NotNull] ELParser.COMPAREEXP_CROSSESABOVEContext context)
        {
            try
            {
                #region 開闢成處理Function的列表
                string strFuncName = "CrossOver";
                ELNodeInfo info = new ELNodeInfo(context);
                XQScriptParser.Node.SENode left = m_parser.NodeMap.Get(context.compareExp());
                XQScriptParser.Node.SENode right = m_parser.NodeMap.Get(context.addExp());

                SENodeList valEXPnodeList = new SENodeList(info, left, right);
                #endregion

                // Function resolution is asynchronous, but listener callbacks are synchronous, so
                // the call blocks until the node is ready.
                m_parser.NodeMap.Put(context, ELUtils.HandleFuncReferenceAsync(strFuncName, m_parser, valEXPnodeList, m_scriptTree.GetCurrentVarMap(), info).GetAwaiter().GetResult());
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// Mirror of the handler above: "crosses below" becomes a call to CrossUnder with the same
        /// two operands.
        /// </summary>
        public override void ExitCOMPAREEXP_CROSSESBELOW([NotNull] ELParser.COMPAREEXP_CROSSESBELOWContext context)
        {
            try
            {
                #region 開闢成處理Function的列表
                string strFuncName = "CrossUnder";
                ELNodeInfo info = new ELNodeInfo(context);
                XQScriptParser.Node.SENode left = m_parser.NodeMap.Get(context.compareExp());
                XQScriptParser.Node.SENode right = m_parser.NodeMap.Get(context.addExp());

                SENodeList valEXPnodeList = new SENodeList(info, left, right);
                #endregion

                m_parser.NodeMap.Put(context, ELUtils.HandleFuncReferenceAsync(strFuncName, m_parser, valEXPnodeList, m_scriptTree.GetCurrentVarMap(), info).GetAwaiter().GetResult());
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitCOMPAREEXP_COMPARE([NotNull] ELParser.COMPAREEXP_COMPAREContext context)
        {
            try
            {
                // Relational comparisons sit below equality and above addition in precedence.
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.compareExp()), context.op.Text, m_parser.NodeMap.Get(context.addExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitCOMPAREEXP([NotNull] ELParser.COMPAREEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.addExp()));
        }
        #endregion
        #endregion

        #region 四則運算子
        #region AddExp
        /// <summary>
        /// AddExp處理遞迴
        /// </summary>
        public override void ExitADDEXP_ADD([NotNull] ELParser.ADDEXP_ADDContext context)
        {
            try
            {
                // Additive operators take their text from op; their right operand is a
                // multiplicative expression, so a + b * c groups as a + (b * c).
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.addExp()), context.op.Text, m_parser.NodeMap.Get(context.multiExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// AddExp終端
        /// </summary>
        public override void ExitADDEXP([NotNull] ELParser.ADDEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.multiExp()));
        }
        #endregion

        #region MultiExp
        /// <summary>
        /// MultiExp部分
        /// </summary>
        public override void ExitMULTIEXP_MULTI([NotNull] ELParser.MULTIEXP_MULTIContext context)
        {
            try
            {
                // Multiplicative operators apply to unary operands, which makes them bind tighter
                // than addition.
                m_parser.NodeMap.Put(context, new SEBinaryExpression(new ELNodeInfo(context), m_parser.NodeMap.Get(context.multiExp()), context.op.Text, m_parser.NodeMap.Get(context.unaryExp())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitMULTIEXP([NotNull] ELParser.MULTIEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.unaryExp()));
        }
        #endregion
        #endregion

        #region 一元運算子
        /// <summary>
        /// UnaryExp部分
        /// </summary>
        public override void ExitUNARYEXP_UNARY([NotNull] ELParser.UNARYEXP_UNARYContext context)
        {
            try
            {
                // A unary operator wraps a single value node. ExitINPUT_ARGUMENT later checks
                // IsLiteral on it to allow signed defaults such as -5.
                m_parser.NodeMap.Put(context, new SEUnaryExpression(new ELNodeInfo(context), context.op.Text, m_parser.NodeMap.Get(context.value())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitUNARYEXP([NotNull] ELParser.UNARYEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.value()));
        }

        public override void ExitVALUE_IDENTIFIER([NotNull] ELParser.VALUE_IDENTIFIERContext context)
        {
            try
            {
                // Identifier lookup is asynchronous; the call blocks here for the same reason as
                // the cross operators.
                m_parser.NodeMap.Put(context, HandleIdentifierReferenceAsync(context.Identifier().GetText(),
                                                    new ELNodeInfo(context)).GetAwaiter().GetResult());
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// Value情境中為Default關鍵字時
        /// </summary>
        public override void ExitVALUE_DEFAULT([NotNull] ELParser.VALUE_DEFAULTContext context)
        {
            try
            {
                // The Default keyword becomes its own node rather than going through identifier
                // lookup.
                m_parser.NodeMap.Put(context, new SEDefault(new ELNodeInfo(context)));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// Value情境中有數值、字串、bool
        /// </summary>
        public override void ExitVALUE_LITERAL([NotNull] ELParser.VALUE_LITERALContext context)
        {
            // Literal, parenthesis and function-call values forward their child node, so
            // parentheses leave no node of their own.
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.literal()));
        }

        /// <summary>
        /// Expression情境中有括弧表達
        /// </summary>
        public override void ExitVALUE_LPAREN_RPAREN([NotNull] ELParser.VALUE_LPAREN_RPARENContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.expression()));
        }
        #endregion

        #region ArrayContext
        /// <summary>
        /// 陣列運算子▢[]
        /// </summary>
        public override void ExitVALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_LBRACKET_RBRACKETContext context)
        {
            try
            {
                // A bracketed argument list used as a value becomes an SEBracketNodeList.
                m_parser.NodeMap.Put(context, new SEBracketNodeList(
                    new ELNodeInfo(context), m_parser.NodeMap.Get(context.arguments())));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// Array定址
        /// </summary>
        public override void ExitVALUE_VALUE_LBRACKET_RBRACKET([NotNull] ELParser.VALUE_VALUE_LBRACKET_RBRACKETContext context)
        {
            try
            {
                // Indexing a value. Array variables get element access, scalar references turn
                // ref-only variables into Tick execution, and inputs become serial; all other
                // cases go through NodeToBackRef.
                XQScriptParser.Node.SENode callee = m_parser.NodeMap.Get(context.value());
                ELNodeInfo info = new ELNodeInfo(context);
                SENodeList argumnetNodeList = new SENodeList(info, m_parser.NodeMap.Get(context.arguments()));
                if (callee is SEVarRefNode)
                {
                    SEVarRefNode varRef = callee as SEVarRefNode;
                    IVarBase varBase = varRef.GetVar;
                    // A reference node without a variable throws E1008, reporting its code.
                    if (varBase == null)
                        throw new ELException("E1008", callee.NodeInfo, callee.GetELCode());

                    // The first indexed ref scalar switches the script to Tick execution, unless
                    // the parser's SetExecType is already set.
                    if (varBase.IsRef && !varBase.IsArray && !m_parser.SetExecType)
                        //解析確認該計算式有Ref，所以此scrpt的計算方式為Tick
                        m_parser.CurrentScript.ExecType = ELExecType.Tick;

                    // A variable reference without indices on an array variable becomes element
                    // access: a new reference is built with the index list. A later index on that
                    // element reference falls through to the back-reference path.
                    if (varBase.IsArray && varRef.GetListIndices == null)
                    {
                        m_parser.NodeMap.Put(context, new SEVarRefNode(info, varBase, (ScriptType)m_parser.CurrentScript.Scripttype, argumnetNodeList));
                        return;
                    }

                    // Indexing an input marks both its Param and the variable as serial; the Param
                    // is found by its variable name.
                    if (varBase.IsInput)
                    {
                        (m_parser.CurrentScript.ParamList).GetChilds<Param>().Find(s => { return s.varname.Equals(varBase.Name); }).isSerial = true;
                        varBase.IsSerial = true;
                    }
                    // Non-array variable references are converted by NodeToBackRef with the raw
                    // index node, not the wrapped list.
                    m_parser.NodeMap.Put(context, callee.NodeToBackRef(m_parser.NodeMap.Get(context.arguments())));
                }
                else
                {
                    // Any other indexed value, such as a field or function result, takes the same
                    // NodeToBackRef conversion.
                    m_parser.NodeMap.Put(context, callee.NodeToBackRef(m_parser.NodeMap.Get(context.arguments())));
                }
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }
        #endregion

        #region FunctionExp
        public override void ExitVALUE_FUNCTIONEXP([NotNull] ELParser.VALUE_FUNCTIONEXPContext context)
        {
            m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.functionExp()));
        }

        public override void ExitFunctionExp([NotNull] ELParser.FunctionExpContext context)
        {
            try
            {
                string strFuncName = context.Identifier().GetText();
                ELNodeInfo info = new ELNodeInfo(context);
                SENodeList argumnetNodeList;
                // A call without arguments gets an empty list, so the handlers below see a list in
                // every case.
                if (context.arguments() == null)
                {
                    argumnetNodeList = new SENodeList(info);
                }
                else
                {
                    argumnetNodeList = new SENodeList(info, m_parser.NodeMap.Get(context.arguments()));
                }
                // The inputkind constructor names (Dict, SymbolPrice, NumRange, DateRange,
                // ExchangeRange, SymbolGroup) match case-insensitively and build dedicated nodes
                // instead of a function call.
                if (strFuncName.ToUpper() == "DICT")
                {
                    m_parser.NodeMap.Put(context, new SEDictNode(info, argumnetNodeList));
                    return;
                }
                else if (strFuncName.ToUpper() == "SYMBOLPRICE")
                {
                    m_parser.NodeMap.Put(context, new SESymbolPriceNode(info, argumnetNodeList));
                    return;
                }
                else if (strFuncName.ToUpper() == "NUMRANGE")
                {
                    m_parser.NodeMap.Put(context, new SENumRangeNode(info, argumnetNodeList));
                    return;
                }
                else if (strFuncName.ToUpper() == "DATERANGE")
                {
                    m_parser.NodeMap.Put(context, new SEDateRangeNode(info, argumnetNodeList));
                    return;
                }
                else if (strFuncName.ToUpper() == "EXCHANGERANGE")
                {
                    m_parser.NodeMap.Put(context, new SEExchangeRangeNode(info, argumnetNodeList));
                    return;
                }
                else if (strFuncName.ToUpper() == "SYMBOLGROUP")
                {
                    // SymbolGroup is accepted only in Filter scripts; any other script type throws
                    // E1030 with the localized type name.
                    if (m_scriptTree.ScriptType != ScriptType.Filter)
                        throw new ELException("E1030", info, strFuncName, m_scriptTree.ScriptType.ToCultureName());

                    m_parser.NodeMap.Put(context, new SESymbolGroupNode(info, argumnetNodeList));
                    return;
                }
                // Every other name goes through the general function resolver, which blocks on the
                // asynchronous lookup.
                m_parser.NodeMap.Put(context, ELUtils.HandleFuncParenSemiAsync(strFuncName, m_parser, argumnetNodeList, m_scriptTree.GetCurrentVarMap(), info).GetAwaiter().GetResult());
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }
        #endregion

        #region Arguments
        /// <summary>
        /// Arguments終端
        /// </summary>
        public override void ExitARGUMENTS([NotNull] ELParser.ARGUMENTSContext context)
        {
            try
            {
                // A single argument forwards its only child's node, so a one-argument call is not
                // wrapped in a list at this point.
                m_parser.NodeMap.Put(context, m_parser.NodeMap.Get(context.GetChild(0)));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// Arguments確認遞歸
        /// </summary>
        public override void ExitARGUMENTS_COMMA([NotNull] ELParser.ARGUMENTS_COMMAContext context)
        {
            try
            {
                // Children 0 and 2 are the argument list so far and the next argument; child 1 is
                // the comma.
                m_parser.NodeMap.Put(context, new SENodeList(
                        new ELNodeInfo(context)
                        , m_parser.NodeMap.Get(context.GetChild(0))
                        , m_parser.NodeMap.Get(context.GetChild(2))));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        /// <summary>
        /// NamedParam
        /// </summary> 
        public override void ExitNamedParameter([NotNull] ELParser.NamedParameterContext context)
        {
            try
            {
                ELNodeInfo info = new ELNodeInfo(context);
                // A named parameter is wrapped in a one-element SENodeList. When it is an input's
                // only argument, ExitINPUT_ARGUMENT therefore takes its list branch.
                m_parser.NodeMap.Put(context, new SENodeList(info, new SENamedParam(info, context.name.Text, m_parser.NodeMap.Get(context.expression()))));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }
        #endregion

        #region InitType
        public override void ExitInitType([NotNull] ELParser.InitTypeContext context)
        {
            try
            {
                // The type keyword is kept as raw text; ExitINPUT_ARGUMENT lowercases it when
                // choosing how to create the variable.
                m_parser.NodeMap.Put(context, new SEInitType(new ELNodeInfo(context), context.GetText()));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }
        #endregion

        #region 數值運算處理

        /// <summary>
        /// 布林字面值處理
        /// </summary>
        public override void ExitLITERAL_BOOL([NotNull] ELParser.LITERAL_BOOLContext context)
        {
            try
            {
                // The boolean keyword is kept as raw source text; SetInputParamList and
                // SetInputkindNode convert true/false to "1"/"0" when storing defaults.
                m_parser.NodeMap.Put(context, new SEBoolean(new ELNodeInfo(context), context.GetText()));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitLITERAL_NUM([NotNull] ELParser.LITERAL_NUMContext context)
        {
            try
            {
                // Numbers keep their source text, which is what GetELCode later gives back for
                // bounds and defaults.
                m_parser.NodeMap.Put(context, new SENumber(new ELNodeInfo(context), context.GetText()));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }

        public override void ExitLITERAL_STRINGLITERAL([NotNull] ELParser.LITERAL_STRINGLITERALContext context)
        {
            try
            {
                // String literal text keeps its quotes, which is why input names, dictionary keys
                // and exchange names are cut with Substring(1, Length - 2) elsewhere.
                m_parser.NodeMap.Put(context, new SEString(new ELNodeInfo(context), context.GetText()));
            }
            catch (Exception e)
            {
                m_parser.ParseExceptions.Add(e);
            }
        }
        #endregion
    }
}

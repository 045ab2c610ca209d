/*
 * Node for the GetSymbolGroup built-in, with its arguments validated at parse time. The
 * one-argument form gives only a list type. The two-argument form gives a symbol and then a list
 * type. A symbol must be either a string literal accepted by ExchangeParser or ExceptionSIDParser,
 * or a non-array string input variable. The list-type string maps Chinese or English names onto
 * ListType. NodeTranslate registers a variable symbol in the translator's VarMap and emits the
 * symbol argument and the enum's integer value.
 */
using XQScriptParser.Var;
using XQScriptParser.Object;
using System;
using BrideVo.Script;
using BrideVo.Common;
using Antlr;

namespace XQScriptParser.Node
{
    internal class SEGetSymbolGroup : SEBuiltinFunctionBase
    {
        public string Symbol { get; private set; }
        public ListType ListType { get; private set; }
        private VarMap m_varMap { get; set; }
        public SEGetSymbolGroup(ELNodeInfo info, ScriptDoc scriptDoc, VarMap varmap, SENodeList args) : base(info, "GetSymbolGroup", args)
        {
            m_varMap = varmap;
            InitFunction((ScriptType)scriptDoc.Scripttype);

            String strListType;
            // Any count other than two is handled as the one-argument form, which reads
            // Arguments[0].
            if (Arguments.Count == 2)
            {
                // [必要參數#1] 商品代碼: 字串或input輸入參數
                if (Arguments[0] is SEString)
                {
                    // A literal symbol passes if either the exchange format check or the exception
                    // symbol list accepts it.
                    if (!ExchangeParser.IsLegalSymbolID(Arguments[0].GetELCode()) && !ExceptionSIDParser.Global.IsDefined(Arguments[0].GetELCode()))
                    {
                        throw new ELException("E1058", Arguments[0].NodeInfo, Arguments[0].GetELCode());
                    }
                }
                else
                {
                    SEVarRefNode refNode;
                    // The assignment inside the condition sets refNode for the array check below.
                    // The argument must be a variable reference that passes the pre-exec constant
                    // check and has type STRING.
                    if ((refNode = Arguments[0] as SEVarRefNode) == null || !ELUtils.UpdateAndCheckPreExecConstOfNode(Arguments[0], scriptDoc) || Arguments[0].Type != ELType.STRING)
                    {
                        throw new ELException("E1037", Arguments[0].NodeInfo, FunctionLiteral, 1, ELType.STRING.ToString() + "/input");
                    }
                    if (refNode.GetVar.IsArray)
                    {
                        throw new ELException("E1052", Arguments[0].NodeInfo, FunctionLiteral, 1, "Group/Array");
                    }
                }
                // Set for both literal and variable symbols; NodeTranslate later uses it, with a
                // "*" prefix, as the VarMap key.
                Symbol = SEGetFieldBase.TranslateSymbolForSubscribe(varmap, Arguments[0]);

                // [必要參數#2] 標的清單類別 ListType
                if (Arguments[1] is SEString)
                {
                    strListType = ((SEString)Arguments[1]).Value;
                }
                else
                {
                    throw new ELException("E1037", NodeInfo, FunctionLiteral, 1, "String");
                }
            }
            else
            {
                // The one-argument form has no symbol, and translation then emits an empty string
                // literal in its place.
                Symbol = string.Empty;
                if (Arguments[0] is SEString)
                {
                    strListType = ((SEString)Arguments[0]).Value;
                }
                else
                {
                    throw new ELException("E1037", NodeInfo, FunctionLiteral, 1, "String");
                }
            }
            // ToLower only affects the English names; for example, "Warrant" becomes "warrant" and
            // maps to WARRANT. Both Chinese spellings of component are listed.
            switch (strListType.ToLower())
            {
                case "成分股":
                case "成份股":
                case "component":
                    ListType = ListType.COMPONENT;
                    break;
                case "權證":
                case "warrant":
                    ListType = ListType.WARRANT;
                    break;
                case "期貨":
                case "股期":
                case "future":
                    ListType = ListType.FUTURE;
                    break;
                case "可轉債":
                case "cb":
                    ListType = ListType.CB;
                    break;
                case "選擇權":
                case "option":
                    ListType = ListType.OPTION;
                    break;
                default:
                    // The error names the last argument's position, which is where the list type
                    // sits in either form.
                    throw new ELException("E1037", NodeInfo, FunctionLiteral,
                        Arguments.Count, "成分股(Component)/權證(Warrant)/" +
                        "期貨(Future)/可轉債(CB)/選擇權(Option)");
            }
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The ContainsKey guard means a repeated symbol is registered only once.
            if (Arguments[0] is SEVarRefNode &&
                !translator.VarMap.ContainsKey("*" + Symbol))
            {
                // The variable is looked up by name with first argument 0, and its C++ name and
                // input flag are stored.
                IVarBase var = m_varMap.GetVar(0, ((SEVarRefNode)Arguments[0]).GetVar.Name);
                String sVarName = UtilityTranslate.cppName(var) ?? "";
                translator.VarMap.Add("*" + Symbol, Tuple.Create(sVarName ?? "", var.IsInput));
            }

            string strLeg1Para;
            if (Arguments.Count == 2)
            {
                strLeg1Para = SEGetFieldBase.TranslateSymbolForNodeTranslate(Arguments[0], translator, bBreak, nTab);
            }
            else
            {
                strLeg1Para = "\"\"";
            }

            // Example: the one-argument form with "Option" yields "\"\", " followed by the integer
            // value of ListType.OPTION.
            return String.Format("{0}, {1}",
                strLeg1Para,
                (int)ListType
            );
        }
    }
}

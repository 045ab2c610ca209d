/*
 * Plot node base that validates a plot call's arguments and sends its output through the
 * translator instead of returning code text. InitPlotNode runs the shared plot setup, reads the
 * plot number from argument 0 and resolves argument indices. It then type-checks the remaining
 * positional arguments and gathers them into ValueNodes. HandleNamedParamArgIndex records where
 * each named option sits in MyArgIndex and unwraps it to its value. NodeTranslate switches the
 * translator to plot V2 and registers this plot's number before emitting the extra-service and
 * init-setting parts.
 */
using System;
using Antlr;
using XQScriptParser.Object;
using XQScriptParser.Var;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Util;

namespace XQScriptParser.Node
{
    public class SENewPlotBase : SEPlotBase
    {
        protected SENodeList ValueNodes { get; set; }
        protected SENewPlotBase(ELNodeInfo info, string strFuncName, SENodeList args) : base(info, strFuncName, args)
        {
            ValueNodes = new SENodeList(info);
        }
        protected SENewPlotBase(SENewPlotBase node) : base(node)
        {
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            translator.SetPlotV2(true);
            translator.AddPlotV2Number(PlotNumber);
            TranslateExtSvcPlot(translator);
            TranslatePlotInitSetting(translator, bBreak, nTab);//Plot V1과 겹치는 개념들
            // Nothing is returned inline, because the plot is emitted only through the translator
            // calls above.
            return null;
        }

        protected override void HandleNamedParamArgIndex(int nNIdx)
        {
            // An nNIdx of -1 means there are no named arguments. From nNIdx to the end, each name
            // is matched case-insensitively, its position is stored and the slot is replaced by
            // its value. An unknown name raises E1059 with the 1-based position.
            if (nNIdx != -1)
            {
                for (int i = nNIdx; i < Arguments.Count; ++i)
                {
                    SENamedParam pParam = Arguments[i] as SENamedParam;
                    switch (pParam.Name.ToLower())
                    {
                        case "checkbox":
                            MyArgIndex.CheckBox = i;
                            break;
                        case "axis":
                            MyArgIndex.Axis = i;
                            break;
                        case "scalelabel":
                            MyArgIndex.ScaleLabel = i;
                            break;
                        case "scaledecimal":
                            MyArgIndex.ScaleDecimal = i;
                            break;
                        case "shift":
                            MyArgIndex.Shift = i;
                            break;
                        default:
                            throw new ELException("E1059", NodeInfo, FuncName, i + 1, pParam.Name);
                    }
                    Arguments[i] = pParam.Value;
                }
            }
        }

        public void InitPlotNode(ScriptType Scripttype, int n)
        {
            InitPlot(Scripttype);

            ParsePlotNumber(Arguments[0]);
            HandleArgIndex();

            // Argument 0 is the plot number, so checks start at 1 and stop before n. With n = 3,
            // arguments 1 and 2 are validated and added.
            for (int i = 1; i < n; i++)
            {
                if (!BIFNameParser.Global.IsArgTypeCorrect(FuncName, i, Arguments))
                {
                    throw new ELException("E1037", NodeInfo, FuncName, i + 1, BIFNameParser.Global.GetSupportArgType(FuncName, i));
                }

                if (Arguments[i] is SEVarRefNode)
                {
                    SEVarRefNode pVarRef = Arguments[i] as SEVarRefNode;
                    // An array variable used without indices is rejected with E1004.
                    if (pVarRef.GetVar.IsArray && pVarRef.GetListIndices == null)
                    {
                        throw new ELException("E1004", Arguments[i].NodeInfo, FuncName, Arguments[i].TokenText);
                    }
                }
                ValueNodes.Add(Arguments[i]);
            }
        }
    }
}

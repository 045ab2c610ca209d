/*
 * Defines the fill plot statement. It sets the fill type, with three required and at most four
 * positional arguments: plot number, two values and an optional title. InitPlotNode validates the
 * number, title and options. Arguments 1 and 2 are then checked and collected as the plotted
 * values, and HandlePlotList registers the plot with its fixed fill colors.
 */
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEPlotFill : SEPlotBase
    {
        public SEPlotFill(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, strFuncName, args)
        {
            MyPlotType = PlotType.Fill;
            MyArgIndex.MaxPositionalCount = 4;
            MyArgIndex.MinPositionalCount = 3;
            InitPlotNode();

            // Arguments[1]와 Arguments[2]가 유효한 값인지 체크; 누락이 있는 경우 에러 발생해야 함.
            for (int i = 1; i <= 2; i++ )
            {
                // Each value must have a type accepted for its position, and an array variable
                // must carry indices. Errors report the one-based position i + 1 or the argument
                // text.
                if (BIFNameParser.Global.IsArgTypeCorrect(strFuncName, i, Arguments, false) == false )
                {                    
                    throw new ELException("E1037", LineNumber, LinePosition
                        , strFuncName, i + 1, BIFNameParser.Global.GetSupportArgType(strFuncName, i));
                }

                if ((Arguments[i] is SEVarRefNode) == true)
                {
                    SEVarRefNode nodeVarRef = Arguments[i] as SEVarRefNode;
                    if (nodeVarRef.GetVar.IsArray == true && nodeVarRef.GetListIndices == null)
                    {
                        throw new ELException("E1004", Arguments[i].LineNumber, Arguments[i].LinePosition, FuncName, Arguments[i].TokenText);
                    }    
                }

                // The order of ValueNodes is the order the values appear in the emitted On call.
                ValueNodes.Add(Arguments[i]);
            }

            HandlePlotList(Parser.CurrentScript);
        }

        public SEPlotFill(SEPlotFill plotFill)
            : base(plotFill)
        {
            FuncName = plotFill.FuncName;
        }

        public override SENode Clone()
        {
            return new SEPlotFill(this);
        }
    }
}

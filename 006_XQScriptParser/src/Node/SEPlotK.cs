/*
 * Defines the K plot statement. It sets the K type, with five required and at most six positional
 * arguments: plot number, four values and an optional title. InitPlotNode validates the number,
 * title and named options. The loop checks arguments 1 through 4 and collects them as plotted
 * values, and HandlePlotList registers the plot with style 4.
 */
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEPlotK : SEPlotBase
    {
        public SEPlotK(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, strFuncName, args)
        {
            MyPlotType = PlotType.K;
            MyArgIndex.MaxPositionalCount = 6;
            MyArgIndex.MinPositionalCount = 5;

            InitPlotNode();

            // Arguments[1]와 Arguments[2]가 유효한 값인지 체크; 누락이 있는 경우 에러 발생해야 함.
            for (int i = 1; i <= 4; i++)
            {
                // Each of the four values must have a type accepted for its position, and an array
                // variable must carry indices. Errors report the one-based position i + 1 or the
                // argument text.
                if (BIFNameParser.Global.IsArgTypeCorrect(strFuncName, i, Arguments, false) == false)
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
                					
                // The order of ValueNodes is the order the values follow the current bar in the
                // emitted On call.
                ValueNodes.Add(Arguments[i]);
            }
            HandlePlotList(Parser.CurrentScript); 
        }

        public SEPlotK(SEPlotK plotK)
            : base(plotK)
        {
            FuncName = plotK.FuncName;	
        }

        public override SENode Clone()
        {
            return new SEPlotK(this);
        }
    }
}

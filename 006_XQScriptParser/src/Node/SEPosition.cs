/*
 * Parses the Position() trade function and emits a TradeBIF:: call that takes the node and a bar
 * offset. The constructor rejects any argument. NodeToBackRef collects back references into one
 * offset expression, which NodeTranslate inserts, or 0 when there is none.
 */
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    /// <summary>
    /// function : Position()
    /// parser node of position function
    /// </summary>
    internal class SEPosition : SETradeBase
    {
        public SEPosition(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            // Position takes no arguments, and any argument raises E1036.
            if (Arguments.Count != 0)
            {
                throw new ELException("E1036", LineNumber, LinePosition, "Position", 0);
            }
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // With no back reference the offset is "0", e.g. Position()[2] becomes
            // TradeBIF::Position(this,2) when the function literal is Position.
            string sBR = BackReference == null ? "0" : BackReference.NodeTranslate(translator, bBreak, nTab);

            return "TradeBIF::"
                + FunctionLiteral
                + "(this,"
                + sBR
                + ")";
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The first back reference is stored as is. Two numbers are summed, e.g. 1 and 2 give
            // 3, and other pairs become a "+" expression.
            if (BackReference == null)
            {
                BackReference = nodeBB as SENode;
            }
            else if ((BackReference is SENumber) && (nodeBB is SENumber))
            {
                SENumber src1 = BackReference as SENumber;
                SENumber src2 = nodeBB as SENumber;

                BackReference = new SENumber(Parser, (src1.Value + src2.Value).ToString()) as SENode;
            }
            else
            {
                BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB) as SENode;
            }

            return this;
        }


        public SEPosition(SEPosition node)
            : base(node)
        {
        }

        public override SENode Clone()
        {
            return new SEPosition(this);
        }
    }
}

/*
 * Builds the parse-tree node for a two-argument spread call. The constructor takes the price and
 * offset expressions from the first two arguments, NodeTranslate emits them as
 * BIF::FunctionLiteral(this, price, offset), and NodeToBackRef folds any back reference applied to
 * the node.
 */
using BrideVo.Script;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEAddSpread : SETradeBase
    {
        private SENode PriceExpr;
        private SENode OffsetExpr;

        public SEAddSpread(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );
            PriceExpr = args[0];
            OffsetExpr = args[1];

            // Argument positions are reported one-based, so a missing price names position 1 and a
            // missing offset names position 2.
            if (PriceExpr == null)
                throw new ELException("E1052", LineNumber, LinePosition, FunctionLiteral, 1, string.Empty);

            if (OffsetExpr == null)
                throw new ELException("E1052", LineNumber, LinePosition, FunctionLiteral, 2, string.Empty);
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            //  0 [Data] [Exec] [Sys]  매수체결 스프레드 계산 함수. 
            return "BIF::" + FunctionLiteral + "(this, " + PriceExpr.NodeTranslate(translator, bBreak, nTab) + "," +
                  OffsetExpr.NodeTranslate(translator, bBreak, nTab) + ")";
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Repeated back references accumulate. Two numeric offsets such as 1 and 2 collapse
            // into one SENumber with text "3", and any non-literal offset is chained into a "+"
            // expression. The node itself is returned so it stays in the tree.
            if (BackReference == null)
                BackReference = nodeBB;
            else if (BackReference is SENumber && nodeBB is SENumber)
            {
                SENumber value1 = BackReference as SENumber;
                SENumber value2 = nodeBB as SENumber;
                BackReference = new SENumber(Parser, (value1.Value + value2.Value).ToString());
            }
            else BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
            return this;
        }

        public SEAddSpread(SEAddSpread node)
            : base(node)
        {
            PriceExpr = node.PriceExpr;
            OffsetExpr = node.OffsetExpr;
        }
        public override SENode Clone()
        {
            return new SEAddSpread(this);
        }
    }
}

/*
 * A numeric literal node: the token text is parsed once into a double, typed Num and flagged as
 * input, and it translates to its own value. Bars-back offsets leave it unchanged.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SENumber : SENode
    {
        public double Value { get; protected set; }
        /// <summary>
        /// Rounds half up by adding 0.5 and truncating toward zero: 2.5 gives 3, 2.4 gives 2, and
        /// -1.2 gives 0.
        /// </summary>
        public int GetValRoundOff { get { return ((int)(Value+0.5)); } }

        public SENumber(ELParserImp Parser, string strValue) : base(Parser)
        {
            Type = ELType.Num;
            Value = Double.Parse(strValue);
            IsInput = true;
        }

        public SENumber(SENumber node) : base(node)
        {
            Value = node.Value;
        }

        public override SENode Clone()
        {
            return new SENumber(this);
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // Formatted with the invariant culture, so the generated C++ source always uses a
            // decimal point.
            return Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A literal has no history, so 5[1] stays 5.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public override string GetELCode()
        {
            // Uses the running thread's current culture, unlike NodeTranslate.
            return Value.ToString();
        }

        
    }
}

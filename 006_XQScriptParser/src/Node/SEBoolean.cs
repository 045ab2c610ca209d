/*
 * Holds a boolean literal of the script, typed eBool and translated to C++ as lowercase true or
 * false.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEBoolean : SENode
    {
        private bool Value;

        public SEBoolean(ELParserImp Parser, string strValue)
            : base(Parser)
        {
            Type = ELType.eBool;
            // Boolean.Parse accepts "true" or "false" in any letter case and throws
            // FormatException for any other text.
            Value = Boolean.Parse(strValue);
        }

        public SEBoolean(SEBoolean node)
            : base(node)
        {
            this.Value = node.Value;
        }
        public override SENode Clone()
        {
            return new SEBoolean(this);
        }

        #region Format...

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // bool.ToString gives "True" or "False", which is lowered here for C++, while
            // GetELCode keeps the capitalised form.
            return Value.ToString().ToLower();
        }
        #endregion

        #region read script...

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }
        #endregion

        public override string GetELCode()
        {
            return Value.ToString();
        }
    }
}

/*
 * Validates a return-message assignment and renders it as a SetRetMsg call. It is allowed only in
 * AutoTrade scripts and only with a literal value. It cannot act as a back reference.
 */
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SERetMsg : SENode   
    {
        private SENode ValueNode;
        public SERetMsg(ELParserImp Parser, SENode val, ScriptDoc script) : base(Parser)
        {
            // E1030 names the node and the script type's culture name.
            if ((ScriptType)script.Scripttype != ScriptType.AutoTrade)
            {
                throw new ELException("E1030", LineNumber, LinePosition, new object[] {
                NodeName,
                script.Scripttype.ToCultureName()
                });
            }

            // A non-literal value raises E1040, so only constant messages reach NodeTranslate.
            if(val.Type != ELType.ELT_Literal)
            {
                throw new ELException("E1040", LineNumber, LinePosition );
            }
            ValueNode = val;
                      
        }
        /// <summary>
        /// Forwards to the main constructor using Parser.CurrentScript; scriptType plays no part in
        /// the check.
        /// </summary>
        public SERetMsg(ELParserImp Parser, SENode val, ScriptType scriptType) : this(Parser, val, Parser.CurrentScript)
        {
        }
        public SERetMsg(SERetMsg node) : base(node)
        {}
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // With value v this yields BIF::SetRetMsg(this, v), where v is the literal's
            // translation.
            return "BIF::SetRetMsg(this, " +ValueNode.NodeTranslate(translator, bBreak, nTab)+")";
        }
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Any attempt to take this node as a back reference fails with E1024 at that
            // reference's position.
            throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
        }
        public override string GetELCode()
        {
            return "RetMsg = " + ValueNode.TokenText + ")";
        }
    }    
}

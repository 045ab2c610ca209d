/*
 * Validates a return-sound assignment in the same way as the return-message node. It also records
 * a RetSound entry in the script's Extra data when constructed. NodeTranslate renders the value as
 * a SetRetSound call, and back references to the node are rejected.
 */
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Extra;

namespace XQScriptParser.Node
{
    internal class SERetSound : SENode   
    {
        private SENode ValueNode;
        public SERetSound(ELParserImp Parser, SENode val, ScriptDoc script) : base(Parser)
        {
            // Outside AutoTrade scripts, E1030 reports the node name and the script type's culture
            // name.
            if((ScriptType)script.Scripttype != ScriptType.AutoTrade)
            {
                throw new ELException("E1030", LineNumber, LinePosition, new object[] {
                NodeName,
                script.Scripttype.ToCultureName()
                });
            }

            // The value must be a literal; anything else raises E1040 before any Extra data is
            // touched.
            if(val.Type != ELType.ELT_Literal)
            {
                throw new ELException("E1040", LineNumber, LinePosition );
            }
            ValueNode = val;

            // The recorded entry always has val "1", whatever literal was given.
            RetSound data = new RetSound();
            data.val = "1";
            // Any earlier RetSound entry is removed before the new one is set. Constructing
            // several of these nodes therefore leaves the one made by the last constructor.
            script.Extra.Remove(typeof(RetSound));
            script.Extra.Set(data);            
        }
        public SERetSound(SERetSound node) : base(node)
        {}
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // For value v this produces BIF::SetRetSound(this, v).
            return "BIF::SetRetSound(this, " +ValueNode.NodeTranslate(translator, bBreak, nTab)+")";
        }
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Taking this node as a back reference throws E1024 at the reference's location.
            throw new ELException("E1024", nodeBB.LineNumber, nodeBB.LinePosition);
        }
        public override string GetELCode()
        {
            return "RetSound = " + ValueNode.TokenText + ")";
        }
    }    
}

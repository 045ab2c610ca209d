/*
 * Builds the referral-code built-in node. The constructor looks up the expected argument count and
 * return type by the node's name in the global built-in table. It requires exactly that many
 * arguments and checks that the referral-code argument is present and of a supported type, raising
 * E1035 or E1037 otherwise. Translation emits BIF::<NodeName>(this, <argument>).
 */
using BrideVo.Common;
using System;
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using XQScriptParser.Node;

namespace XQScriptParser.Node
{
    class SEReferralCode : SENode
    {
        /// <summary>
        /// This field is never assigned, so it stays 0, and both the checks and the translation use
        /// the first argument.
        /// </summary>
        private readonly int m_referralCodeIdx;

        private int m_Count { get; set; }
        private SENodeList Arguments { get; set; }

        public SEReferralCode(ELNodeInfo info, ELParserImp parser, VarMap varMap, SENodeList args) :
            base(info)
        {
            m_Count = BIFNameParser.Global.GetArgCount(NodeName);
            Arguments = args;
            Type = BIFNameParser.Global.GetRetType(NodeName);

            if (Arguments.Count != m_Count)
            {
                throw new ELException("E1035", NodeInfo, NodeName, m_Count);
            }

            if (Arguments[m_referralCodeIdx] == null)
            {
                // Error positions are 1-based, so the first argument is reported as position 1.
                throw new ELException("E1037", NodeInfo, NodeName, m_referralCodeIdx + 1, ELType.None);
            }

            if (!BIFNameParser.Global.IsArgTypeCorrect(NodeName, m_referralCodeIdx, Arguments))
            {
                throw new ELException("E1037", NodeInfo, NodeName, m_referralCodeIdx + 1, BIFNameParser.Global.GetSupportArgType(NodeName, m_referralCodeIdx));
            }
        }


        public SEReferralCode(SEReferralCode node)
            : base(node)
        {
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            return "BIF::" + NodeName + "(this, " + Arguments[m_referralCodeIdx].NodeTranslate(translator, bBreak, nTab) + ")";
        }
    }
}

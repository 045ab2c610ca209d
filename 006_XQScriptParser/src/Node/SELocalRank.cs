/*
 * Defines the local-rank nodes. SELocalRankBase holds a rank's name, index and Float type, plus
 * the outlier methods already set inside that rank, and it translates to nothing. SELocalRank
 * resolves a rank expression through the global rank-name parser into a return type and an
 * operator. It raises E1013 if the parser throws or either result is missing. It then translates
 * through the parser's own C++ translation when argument nodes were supplied, and otherwise to a
 * GetRankData call with the rank index, operator ID and back-reference.
 */
using System;
using System.Collections.Generic;
using Antlr;
using XQScriptParser.Var;
using XQScriptParser.Node;
using BrideVo.Common;
using BrideVo.Script;
using Newtonsoft.Json.Linq;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    public class SELocalRankBase : SENode
    {
        public SELocalRankBase(ELNodeInfo info, string Name, int _RankIndex) : base(info)
        {
            LocalRankName = Name;
            Type = ELType.Float;
            RankIndex = _RankIndex;
        }
        public SELocalRankBase(string Name) 
        {
            LocalRankName = Name;
            Type = ELType.Float;
            RankIndex = -1;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return "";
        }

        #region properties
        public string LocalRankName
        {
            get;
            protected set;
        }
        public int RankIndex
        {
            get;
            protected set;
        }

        /// <summary>
        /// Case-insensitive record of the outlier methods set within this rank. SESetRemoveOutlier
        /// adds to it and raises E1087 on a repeat, so each method is set at most once per rank.
        /// </summary>
        public HashSet<string> HaveSetRemoveOutlier { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        #endregion

        /// <summary>
        /// Equality compares names, ignoring case, so Rank1 equals RANK1 whatever their RankIndex.
        /// </summary>
        public override bool Equals(object obj)
        {
            return LocalRankName.Equals((obj as SELocalRankBase).LocalRankName, StringComparison.OrdinalIgnoreCase);
        }
    }
    class SELocalRank : SENode
    {
        #region properties
        string m_strExpression { get; set; }
        int m_nRankIndex { get; set; } = -1;
        string m_Operator { get; set; } = string.Empty;
        SENodeList Arguments { get; set; }
        #endregion
        public SELocalRank(ELNodeInfo info, string strExpression, int RankIndex, SENodeList args = null)
            : base(info)
        {
            // Any exception from the rank-name parser becomes E1013 carrying the expression text.
            try
            {
                Type = RankNameParser.Global.GetLocalRankReturnELType(strExpression);
                m_strExpression = strExpression;
                m_Operator = RankNameParser.Global.GetLocalRankOperatorString(strExpression);
            }
            catch (Exception)
            {
                throw new ELException("E1013", info, strExpression);
            }
            // A parse that succeeds but returns type None or an empty operator is rejected the
            // same way.
            if (Type == ELType.None || m_Operator == string.Empty)
            {
                throw new ELException("E1013", info, strExpression);
            }
            Arguments = args;
            m_nRankIndex = RankIndex;
        }

        public SELocalRank(SELocalRank node)
            : base(node)
        {
            m_strExpression = node.m_strExpression;
            m_nRankIndex = node.m_nRankIndex;
            m_Operator = node.m_Operator;
            Arguments = node.Arguments;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strBR = null;
            if (BackReference != null)
            {
                strBR = BackReference.NodeTranslate(translator, bBreak, nTab);
            }
            else
            {
                strBR = "0";
            }
            // 適用於RankFormula內部有Function的情況
            if (Arguments != null)
            {
                return RankNameParser.Global.TranslateToCpp(m_strExpression, strBR, Arguments);
            }

            // For example, rank index 3, an operator whose ID is 2 and no back-reference give
            // BIF::GetRankData(this, 3, 2, 0).
            return string.Format("BIF::GetRankData(this, {0}, {1}, {2})", m_nRankIndex, RankNameParser.Global.GetID(m_Operator), strBR);
        }

        public override SENode NodeToBackRef(SENode nodeBB)
        {
            return NodeToBackRef_SetBackReference(nodeBB);
        }
    }
}

/*
 * Represents one branch of a case selection: either the default branch or a list of values and
 * range tests. NodeTranslate returns only the branch condition, an "||" chain tested against
 * sVar[0]. The body is exposed through CaseStmt for the caller to write out.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SECaseStatement : SEStatement
    {
        public enum CASETYPE
        {
            isDefault,
            argu
        }

        private CASETYPE m_caseType;
        private SENodeList m_arg;
        private SEStatement m_stmts;
        private ELType m_svarELType;
        public CASETYPE CaseType
        {
            get { return m_caseType; }
        }
        public SEStatement CaseStmt
        {
            get { return m_stmts; }
        }
        /// <summary>
        /// This must be set to the selector's type before NodeTranslate runs. It starts as eUnknow,
        /// so if it is never set, any argument whose type differs throws E1047.
        /// </summary>
        public ELType SVarType
        {
            set { m_svarELType = value; }
        }
        #region

        public SECaseStatement(ELParserImp Parser,CASETYPE caseType, SENodeList arg, SEStatement stmts)
            : base(Parser)
        {
            m_caseType = caseType;
            m_arg = arg;
            m_stmts = stmts;

            m_svarELType = ELType.eUnknow;
        }

        #endregion

        #region Format...
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strCase = string.Empty;
            // The default branch has no condition, so null is returned.
            if (m_caseType == CASETYPE.isDefault)
                return null;

            if (m_caseType == CASETYPE.argu)
            {
                bool first = true;
                foreach (SENode node in m_arg)
                {

                    if(m_svarELType != node.Type)
                    {
                        throw new ELException("E1047", node.LineNumber, node.LinePosition);
                    }
                    

                    if (node != null)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            strCase += " || ";
                        }

                        // Range and relational case forms already produce a full test. A plain
                        // value becomes an equality call, so values a and b give "( Eq(sVar[0], a)
                        // || Eq(sVar[0], b) )".
                        if (((node is SEBinaryExpression_Case_For) || (node is SEUnaryExpression_Case)))
                        {
                            strCase += node.NodeTranslate(translator, bBreak, nTab);
                        }
                        else
                        {
                            strCase = strCase + "Eq(sVar[0], " + node.NodeTranslate(translator, bBreak, nTab) + ")";
                        }
                    }
                }    
            }

            return "( " + strCase + " )";
        }
        #endregion

    }
}

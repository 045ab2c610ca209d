/*
 * Represents an if statement with an optional else branch and rejects a non-boolean condition at
 * construction (E1025). Translation writes the C++ if, its braces and its branches straight into
 * the translator and returns null.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEIfStatement : SEStatement
    {
        private SENode m_nodeCondition;
        private SENode m_stmtIf;
        private SENode m_stmtElse;

        #region

        public SEIfStatement(ELParserImp Parser, SENode nodeCondition, SENode stmtIf, SENode stmtElse)
            : base(Parser)
        {
            m_nodeCondition = nodeCondition;
            if (m_nodeCondition.Type != ELType.eBool)
            {
                throw new ELException("E1025", m_nodeCondition.LineNumber, m_nodeCondition.LinePosition);
            }

            m_stmtIf = stmtIf;
            m_stmtElse = stmtElse;
        }

        #endregion

        #region Format...

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string condition;
            string strTab = string.Empty;
            for (int i = 0; i < nTab; i++)
                strTab += "\t";

            // bBreak is passed on unchanged, so a break inside an if translates only where the
            // enclosing code allowed it.
            condition = "if (" + m_nodeCondition.NodeTranslate(translator, bBreak, nTab) + ")";
            translator.AddCPPEvalBarStatement(strTab + condition);
            translator.AddCPPEvalBarStatement(strTab + "{");

            // A statement branch writes its own lines one level deeper. An expression branch is
            // written here as a single indented line ending in ";".
            if (m_stmtIf is SEStatement)
            {
                m_stmtIf.NodeTranslate(translator, bBreak, nTab + 1);
            }
            else
            {
                translator.AddCPPEvalBarStatement(strTab + "\t" + m_stmtIf.NodeTranslate(translator, bBreak, nTab)+";");
            }
            translator.AddCPPEvalBarStatement(strTab + "}");

            // Without an else branch nothing more is written.
            if (m_stmtElse == null)
                return null;

            translator.AddCPPEvalBarStatement(strTab + "else");
            translator.AddCPPEvalBarStatement(strTab + "{");
            // The else branch is written as one indented line: its translation followed by ";".
            translator.AddCPPEvalBarStatement(strTab + "\t" + m_stmtElse.NodeTranslate(translator, bBreak, nTab) +";");
            translator.AddCPPEvalBarStatement(strTab + "}");
            return null;
        }
        #endregion

    }
}

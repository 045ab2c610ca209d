/*
 * Holds a field identifier as a Number-typed node that can return its source text but cannot be
 * translated. NodeTranslate always throws E1039 naming the identifier, at the parser position
 * recorded when the node was built.
 */
using System;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    /// <summary>
    /// 필드ELID
    /// </summary>
    class SEFieldELID : SENode
    {
        string m_strFieldELID;
        int m_nLine, m_nPos;
        public SEFieldELID(ELParserImp Parser, string strConstant)
            : base(Parser)
        {
            Type = ELType.Number;
            m_strFieldELID = strConstant;
            m_nLine = Parser.m_parser.LineNumber;
            m_nPos = Parser.m_parser.LinePosition;
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            throw new ELException("E1039", m_nLine, m_nPos, m_strFieldELID);
        }

        /// <summary>
        /// Node의 소스 획득 메서드.
        /// </summary>
        /// <returns></returns>
        public override string GetELCode()
        {
            return m_strFieldELID;
        }
    }
}

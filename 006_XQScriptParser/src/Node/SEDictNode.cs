/*
 * Validates the pair list of a Dict declaration at parse time. Each element must itself be a
 * two-item list [Key, Value]. A key must be a string, a number or a unary expression, and a value
 * may also be a boolean. Every key must share the first pair's Type, and no key's token text may
 * repeat. The node only keeps the list, which getList returns unchanged.
 */
using System.Collections.Generic;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEDictNode : SENode
    {
        private SENodeList m_pairList;

        public SEDictNode(ELParserImp Parser, SENodeList nodelist) : base(Parser)
        {
            m_pairList = nodelist;
            var valueList = new List<string>();
            // Stays Unknown until the first pair fixes it.
            var eKeyType = ELType.Unknown;

            var sFunc = "inputkind := Dict([Key,Value])";

            var sPairArg = "[Key,Value]";

            for (var i = 0; i < m_pairList.Count; i++)
            {
                var pairList = m_pairList[i] as SENodeList;
                if (pairList == null)
                {
                    throw new ELException("E1067", m_pairList.LineNumber, m_pairList.LinePosition, new object[] { sFunc, sPairArg, "[...]" });
                }

                // The line comes from the outer list, while the position comes from the pair
                // itself.
                var nLine = m_pairList.LineNumber;
                var nLinePos = pairList.LinePosition;

                if (pairList.Count != 2)
                {
                    throw new ELException("E1068", nLine, nLinePos, new object[] { sFunc, sPairArg, "2" });
                }

                // A unary expression is accepted, which lets a key be written with a sign, such as
                // -1.
                if (!(pairList[0] is SEString) &&
                    !(pairList[0] is SENumber)  &&
                    !(pairList[0] is SEUnaryExpression))
                {
                    throw new ELException("E1067", nLine, nLinePos, new object[] { sFunc, "Key", ELType.String.ToString() + ", " + ELType.Integer.ToString() });
                }

                if (!(pairList[1] is SEString) &&
                    !(pairList[1] is SENumber) &&
                    !(pairList[1] is SEBoolean) &&
                    !(pairList[1] is SEUnaryExpression))
                {
                    throw new ELException("E1067", nLine, nLinePos, new object[] { sFunc, "Value", ELType.String.ToString() + ", " + ELType.Integer.ToString() + ", " + ELType.Bool.ToString() });
                }

                if (i == 0)
                {
                    eKeyType = pairList[0].Type;
                }
                else if (eKeyType != pairList[0].Type)
                {
                    throw new ELException("E1065", nLine, nLinePos, new object[] { sFunc });
                }

                // Keys are compared by token text. Example: the same string key written twice is
                // rejected, while 1 and 1.0 are kept as different keys.
                if (valueList.Contains(pairList[0].TokenText))
                {
                    throw new ELException("E1066", nLine, nLinePos, new object[] { sFunc });
                }
                else
                {
                    valueList.Add(pairList[0].TokenText);
                }

            }


        }

        public SENodeList getList()
        {
            return m_pairList;
        }

    } // class
}

/*
 * Validates a NumRange(min, max, step) argument list and keeps the three values as script text.
 * The min and max may be numbers or unary expressions, and the step must be a plain number. The
 * values are then parsed as doubles and checked against each other: min may not exceed max, and
 * step may not exceed the span max − min. The original list stays available through getList.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    internal class SENumRangeNode : SENode
    {
        /// <summary>
        /// The argument list as parsed, kept so that getList can return it.
        /// </summary>
        private SENodeList m_List;

        public string m_sMin { get; protected set; }
        public string m_sMax { get; protected set; }
        public string m_sStep { get; protected set; }

        public SENumRangeNode(ELParserImp Parser, SENodeList nodelist)
            : base(Parser)
        {
            m_List = nodelist;

            /******************************************************************
                    DJSL Paramerter Validates
            *******************************************************************/

            string sFuncName = "NumRange";
            string sArgList = "(min,max,step)";
            int lineNo = m_List.LineNumber;
            int linePos = m_List.LinePosition;

            // Exactly three arguments are required; otherwise E1069 shows the expected
            // (min,max,step) form.
            if (m_List.Count != 3)
            {
                throw new ELException("E1069", lineNo, linePos, sFuncName, sArgList);
            }

            SENode node = m_List.Arguments[0];

            // A unary expression is allowed for min and max so that a signed literal such as -5
            // passes; the step accepts only a plain SENumber.
            if ((node is SENumber) == false && (node is SEUnaryExpression) == false)
            {
                throw new ELException("E1037", lineNo, linePos, sFuncName, 1, ELType.Double);
            }

            node = m_List.Arguments[1];

            if ((node is SENumber) == false && (node is SEUnaryExpression) == false)
            {
                throw new ELException("E1037", lineNo, linePos, sFuncName, 2, ELType.Double);
            }

            node = m_List.Arguments[2];
            if ((node is SENumber) == false)
            {
                throw new ELException("E1037", lineNo, linePos, sFuncName, 3, ELType.Double);
            }


            // The values are kept as their script text and parsed with double.Parse for the range
            // checks below.
            m_sMin = m_List.Arguments[0].GetELCode();
            m_sMax = m_List.Arguments[1].GetELCode();
            m_sStep = m_List.Arguments[2].GetELCode();

            // E1076 is raised when min exceeds max; equal values pass this check.
            if (double.Parse(m_sMin) > double.Parse(m_sMax))
            {
                throw new ELException("E1076", lineNo, linePos, sFuncName, 2, m_sMin);
            }

            // The step may not exceed max − min, e.g. min 1 and max 5 allow a step of 4 but not 5;
            // a zero span rejects any positive step.
            if (double.Parse(m_sStep) > (double.Parse(m_sMax) - double.Parse(m_sMin)))
            {
                throw new ELException("E1074", lineNo, linePos, sFuncName, 3, m_sMin, m_sMax);
            }

        }

        public SENodeList getList()
        {
            return m_List;
        }
    }
}

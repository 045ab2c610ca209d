/*
 * A reference to a declared variable, optionally indexed and offset by bars back, that translates
 * to a C++ Get call on the variable. Bars-back offsets applied to it accumulate in BB and mark the
 * variable serial; translation turns BB and each index into integers and picks pointer or member
 * access depending on whether the variable is an input and on the script type.
 */
using BrideVo.Script;
using System;
using XQScriptParser.Var;

using BrideVo.Common;

namespace XQScriptParser.Node
{
    class SEVarRefNode : SENode
    {
        private IVarBase m_var;
        private SENodeList m_listIndices;
        /// <summary>
        /// Bars-back offset, or null for the current bar.
        /// </summary>
        public SENode BB { get; protected set; }

        public IVarBase GetVar
        {
            get { return m_var; }
        }

        public SENodeList GetListIndices
        {
            get { return m_listIndices; }
        }

        public bool IsArray { get { return m_var.IsArray; } }

        public SEVarRefNode(ELParserImp Parser):base(Parser)
        {
        }

        public SEVarRefNode(ELParserImp Parser, IVarBase var) : base(Parser)
        {
            m_var = var;
        }

        /// <summary>A reference to a declared variable in a script of the given type.</summary>
        public SEVarRefNode(ELParserImp Parser, IVarBase var, ScriptType scriptType) : this(Parser, var, (SENodeList)null)
        {
        }

        public SEVarRefNode(ELParserImp Parser, IVarBase var, ScriptType scriptType, SENodeList listIndice) : this(Parser, var, listIndice)
        {
        }

        public SEVarRefNode(ELParserImp Parser, IVarBase var, SENodeList listIndice):base(Parser)
        {
            m_var = var;
            Type = m_var.BaseType;
            IsInput = var.IsInput;

            // Indices need an array variable (E0002) and exactly one per dimension (E1010,
            // positioned at the first index).
            if (listIndice != null)
            {
                if (!m_var.IsArray)
                {
                    throw new ELException("E0002");
                }

                if (listIndice.Count != m_var.ArrayDim)
                {
                    throw new ELException("E1010", listIndice[0].LineNumber, listIndice[0].LinePosition);
                }
                m_listIndices = listIndice;
            }
        }

        public SEVarRefNode(SEVarRefNode node):base(node)
        {
            m_var = node.m_var;
            m_listIndices = node.m_listIndices;
            BB = node.BB;
        }

        public override SENode Clone()
        {
            return new SEVarRefNode(this);
        }


        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Any offset marks the variable serial on the IVarBase object itself, so every
            // reference to that object sees the change.
            m_var.IsSerial = true;
            if (BB == null)
            {
                BB = nodeBB;
            }
            else
            {
                // x[1][2] folds to the number 3; a non-literal pair becomes BB + nodeBB.
                if (BB is SENumber && nodeBB is SENumber)
                { 
                    SENumber num1 = BB as SENumber;
                    SENumber num2 = nodeBB as SENumber;

                    BB = new SENumber(Parser, (num1.Value + num2.Value).ToString());
                }
                else
                {
                    BB = new SEBinaryExpression(Parser, BB, "+", nodeBB);
                }
            } 
            return this;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            string strBB = null;
            // BB becomes C++ integer text: none gives 0, a number is rounded half up (1.5 gives
            // 2), anything else is wrapped in INT(...).
            if (BB == null)
            {
                strBB = "0";
            }
            else if (BB is SENumber)
            {
                SENumber num = BB as SENumber;
                strBB += num.GetValRoundOff;
            }
            else
            {
                strBB += "INT(" + BB.NodeTranslate(translator, bBreak, nTab) + ")";
            }

            string strTranslate = null;
            // A whole array without indices translates to the array itself: *_name for an input,
            // otherwise its C++ name.
            if (m_listIndices == null && m_var.IsArray)
            {
                if (m_var.IsInput == true)
                {
                    return "*_" + m_var.Name;
                }else
                return XQScriptParser.Object.UtilityTranslate.cppName(m_var);
            }

            if (m_var.IsArray)
            {
                if (m_listIndices == null)
                {
                    throw new Exception("SEVarRefNode.NodeTranslate: array has no indices");
                }


                // Input arrays are accessed through a pointer (->), others as members (.).
                if (m_var.IsInput)
                {
                    // Get takes the offset, the dimension count and then each index, so indices 1
                    // and i of a 2-D array with no offset give Get(0,2,1, INT(...)).
                    strTranslate = XQScriptParser.Object.UtilityTranslate.cppName(m_var) + "->Get(" +
                                       strBB + "," + m_var.ArrayDim + ",";
                }
                else
                {
                    strTranslate = XQScriptParser.Object.UtilityTranslate.cppName(m_var) + ".Get(" +
                                       strBB + "," + m_var.ArrayDim + ",";
                }

                bool bFirst = true;
                foreach (SENode node in m_listIndices)
                {
                    // Null index entries are skipped without adding a comma.
                    if (node != null)
                    {
                        if (bFirst)
                        {
                            bFirst = false;
                        }
                        else
                        {
                            strTranslate += ", ";
                        }
                        // Literal indices are rounded like BB; others are wrapped in INT(...).
                        if (node is SENumber)
                        {
                            SENumber num = node as SENumber;
                            strTranslate += num.GetValRoundOff;
                        }
                        else
                        {
                            strTranslate += "INT(" + node.NodeTranslate(translator, bBreak, nTab) + ")";
                        }
                    }
                }
                strTranslate += ")";
            }
            else if (m_var.IsInput)
            {
                // A scalar input is a pointer in Function scripts, is rejected with E1001 in
                // Filter scripts, and is a member in any other script type.
                if (translator.Type == BrideVo.Script.ScriptType.Function)
                {
                    strTranslate = XQScriptParser.Object.UtilityTranslate.cppName(m_var) + "->Get(" + strBB + ")";
                }
                else if (translator.Type == BrideVo.Script.ScriptType.Filter)
                {
                    throw new ELException("E1001");
                }
                else
                {
                    strTranslate = XQScriptParser.Object.UtilityTranslate.cppName(m_var) + ".Get(" + strBB + ")";
                }
            }
            else
            {
                // Plain scalar variables read their value at the offset with Get.
                strTranslate =  XQScriptParser.Object.UtilityTranslate.cppName(m_var) + ".Get(" + strBB + ")";
            }
            return strTranslate;
        }
    }
}

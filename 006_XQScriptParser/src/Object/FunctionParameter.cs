/*
 * Wraps a declared variable used as a function parameter, caching its base type and, for arrays,
 * the index nodes given with it. Construction validates those indices: they throw for non-array
 * variables and for more than nine dimensions. NodeTranslate does work only for an array parameter
 * that has indices, and it returns null in every case. Its output goes through the translator's
 * statement hooks instead.
 */
using System;
using BrideVo.Common;
using XQScriptParser.Node;
using XQScriptParser.Var;

#pragma warning disable CS1591

namespace XQScriptParser.Object
{
    internal class FunctionParameter
    {
        private ELType m_baseType = ELType.None;
        private IVarBase m_var = null;
        private SENodeList m_listIndices = null;

        public IVarBase GetVar
        {
            get { return m_var; }
        }

        public string Name
        {
            get { return m_var.Name; }
        }
        public ELType Type
        {
            get { return m_baseType; }
        }
        public bool IsArray
        {
            get { return (m_var.IsArray); }
        }

        /// <summary>The parameter declared at info (its position is the node's).</summary>
        public FunctionParameter(Antlr.ELNodeInfo info, IVarBase var) : this(var)
        {
        }

        public FunctionParameter(Antlr.ELNodeInfo info, IVarBase var, XQScriptParser.Node.SENodeList listIndice) : this(var, listIndice)
        {
        }

        public FunctionParameter(IVarBase var)
        {
            m_var = var; 
            m_baseType = m_var.BaseType;
        }

        /// <summary>
        /// Upper bound on index nodes: 9 indices are accepted and 10 throw E1009.
        /// </summary>
        private static int MAX_DIMENSION = 9;

        /// <summary>
        /// A null listIndice leaves m_listIndices null, which later turns NodeTranslate into a
        /// no-op. A non-null list on a scalar variable throws E1001 before the count is checked.
        /// </summary>
        public FunctionParameter(IVarBase var, SENodeList listIndice)
        {
            this.m_var = var;
            this.m_baseType = m_var.BaseType;
            if (listIndice != null)
            {
                if (!m_var.IsArray)
                    throw new ELException("E1001");

                if (listIndice.Count > MAX_DIMENSION)
                    throw new ELException("E1009"); //Over 9 dimemsions

                m_listIndices = listIndice;
            }   
        }

        public SENodeList GetListIndices()
        {

            SENodeList list = m_listIndices == null ? null : m_listIndices;
            return list;
        }

        /// <summary>
        /// For each index that is a variable, declares a member for it and adds a per-bar
        /// statement, indented by nTab tabs, that sets its element 0 to this array's maximum index
        /// in that dimension. Index expressions that are not variables add nothing but still
        /// advance the dimension.
        /// </summary>
        public string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            if (!m_var.IsArray || m_listIndices == null)
            {
                return null;
            }

            int nDimIndex = 0;

            // Dimension number counts every index node, so with indices (n, 5, m) n gets
            // dimension 0 and m dimension 2.
            foreach (SENode node in m_listIndices)
            {
                
                if (node is SEVarNode)
                {
                    SEVarNode varNode = node as SEVarNode;

                    translator.AddCPPConstructorStatement(UtilityTranslate.cppConstructor(varNode.GetVar, null));
                    translator.AddHMemberStatement(string.Format("NumericSimpleVar {1};", UtilityTranslate.ELTypeToCSType(varNode.Type), UtilityTranslate.cppName(varNode.GetVar)));

                    string strTab = string.Empty;
                    for (int i = 0; i < nTab; i++)
                    {
                        strTab += "\t";
                    }

                    translator.AddCPPEvalBarStatement(string.Format("{0}{1}[0] = {2}->GetDesc().GetDimMaxIndex({3});", strTab, UtilityTranslate.cppName(varNode.GetVar), UtilityTranslate.cppName(this.m_var), nDimIndex));
                }
                nDimIndex++;
            }

            return null;
        }
    }
}

/*
 * Holds a parsed script's tree: the root statement, a lazily created global variable map and a
 * case-insensitive table of group symbol names, tagged with its script type. Parsing code fills
 * these through the internal members, and Translate later walks them, global variables first.
 */
using BrideVo.Common;
using XQScriptParser.Var;
using XQScriptParser.Node;
using BrideVo.Script;

namespace XQScriptParser
{
    public class ELTreeImp : IELTree
    {
        private ScriptType m_Type;
        public SEStatement Root { get { return m_rootStmt; } set { m_rootStmt = value; } }

        public ELTreeImp(ScriptType scripttype)
        {
            this.m_Type = scripttype;
        }

        public ScriptType ScriptType { get { return m_Type; } }

        /// <summary>
        /// Requires Root to be set, otherwise throws ELException E1053 at position 0, 0. The
        /// variable map is translated only if GetCurrentVarMap has created it, and its statements
        /// are added before the root's.
        /// </summary>
        public void Translate(IELTranslator translator)
        {
            if (m_rootStmt == null)
            {
                throw new ELException("E1053", 0, 0);
            }
            if (m_varMapCurrent != null)
            {
                m_varMapCurrent.NodeTranslate(translator);
                //Global varmap
            }
            //TopLevel. global indent is 0;
            m_rootStmt.NodeTranslate(translator, false, 0);
        }

        /// <summary>
        /// Creates the map on the first call and returns that same instance afterwards, so every
        /// caller shares one global map.
        /// </summary>
        internal VarMap GetCurrentVarMap()
        {
            if (m_varMapCurrent != null)
            {
                return m_varMapCurrent;
            }
            m_varMapCurrent = new VarMap();
            return m_varMapCurrent;
        }

        /// <summary>
        /// Group inputs by name, with the name they take in the translated code ("_" and the
        /// input's index).
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> SymbolGroups { get; } = new System.Collections.Generic.Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        internal void AddSymbolGroup(string strName, string strRealName)
        {
            SymbolGroups[strName] = strRealName;
        }

        internal VarMap m_varMapCurrent = null;
        internal SEStatement m_rootStmt = null;
    }
}

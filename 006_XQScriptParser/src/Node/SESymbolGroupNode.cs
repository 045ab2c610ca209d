/*
 * Builds the symbol-group input-kind node. The base stores the argument list under the SymbolGroup
 * kind. Construction then requires exactly one argument, and it must be a string node; otherwise
 * it raises E1035 or E1037.
 */
using System;
using Antlr;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    class SESymbolGroupNode : SEInputkindBase
    {
        public SESymbolGroupNode(ELNodeInfo info, SENodeList nodelist)
            : base(info, nodelist, ELInputkindType.SymbolGroup)
        {
            if (m_List.Count != 1)
            {
                throw new ELException("E1035", NodeInfo, "SymbolGroup", 1);
            }

            if (!(m_List[0] is SEString))
            {
                throw new ELException("E1037", NodeInfo, "SymbolGroup", 1, "String");
            }
        }
    }
}

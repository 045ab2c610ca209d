/*
 * Two parse nodes for input-kind expressions. SEInputkindBase keeps a node list and an
 * ELInputkindType that defaults to QUESTION. SESymbolPriceNode fixes the type to SYMBOL and
 * accepts only an empty list.
 */
using Antlr;
using XQScriptParser.Object;
using XQScriptParser.Var;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEInputkindBase : SENode
    {
        protected SENodeList m_List { get; set; }
        public ELInputkindType InputkindType { get; private set; }

        public SEInputkindBase(ELNodeInfo info, SENodeList nodelist, ELInputkindType inputkindType = ELInputkindType.QUESTION) : base(info)
        {
            m_List = nodelist;
            InputkindType = inputkindType;
        }

        public SENodeList getList()
        {
            return m_List;
        }
    }


    internal class SESymbolPriceNode : SEInputkindBase
    {
        public SESymbolPriceNode(ELNodeInfo info, SENodeList nodelist) : base(info, nodelist, ELInputkindType.SYMBOL)
        {
            // Any argument is an error, and E1035 is raised with 0 as the expected argument count.
            if (m_List.Count != 0)
            {
                throw new ELException("E1035", info, "SymbolPrice", 0);
            }
        }
    }
}

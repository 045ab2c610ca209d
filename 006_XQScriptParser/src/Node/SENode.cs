using System;
using XQScriptParser.Var;
using System.Xml;
using BrideVo.Common;
using Antlr;


namespace XQScriptParser.Node
{
    /// <summary>
    /// Base of every syntax-tree node: carries the checked type, the grammar rule and the position
    /// of the first token, and defines the hooks for translation, back-reference and script-code
    /// output.
    /// </summary>
    public class SENode
    {
        
        public ELType Type { get; set; }
        public int Rule { get; private set; }
        public string TokenText { get; private set; }
        public int LineNumber { get; set; }
        public int LinePosition { get; set; }

        public int SeqNo { get; private set; }

        /// <summary>
        /// Drops the first two characters of the class name, so every node class is expected to
        /// carry a two-letter prefix.
        /// </summary>
        public string NodeName { get { return GetType().Name.Substring(2); } }

        public bool IsInput { get; set; }

        public SENode()
        {
           
        }

        /// <summary>
        /// Reads the current reduction from the parser; position fields stay zero when the
        /// reduction has no tokens.
        /// </summary>
        public SENode(ELParserImp Parser)
            : this(Parser?.CurrentNodeInfo)
        {
            // The ANTLR parser hands in the position of the rule being built (CurrentNodeInfo).
            SeqNo = Parser?.GetNextSeqNo() ?? 0;
            CreatedBy = Parser;
        }

        /// <summary>
        /// Position and text of the parse rule the node is built from.
        /// </summary>
        public SENode(ELNodeInfo info)
        {
            NodeInfo = info;
            if (info != null)
            {
                TokenText = info.TokenText ?? string.Empty;
                LineNumber = info.LineNumber;
                LinePosition = info.LinePosition;
            }
        }

        public ELNodeInfo NodeInfo { get; private set; }

        /// <summary>
        /// The parser a node of the older constructor form was built by; its back-reference
        /// handling creates further nodes through it.
        /// </summary>
        internal ELParserImp CreatedBy { get; private set; }

        /// <summary>
        /// Offset of the bars-back reference ([n]) applied to this node, or null.
        /// </summary>
        public SENode BackReference { get; protected set; }

        private bool m_inBackRef;

        /// <summary>
        /// Copy constructor used by Clone; subclasses copy their own fields on top of this.
        /// </summary>
        public SENode(SENode aNode)
        {
            NodeInfo = aNode.NodeInfo;
            CreatedBy = aNode.CreatedBy;
            BackReference = aNode.BackReference;
            Rule = aNode.Rule;
            TokenText = aNode.TokenText;
            LineNumber = aNode.LineNumber;
            LinePosition = aNode.LinePosition;
            SeqNo = aNode.SeqNo;
            Type = aNode.Type;

            IsInput = aNode.IsInput;
        }

        /// <summary>
        /// Only the four listed type names are mapped; any other text, or a missing nodeType
        /// element, leaves Type at its default.
        /// </summary>
        public SENode(VarMap varmap, XmlNode xmlnode)
        {
            XmlNode typeNode = xmlnode.SelectSingleNode(@"nodeType");
            if (typeNode != null)
            {
                switch (typeNode.InnerText)
                {
                    case "None":
                        Type = ELType.None;
                        break;
                    case "Numeric":
                        Type = ELType.Num;
                        break;
                    case "TrueFalse":
                        Type = ELType.TF;
                        break;
                    case "String":
                        Type = ELType.Str;
                        break;
                }
            }
        }



        public virtual void Reset()
        {
        }

        public virtual SENode Clone()
        {
            return new SENode(this);
        }

        public virtual string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return null;
        }

        /// <summary>Translation at top level: no break, no indent.</summary>
        public string NodeTranslate(IELTranslator translator, bool bBreak = false)
        {
            return NodeTranslate(translator, bBreak, 0);
        }

        /// <summary>
        /// Default returns null, so callers must only apply a back-reference to node kinds that
        /// override this.
        /// </summary>
        public virtual SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Nodes written for the one-argument form take the call there; with neither form
            // overridden the result stays null.
            if (m_inBackRef)
                return null;
            m_inBackRef = true;
            try { return NodeToBackRef(nodeBB); }
            finally { m_inBackRef = false; }
        }

        /// <summary>
        /// Applies a bars-back reference (node[nodeBB]); nodes of the older form answer through
        /// NodeToBackRef(ELParserImp, SENode).
        /// </summary>
        public virtual SENode NodeToBackRef(SENode nodeBB)
        {
            if (m_inBackRef)
                return null;
            m_inBackRef = true;
            try { return NodeToBackRef(CreatedBy, nodeBB); }
            finally { m_inBackRef = false; }
        }

        /// <summary>
        /// Records the offset on this node: a second numeric offset adds up (x[1][2] is x[3]),
        /// any other second offset is added as an expression.
        /// </summary>
        protected SENode NodeToBackRef_SetBackReference(SENode nodeBB)
        {
            if (BackReference == null)
                BackReference = nodeBB;
            else if (BackReference is SENumber && nodeBB is SENumber)
                BackReference = new SENumber(NodeInfo, ((BackReference as SENumber).Value + (nodeBB as SENumber).Value).ToString());
            else
                BackReference = new SEBinaryExpression(NodeInfo, BackReference, "+", nodeBB);
            return this;
        }

        public virtual string GetELCode()
        {
            return null;
        }

        /// <summary>
        /// Index of the first named parameter in args, or -1. Positional arguments come before
        /// the named ones (E1061), and at most maxNonNamedParamCount of them are taken (E1035).
        /// </summary>
        protected int GetNamedParamStartIndex(SENodeList args, string strFuncName, int maxNonNamedParamCount)
        {
            int ret = -1;
            if (args == null)
                return ret;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (ret < 0)
                        ret = i;
                }
                else if (ret >= 0)
                    throw new ELException("E1061", args[i].NodeInfo);
            }
            if ((ret < 0 ? args.Count : ret) > maxNonNamedParamCount)
                throw new ELException("E1035", NodeInfo, strFuncName, maxNonNamedParamCount);
            return ret;
        }

        public override string ToString()
        {
            return String.Format("({0}){1}", GetType().Name, TokenText);
        }


    }
}

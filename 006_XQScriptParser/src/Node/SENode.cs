using System;
using XQScriptParser.Var;
using System.Xml;
using BrideVo.Common;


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
        {
            Rule = Parser.m_parser.ReductionRule.Index;
            SeqNo = Parser.GetNextSeqNo();

            if (Parser.m_parser.ReductionCount > 0)
            {
                
                TokenText = Parser.GetTokenText(0) == null ? string.Empty : Parser.GetTokenText(0);

                LineNumber = Parser.GetTokenLineNumber(0);
                LinePosition = Parser.GetTokenLinePosition(0);
            }
        }

        /// <summary>
        /// Copy constructor used by Clone; subclasses copy their own fields on top of this.
        /// </summary>
        public SENode(SENode aNode)
        {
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

        /// <summary>
        /// Default returns null, so callers must only apply a back-reference to node kinds that
        /// override this.
        /// </summary>
        public virtual SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return null;
        }

        public virtual string GetELCode()
        {
            return null;
        }

        public override string ToString()
        {
            return String.Format("({0}){1}", GetType().Name, TokenText);
        }


    }
}

/*
 * Holds one named argument as a name paired with a value node. ToString shows the node's runtime
 * type in parentheses followed by the name.
 */
using BrideVo.Common;

namespace XQScriptParser.Node
{
    public class SENamedParam : SENode
    {
        public string Name;
        public SENode  Value;
        public SENamedParam(ELParserImp parser)
            : base(parser)
        {
        }
        public SENamedParam(ELParserImp parser, string name, SENode value) 
            : base(parser)
        {
            Name = name;
            Value  = value;
        }
        /// <summary>
        /// The copy shares the same Value node as rhs instead of cloning it.
        /// </summary>
        public SENamedParam(SENamedParam rhs)
            : base(rhs)
    {
            Name     = rhs.Name;
            Value    = rhs.Value;
        }

        public override SENode Clone()
        {
            return new SENamedParam(this);
        }

        public override string ToString()
        {
            // For a parameter named Len this gives (SENamedParam)Len.
            return string.Format(@"({0}){1}", this.GetType().Name, Name);
        }
    }
}

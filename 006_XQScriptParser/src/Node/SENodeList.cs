/*
 * Collects parse nodes into an ordered, indexable, enumerable list that is itself a node. Add
 * drops nulls and flattens nested lists by one level, keeping bracket lists whole. AddRange and
 * the params constructor both route through Add, so they follow the same rules.
 */
using BrideVo.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace XQScriptParser.Node
{
    public class SENodeList : SENode, IEnumerable<SENode>
    {
        public ListTemp<SENode> Arguments = new ListTemp<SENode>();

        public SENodeList(ELParserImp parser)
            : base(parser)
        {
        }

        public SENodeList(ELParserImp parser, params SENode[] nodes) : base(parser)
        {
            foreach (var node in nodes)
            {
                Add(node);
            }
        }

        public SENodeList(SENodeList arg)
            : base(arg)
        {
            Arguments = new ListTemp<SENode>(arg.Arguments);
        }

        /// <summary>
        /// Adding list(a, b) and then c yields [a, b, c], not a nested list.
        /// </summary>
        public virtual void Add(SENode node)
        {
            if (node == null)
            {
                return;
            }
            // This test comes before the general list test, so the flattening branch never applies
            // to an SEBracketNodeList; it is kept as one element.
            if (node is SEBracketNodeList)
            {
                Arguments.Add(node);
                return;
            }
            if (node is SENodeList)
            {
                // Inner elements are appended directly, not through Add, so nulls or lists nested
                // deeper inside are kept as they are.
                foreach (var arg in node as SENodeList)
                {
                    Arguments.Add(arg);
                }
            }
            else
            {
                Arguments.Add(node);
            }
        }

        public virtual void AddRange(IEnumerable<SENode> list)
        {
            foreach (var node in list)
            {
                Add(node);
            }
        }

        public SENode this[int idx]
        {
            get { return Arguments[idx]; }
            set { Arguments[idx] = value; }
        }
        public int Count { get { return Arguments.Count; } }
        public int IndexOf(SENode node)
        {
            return Arguments.IndexOf(node);
        }
        public override SENode Clone()
        {
            return new SENodeList(this);
        }

        public override string ToString()
        {
            // Joins each element's ToString with a comma and a space, giving an empty string for
            // an empty list.
            return String.Join(", ", this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            foreach (SENode node in Arguments)
            {
                yield return node;
            }
        }

        IEnumerator<SENode> IEnumerable<SENode>.GetEnumerator()
        {
            foreach (SENode node in Arguments)
            {
                yield return node;
            }
        }
    }
}

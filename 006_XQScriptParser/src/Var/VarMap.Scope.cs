using System;
using System.Collections.Generic;
using System.Linq;
using Antlr;
using BrideVo.Common;
using XQScriptParser.Node;

namespace XQScriptParser.Var
{
    /// <summary>
    /// Scopes of the variable table: scope 0 is the script (the map itself); each local rank opens
    /// a scope of its own, which the listener creates and the visitor enters again by the rank's
    /// name. A name is looked up in one scope only.
    /// </summary>
    public partial class VarMap
    {
        private readonly List<Dictionary<string, IVarBase>> m_scopes = new List<Dictionary<string, IVarBase>>();
        private readonly Dictionary<int, SELocalRankBase> m_localRanks = new Dictionary<int, SELocalRankBase>();
        private readonly Stack<int> m_scopeStack = new Stack<int>();
        private int m_currentScope;
        private int m_controlFlowDepth;

        private Dictionary<string, IVarBase> Scope(int nScopeIndex)
        {
            if (nScopeIndex == 0)
                return this;
            return m_scopes[nScopeIndex - 1];
        }

        public int GetCurrentScopeIndex()
        {
            return m_currentScope;
        }

        public int GetScopeCount()
        {
            return m_scopes.Count + 1;
        }

        /// <summary>Opens a new scope below the current one and makes it current.</summary>
        public void EnterNewScope()
        {
            m_scopes.Add(new Dictionary<string, IVarBase>(StringComparer.CurrentCultureIgnoreCase));
            m_scopeStack.Push(m_currentScope);
            m_currentScope = m_scopes.Count;
        }

        /// <summary>Makes the scope of the named local rank current again.</summary>
        public void EnterExistScope(string strRankName)
        {
            var rank = m_localRanks.FirstOrDefault(r => r.Value.LocalRankName.Equals(strRankName, StringComparison.OrdinalIgnoreCase));
            if (rank.Value == null)
                throw new ELException("E1013", (ELNodeInfo)null, strRankName);
            m_scopeStack.Push(m_currentScope);
            m_currentScope = rank.Key;
        }

        public void ExitCurrentScope()
        {
            m_currentScope = m_scopeStack.Count > 0 ? m_scopeStack.Pop() : 0;
        }

        public IVarBase CreateVar(int nScopeIndex, string strName, ELType elType, bool IsSeries, bool IsArray, bool IsRef, bool IsInput,
            int ArrayDim = 0, bool bIsIntrabarpersist = false, bool IsGroup = false, bool IsPreExecConst = false)
        {
            IVarBase myVarBase = new VarBase(strName, elType, IsSeries, IsArray, IsRef, IsInput, ArrayDim, bIsIntrabarpersist, IsGroup, IsPreExecConst);
            Scope(nScopeIndex)[strName] = myVarBase;
            return myVarBase;
        }

        public bool ContainsVar(int nScopeIndex, string strName)
        {
            return Scope(nScopeIndex).ContainsKey(strName);
        }

        public IVarBase GetVar(int nScopeIndex, string strName)
        {
            IVarBase varBase;
            return Scope(nScopeIndex).TryGetValue(strName, out varBase) ? varBase : null;
        }

        /// <summary>Binds the current scope to a local rank of the given name.</summary>
        public SELocalRankBase CreateLocalRank(ELNodeInfo info, string strName)
        {
            var rank = new SELocalRankBase(info, strName, m_localRanks.Count);
            m_localRanks[m_currentScope] = rank;
            return rank;
        }

        public bool ContainsLocalRank(string strName)
        {
            return GetLocalRank(strName) != null;
        }

        public SELocalRankBase GetLocalRank(string strName)
        {
            return m_localRanks.Values.FirstOrDefault(r => r.LocalRankName.Equals(strName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The local rank whose scope this is, or null for the script scope.</summary>
        public SELocalRankBase GetLocalRank(int nScopeIndex)
        {
            SELocalRankBase rank;
            return m_localRanks.TryGetValue(nScopeIndex, out rank) ? rank : null;
        }

        public void EnterControlFlow()
        {
            m_controlFlowDepth++;
        }

        public void ExitControlFlow()
        {
            m_controlFlowDepth--;
        }

        /// <summary>True inside if, loop, once or switch.</summary>
        public bool IsInControlFlow()
        {
            return m_controlFlowDepth > 0;
        }
    }
}

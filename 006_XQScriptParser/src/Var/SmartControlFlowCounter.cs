/*
 * Acts as a scope guard for control-flow depth. Construction calls EnterControlFlow on the given
 * VarMap, and Dispose calls ExitControlFlow, so a using block keeps the two calls balanced.
 */
using System;

namespace XQScriptParser.Var
{
    public class SmartControlFlowCounter : IDisposable
    {
        private VarMap varMap { get; set; }

        public SmartControlFlowCounter(VarMap varMap)
        {
            this.varMap = varMap;
            this.varMap.EnterControlFlow();
        }
        public void Dispose()
        {
            varMap.ExitControlFlow();
        }
    }
}

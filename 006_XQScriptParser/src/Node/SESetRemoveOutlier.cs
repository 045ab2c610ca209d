/*
 * Builds the node that sets outlier removal. The constructor checks a call made of one method
 * string plus an optional named Value. It then records the method as used: on the parser at the
 * top-level scope, or on the local rank that owns the current scope. This lets each method be set
 * once per place. Translation writes the BIF call into the translator's argument-init statements
 * and returns an empty string, so the node adds nothing to the expression it sits in.
 */
using BrideVo.Common;
using System;
using System.Linq;
using Antlr;
using BrideVo.Script;
using XQScriptParser.Var;
using XQScriptParser.Object;
using XQScriptParser.Node;

namespace XQScriptParser.Node
{
    class SESetRemoveOutlier : SEBuiltinFunctionBase
    {
        /// <summary>
        /// One positional argument, the method, and at most one named argument.
        /// </summary>
        private const int MaxNonNamedParamCount = 1;
        private const int MaxParamCount = 2;

        private string method { get; set; }
        private SENode Value { get; set; }


        public SESetRemoveOutlier(ELNodeInfo info, ELParserImp parser, VarMap varMap, SENodeList args)
            : base(info, "SetRemoveOutlier", args)
        {
            if (varMap.IsInControlFlow()) 
            {
                throw new ELException("E1096", this.NodeInfo, this.FunctionLiteral, "control flow");
            }
            this.InitFunction((ScriptType)parser.CurrentScript.Scripttype);


            // This count runs before the named-parameter scan, so three or more arguments fail
            // with E1035 and the range 1 ~ 2.
            if (Arguments.Count > SESetRemoveOutlier.MaxParamCount)
            {
                throw new ELException("E1035", this.NodeInfo, new object[]
                {
                    this.FunctionLiteral,
                    "1 ~ 2"
                });
            }
            // A negative start index leaves Value null. At index 1, the named parameter must be
            // called Value, ignoring case, and its value must be a Float that
            // UpdateAndCheckPreExecConstOfNode accepts for this script.
            int realIdx = this.GetNamedParamStartIndex(args, this.FunctionLiteral, SESetRemoveOutlier.MaxNonNamedParamCount);
            if (realIdx < 0)
            {
                Value = null;
            }
            else if (realIdx == 1)
            {
                if (!(((SENamedParam)Arguments[realIdx]).Name.Equals("Value", StringComparison.OrdinalIgnoreCase)))
                {
                    throw new ELException("E1059", Arguments[realIdx].NodeInfo, new object[]
                    {
                        this.FunctionLiteral,
                        realIdx + 1,
                        ((SENamedParam)Arguments[realIdx]).Name
                    });
                }
                Value = ((SENamedParam)Arguments[realIdx]).Value;
                if (Value.Type != ELType.Float || !ELUtils.UpdateAndCheckPreExecConstOfNode(Value, parser.CurrentScript))
                {
                    throw new ELException("E1037", Value.NodeInfo, new object[]
                    {
                        this.FunctionLiteral,
                        realIdx + 1,
                        ELType.Float.ToString() + "/input"
                    });
                }
            }

            // An argument that is not an SEString, such as a number, gives null here and ends in
            // the E1037 at the bottom.
            SEString method = SESetRemoveOutlier.MaxNonNamedParamCount>0? Arguments[0] as SEString:null;
            if (method != null)
            {
                // Upper-casing makes the check case-insensitive, so "iqr" and "Zscore" become IQR
                // and ZSCORE.
                this.method = method.Value.ToUpper();
                if (this.method != "ZSCORE" && this.method != "IQR")
                {
                    throw new ELException("E1037", this.NodeInfo, new object[]
                    {
                        this.FunctionLiteral,
                        1,
                        "zscore/IQR"
                    });
                }
                int currentScopeIndex = varMap.GetCurrentScopeIndex();
                // At scope 0 the call is allowed only in Rank or Functions scripts, or E1030 is
                // raised. A method already in the parser's set raises E1087.
                if (currentScopeIndex == 0)
                {
                    if (!parser.CurrentScript.Scripttype.IsRank() && !parser.CurrentScript.Scripttype.IsFunctions())
                    {
                        throw new ELException("E1030", this.NodeInfo, new object[]
                        {
                            this.FunctionLiteral,
                            parser.CurrentScript.Scripttype.ToCultureName()
                        });
                    }
                    if (parser.HaveSetRemoveOutlier.Contains(this.method))
                    {
                        throw new ELException("E1087", this.NodeInfo, new object[]
                        {
                            this.FunctionLiteral,
                            1,
                            this.method
                        });
                    }
                    parser.HaveSetRemoveOutlier.Add(this.method);
                    return;
                }
                else
                {
                    // Inside a nested scope, the duplicate check uses the local rank's own set, so
                    // the same method can be set once in each rank.
                    SELocalRankBase sELocalRankBase = varMap.GetLocalRank(currentScopeIndex);
                    if (sELocalRankBase.HaveSetRemoveOutlier.Contains(this.method))
                    {
                        throw new ELException("E1087", this.NodeInfo, new object[]
                        {
                            this.FunctionLiteral,
                            1,
                            this.method
                        });
                    }
                    sELocalRankBase.HaveSetRemoveOutlier.Add(this.method);
                    return;
                }
            }
            else
            {
                throw new ELException("E1037", this.NodeInfo, new object[]
                {
                    this.FunctionLiteral,
                    1,
                    "zscore/IQR"
                });
            }
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            if (Value == null)
            {
                // For example, method IQR with a Value that translates to 2.5 queues
                // BIF::<FunctionLiteral>(this, "IQR", 2.5). Without Value the call has only this
                // and the method.
                translator.AddCPPArgInitStatement("BIF::" + this.FunctionLiteral + "(this, \"" + this.method + "\");");
            }
            else
            {
                translator.AddCPPArgInitStatement("BIF::" + this.FunctionLiteral + "(this, \"" + this.method + "\", " + this.Value.NodeTranslate(translator, bBreak, nTab) + ");");
            }
            return "";
        }
    }
}

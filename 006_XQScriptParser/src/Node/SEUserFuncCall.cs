/*
 * A call to a user function described by a ScriptDoc: the constructor checks argument count and
 * types against the function's parameters and wraps each argument as a function-argument node.
 * Translation takes a fresh call index from the translator and emits, all keyed by that index, the
 * fnc_ pointer with its constructor and destructor lines, the argument setup, a member function,
 * and a generated expr_GetFncNBB function giving the bars-back offset, then returns the
 * bar-evaluation expression. Bars-back offsets applied to the call accumulate in NodeIndex.
 */
using System;
using XQScriptParser.Var;
using BrideVo.Common;
using XQScriptParser.Object;
using BrideVo.Script;
using static BrideVo.Xml.XmlHelper;
using BrideVo.Script.Property.Arg;

namespace XQScriptParser.Node
{
    class SEUserFuncCall : SENode
    {
        private ScriptDoc Fnc;
        private SENodeList Arguments;
        private SENode NodeIndex;

        public SEUserFuncCall(ELParserImp Parser, ScriptDoc fnc, SENodeList args, ScriptDoc script)
            : base(Parser)
        {
            Fnc = fnc;
            // The call's value type is the function's declared return type.
            Type = fnc.RetType;

            Arguments = new SENodeList(Parser);

            // Counts must match exactly; E1035 reports the expected count.
            if (Fnc.ParamList.Count != args.Count)
            {
                throw new ELException("E1035", LineNumber, LinePosition, Fnc.Name, Fnc.ParamList.Count);
            }

            for (int i = 0; i < args.Count; i++)
            {
                Param param = Fnc.ParamList.GetChilds<Param>()[i];
                
                IVarBase paraVar = ParseHelper.InputParamToIVarBase(param);
                // E1037 reports the 1-based argument number and the expected type.
                if (paraVar.BaseType != args[i].Type)
                {
                    throw new ELException("E1037", args[i].LineNumber, args[i].LinePosition, Fnc.Name, i + 1, paraVar.BaseType);
                }

                // 이 인자가 사용자가 원하는 인자가 맞는지 체크
                if(paraVar.IsSerial==true  &&  args[i] is SEVarRefNode)
                {
                    SEVarRefNode seVarRefNode = args[i] as SEVarRefNode; 
                    IVarBase var = seVarRefNode.GetVar;
                    if(var.IsInput == true) // params 변수만 check!
                    {
                        // Marks the calling script's parameter with the same name as serial,
                        // passing the callee's requirement up to the caller.
                        Param findParam = script.ParamList.GetChilds<Param>().Find(s => { return s.varname.Equals(var.Name); });
                        findParam.isSerial = true;
                    }
                
                }

                Arguments.Add(SEUserFuncArg.CreateUserFncArgNode(Parser, args[i], paraVar, i, Fnc.Name));
            }
        }

        public SEUserFuncCall(SEUserFuncCall node) : base(node)
        {
            Fnc = node.Fnc;
            Arguments = node.Arguments;
            NodeIndex = node.NodeIndex;
        }

        public override SENode Clone()
        {
            return new SEUserFuncCall(this);
        }

        /// <summary>
        /// Offsets add up: f()[1][2] stores the number 3, while a non-literal second offset becomes
        /// an addition expression.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            if (NodeIndex == null)
            {
                NodeIndex = nodeBB;
            }
            else
            {
                if (NodeIndex is SENumber && nodeBB is SENumber)
                {
                    SENumber num1 = NodeIndex as SENumber;
                    SENumber num2 = nodeBB as SENumber;

                    NodeIndex = new SENumber(Parser, (num1.Value + num2.Value).ToString());
                }
                else
                {
                    NodeIndex = new SEBinaryExpression(Parser, NodeIndex, "+", nodeBB);
                }
            }

            return this;
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {            // expression의 경우 in-line으로 처리하면 Parameter가 될 수 없으므로 
                     // BBIndicator가 있을 경우 무조건 Funciton중 Index Function으로 설정한다!
            if (NodeIndex != null)
            {
                // Set on the ScriptDoc object itself, so it is seen by every holder of that
                // object.
                Fnc.ExecType = ELExecType.IndexFunc;
            }

            if (translator == null) throw new Exception("SEUserFuncCall : translator is null");
            
            // Each call gets its own index N, so two calls to the same function produce separate
            // fnc_N members and generated functions.
            int nIndex= translator.GetCurrentFuncCallIndex(true);
            translator.AddCPPInitFncNULL("\r,"+UtilityTranslate.cppFuncName(nIndex)+"(NULL)");
            translator.AddCPPConstructorStatement(UtilityTranslate.cppFuncConstructor(Fnc, nIndex, translator));
            translator.AddCPPDestructorStatement(UtilityTranslate.cppFuncDelete(nIndex));

            if (Arguments.Count > 0)
            {
                translator.AddCPPArgInitStatement(UtilityTranslate.cppFuncSetArgumentCount(nIndex, Arguments.Count));

                int i = 0;
                foreach (SENode Arg in Arguments)
                {
					// Null arguments are skipped without using up a slot, so argument positions
					// stay contiguous.
					if (Arg != null)
					{
						translator.AddCPPArgInitStatement(UtilityTranslate.cppFuncSetArgument(nIndex, i, Arg, translator));
						i++;
					}
                }
            }
            translator.AddCPPArgInitStatement(UtilityTranslate.cppFuncArgInit(nIndex));
            translator.AddHMemberFunctionStatement(UtilityTranslate.cppFuncMember(Fnc, nIndex, translator));
            translator.AddCPPEvalInitStatement(UtilityTranslate.cppFuncEvalInit(nIndex));
                    
           string strDeclare = String.Format("int expr_GetFnc{0}BB();",nIndex);
            translator.AddHMemberFunctionStatement(strDeclare);
            string strFunc = String.Format("int {0}::expr_GetFnc{1}BB()",translator.ClassName,nIndex);
            string strFuncBody = String.Empty;
            // The generated function returns 0 with no offset, or when the offset's C++ text
            // contains bb; otherwise it returns that text, e.g. return 2; for an offset of 2.
            if (NodeIndex == null)
            {
                strFuncBody = String.Format("\treturn 0;");
            }
            else if (NodeIndex.NodeTranslate  (translator, false, 0).Contains("bb"))
            {
                strFuncBody = String.Format("\treturn 0;");
            }
            else
            {
                strFuncBody = String.Format("\treturn {0};", NodeIndex.NodeTranslate(translator, false, 0));
            }
            translator.AddCPPMemberFunctionStatement(strFunc);
            translator.AddCPPMemberFunctionStatement("{");
            translator.AddCPPMemberFunctionStatement(strFuncBody);
            translator.AddCPPMemberFunctionStatement("}");
            // Registers the generated offset function on fnc_N in the constructor.
            translator.AddCPPConstructorStatement(String.Format("{0}->SetBBExpr(this, &{1}::expr_GetFnc{2}BB);", "fnc_"+nIndex.ToString(),translator.ClassName, nIndex));

            if (NodeIndex == null)
            {
                return UtilityTranslate.cppFuncEvalBar(nIndex,0);
            }
            return UtilityTranslate.cppFuncEvalBar(nIndex, NodeIndex, translator);
        }

        public override string GetELCode()
        {
            string sRet = null;
            if (Arguments != null)
            {
                if (Arguments.Count > 0)
                {
                    for (int i = 0; i < Arguments.Count; i++)
                    {
                        sRet += Arguments[i].GetELCode()+",";
                    }
                }
            }

            // Arguments are joined with commas and the trailing comma is trimmed: f with arguments
            // a and 1 gives f(a,1); with none, f().
            return  Fnc.Name + "(" + (sRet ?? string.Empty).TrimEnd(new char[] { ',' }) + ")";
        }
    }
}

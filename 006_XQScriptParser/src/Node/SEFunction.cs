/*
 * Represents a call to a built-in function. The constructor looks the name up in
 * BIFNameParser.Global, takes the return type and whether a context is needed, and checks
 * script-type support, argument count, named parameters, argument types and array dimensions. It
 * throws ELException at the first failure. NodeTranslate turns the call into a BIF:: C++ call, and
 * NodeToBackRef pushes a back-reference into every argument while accumulating one for the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XQScriptParser.Object;
using XQScriptParser.Var;
using BrideVo.Script;
using BrideVo.Common;

namespace XQScriptParser.Node
{
    internal class SEFunction : SENode
    {
        protected SENodeList m_args;
        protected string m_strFncName;
        protected bool m_bneedCtx;
        protected bool m_bArgCountFixed;
        /// <summary>
        /// The script document the call was parsed in; the shorter constructor passes the parser's
        /// current script.
        /// </summary>
        protected ScriptDoc m_scriptDoc;
        
        public SENode BackReference { get; protected set; }

        #region constructor
        /// <summary>A built-in function of the script being parsed.</summary>
        public SEFunction(ELParserImp Parser, string strFuncName, SENodeList args, ScriptType scType) : this(Parser, strFuncName, args, scType, Parser.CurrentScript)
        {
        }

        public SEFunction(ELParserImp Parser, string strFuncName, SENodeList args, ScriptType scType, ScriptDoc scriptDoc) : base(Parser)
        {
            // The name is normalised by BIFNameParser, and every later lookup uses the normalised
            // form. Some messages still show the name as written.
            m_strFncName = BIFNameParser.Global.ParseToString(strFuncName);
            // Arguments are cloned, so placing named parameters into m_args leaves the caller's
            // list untouched. With no arguments an empty list is used, so this constructor never
            // leaves m_args null.
            if (args != null)
                m_args = (SENodeList)args.Clone();
            else
                m_args = new SENodeList(Parser);

            this.Type = BIFNameParser.Global.GetRetType(m_strFncName);
            m_bneedCtx = BIFNameParser.Global.GetIsNeedCtx(m_strFncName);


            if (!BIFNameParser.Global.IsSupportScriptType(m_strFncName, scType))
            {
                throw new ELException("E1030", this.LineNumber, this.LinePosition, m_strFncName, scType.ToCultureName());
            }

            // A count of -1 marks a variable number of arguments, and the second lookup then gives
            // the minimum. Any other value is the exact count required.
            int nArgCount = BIFNameParser.Global.GetArgCount(m_strFncName);
            int nMinArgCount = BIFNameParser.Global.GetArgCountBiggerThan(m_strFncName);
            // A fixed-count function called with no arguments throws E1035. A variable-count one
            // throws E1036 only when its minimum is not zero.
            if (nArgCount > 0)
            {
                if ((args == null) || (args.Count == 0))
                {
                    throw new ELException("E1035", LineNumber, LinePosition, strFuncName, nArgCount);
                }
            }
            else if (nArgCount == -1)
            {
                if ((args == null) || (args.Count == 0))
                {
                    if (nMinArgCount != 0)
                    {
                        throw new ELException("E1036", LineNumber, LinePosition, strFuncName, nMinArgCount);
                    }
                }
            }

            // Any other mismatch with the fixed count also throws E1035, for example a
            // two-argument function called with three.
            if ((args != null) && ((nArgCount != -1) && (nArgCount != args.Count)))
            {
                throw new ELException("E1035", LineNumber, LinePosition, strFuncName, nArgCount);
            }


            if (nArgCount != -1)
            {
                m_bArgCountFixed = true;
                bool bFindNamedParam = false;
                // The loop reads the original list and writes named values into the clone, so
                // moving a value never disturbs later reads of args.
                for (int i = 0; i < nArgCount; ++i)
                {
                    int index = i;
                    if (args[i] is SENamedParam)
                    {
                        // Support for named parameters is checked only once, at the first named
                        // argument.
                        if (!bFindNamedParam && !BIFNameParser.Global.IsSupportNamedParameter(m_strFncName))
                        {
                            throw new ELException("E1060", LineNumber, LinePosition, m_strFncName);
                        }

                        SENamedParam param = args[i] as SENamedParam;
                        // A named argument is stored at the slot its name maps to. An unknown name
                        // throws E1059 with the argument's 1-based position.
                        index = BIFNameParser.Global.FindArgIndexByName(m_strFncName, param.Name);
                        if (index != -1)
                        {
                            m_args[index] = param.Value;
                        }
                        else
                        {
                            throw new ELException("E1059", param.LineNumber, param.LinePosition, m_strFncName, i + 1, param.Name);
                        }

                        bFindNamedParam = true;
                    }
                    else if (bFindNamedParam)                    
                    {
                        // After a named argument every later one must be named too, so (x, name=y,
                        // z) throws E1061 at z.
                        throw new ELException("E1061", LineNumber, LinePosition);
                    }

                    // Type checks use index, the slot after named reordering, while messages
                    // report the written position i + 1.
                    string strSupportType = BIFNameParser.Global.GetSupportArgType(m_strFncName, index);
                    bool isArrayWithNoIndex = false;
                    if (m_args[index] is SEVarRefNode)
                    {
                        SEVarRefNode node = (SEVarRefNode)(m_args[index] as SEVarRefNode);
                        // This flag marks an array variable passed without indices; it goes to
                        // IsArgTypeCorrect together with the whole argument list.
                        isArrayWithNoIndex = node.GetVar.IsArray && (node.GetListIndices == null);
                    }

                    if (!BIFNameParser.Global.IsArgTypeCorrect(m_strFncName, index, m_args, isArrayWithNoIndex))
                    {
                        throw new ELException("E1037", LineNumber, LinePosition, m_strFncName, i + 1, strSupportType);
                    }

                    // A non-null result holds the error code to throw (Value) and the type to
                    // report (Key).
                    KeyValuePair<ELType, string>? typeRelationship = BIFNameParser.Global.IsArgTypeRelationshipCorrect(m_strFncName, index, m_args);
                    if(typeRelationship!=null)
                        throw new ELException(typeRelationship.Value.Value, LineNumber, LinePosition, m_strFncName, i + 1, typeRelationship.Value.Key);

                    // Functions whose name contains "Array" require one-dimensional array
                    // variables, except Array_Sort2d, which requires a two-dimensional one.
                    // Arguments that are not array variables are not checked here.
                    if ((m_strFncName.IndexOf("Array")) > -1)
                    {
                        if (m_args[index] is SEVarRefNode)
                        {
                            IVarBase localVar = (m_args[index] as SEVarRefNode).GetVar;

                            if (localVar.IsArray)
                            {
                                if (m_strFncName == "Array_Sort2d")
                                {
                                    if (2 != localVar.ArrayDim)
                                    {
                                        throw new ELException("E1037", LineNumber, LinePosition, m_strFncName, i + 1, "2D array");
                                    }
                                }
                                else
                                {
                                    if (1 != localVar.ArrayDim)
                                    {
                                        throw new ELException("E1037", LineNumber, LinePosition, m_strFncName, i + 1, "1D array");
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if ((m_args != null) && (m_args.Count != 0))
                {
                    string strSupportType = BIFNameParser.Global.GetSupportArgType(m_strFncName, 0);
                    bool isArrayWithNoIndex = false;
                    
                    // Variable-count functions check only the first argument against the
                    // function's table, and a named first argument throws E1060.
                    if (m_args[0] is SENamedParam)
                    {
                        throw new ELException("E1060", LineNumber, LinePosition, m_strFncName);
                    }

                    if (m_args[0] is SEVarRefNode)
                    {
                        SEVarRefNode node = (m_args[0] as SEVarRefNode);
                        isArrayWithNoIndex = node.GetVar.IsArray && (node.GetListIndices == null);
                    }
                    if (!BIFNameParser.Global.IsArgTypeCorrect(m_strFncName, 0, m_args, isArrayWithNoIndex))
                    {
                        throw new ELException("E1037", LineNumber, LinePosition, m_strFncName, 1, strSupportType);
                    }

                    // Apart from print, text and strcompare, every later argument must have the
                    // first one's type. For example, a double followed by a string throws E1037
                    // for argument 2.
                    if ((!m_strFncName.Equals("print", StringComparison.OrdinalIgnoreCase)) && 
                        (!m_strFncName.Equals("text", StringComparison.OrdinalIgnoreCase)) && 
                        (!m_strFncName.Equals("strcompare", StringComparison.OrdinalIgnoreCase)))
                    {
                        for (int i = 1; i < m_args.Count; ++i)
                        {
                            if (m_args[i].Type != m_args[0].Type)
                            {
                                throw new ELException("E1037", LineNumber, LinePosition, m_strFncName, i + 1, m_args[0].Type);
                            }
                        }
                    }
                }

                // A list shorter than the minimum throws E1038.
                if ((m_args != null) && (m_args.Count < nMinArgCount))
                {
                    throw new ELException("E1038", LineNumber, LinePosition);
                }
            }

            #region check where argument used only

            // The call counts as input-only when every written argument is; with no arguments it
            // stays true.
            IsInput = true;
            if (args != null)
            {
                foreach (SENode var in args)
                {
                    if (!var.IsInput)
                    {
                        IsInput = var.IsInput;
                        break;
                    }
                }
            }
            #endregion

            m_scriptDoc = scriptDoc;
        }

        // copy constructor
        public SEFunction(SEFunction node)
            : base(node)
        {
            // The copy gets its own clone of the argument list.
            m_args = (node.m_args != null) ? (SENodeList)node.m_args.Clone() : null;
            m_strFncName = node.m_strFncName;
            m_bneedCtx = node.m_bneedCtx;
            m_bArgCountFixed = node.m_bArgCountFixed;
            m_scriptDoc = node.m_scriptDoc;
        }
        public override SENode Clone()
        {
            return new SEFunction(this);
        }
        #endregion

        #region format script...
        /// <summary>
        /// Function 的 Format
        /// </summary>
        /// <param name="translator"></param>
        /// <param name="bBreak"></param>
        /// <param name="nTab"></param>
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // SetInputName produces no C++ code, and SEFuncExpStatement then drops the empty
            // statement.
            if (m_strFncName.ToUpper() == "SETINPUTNAME")
                return "";

            if (m_strFncName.ToUpper() == "ALERT" && m_args == null)
                return string.Format("{0}::{1}(this, \"\")", "BIF", m_strFncName);

            //since RGB is reserved word in cpp, 轉換成cpp的Function name必須改為'_RGB'
            if (m_strFncName.ToUpper() == "RGB" || m_strFncName.ToUpper() == "GETRVALUE" || m_strFncName.ToUpper() == "GETGVALUE" || m_strFncName.ToUpper() == "GETBVALUE")
                m_strFncName = "_" + m_strFncName;

            // Variable-count functions receive their argument count as the first C++ argument
            // after any context.
            string strCount = null;
            if (!m_bArgCountFixed)
            {
                strCount = string.Format("{0},", m_args.Count);
            }

            string strArgs = null;
            if ((m_args != null) && (m_args.Count != 0))
            {
                for (int i = 0; i < m_args.Count; i++)
                {
                    // Scalar double variables, numbers and unary or binary expressions get an
                    // explicit (double) cast. Array elements and other double nodes are passed as
                    // translated.
                    if (m_args[i].Type == ELType.eDouble)
                    {
                        if ((m_args[i] is SEVarRefNode) && (!(m_args[i] as SEVarRefNode).GetVar.IsArray))
                        {
                            //PeldaBex::Primitive值不能直接轉成DJL type 因此在這裡要做轉型
                            strArgs += "(double)";
                        }
                        else if (m_args[i].Type == ELType.eDouble)
                        {
                            if (m_args[i] is SENumber || m_args[i] is SEUnaryExpression || m_args[i] is SEBinaryExpression)
                                strArgs += "(double)";
                        }

                    }

                    // Each argument is followed by a comma, which is trimmed off the last one when
                    // the call is assembled.
                    strArgs += m_args[i].NodeTranslate(translator, bBreak, nTab) + ",";

                }
            }

            string strFunctionCode;
            // Functions that need a context get "this" first. For example, a variable-count one
            // with two numeric arguments becomes "BIF::name(this, 2,(double)a,(double)b)".
            if ((m_args == null) || (m_args.Count == 0))
            {
                if (!m_bneedCtx)
                {
                    strFunctionCode = string.Format("{0}::{1}()", "BIF", m_strFncName);
                }
                else
                {
                    strFunctionCode = string.Format("{0}::{1}(this)", "BIF", m_strFncName);
                }
            }
            else
            {
                if (!m_bneedCtx)
                {
                    strFunctionCode = string.Format("{0}::{1}({2}{3})", "BIF", m_strFncName, strCount, strArgs.TrimEnd(new char[] { ',' }));
                }
                else
                {
                    strFunctionCode = string.Format("{0}::{1}(this, {2}{3})", "BIF", m_strFncName, strCount, strArgs.TrimEnd(new char[] { ',' }));
                }
            }

            if (Type == ELType.eString)
                return "std::string(" + strFunctionCode + ")";
            else
                return strFunctionCode;
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The back-reference is first pushed into each argument, each of which may replace
            // itself, and is then accumulated on the call.
            for (int i = 0; i < m_args.Count; i++)
            {
                m_args[i] = m_args[i].NodeToBackRef(Parser, nodeBB);
            }

            if (BackReference == null)
            {
                BackReference = nodeBB;
            }
            else if ((BackReference is SENumber) && (nodeBB is SENumber))
            {
                // Numeric offsets fold into one number, so 1 followed by 2 gives 3. Other
                // combinations become a "+" SEBinaryExpression, which requires both offsets to
                // have the same type.
                SENumber nodeOld = BackReference as SENumber;
                SENumber nodeNew = nodeBB as SENumber;
                BackReference = new SENumber(Parser, (nodeOld.Value + nodeNew.Value).ToString());
            }
            else
            {
                BackReference = new SEBinaryExpression(Parser, BackReference, "+", nodeBB);
            }

            return this;
        }

        #endregion
        #region GetELCode
        public override string GetELCode()
        {
            // Rebuilds the script text from the normalised name and each argument's EL code,
            // separated by commas.
            string args = string.Empty;
            if ((m_args != null) && (m_args.Count != 0))
            {
                for (int i = 0; i < m_args.Count; i++)
                {
                    args=args + m_args[i].GetELCode()+",";
                }
            }
            return m_strFncName + "(" + args.TrimEnd(new char[] { ',' }) + ")";
        }
        #endregion
    }
}

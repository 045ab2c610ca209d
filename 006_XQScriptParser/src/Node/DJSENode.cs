/*
 * Builds parse-tree nodes for a set of built-in script functions and turns each one into C++
 * source text. The functions cover ranking, alignment, bar frequency, bar mode and bar counts,
 * output naming, positions, shared values, value functions, string comparison and text.
 * Constructors check argument counts and types against the parser's current script and throw
 * ELException with an error code on bad input. Several constructors also record settings on the
 * parser or the script. NodeTranslate either returns a C++ expression, or it pushes statements
 * into the translator's header, constructor, arg-init or eval sections and returns an empty or
 * null result. Most types pair a copy constructor with Clone, and these copy field references
 * instead of deep-copying child nodes.
 */
using System;
using System.Linq;
using BrideVo;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    /// <summary>
    /// Node for a rank expression whose C++ form comes from RankNameParser.Global. It can absorb
    /// later back-reference offsets into BB, which folds them into one number or into a sum
    /// expression.
    /// </summary>
    class SERank : SENode
    {
        /// <summary>
        /// The raw rank expression text. It is the lookup key passed to RankNameParser for both the
        /// return type and the C++ translation.
        /// </summary>
        private string m_strExpression;
        /// <summary>
        /// Optional argument list. When it is set, translation uses the list overload of
        /// TranslateToCpp instead of the positional one.
        /// </summary>
        SENodeList Arguments;
        /// <summary>
        /// Accumulated back-reference offset, built up by NodeToBackRef. Null means no offset was
        /// applied.
        /// </summary>
        SENode BB;
        /// <summary>
        /// The node's ELType is fixed here from the parser's declared return type for the
        /// expression, before any arguments are looked at.
        /// </summary>
        public SERank(ELParserImp parser, string strExpression, SENodeList args = null) : base(parser)
        {     
            Type = XQScriptParser.Object.RankNameParser.Global.GetReturnELType(strExpression);
            m_strExpression = strExpression;
            Arguments = args;
        }

        /// <summary>
        /// The copy shares BB and Arguments with the source node, so a clone and its source point
        /// at the same child nodes.
        /// </summary>
        public SERank(SERank node) : base(node)
        {
            m_strExpression = node.m_strExpression;
            BB = node.BB;
            Arguments = node.Arguments;
        }

        public override SENode Clone()
        {
            return new SERank(this);
        }

        /// <summary>
        /// Makes sure the external rank services are declared on the generated class, translates
        /// any back-reference offset, and returns the C++ call text produced by RankNameParser.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            string arg1 = null;
            string arg2 = null;            
            string arg4 = null;
            string arg5 = null;
            // IsGetExtSvcRank lives on the translator, so the service declarations are emitted
            // only once per translator, however many rank nodes are translated.
            if (false == translator.IsGetExtSvcRank)
            {
                // For each registered rank service this writes a member pointer into the header,
                // fetches it from the context's extension services in the constructor, and throws
                // from the constructor if the fetch returns NULL.
                foreach (var item in XQScriptParser.Object.RankNameParser.Global)
                {
                    translator.AddHMemberStatement(string.Format("{0}* {1};", item.Svc.Type, item.Svc.Name));
                    translator.AddCPPConstructorStatement(string.Format("{0} = ({1}*)GetCtx()->GetExtService(EXTSVCTYPE::{2});", item.Svc.Name, item.Svc.Type, item.Svc.Enum));
                    translator.AddCPPConstructorStatement(string.Format("if(NULL == {0})", item.Svc.Name));
                    translator.AddCPPConstructorStatement(string.Format("\tthrow std::exception(); // {0} is null", item.Svc.Name));
                }
                translator.IsGetExtSvcRank = true; 
            }
            // The offset node is translated first so that its C++ text can be handed to
            // TranslateToCpp.
            if(BB != null)
            {                
                arg4 = BB.NodeTranslate(translator, bBreak, nTab);               
            }
            if (Arguments != null)
            {                
                return XQScriptParser.Object.RankNameParser.Global.TranslateToCpp(m_strExpression, arg4, Arguments);
            }
            return XQScriptParser.Object.RankNameParser.Global.TranslateToCpp(m_strExpression, arg1, arg2, arg4, arg5);
        }

        /// <summary>
        /// Adds the back-reference offset nodeBB to any offset the node already holds, and returns
        /// the same node so that calls can be chained.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            if (BB == null) 
            {                
                BB = nodeBB;
            }
            else if(BB is SENumber && nodeBB is SENumber) 
            { 
                var Left = BB as SENumber;
                var Right = nodeBB as SENumber;
                BB = new SENumber(Parser, (Left.Value + Right.Value).ToString());
            }
            else 
            {
                // When either side is not a literal number, the offsets are kept as a "+" binary
                // expression and summed in the generated code.
                BB = new SEBinaryExpression(Parser, BB, "+", nodeBB);
            }            
            return this;
        }
    }

    /// <summary>
    /// Node for SetAlign(field, number). It picks an alignment mode from the field name and records
    /// the chosen number on the parser while parsing.
    /// </summary>
    class SESetAlign : SENode
    {

        public string FncName { get; protected set; }
        public string FieldName { get; protected set; }
        public BrideVo.Common.AlignMode Alignmode { get; protected set; }
        public SENumber AlignNode { get; protected set; }
        /// <summary>
        /// Needs exactly two arguments: a string literal and then a number literal. Any other shape
        /// throws E1035 or E1037.
        /// </summary>
        public SESetAlign(ELParserImp Parser, SENodeList args, BrideVo.Script.ScriptDoc scriptDoc) : base(Parser)
        {

            FncName = "SetAlign";
            if (args.Count != 2)
            {
                throw new ELException("E1035", LineNumber, LinePosition, NodeName, 2);
            }
            if (!(args[0] is SEString))
            {
                throw new ELException("E1037", LineNumber, LinePosition, NodeName, 1, BrideVo.Common.ELType.STRING);
            }         
            if (!(args[1] is SENumber))
            {
                throw new ELException("E1037", LineNumber, LinePosition, NodeName, 1, BrideVo.Common.ELType.NUMBER);
            }
            FieldName = args[0].GetELCode();
            AlignNode = args[1] as SENumber;

            // Only two field names are accepted, and each maps to one AlignMode. Any other text
            // throws E1037, and the error lists both accepted names.
            if(FieldName == "籌碼")
            {
                Alignmode = BrideVo.Common.AlignMode.Chip;
            }
            else if (FieldName == "營收財報")
            {
                Alignmode = BrideVo.Common.AlignMode.Fundamental;
            }
            else
            {
                throw new ELException("E1037", LineNumber, LinePosition, NodeName, 1, "籌碼/營收財報");
            }
            // Writes by indexer, so a later SetAlign for the same mode overwrites the earlier
            // value. The value is stored as the number's text.
            Parser.UsedAlignMode[Alignmode] = $"{AlignNode.Value}";            
        }

        public SESetAlign(SESetAlign node) : base(node)
        {
            FncName = node.FncName;
            FieldName = node.FieldName;
            Alignmode = node.Alignmode;
            AlignNode = node.AlignNode;
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            // Emits the call into the arg-init section and returns an empty string, so nothing
            // appears inline where SetAlign was written.
            translator.AddCPPArgInitStatement($"BIF::{FncName}(this, {Alignmode.ToUnderlying()}, {AlignNode.NodeTranslate(translator, bBreak, nTab)});");           
            return string.Empty;
        }

        /// <summary>
        /// Back references do not change this node. The same instance is returned.
        /// </summary>
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        /// <summary>
        /// Rebuilds the source form from the stored field name and number. For example, a number of
        /// 5 gives SetAlign("&lt;field&gt;",5).
        /// </summary>
        public override string GetELCode()
        {
            return $"SetAlign(\"{FieldName}\",{AlignNode.Value})";
        }

        public override SENode Clone()
        {
            return new SESetAlign(this);
        }
    }
    /// <summary>
    /// Node for SetBarFreq. It checks a list of frequency constants and stores them as the parser's
    /// preferred frequencies.
    /// </summary>
    class SESetBarFreq : SENode
    {
        public System.Collections.Generic.IEnumerable<BrideVo.Common.XSFreq> Freqs { get; protected set; }
        public SESetBarFreq(ELParserImp parser, SENodeList args, BrideVo.Script.ScriptDoc script) : base(parser)
        {
            // Allowed only in Filter scripts. Any other script type throws E1030, and the error
            // names that script type.
            if(script.Scripttype != (int)BrideVo.Script.ScriptType.Filter) 
            { 
                throw new ELException("E1030", LineNumber, LinePosition, NodeName, ((BrideVo.Script.ScriptType)script.Scripttype).ToCultureName());
            }

            // An empty argument list throws E1036.
            if (args.Count <= 0)
            {
                throw new ELException("E1036", LineNumber, LinePosition, "SetBarFreq", 1);
            }
            var freqs = new System.Collections.Generic.List<BrideVo.Common.XSFreq>();
            // Each argument must have type STRING, must name a constant ConstantNameParser knows,
            // and must not parse to the value 999. Each failure throws its own error code at that
            // argument's position.
            foreach (var item in args)
            {
                if (item.Type != BrideVo.Common.ELType.STRING)
                {
                    throw new ELException("E1037", item.LineNumber, item.LinePosition, NodeName, args.IndexOf(item) + 1, BrideVo.Common.ELType.STRING);
                }
                if (!XQScriptParser.Object.ConstantNameParser.IsDefined(item.TokenText))
                {
                    throw new ELException("E0003", item.LineNumber, item.LinePosition, item.TokenText.Trim('"'));
                }
                var freq = XQScriptParser.Object.ConstantNameParser.ParseToObject<BrideVo.Common.XSFreq>(item.TokenText);
                if((int)freq == 999)
                {
                    throw new ELException("E1004", item.LineNumber, item.LinePosition, NodeName, item.TokenText);
                }
                freqs.Add(freq);

            }
            // Distinct removes repeated frequencies. The same sequence is stored both on the node
            // and in parser.PreferFreqs.
            parser.PreferFreqs = Freqs = freqs.Distinct();
        }

    }
    /// <summary>
    /// Node for SetBarMode(n). It converts a script-level mode number into an ELExecType and sets
    /// it on the current script.
    /// </summary>
    class SESetBarMode : SEBuiltinFunctionBase
    {
        public SESetBarMode(ELParserImp parser, string name, SENodeList args) : base(parser)
        {
            InitFunction(name, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            // Reads Arguments[0] without its own count check, so it relies on InitFunction having
            // checked the argument list.
            var barMode = Arguments[0];
            if (!(barMode is SENumber))
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "number");
            }
            // The script number is shifted up by one before the cast. For example, 0 becomes
            // ELExecType value 1, and 2 becomes value 3.
            var val = (BrideVo.Common.ELExecType)(int)((barMode as SENumber).Value + 1);
            if (!Enum.IsDefined(typeof(BrideVo.Common.ELExecType), val))
            {
                // For the error range, the first enum value in GetValues order is skipped and the
                // rest are shifted down by one. With underlying values 0, 1, 2, 3 the message
                // would report 0 to 2.
                var vals = Enum.GetValues(typeof(BrideVo.Common.ELExecType)).Cast<int>().Skip(1).Select(v => v - 1);
                throw new ELException("E1074", LineNumber, LinePosition, FunctionLiteral, 1, vals.Min(),
                    vals.Max());
            }

            // Tick and Time pass validation but return early. In those cases neither SetExecType
            // nor the script's ExecType is changed.
            if (val == BrideVo.Common.ELExecType.Tick || val == BrideVo.Common.ELExecType.Time)
            {
                return;
            }
          
            parser.SetExecType = true;
            Parser.CurrentScript.ExecType = val;
        }
        public SESetBarMode(SESetBarMode node) : base(node)
        {

        }
        /// <summary>
        /// Produces no C++ text, because the work is done by the constructor's change to the
        /// script.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            return "";
        }
        public override SENode Clone()
        {
            return new SESetBarMode(this);
        }
        
    }
    /// <summary>
    /// Node for SetFirstBarDate. It checks the date argument, records the first-bar-date setting in
    /// the script extras, and emits an init-time call.
    /// </summary>
    class SESetFirstBarDate : SEBuiltinFunctionBase
    {
        public SESetFirstBarDate(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            // The first argument must be a NUMBER that is an input. It must also be either a
            // variable reference or a literal that UtilityTranslate accepts as a date, or else
            // E1052 is thrown.
            if (Arguments[0].Type != BrideVo.Common.ELType.NUMBER)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "number");
            }
            if (!Arguments[0].IsInput)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "input");
            }
            if (!(Arguments[0] is SEVarRefNode) && !XQScriptParser.Object.UtilityTranslate.IsDate(Arguments[0].GetELCode()))
            {
                throw new ELException("E1052", LineNumber, LinePosition, FunctionLiteral, 1,
                    Arguments[0].GetELCode().ToString());
            }
        }

        public SESetFirstBarDate(SESetFirstBarDate node) : base(node)
        {
        }

        /// <summary>
        /// Runs at translation time and changes Script.Extra as well as emitting code, so
        /// translating the node has side effects on the script.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            string bif = string.Empty;

            // Marks the script as having set a first bar date.
            Script.Extra.Set(new BrideVo.Script.Property.Extra.IsScriptSetFBD
            {
                val = "1"
            });
            var fbd = new BrideVo.Script.Property.Extra.FirstBarDate();
            // A literal number is stored as written. A variable reference cannot be known at
            // translation time and is stored as "-1".
            if (Arguments[0] is SENumber)
            {
                fbd.val = Arguments[0].TokenText;
            }
            else
            {
                fbd.val = "-1";
            }
            // The old FirstBarDate entry is removed before the new one is set, so only one value
            // remains.
            Script.Extra.Remove(typeof(BrideVo.Script.Property.Extra.FirstBarDate));
            Script.Extra.Set(fbd);
            // Clears the total-bar flag. SetTotalBar does the reverse with the first-bar-date
            // flag, so whichever of the two is translated last keeps its flag.
            Script.Extra.Remove(typeof(BrideVo.Script.Property.Extra.IsScriptSetTB));
            bif = $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {Arguments[0].NodeTranslate(translator, bBreak, nTab).TrimEnd(',')})";          
            // The call goes into the eval-init section, and the node itself produces an empty
            // expression.
            translator.AddCPPEvalInitStatement(bif + ";");
            return "";
        }

        public override SENode Clone()
        {
            return new SESetFirstBarDate(this);
        }
    }
    /// <summary>
    /// Node for SetOutputName(n, "name") and SetOutputNameN("name"). It resolves the output index
    /// and the name node while parsing.
    /// </summary>
    class SESetOutputName : SEStatement
    {
        /// <summary>
        /// Output field index. It comes from the first argument or from the digits after the
        /// function name.
        /// </summary>
        private int nSetOutputNameNum = 0; //idx on SetOutputName

        private SENode nodeName = null;

        /// <summary>
        /// SetOutputName(n, "name") or SetOutputNameN("name"): names output field n.
        /// </summary>
        public SESetOutputName(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser, args)
        {
            strFuncName = strFuncName.Trim();
            // The name argument is at index 1 for the two-argument form and at index 0 for the
            // suffixed form. The comparison ignores case.
            int nNameIdx = strFuncName.Equals("SetOutputName", StringComparison.OrdinalIgnoreCase) ? 1 : 0;
            // The count must be exactly nNameIdx + 1 and the index text must parse as an int. For
            // "SetOutputName3" the substring after the base name is "3", so the index is 3. For
            // "SetOutputName" with arguments (2, "x") the index is parsed from "2".
            if (args.Count != nNameIdx + 1 || args[nNameIdx].Type != BrideVo.Common.ELType.String
                || !int.TryParse(nNameIdx == 1 ? args[0].GetELCode() : strFuncName.Substring("SetOutputName".Length), out nSetOutputNameNum))
                throw new ELException("E1004", LineNumber, LinePosition, strFuncName, string.Join(", ", args.Select(a => a.GetELCode())));
            nodeName = args[nNameIdx];
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }
        /// <summary>
        /// Builds a tab prefix of nTab characters, asks the translator for a replacement comment
        /// for this index, and registers the translated name with the translator. It then adds the
        /// comment to the eval-bar section and returns null instead of an expression.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            string tab = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                tab += "\t";
            }

            var comment = translator.GenerateReplacement_SetOutputName(nSetOutputNameNum);

            translator.SetOutputName(nSetOutputNameNum, nodeName.NodeTranslate(translator, bBreak, nTab++), NodeInfo, comment, tab);
            translator.AddCPPEvalBarStatement(comment);
            return null;
        }
    }

    /// <summary>
    /// Trade node for SetPosition. Parsing of quantity, price, message and sound is left to the
    /// SETradeBase setup in CheckTradeNode.
    /// </summary>
    class SESetPosition : SETradeBase
    {
        public SESetPosition(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            CheckTradeNode();

        }

        /// <summary>
        /// Builds a TradeBIF call with the source line number, the converted quantity and price,
        /// the message's source text in quotes, and the sound expression.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            string emptyCppString = "\"\"";
         
            // When there is no sound argument, the sound falls back to an empty C++ string
            // literal.
            string sound = soundNode?.NodeTranslate(translator, bBreak, nTab) ?? emptyCppString;

            if (sound == null)
            {
                sound = "";
            }
            string msound = sound;
            // One specific sound literal is replaced by the DefaultSound identifier. Any other
            // value passes through unchanged.
            if (msound.Equals("預設音效"))
            {
                msound = "DefaultSound";
            }
            return $"TradeBIF::{FunctionLiteral}(this, {Arguments.LineNumber}, {SetQuantity(quantityNode, translator, bBreak, nTab)}, {SetPrice(priceNode, translator, bBreak, nTab)}, \"{msgNode?.GetELCode() ?? string.Empty}\", {msound})";


        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            return this;
        }

        public SESetPosition(SESetPosition node) : base(node)
        {
        }

        public override SENode Clone()
        {
            return new SESetPosition(this);
        }
    }
    /// <summary>
    /// Node for SetSharedValue in its local and global forms. IsGlobal allows the extra space and
    /// frequency arguments, and IsSeries is copied onto the node.
    /// </summary>
    class SESetSharedValue : SESharedValueBase
    {
        public SESetSharedValue(ELParserImp Parser, string FuncName, SENodeList args, bool IsSeries, bool IsGlobal) : base(Parser, args)
        {
            this.IsSeries = IsSeries;
            this.IsGlobal = IsGlobal;
            InitFunction(FuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            // The global form takes 2 to 4 arguments and the local form exactly 2. A wrong count
            // throws E1035 with the allowed range.
            if (IsGlobal)
            {
                // The global form takes 2 to 4 arguments; the local form takes exactly 2.
                if (Arguments.Count < 2 || Arguments.Count > 4)
                {
                    throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, "2 ~ 4");
                }
            }
            else
            {
                if (Arguments.Count != 2)
                {
                    throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, 2);
                }
            }
            // The key must be a NUMBER or a STRING, and the value must be a NUMBER. The error
            // lists the argument types BIFNameParser supports for that position.
            if (Arguments[0].Type != BrideVo.Common.ELType.NUMBER && Arguments[0].Type != BrideVo.Common.ELType.STRING)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, XQScriptParser.Object.BIFNameParser.Global.GetSupportArgType(FunctionLiteral, 0));
            }
            if (Arguments[1].Type != BrideVo.Common.ELType.NUMBER)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 2, XQScriptParser.Object.BIFNameParser.Global.GetSupportArgType(FunctionLiteral, 1));
            }
            // Finds SpaceIdx and FreqIdx. The local form rejects either one with E1071 at that
            // argument's position.
            CalcNameParamIdx();
            if (!IsGlobal)
            {
                if (SpaceIdx != -1)
                {
                    throw new ELException("E1071", Arguments[SpaceIdx].LineNumber, Arguments[SpaceIdx].LinePosition, Arguments[SpaceIdx].TokenText);
                }
                if (FreqIdx != -1)
                {
                    throw new ELException("E1071", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition, Arguments[FreqIdx].TokenText);
                }
            }
            // A key whose source text is only whitespace throws E1084.
            if (IsOnlyWhiteSpace(args[0].GetELCode()))
            {
                throw new ELException("E1084", args.LineNumber, args[0].LinePosition, FunctionLiteral, 1);
            }   
            CheckFreq();
        }        
        /// <summary>
        /// Translates the key and value into a builtin call. The global form adds the space text
        /// and sFreq to the end.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            // If the node has a back reference, it is translated and then rejected with E1085 at
            // its position, so the calls below run only when there is none.
            if (BackReference != null)
            {                
                BackReference.NodeTranslate(translator, bBreak, nTab);
            }

            if (BackReference != null)
            {
                throw new ELException("E1085", BackReference.LineNumber, BackReference.LinePosition, FunctionLiteral);
            }

            if (!IsGlobal)
            {
                // A string key is passed as it translates. A numeric key is wrapped in quotes, so
                // a key of 5 becomes the C++ string "5".
                if (Arguments[0].Type == BrideVo.Common.ELType.STRING)
                {
                    return $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {Arguments[0].NodeTranslate(translator, bBreak, nTab)}, {Arguments[1].NodeTranslate(translator, bBreak, nTab)})";
                }
                else
                {
                    return $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, \"{Arguments[0].NodeTranslate(translator, bBreak, nTab)}\", {Arguments[1].NodeTranslate(translator, bBreak, nTab)})";
                }
            }
            string Space = string.Empty;

            // The space argument is taken from its source text. When it is missing it is an empty
            // string, so the call receives "".
            if (SpaceIdx != -1)
            {
                Space = Arguments[SpaceIdx].GetELCode();
            }           

            string args = $", \"{Space}\", {sFreq}";
            if (Arguments[0].Type == BrideVo.Common.ELType.STRING)
            {
                return $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {Arguments[0].NodeTranslate(translator, bBreak, nTab)}, {Arguments[1].NodeTranslate(translator, bBreak, nTab)}" + args + ")";
            }

            return $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, \"{Arguments[0].NodeTranslate(translator, bBreak, nTab)}\", {Arguments[1].NodeTranslate(translator, bBreak, nTab)}" + args + ")";

        }
        /// <summary>
        /// Copies the flags and the resolved frequency text so that a clone translates the same
        /// way.
        /// </summary>
        public SESetSharedValue(SESetSharedValue node) : base(node)
        {
            IsSeries = node.IsSeries;
            IsGlobal = node.IsGlobal;
            sFreq = node.sFreq;
        }
        public override SENode Clone()
        {
            return new SESetSharedValue(this);
        }
    }

    /// <summary>
    /// Node for SetTBMode. It needs exactly one argument and emits its call into the eval-init
    /// section.
    /// </summary>
    class SESetTBMode : SEBuiltinFunctionBase
    {
        public SESetTBMode(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            if (Arguments.Count != 1)
            {
                throw new ELException("E1035", LineNumber, LinePosition, "SetTBMode", 1);
            }
        }

        public SESetTBMode(SESetTBMode node) : base(node)
        {

        }
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            // TrimEnd removes any trailing commas from the argument list before it is put into the
            // call.
            string bif = $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {GetArgList(translator, bBreak, nTab).TrimEnd(',')})";          
            translator.AddCPPEvalInitStatement(bif + ";");            
            return "";
        }

        public override SENode Clone()
        {
            return new SESetTBMode(this);
        }
    }

    /// <summary>
    /// Node for SetBackBar(n[, freq]). The optional second argument is a frequency constant that is
    /// turned into C++ text and an integer.
    /// </summary>
    class SetBackBar : SEBuiltinFunctionBase
    {
        /// <summary>
        /// C++ frequency text passed as the last call argument. It defaults to FREQ::None.
        /// </summary>
        string Freq { get; set; }
        /// <summary>
        /// Integer form of the frequency. It stays 0 when no frequency argument is given.
        /// </summary>
        int nFreq { get; set; }
        public SetBackBar(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            // The frequency is read only when there are at least two arguments, and then always
            // from index 1.
            int ArgIdx = args.Count >= 2 ? 1 : -1;
            Freq = "FREQ::None";
            nFreq = 0;
            if (ArgIdx != -1)
            {
                // The frequency must be a string literal naming a constant ConstantNameParser
                // knows. Otherwise E1037 or E0003 is thrown.
                if (!(Arguments[ArgIdx] is SEString))
                {
                    throw new ELException("E1037", Arguments[ArgIdx].LineNumber, Arguments[ArgIdx].LinePosition, NodeName, ArgIdx + 1, BrideVo.Common.ELType.STRING);
                }
                if (!XQScriptParser.Object.ConstantNameParser.IsDefined(Arguments[ArgIdx].TokenText))
                {
                    throw new ELException("E0003", Arguments[ArgIdx].LineNumber, Arguments[ArgIdx].LinePosition, Arguments[ArgIdx].TokenText.Trim('"'));
                }
                Freq = XQScriptParser.Object.ConstantNameParser.ParseToValue(Arguments[ArgIdx].TokenText);
                nFreq = XQScriptParser.Object.ConstantNameParser.ParseToObject<int>(Arguments[ArgIdx].TokenText);
            }           
        }

        public SetBackBar(SetBackBar node) : base(node)
        {
            Freq = node.Freq;
            nFreq = node.nFreq;
        }

        /// <summary>
        /// Checks at translation time that the first argument is a numeric input, then emits the
        /// back-bar call into the eval-init section.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            if (Arguments[0].Type != BrideVo.Common.ELType.NUMBER)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "number");
            }
            if (!Arguments[0].IsInput)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "input");
            }
            string bif = string.Empty;
            // Only when no frequency was given is the script marked with IsScriptSetBB.
            if(nFreq == 0)
            {
                if (Arguments[0].Type != BrideVo.Common.ELType.NUMBER)
                {
                    throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "number");
                }
                if (!Arguments[0].IsInput)
                {
                    throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "input");
                }
                Script.Extra.Set(new BrideVo.Script.Property.Extra.IsScriptSetBB
                {
                    val = "1"
                });
                bif = $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {Arguments[0].NodeTranslate(translator, bBreak, nTab).TrimEnd(',')})";
               
            }
            // This is the call that is emitted. It always ends with the Freq text.
            bif = $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {Arguments[0].NodeTranslate(translator, bBreak, nTab).TrimEnd(',')}, {Freq})";
            translator.AddCPPEvalInitStatement(bif + ";");            
            return "";
        }

        public override SENode Clone()
        {
            return new SetBackBar(this);
        }
    }

    /// <summary>
    /// Node for SetTotalBar. It records the total-bar setting in the script extras and emits an
    /// init-time call.
    /// </summary>
    class SESetTotalBar : SEBuiltinFunctionBase
    {
        public SESetTotalBar(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
        }

        public SESetTotalBar(SESetTotalBar node) : base(node)
        {
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            // The argument must be a numeric input. This is checked during translation, not during
            // parsing.
            if (Arguments[0].Type != BrideVo.Common.ELType.NUMBER)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "number");
            }
            if (!Arguments[0].IsInput)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "input");
            }

            string bif = string.Empty;

            Script.Extra.Set(new BrideVo.Script.Property.Extra.IsScriptSetTB
            {
                val = "1"
            });

            var tb = new BrideVo.Script.Property.Extra.TotalBar();
            // A literal number is stored as written, and any other argument is stored as "-1".
            // This matches the rule SetFirstBarDate uses.
            if (Arguments[0] is SENumber)
            {
                tb.val = Arguments[0].TokenText;
            }
            else
            {
                tb.val = "-1";
            }
            // Only one TotalBar entry is kept. Clearing IsScriptSetFBD means the first-bar-date
            // flag and the total-bar flag are not both left set by these two nodes.
            Script.Extra.Remove(typeof(BrideVo.Script.Property.Extra.TotalBar));
            Script.Extra.Set(tb);
            Script.Extra.Remove(typeof(BrideVo.Script.Property.Extra.IsScriptSetFBD));
            bif = $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {Arguments[0].NodeTranslate(translator, bBreak, nTab).TrimEnd(',')})";         
            translator.AddCPPEvalInitStatement(bif + ";");
            return "";
        }

        public override SENode Clone()
        {
            return new SESetTotalBar(this);
        }
    }
    /// <summary>
    /// Node for SetValueFunction. The first argument must be a string literal, and that literal is
    /// recorded as the script's value-function name.
    /// </summary>
    class SESetValueFunction : SEBuiltinFunctionBase
    {
        public SESetValueFunction(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            if (!(Arguments[0] is SEString))
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, "string");
            }
        }

        public SESetValueFunction(SESetValueFunction node) : base(node)
        {
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            string bif = $"{STRING_BUILTIN_FUNC_NAME}::{FunctionLiteral}(this, {GetArgList(translator, bBreak, nTab).TrimEnd(',')})";
            // The call goes into the constructor section, not the eval sections.
            translator.AddCPPConstructorStatement(bif + ";");
            // The name is stored as the argument's source text, so any quotes in that text are
            // stored with it.
            Script.Extra.Set(new BrideVo.Script.Property.Extra.ValueFunction
            {
                name = Arguments[0].GetELCode(),
            });
            return "";
        }

        public override SENode Clone()
        {
            return new SESetValueFunction(this);
        }
    }

    /// <summary>
    /// Node for StrCompare. An optional third argument must be BOOL.
    /// </summary>
    class SEStrCompare : SEBuiltinFunctionBase
    {
        public SEStrCompare(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            if(Arguments.Count == 3 && Arguments[2].Type != BrideVo.Common.ELType.BOOL)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 3, BrideVo.Common.ELType.BOOL);
            }
        }

        public SEStrCompare(SEStrCompare node) : base(node)
        {
        }

        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            // Unlike the other builtin calls in this group, this one does not pass `this`. It
            // passes only the trimmed argument list.
            return $"{STRING_BUILTIN_FUNC_NAME}::StrCompare({GetArgList(translator, bBreak, nTab).TrimEnd(',')})";
        }

        public override SENode Clone()
        {
            return new SEStrCompare(this);
        }
    }

    /// <summary>
    /// Node for Text(...). It builds a string from its arguments through an ostringstream member
    /// that is unique to each call site.
    /// </summary>
    class SEText : SEBuiltinFunctionBase
    {
        public SEText(ELParserImp Parser, string strFuncName, SENodeList args) : base(Parser)
        {
            InitFunction(strFuncName, (BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);
            // Rejects array arguments given without an index, and file-typed arguments. The error
            // reports the supported types for the first argument position.
            int ArgIdx = IsArrayWithNoIndice();
            if(ArgIdx != -1)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, ArgIdx + 1, XQScriptParser.Object.BIFNameParser.Global.GetSupportArgType(strFuncName, 0));
            }
            ArgIdx = CheckArgTypeIsFile();
            if (ArgIdx != -1)
            {
                throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, ArgIdx + 1, XQScriptParser.Object.BIFNameParser.Global.GetSupportArgType(strFuncName, 0));
            }
        }

        public SEText(SEText node) : base(node)
        {
        }

        /// <summary>
        /// Declares one stream per call site, sets its precision once at init, and resets it every
        /// bar. It then adds each argument and returns an expression that reads the stream's text.
        /// </summary>
        public override string NodeTranslate(BrideVo.Common.IELTranslator translator, bool bBreak, int nTab)
        {
            string content = string.Empty;
            string tab = string.Empty;
            int idx;
            for (int i = 0; i < nTab; i++)
            {
                tab += "\t";
            }
            idx = 0;
            // Each Text call site gets its own index from the translator, so several Text calls
            // produce separate streams such as ossText0 and ossText1.
            idx = translator.GetCurrentTextIndex(true);
            translator.AddHMemberStatement($"std::ostringstream ossText{idx};");
            translator.AddCPPEvalInitStatement(tab + $"ossText{idx}.precision(15);");
            // Both clear() and str("") run every bar. The first resets the stream's state flags
            // and the second empties its buffer, so text does not carry over from the previous
            // bar.
            translator.AddCPPEvalBarStatement(tab + $"ossText{idx}.clear();");
            translator.AddCPPEvalBarStatement(tab + $"ossText{idx}.str(\"\");");
            // Numbers go through NumToStr with 6 as its second argument, and booleans go through
            // BoolToString. Arguments of any other type add no output.
            for (int i = 0; i < Arguments.Count; i++)
            {
                if (Arguments[i].Type == BrideVo.Common.ELType.NUMBER)
                {
                    translator.AddCPPEvalBarStatement(tab + $"ossText{idx} << BIF::NumToStr({Arguments[i].NodeTranslate(translator, bBreak, nTab)}, 6);");
                }
                else if (Arguments[i].Type == BrideVo.Common.ELType.STRING)
                {                  
                    translator.AddCPPEvalBarStatement(tab + $"ossText{idx} << {Arguments[i].NodeTranslate(translator, bBreak, nTab)};");
                }  
                else if (Arguments[i].Type == BrideVo.Common.ELType.BOOL)
                {
                    translator.AddCPPEvalBarStatement(tab + $"ossText{idx} << BoolToString({Arguments[i].NodeTranslate(translator, bBreak, nTab)});");
                }
            }
            content = $"BIF::Text(ossText{idx}.str())";
            // When the node's type is STRING, the result is wrapped in std::string(...).
            if (Type == BrideVo.Common.ELType.STRING)
            {
                return "std::string(" + content + ")";
            }
            return content;
        }

        public override SENode Clone()
        {
            return new SEText(this);
        }
    }
    
}

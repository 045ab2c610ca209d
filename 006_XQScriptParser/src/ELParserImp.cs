/*
 * Turns the script text of a ScriptDoc into a syntax tree and, as it goes, registers the script's
 * declared inputs and variables. Parse drives a token and reduction loop: every time a grammar
 * rule is reduced, ProcessRule builds the node for that rule from the child nodes and token texts
 * of the reduction, and stores it back on the parser so the enclosing rule can read it. The
 * helpers behind ProcessRule declare variables in the tree's current VarMap, append Param entries
 * to the script's ParamList, and record the names of built-in functions met so far in
 * m_sysFncList. Identifier and call resolution try fields, variables, predeclared names,
 * built-ins, user functions, ranks and constants in a fixed order. After the parser accepts, Fin
 * writes frequency, alignment and analysis extras onto CurrentScript and then clears it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using BrideVo;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using static BrideVo.Xml.XmlHelper;
using static BrideVo.Util.Utils;
using XQScriptParser.Node;
using XQScriptParser.Object;
using XQScriptParser.Var;
using System.Linq;

namespace XQScriptParser
{
    public partial class ELParserImp
    {
        /// <summary>
        /// Parser engine for the current Parse call, rebuilt on every call. All the GetSENode and
        /// GetToken helpers read the reduction this parser is processing, so they only give
        /// meaningful answers while ProcessRule runs.
        /// </summary>
        internal Parser m_parser;
        /// <summary>
        /// Sequence counter. ResetGrammarState sets it to 0 and GetNextSeqNo pre-increments it, so
        /// the first number handed out after a reset is 1.
        /// </summary>
        internal int m_seqNo;
        /// <summary>
        /// Root statement taken from the accepted parse. It is null when the final syntax node is
        /// not an SEStatement.
        /// </summary>
        internal XQScriptParser.Node.SEStatement m_rootStmt;
        /// <summary>
        /// Var map last used by identifier resolution. It is cleared to null at the start of every
        /// Parse.
        /// </summary>
        internal VarMap m_varmap;
        internal string m_scriptext;
        /// <summary>
        /// Ordinal given to each function-script input as its SEFunctionInput is built. It starts
        /// at 0, goes up after each use, and is reset to 0 on Accept.
        /// </summary>
        internal int m_functionInputNo;
        /// <summary>
        /// Ordinal for non-function inputs. It starts at -1 and is incremented before use, so the
        /// first indicator input gets 0. Accept resets it to -1.
        /// </summary>
        internal int m_indicatorInputNo = -1;
        /// <summary>
        /// Names of built-in functions already resolved, compared case-insensitively. A name in
        /// this list is not looked up again as a user function. The list is dereferenced during
        /// identifier and call handling, so it must be assigned before parsing reaches those rules.
        /// </summary>
        internal List<string> m_sysFncList;
        internal GlobalConfig m_config = null;

        /// <summary>
        /// The tracker supplies engineMode, which field lookups and name validation pass to
        /// XSFieldManager. The config is stored as given.
        /// </summary>
        public ELParserImp(BrideVo.Script.IFunctionTracker tracker, GlobalConfig config)
        {
            functionTracker = tracker;
            m_config = config;
        }

        /// <summary>
        /// Builds the syntax node for a reduced grammar rule.
        /// </summary>
        private SENode ProcessRule(int rule, ScriptDoc script, ELTreeImp scriptTree)
        {
            // The returned node becomes the syntax node of the reduction being processed; Parse
            // stores it on the parser. Cases that break out of the switch return null, so any
            // parent rule that asks for that child gets null.
            switch ((RuleConstants)rule)
            {
                /////////////////////////////////////////////////////////////////////////////
                // Literals
                /////////////////////////////////////////////////////////////////////////////
                case RuleConstants.RULE_LITERAL_TRUE: // LITERAL ::= true
                // Both boolean keywords fall through to the same node, which keeps the token text
                // as written.
                case RuleConstants.RULE_LITERAL_FALSE: // LITERAL ::= false
                    return new SEBoolean(this, this.GetTokenText(0));
                case RuleConstants.RULE_LITERAL_DECLITERAL: // LITERAL ::= DecLiteral
                case RuleConstants.RULE_LITERAL_REALLITERAL: // LITERAL ::= RealLiteral
                    // Decimal and real literals share SENumber, which is built from the literal's
                    // source text.
                    return new SENumber(this, this.GetTokenText(0));
                case RuleConstants.RULE_LITERAL_STRINGLITERAL: // LITERAL ::= StringLiteral
                    return new SEString(this, this.GetTokenText(0));

                /////////////////////////////////////////////////////////////////////////////
                // Program - Declarations, Executable & Comments
                /////////////////////////////////////////////////////////////////////////////
                case RuleConstants.RULE_PROGRAM2: // Program ::= InputDeclarationList VarDeclarationList ArrayDeclarationList Statements
                    // Builds no node here: it breaks out of the switch and returns null for this
                    // reduction.
                    break;
                /////////////////////////////////////////////////////////////////////////////
                // Input declaration
                /////////////////////////////////////////////////////////////////////////////
                case RuleConstants.RULE_INPUTDECLSTMT_INPUT_COLON_SEMI: // InputDeclStmt ::= input ':' InputDeclarationList ';'
                    // Child 2 is the declaration list, after the 'input' keyword (child 0) and the
                    // colon (child 1).
                    SENode inputDeclList = this.GetSENode(2);
                    return new SEVarStatement(this, inputDeclList);

                case RuleConstants.RULE_INPUTDECLARATIONLIST_COMMA: // InputDeclarationList ::= InputDeclarationList ',' InputDeclaration
                    // Left-recursive list rule: the list built so far is child 0 and the new item
                    // is child 2. The comma at index 1 is skipped.
                    return new SENodeList(this, this.GetSENode(0), this.GetSENode(2));

                // A reduction of the bare InputDeclaration rule is reported as a syntax error at
                // the parser's current token. It uses E0004 and this fixed list of expected token
                // names, and no node is built.
                case RuleConstants.RULE_INPUTDECLARATION: 
                    {
                        List<string> expectToken = new List<string>();
                        expectToken.Add("DECLITERAL");
                        expectToken.Add("DEFAULT");
                        expectToken.Add("FALSE");
                        expectToken.Add("IDENTIFIER");
                        expectToken.Add("NOT");
                        expectToken.Add("REALLITERAL");
                        expectToken.Add("STRUNGLITERAL");
                        expectToken.Add("TRUE");
                        throw new ELException("E0004", this.m_parser.TokenString, expectToken.ToArray(), this.m_parser.TokenLineNumber, this.m_parser.TokenLinePosition);
                    }

                // Three shapes of input share this handler: name(values...), name[dims](type) and
                // name[dims](type, extra). Token 2 is "(" for the first shape and "[" for the
                // array shapes, and bracketType is used to tell them apart.
                case RuleConstants.RULE_INPUTDECLARATION_IDENTIFIER_LPAREN_RPAREN:
                case RuleConstants.RULE_INPUTDECLARATION_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_RPAREN:
                case RuleConstants.RULE_INPUTDECLARATION_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_COMMA_RPAREN:
                    {
                        string bracketType = this.GetTokenText(2);
                        SEInitType initType = null;
                        SENodeList inputKindList = null;
                        SENodeList bracketList = null;
                        SENode defaultValue = null;
                        SENode unaryValue = null;
                        SENamedParam quickAccessNode = null;
                        // Holds the first node inside the parentheses. Later code looks at it as
                        // the declared type, or as the default value when it is a single value
                        // rather than a list.
                        object validTranslateNode;
                        int nLine, nPos;
                        bool bQuickEdit = false;
                        bool bInputKind = false;
                        int inputkind = 0;
                        SENodeList inputkindNode = null;
                        // Argument subtype recorded on the Param. It is chosen from the kind of
                        // default value: field, expression or date.
                        ArgSubType sut = ArgSubType.SUBTYPE_NONE;
                        string inputName = "";

                        string strInputName = this.GetTokenText(1);

                        // Scalar shape. Child 3 is either a lone SEInitType, such as input:
                        // len(numeric), or a list of comma-separated entries.
                        if (bracketType == "(")
                        {
                            validTranslateNode = this.GetSENode(3);
                            if (validTranslateNode is SEInitType)
                            {
                                // not array input
                                initType = validTranslateNode as SEInitType;
                            }
                            // When child 3 is a list, an optional literal-like first entry is the
                            // default value. The remaining entries may each be a type, a quoted
                            // display name or a named parameter.
                            if (this.GetSENode(3) is SENodeList)
                            {
                                bracketList = this.GetSENode(3) as SENodeList;

                                int i = 0;
                                // CheckType accepts numbers, booleans, strings, fields, constants
                                // and unary expressions as the leading default. A unary expression
                                // must also be a literal, such as -5, or E1028 is raised.
                                if (CheckType(bracketList[0]))
                                {
                                    unaryValue = bracketList[0];
                                    if (bracketList[0] is SEUnaryExpression && !(bracketList[0] as SEUnaryExpression).IsLiteral)
                                    {
                                        throw new ELException("E1028", bracketList[0].LineNumber, bracketList[0].LinePosition);
                                    }
                                    i = 1;
                                }
                                // Entries after the default are checked one by one, and the
                                // 1-based position i+1 is used in errors. For example, in len(10,
                                // "Length", numeric) the second entry sets defaultValue and the
                                // third sets initType. A second type, a second string, or any
                                // other node kind raises E1052.
                                while (i < bracketList.Count)
                                {
                                    if (bracketList[i] is SEInitType)
                                    {
                                        if (initType != null)
                                            throw new ELException("E1052", bracketList[i].LineNumber, bracketList[i].LinePosition, new object[] { strInputName, i + 1, bracketList[i].TokenText });
                                        initType = (bracketList[i] as SEInitType);
                                    }
                                    else if (bracketList[i] is SEString)
                                    {
                                        if (defaultValue != null)
                                            throw new ELException("E1052", bracketList[i].LineNumber, bracketList[i].LinePosition, new object[] { strInputName, i + 1, bracketList[i].TokenText });
                                        defaultValue = (bracketList[i] as SEString);
                                    }
                                    else if (bracketList[i] is SENamedParam)
                                    {
                                        // Named parameters are not checked for duplicates here; a
                                        // later one replaces an earlier one.
                                        quickAccessNode = (bracketList[i] as SENamedParam);
                                    }
                                    else
                                    {
                                        throw new ELException("E1052", bracketList[i].LineNumber, bracketList[i].LinePosition, new object[] { strInputName, i + 1, bracketList[i].TokenText });
                                    }
                                    i++;
                                }
                            }
                        }
                        else
                        {
                            // Array shape. Child 3 is the dimension list and child 6 the type.
                            // When token 7 is a comma, child 8 holds the extra part: either a
                            // list, or a single node taken as the display name.
                            inputKindList = (this.GetSENode(3) as SENodeList);
                            validTranslateNode = this.GetSENode(6);
                            if (validTranslateNode is SEInitType)
                            {
                                initType = validTranslateNode as SEInitType;
                            }
                            if (this.GetTokenText(7) == ",")
                            {
                                bracketList = (this.GetSENode(8) as SENodeList);
                                if (bracketList is null)
                                {
                                    defaultValue = this.GetSENode(8);
                                }
                            }
                        }

                        // A list longer than four entries is rejected with E1035. The range
                        // reported is "1 ~ 3" when a type was also given and "1 ~ 4" otherwise,
                        // and both report the position of entry 1.
                        if (bracketList != null && bracketList.Count > 4 && initType != null)
                        {
                            throw new ELException("E1035", bracketList[1].LineNumber, bracketList[1].LinePosition, new object[] { "input", "1 ~ 3" });
                        }

                        // The extra entry, used as the display name, has to be a string literal.
                        // E1037 reports it as argument 3 of Input.
                        if (defaultValue != null && !(defaultValue is SEString))
                        {
                            throw new ELException("E1037", defaultValue.LineNumber, defaultValue.LinePosition, new object[] { "Input", 3, ELType.STRING });
                        }

                        if (bracketList != null && bracketList.Count > 4)
                        {
                            throw new ELException("E1035", bracketList[1].LineNumber, bracketList[1].LinePosition, new object[] { "input", "1 ~ 4" });
                        }

                        // Function scripts must declare a type for every input, and other script
                        // types must not. E1023 is raised with position 0,0, and Parse's catch
                        // then replaces that with the position of the reduction's first token.
                        if (scriptTree.ScriptType == ScriptType.FUNCTION && initType is null)
                        {
                            throw new ELException("E1023", 0, 0);
                        }
                        else if (scriptTree.ScriptType != ScriptType.FUNCTION && !(initType is null))
                        {
                            throw new ELException("E1022", initType.LineNumber, initType.LinePosition);
                        }

                        // Names of predeclared numeric or condition variables are silently
                        // skipped. No variable, Param or node is produced, and the reduction's
                        // node is null.
                        if (UtilityTranslate.isPreDeclNum(strInputName) || UtilityTranslate.isPreDeclCond(strInputName))
                        {
                            return null;
                        }
                        // Rejects reserved, duplicate or dotted names before anything is created.
                        // The error is placed at token 2.
                        VariableCheck(scriptTree.GetCurrentVarMap(), strInputName, this.GetTokenLineNumber(2), this.GetTokenLinePosition(2), script.Scripttype);
                        IVarBase var = null;
                        if (scriptTree.ScriptType == ScriptType.FUNCTION)
                        {
                            // For the list shape, initType may already have come from the list;
                            // this re-reads it from the single-node shape.
                            if (validTranslateNode is SEInitType)
                            {
                                initType = validTranslateNode as SEInitType;
                            }

                            nLine = initType.LineNumber;
                            nPos = initType.LinePosition;
                            // The lowercase type name decides whether dimensions are allowed. For
                            // example, numericarray needs the [..] list and numeric must not have
                            // one.
                            CheckArrayDim(initType.GetELCode().ToLower(), inputKindList, nLine, nPos);

                            FunctionParameter funcParam = null;
                            // Maps each type keyword to an ELType and CreateVar flags. The plain
                            // and "simple" variants are created the same way. The "ref" variants
                            // differ only in the fifth argument. The "array" variants set the
                            // fourth and fifth arguments and pass the number of dimensions. The
                            // "series" variants set the third. Array variants also keep the
                            // dimension list on the FunctionParameter.
                            switch (initType.GetELCode().ToLower())
                            {
                                case "numeric":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.NUMERIC, false, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "numericsimple":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.NUMERIC, false, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "numericref":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.NUMERIC, false, false, true, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "numericarray":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.NUMERIC, false, true, true, true, inputKindList.Count);
                                    funcParam = new FunctionParameter(var, inputKindList);
                                    break;
                                case "numericarrayref":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.NUMERIC, false, true, true, true, inputKindList.Count);
                                    funcParam = new FunctionParameter(var, inputKindList);
                                    break;
                                case "numericseries":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.NUMERIC, true, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "string":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.STRING, false, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "stringsimple":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.STRING, false, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "stringref":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.STRING, false, false, true, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "stringarray":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.STRING, false, true, true, true, inputKindList.Count);
                                    funcParam = new FunctionParameter(var, inputKindList);
                                    break;
                                case "stringarrayref":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.STRING, false, true, true, true, inputKindList.Count);
                                    funcParam = new FunctionParameter(var, inputKindList);
                                    break;
                                case "stringseries":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.STRING, true, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "truefalse":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.BOOL, false, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "truefalsesimple":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.BOOL, false, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "truefalseref":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.BOOL, false, false, true, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                case "truefalsearray":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.BOOL, false, true, true, true, inputKindList.Count);
                                    funcParam = new FunctionParameter(var, inputKindList);
                                    break;
                                case "truefalsearrayref":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.BOOL, false, true, true, true, inputKindList.Count);
                                    funcParam = new FunctionParameter(var, inputKindList);
                                    break;
                                case "truefalseseries":
                                    var = this.GetCurrentVarMap(scriptTree).CreateVar(strInputName, ELType.BOOL, true, false, false, true, 0);
                                    funcParam = new FunctionParameter(var);
                                    break;
                                default:
                                    // Raised without a position, so Parse fills in the reduction's
                                    // start.
                                    throw new ELException("E1001");
                            }

                            if (var == null)
                                throw new ELException("E1001", nLine, nPos);

                            // A default value, a display name or a named parameter means the Param
                            // has to be built by hand. Otherwise it is derived from the variable
                            // alone through ParseHelper.
                            if (unaryValue != null || defaultValue != null || quickAccessNode != null)
                            {
                                string sInitValue = string.Empty;
                                if (unaryValue != null)
                                {
                                    sInitValue = unaryValue.GetELCode();
                                    // Subtype is picked from the NodeName of the default node:
                                    // Field, Expression or Date. Any other name gives none.
                                    switch (unaryValue.NodeName)
                                    {
                                        case "Field":
                                            sut = ArgSubType.SUBTYPE_FIELD;
                                            break;
                                        case "Expression":
                                            sut = ArgSubType.SUBTYPE_EXPRESSION;
                                            break;
                                        case "Date":
                                            sut = ArgSubType.SUBTYPE_DATE;
                                            break;
                                        default:
                                            sut = ArgSubType.SUBTYPE_NONE;
                                            break;
                                    }
                                }
                                if (defaultValue != null)
                                {
                                    // The display name is the string token with its first and last
                                    // characters (the quotes) removed. For example, "Length" in
                                    // quotes becomes Length.
                                    inputName = defaultValue.TokenText.Substring(1, defaultValue.TokenText.Length - 2);
                                }
                                else
                                {
                                    inputName = var.Name;
                                }
                                // Only a named parameter called inputkind, in any letter case,
                                // goes the input-kind route. Any other named parameter falls
                                // through to an ordinary Param.
                                if (quickAccessNode != null && quickAccessNode.Name.Equals("inputkind", StringComparison.OrdinalIgnoreCase))
                                {
                                    {
                                        // setInputkind extracts the kind and its option list, and
                                        // SetInputkindNode then validates them and appends the
                                        // Param. In this function branch bQuickEdit is still
                                        // false.
                                        setInputkind(quickAccessNode, ref inputkindNode, ref inputkind, ref bInputKind);
                                        SetInputkindNode(script, inputkindNode, inputName, strInputName, unaryValue, sInitValue, sut, bQuickEdit, inputkind);
                                    }
                                }
                                else
                                {
                                    script.ParamList.Add(new Param(inputName, var.Name, var.BaseType, sut, sInitValue, var.IsSerial, var.IsArray, var.IsRef));
                                }
                            }
                            else
                            {
                                script.ParamList.Add(ParseHelper.IVarBaseToInputParam(funcParam.GetVar));
                            }

                            // The node takes the current ordinal and the counter then moves on, so
                            // the first function input is numbered 0.
                            SEFunctionInput inputDecl = new SEFunctionInput(this, funcParam, this.m_functionInputNo);
                            m_functionInputNo++;
                            return inputDecl;
                        }

                        // Non-function path (indicators and other script types). From here the
                        // default value is required.
                        SENodeList inputkindList = null;
                        SENode initValue = null;
                        if (this.GetSENode(3) is SENodeList)
                        {
                            // For the array shape (inputKindList set), the value list is child 6;
                            // otherwise it is child 3.
                            SENodeList tempValue = this.GetSENode(3) as SENodeList;
                            if (inputKindList != null)
                            {
                                tempValue = this.GetSENode(6) as SENodeList;
                            }
                            else
                            {
                                tempValue = this.GetSENode(3) as SENodeList;
                            }
                            // The first entry is the default value. Only number, boolean, string,
                            // unary, field or constant nodes are accepted, and anything else
                            // raises E1037 as argument 1.
                            initValue = tempValue[0] as SENode;
                            if (!(initValue is SENumber) && !(initValue is SEBoolean) && !(initValue is SEString) && !(initValue is SEUnaryExpression) && !(initValue is SEField) && !(initValue is SEConstant))
                            {
                                throw new ELException("E1037", initValue.LineNumber, initValue.LinePosition, new object[] { "Input", 1, "Numeric/String/TrueFalse" });
                            }
                            // Entries after the default may be a quoted display name or named
                            // parameters. quickedit accepts only true or false, in any letter
                            // case, and raises E1064 otherwise. inputkind collects the kind and
                            // its option list.
                            for (int i = 1; i < tempValue.Count; i++)
                            {
                                if (!(tempValue[1] is SEString) && !(tempValue[1] is SENamedParam))
                                {
                                    throw new ELException("E1037", initValue.LineNumber, initValue.LinePosition, new object[] { "Input", 2, ELType.STRING + "/" + "NamedParam" });
                                }
                                if (!(tempValue[i] is SEString) && !(tempValue[i] is SENamedParam))
                                {
                                    throw new ELException("E1037", initValue.LineNumber, initValue.LinePosition, new object[] { "Input", i + 1, "NamedParam" });
                                }
                                if (tempValue[i] is SEString)
                                {
                                    defaultValue = tempValue[i];
                                }
                                if (tempValue[i] is SENamedParam)
                                {
                                    SENamedParam tempNamedParamNode = tempValue[i] as SENamedParam;
                                    string paramValue = tempNamedParamNode.Value.TokenText;
                                    if (tempNamedParamNode.TokenText.ToLower() == "quickedit")
                                    {
                                        if (paramValue.ToLower() == "true")
                                        {
                                            bQuickEdit = true;
                                        }
                                        else if (paramValue.ToLower() == "false")
                                        {
                                            bQuickEdit = false;
                                        }
                                        else
                                        {
                                            throw new ELException("E1064", tempNamedParamNode.LineNumber, tempNamedParamNode.LinePosition, new object[] { "quickedit", ELType.BOOL });
                                        }
                                    }
                                    if (tempNamedParamNode.TokenText.ToLower() == "inputkind")
                                    {
                                        setInputkind(tempNamedParamNode, ref inputkindList, ref inputkind, ref bInputKind);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A single node inside the parentheses is the default value itself.
                            initValue = validTranslateNode as SENode;
                        }
                        nLine = initValue.LineNumber;
                        nPos = initValue.LinePosition;
                        // Rechecks the default value. Unary expressions must be literals, and only
                        // field, constant, number, boolean or string nodes pass; anything else
                        // raises E1028.
                        if (initValue is SEUnaryExpression)
                        {
                            if (!(initValue as SEUnaryExpression).IsLiteral)
                            {
                                throw new ELException("E1028", nLine, nPos);
                            }
                        }
                        else if (!(initValue is SEField) && !(initValue is SEConstant) && !(initValue is SENumber) && !(initValue is SEBoolean) && !(initValue is SEString))
                        {
                            throw new ELException("E1028", nLine, nPos);
                        }

                        // A function script that reaches this point gave a value without a type,
                        // which raises E1023 at the value.
                        if (scriptTree.ScriptType == ScriptType.FUNCTION)
                        {
                            throw new ELException("E1023", nLine, nPos);
                        }

                        // The input variable takes its type from the default value; for example, a
                        // default of 10 makes it numeric.
                        var = this.GetCurrentVarMap(scriptTree)
                            .CreateVar(strInputName, initValue.Type, false, false, false, true, 0);
                        m_indicatorInputNo += 1;

                        sut = ArgSubType.SUBTYPE_NONE;
                        if (initValue is SEField)
                        {
                            // A field default must name one of the price fields close, open, high
                            // or low, or their one-letter forms c, o, h and l. The check ignores
                            // letter case and surrounding double quotes. Any other field raises
                            // E1028.
                            if
                            (
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("close", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("open", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("high", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("low", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("c", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("o", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("h", StringComparison.OrdinalIgnoreCase) &&
                                !initValue.TokenText.Trim(new char[] { '\"' }).Equals("l", StringComparison.OrdinalIgnoreCase)
                            )
                            {
                                throw new ELException("E1028", nLine, nPos);
                            }
                            sut = ArgSubType.SUBTYPE_FIELD;
                        }
                        else if (initValue is SEBinaryExpression)
                        {
                            sut = ArgSubType.SUBTYPE_EXPRESSION;
                        }

                        string strinitvalue = initValue.GetELCode();
                        // Boolean defaults are stored as "1" or "0"; for example, TRUE becomes
                        // "1".
                        if (initValue.Type == ELType.BOOL)
                        {
                            if (strinitvalue.ToUpper() == "TRUE")
                                strinitvalue = "1";
                            else if (strinitvalue.ToUpper() == "FALSE")
                                strinitvalue = "0";
                        }

                        // Without a quoted display name, the Param shows the declared input name.
                        inputName = string.Empty;
                        if (defaultValue != null)
                        {
                            inputName = defaultValue.TokenText.Substring(1, defaultValue.TokenText.Length - 2);
                        }
                        else
                        {
                            inputName = strInputName;
                        }

                        if (bInputKind == true)
                        {
                            // With inputkind, the Param is built and validated by kind. Otherwise
                            // a plain, non-series, non-array, non-ref Param carrying the quickedit
                            // flag is added.
                            SetInputkindNode(script, inputkindList, inputName, strInputName, initValue, strinitvalue, sut, bQuickEdit, inputkind);
                        }
                        else
                        {
                            script.ParamList.Add(new
                                Param(inputName, strInputName, initValue.Type, sut, strinitvalue, false, false, false, bQuickEdit, 0));
                        }
                        // The argument node carries the ordinal just assigned.
                        return new SEInputArgument(this, var, initValue, m_indicatorInputNo);
                    }
                    /////////////////////////////////////////////////////////////////////////////
                    // Array declaration
                    /////////////////////////////////////////////////////////////////////////////
                case RuleConstants.RULE_INPUTARRAYRANKLIST_COMMA_IDENTIFIER: //InputArrayRankList  ::= InputArrayRankList ',' Identifier
                    {
                        // Each identifier in an input array's rank list is declared as a new
                        // numeric variable in the current map. If the name already exists, E1006
                        // is raised with the position and text of the list built so far (child 0).
                        IVarBase var;
                        if (!this.GetCurrentVarMap(scriptTree).ContainsKey(this.GetTokenText(2)))
                        {
                            this.GetCurrentVarMap(scriptTree).CreateVar(
                                this.GetTokenText(2), ELType.NUMERIC, false, false, false, false, 0);
                            var = this.GetCurrentVarMap(scriptTree).GetVar(this.GetTokenText(2));

                            // Appends a variable node for the new identifier to the list built so
                            // far.
                            return new SENodeList(this, this.GetSENode(0), new SEVarNode(this, var, null));
                        }
                        else
                        {
                            SENode variable = this.GetSENode(0);
                            throw new ELException("E1006",
                                                variable.LineNumber, variable.LinePosition,
                                                new object[] { variable.TokenText });
                        }
                    }

                // The first identifier starts the rank list. A duplicate is reported through a
                // freshly built SENode rather than a child of the reduction.
                case RuleConstants.RULE_INPUTARRAYRANKLIST_IDENTIFIER: //InputArrayRankList  ::= Identifier
                    {
                        IVarBase var;
                        if (!this.GetCurrentVarMap(scriptTree).ContainsKey(this.GetTokenText(0)))
                        {
                            this.GetCurrentVarMap(scriptTree).CreateVar(
                                this.GetTokenText(0), ELType.NUMERIC, false, false, false, false, 0);
                            var = this.GetCurrentVarMap(scriptTree).GetVar(this.GetTokenText(0));

                            return new SENodeList(this, new SEVarNode(this, var, null));
                        }
                        else
                        {
                            SENode variable = new SENode(this);
                            throw new ELException("E1006",
                                                variable.LineNumber, variable.LinePosition,
                                                new object[] { variable.TokenText });
                        }
                    }
                case RuleConstants.RULE_INITTYPE_NUMERIC:
                case RuleConstants.RULE_INITTYPE_NUMERICARRAY:
                case RuleConstants.RULE_INITTYPE_NUMERICARRAYREF:
                case RuleConstants.RULE_INITTYPE_NUMERICREF:
                case RuleConstants.RULE_INITTYPE_NUMERICSERIES:
                case RuleConstants.RULE_INITTYPE_NUMERICSIMPLE:
                case RuleConstants.RULE_INITTYPE_STRING:
                case RuleConstants.RULE_INITTYPE_STRINGARRAY:
                case RuleConstants.RULE_INITTYPE_STRINGARRAYREF:
                case RuleConstants.RULE_INITTYPE_STRINGREF:
                case RuleConstants.RULE_INITTYPE_STRINGSERIES:
                case RuleConstants.RULE_INITTYPE_STRINGSIMPLE:
                case RuleConstants.RULE_INITTYPE_TRUEFALSE:
                case RuleConstants.RULE_INITTYPE_TRUEFALSEARRAY:
                case RuleConstants.RULE_INITTYPE_TRUEFALSEARRAYREF:
                case RuleConstants.RULE_INITTYPE_TRUEFALSEREF:
                case RuleConstants.RULE_INITTYPE_TRUEFALSESERIES:
                case RuleConstants.RULE_INITTYPE_TRUEFALSESIMPLE:
                    {
                        // The type keyword's text is kept. The function-input code later
                        // lowercases it to choose flags and check dimensions.
                        string identifer = this.GetTokenText(0);
                        return new SEInitType(this, identifer);
                    }
                // A var statement wraps the declaration list found at child 2.
                case RuleConstants.RULE_VARDECLSTMT_VARIABLE_COLON_SEMI:
                    {
                        SENode varList = this.GetSENode(2);
                        return new SEVarStatement(this, varList);
                    }
                case RuleConstants.RULE_VARDECLARATIONLIST_COMMA: // VarDeclarationList ::= VarDeclarationList ',' VarDeclaration
                    {
                        return new SENodeList(this, this.GetSENode(0), this.GetSENode(2));
                    }

                // Children are: 0 the optional intrabarpersist marker, 1 the optional declared
                // type, 2 the name, and 4 the initial value. An optional part that was not written
                // reduces to null, so the is-check on child 0 gives false.
                case RuleConstants.RULE_VARDECLARATION_IDENTIFIER_LPAREN_RPAREN:
                    {
                        SENode type = this.GetSENode(1);
                        string strVarName = this.GetTokenText(2);
                        int nLine = this.GetTokenLineNumber(2);
                        int nPos = this.GetTokenLinePosition(2);
                        bool bIsIntrabarpersist = (this.GetSENode(0) is SEIntrabarpersist ? true : false);
                        SENode valueNode = this.GetSENode(4);
                        // An initial value written as a case or range expression, such as x to y,
                        // is rejected with E1029 naming the operator.
                        if (!this.IsValidExpression(valueNode))
                        {
                            throw new ELException("E1029", valueNode.LineNumber, valueNode.LinePosition, new object[] { this.GetInvalidExpressionOP(valueNode) });
                        }
                        ELType valueType = valueNode.Type;
                        // Without a declared type, the variable takes the value's type. A value
                        // whose type is NOTYPE raises E1001.
                        if (type is null)
                        {
                            if (valueType == ELType.NOTYPE)
                            {
                                throw new ELException("E1001", nLine, nPos);
                            }
                            else
                            {
                                return this.CreatVariable(scriptTree, strVarName, valueType, valueNode, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                            }
                        }
                        else
                        {
                            // With a declared type, it must equal the value's type or E1016 is
                            // raised. Matching numeric, string and bool declarations are all
                            // created the same way.
                            if (type.Type != valueType)
                            {
                                throw new ELException("E1016", nLine, nPos);
                            }
                            switch (type.Type)
                            {
                                case ELType.NUMERIC:
                                    return this.CreatVariable(scriptTree, strVarName, valueType, valueNode, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                                case ELType.STRING:
                                    return this.CreatVariable(scriptTree, strVarName, valueType, valueNode, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                                case ELType.BOOL:
                                    return this.CreatVariable(scriptTree, strVarName, valueType, valueNode, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                                default:
                                    throw new ELException("E1001", nLine, nPos);
                            }
                        }
                    }
                // An array statement wraps the declaration list found at child 2, as var
                // statements do.
                case RuleConstants.RULE_ARRAYDECLSTMT_ARRAY_COLON_SEMI:
                    {
                        SENode arrDeclList = this.GetSENode(2);
                        return new SEVarStatement(this, arrDeclList);
                    }

                case RuleConstants.RULE_ARRAYDECLARATIONLIST_COMMA: // ArrayDeclarationList ::= ArrayDeclarationList ',' ArrayDeclaration
                    return new SENodeList(this, this.GetSENode(0), this.GetSENode(2));

                // Children are: 0 the intrabarpersist marker, 1 the optional type keyword, 2 the
                // name, 4 the rank list, and 7 the default value. The keyword is compared in lower
                // case: double, float and int need a numeric default, string needs a string and
                // bool needs a boolean. Any other pairing raises E1016.
                case RuleConstants.RULE_ARRAYDECLARATION_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_RPAREN: // ArrayDeclaration ::= Identifier '[' ']' LParen ArrayRankList RParen End
                    {
                        string identifier = this.GetTokenText(1);
                        string strVarName = this.GetTokenText(2);
                        int nLine = this.GetTokenLineNumber(2);
                        int nPos = this.GetTokenLinePosition(2);
                        SENodeList dimlist = this.GetSENode(4) as SENodeList;
                        bool bIsIntrabarpersist = (this.GetSENode(0) is SEIntrabarpersist ? true : false);
                        SENode valueNode = this.GetSENode(7);
                        if (!this.IsValidExpression(valueNode))
                        {
                            throw new ELException("E1029", valueNode.LineNumber, valueNode.LinePosition, new object[] { this.GetInvalidExpressionOP(valueNode) });
                        }
                        ELType valueType = valueNode.Type;
                        SEVarNode varNode = null;
                        // With no keyword, the element type comes from the default value. A
                        // default whose type is NOTYPE raises E1001.
                        if (identifier == null)
                        {
                            if (valueType != ELType.NOTYPE)
                            {
                                varNode = this.CreateArray(scriptTree, strVarName, valueType, valueNode, dimlist, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                            }
                            else
                            {
                                throw new ELException("E1001", nLine, nPos);
                            }
                            return varNode;
                        }
                        if (((identifier.ToLower() == "double" || identifier.ToLower() == "float") || identifier.ToLower() == "int") && valueType == ELType.NUMERIC)
                        {
                            varNode = this.CreateArray(scriptTree, strVarName, valueType, valueNode, dimlist, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                        }
                        else if (identifier.ToLower() == "string" && valueType == ELType.STRING)
                        {
                            varNode = this.CreateArray(scriptTree, strVarName, valueType, valueNode, dimlist, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                        }
                        else if (identifier.ToLower() == "bool" && valueType == ELType.BOOL)
                        {
                            varNode = this.CreateArray(scriptTree, strVarName, valueType, valueNode, dimlist, bIsIntrabarpersist, nLine, nPos, script.Scripttype);
                        }
                        else
                        {
                            throw new ELException("E1016", nLine, nPos);
                        }
                        return varNode;
                    }

                // Rank lists are built from decimal literals. For example, [10, 5] becomes a
                // two-entry list of SENumber.
                case RuleConstants.RULE_ARRAYRANKLIST_COMMA_DECLITERAL:
                    return new SENodeList(this, this.GetSENode(0), new SENumber(this, this.GetTokenText(2)));

                case RuleConstants.RULE_ARRAYRANKLIST_DECLITERAL:
                    return new SENodeList(this, new SENumber(this, this.GetTokenText(0)));
                // An empty rank list produces an empty SENodeList, and CreateArray turns that into
                // a single dimension.
                case RuleConstants.RULE_ARRAYRANKLIST:
                    return new SENodeList(this);
                case RuleConstants.RULE_DECLTYPE_INT:
                case RuleConstants.RULE_DECLTYPE_FLOAT:
                case RuleConstants.RULE_DECLTYPE_DOUBLE:
                case RuleConstants.RULE_DECLTYPE_STRING:
                case RuleConstants.RULE_DECLTYPE_BOOL:
                    {
                        // The type keywords all produce the same SEDeclType node, and that node is
                        // built without the keyword's text.
                        return new SEDeclType(this);
                    }
                // The empty forms of the optional type and intrabarpersist rules give a null
                // child, and their parent rules treat null as "not given".
                case RuleConstants.RULE_DECLTYPE:
                    break;
                case RuleConstants.RULE_INTRABARPERSIST:
                    break;
                case RuleConstants.RULE_INTRABARPERSIST_INTRABARPERSIST:
                    {
                        return new SEIntrabarpersist(this);
                    }
                /////////////////////////////////////////////////////////////////////////////
                // Executable
                /////////////////////////////////////////////////////////////////////////////
                case RuleConstants.RULE_STATEMENTS: // StatementTemp ::= StatementList
                    // Joins the preceding statements (child 0) with the next one (child 1).
                    return new SEStatementList(this, this.GetSEStatement(0), this.GetSEStatement(1));

                case RuleConstants.RULE_EMPTYSTATEMENT_SEMI: // EmptyStatement ::= ';'
                    // A lone ';'. IsValidControlFlowStatement rejects this node as the body of
                    // once, while, repeat, for and case.
                    return new SEEmptyStatement(this);

                case RuleConstants.RULE_RETURNELEMENT_RETURN: // ReturnElement ::= return
                case RuleConstants.RULE_RETURNSTATEMENT_RETURN_SEMI: // ReturnStatemenet ::= return ';'
                    return new SEReturnStatement(this);

                case RuleConstants.RULE_BLOCK_BEGIN_END: // Block ::= begin end
                    // A begin..end block with nothing inside carries a null body.
                    return new SEBlockStatement(this, null);

                case RuleConstants.RULE_BLOCK_BEGIN_END2: // Block ::= begin Statements end
                    return new SEBlockStatement(this, this.GetSEStatement(1));

                case RuleConstants.RULE_BLOCKSEMI_BEGIN_END: // BlockSemi ::= begin end
                    return new SEBlockStatement(this, null);

                case RuleConstants.RULE_BLOCKSEMI_BEGIN_END_SEMI: // BlockSemi ::= begin Statements end ';'
                    return new SEBlockStatement(this, this.GetSEStatement(1));

                case RuleConstants.RULE_IFELEMENT_IF_THEN: // IfElement ::= if Expression then Elements
                case RuleConstants.RULE_IFSTATEMENT_IF_THEN_SEMI: // IfStatement ::= if Expression then Elements ';'
                    {

                        // The condition is child 1 and the then-branch child 3. A case or range
                        // expression used as the condition raises E1029.
                        SENode expr = this.GetSENode(1);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition, new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        return new SEIfStatement(this, expr, this.GetSENode(3), null);
                    }
                case RuleConstants.RULE_IFELEMENT_IF_THEN_ELSE: // IfElement ::= if Expression then Elements else Elements
                case RuleConstants.RULE_IFELSESTATEMENT_IF_THEN_ELSE_SEMI: // IfElseStatement ::= if Expression then Elements else Elements ';'
                    {
                        SENode expr = this.GetSENode(1);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        // The else-branch is child 5.
                        return new SEIfStatement(this, expr, this.GetSENode(3), this.GetSENode(5));
                    }
                case RuleConstants.RULE_ONCESTATEMENT_ONCE: // OnceStatement ::= once Expression Element ';'
                    {
                        SENode expr = this.GetSENode(1);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        // The body must not be an empty statement; for example, once x > 1 ;
                        // raises E1046.
                        SEStatement statement = this.GetSEStatement(2);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        return new SEOnceStatement(this, expr, statement);
                    }
                case RuleConstants.RULE_ONCESTATEMENT_ONCE2: // OnceStatement ::= once Element ';'
                    {
                        SEStatement statement = this.GetSEStatement(1);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        // Without a condition, the once statement carries a null expression.
                        return new SEOnceStatement(this, null, statement);
                    }
                case RuleConstants.RULE_SWITCHSTATEMENT_SWITCH_BEGIN_END_SEMI: // SwitchStatement ::= switch Expression begin CaseStatements end ';'
                    {
                        SENode expr = this.GetSENode(1);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        // The case statements at child 3 are already joined into an
                        // SEStatementList by the CaseStatements rule.
                        return new SESwitchStatement(this, expr, this.GetSEStatement(3));
                    }

                case RuleConstants.RULE_CASESTATEMENTS: // CaseStatements ::= CaseStatements CaseStatement
                    return new SEStatementList(this, this.GetSEStatement(0), this.GetSEStatement(1));

                case RuleConstants.RULE_CASESTATEMENT_DEFAULT_COLON: // CaseStatement ::= default ':' Element ';'
                    {
                        SEStatement statement = this.GetSEStatement(2);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        return new SECaseStatement(this, SECaseStatement.CASETYPE.isDefault, null, statement);
                    }

                case RuleConstants.RULE_CASESTATEMENT_CASE_COLON: // CaseStatement ::= case ArgumentList ':' Element ';'
                    {
                        // Case labels are not passed through IsValidExpression. This is what lets
                        // label forms such as < 5 or 1 to 10 (nodes that other rules reject)
                        // appear here.
                        SENodeList expr = new SENodeList(this, this.GetSENode(1));
                        SEStatement statement = this.GetSEStatement(3);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        return new SECaseStatement(this, SECaseStatement.CASETYPE.argu, expr, statement);
                    }

                case RuleConstants.RULE_ASSIGNMENTSTATEMENT_IDENTIFIER: //Assignment ::= "Identifier" AssignMethod "Expression"
                case RuleConstants.RULE_ASSIGNMENTSTATEMENTSEMI_IDENTIFIER_SEMI: //Assignment ::= "Identifier" AssignMethod "Expression" ";"
                    {
                        VarMap curVarMap = scriptTree.GetCurrentVarMap();
                        string variableName = this.GetTokenText(0);
                        int nLine = this.GetTokenLineNumber(0);
                        int nPos = this.GetTokenLinePosition(0);
                        // Assigning to retmsg, in any letter case, becomes a message-output call
                        // statement. The exception is a function script that is itself named
                        // retmsg, where it stays an ordinary assignment to that name.
                        if (variableName.ToLower() == "retmsg")
                        {
                            if (script.Scripttype != ScriptType.FUNCTION || script.Name.ToLower() != "retmsg")
                            {
                                SENode retMag = new SERetMsg(this, this.GetSENode(2), script);
                                return new SEFuncExpStatement(this, retMag);
                            }
                        }
                        // retsound is handled the same way as retmsg.
                        if (variableName.ToLower() == "retsound")
                        {
                            if (script.Scripttype != ScriptType.FUNCTION || script.Name.ToLower() != "retsound")
                            {
                                SENode retSound = new SERetSound(this, this.GetSENode(2), script);
                                return new SEFuncExpStatement(this, retSound);
                            }
                        }
                        IVarBase var = null;
                        // Lookup order for the target: predeclared names first (created on first
                        // use), then the current var map, then the script's return value. If all
                        // three fail, E1008 is raised.
                        var = this.HandlePreDeclaredVar(variableName, script, scriptTree);
                        if (var == null)
                        {
                            var = curVarMap.GetVar(variableName);
                        }
                        if (var == null)
                        {
                            var = this.HandleReturnValue(variableName, script, scriptTree);
                        }

                        if (var == null)
                        {
                            throw new ELException("E1008", nLine, nPos, new object[] { variableName });
                        }
                        // An indicator assigning to its own name, when no variable of that name is
                        // declared, raises E1030 at the parser's current position.
                        if (var.Name == script.Name && script.Scripttype == ScriptType.Indicator && curVarMap.GetVar(var.Name) == null)
                        {
                            throw new ELException("E1030", m_parser.LineNumber, m_parser.LinePosition,
                                new object[] { script.Name, script.Scripttype.ToCultureName() });
                        }
                        SENode assignValue = this.GetSENode(2);
                        if (!this.IsValidExpression(assignValue))
                        {
                            throw new ELException("E1029", assignValue.LineNumber, assignValue.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(assignValue) });
                        }
                        // Child 1 is the assign operator and child 2 the value. The null index
                        // list marks a scalar assignment.
                        return new SEAssignmentStatement(this, var, this.GetSENode(1), assignValue, null, script.Scripttype);
                    }
                case RuleConstants.RULE_ASSIGNMENTSTATEMENT_IDENTIFIER_LBRACKET_RBRACKET: // Assignment ::= Identifier '[' ExpressionList ']' AssignMethod Expression
                case RuleConstants.RULE_ASSIGNMENTSTATEMENTSEMI_IDENTIFIER_LBRACKET_RBRACKET_SEMI: // Assignment ::= Identifier '[' ExpressionList ']' AssignMethod Expression ';'
                    {
                        int nLine = this.GetTokenLineNumber(0);
                        int nPos = this.GetTokenLinePosition(0);
                        string variableName = this.GetTokenText(0);
                        IVarBase var = null;
                        // Element assignments do not fall back to the return value, only to
                        // predeclared names and the var map.
                        var = this.HandlePreDeclaredVar(variableName, script, scriptTree);
                        if (var == null)
                        {
                            var = this.GetCurrentVarMap(scriptTree).GetVar(variableName);
                        }

                        if (var == null)
                        {
                            throw new ELException("E1008", nLine, nPos, new object[] { variableName });
                        }
                        SENode nodeIdentifier = this.GetSENode(2);
                        // Series variables that are not arrays raise E1032, and any other
                        // non-array raises E1033. Both are placed at the index expression.
                        if (var.IsSerial && !var.IsArray)
                        {
                            throw new ELException("E1032", nodeIdentifier.LineNumber, nodeIdentifier.LinePosition);
                        }
                        if (!var.IsArray)
                        {
                            throw new ELException("E1033", nodeIdentifier.LineNumber, nodeIdentifier.LinePosition, new object[] { variableName });
                        }
                        SENode assNode = this.GetSENode(5);
                        if (!this.IsValidExpression(assNode))
                        {
                            throw new ELException("E1029", assNode.LineNumber, assNode.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(assNode) });
                        }
                        // Every index and the assigned value must be ordinary expressions, not
                        // case or range forms.
                        SENodeList expressionList = new SENodeList(this, this.GetSENode(2));
                        foreach (SENode curNode in expressionList)
                        {
                            if (!this.IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                    new object[] { this.GetInvalidExpressionOP(curNode) });
                            }
                        }
                        return new SEAssignmentStatement(this, var, this.GetSENode(4), assNode, expressionList, script.Scripttype);
                    }

                case RuleConstants.RULE_ASSIGNMETHOD_EQ: // AssignMethod ::= '='
                case RuleConstants.RULE_ASSIGNMETHOD_PLUSEQ: // AssignMethod ::= '+' '='
                case RuleConstants.RULE_ASSIGNMETHOD_MINUSEQ: // AssignMethod ::= '-' '='
                case RuleConstants.RULE_ASSIGNMETHOD_TIMESEQ: // AssignMethod ::= '*' '='
                case RuleConstants.RULE_ASSIGNMETHOD_DIVEQ: // AssignMethod ::= '/' '='
                    // The assign node keeps the text of the operator's first token.
                    return new SEAssignMethod(this, this.GetTokenText(0));

                case RuleConstants.RULE_WHILESTATEMENT_WHILE: // WhileStatement ::= while Expression do Statement
                    {
                        SENode expr = this.GetSENode(1);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        // The loop condition is child 1 and the body child 2. The body must not be
                        // an empty statement.
                        SEStatement statement = this.GetSEStatement(2);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        return new SEWhileStatement(this, expr, statement);
                    }

                case RuleConstants.RULE_REPEATSTATEMENT_REPEAT_UNTIL_SEMI: // RepeatStatement ::= repeat Element until Expression ';'
                    {
                        // In repeat..until the body comes first (child 1) and the condition after
                        // until (child 3).
                        SENode expr = this.GetSENode(3);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        SEStatement statement = this.GetSEStatement(1);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        return new SERepeatStatement(this, expr, statement);
                    }

                case RuleConstants.RULE_FORELEMENT_FOR_IDENTIFIER_EQ: //ForElement ::= for "Identifier" '=' Expression Element
                case RuleConstants.RULE_FORSTATEMENT_FOR_IDENTIFIER_EQ_SEMI: // ForStatement ::= for "Identifier" '=' Expression Element ';'
                    {
                        string identifier = this.GetTokenText(1);
                        int nLine = this.GetTokenLineNumber(1);
                        int nPos = this.GetTokenLinePosition(1);
                        IVarBase var = null;
                        // The loop variable has to exist already, either predeclared or in the var
                        // map, or E1008 is raised. The range expression at child 3 is not checked
                        // by IsValidExpression, because it is expected to be the to or downto
                        // node.
                        var = this.HandlePreDeclaredVar(identifier, script, scriptTree);
                        if (var == null)
                        {
                            var = this.GetCurrentVarMap(scriptTree).GetVar(identifier);
                        }
                        if (var == null)
                        {
                            throw new ELException("E1008", nLine, nPos, new object[] { identifier });
                        }
                        SEStatement statement = this.GetSEStatement(4);
                        if (!this.IsValidControlFlowStatement(statement))
                        {
                            throw new ELException("E1046",
                                    statement.LineNumber, statement.LinePosition);
                        }
                        return new SEForStatement(this, var, this.GetSENode(3), statement, true);
                    }
                case RuleConstants.RULE_BREAKELEMENT_BREAK: // BreakElement ::= break
                case RuleConstants.RULE_BREAKSTATEMENT_SEMI: // BreakStatement ::= break ';'
                    return new SEBreakStatement(this);

                // Produces the special to and downto node. IsValidExpression rejects this node
                // everywhere except for-loop ranges and case labels, so an assignment such as x =
                // 1 to 5 raises E1029 naming "to".
                case RuleConstants.RULE_EXPRESSION_TO: // Expression ::= Expression to Expression
                case RuleConstants.RULE_EXPRESSION_DOWNTO: // Expression ::= Expression downto Expression
                    {
                        SENode o = this.GetSENode(0);
                        if (!this.IsValidExpression(o))
                        {
                            throw new ELException("E1029", o.LineNumber, o.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(o) });
                        }
                        SENode expr = this.GetSENode(2);
                        if (!this.IsValidExpression(expr))
                        {
                            throw new ELException("E1029", expr.LineNumber, expr.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr) });
                        }
                        return new SEBinaryExpression_Case_For(this,
                            o, this.GetTokenText(1), expr);
                    }

                case RuleConstants.RULE_OREXP_OR: // OrExp ::= OrExp or XorExp
                case RuleConstants.RULE_XOREXP_XOR: // XorExp ::= XorExp xor AndExp
                case RuleConstants.RULE_ANDEXP_AND: // AndExp ::= AndExp and EqualityExp
                case RuleConstants.RULE_EQUALITYEXP_EQ: // EqualityExp ::= EqualityExp '=' CompareExp
                case RuleConstants.RULE_EQUALITYEXP_LTGT: // EqualityExp ::= EqualityExp '<' '>' CompareExp
                case RuleConstants.RULE_COMPAREEXP_LT: // CompareExp ::= CompareExp '<' AddExp
                case RuleConstants.RULE_COMPAREEXP_GT: // CompareExp ::= CompareExp '>' AddExp
                case RuleConstants.RULE_COMPAREEXP_LTEQ: // CompareExp ::= CompareExp '<' '=' AddExp
                case RuleConstants.RULE_COMPAREEXP_GTEQ: // CompareExp ::= CompareExp '>' '=' AddExp
                case RuleConstants.RULE_ADDEXP_PLUS: // AddExp ::= AddExp '+' MultiExp
                case RuleConstants.RULE_ADDEXP_MINUS: // AddExp ::= AddExp '-' MultiExp
                case RuleConstants.RULE_MULTIEXP_TIMES: // MultiExp ::= MultiExp '*' UnaryExp
                case RuleConstants.RULE_MULTIEXP_DIV: // MultiExp ::= MultiExp '/' UnaryExp
                    {
                        // Each operand is checked separately so that the error points at the
                        // offending side. Operand 0 is on the left, token 1 is the operator and
                        // child 2 is the right operand.
                        SENode o = this.GetSENode(0);
                        if (!this.IsValidExpression(o))
                        {
                            throw new ELException("E1029", o.LineNumber, o.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(o) });
                        }
                        o = this.GetSENode(2);
                        if (!this.IsValidExpression(o))
                        {
                            throw new ELException("E1029", o.LineNumber, o.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(o) });
                        }
                        return new SEBinaryExpression(this, this.GetSENode(0), this.GetTokenText(1), this.GetSENode(2));
                    }

                case RuleConstants.RULE_COMPAREEXP_CROSSESABOVE: // CompareExp ::= CompareExp Crosses Above AddExp
                case RuleConstants.RULE_COMPAREEXP_CROSSESOVER: // CompareExp ::= CompareExp Crosses Over AddExp
                    {
                        // crosses above and crosses over are rewritten as a call to
                        // CrossOver(left, right). Normal function resolution then handles it, and
                        // errors are placed at the first token after the left operand.
                        const string functionName = "CrossOver";
                        SENode expr1 = this.GetSENode(0);
                        SENode expr2 = this.GetSENode(2);
                        if (!this.IsValidExpression(expr1))
                        {
                            throw new ELException("E1029", expr1.LineNumber, expr1.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr1) });
                        }
                        if (!this.IsValidExpression(expr2))
                        {
                            throw new ELException("E1029", expr2.LineNumber, expr2.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr2) });
                        }
                        SENodeList arguments = new SENodeList(this, expr1, expr2);
                        return this.HandleFuncReference(functionName, script,
                            arguments, this.GetTokenLineNumber(1), this.GetTokenLinePosition(1));
                    }

                case RuleConstants.RULE_COMPAREEXP_CROSSESBELOW: // CompareExp ::= CompareExp Crosses Below AddExp
                case RuleConstants.RULE_COMPAREEXP_CROSSESUNDER: // CompareExp ::= CompareExp Crosses Under AddExp
                    {
                        // crosses below and crosses under are rewritten the same way, as
                        // CrossUnder(left, right).
                        const string functionName = "CrossUnder";
                        SENode expr1 = this.GetSENode(0);
                        SENode expr2 = this.GetSENode(2);
                        if (!this.IsValidExpression(expr1))
                        {
                            throw new ELException("E1029", expr1.LineNumber, expr1.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr1) });
                        }
                        if (!this.IsValidExpression(expr2))
                        {
                            throw new ELException("E1029", expr2.LineNumber, expr2.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expr2) });
                        }
                        SENodeList arguments = new SENodeList(this, expr1, expr2);
                        return this.HandleFuncReference(functionName, script,
                            arguments, this.GetTokenLineNumber(1), this.GetTokenLinePosition(1));
                    }

                case RuleConstants.RULE_UNARYEXP_MINUS: // UnaryExp ::= '-' UnaryExp
                case RuleConstants.RULE_UNARYEXP_PLUS: // UnaryExp ::= '+' UnaryExp
                case RuleConstants.RULE_UNARYEXP_NOT: // UnaryExp ::= Not UnaryExp
                    // Prefix minus, plus and not keep the operator text and the operand at child
                    // 1.
                    return new SEUnaryExpression(this, this.GetTokenText(0), this.GetSENode(1));

                case RuleConstants.RULE_UNARYEXP_LT: //UnaryExp ::= '<' CompareExp
                case RuleConstants.RULE_UNARYEXP_GT: //UnaryExp ::= '>' CompareExp
                case RuleConstants.RULE_UNARYEXP_LTEQ: //UnaryExp ::= '<' '=' CompareExp
                case RuleConstants.RULE_UNARYEXP_GTEQ: //UnaryExp ::= '>' '=' CompareExp
                case RuleConstants.RULE_UNARYEXP_LTGT: //UnaryExp ::= '<' '>' EqualityExp
                case RuleConstants.RULE_UNARYEXP_EQ: //UnaryExp ::= '='  EqualityExp
                    // Comparisons with no left side, such as < 5, build SEUnaryExpression_Case.
                    // These only pass as case labels, and IsValidExpression rejects them
                    // elsewhere.
                    return new SEUnaryExpression_Case(this, this.GetTokenText(0), this.GetSENode(1));

                case RuleConstants.RULE_FUNCTIONEXP_IDENTIFIER_LPAREN_RPAREN: // FunctionExp ::= "Identifier" '(' Arguments ')'
                    {
                        string strIdentifier = this.GetTokenText(0);
                        // All arguments are validated first. After that, special names are tested
                        // in a fixed order before general resolution, and the first match wins.
                        SENodeList arguments = new SENodeList(this, this.GetSENode(2));
                        foreach (SENode curNode in arguments)
                        {
                            if (!this.IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { this.GetInvalidExpressionOP(curNode) });
                            }
                        }

                        if (UtilityTranslate.isPlot(strIdentifier))
                        {
                            return new SEPlot(this, strIdentifier, arguments, null);
                        }
                        if (UtilityTranslate.isOutputField(strIdentifier))
                        {
                            return new SEOutputField(this, strIdentifier, arguments);
                        }
                        if (UtilityTranslate.isSetOutputName(strIdentifier))
                        {
                            return new SESetOutputName(this, strIdentifier, arguments);
                        }
                        // The names in the following checks are compared in upper case. DICT,
                        // NUMRANGE, DATERANGE and EXCHANGERANGE build option nodes for the
                        // inputkind named parameter.
                        if (strIdentifier.ToUpper() == "DICT")
                        {
                            return new SEDictNode(this, arguments);
                        }
                        if (strIdentifier.ToUpper() == "SYMBOLPRICE")
                        {
                            // SYMBOLPRICE returns its argument list itself rather than a call
                            // node.
                            return arguments;
                        }
                        if (strIdentifier.ToUpper() == "NUMRANGE")
                        {
                            return new SENumRangeNode(this, arguments);
                        }
                        if (strIdentifier.ToUpper() == "DATERANGE")
                        {
                            return new SEDateRangeNode(this, arguments);
                        }
                        if (strIdentifier.ToUpper() == "EXCHANGERANGE")
                        {
                            return new SEExchangeRangeNode(this, arguments);
                        }

                        // Any other name goes through CallFunction handling, built-ins, user
                        // functions and ranks.
                        return this.HandleFuncReference(strIdentifier, script,
                            arguments, this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));
                    }

                case RuleConstants.RULE_FUNCTIONEXPSEMI_IDENTIFIER_LBRACKET_RBRACKET_SEMI: // FunctionExp ::= "Identifier" '[' Expression ']' ';'
                    {
                        string strIdentifier = this.GetTokenText(0);
                        // Name[expr]; as a statement must hold exactly one index, or E1034 is
                        // raised. The function is resolved with no arguments and then turned into
                        // a back-reference at that index; for example, Foo[1]; refers to Foo one
                        // bar back.
                        SENodeList expressionList = new SENodeList(this, this.GetSENode(2));
                        if (expressionList.Count != 1)
                        {
                            throw new ELException("E1034", this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));
                        }
                        foreach (SENode curNode in expressionList)
                        {
                            if (!this.IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { this.GetInvalidExpressionOP(curNode) });
                            }
                        }
                        SENodeList tempNodelist = new SENodeList(this);
                        SENode tempNode = this.HandleFuncReference(strIdentifier, script,
                            tempNodelist, this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));
                        return new SEFuncExpStatement(this, tempNode.NodeToBackRef(this, expressionList[0]));
                    }

                case RuleConstants.RULE_FUNCTIONEXPSEMI_IDENTIFIER_LPAREN_RPAREN_LBRACKET_RBRACKET_SEMI: // FunctionExp ::= "Identifier" '(' Arguments ')' '[' Expression ']' ';'
                    {
                        string strIdentifier = this.GetTokenText(0);
                        // Name(args)[expr];. The bracket index is child 5 and must be a single
                        // expression. For plot and NoPlot calls it is passed on as the offset; for
                        // other calls it becomes a back-reference.
                        SENodeList expressionList = new SENodeList(this, this.GetSENode(5));
                        if (expressionList.Count != 1)
                        {
                            throw new ELException("E1034", this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));
                        }
                        foreach (SENode curNode in expressionList)
                        {
                            if (!this.IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { this.GetInvalidExpressionOP(curNode) });
                            }
                        }
                        SENodeList arguments = new SENodeList(this, this.GetSENode(2));
                        foreach (SENode curNode in arguments)
                        {
                            if (!this.IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { this.GetInvalidExpressionOP(curNode) });
                            }
                        }
                        // output plot
                        if (UtilityTranslate.isPlot(strIdentifier))
                        {
                            return new SEPlot(this, strIdentifier, arguments, expressionList[0]);
                        }
                        if (UtilityTranslate.isOutputField(strIdentifier))
                        {
                            return new SEOutputField(this, strIdentifier, arguments);
                        }
                        if (UtilityTranslate.isSetOutputName(strIdentifier))
                        {
                            return new SESetOutputName(this, strIdentifier, arguments);
                        }
                        if (strIdentifier.ToUpper().Equals("NOPLOT"))
                        {
                            return new SENoPlot(this, arguments, expressionList[0]);
                        }

                        SENode bracketNode = this.HandleFuncReference(strIdentifier, script,
                            arguments, this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));
                        return new SEFuncExpStatement(this, bracketNode.NodeToBackRef(this, expressionList[0]));
                    }

                case RuleConstants.RULE_FUNCTIONEXPSEMI_IDENTIFIER_LBRACKET_RBRACKET_LPAREN_RPAREN_SEMI: // FunctionExp ::= "Identifier" '[' Expression ']' '(' Arguments ')' ';'
                    {
                        string strIdentifier = this.GetTokenText(0);
                        // Name[expr](args);. Here the bracket expression comes first (child 2) and
                        // the arguments at child 5. Otherwise this is handled like the previous
                        // form.
                        SENode expN = this.GetSENode(2);
                        if (!this.IsValidExpression(expN))
                        {
                            throw new ELException("E1029", expN.LineNumber, expN.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(expN) });
                        }
                        SENodeList expressionList = new SENodeList(this, this.GetSENode(5));
                        foreach (SENode curNode in expressionList)
                        {
                            if (!this.IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { this.GetInvalidExpressionOP(curNode) });
                            }
                        }

                        // output plot
                        if (UtilityTranslate.isPlot(strIdentifier))
                        {
                            return new SEPlot(this, strIdentifier, expressionList, expN);
                        }
                        if (UtilityTranslate.isOutputField(strIdentifier))
                        {
                            return new SEOutputField(this, strIdentifier, expressionList);
                        }
                        if (UtilityTranslate.isSetOutputName(strIdentifier))
                        {
                            return new SESetOutputName(this, strIdentifier, expressionList);
                        }
                        if (strIdentifier.ToUpper().Equals("NOPLOT"))
                        {
                            return new SENoPlot(this, expressionList, expN);
                        }
                        SENode bracketNode = this.HandleFuncReference(strIdentifier, script,
                            expressionList, this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));
                        return new SEFuncExpStatement(this, bracketNode.NodeToBackRef(this, expN));
                    }

                case RuleConstants.RULE_VALUE_IDENTIFIER:
                    // A bare identifier in an expression is resolved by script type through
                    // HandleIdentifierReference.
                    return this.HandleIdentifierReference(this.GetTokenText(0), script,
                        scriptTree, this.GetTokenLineNumber(0), this.GetTokenLinePosition(0));

                case RuleConstants.RULE_VALUE_DEFAULT: // Value ::= Default
                    return new SEDefault(this);

                case RuleConstants.RULE_VALUE_LPAREN_RPAREN: // Value ::= '(' Expression ')'
                    {
                        // Parentheses add no node: the validated inner expression is returned as
                        // it is.
                        SENode innerExpress = this.GetSENode(1);
                        if (!this.IsValidExpression(innerExpress))
                        {
                            throw new ELException("E1029", innerExpress.LineNumber, innerExpress.LinePosition,
                                            new object[] { this.GetInvalidExpressionOP(innerExpress) });
                        }
                        return innerExpress;
                    }
                case RuleConstants.RULE_VALUE_LBRACKET_RBRACKET: // Value ::= '[' ExpressionList ']'
                    {
                        SENode node = GetSENode(1);
                        if (!IsValidExpression(node))
                        {
                            throw new ELException("E1029",
                                node.LineNumber, node.LinePosition,
                                new object[] { GetInvalidExpressionOP(node) });
                        }
                        return new SEBracketNodeList(this, node);
                    }
                // The empty argument rule yields a null child for the calls that contain it.
                case RuleConstants.RULE_ARGUMENTS4: // Arguments ::= .
                    break;
                case RuleConstants.RULE_ARGUMENTS_COMMA:
                case RuleConstants.RULE_ARGUMENTS_COMMA2:
                case RuleConstants.RULE_ARGUMENTS_COMMA3:
                    {
                        // Extends an argument list: earlier arguments at child 0, the new one at
                        // child 2.
                        SENode node = GetSENode(0);
                        SENode nodeComma = GetSENode(2);
                        return new SENodeList(this, node, nodeComma);
                    }
                case RuleConstants.RULE_NAMEDPARAMETER_IDENTIFIER_COLONEQ:
                    {
                        // name := value is wrapped in a one-element list, so that it joins
                        // argument lists like any other argument.
                        SENamedParam nodeNamedParam = new SENamedParam(this, GetTokenText(0), GetSENode(2));
                        return new SENodeList(this, nodeNamedParam);
                    }
                case RuleConstants.RULE_FUNCTIONEXPSEMI_IDENTIFIER_LPAREN_RPAREN_SEMI: // FunctionExpSemi ::= "Identifier" '(' Arguments ')' ';'
                    {
                        string strIdentifier = GetTokenText(0);
                        SENodeList arguments = new SENodeList(this, GetSENode(2));
                        foreach (SENode curNode in arguments)
                        {
                            if (!IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { GetInvalidExpressionOP(curNode) });
                            }
                        }
                        // A call used as a statement is always wrapped in SEFuncExpStatement.
                        // Plot, output-field and output-name calls are recognised before general
                        // resolution.
                        SEFuncExpStatement functionExpStatement;
                        if (UtilityTranslate.isPlot(strIdentifier))
                        {
                            functionExpStatement = new SEFuncExpStatement(this, new SEPlot(this, strIdentifier, arguments, null));
                        }
                        else if (UtilityTranslate.isOutputField(strIdentifier))
                        {
                            functionExpStatement = new SEFuncExpStatement(this, new SEOutputField(this, strIdentifier, arguments));
                        }
                        else if (UtilityTranslate.isSetOutputName(strIdentifier))
                        {
                            functionExpStatement = new SEFuncExpStatement(this, new SESetOutputName(this, strIdentifier, arguments));
                        }
                        else
                        {
                            SENode func = HandleFuncReference(strIdentifier, script, arguments,
                                GetTokenLineNumber(0), GetTokenLinePosition(0));
                            functionExpStatement = new SEFuncExpStatement(this, func);
                        }
                        return functionExpStatement;
                    }
                case RuleConstants.RULE_ELEMENT_IDENTIFIER:
                case RuleConstants.RULE_FUNCTIONEXPSEMI_IDENTIFIER_SEMI:
                    {
                        string strIdentifier = GetTokenText(0);
                        // An identifier standing alone as a statement is treated as a call with no
                        // argument list.
                        SENode func = HandleFuncReference(strIdentifier, script, null,
                            GetTokenLineNumber(0), GetTokenLinePosition(0));
                        return new SEFuncExpStatement(this, func);
                    }
                case RuleConstants.RULE_VALUE_LBRACKET_RBRACKET2:
                    {
                        SENode node = null;
                        // Value[args]. Child 0 is the already-resolved value and child 2 the
                        // bracket contents. Every entry is validated first.
                        node = GetSENode(0);
                        SENodeList arguments = new SENodeList(this, GetSENode(2));
                        foreach (SENode curNode in arguments)
                        {
                            if (!IsValidExpression(curNode))
                            {
                                throw new ELException("E1029", curNode.LineNumber, curNode.LinePosition,
                                                new object[] { GetInvalidExpressionOP(curNode) });
                            }
                        }
                        if (node is SEVarRefNode)
                        {
                            SEVarRefNode varRefNode = node as SEVarRefNode;
                            IVarBase var = varRefNode.GetVar;
                            if (var == null)
                                throw new ELException("E1008", node.LineNumber, node.LinePosition, new object[] { node.GetELCode() });
                            // Using [] on a scalar input turns that input into a series. The
                            // change is made on the matching Param (matched by exact,
                            // case-sensitive variable name) and on the variable itself.
                            if (var.IsInput && !var.IsArray)
                            {
                                script.ParamList.GetChilds<Param>().Find(
                                    (Param s) => s.varname.Equals(var.Name)).isSerial = true;
                                var.IsSerial = true;
                            }
                            // Back-referencing a non-array ref variable switches the script's
                            // ExecType to ELS, unless SetExecType is set.
                            if (var.IsRef && !var.IsArray && !SetExecType)
                            {
                                script.ExecType = ELExecType.ELS;
                            }
                            // For an array that has no indices yet, the bracket contents become
                            // its indices.
                            if (var.IsArray && varRefNode.GetListIndices == null)
                            {
                                return new SEVarRefNode(this, var, arguments);
                            }
                            else
                            {
                                if (!var.IsSerial && var.IsInput && !var.IsArray)
                                {
                                    throw new ELException("E1020", node.LineNumber, node.LinePosition);
                                }
                                // Back-referencing the script's own name (compared in upper case)
                                // marks the script as reading earlier values of its return value.
                                if (node.TokenText.ToUpper() == script.Name.ToUpper())
                                {
                                    script.IsBackRefRetVal = true;
                                }
                                return node.NodeToBackRef(this, GetSENode(2));
                            }
                        }
                        else
                        {
                            // Non-variable values, such as fields or function calls, are always
                            // turned into back-references at the bracket expression.
                            return node.NodeToBackRef(this, GetSENode(2));
                        }
                    }

                /////////////////////////////////////////////////////////////////////////////
                // Unused Rules
                /////////////////////////////////////////////////////////////////////////////
                case RuleConstants.RULE_PROGRAM:
                // Parse turns on TrimReductions, so single-symbol rules like these are passed
                // through instead of reduced. Reaching one here raises a plain Exception, which
                // Parse wraps as E1001 at the reduction's position.
                case RuleConstants.RULE_INPUTDECLARATIONLIST:
                case RuleConstants.RULE_VARDECLARATIONLIST:
                case RuleConstants.RULE_ARRAYDECLARATIONLIST:
                case RuleConstants.RULE_STATEMENTS2:
                case RuleConstants.RULE_STATEMENT:
                case RuleConstants.RULE_STATEMENT2:
                case RuleConstants.RULE_STATEMENT3:
                case RuleConstants.RULE_STATEMENT4:
                case RuleConstants.RULE_STATEMENT5:
                case RuleConstants.RULE_STATEMENT6:
                case RuleConstants.RULE_STATEMENT7:
                case RuleConstants.RULE_STATEMENT8:
                case RuleConstants.RULE_STATEMENT9:
                case RuleConstants.RULE_STATEMENT10:
                case RuleConstants.RULE_STATEMENT11:
                case RuleConstants.RULE_STATEMENT12:
                case RuleConstants.RULE_STATEMENT13:
                case RuleConstants.RULE_STATEMENT14:
                case RuleConstants.RULE_STATEMENT15:
                case RuleConstants.RULE_ELEMENT:
                case RuleConstants.RULE_ELEMENT2:
                case RuleConstants.RULE_ELEMENT3:
                case RuleConstants.RULE_ELEMENT4:
                case RuleConstants.RULE_ELEMENT5:
                case RuleConstants.RULE_ELEMENT6:
                case RuleConstants.RULE_CASESTATEMENTS2:
                case RuleConstants.RULE_EXPRESSION:
                case RuleConstants.RULE_OREXP:
                case RuleConstants.RULE_XOREXP:
                case RuleConstants.RULE_ANDEXP:
                case RuleConstants.RULE_EQUALITYEXP:
                case RuleConstants.RULE_COMPAREEXP:
                case RuleConstants.RULE_ADDEXP:
                case RuleConstants.RULE_MULTIEXP:
                case RuleConstants.RULE_UNARYEXP:
                case RuleConstants.RULE_ARGUMENTS:
                case RuleConstants.RULE_ARGUMENTS2:
                case RuleConstants.RULE_ARGUMENTS3:
                case RuleConstants.RULE_VALUE:
                case RuleConstants.RULE_VALUE2:
                    throw new Exception(string.Format("Unexpected Rule:{0}", rule));

                /////////////////////////////////////////////////////////////////////////////
                // Other Action if not catched
                /////////////////////////////////////////////////////////////////////////////
                default:
                    // Any rule index with no case here raises a plain exception, which Parse
                    // likewise wraps as E1001.
                    throw new Exception("Missing rule definition");
            }
            // Reached only by the cases that break out of the switch, which therefore give the
            // reduction a null node.
            return null;
        }

        /// <summary>
        /// Checks the type name against the dimension list. A type containing "array" with no
        /// dimensions raises E1048, and a non-array type with dimensions raises E1049. For example,
        /// numericarrayref with [n] passes.
        /// </summary>
        private void CheckArrayDim(string strInitType, SENodeList dim, int nLine, int nPos)
        {
            if (strInitType.Contains("array") && dim == null)
                throw new XQScriptParser.ELException("E1048", nLine, nPos);
            if (!strInitType.Contains("array") && dim != null)
                throw new XQScriptParser.ELException("E1049", nLine, nPos);
        }
        /// <summary>
        /// Reads the named parameter's value by its upper-cased token text and casts the value to
        /// the matching option node to take its list. SYMBOLPRICE carries no list and leaves
        /// nodeList untouched. Any other value raises E1069. The flag is set true before the
        /// switch.
        /// </summary>
        private void setInputkind(SENamedParam _namedParamNode, ref SENodeList nodeList, ref int nInputkind, ref bool bIsInputkind)
        {
            bIsInputkind = true;
            switch (_namedParamNode.Value.TokenText.ToUpper())
            {
                case "DICT":
                    SEDictNode dictNode = _namedParamNode.Value as SEDictNode;
                    nodeList = dictNode.getList();
                    nInputkind = (int)InputKind.DICT;
                    break;
                case "NUMRANGE":
                    SENumRangeNode numRangeNode = _namedParamNode.Value as SENumRangeNode;
                    nodeList = numRangeNode.getList();
                    nInputkind = (int)InputKind.NUMRANGE;
                    break;
                case "SYMBOLPRICE":
                    nInputkind = (int)InputKind.SYMBOLPRICE;
                    break;
                case "DATERANGE":
                    SEDateRangeNode dateRangeNode = _namedParamNode.Value as SEDateRangeNode;
                    nodeList = dateRangeNode.getList();
                    nInputkind = (int)InputKind.DATERANGE;
                    break;
                case "EXCHANGERANGE":
                    SEExchangeRangeNode exchangeRangeNode = _namedParamNode.Value as SEExchangeRangeNode;
                    nodeList = exchangeRangeNode.getList();
                    nInputkind = (int)InputKind.EXCHANGERANGE;
                    break;
                default:
                    throw new XQScriptParser.ELException("E1069", _namedParamNode.LineNumber, _namedParamNode.LinePosition,
                       new object[] { _namedParamNode.Value, "Dict/NumRange/Symbolprice/DateRange/Exchange" });
            }
        }

        /// <summary>
        /// Validates an inputkind option against the default value and appends one Param, built in
        /// a different shape for each kind. Error positions come from the option list when there is
        /// one, and are 0,0 otherwise. Limits start at -9999 to 9999 and the date step at 8, until
        /// the option list overrides them.
        /// </summary>
        private void SetInputkindNode(ScriptDoc _script, SENodeList _nodeList, string _sInputName, string _sVarname, SENode _initValue, string _sInitValue, ArgSubType _Subtype, bool _bQuickEdit, int _nInputkind)
        {
            double dMax = 9999d;
            double dMin = -9999d;
            int nDateStep = 8;
            int nLine = 0;
            int nPos = 0;
            if (_nodeList != null)
            {
                nLine = _nodeList.LineNumber;
                nPos = _nodeList.LinePosition;
            }
            // An inputkind input must have a default value, or E0004 is raised.
            if (_initValue == null)
            {
                throw new ELException("E0004", nLine, nPos, new object[] { "inputkind", "Default Value" });
            }
            switch (_nInputkind)
            {
                case (int)InputKind.DICT:
                    {
                        // Each Dict entry is a two-element list of key and value. The Param's key
                        // type comes from the first entry's key.
                        SENodeList pairNode = _nodeList[0] as SENodeList;
                        Param dictParam = new Param(_sInputName, _sVarname, _initValue.Type, _Subtype, _sInitValue, false, false, false, _bQuickEdit, _nInputkind, pairNode[0].Type);
                        bool bFoundDefault = false;
                        for (int i = 0; i < _nodeList.Count; i++)
                        {
                            pairNode = _nodeList[i] as SENodeList;
                            // Every value must have the default's type, or E1070 is raised. Quotes
                            // are stripped from string keys and values. Boolean values become "1"
                            // or "0", and unary values use their code text, such as -1.
                            if (pairNode[1].Type != _initValue.Type)
                            {
                                throw new ELException("E1070", nLine, nPos, new object[] { "inputkind := Dict([Key,Value])", _initValue.Type });
                            }
                            string sKey = pairNode[0].TokenText;
                            string sValue = pairNode[1].TokenText;
                            if (pairNode[1] is SEUnaryExpression)
                            {
                                sValue = pairNode[1].GetELCode();
                            }
                            if (pairNode[0] is SEString)
                            {
                                sKey = sKey.Substring(1, sKey.Length - 2);
                            }
                            if (pairNode[1] is SEString)
                            {
                                sValue = sValue.Substring(1, sValue.Length - 2);
                            }
                            else if (pairNode[1] is SEBoolean)
                            {
                                if (sValue.ToLower() == "true")
                                    sValue = "1";
                                else if (sValue.ToLower() == "false")
                                    sValue = "0";
                            }
                            // The default must equal one of the converted values under exact
                            // string comparison. For example, default 2 with Dict(["A",1],["B",2])
                            // matches "2", while a default of 3 raises E1075.
                            if (sValue == _sInitValue)
                            {
                                bFoundDefault = true;
                            }
                            dictParam.Add(new Pair(sKey, sValue));
                        }
                        if (!bFoundDefault)
                        {
                            throw new ELException("E1075", nLine, nPos, new object[] { _sVarname, 1 });
                        }
                        _script.ParamList.Add(dictParam);
                        break;
                    }
                case (int)InputKind.NUMRANGE:
                    // NumRange needs a numeric or unary default. The option list is read at
                    // indexes 0, 1 and 2 as minimum, maximum and step. For example,
                    // NumRange(1,100,1) with default 200 raises E1074.
                    if (!(_initValue is SENumber) && !(_initValue is SEUnaryExpression))
                    {
                        throw new ELException("E1037", nLine, nPos, new object[] { _sVarname, 1, ELType.NUMERIC });
                    }
                    dMin = double.Parse(_nodeList[0].GetELCode());
                    dMax = double.Parse(_nodeList[1].GetELCode());
                    if (double.Parse(_sInitValue) > dMax || double.Parse(_sInitValue) < dMin)
                    {
                        throw new ELException("E1074", nLine, nPos, new object[] { "NumRange", 1, dMin, dMax });
                    }
                    _script.ParamList.Add(new Param(_sInputName, _sVarname, _initValue.Type, _Subtype, _sInitValue, _bQuickEdit, _nInputkind, dMin, dMax, double.Parse(_nodeList[2].TokenText)));
                    break;
                case (int)InputKind.SYMBOLPRICE:
                    _script.ParamList.Add(new Param(_sInputName, _sVarname, _initValue.Type, _Subtype, _sInitValue, false, false, false, _bQuickEdit, _nInputkind));
                    break;
                case (int)InputKind.DATERANGE:
                    // DateRange needs a numeric default that UtilityTranslate.IsDate accepts and
                    // that lies between the two bounds. The optional third entry replaces the step
                    // of 8 through ConstantNameParser, and the bounds are passed on as integers.
                    if (!(_initValue is SENumber))
                    {
                        throw new ELException("E1037", nLine, nPos, new object[] { _sVarname, 1, ELType.NUMERIC });
                    }
                    dMin = double.Parse(_nodeList[0].GetELCode());
                    dMax = double.Parse(_nodeList[1].GetELCode());
                    if (!UtilityTranslate.IsDate(_sInitValue))
                    {
                        throw new ELException("E1052", nLine, nPos, new object[] { _sInputName, 1, _sInitValue });
                    }
                    if (double.Parse(_sInitValue) > dMax || double.Parse(_sInitValue) < dMin)
                    {
                        throw new ELException("E1074", nLine, nPos, new object[] { "DateRange", 1, dMin, dMax });
                    }
                    if (_nodeList.Count >= 3)
                    {
                        nDateStep = ConstantNameParser.ParseToObject<int>(_nodeList[2].TokenText);
                    }
                    _script.ParamList.Add(new Param(_sInputName, _sVarname, _initValue.Type, _Subtype, _sInitValue, _bQuickEdit, _nInputkind, (int)dMin, (int)dMax, nDateStep));
                    break;
                case (int)InputKind.EXCHANGERANGE:
                    {
                        string sExchange = string.Empty;
                        if (_nodeList.Count > 0)
                        {
                            sExchange = _nodeList[0].TokenText.Substring(1, _nodeList[0].TokenText.Length - 2);
                        }
                        _script.ParamList.Add(new Param(_sInputName, _sVarname, _initValue.Type, _Subtype, _sInitValue, _bQuickEdit, _nInputkind, sExchange));
                        break;
                    }
                default:
                    // An unrecognised kind falls back to a plain Param whose kind is 0.
                    _script.ParamList.Add(new Param(_sInputName, _sVarname, _initValue.Type, _Subtype, _sInitValue, false, false, false, _bQuickEdit, 0));
                    break;
            }
        }

        /// <summary>
        /// Accepts the node kinds that can act as a literal default: unary expression, field,
        /// constant, number, boolean or string.
        /// </summary>
        private bool CheckType(SENode node)
        {
            if (!(node is SEUnaryExpression) && !(node is SEField) && !(node is SEConstant) && !(node is SENumber) && !(node is SEBoolean) && !(node is SEString))
            {
                return false;
            }
            return true;
        }

        internal IFunctionTracker functionTracker { get; set; }
        /// <summary>
        /// Engine mode comes from the tracker on every read, so it needs functionTracker to be set.
        /// </summary>
        public EngineMode engineMode => functionTracker.Mode;

        /// <summary>
        /// Frequencies that Fin writes when PreferFreqs is empty. It starts null, and Fin
        /// dereferences it in that case.
        /// </summary>
        public List<XSFreq> UsedFreqs { get; internal set; } = null;
        /// <summary>
        /// Frequencies requested by fields. Fin moves the smallest of these to the front of
        /// UsedFreqs.
        /// </summary>
        public List<XSFreq> FieldUsedFreqs { get; internal set; } = new List<XSFreq>();
        /// <summary>
        /// When non-empty, these frequencies replace UsedFreqs entirely in Fin.
        /// </summary>
        public IEnumerable<XSFreq> PreferFreqs { get; internal set; } = Enumerable.Empty<XSFreq>();
        /// <summary>
        /// Alignment settings that Fin writes as a SetAlign extra.
        /// </summary>
        public IDictionary<AlignMode, string> UsedAlignMode { get; internal set; } = new Dictionary<AlignMode, string>();
        public IEnumerable<FieldType> FieldPriority { get; set; } = Enumerable.Empty<FieldType>();
        public ScriptDoc CurrentScript { get; protected set; } = null;
        /// <summary>
        /// Runs once after Accept. It chooses the frequency list, adds companion frequencies, sorts
        /// the plots, writes the align and analysis extras onto CurrentScript, and finally sets
        /// CurrentScript to null.
        /// </summary>
        protected void Fin()
        {
            List<XSFreq> freqs = null;
            if (PreferFreqs.Any())
            {
                // A copy is taken, so the insertions below do not change PreferFreqs.
                freqs = PreferFreqs.ToList();
            }
            else
            {
                if (FieldUsedFreqs.Any())
                {
                    // Moves the smallest field frequency to the front, or inserts it there if it
                    // was missing. For example, UsedFreqs [OneDay, OneMinute] with field minimum
                    // OneMinute becomes [OneMinute, OneDay].
                    UsedFreqs.Remove(FieldUsedFreqs.Min());
                    UsedFreqs.Insert(0, FieldUsedFreqs.Min());
                }
                // This is the same list object, so the insertions below also change UsedFreqs.
                freqs = UsedFreqs;
            }
            if (freqs.Any())
            {
                // Each base frequency pulls in a companion right after it when the companion is
                // absent: OneMinute adds TenSec, OneMonth adds ThreeMonth, and Aggregate3Day adds
                // Min3. For example, [OneMinute, OneDay] becomes [OneMinute, TenSec, OneDay].
                if (freqs.Contains(XSFreq.OneMinute) && !freqs.Contains(XSFreq.TenSec))
                    freqs.Insert(freqs.IndexOf(XSFreq.OneMinute) + 1, XSFreq.TenSec);
                if (freqs.Contains(XSFreq.OneMonth) && !freqs.Contains(XSFreq.ThreeMonth))
                    freqs.Insert(freqs.IndexOf(XSFreq.OneMonth) + 1, XSFreq.ThreeMonth);
                if (freqs.Contains(XSFreq.Aggregate3Day) && !freqs.Contains(XSFreq.Min3))
                    freqs.Insert(freqs.IndexOf(XSFreq.Aggregate3Day) + 1, XSFreq.Min3);

                var x = new BrideVo.Script.Property.Extra.script();
                // Frequencies are stored as their integer enum values joined with ';'.
                x.Query<freq>().support = string.Join(";", freqs.Select(p => ((int)p).ToString()));
                CurrentScript.Extra.Set(x);
            }

            CurrentScript.PlotList.Sort();

            // add Setalign
            if (UsedAlignMode.Any())
            {
                SetAlign x = new SetAlign();
                // Each alignment entry is written as key,value, and the entries are joined with
                // ';'.
                x.val = string.Join(";", UsedAlignMode.Select(p => $"{p.Key.ToUnderlying()},{p.Value}"));
                CurrentScript.Extra.Set(x);
            }

            // In analysis mode the script score and the JSON of the analysed fields are stored as
            // extras.
            if (AnalysisMode == true)
            {
                CurrentScript.Extra.Query<BrideVo.Script.Property.Extra.ScriptScore>().val = $"{CurrentScript.ScriptScore}";
                BrideVo.Script.Property.Extra.UsedFieldList x = new BrideVo.Script.Property.Extra.UsedFieldList();
                x.val = JsonConvert.SerializeObject(CurrentScript.AnalysisField);
                CurrentScript.Extra.Set(x);
            }
            CurrentScript = null;
        }
        /// <summary>
        /// Parse the script into tree.
        /// </summary>
        /// <param name="script">script document</param>
        /// <returns>tree structure</returns>
        public IELTree Parse(ScriptDoc script)
        {
            // The using block times the whole parse. Init runs first, and then a tree is created
            // for the script's type.
            using (new TimeMeasureLogger(System.Reflection.MethodBase.GetCurrentMethod().Name, script))
            {
                Init(script);
                ELTreeImp tree = new ELTreeImp(script.Scripttype);

                // Predeclares RetVal for the script types that have a return value. Function
                // scripts use their declared return type, and the other listed types are numeric.
                if (script.Scripttype == ScriptType.FUNCTION)
                {
                    tree.GetCurrentVarMap().CreateVar("RetVal", script.RetType, true, false, true, false, 0);
                }
                else if (script.Scripttype == ScriptType.RETMSG)
                {
                    tree.GetCurrentVarMap().CreateVar("RetVal", ELType.NUMERIC, false, false, true, false, 0);
                }
                else if (script.Scripttype == ScriptType.BACKGROUND)
                {
                    tree.GetCurrentVarMap().CreateVar("RetVal", ELType.NUMERIC, false, false, true, false, 0);
                }
                else if (script.Scripttype == ScriptType.RETSOUND)
                {
                    tree.GetCurrentVarMap().CreateVar("RetVal", ELType.NUMERIC, false, false, true, false, 0);
                }
                else if (script.Scripttype == ScriptType.AUTOTRADE)
                {
                    tree.GetCurrentVarMap().CreateVar("RetVal", ELType.NUMERIC, false, false, true, false, 0);
                }

                // Clears the sequence counter, root statement and var map left over from an
                // earlier parse.
                ResetGrammarState();

                string strEL = script.XS;

                // The script text is rewritten in place before it reaches the tokenizer.
                UnityWord.Global.transfer(ref strEL);

                m_parser = new Parser(new StringReader(strEL),
                    GrammarFactory.Grammar);
                // With trimming on, single-nonterminal reductions are skipped by the engine. This
                // is why ProcessRule treats those rules as unexpected.
                m_parser.TrimReductions = true;
                bool bProcessing = false;
                // Pumps the engine until Accept. Every other outcome either continues the loop or
                // throws.
                while (!bProcessing)
                {
                    ParseMessage response = m_parser.Parse();
                    switch (response)
                    {
                        case ParseMessage.LexicalError: // Cannot recognize token
                            throw new ELException("E0001", this.m_parser.TokenLineNumber, this.m_parser.TokenLinePosition);
                        case ParseMessage.TokenRead: // Token successfully tokenized
                            break;
                        case ParseMessage.InternalError: // INTERNAL ERROR! Something is horribly wrong
                            throw new ELException("E0002", this.m_parser.TokenLineNumber, this.m_parser.TokenLinePosition);
                        case ParseMessage.NotLoadedError: // This error occurs if the CGT was not loaded.
                            throw new ELException("E0003", this.m_parser.TokenLineNumber, this.m_parser.TokenLinePosition, new object[] { this.m_parser.TokenText });
                        case ParseMessage.SyntaxError: // SYNTAX ERROR! Token not expected
                            {
                                // Collects the expected token names in upper case for the error
                                // message. When DOWNTO is expected, the binary and crosses
                                // operators are added too.
                                List<string> expectNext = new List<string>();
                                GoldParser.Symbol[] expectSymbols = this.m_parser.GetExpectedTokens();

                                for (int i = 0; i < expectSymbols.Length; i++)
                                {
                                    expectNext.Add(expectSymbols[i].Name.ToUpper());
                                }

                                if (expectNext.Contains("DOWNTO"))
                                {
                                    expectNext.Add("OR");
                                    expectNext.Add("XOR");
                                    expectNext.Add("AND");
                                    expectNext.Add("=");
                                    expectNext.Add("<>");
                                    expectNext.Add("<");
                                    expectNext.Add(">");
                                    expectNext.Add("<=");
                                    expectNext.Add(">=");
                                    expectNext.Add("Crosses Above");
                                    expectNext.Add("Crosses Over");
                                    expectNext.Add("Crosses Below");
                                    expectNext.Add("Crosses Under");
                                    expectNext.Add("+");
                                    expectNext.Add("-");
                                    expectNext.Add("*");
                                    expectNext.Add("/");
                                }

                                if (expectNext.Contains("THEN"))
                                {
                                    expectNext.Add("THEN");
                                }

                                // Running into end of file uses E1041, with the position taken
                                // from the character index plus one rather than from the token.
                                if (this.m_parser.TokenString == "(EOF)")
                                {
                                    throw new ELException("E1041", this.m_parser.TokenString, expectNext.ToArray(), this.m_parser.TokenLineNumber, this.m_parser.CharIndex + 1);
                                }
                                else
                                {
                                    throw new ELException("E0004", this.m_parser.TokenString, expectNext.ToArray(), this.m_parser.TokenLineNumber, this.m_parser.TokenLinePosition);
                                }

                            }
                        case ParseMessage.CommentError: // COMMENT ERROR! Unexpected end of file
                            throw new ELException("E0005", this.m_parser.TokenLineNumber, this.m_parser.CharIndex + 1);
                        case ParseMessage.Reduction:
                            {
                                int idx = this.m_parser.ReductionRule.Index;
                                int nLine = 0;
                                int nPos = 0;

                                if (this.m_parser.ReductionCount > 0)
                                {
                                    nLine = this.GetTokenLineNumber(0);
                                    nPos = this.GetTokenLinePosition(0);
                                }
                                try
                                {
                                    SENode node = ProcessRule(idx, script, tree);
                                    // Storing the node on the reduction is what lets the parent
                                    // rule's GetSENode read it.
                                    this.m_parser.TokenSyntaxNode = node;
                                }
                                catch (ELException ex)
                                {
                                    if (ex.SrcLineNumber <= 0)
                                    {
                                        ex.SrcLineNumber = nLine;
                                        ex.SrcPosition = nPos;
                                    }
                                    throw;
                                }
                                catch (Exception ex)
                                {
                                    throw new ELException("E1001", nLine, nPos, ex);
                                }
                                break;
                            }
                        case ParseMessage.Accept:
                            {
                                // The final syntax node becomes the tree's root. Both input
                                // ordinals are reset so the next parse starts numbering afresh.
                                this.m_rootStmt = m_parser.TokenSyntaxNode as SEStatement;
                                tree.Root = this.m_rootStmt;
                                this.m_functionInputNo = 0;
                                m_indicatorInputNo = -1;

                                bProcessing = true;
                            }
                            break;
                    }
                }

                // Fin reads CurrentScript and the frequency state built up during this parse.
                this.Fin();

                return tree;
            }
        }
        internal VarMap GetCurrentVarMap(ELTreeImp scriptTree)
        {
            return scriptTree.GetCurrentVarMap();
        }

        #region Private
        /// <summary>
        /// Part of per-parse setup: it clears the state one Parse call could leave behind for the
        /// next.
        /// </summary>
        private void ResetGrammarState()
        {
            this.m_seqNo = 0;
            this.m_rootStmt = null;
            this.m_varmap = null;
        }

        internal int GetNextSeqNo()
        {
            // Pre-increment: the first call after a reset returns 1.
            return ++this.m_seqNo;
        }

        /// <summary>
        /// nIndex is the position of a symbol on the right-hand side of the rule being reduced. The
        /// as-cast gives null when that child is not an SENode, for example a plain token.
        /// </summary>
        internal SENode GetSENode(int nIndex)
        {
            return this.m_parser.GetReductionSyntaxNode(nIndex) as SENode;
        }

        internal SEStatement GetSEStatement(int nIndex)
        {
            // Like GetSENode, but gives null unless the child is a statement node.
            return this.m_parser.GetReductionSyntaxNode(nIndex) as XQScriptParser.Node.SEStatement;
        }

        /// <summary>
        /// Gives the source text of the right-hand-side symbol at nIndex in the current reduction.
        /// </summary>
        internal string GetTokenText(int nIndex)
        {
            return this.m_parser.GetReductionTokenText(nIndex);
        }

        internal int GetTokenLineNumber(int nIndex)
        {
            return this.m_parser.GetReductionTokenLineNumber(nIndex);
        }

        internal int GetTokenLinePosition(int nIndex)
        {
            return this.m_parser.GetReductionTokenLinePosition(nIndex);
        }

        /// <summary>
        /// Checks the name, declares a scalar variable (with the intrabarpersist flag) in the
        /// current map, and wraps it with its initial value. A null result from CreateVar raises
        /// E1001.
        /// </summary>
        private SEVarNode CreatVariable(ELTreeImp scriptTree, string strVarName, ELType type, SENode valueNode, bool bIsIntrabarpersist, int nLine, int nPos, ScriptType script_type)
        {
            VarMap curVarMap = this.GetCurrentVarMap(scriptTree);

            this.VariableCheck(curVarMap, strVarName, nLine, nPos, script_type);
            IVarBase variable = curVarMap.CreateVar(strVarName, type, false, false, true, false, 0, bIsIntrabarpersist);

            if (variable == null)
            {
                throw new ELException("E1001");
            }

            return new SEVarNode(this, variable, valueNode);
        }

        private SEVarNode CreateArray(ELTreeImp scriptTree, string strVarName, ELType type, SENode defaultValue, SENodeList dimNodelist, bool bIsIntrabarpersist, int nLine, int nPos, ScriptType script_type)
        {
            VarMap curVarMap = this.GetCurrentVarMap(scriptTree);

            this.VariableCheck(curVarMap, strVarName, nLine, nPos, script_type);
            IVarBase variable;
            // An empty rank list, written as name[](...), is declared with one dimension.
            // Otherwise the number of rank entries is used; for example, [10,5] gives 2.
            if (dimNodelist.Count == 0)
            {
                variable = curVarMap.CreateVar(strVarName, type, false, true, true, false, 1, bIsIntrabarpersist);
            }
            else
            {
                variable = curVarMap.CreateVar(strVarName, type, false, true, true, false, dimNodelist.Count, bIsIntrabarpersist);
            }
            if (variable == null)
            {
                throw new ELException("E1001");
            }

            return new SEVarNode(this, variable, defaultValue, dimNodelist);
        }

        /// <summary>
        /// Checks run in order. An invalid name raises E1005 (or E1081 from inside the name check),
        /// a name already in the map raises E1006, and a name containing '.' raises E1050.
        /// </summary>
        internal void VariableCheck(VarMap varMap, string strVarName, int nLine, int nPos, ScriptType script_type)
        {
            if (!this.IsValidVariableName(strVarName, script_type, nLine, nPos))
            {
                throw new ELException("E1005", nLine, nPos, new object[] { strVarName });
            }
            if (varMap.ContainsKey(strVarName))
            {
                throw new ELException("E1006", nLine, nPos, new object[] { strVarName });
            }
            if (strVarName.Contains("."))
            {
                throw new ELException("E1050", nLine, nPos, new object[] { strVarName });
            }
        }

        /// <summary>
        /// A name is unusable when it matches a field abbreviation for this script type and engine,
        /// a built-in function, a reserved word, a constant, a keyword, a predeclared numeric or
        /// condition name, or an unsupported word. A name that begins with a reserved prefix throws
        /// E1081 directly instead of returning false.
        /// </summary>
        private bool IsValidVariableName(string strName, ScriptType script_type, int nLine, int nPos)
        {
            if (XSFieldManager.QueryAllByAbbr(strName, script_type, engineMode).Any())
            {
                return false;
            }
            if (BIFNameParser.Global.IsDefined(strName))
            {
                return false;
            }
            if (ReservedWord.Global.IsDefined(strName))
            {
                return false;
            }
            if (ConstantNameParser.IsDefined(strName))
            {
                return false;
            }
            if (KeywordParser.Global.IsDefined(strName))
            {
                return false;
            }
            if (UtilityTranslate.isPreDeclCond(strName))
            {
                return false;
            }
            if (UtilityTranslate.isPreDeclNum(strName))
            {
                return false;
            }
            if (NotSupportWordParser.Global.IsDefined(strName))
            {
                return false;
            }
            string beginWithReservewd = string.Empty;
            if (NotSupportWordParser.Global.IsBeginWithReserve(strName, ref beginWithReservewd))
            {
                throw new ELException("E1081", nLine, nPos, new object[] { beginWithReservewd });
            }
            return true;
        }

        /// <summary>
        /// Rejects only the case and range node types. Every other node, including null, counts as
        /// valid.
        /// </summary>
        private bool IsValidExpression(SENode expr)
        {
            if ((expr is SEBinaryExpression_Case_For) || (expr is SEUnaryExpression_Case))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the operator text for the error message. It is only meaningful for the two node
        /// types that IsValidExpression rejects, and any other node raises E1001.
        /// </summary>
        private string GetInvalidExpressionOP(SENode expr)
        {
            if (expr is SEBinaryExpression_Case_For)
            {
                return (expr as SEBinaryExpression_Case_For).Operator;
            }
            if (expr is SEUnaryExpression_Case)
            {
                return (expr as SEUnaryExpression_Case).GetOP;
            }
            throw new ELException("E1001", expr.LineNumber, expr.LinePosition);
        }

        /// <summary>
        /// Function and auto-trade scripts resolve names with the function resolver, and all other
        /// script types use the general one.
        /// </summary>
        private SENode HandleIdentifierReference(string strText, ScriptDoc script, ELTreeImp scriptTree, int nLine, int nPos)
        {
            if (script.Scripttype.Is(ScriptType.FUNCTION, ScriptType.AUTOTRADE))
            {
                return HandleIdentifierReferenceFunction(strText, script, scriptTree, nLine, nPos);
            }
            return this.HandleIdentifierReference_NotFunction(strText, script, scriptTree, nLine, nPos);
        }
        /// <summary>
        /// Resolution order: field abbreviations, the var map, predeclared names, the return value,
        /// names containing "plot" (rejected with E1030), built-ins, user functions, ranks and
        /// constants. If none matches, E1031, E1054 or E1013 is raised.
        /// </summary>
        private SENode HandleIdentifierReferenceFunction(string strText, ScriptDoc script, ELTreeImp scriptTree, int nLine, int nPos)
        {

            VarMap curVarMap = scriptTree.GetCurrentVarMap();
            this.m_varmap = curVarMap;
            ScriptType stype = script.Scripttype;
            var fields = XSFieldManager.QueryAllByAbbr(strText, stype, engineMode);
            // A field valid for this script type becomes a field node. A field that exists only
            // for other script types raises E1030 naming the current type.
            if (fields.Any(f => f.ScriptTypes.Contains(stype)))
            {
                return new SEField(this, strText, stype);
            }

            if (fields.Any())
            {
                throw new ELException("E1030", nLine, nPos, new object[] { strText, stype.ToCultureName() });
            }
            IVarBase identifier = curVarMap.GetVar(strText);
            if (identifier != null)
            {
                return new SEVarRefNode(this, identifier, null);
            }
            identifier = this.HandlePreDeclaredVar(strText, script, scriptTree);
            if (identifier != null)
            {
                return new SEVarRefNode(this, identifier, null);
            }
            identifier = this.HandleReturnValue(strText, script, scriptTree);
            if (identifier != null)
            {
                return new SEVarRefNode(this, identifier, null);
            }

            if (strText.IndexOf("plot", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                throw new ELException("E1030", nLine, nPos, new object[] { strText, ScriptType.FUNCTION.ToCultureName() });
            }
            // A built-in name gets its special node when the table has one, and a generic
            // SEFunction otherwise. Only the special-node case records the name in m_sysFncList.
            if (BIFNameParser.Global.IsDefined(strText))
            {
                SENode func = this.IsFunctionNode(strText, script, new SENodeList(this), nLine, nPos);
                if (func != null)
                {
                    if (!m_sysFncList.Any(s => s.Equals(strText, StringComparison.OrdinalIgnoreCase)))
                    {
                        m_sysFncList.Add(strText);
                    }
                    return func;
                }
                else
                {
                    return (new SEFunction(this, strText, null, stype, script));
                }
            }
            else if (!m_sysFncList.Any(s => s.Equals(strText, StringComparison.OrdinalIgnoreCase)))
            {
                SENode node = this.HandleUserFuncCall(strText, script, new SENodeList(this), nLine, nPos);
                if (node != null)
                {
                    return node;
                }
            }
            if (RankNameParser.Global.Match(strText, script.Scripttype, nLine, nPos))
            {
                return new SERank(this, strText, null);
            }
            if (ConstantNameParser.ParseToValue(strText) != null)
            {
                return new SEConstant(this, strText);
            }

            if (NotSupportWordParser.Global.IsDefined(strText))
            {
                throw new ELException("E1031", nLine, nPos, new object[] { strText });
            }
            string unsupportWord = string.Empty;
            if (NotSupportWordParser.Global.IsBeginWithReserve(strText, ref unsupportWord))
            {
                throw new ELException("E1054", nLine, nPos, new object[] { unsupportWord, strText });
            }

            throw new ELException("E1013", nLine, nPos, new object[] { strText });
        }
        /// <summary>
        /// Same order as the function resolver, with three differences. Names containing "plot"
        /// become plot references in indicators. Built-ins are not recorded. The return value is
        /// checked only after ranks and constants.
        /// </summary>
        private SENode HandleIdentifierReference_NotFunction(string strText, ScriptDoc script, ELTreeImp scriptTree, int nLine, int nPos)
        {

            VarMap curVarMap = scriptTree.GetCurrentVarMap();
            this.m_varmap = curVarMap;
            ScriptType stype = script.Scripttype;
            var fields = XSFieldManager.QueryAllByAbbr(strText, stype, engineMode);
            if (fields.Any(f => f.ScriptTypes.Contains(stype)))
            {
                return new SEField(this, strText, stype);
            }

            if (fields.Any())
            {
                throw new ELException("E1030", nLine, nPos, new object[] { strText, stype.ToCultureName() });
            }
            IVarBase identifier = curVarMap.GetVar(strText);
            if (identifier != null)
            {
                return new SEVarRefNode(this, identifier, null);
            }
            identifier = this.HandlePreDeclaredVar(strText, script, scriptTree);
            if (identifier != null)
            {
                return new SEVarRefNode(this, identifier, null);
            }
            if (strText.IndexOf("plot", System.StringComparison.OrdinalIgnoreCase) != -1)
            {
                if (stype != ScriptType.Indicator)
                {
                    throw new ELException("E1030", nLine, nPos, new object[] { strText, stype.ToCultureName() });
                }

                int nId = 0;
                // The number after "plot" is the plot id. For example, Plot3 gives 3 and myPlot12
                // gives 12. When no number can be parsed, such as Plot alone, TryParse leaves the
                // id at 0.
                int.TryParse(strText.Substring(strText.ToLower().IndexOf("plot", System.StringComparison.OrdinalIgnoreCase) + 4).Trim(), out nId);
                return new SEPlotReference(this, nId);
            }
            if (BIFNameParser.Global.IsDefined(strText))
            {
                SENode func = this.IsFunctionNode(strText, script, new SENodeList(this), nLine, nPos);
                if (func != null)
                {
                    return func;
                }
                else
                {
                    return (new SEFunction(this, strText, null, stype, script));
                }
            }
            else
            {
                // User functions are always tried here, whether or not the name was seen before as
                // a built-in.
                SENode node = this.HandleUserFuncCall(strText, script, new SENodeList(this), nLine, nPos);
                if (node != null)
                {
                    return node;
                }
            }
            if (RankNameParser.Global.Match(strText, script.Scripttype, nLine, nPos))
            {
                return new SERank(this, strText, null);
            }
            if (ConstantNameParser.ParseToValue(strText) != null)
            {
                return new SEConstant(this, strText);
            }
            identifier = this.HandleReturnValue(strText, script, scriptTree);
            if (identifier != null)
            {
                return new SEVarRefNode(this, identifier, null);
            }

            if (NotSupportWordParser.Global.IsDefined(strText))
            {
                throw new ELException("E1031", nLine, nPos, new object[] { strText });
            }
            string unsupportWord = string.Empty;
            if (NotSupportWordParser.Global.IsBeginWithReserve(strText, ref unsupportWord))
            {
                throw new ELException("E1054", nLine, nPos, new object[] { unsupportWord, strText });
            }

            throw new ELException("E1013", nLine, nPos, new object[] { strText });
        }

        /// <summary>
        /// Creates a predeclared variable the first time it is referenced, as numeric or as bool
        /// according to its name. Once it exists this returns null, and callers then find it in the
        /// var map.
        /// </summary>
        private IVarBase HandlePreDeclaredVar(string strText, ScriptDoc script, ELTreeImp scriptTree)
        {
            VarMap curVarMap = scriptTree.GetCurrentVarMap();
            string scriptName = script.Name.ToLower();
            string aliasName = strText.ToLower();
            if (UtilityTranslate.isPreDeclNum(strText))
            {
                if (curVarMap.GetVar(strText) == null)
                {
                    return curVarMap.CreateVar(strText, ELType.NUMERIC, false, false, true, false, 0);
                }
            }
            else if (UtilityTranslate.isPreDeclCond(strText))
            {
                if (curVarMap.GetVar(strText) == null)
                {
                    return curVarMap.CreateVar(strText, ELType.BOOL, false, false, true, false, 0);
                }
            }
            return null;
        }

        private SENode HandleFuncReference(string strIdentifier, ScriptDoc script, SENodeList args, int nLine, int nPos)
        {
            SENode node;

            // CallFunction("Name", a, b) calls the user function Name with the remaining
            // arguments. At least one argument is required (E1036), and the first must be a string
            // literal (E1037). An unknown function raises E1013.
            if (strIdentifier.Equals("CallFunction", System.StringComparison.OrdinalIgnoreCase))
            {
                if (args.Count < 1)
                {
                    throw new ELException("E1036", nLine, nPos,
                        new object[] { "CallFunction", 1 });
                }
                if (!(args[0] is SEString))
                {
                    throw new ELException("E1037", nLine, nPos,
                        new object[] { "CallFunction", 1, ELType.STRING });
                }
                SENodeList nodeList = new SENodeList(this);
                if (args.Count > 0)
                {
                    // Copies every argument after the function name, so CallFunction("F", 1, 2)
                    // passes [1, 2].
                    for (int i = 1; i < args.Count; ++i)
                    {
                        nodeList.Add(args[i]);
                    }
                }

                string functionName = (args[0] as SEString).Value;
                node = this.HandleUserFuncCall(functionName, script, nodeList, nLine, nPos);
                if (node != null)
                {
                    return node;
                }

                throw new ELException("E1013", nLine, nPos, new object[] { functionName });
            }
            else
            {
                // Resolution order: the special-node table, built-ins, user functions (unless
                // already recorded as built-ins), and ranks. If none matches, E1031 is raised at
                // the parser's current position, or E1054 or E1013 at the call.
                node = this.IsFunctionNode(strIdentifier, script, args, nLine, nPos);
                if (node != null)
                {
                    if (!m_sysFncList.Any(s => s.Equals(strIdentifier, StringComparison.OrdinalIgnoreCase)))
                    {
                        m_sysFncList.Add(strIdentifier);
                    }
                    return node;
                }
                else if (BIFNameParser.Global.IsDefined(strIdentifier))
                {
                    if (strIdentifier.Equals("SetInputName", System.StringComparison.OrdinalIgnoreCase))
                    {
                        // SetInputName also renames a Param during parsing, before the generic
                        // call node is returned.
                        this.HandleSetInputName(script, args, nLine, nPos);
                    }
                    if (!m_sysFncList.Any(s => s.Equals(strIdentifier, StringComparison.OrdinalIgnoreCase)))
                    {
                        m_sysFncList.Add(strIdentifier);
                    }
                    return new SEFunction(this, strIdentifier, args, script.Scripttype, script);
                }
                else if (!m_sysFncList.Any(s => s.Equals(strIdentifier, StringComparison.OrdinalIgnoreCase)))
                {
                    node = this.HandleUserFuncCall(strIdentifier, script, args, nLine, nPos);
                    if (node != null)
                    {
                        return node;
                    }
                }
                if (RankNameParser.Global.Match(strIdentifier, script.Scripttype, nLine, nPos))
                {
                    return new SERank(this, strIdentifier, args);
                }
                else if (NotSupportWordParser.Global.IsDefined(strIdentifier))
                {
                    throw new ELException("E1031", this.m_parser.LineNumber, this.m_parser.LinePosition,
                        new object[] { strIdentifier });
                }
                string unsupportWord = string.Empty;
                if (NotSupportWordParser.Global.IsBeginWithReserve(strIdentifier, ref unsupportWord))
                {
                    throw new ELException("E1054", nLine, nPos, new object[] { unsupportWord, strIdentifier });
                }
                throw new ELException("E1013", nLine, nPos, new object[] { strIdentifier });
            }
        }

        /// <summary>
        /// Needs exactly two arguments, a number literal and a string literal. The number is
        /// rounded and taken as a 1-based index into ParamList. For example, SetInputName(2,
        /// "Period") with three params renames the second. An index outside 1 to count raises
        /// E1035.
        /// </summary>
        private void HandleSetInputName(ScriptDoc script, SENodeList args, int nLine, int nPos)
        {
            if (args.Count != 2)
            {
                throw new ELException("E1035", nLine, nPos, new object[] { "SetInputName", 2 });
            }
            if (!(args[0] is SENumber))
            {
                throw new ELException("E1037", nLine, nPos,
                    new object[] { "SetInputName", 1, "number" });
            }
            if (!(args[1] is SEString))
            {
                throw new ELException("E1037", nLine, nPos,
                    new object[] { "SetInputName", 2, "string" });
            }
            SENumber nNumber = args[0] as SENumber;
            SEString cString = args[1] as SEString;
            int nIdx = nNumber.GetValRoundOff - 1;
            string sName = cString.GetELCode();
            if (nIdx < 0 || nIdx >= script.ParamList.Count)
            {
                throw new ELException("E1035", this.GetTokenLineNumber(0), this.GetTokenLinePosition(0),
                    new object[] { "SetInputName", string.Format("{0} ~ {1}", 1, script.ParamList.Count) });
            }
            Param pObj = script.ParamList[nIdx] as Param;
            // The name is replaced only when it differs ignoring letter case.
            if (!pObj.name.Equals(sName, StringComparison.OrdinalIgnoreCase))
            {
                pObj.name = sName;
            }

        }
        /// <summary>
        /// Only a bare ';' is refused as the body of a control statement.
        /// </summary>
        private bool IsValidControlFlowStatement(SEStatement statement)
        {
            if (statement is SEEmptyStatement)
            {
                return false;
            }
            return true;
        }


        private SENode IsFunctionNode(string strIdentifier, ScriptDoc script, SENodeList args, int nLine, int nPos)
        {
            // Canonical name from the built-in name table, or the identifier itself when it is not
            // in that table. Several entries share one node class and tell the functions apart by
            // this name.
            string FunctionLiteral = BIFNameParser.Global.ParseToString(strIdentifier);
            if (FunctionLiteral == null)
            {
                FunctionLiteral = strIdentifier;
            }
            // Lookup is case-insensitive. Each entry is a factory, so only the node for the
            // matched name is built. A name not in the table returns null, and callers then fall
            // back to a generic function node.
            var dict = new Dictionary<string, Func<SENode>>(StringComparer.OrdinalIgnoreCase)
            {
                { "GetQuote", () => new SEGetQuote(this, args) },
                { "GetField", () => new SEGetField(this, args) },
                { "GetSymbolField", () => new SEGetSymbolField(this, args) },
                { "SetBarFreq", () => new SESetBarFreq(this, args, script) },
                { "GetFieldName", () => new SEGetFieldName(this, args)},
                { "GetFreq", () => new SEGetFreq(this, args) },
                { "File", () => new SEFile(this, args) },
                { "NoPlot", () => new SENoPlot(this, args, null) },
                { "SetAlign", () => new SESetAlign(this, args, script) },
                { "CurrentDate", () => new SECurrentDate(this, FunctionLiteral, args) },
                { "CurrentTime", () => new SECurrentTime(this, FunctionLiteral, args) },
                { "Print", () => new SEPrint(this, FunctionLiteral, args) },
                { "Text", () => new SEText(this, FunctionLiteral, args) },
                { "StrCompare", () => new SEStrCompare(this, FunctionLiteral, args) },
                { "SetTotalBar", () => new SESetTotalBar(this, FunctionLiteral, args) },

                { "SetFirstBarDate", () => new SESetFirstBarDate(this, FunctionLiteral, args) },
                { "GetInfo", () => new SEGetInfo(this, FunctionLiteral, args) },
                { "SetTBMode", () => new SESetTBMode(this, FunctionLiteral, args) },
                { "SetBarMode", () => new SESetBarMode(this, FunctionLiteral, args) },

                { "SetValueFunction", () => new SESetValueFunction(this, FunctionLiteral, args) },
                { "GetBarOffset", () => new SEGetBarOffset(this, FunctionLiteral, args) },

                { "GetSymbolInfo", () => new SEGetSymbolInfo(this, args) },
                { "GetSymbolFieldDate", () => new SEGetSymbolFieldDate(this, args) },
                { "GetFieldStartOffset", () => new SEGetFieldStartOffset(this, args) },
                { "GetSymbolFieldStartOffset", () => new SEGetSymbolFieldStartOffset(this, args)},
                { "GetFieldTotalCount", () => new SEGetFieldTotalCount(this, args)},
                { "GetSymbolFieldTotalCount", () => new SEGetSymbolFieldTotalCount(this, args)},

                { "Buy", () => new SESetPosition(this, FunctionLiteral, args) },
                { "Sell", () => new SESetPosition(this, FunctionLiteral, args) },
                { "Short", () => new SESetPosition(this, FunctionLiteral, args) },
                { "Cover", () => new SESetPosition(this, FunctionLiteral, args) },
                { "SetPosition", () => new SESetPosition(this, FunctionLiteral, args) },
                { "Position", () => new SEPosition(this, FunctionLiteral, args) },

                { "Filled", () => new SEFilled(this, FunctionLiteral, args) },
                { "FilledRecordCount", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordDate", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordTime", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordTimeMS", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordPrice", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordQty", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordBS", () => new SEFilledRecord(this, FunctionLiteral, args) },
                { "FilledRecordIsRealTime", () => new SEFilledRecord(this, FunctionLiteral, args) },

                { "Alert", () => new SEAlert(this, FunctionLiteral, args) },
                { "AddSpread", () => new SEAddSpread(this, FunctionLiteral, args) },
                { "FilledAvgPrice", () => new SEFilledAvgPrice(this, FunctionLiteral, args) },
                { "Market", () => new SEMarket(this, FunctionLiteral, args) },
                { "MaxList", () => new SEMaxMinList(this, FunctionLiteral, args) },
                { "MaxList2", () => new SEMaxMinList(this, FunctionLiteral, args) },
                { "MinList", () => new SEMaxMinList(this, FunctionLiteral, args) },
                { "MinList2", () => new SEMaxMinList(this, FunctionLiteral, args) },

                { "GetFieldTime", () => new SEGetFieldTime(this, args) },
                { "GetSymbolFieldTime", () => new SEGetSymbolFieldTime(this, args)},
                { "SetBackBar", () => new SetBackBar(this, FunctionLiteral, args) },
                { "SetBarBack", () => new SetBackBar(this, FunctionLiteral, args) },
                { "DefaultBuyPrice", () => new SEDefaultBuyPrice(this, FunctionLiteral, args) },
                { "DefaultSellPrice", () => new SEDefaultSellPrice(this, FunctionLiteral, args) },
                { "IsMarketPrice", () => new SEIsMarketPrice(this, FunctionLiteral, args) },
                { "GetBackBar", () => new SEGetBackBar(this, FunctionLiteral, args) },
                { "GetBarBack", () => new SEGetBackBar(this, FunctionLiteral, args) },
                { "SetPlotStyle", () => new SESetPlotSytle(this, FunctionLiteral, args) },
                { "RGB", () => new SERGB(this, FunctionLiteral, args) },
                { "PlaySound", () => new SEPlaySound(this, FunctionLiteral, args) },
                { "CancelAllOrders", () => new SECancelAllOrders(this, FunctionLiteral, args) },
                { "PlotLine", () => new SEPlotLine(this, FunctionLiteral, args) },
                { "PlotK", () => new SEPlotK(this, FunctionLiteral, args) },
                { "PlotFill", () => new SEPlotFill(this, FunctionLiteral, args) },
                { "EncodeTime", () => new SEEncodeTime(this, FunctionLiteral, args) },
                { "StrStartWith", () => new SEStrStartWith(this, FunctionLiteral, args) },
                { "StrEndWith", () => new SEStrEndWith(this, FunctionLiteral, args) },
                { "InStr", () => new SEInStr(this, FunctionLiteral, args) },
                { "StrTrim", () => new SEStrTrim(this, FunctionLiteral, args) },
                { "IsFirstCall", () => new SEIsFirstCall(this, FunctionLiteral, args)},
                { "GetFieldDate", () => new SEGetFieldDate(this, args) },
                { "SetTimerMode", () => new SESetTimerMode(this, FunctionLiteral, args)},
                { "GetFieldFiscalQ", () => new SEGetFieldFiscalQ(this, FunctionLiteral, args)},
                { "GetFieldFiscalY", () => new SEGetFieldFiscalY(this, FunctionLiteral, args)},
                { "GetFieldPublishDate", () => new SEGetFieldPublishDate(this, FunctionLiteral, args)},
                { "IsListedSymbol", () => new SEIsListedSymbol(this, FunctionLiteral, args)},
            };
            // The table is searched with the identifier as written, not with the canonical name.
            if (dict.TryGetValue(strIdentifier, out var result))
            {
                return result();
            }
            return null;
           
        }
        #endregion

        /// <summary>
        /// Turns on the analysis extras that Fin writes, the score and the used-field list.
        /// </summary>
        public void SetAnalysisMode(bool mode)
        {
            AnalysisMode = mode;
        }
        public bool AnalysisMode { get; set; }
        public int m_ScriptScore { get; set; } = 0;

        public bool SolveDependency { get; set; }
        /// <summary>
        /// When true, back-referencing a ref variable leaves the script's ExecType unchanged.
        /// </summary>
        public bool SetExecType { get; set; } = false;
        public uint SetTimerModeTimes { get; set; } = 0;
    }
}

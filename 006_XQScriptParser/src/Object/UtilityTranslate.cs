/*
 * Static helpers that turn script variables, function calls and expressions into C++ source text,
 * and that classify names by pattern. Member and constructor helpers combine cppName and csType
 * into declarations and SetScriptBase/Init calls. The function helpers name every call context
 * fnc_N and emit its creation, arguments, evaluation and deletion. ExprDefine writes an expr_N
 * member function through the translator. Further helpers validate date and time literals and emit
 * debugger calls.
 */
using System.Globalization;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser.Node;
using XQScriptParser.Var;
using System;
using System.Text.RegularExpressions;

namespace XQScriptParser.Object
{
    public class UtilityTranslate
    {
        /// <summary>
        /// Matches value1 to value999 with no leading zero; callers lower-case the input first, so
        /// "Value12" matches and "value0" does not.
        /// </summary>
        private static Regex m_objPreDeclaredNumPat = new Regex(@"^value[1-9][0-9]?[0-9]?$");
        private static Regex m_objPreDeclaredCondPat = new Regex(@"^condition[1-9][0-9]?[0-9]?$");
        /// <summary>
        /// Also accepts a bare "plot" with no number.
        /// </summary>
        private static Regex m_objPlotPat = new Regex(@"^plot[1-9][0-9]?[0-9]?$|^plot$");
        /// <summary>
        /// Both digits are optional, so a bare "setoutputname" matches, and so do "setoutputname0"
        /// and "setoutputname99".
        /// </summary>
        private static Regex m_objSetOutputNamePat = new Regex(@"^setoutputname[1-9]?[0-9]?$");
        private static Regex m_objOutputFieldPat = new Regex(@"^outputfield[1-9]?[0-9]?$");

        //---------------------------------------------------------------
        public static string cppName(IVarBase var)
        {
            // Every generated member name is the script name with a leading underscore, for
            // example count becomes _count; other helpers rely on this form.
            return "_" + var.Name;
        }

        //---------------------------------------------------------------
        private static string csType(IVarBase var)
        {
            string ret;

            string exp = string.Empty;
            // Only Numeric, TrueFalse and String are translatable; any other type throws.
            switch (var.BaseType)
            {
                case ELType.Numeric:
                    ret = "Numeric";
                    break;
                case ELType.TrueFalse:
                    ret = "Bool";
                    break;
                case ELType.String:
                    ret = "String";
                    break;
                default:
                    throw new System.Exception("csType:typeTranslate: var isn't a ELType");
            }
            if (var.IsArray)
            {
                exp = "Array";
            }

            string serial;
            if (var.IsSerial)
            {
                serial = "Series";
            }
            else
            {
                serial = "Simple";
            }
            // The wrapper type name is assembled from its parts, for example a series Numeric
            // array gives "NumericArraySeriesVar" and a simple TrueFalse gives "BoolSimpleVar".
            return ret + exp + serial + "Var";
        }
        /// <summary>
        /// Maps a script type to the C++ value type used in generated signatures: double, bool or
        /// std::string.
        /// </summary>
        public static string ELTypeToCSType(ELType type)
        {
            switch (type)
            {
                case ELType.Numeric:
                    return "double";
                case ELType.TrueFalse:
                    return "bool";
                case ELType.String:
                    return "std::string";
                default:
                    throw new System.Exception("ELTypeTranslate: not a ELType");
            }
        }

        //---------------------------------------------------------------
        public static bool isPreDeclNum(string strVar)
        {
            return m_objPreDeclaredNumPat.IsMatch(strVar.ToLower());
        }
        public static bool isPreDeclCond(string strVar)
        {
            return m_objPreDeclaredCondPat.IsMatch(strVar.ToLower());
        }
        public static bool isPlot(string strVar)
        {
            return m_objPlotPat.IsMatch(strVar.ToLower());
        }
        public static bool isSetOutputName(string strVar)
        {
            return m_objSetOutputNamePat.IsMatch(strVar.ToLower());
        }
        public static bool isOutputField(string strVar)
        {
            return m_objOutputFieldPat.IsMatch(strVar.ToLower());
        }

        //---------------------------------------------------------------
        public static string cppConstructor(IVarBase var, SENodeList arrayIndices)
        {
            if (var.IsArray && arrayIndices != null)
            {
                // The count is taken from the whole list, but null entries add no value. For
                // example, _x with indices 5 and 3 gives "_x.SetScriptBase(this, 2, 5, 3);".
                var outputScript = cppName(var) + ".SetScriptBase(this, " + arrayIndices.Count.ToString();
                foreach (var item in arrayIndices)
                {
                    if (item != null)
                    {
                        outputScript = outputScript + ", " + item.NodeTranslate(null, false);
                    }
                }
                outputScript += ");";
                return outputScript;
            }
            else if (var.IsArray && arrayIndices == null)
            {
                // An array with no index list is passed a count of 0.
                return $"{cppName(var)}.SetScriptBase(this, 0);";
            }
            else
            {
                return $"{cppName(var)}.SetScriptBase(this);";

            }
        }
        public static string cppVarIntrabarpersist(IVarBase var)
        {
            if (var.IsIntrabarpersist)
                return $"{cppName(var)}.EnableIntrabarpersist();";
            return "";
        }
        public static string cppEvalBar(IVarBase var, SENode defaultVal, IELTranslator translator = null)
        {
            if (defaultVal == null)
            {
                // Only pre-declared value and condition names may omit a default, getting Init(0)
                // and Init(false); any other variable without a default throws.
                if (isPreDeclNum(var.Name))
                {
                    return cppName(var) + ".Init(0);";
                }
                else if (isPreDeclCond(var.Name))
                {
                    return cppName(var) + ".Init(false);";
                }
                else
                {
                    throw new Exception("Translate EvalInit: have no default value");
                }
            }
			return $"{cppName(var)}.Init({defaultVal.NodeTranslate(translator,false)});";
		}
        //---------------------------------------------------------------
        public static string hMember(IVarBase var)
        {
            return $"{csType(var)} {cppName(var)};";
        }

        //---------------------------------------------------------------
        public static string cppFuncName(int nFuncIdx)
        {
            return @"fnc_" + nFuncIdx;
        }
        private static string GetFuncDecl(ELType rettype, IELTranslator translator)
        {
            switch (rettype)
            {
                case ELType.Numeric:
                    return @"FncCallCtx<double, " + translator.ClassName + ">";
                case ELType.TrueFalse:
                    return @"FncCallCtx<bool, " + translator.ClassName + ">";
                case ELType.String:
                    return @"FncCallCtx<std::string, " + translator.ClassName + ">";
                default:
                    throw new System.Exception(@"GetFuncRetType: func return type error!");
            }
        }
        public static string cppFuncConstructor(ScriptDoc fnc, int nFuncIndex, IELTranslator translator)
        {
            string presetName = null;
            // presetName stays null when the function is not a preset, which interpolates as
            // empty; a preset with no resolved ID also becomes "".
            if (translator.Config.Preset.IsPreset(fnc.UserID))
            {
                presetName = translator.Config.Preset.ParseToID(fnc.UserID)?? "";
            }
            // For example, index 3 with a series Numeric return type gives: fnc_3 = new
            // FncCallCtx<double, ClassName>(this, true, "", "id");
            return $@"{cppFuncName(nFuncIndex)} = new {GetFuncDecl(fnc.RetType, translator)}(this, {fnc.IsSeries.ToString().ToLower()}, ""{presetName}"", ""{fnc.ID}"");";
        }
        public static string cppFuncDelete(int nFuncIndex)
        {
            // The emitted text puts a carriage return and a tab between the null check and the
            // delete.
            return $"if({cppFuncName(nFuncIndex)}) \r\t delete {cppFuncName(nFuncIndex)};";
        }
        public static string cppFuncSetArgumentCount(int nFuncIndex, int nArguCount)
        {
            return $@"{cppFuncName(nFuncIndex)}->SetArgumentCount({nArguCount});";
        }
        public static string cppFuncSetArgument(int nFuncIndex, int nArguIndex, SENode node, IELTranslator translator)
        {
            return $@"{cppFuncName(nFuncIndex)}->SetArgument({nArguIndex}, {node.NodeTranslate(translator, false)});";
        }
        public static string cppFuncArgInit(int nFuncIndex)
        {
            return $@"{cppFuncName(nFuncIndex)}->ArgInit();";
        }
        public static string cppFuncEvalInit(int nFuncIndex)
        {
            return $@"{cppFuncName(nFuncIndex)}->EvalInit();";
        }
        public static string cppFuncMember(ScriptDoc fnc, int nFuncIndex, IELTranslator translator)
        {
            return $@"{GetFuncDecl(fnc.RetType, translator)}* {cppFuncName(nFuncIndex)};";
        }
        public static string cppFuncEvalBar(int nFuncIndex, int bb)
        {
            return $@"{cppFuncName(nFuncIndex)}->Get({bb})";
        }
        public static string cppFuncEvalBar(int nFuncIndex, SENode bb, IELTranslator translator)
        {
            // A numeric literal offset is emitted as its rounded value, and a bar-offset node is
            // emitted as translated.
            if (bb is SENumber)
            {
                var bbNum = bb as SENumber;
                return $@"{cppFuncName(nFuncIndex)}->Get({bbNum.GetValRoundOff})";
            }
            else if (bb is SEBBOffset)
            {
                return $@"{cppFuncName(nFuncIndex)}->Get({bb.NodeTranslate(null, false)})";
            }
            else
            {
                // Any other expression is wrapped in INT(...) so the generated Get call receives
                // an integer offset.
                return $@"{cppFuncName(nFuncIndex)}->Get(INT({bb.NodeTranslate(translator, false)}))";
            }
        }

        public static int ExprDefine(IELTranslator translator, SENode expr)
        {
            // The index comes from the translator and names both the definition and the
            // declaration, so it must be the same value for both.
            var idx = translator.GetCurrentExpressionIndex(true);
            var strDefine = $@"{ELTypeToCSType(expr.Type)} {translator.ClassName}::expr_{idx}(int {SEBBOffset.GetBB})";
            var strContent = $"\treturn {expr.NodeTranslate(translator, false)};";

            // These four statements must be added in this order to form the function header and
            // body in the C++ member function output.
            translator.AddCPPMemberFunctionStatement(strDefine);
            translator.AddCPPMemberFunctionStatement("{");
            translator.AddCPPMemberFunctionStatement(strContent);
            translator.AddCPPMemberFunctionStatement("}");

            var declCPP = $@"{ELTypeToCSType(expr.Type)} expr_{idx}(int {SEBBOffset.GetBB});";
            translator.AddHMemberFunctionStatement(declCPP);

            // The caller uses the returned index to refer to expr_N in later generated code.
            return idx;
        }
        //---------------------------------------------------------------
        public static string ELTypeToString(ELType type)
        {
            // Gives the type suffix used in generated names, such as DBL for Numeric.
            switch (type)
            {
                case ELType.Numeric:
                    {
                        return @"DBL";
                    }
                case ELType.TrueFalse:
                    {
                        return @"BOOL";
                    }
                case ELType.String:
                    {
                        return @"STR";
                    }
                default:
                    {
                        throw new System.Exception(@"GetFuncArguType: Function Argument Type isn't ELType");
                    }
            }
        }

        /**	是否日期：
			格式（YYYYMMDD）
			起始日期（ 1970年1月1日）
		*/
        public static bool IsDate(string sDate)
        {
            DateTime Date;
            // Requires exactly eight digits in yyyyMMdd form under the invariant culture. A
            // seven-digit string or a month of 13 fails, and dates before the lower bound are
            // rejected below.
            if (!DateTime.TryParseExact(sDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out Date))
            {
                return false;
            }

            if (Date < new DateTime(1970, 1, 1))
            {
                return false;
            }

            return true;
        }

        /**	是否时间：
			格式（HHMMSS）
			起始日期（ 1970年1月1日）
		*/
        public static bool IsTime(string sTime)
        {
            DateTime Time;
            // Requires a 24-hour HHmmss string, so "093000" passes and "250000" or "9300" fails.
            if (!DateTime.TryParseExact(sTime, "HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out Time))
            {
                return false;
            }

            if (Time < new DateTime(1970, 1, 1))
            {
                return false;
            }

            return true;
        }

        //--------------------------------------------------------------------------------------------------
        //Debugger相关
        //--------------------------------------------------------------------------------------------------
        public static string cppDebugAddVar(string strVarName, string strIsSeries, string strVarValue, ELType type)
        {
            // The name is quoted in the output; strIsSeries and strVarValue are inserted as-is, so
            // they must already be valid C++ expressions.
            switch (type)
            {
                case ELType.Numeric:
                    return $"m_extSvcDebugger->AddVariable_DBL(\"{strVarName}\", {strIsSeries}, {strVarValue});";
                case ELType.TrueFalse:
                    return $"m_extSvcDebugger->AddVariable_BOOL(\"{strVarName}\", {strIsSeries}, {strVarValue});";
                case ELType.String:
                    return $"m_extSvcDebugger->AddVariable_STR(\"{strVarName}\", {strIsSeries}, {strVarValue});";
                default:
                    break;
            }
            // Any type other than the three handled returns an empty string rather than throwing.
            return "";
        }
        public static string cppDebugDumpVar(string strVarName, string strIsSeries, string strVarValue, ELType type)
        {
            switch (type)
            {
                case ELType.Numeric:
                    // The text is built by concatenation and then passed to string.Format as the
                    // format string, so braces in the name or value would be read as placeholders.
                    return string.Format(@"m_extSvcDebugger->DumpVariable_DBL(""" + strVarName + @""", " + strIsSeries + ", " + strVarValue + ");");
                case ELType.TrueFalse:
                    return string.Format(@"m_extSvcDebugger->DumpVariable_BOOL(""" + strVarName + @""", " + strIsSeries + ", " + strVarValue + ");");
                case ELType.String:
                    return string.Format(@"m_extSvcDebugger->DumpVariable_STR(""" + strVarName + @""", " + strIsSeries + ", " + strVarValue + ");");
                default:
                    break;
            }
            return "";
        }
    }
}

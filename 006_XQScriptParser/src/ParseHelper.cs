/*
 * Drives the parsing of a script document: ParseScript builds a parser from the function tracker
 * and config, applies the analysis mode and field priority, parses, then copies plot styles onto
 * the script's plots. Static helpers run a standalone syntax check and convert between input
 * parameters and variable descriptions.
 */
using System.Linq;
using System.Reflection;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Plot;
using XQScriptParser.Object;
using XQScriptParser.Var;

namespace XQScriptParser
{
    /// <summary>
    /// Script 解析 helper
    /// </summary>
    public class ParseHelper
    {
        #region public Member

        /// <summary>
        /// 是否為分析模式
        /// </summary>
        public bool m_AnalysisMode { get; protected set; }
        #endregion

        private GlobalConfig m_config;

        public ParseHelper(GlobalConfig config)
        {
            this.m_config = config;
        }

        /// <summary>
        /// 解析Script. Translate Script
        /// </summary>
        public IELTree ParseScript(ScriptDoc script, IFunctionTracker func_map)
        {
            ELParserImp parser = null;
            Plots scriptPlots = null;

            using (new BrideVo.Util.Utils.TimeMeasureLogger(new object[] { "Init parser", script }))
            {
                parser = new ELParserImp(func_map, m_config);
                scriptPlots = new Plots(script.PlotList);
                var arg = new Arg(script.ParamList);
             
                // The analysis mode is read here, so SetAnalysisMode must be called before
                // ParseScript for it to affect this parse.
                parser.SetAnalysisMode(this.m_AnalysisMode);
            }

            // Field priority depends on both the script type and the tracker's mode, and is set
            // after the parser is built but before Parse.
            parser.FieldPriority = XSFieldExtension.GetFieldPriority((ScriptType)script.Scripttype, func_map.Mode);
            var result = parser.Parse(script);

            using (new BrideVo.Util.Utils.TimeMeasureLogger(new object[] { "Update plot list", script }))
            {
                // Each plot in the script's list takes the style of the first plot with the same
                // number in the Plots built before parsing; a plot with no such match keeps its
                // own style.
                foreach (var plot in script.PlotList.GetPlotCollection())
                {
                    var testPlot = scriptPlots.GetPlotCollection().Where(w => w.number == plot.number).FirstOrDefault();
                    if (testPlot != null)
                    {
                        // major 如果已經有定義 PP ，就直接拿來用
                        plot.CopyStyle(testPlot);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 對指令局部檢查 syntax
        /// </summary>
        /// <param name="script"></param>
        public static void SyntaxParse(ScriptDoc script)
        {
            using (new BrideVo.Util.Utils.TimeMeasureLogger(new object[] { MethodBase.GetCurrentMethod().Name, script }))
            {
                SyntaxParser.SyntaxCheck(script.XS);
            }
        }

        /// <summary>
        /// convent InputParamtoIVarBase
        /// </summary>
        public static IVarBase InputParamToIVarBase(Param param)
        {
            // A parameter becomes a non-input variable with array length 0 and no intrabar
            // persistence, keeping its name, type and serial, array and reference flags.
            return new VarBase(param.name, param.type, param.isSerial, param.isArray, param.isRef, false, 0, false);
        }

        /// <summary>
        /// convent IVarBaseto InputParamtoParam
        /// </summary>
        public static Param IVarBaseToInputParam(IVarBase var)
        {
            // The variable name fills both name arguments, with sub-type 0 and an empty string;
            // the pre-exec-const flag is carried over.
            return new Param(var.Name, var.Name, var.BaseType, (ArgSubType)0, "", var.IsSerial, var.IsArray, var.IsRef, var.IsPreExecConst);
        }

        public void SetAnalysisMode(bool mode)
        {
            m_AnalysisMode = mode;
        }
    }
}

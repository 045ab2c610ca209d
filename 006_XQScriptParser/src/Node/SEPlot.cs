/*
 * Parse-tree statement for plot(n, value, title, ...) and plotN(value, title, ...) calls in
 * indicator scripts. The constructor validates the call and derives the plot number. It then
 * splits positional from named arguments into an ArgIndex and swaps named-parameter nodes for
 * their values. HandlePlotList builds a Plot descriptor and registers it with the script.
 * NodeTranslate emits C++ text: one-time plot-service and PlotLine setup per plot number, then
 * per-bar statements for point, color and optional formats.
 */
#nullable disable warnings
using XQScriptParser.Object;
using XQScriptParser.Var;
using BrideVo.Common;
using BrideVo;
using BrideVo.Script;
using BrideVo.Script.Property.Plot;
using System;
using System.Linq;


namespace XQScriptParser.Node
{
    internal class SEPlot : SEStatement
    {
        private SENode m_nodeIndex;
        private string m_strFuncName;
        /// <summary>
        /// Plot number, 1 to 999 once validated.
        /// </summary>
        private int m_nNum;
        /// <summary>
        /// Number of leading positional arguments: the index of the first named parameter, or the
        /// full count when none exist.
        /// </summary>
        private int m_nPositionArgCount;
        private Plot m_plot;
        private string m_strPlotNum;
        /// <summary>
        /// True for the plotN form, where the number is part of the name; false for plot(n, value),
        /// where it is the first argument.
        /// </summary>
        private bool IsPlotN;
        /// <summary>
        /// Argument positions resolved in the constructor and shared with clones.
        /// </summary>
        private ArgIndex m_ArgIndex;

        public SEPlot(ELParserImp Parser, string strFuncName, SENodeList args, SENode offset)
            : base(Parser, args)
        {

            // Only indicator scripts may plot.
            if ((ScriptType)Parser.CurrentScript.Scripttype != ScriptType.Indicator)
                throw new ELException("E1030", LineNumber, LinePosition, "plot", ((ScriptType)Parser.CurrentScript.Scripttype).ToCultureName());

            // At least one argument is required before args[0] is inspected.
            if (args.Count < 1)
                throw new ELException("E1038", Parser.GetTokenLineNumber(0), Parser.GetTokenLinePosition(0));

            Type = ELType.Number;
            m_nodeIndex = null;
            m_strFuncName = strFuncName.Trim();

            // The first argument is the plotted value for plotN and the plot number for plot;
            // either way it must be numeric or bool.
            if (args[0].Type != ELType.Number && args[0].Type != ELType.Bool)
            {
                throw new ELException("E1004", args[0].LineNumber, args[0].LinePosition, strFuncName, args[0].GetELCode());
            }

            if (args[0] is SEVarRefNode)
            {
                SEVarRefNode ex = args[0] as SEVarRefNode;

                // An array variable used without an index cannot be plotted.
                if (ex.GetVar.IsArray && ex.GetListIndices == null)
                    throw new ELException("E1004", args[0].LineNumber, args[0].LinePosition, strFuncName, args[0].TokenText);
            }

            // The name match ignores case. For plot, the number's source text is appended to the
            // name, so plot(3, x) is handled as "plot3" for title and color lookups.
            if (m_strFuncName.ToUpper().Equals("PLOT"))
            {
                IsPlotN = false;
                m_strPlotNum = args[0].GetELCode();
                m_strFuncName += m_strPlotNum;

                // plot(n, value) needs the value argument as well as the number.
                if (args.Count < 2)
                    throw new ELException("E1038", Parser.GetTokenLineNumber(0), Parser.GetTokenLinePosition(0));

                // For plot the plotted value is the second argument and gets the same
                // numeric-or-bool check.
                if (args[1].Type != ELType.Number && args[1].Type != ELType.Bool)
                {
                    throw new ELException("E1004", args[1].LineNumber, args[1].LinePosition, strFuncName, args[1].GetELCode());
                }
            }
            else
            {
                IsPlotN = true;
                // The number is the text after "plot", found case-insensitively: "Plot12" gives
                // "12".
                m_strPlotNum = m_strFuncName.Substring(m_strFuncName.ToLower().IndexOf("plot") + 4).Trim();
            }

            // Text that does not parse as an integer, such as an expression passed as plot's
            // number, leaves m_nNum at 0, which the range check then rejects.
            int.TryParse(m_strPlotNum, out m_nNum);

            // Valid plot numbers run from 1 to 999; 0 and 1000 both fail.
            if (m_nNum <= 0 || m_nNum >= 1000)
            {
                throw new ELException("E1074", args[0].LineNumber, args[0].LinePosition, strFuncName, 1, 1, 999);
            }

            // A plot statement cannot take a bars-back offset.
            if (offset != null)
            {
                throw new ELException("E1077", offset.LineNumber, offset.LinePosition, NodeName);
            }

            // named parameter handling
            m_ArgIndex = new ArgIndex();

            // plot(n, value, title) allows three positional arguments; plotN(value, title) allows
            // two, since the number is in the name.
            if (IsPlotN == false)
            {
                m_ArgIndex.MaxPositionalCount = 3;
            }
            else
            {
                m_ArgIndex.MaxPositionalCount = 2;
            }

            // Must run after MaxPositionalCount is set, because the scan uses it to reject extra
            // positional arguments.
            int nNamedParamStart = GetNamedParamStartIndex(args);

            // Example: plot1(x, "A", shift) with shift named gives a named start of 2, so the
            // positional count is 2 and a title exists.
            m_nPositionArgCount = nNamedParamStart != -1 ? nNamedParamStart : args.Count;


            // show title handling
            if (IsPlotN == false)
            {
                // plot(0, 0, title);
                if (m_nPositionArgCount > 2)
                {
                    // Title is the third positional argument for plot.
                    m_ArgIndex.Title = 2;
                }
                else
                {
                    m_ArgIndex.Title = -1;
                }
            }
            else
            {
                // plot0(0, title);
                if (m_nPositionArgCount > 1)
                {
                    // Title is the second positional argument for plotN.
                    m_ArgIndex.Title = 1;
                }
                else
                {
                    m_ArgIndex.Title = -1;
                }
            }

            // A positional title must be a string literal.
            if (m_ArgIndex.Title != -1 && !(Arguments[m_ArgIndex.Title] is SEString))
            {
                throw new ELException("E1004", args[m_ArgIndex.Title].LineNumber, args[m_ArgIndex.Title].LinePosition, strFuncName, args[m_ArgIndex.Title].GetELCode());
            }


            if (nNamedParamStart != -1)
            {
                for (int i = nNamedParamStart; i < args.Count; i++)
                {
                    SENamedParam p = args[i] as SENamedParam;

                    // Names match case-insensitively. An unknown name is an error that reports its
                    // one-based position, and a repeated name keeps its last index.
                    switch (p.Name.ToLower())
                    {
                        case "checkbox":
                            m_ArgIndex.CheckBox = i;
                            break;
                        case "axis":
                            m_ArgIndex.Axis = i;
                            break;
                        case "scalelabel":
                            m_ArgIndex.ScaleLabel = i;
                            break;
                        case "scaledecimal":
                            m_ArgIndex.ScaleDecimal = i;
                            break;
                        case "shift":
                            m_ArgIndex.Shift = i;
                            break;
                        default:
                            throw new ELException("E1059", LineNumber, LinePosition, strFuncName, i + 1, p.Name);
                    }

                    // Both lists get the bare value, so later lookups by index see the value node
                    // rather than the named wrapper.
                    args[i] = p.Value;
                    Arguments[i] = p.Value;
                }
            }


            // Runs last, once every index is known and the named wrappers are gone.
            HandlePlotList(Parser.CurrentScript);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        public SEPlot(SEPlot plot)
            : base(plot)
        {
            m_nodeIndex = plot.m_nodeIndex;
            m_strFuncName = plot.m_strFuncName;
            // The Plot and ArgIndex instances are shared with the source, not copied.
            m_plot = plot.m_plot;
            m_nNum = plot.m_nNum;
            m_nPositionArgCount = plot.m_nPositionArgCount;
            m_strPlotNum = plot.m_strPlotNum;
            IsPlotN = plot.IsPlotN;
            m_ArgIndex = plot.m_ArgIndex;
        }

        /// <summary>
        /// Returns the index of the first named parameter, or -1 when there is none. For plot
        /// (limit 3), (1, x, "T", y) fails with E1052 because y is a fourth positional argument.
        /// (1, named, x) fails with E1061 because a positional argument follows a named one.
        /// </summary>
        public int GetNamedParamStartIndex(SENodeList args)
        {
            int nIdx = -1;
            bool bFirst = false;

            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (bFirst == false)
                    {
                        nIdx = i;
                        bFirst = true;
                    }
                }
                else
                {
                    if (i >= m_ArgIndex.MaxPositionalCount)
                    {
                        throw new ELException("E1052", LineNumber, LinePosition, m_strFuncName, i + 1, args[i].Type);
                    }

                    if (bFirst == true)
                    {
                        throw new ELException("E1061", LineNumber, LinePosition);
                    }
                }
            }


            return nIdx;
        }

        /// <summary>
        /// Collects display settings from the resolved argument positions, falling back to defaults
        /// for options not given. Builds a Plot, checks it against any earlier plot with the same
        /// number, then stores it in the script's plot list.
        /// </summary>
        protected void HandlePlotList(ScriptDoc script)
        {
            string strTitle = string.Empty;
            int nNum = m_nNum;
            int nType = 0;
            int nColor = 0;
            int nDrawColor = 0;
            int nLineType = 0;
            int nCheckBox = -1;
            int nWidth = 0;
            int nAxis = 0;
            int nScaleLabel = 0;
            int nScaleDecimal = 0;
            string strDecimal = string.Empty;
            // Type, line type and width stay 0, and the check box stays -1 unless given.
            string strPriority = "-1,-1";


            if (m_ArgIndex.Title == -1)
            {
                // Without a title, the name, for example "plot3" or "plot5", serves as the title.
                strTitle = m_strFuncName;
            }
            else
            {
                if (!(Arguments[m_ArgIndex.Title] is SEString))
                {
                    throw new ELException(
                    "E1037", Arguments[m_ArgIndex.Title].LineNumber, Arguments[m_ArgIndex.Title].LinePosition
                    , m_strFuncName, m_ArgIndex.Title + 1, "string");
                }

                strTitle = Arguments[m_ArgIndex.Title].GetELCode();
            }

            // Both color settings come from the name's color lookup.
            nColor = PlotColorParser.Global.GetColor(m_strFuncName);
            nDrawColor = PlotColorParser.Global.GetColor(m_strFuncName);
            strDecimal = "-1,-1";

            if (m_ArgIndex.CheckBox != -1)
            {
                // The check box value must be a number literal or a unary expression that reports
                // itself as literal.
                if (!(Arguments[m_ArgIndex.CheckBox] is SENumber) && !(Arguments[m_ArgIndex.CheckBox] is SEUnaryExpression))
                {
                    throw new ELException(
                    "E1037", Arguments[m_ArgIndex.CheckBox].LineNumber, Arguments[m_ArgIndex.CheckBox].LinePosition
                    , m_strFuncName, m_ArgIndex.CheckBox + 1, "numeric");
                }

                if (Arguments[m_ArgIndex.CheckBox] is SEUnaryExpression)
                {
                    if (!((SEUnaryExpression)Arguments[m_ArgIndex.CheckBox]).IsLiteral)
                    {
                        throw new ELException("E1037",
                         Arguments[m_ArgIndex.CheckBox].LineNumber, Arguments[m_ArgIndex.CheckBox].LinePosition
                         , m_strFuncName, m_ArgIndex.CheckBox + 1, "numeric");
                    }

                    // Convert.ToInt16 throws if the value does not fit a 16-bit integer.
                    nCheckBox = Convert.ToInt16(((SEUnaryExpression)Arguments[m_ArgIndex.CheckBox]).LiteralValue);
                }
                else
                {

                    nCheckBox = Convert.ToInt16(Arguments[m_ArgIndex.CheckBox].TokenText);
                }
            }
            if (m_ArgIndex.Axis != -1)
            {
                if (!(Arguments[m_ArgIndex.Axis] is SENumber))
                {
                    throw new ELException(
                    "E1037", Arguments[m_ArgIndex.Axis].LineNumber, Arguments[m_ArgIndex.Axis].LinePosition
                    , m_strFuncName, m_ArgIndex.Axis + 1, "numeric");
                }

                // Axis numbers are given one-based and stored zero-based: 2 becomes 1, and 0 stays
                // 0. A negative or non-integer token makes Convert.ToUInt16 throw.
                ushort axis = Convert.ToUInt16(Arguments[m_ArgIndex.Axis].TokenText);

                if (axis > 0)
                    axis -= 1;


                nAxis = axis;
            }

            if (m_ArgIndex.ScaleLabel != -1)
            {
                // Accepts a defined constant name, translated to its value, or a number literal.
                // Anything else is reported with its quotes stripped.
                if (ConstantNameParser.IsDefined(Arguments[m_ArgIndex.ScaleLabel].TokenText))
                {
                    nScaleLabel = Convert.ToInt16(ConstantNameParser.ParseToValue(Arguments[m_ArgIndex.ScaleLabel].TokenText));
                }
                else if (Arguments[m_ArgIndex.ScaleLabel] is SENumber)
                {
                    nScaleLabel = Convert.ToInt16(Arguments[m_ArgIndex.ScaleLabel].TokenText);
                }
                else
                {
                    throw new ELException("E0003", Arguments[m_ArgIndex.ScaleLabel].LineNumber, Arguments[m_ArgIndex.ScaleLabel].LinePosition, Arguments[m_ArgIndex.ScaleLabel].TokenText.Trim('"'));
                }
            }

            if (m_ArgIndex.ScaleDecimal != -1)
            {
                // The decimal setting follows the same rules as the scale label.
                if (ConstantNameParser.IsDefined(Arguments[m_ArgIndex.ScaleDecimal].TokenText))
                {
                    nScaleDecimal = Convert.ToInt16(ConstantNameParser.ParseToValue(Arguments[m_ArgIndex.ScaleDecimal].TokenText));
                }
                else if (Arguments[m_ArgIndex.ScaleDecimal] is SENumber)
                {
                    nScaleDecimal = Convert.ToInt16(Arguments[m_ArgIndex.ScaleDecimal].TokenText);
                }
                else
                {
                    throw new ELException("E0003", Arguments[m_ArgIndex.ScaleDecimal].LineNumber, Arguments[m_ArgIndex.ScaleDecimal].LinePosition, Arguments[m_ArgIndex.ScaleDecimal].TokenText.Trim('"'));
                }
            }


            // Always a polyline, with priority and decimal strings fixed at "-1,-1".
            m_plot = new Plot(strTitle, nNum, nColor, nDrawColor, PlotType.polyline, nType, nLineType, nWidth, nAxis,
                nScaleDecimal, nScaleLabel, nCheckBox, strPriority, false, strDecimal);

            if (m_ArgIndex.Axis != -1)
            {
                // Flags that the axis was chosen explicitly, since 0 is also the default.
                m_plot.IsSetAxis = true;
            }


            // Runs before Set, so the lookup sees plots registered by earlier statements.
            CheckPlotType(script);

            script.PlotList.Set(m_plot);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        public override SENode Clone()
        {
            return new SEPlot(this);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            throw new ELException("E1077", nodeBB.LineNumber, nodeBB.LinePosition, NodeName);
        }

        //////////////////////////////////////////////////////////////////////////////////////
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The plot-service lookup is emitted once per translator; the flag stops repeats
            // across later plot statements.
            if (!translator.IsGetExtSvcPlot)
            {
                translator.AddCPPEvalInitStatement("IScriptRuntimeExtSvcPlot* extSvcPlot = (IScriptRuntimeExtSvcPlot*)GetCtx()->GetExtService(EXTSVCTYPE::$Plot);");
                translator.AddCPPEvalInitStatement("if(NULL == extSvcPlot)");
                translator.AddCPPEvalInitStatement("\tthrow std::exception(); // extSvcPlot is null");
                translator.IsGetExtSvcPlot = true;
            }


            string strPlot = translator.GetPlotName(m_nNum);
            string madeLineStr;

            // An empty name means no PlotLine exists yet for this number. The member declaration,
            // construction, setup, registration and release are then emitted once, and later
            // statements with the same number reuse the stored name.
            if (strPlot == "")
            {
                int curIdx = translator.GetCurrentPlotDataIndex(true);

                strPlot = string.Format("plotData{0}", m_nNum);
                translator.SetPlotName(m_nNum, strPlot);

                translator.AddHMemberStatement("PlotLine* " + strPlot + ";");

                translator.AddCPPConstructorStatement(strPlot + " = new PlotLine(this);");
                translator.AddCPPEvalInitStatement(String.Format("{0}->SetNumber({1});", strPlot, m_nNum));
                // Registers the line with the service one below the index returned by
                // GetCurrentPlotDataIndex.
                translator.AddCPPEvalInitStatement(String.Format("extSvcPlot->SetPlotLine({0}, {1});", curIdx - 1, strPlot));

                translator.AddCPPDestructorStatement(strPlot + "->Release();");

                // If a virtual name was recorded earlier for this number, the translator is told
                // to switch to the real one.
                if (translator.GetVirtualPlotName(m_nNum) != "")
                {
                    translator.TranslateToRealPlotName(m_nNum);
                }
            }

            madeLineStr = String.Empty;

            // Indentation of nTab tab characters, prefixed to the per-bar statements.
            for (int i = 0; i < nTab; i++)
            {
                madeLineStr += "\t";
            }

            // Type and name go into the init statements; point, color, shift and formats go into
            // the per-bar statements.
            translator.AddCPPEvalInitStatement(string.Format("{0}->SetPlotType({1});", strPlot, (int)m_plot.plotType));

            if (m_ArgIndex.Title == -1)
            {
                translator.AddCPPEvalInitStatement(strPlot + "->SetName(\"" + m_strFuncName + "\");");
            }
            else
            {
                translator.AddCPPEvalInitStatement(strPlot + "->SetName(" + Arguments[m_ArgIndex.Title].NodeTranslate(translator, bBreak, nTab) + ");");
            }

            if (m_ArgIndex.Shift != -1)
            {
                // Shift is translated as an expression, so it need not be a literal.
                translator.AddCPPEvalBarStatement(strPlot + "->SetShift(" + Arguments[m_ArgIndex.Shift].NodeTranslate(translator, bBreak, nTab) + ");");
            }

            // plotN plots its first argument; plot plots its second, since its first is the
            // number.
            if (IsPlotN)
            {
                translator.AddCPPEvalBarStatement(madeLineStr + strPlot +
                            "->SetPoint(BIF::CurrentBar(this), SeqDate(0), Time(0), " +
                            Arguments[0].NodeTranslate(translator, bBreak, nTab) +
                            ");");
            }
            else
            {
                translator.AddCPPEvalBarStatement(madeLineStr + strPlot +
                            "->SetPoint(BIF::CurrentBar(this), SeqDate(0), Time(0), " +
                            Arguments[1].NodeTranslate(translator, bBreak, nTab) +
                            ");");
            }

            if (m_strFuncName.Equals("plot", StringComparison.OrdinalIgnoreCase) == false)
            {
                translator.AddCPPEvalBarStatement(
                string.Format("{0}{1}->SetColor(BIF::CurrentBar(this), {2});",
                        madeLineStr, strPlot, PlotColorParser.Global.GetColor(m_strFuncName)));
            }
            else
            {
                translator.AddCPPEvalBarStatement(string.Format("{0}{1}->SetColor(BIF::CurrentBar(this), {2});",
                        madeLineStr, strPlot, PlotColorParser.Global.GetColor(m_strFuncName + m_nNum.ToString())));
            }


            // Formats are emitted only when their named parameters were given, using the values
            // stored on the Plot.
            if (m_ArgIndex.ScaleLabel != -1)
                translator.AddCPPEvalBarStatement(string.Format("{0}{1}->SetAttr(\"NumFormat\", {2});", madeLineStr, strPlot, m_plot.NumFormat));

            if (m_ArgIndex.ScaleDecimal != -1)
                translator.AddCPPEvalBarStatement(string.Format("{0}{1}->SetAttr(\"DecimalFormat\", {2});", madeLineStr, strPlot, m_plot.DecimalFormat));

            // Sent through the catch variant of the per-bar hook, erasing the current bar's point.
            translator.AddCppEvalBarStatement_Catch(strPlot + "->ErasePoint(BIF::CurrentBar(this));");


            // Output goes into the translator's statement lists, so nothing is returned inline.
            return null;
        }

        public void CheckPlotType(ScriptDoc script)
        {
            // Looks up a previously registered plot with the same number; none means nothing to
            // check.
            Plot findOnePlot = script.PlotList.GetChilds<Plot>().Where(s => s.number == m_plot.number).FirstOrDefault();

            if (findOnePlot == null)
                return;

            // One plot number cannot be used with two different plot types.
            if (findOnePlot.plotType != m_plot.plotType)
                throw new ELException("E1086", LineNumber, LinePosition);
        }
    }
}

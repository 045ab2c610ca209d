/*
 * Statement node that sets the style of one numbered plot in a function script. The constructor
 * validates the plot number and records the position of each named argument in an ArgIndex. It
 * replaces each named argument with its value, and HandlePlotList then builds a PlotStyle and
 * hands a Plot to the script's plot list. NodeTranslate later emits C++ text through the
 * translator: a per-bar label call, one-time setup of the plot service, a plot-line member
 * declared once per plot number, format attributes and a point erase.
 */
using System;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Plot;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SESetPlotSytle : SEStatement
    {
        /// <summary>
        /// Offset accumulated by NodeToBackRef, null until the first back reference.
        /// </summary>
        private SENode m_nodeIndex;
        private string m_strFuncName;
        private SENode m_nodeOffset;

        // INSTANCE CONSTRUCTOR
        public SESetPlotSytle(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, new SENode[] { args })
        {
            Type = ELType.EL_DOUBLE;
            m_nodeIndex = null;
            m_strFuncName = strFuncName.Trim();

            // Only Function scripts may use this call, and other script types raise E1030 naming
            // the script type.
            if ((ScriptType)Parser.CurrentScript.Scripttype != ScriptType.Function)
            {
                throw new ELException("E1030", LineNumber, LinePosition,
                    new object[] { m_strFuncName, Parser.CurrentScript.Scripttype.ToCultureName() });
            }

            // The plot number is required. An empty list raises E1038 using the position of the
            // parser's token 0.
            if (args.Count < 1)
            {
                throw new ELException("E1038", Parser.GetTokenLineNumber(0), Parser.GetTokenLinePosition(0));
            }

            // The plot number must have double type, or E1004 is raised.
            if (args[0].Type != ELType.EL_DOUBLE)
            {
                throw new ELException("E1004", args[0].LineNumber, args[0].LinePosition,
                    new object[] { strFuncName, args[0].GetELCode() });
            }

            // A whole array variable written without indices is also rejected with E1004.
            if (args[0] is SEVarRefNode)
            {
                SEVarRefNode sv = args[0] as SEVarRefNode;
                if (sv.GetVar.IsArray && sv.GetListIndices == null)
                {
                    throw new ELException("E1004", args[0].LineNumber, args[0].LinePosition,
                        new object[] { strFuncName, args[0].TokenText });
                }
            }

            // Only an integer literal sets m_nNum. TryParse leaves 0 for any other text, such as a
            // variable, so it fails the 1..999 range check with E1074.
            int.TryParse(args[0].GetELCode(), out m_nNum);
            if (m_nNum <= 0 || m_nNum >= 1000)
            {
                throw new ELException("E1074", args[0].LineNumber, args[0].LinePosition,
                    new object[] { strFuncName, 1, 1, 999 });
            }

            // m_ArgIndex must exist before GetNamedParamStartIndex runs, because that method reads
            // MaxPositionalCount.
            m_ArgIndex = new ArgIndex();
            m_PlotStyle = new PlotStyle();
            int start = GetNamedParamStartIndex(args);
            if (-1 != start)
            {
                for (int i = start; i < args.Count; i++)
                {
                    // Every argument from start onward is a named parameter, since
                    // GetNamedParamStartIndex throws on a positional argument after a named one.
                    SENamedParam np = args[i] as SENamedParam;           
                    // Names match case-insensitively, and a repeated name keeps its last index. An
                    // unknown name raises E1059 with its 1-based position.
                    switch (np.Name.ToLower())
                    {
                        case "plottype" : m_ArgIndex.plotTypeIdx = i;  break;
                        case "linestyle": m_ArgIndex.lineStyleIdx = i; break;
                        case "linewidth": m_ArgIndex.lineWidthIdx = i; break;
                        case "barstyle" : m_ArgIndex.barStyleIdx = i; break;
                        case "color" : m_ArgIndex.colorIdx = i; break;
                        case "color2": m_ArgIndex.color2Idx = i; break;
                        case "checkbox": m_ArgIndex.checkboxIdx = i; break;
                        case "axis"     : m_ArgIndex.axisIdx = i; break;
                        case "label": m_ArgIndex.labelIdx = i; break;
                        case "valueformat": m_ArgIndex.valueFormatIdx = i; break;
                        case "valuedp"  : m_ArgIndex.valueDPIdx = i; break;
                        default:
                            throw new ELException("E1059", LineNumber, LinePosition, new object[] { strFuncName, i + 1, np.Name });
                    }

                    // Each named argument is replaced by its value in both lists, so
                    // HandlePlotList reads plain values through the recorded indexes.
                    args[i] = np.Value;
                    Arguments[i] = np.Value;
                }
            }

            // HandlePlotList needs m_nNum and the filled ArgIndex, so it runs last.
            HandlePlotList(Parser.CurrentScript);
        }

        // COPY CONSTRUCTOR
        public SESetPlotSytle(SESetPlotSytle plotStyle)
            : base(plotStyle)
        {
            // The clone shares the same ArgIndex instance with the source node, because ArgIndex
            // is a class and only the reference is copied.
            m_nodeIndex = plotStyle.m_nodeIndex;
            m_strFuncName = plotStyle.m_strFuncName;
            m_nodeOffset = plotStyle.m_nodeOffset;
            m_nNum = plotStyle.m_nNum;
            m_plot = plotStyle.m_plot;
            m_ArgIndex = plotStyle.m_ArgIndex;
            m_PlotStyle = plotStyle.m_PlotStyle;
        }

        /// <summary>
        /// Returns the index of the first named argument, or -1 if there is none. A positional
        /// argument at index 12 or beyond raises E1052, and one after a named argument raises
        /// E1061. For example, a plot number followed by two named arguments returns 1.
        /// </summary>
        public int GetNamedParamStartIndex(SENodeList args)
        {
            int ret = -1;
            bool bFoundStarting = false;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (!bFoundStarting)
                    {
                        ret = i;
                        bFoundStarting = true;
                    }
                }
                else
                {
                    if (i >= m_ArgIndex.MaxPositionalCount) throw new ELException("E1052", LineNumber, LinePosition, new object[] { m_strFuncName, i + 1, args[i].Type });
                    if (bFoundStarting) throw new ELException("E1061", LineNumber, LinePosition);
                }
            }
            return ret;
        }

        public override SENode Clone()
        {
            return new SESetPlotSytle(this);
        }

        // BACK-REFERENCE METHOD
        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // The first offset is stored as given and later ones are added to it. Two numbers are
            // folded into one, so 1 then 2 gives 3.
            if (m_nodeIndex == null)
            {
                m_nodeIndex = nodeBB;
            }
            else
            {
                if ((m_nodeIndex is SENumber) && (nodeBB is SENumber))
                {
                    SENumber num1 = m_nodeIndex as SENumber;
                    SENumber num2 = nodeBB as SENumber;

                    m_nodeIndex = new SENumber(Parser, (num1.Value + num2.Value).ToString());
                }
                else
                    m_nodeIndex = new SEBinaryExpression(Parser, m_nodeIndex, "+", nodeBB);
            }
            return this;
        }

        // NODE-TRANSLATING METHOD
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // <1> 決定要不要加一個Attr(Label, string)到目前Index的Plot上
            if (m_ArgIndex.labelIdx != -1)
            {
                // The label call is queued as a per-bar statement, with the plot number cast to
                // double and the stored label text placed inside quotes.
                string labelStatement = string.Format("BIF::SetPlotLabel(this, (double){0}, \"{1}\");", m_nNum, m_PlotStyle.label);

                translator.AddCPPEvalBarStatement(labelStatement);
            }

            // <2> 確定是不是需要使用extSvcPlot，如果需要就Initial它
            if (translator.IsGetExtSvcPlot == false)
            {
                // IsGetExtSvcPlot makes the service lookup and its null check appear once per
                // translator, however many plot-style statements are translated.
                translator.AddCPPEvalInitStatement("IScriptRuntimeExtSvcPlot* extSvcPlot = (IScriptRuntimeExtSvcPlot*)GetCtx()->GetExtService(EXTSVCTYPE::$Plot);");
                translator.AddCPPEvalInitStatement("if(NULL == extSvcPlot)");
                translator.AddCPPEvalInitStatement("	throw std::exception(); // extSvcPlot is null");
                translator.IsGetExtSvcPlot = true;
            }

            // <5> 看看這個PlotData有先初始過了沒，如果沒有 ?
            string nameInList = translator.GetPlotName(m_nNum);
            // An empty name means this plot number has no member yet. It is named plotData<n>,
            // declared in the header and created in the constructor. During init it gets its
            // number and is registered with the plot service, and the destructor releases it.
            if (nameInList == "")
            {
                // The index passed to SetPlotLine is one less than the value
                // GetCurrentPlotDataIndex(true) returns here.
                int rPlotDataIdx = translator.GetCurrentPlotDataIndex(true);

                nameInList = string.Format("plotData{0}", m_nNum);
                translator.SetPlotName(m_nNum, nameInList);

                // 在Header宣告   plotData1 plotData2 plotData3 plotData4 的座標
                translator.AddHMemberStatement(string.Format("PlotLine* {0};", nameInList)); 
                // 取得它的初始值
                translator.AddCPPConstructorStatement(string.Format("{0} = new PlotLine(this);", nameInList));
                translator.AddCPPEvalInitStatement(string.Format("{0}->SetNumber({1});", nameInList, m_nNum));
                translator.AddCPPEvalInitStatement(string.Format("extSvcPlot->SetPlotLine({0}, {1});", (rPlotDataIdx - 1), nameInList));

                translator.AddCPPDestructorStatement(string.Format("{0}->Release();", nameInList));
                // If a virtual name was already recorded for this number, the translator converts
                // it to the real name.
                if (translator.GetVirtualPlotName(m_nNum) != "")
                {
                    translator.TranslateToRealPlotName(m_nNum);
                }
            }


            // nTab tab characters prefix the attribute statements, e.g. nTab 2 gives two tabs.
            string tabStr = string.Empty;
            for (int i = 0; i < nTab; i++)
            {
                tabStr += "\t";
            }
            if (m_ArgIndex.valueFormatIdx != -1)
            {
                // The value format enum is written as its integer value.
                translator.AddCPPEvalBarStatement(tabStr + string.Format("{0}->SetAttr(\"NumFormat\", {1});", nameInList, (int)m_PlotStyle.valueFormat));
            }
            if (m_ArgIndex.valueDPIdx != -1)
            {
                translator.AddCPPEvalBarStatement(tabStr + string.Format("{0}->SetAttr(\"DecimalFormat\", {1});", nameInList, m_PlotStyle.valueDP));
            }


            // <6-2> 在塞進去的PlotData點掉目前的值(前面的EL，已經先設定完成此值，此行用於清空值)。
            translator.AddCppEvalBarStatement_Catch(string.Format("{0}->ErasePoint(BIF::CurrentBar(this));", nameInList));

            // No text is returned, because everything this statement produces goes through the
            // translator's statement lists.
            return null;
        }

        protected void HandlePlotList(ScriptDoc script)
        {
            // GradKey is plot<n>, e.g. plot3 for plot number 3. It is the key for default colours
            // and is also passed to the Plot constructor.
            string GradKey = string.Format("plot{0}", m_nNum);

            if (m_ArgIndex.plotTypeIdx != -1)
            {
                DrawingStyle type = DrawingStyle.dsLine;
                // Enum texts are lowercased and stripped of their pt. prefix before Enum.TryParse.
                // Text that fails to parse raises E1004 naming PlotType.
                if (Enum.TryParse(Arguments[m_ArgIndex.plotTypeIdx].GetELCode().ToLower().Replace("pt.", ""),out type))
                    m_PlotStyle.type = type;
                else
                {
                    throw new ELException("E1004", Arguments[m_ArgIndex.plotTypeIdx].LineNumber, Arguments[m_ArgIndex.plotTypeIdx].LinePosition,
                        new object[] { "PlotType", Arguments[m_ArgIndex.plotTypeIdx].GetELCode() });
                }

            }

            if (m_ArgIndex.lineStyleIdx != -1)
            {
                LineStyle ls = LineStyle.lsSolid;
                // Line style follows the same pattern with the ls. prefix.
                if (Enum.TryParse(Arguments[m_ArgIndex.lineStyleIdx].GetELCode().ToLower().Replace("ls.", ""), out ls))
                    m_PlotStyle.lineStyle = ls;
                else
                {
                    throw new ELException("E1004", Arguments[m_ArgIndex.lineStyleIdx].LineNumber, Arguments[m_ArgIndex.lineStyleIdx].LinePosition,
                        new object[] { "LineStyle", Arguments[m_ArgIndex.lineStyleIdx].GetELCode() });
                }
            }

            // A line width is read only from a numeric argument and converted with
            // Convert.ToUInt16. An argument of any other type is skipped without an error.
            if (m_ArgIndex.lineWidthIdx != -1 &&Arguments[m_ArgIndex.lineWidthIdx].Type == ELType.EL_DOUBLE)
            {
                m_PlotStyle.lineWidth = Convert.ToUInt16(Arguments[m_ArgIndex.lineWidthIdx].GetELCode());
            }

            if (m_ArgIndex.barStyleIdx != -1)
            {
                BarStyle bs = BarStyle.bsDefault;
                // Bar style follows the same pattern with the bs. prefix.
                if (Enum.TryParse(Arguments[m_ArgIndex.barStyleIdx].GetELCode().ToLower().Replace("bs.", "") , out bs))
                    m_PlotStyle.barStyle = bs;
                else
                {
                    throw new ELException("E1004", Arguments[m_ArgIndex.barStyleIdx].LineNumber, Arguments[m_ArgIndex.barStyleIdx].LinePosition,
                        new object[] { "BarStyle", Arguments[m_ArgIndex.barStyleIdx].GetELCode() });
                }
            }

            if (m_ArgIndex.colorIdx != -1)
            {
                // Colours must be written as an RGB(...) call, or E1064 is raised. When a colour
                // is absent, its slot takes the global colour stored for GradKey, and this applies
                // to color2 as well.
                if (Arguments[m_ArgIndex.colorIdx] is SERGB == false)
                {
                    throw new ELException("E1064", Arguments[m_ArgIndex.colorIdx].LineNumber, Arguments[m_ArgIndex.colorIdx].LinePosition
                        , new object[] {"color","RGB(r,g,b)"});
                }
                SERGB rgb = Arguments[m_ArgIndex.colorIdx] as SERGB;
                m_PlotStyle.color = rgb.GetColorCode();
            }
            else
            {
                m_PlotStyle.color = PlotColorParser.Global.GetColor(GradKey);
            }


            if (m_ArgIndex.color2Idx != -1)
            {
                if (Arguments[m_ArgIndex.color2Idx] is SERGB == false)
                {
                    throw new ELException("E1064", Arguments[m_ArgIndex.color2Idx].LineNumber, Arguments[m_ArgIndex.color2Idx].LinePosition
                        , new object[] { "color2", "RGB(r,g,b)" });
                }
                SERGB rgb = Arguments[m_ArgIndex.color2Idx] as SERGB;
                m_PlotStyle.color2 = rgb.GetColorCode();
            }
            else
            {
                m_PlotStyle.color2 = PlotColorParser.Global.GetColor(GradKey);
            }

            // The colours text is always set to -1,-1, whatever colour arguments were given.
            m_PlotStyle.colors = "-1,-1";

            if (m_ArgIndex.checkboxIdx != -1)
            {
                // The checkbox accepts a number or a literal unary expression, such as a negated
                // number, converted to a 16-bit integer. A non-literal expression raises E1037.
                if (Arguments[m_ArgIndex.checkboxIdx] is SENumber == false && Arguments[m_ArgIndex.checkboxIdx] is SEUnaryExpression == false)
                {
                    throw new ELException("E1037", Arguments[m_ArgIndex.checkboxIdx].LineNumber, Arguments[m_ArgIndex.checkboxIdx].LinePosition
                        , new object[] { m_strFuncName, m_ArgIndex.checkboxIdx + 1, ELType.EL_DOUBLE });
                }
                if (Arguments[m_ArgIndex.checkboxIdx] is SEUnaryExpression)
                {
                    if (! ((SEUnaryExpression)Arguments[m_ArgIndex.checkboxIdx]).IsLiteral )
                    {
                        throw new ELException("E1037", Arguments[m_ArgIndex.checkboxIdx].LineNumber, Arguments[m_ArgIndex.checkboxIdx].LinePosition
                        , new object[] { m_strFuncName, m_ArgIndex.checkboxIdx + 1, ELType.EL_DOUBLE});  
                    }
                    m_PlotStyle.checkBox = Convert.ToInt16(((SEUnaryExpression)Arguments[m_ArgIndex.checkboxIdx]).LiteralValue);
                }
                else
                    m_PlotStyle.checkBox = Convert.ToInt16(Arguments[m_ArgIndex.checkboxIdx].GetELCode());
            }

            if (m_ArgIndex.axisIdx != -1)
            {
                // Axis must be a plain number. The script counts axes from 1 and the style from 0,
                // so axis 2 is stored as 1 while 0 stays 0.
                if (Arguments[m_ArgIndex.axisIdx] is SENumber == false )
                {
                    throw new ELException("E1037", Arguments[m_ArgIndex.axisIdx].LineNumber, Arguments[m_ArgIndex.axisIdx].LinePosition
                        , new object[] { m_strFuncName, m_ArgIndex.axisIdx + 1, ELType.EL_DOUBLE });
                }

                m_PlotStyle.axis = Convert.ToUInt16( Arguments[m_ArgIndex.axisIdx].GetELCode() );
                if (m_PlotStyle.axis > 0)
                {
                    m_PlotStyle.axis--;
                }
            }

            if (m_ArgIndex.labelIdx != -1)
            {
                // The label must be a string literal, and its script text is stored as the label.
                if (Arguments[m_ArgIndex.labelIdx] is SEString == false )
                {
                    throw new ELException("E1037", Arguments[m_ArgIndex.labelIdx].LineNumber, Arguments[m_ArgIndex.labelIdx].LinePosition
                        , new object[] { m_strFuncName, m_ArgIndex.labelIdx + 1, ELType.EL_STRING });
                }

                m_PlotStyle.label = Arguments[m_ArgIndex.labelIdx].GetELCode();
            }


            if (m_ArgIndex.valueFormatIdx != -1)
            {
                ValueFormat vf = ValueFormat.vfNumeric;
                // Value format is parsed like the other enums, after stripping the vf. prefix.
                if (Enum.TryParse(Arguments[m_ArgIndex.valueFormatIdx].GetELCode().ToLower().Replace("vf." , ""), out vf))
                    m_PlotStyle.valueFormat = vf;
                else
                {
                    throw new ELException("E1004", Arguments[m_ArgIndex.valueFormatIdx].LineNumber, Arguments[m_ArgIndex.valueFormatIdx].LinePosition,
                        new object[] { "ValueFormat", Arguments[m_ArgIndex.valueFormatIdx].GetELCode() });
                }
            }

            if (m_ArgIndex.valueDPIdx != -1)
            {
                // Decimal places are taken only from a numeric argument and converted to Int16. A
                // string or any other type throws.
                if (Arguments[m_ArgIndex.valueDPIdx].Type == ELType.EL_STRING)
                {
                    throw new Exception();
                }
                else if (Arguments[m_ArgIndex.valueDPIdx].Type == ELType.EL_DOUBLE)
                {
                    m_PlotStyle.valueDP = Convert.ToInt16(Arguments[m_ArgIndex.valueDPIdx].GetELCode());
                }
                else
                {
                    throw new Exception();
                }
            }



            // The Plot is built after every style field is set. IsSetAxis records that an axis was
            // given explicitly, even when its value was 0.
            m_plot = new Plot(GradKey,m_nNum, m_PlotStyle);

            // 有顯式給FLot
            if (m_ArgIndex.axisIdx != -1)
            {
                m_plot.IsSetAxis = true;
            }


            // The finished Plot is handed to the script's PlotList.
            script.PlotList.Set(m_plot);
        }

        /// <summary>
        /// Each slot records a named argument's position, with -1 meaning not given.
        /// MaxPositionalCount caps positional arguments at 12.
        /// </summary>
        private class ArgIndex
        {
            public int MaxPositionalCount = 12;

            public int plotTypeIdx = -1;
            public int lineStyleIdx = -1;
            public int lineWidthIdx = -1;
            public int barStyleIdx = -1;
            public int colorIdx = -1;
            public int color2Idx = -1;
            public int checkboxIdx = -1;
            public int axisIdx = -1;
            public int labelIdx = -1;
            public int valueFormatIdx = -1;
            public int valueDPIdx = -1;
        }

        /// <summary>
        /// Plot number from the first argument, always within 1..999 once construction succeeds.
        /// </summary>
        private int m_nNum;
        private Plot m_plot;

        private ArgIndex m_ArgIndex;
        private PlotStyle m_PlotStyle;
    }
}

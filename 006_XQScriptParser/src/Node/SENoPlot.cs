/*
 * Handles the NoPlot(n) statement, which refers to a plot by a literal number. The constructor
 * accepts exactly one numeric-literal argument and no offset, and derives the plot name "plotN"
 * from it. HandlePlotList can then register a default Plot under that name in a script's plot
 * list. NodeTranslate emits per-bar C++ that sets the plot's point to zero. It returns null
 * because all of its output goes through the translator's statement lists.
 */
using System;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Plot;
using static BrideVo.Xml.XmlHelper;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    /// <summary>
    /// eq_NoPlot 처리 노드
    /// </summary>
    class SENoPlot : SEStatement
    {
        protected SENodeList m_args;
        string m_strFuncName;
        Plot m_plot;
        int m_nNum;

        /// <summary>
        /// 생성자
        /// </summary>
        /// <param name="Parser"></param>
        /// <param name="args"></param>
        /// <param name="offset"></param>
        public SENoPlot(ELParserImp Parser, SENodeList args, SENode offset)
            : base(Parser)
        {
            // A null list, or any count other than one, fails with E1035 at the parser's current
            // position.
            if (args == null || args.Count != 1)
            {
                throw new ELException("E1035", Parser.m_parser.LineNumber, Parser.m_parser.LinePosition, "NoPlot", 1);
            }

            Type = ELType.Number;
            m_args = args;

            if (!(m_args[0] is SENumber))
            {
                throw new ELException("E1004", m_args[0].LineNumber, m_args[0].LinePosition, "NoPlot", m_args[0].GetELCode());
            }

            // NoPlot cannot carry a bar offset; NodeToBackRef below raises the same E1077.
            if (offset != null)
            {
                throw new ELException("E1077", offset.LineNumber, offset.LinePosition, NodeName);
            }

            // The literal's source text is parsed as an integer, so NoPlot(3) gives m_nNum 3 and
            // the name "plot3".
            m_nNum = Int32.Parse(m_args[0].GetELCode());
            m_strFuncName = string.Format("plot{0}", m_nNum);
        }

        /// <summary>
        /// Plot 출력 목록 처리.
        /// XQ에서는 NoPlot함수만으로 Plot속성이 설정된 경우 출력된다.
        /// </summary>
        /// <param name="script"></param>
        protected void HandlePlotList(ScriptDoc script)
        {
            int nPlotNumber = m_nNum; // plot number
            int nLineColor = 0; //color
            int nDotLineColor = 0;
            string sOption = string.Empty;//Option
            string sClipping = "-1,-1"; // Clipping

            // The line colour and the dotted-line colour come from the same lookup on the plot
            // name, so they are always equal.
            nLineColor = PlotColorParser.Global.GetColor(m_strFuncName);
            nDotLineColor = PlotColorParser.Global.GetColor(m_strFuncName);
            sOption = "-1,-1"; // Option

            m_plot = new Plot(m_strFuncName, nPlotNumber, nLineColor, nDotLineColor, (PlotType)0, 0, 0, 0, 0, 0, 0, -1, sOption, false, sClipping);
            // The new plot is kept in m_plot and is also stored in the given script's plot list.
            script.PlotList.Set(m_plot);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            throw new ELException("E1077", nodeBB.LineNumber, nodeBB.LinePosition, NodeName);
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // The translator flag ensures the service lookup and its null check are emitted only
            // once per translator, however many NoPlot statements appear.
            if (!translator.IsGetExtSvcPlot)
            {
                translator.AddCPPEvalInitStatement("IScriptRuntimeExtSvcPlot* extSvcPlot = (IScriptRuntimeExtSvcPlot*)GetCtx()->GetExtService(EXTSVCTYPE::$Plot);");
                translator.AddCPPEvalInitStatement("if(NULL == extSvcPlot)");
                translator.AddCPPEvalInitStatement("\tthrow std::exception(); // extSvcPlot is null");

                translator.IsGetExtSvcPlot = true;
            }

            int nPlotNumber;
            // The plot number is read again from the translated argument; if that text is not an
            // integer, TryParse leaves 0.
            int.TryParse(m_args[0].NodeTranslate(translator, bBreak, nTab), out nPlotNumber);

            string strSymbol = translator.GetPlotName(nPlotNumber);
            string strTabs = string.Empty;
            // One tab per nesting level is prefixed to the emitted bar statement.
            for (int i = 0; i < nTab; i++) strTabs += "\t";
            if (strSymbol != "") // plot이 제대로 생성되었는지 검사
            {
                translator.AddCPPEvalBarStatement(strTabs + string.Format("{0}->SetPoint(BIF::CurrentBar(this), 0, 0, 0);", strSymbol));
            }
            else
            {
                // When the translator has no real plot with that number, a virtual name is reused
                // or created as "plotDataN". The same SetPoint call is then emitted behind "//",
                // so it has no effect.
                strSymbol = translator.GetVirtualPlotName(nPlotNumber);
                if (strSymbol == "")
                {
                    strSymbol = string.Format("plotData{0}", nPlotNumber);
                    translator.SetVirtualPlotName(nPlotNumber, strSymbol);
                }
                translator.AddCPPEvalBarStatement(strTabs + string.Format("//{0}->SetPoint(BIF::CurrentBar(this), 0, 0, 0);", strSymbol));
            }
            // Null is returned because the statements have already been added directly to the
            // translator.
            return null;
        }
    }
}

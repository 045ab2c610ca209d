/*
 * Shared base for plot statements, which are allowed only in indicator scripts. A subclass
 * constructor sets MyPlotType and the positional argument limits, then calls InitPlotNode to
 * validate the plot number, title and named options. It fills ValueNodes and calls HandlePlotList
 * to register a Plot description in the script. NodeTranslate later emits C++ text: a PlotLine
 * member per plot number, setup in the init section, a per-bar call to the plot extension service,
 * and catch code that erases the bar's point.
 */
using System;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Script.Property.Plot;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SEPlotBase : SEStatement
    {
        public string FuncName;
        public int PlotNumber;
        public Plot MyPlot;
        public string StrPlotNumber;
        public SENodeList ValueNodes;
        public PlotType MyPlotType;

        /// <summary>
        /// Subclasses must set MaxPositionalCount and MinPositionalCount before InitPlotNode runs,
        /// because the ArgIndex constructor leaves both at 0.
        /// </summary>
        public ArgIndex MyArgIndex = new ArgIndex();
        // 필수 매개변수 (plot 번호, plot PlotDataItem)
        public SENodeList Arguments { get; protected set; }
        public ELParserImp Parser { get; protected set; }

        protected SEPlotBase(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser)
        {
            FuncName = strFuncName;
            ValueNodes = new SENodeList(Parser);
            Arguments = args;
            this.Parser = Parser;
        }

        /// <summary>
        /// The copy constructor copies the plot fields from node and shares its argument lists.
        /// </summary>
        protected SEPlotBase(SEPlotBase node)
            : base(node)
        {
            FuncName = node.FuncName;
            PlotNumber = node.PlotNumber;
            MyPlot = node.MyPlot;
            StrPlotNumber = node.StrPlotNumber;
            ValueNodes = node.ValueNodes;
            MyPlotType = node.MyPlotType;
            // ArgIndex is a class, so a clone shares the same index object with the original, and
            // index changes made through one are seen by the other.
            MyArgIndex = node.MyArgIndex;
            Arguments = node.Arguments;
            Parser = node.Parser;
        }

        public override SENode Clone()
        {
            return new SEPlotBase(this);
        }

        // 생성자에 옵션들까지 만들어서 입력되므로 번역은 GeneratPlot와 유사해진다.
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            translator.SetPlotV2(true);

            // The plot service pointer is fetched once per translator. The flag keeps later plot
            // statements from emitting a second extSvcPlot declaration into the same init section.
            if (!translator.IsGetExtSvcPlot)
            {
                translator.AddCPPEvalInitStatement("IScriptRuntimeExtSvcPlot* extSvcPlot = (IScriptRuntimeExtSvcPlot*)GetCtx()->GetExtService(EXTSVCTYPE::$Plot);");
                translator.AddCPPEvalInitStatement("if(NULL == extSvcPlot)");
                translator.AddCPPEvalInitStatement("	throw std::exception(); // extSvcPlot is null");
                translator.IsGetExtSvcPlot = true;
            }

            string strPlotNumberString;
            // The first translation of a plot number declares and wires its PlotLine, and later
            // statements with that number reuse the registered name. For PlotNumber 3 the member
            // is plotData3: it is created in the class constructor, numbered 3 in init, handed to
            // the service at the current plot data index minus one, and released in the
            // destructor.
            if ((strPlotNumberString = translator.GetPlotName(PlotNumber)).Equals(""))
            {
                int nPlotDataIndex = translator.GetCurrentPlotDataIndex(true);

                strPlotNumberString = $"plotData{PlotNumber}";
                translator.SetPlotName(PlotNumber, strPlotNumberString);
                // ScriptClass 맴버 정의
                translator.AddHMemberStatement("PlotLine* " + strPlotNumberString + ";");

                // ScriptClass의 생성자에서 PlotLine 객체 생성하라는 명령을 초기화문장에 추가
                // 생성자 정의
                translator.AddCPPConstructorStatement(strPlotNumberString + " = new PlotLine(this);");
                // CPP의 Init함수에 StoredPlotData에 등록하고 번호 부여
                translator.AddCPPEvalInitStatement(string.Format("{0}->SetNumber({1});",strPlotNumberString,PlotNumber));
                translator.AddCPPEvalInitStatement(string.Format("extSvcPlot->SetPlotLine({0}, {1});",nPlotDataIndex-1,strPlotNumberString));
                translator.AddCPPDestructorStatement(strPlotNumberString + "->Release();");

                //가상번호 적용
                if (translator.GetVirtualPlotName(PlotNumber) != "")
                {
                    translator.TranslateToRealPlotName(PlotNumber);
                }
            }


            String tabString = string.Empty;
            for (int i = 0; i < nTab; i++)
                tabString = tabString + "\t";

            // Plot type and name are emitted into init on every translation of the statement, not
            // only on the first one for a number.
            translator.AddCPPEvalInitStatement(string.Format("{0}->SetPlotType({1});", strPlotNumberString,(int)MyPlot.plotType));

            translator.AddPlotNumber(PlotNumber);
            // Without a title argument the name is "plot" plus the number, for example plot3.
            if (MyArgIndex.Title == -1)
            {
                translator.AddCPPEvalInitStatement(string.Format("{0}->SetName(\"plot{1}\");", strPlotNumberString, PlotNumber));
            }
            else
            {
                translator.AddCPPEvalInitStatement(strPlotNumberString + "->SetName(" + Arguments[MyArgIndex.Title].NodeTranslate(translator, bBreak, nTab) + ");");
            }

            // Value expressions are joined with commas in the order the subclass added them to
            // ValueNodes.
            string strValueNode = string.Join(", ", ValueNodes.Select(s => s.NodeTranslate(translator, bBreak, nTab)));

            string strTxVal = string.Empty;

            // Only line plots pass the add option, which defaults to 0. K and fill plots get the
            // current bar before their values instead. For a line plot 3 with values a, b, c, d
            // and no add, the bar statement is extSvcPlot->On followed by FuncName and (3, a, b,
            // c, d, 0);.
            if (MyPlotType == PlotType.Line)
            {
                strTxVal = ", " + ((MyArgIndex.add == -1) ? "0" : Arguments[MyArgIndex.add].NodeTranslate(translator, bBreak, nTab));
            }

            string strCurrentBar = string.Empty;

            if (MyPlotType == PlotType.K || MyPlotType == PlotType.Fill)
            {
                strCurrentBar = "BIF::CurrentBar(this), ";
            }

            translator.AddCPPEvalBarStatement(string.Format("{0}extSvcPlot->On{1}({2}, {3}{4}{5});"
                , tabString, FuncName, PlotNumber, strCurrentBar, strValueNode, strTxVal));

            //Color
            translator.AddCPPEvalBarStatement(string.Format("{0}{1}->SetColor(BIF::CurrentBar(this), {2});", tabString, strPlotNumberString, PlotColorParser.Global.GetColor("Plot" + PlotNumber)));

            // Added through the catch variant, this statement erases the current bar's point from
            // the plot line.
            translator.AddCppEvalBarStatement_Catch(strPlotNumberString + "->ErasePoint(BIF::CurrentBar(this));");

            // All output goes into the translator's sections, so no expression text is returned.
            return null;
        }

        public void InitPlotNode()
        {
            // Plotting is refused for any script type other than Indicator.
            if (Parser.CurrentScript.Scripttype != (int)BrideVo.Script.ScriptType.Indicator)
                //History 가 아니면 사용할 수 없음
                throw new ELException("E1030", LineNumber, LinePosition, FuncName, ((BrideVo.Script.ScriptType)Parser.CurrentScript.Scripttype).ToCultureName());
            
            if (Arguments.Count < MyArgIndex.MinPositionalCount)
                throw new ELException("E1038", Parser.GetTokenLineNumber(0), Parser.GetTokenLinePosition(0));

            Type = ELType.NumberType;
            if (Arguments[0].Type != ELType.NumberType)
                throw new ELException("E1004", Arguments[0].LineNumber, Arguments[0].LinePosition
                    , FuncName, Arguments[0].GetELCode());
            // The plot number must be a literal integer. Text that does not parse leaves
            // PlotNumber at 0, which fails the 1 to 999 range check. StrPlotNumber is then rebuilt
            // in the form plot7 for the number 7.
            StrPlotNumber = Arguments[0].GetELCode();
            int.TryParse(StrPlotNumber, out PlotNumber);
            if (PlotNumber <= 0 || PlotNumber >= 1000)
                throw new ELException("E1074", Arguments[0].LineNumber, Arguments[0].LinePosition
                    , FuncName, 1, 1, 999);
            StrPlotNumber = $"plot{PlotNumber}";

            // A title exists only when a positional argument sits at index MaxPositionalCount - 1.
            // With a maximum of 6, six positional arguments give Title 5. Five positional
            // arguments plus one named option put the named start at 5, so there is no title.
            int optionalArgStartIndex = GetNamedParamStartIndex(Arguments);

            // Title 찾기
            if (Arguments.Count >= MyArgIndex.MaxPositionalCount && optionalArgStartIndex != MyArgIndex.MaxPositionalCount - 1) // Title 존재
                MyArgIndex.Title = MyArgIndex.MaxPositionalCount - 1;
            else
                MyArgIndex.Title = -1;

            // A title must be a string literal.
            if (MyArgIndex.Title != -1 && !(Arguments[MyArgIndex.Title] is SEString))
                throw new ELException("E1004", Arguments[MyArgIndex.Title].LineNumber, Arguments[MyArgIndex.Title].LinePosition
                    ,FuncName, Arguments[MyArgIndex.Title].GetELCode());

            // optional 인자 확인 처리
            if (optionalArgStartIndex != -1)
            {
                // Every argument from the first named one onward is a named option. add must be
                // numeric and is allowed only on line plots. Unknown names throw E1059 with the
                // one-based position.
                for (int i = optionalArgStartIndex; i < Arguments.Count; i++)
                {
                    SENamedParam np = Arguments[i] as SENamedParam;
                    switch (np.Name.ToLower())
                    {
                        case "add":
                            if (np.Value.Type != ELType.NumberType)
                                throw new ELException("E1004", Arguments[i].LineNumber, Arguments[i].LinePosition
                                    ,FuncName, Arguments[i].GetELCode());

                            if (MyPlotType != PlotType.Line)
                                throw new ELException("E1059", LineNumber, LinePosition
                                    , FuncName, i + 1, np.Name);
                            MyArgIndex.add = i;
                            break;
                        case "checkbox":
                            MyArgIndex.CheckBox = i;
                            break;
                        case "axis":
                            MyArgIndex.Axis = i;
                            break;
                        case "scalelabel":
                            MyArgIndex.ScaleLabel = i;
                            break;
                        case "scaledecimal":
                            MyArgIndex.ScaleDecimal = i;
                            break;
                        default:
                            throw new ELException("E1059", LineNumber, LinePosition
                                    , FuncName, i + 1, np.Name);
                    }
                    // Each named node is replaced in place by its value, so HandlePlotList and
                    // NodeTranslate can read Arguments at the recorded index directly.
                    Arguments[i] = np.Value;
                }
            }
        }

        // 첫번째 정명인수의 인덱스를 반환한다, 없으면 -1; 
        public int GetNamedParamStartIndex(SENodeList args)
        {
            int nStartIndex = -1;

            bool bNamedParamCount = false;

            // The scan also enforces the argument layout. A positional argument at index
            // MaxPositionalCount or beyond throws E1052, and so does any positional argument after
            // a named one (E1061). For a fill plot with a maximum of 4, a fifth positional
            // argument fails.
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (bNamedParamCount == false)
                    {
                        nStartIndex = i;
                        bNamedParamCount = true;
                    }
                }
                else
                {
                    if (i >= MyArgIndex.MaxPositionalCount)
                        throw new ELException("E1052", LineNumber, LinePosition, FuncName, (i+1), args[i].Type);

                    if (bNamedParamCount == true)
                        throw new ELException("E1061", LineNumber, LinePosition);
                }
            }
            return nStartIndex;
        }

        /// <summary>
        /// plot의 이름을 바꿨을 때, 기존의 다른 plot이 존재중이면 에러처리한다.
        /// </summary>
        /// <param name="script"></param>
        public void CheckPlotType(ScriptDoc script)
        {
            // The check compares against the first plot in the script's list with the same number.
            // No match passes, and a different plotType throws. This stops one plot number from
            // being used for two plot kinds.
            Plot[] pl = script.PlotList.GetChilds<Plot>().Where(s => s.number == MyPlot.number).ToArray<Plot>();

            Plot prePlot = pl.FirstOrDefault();

            if (prePlot == null)
                return;
            if (prePlot.plotType != MyPlot.plotType)
                throw new ELException("E1086", LineNumber, LinePosition);
        }


        protected void HandlePlotList(ScriptDoc script)
        {
            // The Plot description starts from defaults that the options override. hide stays -1
            // and axis stays 0 when those options are absent.
            string sTitle = string.Empty;
            int plotNumber = PlotNumber;
            int style = 0;
            int col = 0;
            int col2 = 0;
            int width = 0;
            int hide = -1;
            int serverid = 0;
            int axis = 0;
            int scaleNDigit = 0;
            int scaleLabel = 0;
            string visible = string.Empty;
            string line = "-1,-1";

            if (MyArgIndex.Title == -1)
            {
                // Without a title argument, the function name becomes the plot title.
                sTitle = FuncName;
            }
            else
            {
                if (!(Arguments[MyArgIndex.Title] is SEString))
                {
                    throw new ELException("E1037", Arguments[MyArgIndex.Title].LineNumber, Arguments[MyArgIndex.Title].LinePosition
                        , FuncName, MyArgIndex.Title + 1, "string");
                }

                sTitle = Arguments[MyArgIndex.Title].GetELCode();
            }

            if (MyArgIndex.CheckBox != -1)
            {
                // The checkbox accepts a number literal or a literal unary expression such as -1.
                // Its value is converted to Int16.
                if (!(Arguments[MyArgIndex.CheckBox] is SENumber) && !(Arguments[MyArgIndex.CheckBox] is SEUnaryExpression))
                {
                    throw new ELException("E1037", Arguments[MyArgIndex.CheckBox].LineNumber, Arguments[MyArgIndex.CheckBox].LinePosition
                        , FuncName, MyArgIndex.CheckBox + 1, "numeric");
                }

                if (Arguments[MyArgIndex.CheckBox] is SEUnaryExpression)
                {
                    if (((SEUnaryExpression)Arguments[MyArgIndex.CheckBox]).IsLiteral == false)
                    {
                        throw new ELException("E1037", Arguments[MyArgIndex.CheckBox].LineNumber, Arguments[MyArgIndex.CheckBox].LinePosition
                            , FuncName, MyArgIndex.CheckBox + 1, "numeric");
                    }
                    hide = System.Convert.ToInt16(((SEUnaryExpression)Arguments[MyArgIndex.CheckBox]).LiteralValue);
                }
                else
                {
                    hide = System.Convert.ToInt16(Arguments[MyArgIndex.CheckBox].TokenText);
                }
            }            
            if (MyArgIndex.Axis != -1)
            {
                if (!(Arguments[MyArgIndex.Axis] is SENumber))
                    throw new ELException("E1037", Arguments[MyArgIndex.Axis].LineNumber, Arguments[MyArgIndex.Axis].LinePosition
                        , FuncName, MyArgIndex.Axis + 1, "numeric");
                // The axis is counted from 1 in the script and stored from 0, so axis 2 is stored
                // as 1 and 0 stays 0. Text that is not a non-negative integer fails the UInt16
                // conversion.
                ushort iAxis = System.Convert.ToUInt16(Arguments[MyArgIndex.Axis].TokenText);
                if (iAxis > 0)
                    iAxis--;
                axis = iAxis;                
            }
            if (MyArgIndex.ScaleLabel != -1)
            {
                // Scale options take a constant name resolved through ConstantNameParser, or a
                // number literal. Anything else throws E0003 with the argument text stripped of
                // quotes.
                if (ConstantNameParser.IsDefined(Arguments[MyArgIndex.ScaleLabel].GetELCode()))
                {
                    scaleLabel = System.Convert.ToInt16(ConstantNameParser.ParseToValue(Arguments[MyArgIndex.ScaleLabel].GetELCode()));
                }
                else if (Arguments[MyArgIndex.ScaleLabel] is SENumber)
                {
                    scaleLabel = System.Convert.ToInt16(Arguments[MyArgIndex.ScaleLabel].GetELCode());
                }
                else
                    throw new ELException("E0003", Arguments[MyArgIndex.ScaleLabel].LineNumber, Arguments[MyArgIndex.ScaleLabel].LinePosition
                        ,Arguments[MyArgIndex.ScaleLabel].TokenText.Trim('"'));
            }
            if (MyArgIndex.ScaleDecimal != -1)
            {
                if (ConstantNameParser.IsDefined(Arguments[MyArgIndex.ScaleDecimal].GetELCode()))
                {
                    scaleNDigit = System.Convert.ToInt16(ConstantNameParser.ParseToValue(Arguments[MyArgIndex.ScaleDecimal].GetELCode()));
                }
                else if (Arguments[MyArgIndex.ScaleDecimal] is SENumber)
                {
                    scaleNDigit = System.Convert.ToInt16(Arguments[MyArgIndex.ScaleDecimal].GetELCode());
                }
                else
                    throw new ELException("E0003", Arguments[MyArgIndex.ScaleDecimal].LineNumber, Arguments[MyArgIndex.ScaleDecimal].LinePosition
                        , Arguments[MyArgIndex.ScaleDecimal].TokenText.Trim('"'));
            }

            // Both colors default to the configured color for the plotN key; fill plots replace
            // them with two fixed values.
            col = PlotColorParser.Global.GetColor(StrPlotNumber);
            col2 = PlotColorParser.Global.GetColor(StrPlotNumber);

            visible = "-1,-1";
            // Style is 4 for K plots, 5 for fill plots, and 0 for line plots.
            if (MyPlotType == PlotType.K)
                style = 4;
            if (MyPlotType == PlotType.Fill)
            {
                style = 5;
                col = 0x0000FF;
                col2 = 0x00FF00;
            }

            this.MyPlot = new Plot(sTitle, plotNumber, col, col2, MyPlotType, style, width, serverid, axis, scaleNDigit, scaleLabel, hide, visible, false, line);

            // The type check runs before Set, so a plot whose type conflicts with an existing
            // number throws before the list is updated.
            CheckPlotType(Parser.CurrentScript);

            script.PlotList.Set(MyPlot);
        }

        /// <summary>
        /// Each position is a zero-based index into Arguments, where -1 means the option was not
        /// given.
        /// </summary>
        public class ArgIndex
        {
            // raw 인자 개수
            public int MaxPositionalCount { get; set; }
            public int MinPositionalCount { get; set; }

            public int Title { get; set; }
            public int add { get; set; }
            public int CheckBox { get; set; }
            public int Axis { get; set; }
            public int ScaleLabel { get; set; }
            public int ScaleDecimal { get; set; }
            public int BorderColor { get; set; }

            public ArgIndex()
            {
                Title = -1;
                add = -1;
                CheckBox = -1;
                Axis = -1;
                ScaleLabel = -1;
                ScaleDecimal = -1;
                BorderColor = -1;
            }
        }
    }
}

using System;
using System.Reflection;
using BrideVo.Script;
using BrideVo.Common;
using XQScriptParser.Node;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal class SESharedValueBase : SEBuiltinFunctionBase
    {
        /// <summary>
        /// SeriesSpace Functions 인지.
        /// GetField, GetQuote, Security 등이 이에 해당.
        /// </summary>
        public bool IsSeries
        {
            get;
            set;
        }
        /// <summary>
        /// Global Space Function인지.
        /// SHM_ELock, GetConfig 등이 이에 해당.
        /// </summary>
        public bool IsGlobal
        {
            get;
            set;
        }
        /// <summary>
        /// 주파수 상수 ELID.
        /// </summary>
        public string sFreq { get; protected set; }
        /// <summary>
        /// 주파수 상수 XSData.
        /// </summary>
        public int nFreq { get; protected set; }
        /// <summary>
        /// 주파수 지정 인자의 Index.
        /// </summary>
        public int FreqIdx { get; protected set; }
        /// <summary>
        /// 수정 주가 선택 인자의 Index.
        /// </summary>
        public int AdjustedIdx { get; protected set; }
        /// <summary>
        /// 점 사이의 문자열을 처리 할 지 결정하는 인자 인덱스 값.
        /// </summary>
        public int SpaceIdx { get; protected set; }
        /// <summary>
        /// SeriesSpace와 GlobalSpace의 Bif함수들의 각 인자 정보를 init하고 검사한다.
        /// </summary>
        /// <param name="sFunction"></param>
        /// <param name="scType"></param>
        /// <param name="args"></param>
        /// <param name="scriptDoc"></param>
        public override void InitFunction(string sFunction, ScriptType scType, SENodeList args, ScriptDoc scriptDoc)
        {
            CheckArgCount(sFunction, scType, args);

            if (BIFNameParser.Global.GetArgCount(FunctionLiteral) != -1)
            {
                CheckFixedArgCount();
            }
            else if (BIFNameParser.Global.GetArgCountBiggerThan(FunctionLiteral) != 0)
            {
                var szType = BIFNameParser.Global.GetSupportArgType(FunctionLiteral, 0);
                if (!BIFNameParser.Global.IsArgTypeCorrect(FunctionLiteral, 0, this.Arguments, false))
                {
                    throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, 1, szType);
                }
            }

            //========================================
            // 인자중 input 시리즈를 뽑은 것이 있으면 모두 Input 계산임.
            // MarketData는 제외
            // 예) W_High(MA(High, 5), 5)  MA(High, 5)는 input계산임
            IsInput = true;

            if (args != null)
            {
                foreach (SENode node in args)
                {
                    if (false == node.IsInput)
                    {
                        IsInput = node.IsInput;
                        break;
                    }
                }
            }
            Script = scriptDoc;
        }

        /// <summary>
        /// 인자 리스트 중 NamedParam이 시작되는 인덱스를 확인한다. 
        /// 중간에 NamedParam이 아닌 인자가 들어와 순서가 지켜지지 않은 경우 Exception을 일으킨다.
        /// </summary>
        /// <param name="args">인자 리스트(SENodeList).</param>
        /// <returns>NamedParam의 시작 인덱스, 시작이 없는 경우 -1 </returns>
        public int GetNamedParamStartIndex(SENodeList args)
        {
            int nStartIndex = -1;
            bool bFound = false;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (!bFound)
                    {
                        nStartIndex = i;
                        bFound = true;
                    }
                }
                else
                {
                    if (bFound)
                    {
                        throw new ELException("E1061", LineNumber, LinePosition);
                    }
                }
            }
            return nStartIndex;
        }
        /// <summary>
        /// 인자의 NamedParam문을 파싱하여 각 인자들의 인덱스를 구한다.
        /// 그후 Arguments 리스트의 NamedParam 인자 부분을 NamedParam.value로 대체한다.
        /// </summary>
        public void CalcNameParamIdx()
        {
            // Named arguments are resolved to indexes first, then each one is replaced by its bare
            // value, so later checks index Arguments directly.
            var nStartIndex = GetNamedParamStartIndex(Arguments);

            // All three indexes are reset to -1 first, so a call without named arguments leaves
            // them all marked as absent. AdjustedIdx is never set here, so it keeps its -1.
            this.SpaceIdx = -1;
            this.FreqIdx = -1;
            this.AdjustedIdx = -1;

            if (nStartIndex != -1)
            {
                for (var i = nStartIndex; i < Arguments.Count; i++)
                {
                    var sParam = Arguments[i] as SENamedParam;
                    switch (sParam.Name.ToLower())
                    {
                        case "space":
                            SpaceIdx = i;
                            break;
                        case "freq":
                            FreqIdx = i;
                            break;
                        default:
                            // Only "space" and "freq" are accepted as names, compared without
                            // regard to case. The error always reports "GetField" as the function
                            // name.
                            throw new ELException("E1059", sParam.LineNumber, sParam.LinePosition, "GetField", i + 1, sParam.Name);
                    }
                    // The named wrapper is dropped in place. A second call would find no
                    // SENamedParam left and would reset every index to -1.
                    Arguments[i] = sParam.Value;
                }
            }
        }

        /// <summary>
        /// 주파수 값에 따른 Freq값과 Adjusted 설정 업데이트.
        /// </summary>
        public void CheckFreq()
        {
            //========================================
            // Adjusted가 주어지고 Freq가 주어지지 않으면 에러
            //
            if (AdjustedIdx != -1 && FreqIdx == -1)
            {
                throw new ELException("E1083", LineNumber, LinePosition, "adjusted");
            }

            // With no frequency argument, sFreq and nFreq keep the defaults set by the
            // constructors, "FREQ::None" and 0.
            if (FreqIdx == -1)
            {
                return;
            }

            //========================================
            // 요구 주파수가 문자열이냐
            //
            if (!(Arguments[FreqIdx] is SEString))
            {
                throw new ELException("E1037", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition, this.NodeName, this.FreqIdx + 1, ELType.String);
            }
            //========================================
            // 주어진 주파수가 있는 주파수이냐
            //
            if (!ConstantNameParser.IsDefined(Arguments[FreqIdx].TokenText))
            {
                throw new ELException("E0003", Arguments[FreqIdx].LineNumber, Arguments[FreqIdx].LinePosition, Arguments[FreqIdx].TokenText.Trim('"'));
            }
            var sFreqStr = Arguments[FreqIdx].TokenText;
            nFreq = ConstantNameParser.ParseToObject<int>(sFreqStr);

            // When adjusted prices are requested, the frequency constant is swapped for its
            // adjusted variant. Example: nFreq 5 turns "X" into "XMinAdj", and nFreq 8 becomes
            // "AD".
            if (IsUseAdjusted())
            {
                if ((nFreq >= 2 && nFreq < 8) || (nFreq >= 17 && nFreq <= 40)) //  2분 ~ 월만등 / 1초 ~ 30초
                {
                    sFreqStr = "\"" + sFreqStr.Trim('"') + "MinAdj\"";
                }
                else if (nFreq == 8)//일
                {
                    sFreqStr = "\"" + "AD" + "\"";
                }
                else if (nFreq <= 9)//주
                {
                    sFreqStr = "\"" + "AW" + "\"";
                }
                else if (nFreq <= 10) //월
                {
                    sFreqStr = "\"" + "AM" + "\"";
                }
            }
            // nFreq is parsed again from the string that may have been rewritten, so it matches
            // sFreq.
            nFreq = ConstantNameParser.ParseToObject<int>(sFreqStr);
            sFreq = ConstantNameParser.ParseToValue(sFreqStr);
        }

        /// <summary>
        /// 수정 주가 선택자 조사.
        /// </summary>
        /// <returns></returns>
        public bool IsUseAdjusted()
        {
            var bRet = false;
            if (AdjustedIdx != -1)
            {
                if (!(Arguments[AdjustedIdx] is SEBoolean))
                {
                    throw new ELException("E1037", Arguments[AdjustedIdx].LineNumber, Arguments[AdjustedIdx].LinePosition, this.NodeName, this.AdjustedIdx + 1, ELType.Boolean);
                }
                bool.TryParse(Arguments[AdjustedIdx].GetELCode(), out bRet);
            }
            return bRet;
        }

        protected SESharedValueBase(SESharedValueBase node)
            : base(node)
        {
            BackReference = node.BackReference;

            IsSeries = node.IsSeries;
            IsGlobal = node.IsGlobal;

            // GetField, Security 계산때 값 설정
            sFreq = "FREQ::None";
            nFreq = 0;
        }


        protected SESharedValueBase(ELParserImp parser, SENodeList args = null)
            : base(parser, null)
        {
            Arguments = args;
            Parser = parser;

            // GetField, Security 계산때 값 설정
            sFreq = "FREQ::None";
            nFreq = 0;
            
        }
    }
}

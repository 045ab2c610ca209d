/*
 * Base class for trade-order builtin calls that validates their arguments and translates them.
 * InitFunction runs the shared argument-count and first-argument type checks, and works out
 * whether the call depends only on input series. CheckTradeNode limits the call to four arguments,
 * takes the first as the quantity, and passes the rest to CheckNameParam. CheckNameParam accepts
 * up to two positional arguments followed by named "label" and "sound" parameters, and fills the
 * public node fields. SetQuantity and SetPrice turn those fields into C++ argument text during
 * translation.
 */
using System;
using BrideVo.Script;
using BrideVo.Common;
using XQScriptParser.Node;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    class SETradeBase : SEBuiltinFunctionBase
    {
        /// <summary>
        /// These fields hold the argument nodes picked out by CheckTradeNode. priceNode, msgNode
        /// and soundNode stay null when the call does not supply them.
        /// </summary>
        public SENode quantityNode;
        public SENode priceNode;
        public SENode msgNode;
        public SENode soundNode;

        public override void InitFunction(string sFunction, ScriptType scType, SENodeList args, ScriptDoc scriptDoc)
        {
            // Function Argument 갯수 검증
            CheckArgCount(sFunction, scType, args);
            // Function Argument 타입 및 범위 검증
            if (BIFNameParser.Global.GetArgCount(FunctionLiteral) != -1)
            {
                // If a fixed argument count is registered for the function, the full fixed-count
                // check runs. Otherwise, when GetArgCountBiggerThan is non-zero, only argument 0
                // is checked against its supported type, and a failure is reported with E1037 as
                // argument 1.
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

            // IsInput stays true for a null or empty list, and becomes false as soon as any
            // argument is not an input computation.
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
        /// <param name="args">인자 리스트(SENodeList)</param>
        /// <param name="maxNonNamedParamIdx">Enum 타입 인자의 인덱스 : index 값 이전까지는 reseved 인자</param>
        /// <returns>NamedParam의 시작 인덱스, 시작이 없는 경우 -1 </returns>
        public int GetNamedParamStartIndex(SENodeList args, int maxNonNamedParamIdx)
        {
            // -1 is returned when no named parameter appears in the list.
            int nStartIndex = -1;   // 못찾았다. 
            bool bFound = false;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] is SENamedParam)
                {
                    if (false == bFound)
                    {
                        nStartIndex = i;
                        bFound = true;
                    }
                }
                else    // NamedParam이 아니에요
                {
                    // Any positional argument at index maxNonNamedParamIdx or beyond fails with
                    // E1052. With the limit of 2 used by CheckTradeNode, only indexes 0 and 1 may
                    // be positional.
                    if (i >= maxNonNamedParamIdx)
                    {
                        throw new ELException("E1052", LineNumber, LinePosition, FunctionLiteral, i + 1, args[i].Type);
                    }
                    // A positional argument that follows a named one breaks the required order and
                    // fails with E1061.
                    if (bFound)
                    {
                        // 다시 했는데 NamedParam이 아니네
                        throw new ELException("E1061", LineNumber, LinePosition);
                    }
                }
            }
            return nStartIndex;
        }


        public void CheckTradeNode()
        {
            int maxArgCnt = 4;
            // More than four arguments fail with E1035 before any other check runs.
            if (Arguments.Count > maxArgCnt)
            {
                throw new ELException("E1035", LineNumber, LinePosition, FunctionLiteral, maxArgCnt);
            }

            int nQuantityIdx = 0;
            // The quantity's type is not checked here; SetQuantity checks it later, during
            // translation.
            quantityNode = Arguments[nQuantityIdx];

            int nMaxNonNamedParamIdx = 2;
            CheckNameParam(nMaxNonNamedParamIdx);
        }

        public void CheckNameParam(int maxNonNamedParamIdx)
        {
            int nNamedParamIndex = GetNamedParamStartIndex(Arguments, maxNonNamedParamIdx);
            // The positional count is the index where named parameters start, or the whole list
            // length when none is named. For example, (10, 100, label="a") gives 2, so the price
            // sits at index 1.
            int nRealArgCnt = nNamedParamIndex != -1 ? nNamedParamIndex : Arguments.Count;

            int nPriceIdx = nRealArgCnt >= 2 ? 1 : -1;
            int nMsgIdx = -1;    // 메세지 인자 인덱스
            int nSoundIdx = -1;  // 사운드 인자 인덱스 

            if (nNamedParamIndex != -1)
            {
                for (int i = nNamedParamIndex; i < Arguments.Count; i++)
                {
                    var sParam = Arguments[i] as SENamedParam;
                    switch (sParam.Name.ToLower())
                    {
                        case "label":
                            nMsgIdx = i;
                            // Putting the value in place of the named parameter means later checks
                            // and translation see the plain value node at that index.
                            Arguments[i] = sParam.Value;
                            break;
                        case "sound":
                            nSoundIdx = i;
                            Arguments[i] = sParam.Value;
                            break;

                        // Any name other than label or sound, compared case-insensitively, fails
                        // with E1059.
                        default:
                            throw new ELException("E1059", sParam.LineNumber, sParam.LinePosition, FunctionLiteral, i + 1, sParam.Name);
                    }
                }
            }

            if (nPriceIdx != -1)
            {
                if (Arguments[nPriceIdx].Type != ELType.Number) //Parser에서 Number로 변환, SEMarket은 Number
                {
                    throw new ELException("E1037", LineNumber, LinePosition, FunctionLiteral, nPriceIdx + 1, ELType.Number);
                }
                priceNode = Arguments[nPriceIdx];
            }

            if (nMsgIdx != -1)
            {
                msgNode = Arguments[nMsgIdx];
                if (msgNode.Type != ELType.String)
                {
                    throw new ELException("E1037", msgNode.LineNumber, msgNode.LinePosition, FunctionLiteral, nMsgIdx + 1, ELType.String);
                }
                // A label whose source text is longer than 64 characters fails with E1080.
                if (msgNode.GetELCode().Length > 64)
                {
                    throw new ELException("E1080", msgNode.LineNumber, msgNode.LinePosition, nMsgIdx + 1, 64);
                }
            }
            if (nSoundIdx != -1)
            {
                soundNode = Arguments[nSoundIdx];
                if (soundNode.Type != ELType.String)
                {
                    throw new ELException("E1037", soundNode.LineNumber, soundNode.LinePosition, FunctionLiteral, nSoundIdx + 1, ELType.String);
                }
            }
        }

        /// <summary>
        /// 수량 인자를 처리한다.
        /// </summary>
        /// <param name="Quantity"></param>
        /// <param name="translator"></param>
        /// <param name="bBreak"></param>
        /// <param name="nTab"></param>
        /// <returns></returns>
        public string SetQuantity(SENode Quantity, IELTranslator translator, bool bBreak, int nTab)
        {
            if (Quantity.Type != ELType.Number)
            {
                // A quantity that is not a Number is reported only here, at translation time, with
                // E1052 as argument 1.
                throw new ELException("E1052", LineNumber, LinePosition, FunctionLiteral, 1, Quantity.GetELCode());
            }
            return Quantity.NodeTranslate(translator, bBreak, nTab);
        }

        /// <summary>
        /// 가격 인자를 처리한다.
        /// </summary>
        /// <param name="Price"></param>
        /// <param name="translator"></param>
        /// <param name="bBreak"></param>
        /// <param name="nTab"></param>
        /// <returns></returns>
        public string SetPrice(SENode Price, IELTranslator translator, bool bBreak, int nTab)
        {
            if (Price == null)
            {
                // The price becomes a pair of C++ arguments. No price gives "1, 0", an SEMarket
                // node gives "2, 0", and any other price p gives "0, p".
                return string.Format("{0}, 0", 1);
            }
            else if (Price is SEMarket)
            {
                return string.Format("{0}, 0", 2);
            }
            else //Number 인 경우
            {
                return string.Format("{0}, {1}", 0, Price.NodeTranslate(translator, bBreak, nTab));
            }
        }

        public ScriptType scripttype = ScriptType.AutoTrade; // defatult value

        protected SETradeBase(SETradeBase node)
            : base(node)
        {
            // The back-reference is copied explicitly from the source node.
            BackReference = node.BackReference;
        }


        protected SETradeBase(ELParserImp parser, SENodeList args = null)
            : base(parser, null)
        {
            // Arguments is set directly from the given list, which may be null; the base
            // constructor receives null in its place.
            Arguments = args;
            Parser = parser;
        }
    }
}

/*
 * Parses an IsMarketPrice call with a price expression and an optional frequency literal, and
 * emits a BIF:: call. The constructor caps the argument count at two, counts the positional
 * arguments before any named one, and assigns the price to position 0 and the frequency to
 * position 1. The frequency must be a defined constant string, and it is stored as an int. Back
 * references are ignored, and Clone copies the indices, the price node and the frequency.
 */
using System;
using XQScriptParser.Object;
using BrideVo.Common;
using BrideVo.Script;

namespace XQScriptParser.Node
{
    /// <summary>
    /// function : IsMarketPrice(x, ...)
    /// parser node to isMarketPrice function.
    /// </summary>
    internal class SEIsMarketPrice : SETradeBase
    {
        /// <summary>
        /// Position of the frequency argument, or -1 when only one positional argument is given.
        /// </summary>
        public int nFreqIdx = 0;
        /// <summary>
        /// Position of the price argument; set to -1 only when there is no positional argument.
        /// </summary>
        public int nPriceIdx = 0;

        public int Freq { get; protected set; }
        public SENode Price { get; protected set; }

        public SEIsMarketPrice(ELParserImp Parser, string strFuncName, SENodeList args)
            : base(Parser, null)
        {
            InitFunction(strFuncName, (ScriptType)Parser.CurrentScript.Scripttype, args, Parser.CurrentScript);

            if (args.Count > 2)
            {
                throw new ELException("E1035", LineNumber, LinePosition, strFuncName, 2);
            }

            // Named arguments end the positional list, e.g. with two arguments of which the second
            // is named, nCount is 1 and only the price is positional.
            int nNamedStartIdx = GetNamedParamStartIndex(args, 2);

            int nCount = nNamedStartIdx != -1 ? nNamedStartIdx : args.Count;

            nPriceIdx = nCount >= 1 ? 0 : -1;
            nFreqIdx = nCount >= 2 ? 1 : -1;

            Price = Arguments[nPriceIdx];
            // Freq defaults to 0 when no frequency argument is given, and that 0 is what the
            // translated call carries.
            Freq = 0;

            if (nFreqIdx != -1)
            {
                // The frequency must be a string literal (E1037) naming a defined constant (E0003,
                // reported without its quotes).
                if ((Arguments[nFreqIdx] is SEString) == false)
                {
                    throw new ELException("E1037",
                        Arguments[nFreqIdx].LineNumber, Arguments[nFreqIdx].LinePosition, NodeName, nFreqIdx + 1, ELType.String);
                }

                if (ConstantNameParser.IsDefined(Arguments[nFreqIdx].TokenText) == false)
                {
                    throw new ELException("E0003",
                        Arguments[nFreqIdx].LineNumber, Arguments[nFreqIdx].LinePosition, Arguments[nFreqIdx].TokenText.Trim('\"'));
                }

                Freq = ConstantNameParser.ParseToObject<int>(Arguments[nFreqIdx].TokenText);
            }
        }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            return string.Format("BIF::{0}(this, {1}, {2})", FunctionLiteral, Price.NodeTranslate(translator, bBreak, nTab), Freq);
        }

        public override SENode NodeToBackRef(ELParserImp Parser, SENode nodeBB)
        {
            // Any back reference is dropped, and the node itself is returned unchanged.
            return this;
        }

        public SEIsMarketPrice(SEIsMarketPrice node)
            : base(node)
        {
            nFreqIdx = node.nFreqIdx;
            nPriceIdx = node.nPriceIdx;
            // The clone shares the same Price node object as the source.
            Price = node.Price;
            Freq = node.Freq;
        }

        public override SENode Clone()
        {
            return new SEIsMarketPrice(this);
        }
    }
}

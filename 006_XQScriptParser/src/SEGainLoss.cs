using BrideVo.Script;
using DJLibrary.Finance;
using DJLibrary.Data;
using DJLibrary.Analysis.Price;
using XQScriptParser.Var;
using XQScriptParser.Object;
using XQScriptParser.Node;
using BrideVo.Common;

using DJLibrary.Analysis.Base;
using Antlr.Runtime;
using Antlr.Runtime.Misc;
using Antlr;
using System.Runtime.CompilerServices;

using BIF = BrideVo.Common.BIF;

using DJLibrary.Calculator;
using DJLibrary.Analysis.Momentum;
using DJLibrary.Analysis.Volume;
using DJLibrary.Analysis.Trend;
using DJLibrary.Analysis.Commodity;
using DJLibrary.Analysis.Other;
using DJLibrary.Analysis.Volatility;
using DJLibrary.Analysis.Cycle;
using DJLibrary.Analysis.Business;
using DJLibrary.DLE.Translator;
using DJLibrary.Strategy;
using XQScriptParser.Object;
using DJLibrary.Analysis;
using BrideVo.TimeLine;
using DJLibrary.Analysis.StatiticOperator;
using Technology;
using DJLibrary.Analysis.Statitic;
using XQScriptObj;
using DJLibrary.Analysis.Momentum;

namespace XQScriptParser
{
    /// <summary>
    /// Trade result node that emits a call into TradeBIF with the function name given at parse
    /// time.
    /// </summary>
    class SEGainLoss : SETradeBase
    {
        #region Private Fields
        private ELNodeInfo info;
        private ELParserImp parser;
        private SENodeList args;
        private bool isStrategy;
        #endregion

        public SEGainLoss(ELNodeInfo info, ScriptType Scripttype, string FunctionName, SENodeList args)
            : base(info, FunctionName, args)
        {
            // The script type decides whether the function is allowed in this script.
            InitFunction(Scripttype);
        }
        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            // Example: FunctionLiteral "GainLoss" gives "TradeBIF::GainLoss(this)".
            return "TradeBIF::" + FunctionLiteral + "(this)";
        }
    }
}

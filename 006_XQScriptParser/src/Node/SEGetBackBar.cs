/*
 * Node for a built-in whose optional first argument names a frequency. After InitFunction
 * validates the call, that argument must be a string literal whose text IsDefined accepts. Its
 * text is then parsed into the frequency text placed in the emitted call and into an integer.
 * Translation emits BIF::<name>(this, freq), with FREQ::None when no argument was given.
 * Back-reference handling is inherited.
 */
using BrideVo.Common;
using XQScriptParser.Object;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace XQScriptParser.Node
{
  internal class SEGetBackBar : SEBuiltinFunctionBase
  {
    private string Freq { get; set; }
    private int nFreq { get; set; }

    public SEGetBackBar(ELParserImp Parser, string strFuncName,
    SENodeList args) : base(Parser, null)
    {
            InitFunction( strFuncName, (BrideVo.Script.ScriptType) Parser.CurrentScript.Scripttype, args, Parser.CurrentScript );

      var nFreqIdx = args.Count >= 1 ? 0 : -1;

      // These defaults stand when the call has no argument.
      Freq = "FREQ::None";
      nFreq = 0;

      if( nFreqIdx != -1 )
      {
        if( !( Arguments[ nFreqIdx ] is SEString ) )
        {
          throw new ELException( "E1037", Arguments[ nFreqIdx ].LineNumber, Arguments[ nFreqIdx ].LinePosition,
                                 new object[] { NodeName, nFreqIdx + 1, ELType.String } );
        }

        if( !Arguments[ nFreqIdx ].TokenText.IsDefined() )
        {
          throw new ELException( "E0003", Arguments[ nFreqIdx ].LineNumber, Arguments[ nFreqIdx ].LinePosition,
                                 new object[] { Arguments[ nFreqIdx ].TokenText.Trim( '"' ) } );
        }

        // The emitted call uses only Freq; nFreq is stored and carried over by the copy
        // constructor.
        Freq = Arguments[ nFreqIdx ].TokenText.ParseToValue();
        nFreq = Arguments[ nFreqIdx ].TokenText.ParseToObject<int>();
      }
    }

    public SEGetBackBar(SEGetBackBar node) : base(node)
    {
      Freq = node.Freq;
      nFreq = node.nFreq;
    }

    public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
    {
            return string.Format("{0}::{1}(this, {2})",
                                 STRING_BUILTIN_FUNC_NAME, FunctionLiteral, Freq );
    }

    public override SENode Clone()
    {
      return new SEGetBackBar(this);
    }
  }
}

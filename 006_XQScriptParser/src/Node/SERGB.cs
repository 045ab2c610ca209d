/*
 * Turns an RGB(r, g, b) script call into one integer colour code. The constructor parses the three
 * arguments as integer text, range-checks them through the RGBChecker extension, and keeps them in
 * an RGB value. GetColorCode packs that value, and both translation and plot-style handling use
 * it.
 */
using BrideVo.Common;
using BrideVo.Script;
using System;
using System.Drawing;
using System.Globalization;
using XQScriptParser.Object;

namespace XQScriptParser.Node
{
    internal static class RGBExtension
    {
        /// <summary>
        /// Each component must lie in 0..255. The error gives the 1-based argument number and the
        /// bounds, e.g. a green of 300 reports position 2.
        /// </summary>
        public static void RGBChecker(this RGB rgb , SERGB node)
        {
            if (rgb.Red < 0 || 255 < rgb.Red)
                throw new ELException("E1074", node.LineNumber, node.LinePosition, new object[] { node.FunctionLiteral, 1, 0, 255 });
            if (rgb.Green < 0 || 255 < rgb.Green)
                throw new ELException("E1074", node.LineNumber, node.LinePosition, new object[] { node.FunctionLiteral, 2, 0, 255 });
            if (rgb.Blue < 0 || 255 < rgb.Blue)
                throw new ELException("E1074", node.LineNumber, node.LinePosition, new object[] { node.FunctionLiteral, 3, 0, 255 });
        }
    }
    public class RGB
    {
        public int Red { get; protected set; }
        public int Green { get; protected set; }
        public int Blue { get; protected set; }

        public RGB(int r,int g,int b)
        {
            Red = r;
            Green = g;
            Blue = b;
        }   
    }
    internal class SERGB : SEBuiltinFunctionBase
    {
        private RGB m_rgb;

        public SERGB(ELParserImp Parser, string strFuncName, SENodeList args) 
        : base(Parser, args)
        {
            InitFunction(strFuncName, ScriptType.Function, args, Parser.CurrentScript);
            // Arguments must be integer literals. Text such as a variable name fails int.Parse
            // with a FormatException before the range check runs.
            m_rgb = new RGB(int.Parse(Arguments[0].GetELCode()), int.Parse(Arguments[1].GetELCode()), int.Parse(Arguments[2].GetELCode()));
            m_rgb.RGBChecker(this);
        }
        
        
        /// <summary>
        /// m_rgb is copied so that a cloned node's GetColorCode uses the same colour.
        /// </summary>
        public SERGB(SERGB rgb)
            : base(rgb)
        {
            m_rgb = rgb.m_rgb == null ? null : new RGB(rgb.m_rgb.Red, rgb.m_rgb.Green, rgb.m_rgb.Blue);
        }

        // DEEP-COPY METHOD
        public override SENode Clone() { return new SERGB(this); }

        public override string NodeTranslate(IELTranslator translator, bool bBreak, int nTab)
        {
            
            return string.Format("{0}", GetColorCode());
        }

        public int GetColorCode()
        {
            // The colour is formatted as #RRGGBB hex, the # is stripped and the rest parsed as
            // hex, so red is the high byte. RGB(255,0,0) gives FF0000, which is 16711680.
            return int.Parse(ColorTranslator.ToHtml(Color.FromArgb(m_rgb.Red, m_rgb.Green, m_rgb.Blue)).TrimStart('#'),NumberStyles.HexNumber);
        }
    }
}

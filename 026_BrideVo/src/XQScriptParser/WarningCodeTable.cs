/*
 * Defines the parser's warning codes and an exception type that carries a warning's message and
 * source position. ELWarning's main constructor looks up the code's template in one of three
 * resource tables, chosen by the process-wide GlobalConfig.ErrMsgCulture, and fills its slots with
 * string.Format. The other constructor takes a finished message and sets no code.
 */
using System;
using System.Text;
using Antlr;
using System.Resources;
using BrideVo;
using BrideVo.Common;

namespace XQScriptParser
{
    /// <summary>
    /// Each constant is a key into the warning resource tables. Its trailing comment shows the
    /// template, whose {n} slots are filled in order from the constructor's arguments.
    /// </summary>
    public class WarningCodeTable
    {
        public const string WARN_WRONG_FNC_ARG = "W0001";//.SOWarn.W0001=函数 {0} 的第 {1} 个参数定义错误: {2}
        public const string WARN_DEPRECATED_USE_INSTEAD = "W0002";// .SOWarn.W0002={0} 特性已经废弃，请使用 {1} 来替代
        public const string WARN_DEPRECATED = "W0003";//.SOWarn.W0003={0} 特性已经废弃，不再推荐使用
        /// <summary>
        /// 如果多个内部指标访问需使用es.GetFieldDate(fieldname, offset) ,其中fieldName可以使用变量
        /// </summary>
        public const string WARN_USING_BB_FNC_VARIABLE_ARG = "W0004";//.SOWarn.W0004=建议改用['{0}'].{1}提高性能
    }
    public class ELWarning : Exception
    {
        public int SrcLineNumber
        {
            get
            {
                return NodeInfo.LineNumber;
            }
        }
        public int SrcPosition
        {
            get
            {
                return NodeInfo.LinePosition;
            }
        }
        public ELNodeInfo NodeInfo
        {
            get;
            private set;
        }
        public string WarningCode
        {
            get;
            private set;
        }
        /// <summary>
        /// The message is built before the body runs, so a code with no resource entry or too few
        /// arguments for the template throws here.
        /// </summary>
        public ELWarning(string strWarnCode, ELNodeInfo info, params object[] strArgs) : base(FormatWarningMsg(strWarnCode, strArgs))
        {
            WarningCode = strWarnCode;
            NodeInfo = info;
        }
        /// <summary>
        /// Used when the text is already final, so WarningCode stays null.
        /// </summary>
        public ELWarning(ELNodeInfo info, String msg) : base(msg)
        {
            NodeInfo = info;
        }
        static private string FormatWarningMsg(string strWarnCode, params object[] strArgs)
        {
            return string.Format(ELWarning.GetWarnMsg(strWarnCode), strArgs);
        }

        /// <summary>
        /// Only the global culture is read here, with no per-thread override as error messages
        /// have. Any culture other than EN, CH or CN reaches the throw below.
        /// </summary>
        public static string GetWarnMsg(string strWarnCode)
        {
            if (GlobalConfig.ErrMsgCulture == GlobalConfig.CULTURE.EN)
                return WarningMsgTableEn.ResourceManager.GetString(strWarnCode, WarningMsgTableEn.Culture);
            else if (GlobalConfig.ErrMsgCulture == GlobalConfig.CULTURE.CH)
                return WarningMsgTableCh.ResourceManager.GetString(strWarnCode, WarningMsgTableCh.Culture);
            else if (GlobalConfig.ErrMsgCulture == GlobalConfig.CULTURE.CN)
                return WarningMsgTableCn.ResourceManager.GetString(strWarnCode, WarningMsgTableCn.Culture);
            throw new Exception("Load warning msg failed");
        }
    }
}

using System;
using System.Linq;
using System.Text;
using Antlr;
using System.Resources;
using BrideVo;
using BrideVo.Common;
using System.Threading;

namespace XQScriptParser
{
    /// <summary>
    /// Error code const string
    /// </summary>
    public class ErrorCodeTable
    {
        /// <summary>
        /// Codes are the resource keys looked up by ElException.GetErrMsg, so each value must match
        /// a key in every language table; a code with no entry yields a null format string and
        /// string.Format throws ArgumentNullException when the exception is built.
        /// </summary>
        public const string ERR_NOTLOADED = "E0001";// .SOError.E0001=This script hasn't been loaded or it has error(s)
        public const string ERR_INTERNAL = "E0002";// .SOError.E0002=Internal error: {0}
        public const string ERR_LEXICAL = "E0003";// .SOError.E0003= Lexical Error
        public const string ERR_SYNTAX = "E0004";// .SOError.E0004= "Syntax Error"
        public const string ERR_COMMENT = "E0005";// .SOError.E0005= "Multiline comment is not closed"

        /// <summary>
        /// The E1xxx codes are semantic errors found after parsing; the E0xxx codes above cover
        /// loading, internal, lexical and syntax failures.
        /// </summary>
        public const string ERR_INVALID = "E1001";// .SOError.E1001={0} 的定义无效 {0}"

        public const string ERR_INVALID_FUNCARGS = "E1004";// .SOError.E1004=函数 {0} 参数无效: {1}"
        public const string ERR_INVALID_VARNAME = "E1005";// .SOError.E1005=非法变量名:{0}
        public const string ERR_DUPLICATE_VARNAME = "E1006";// .SOError.E1006={0} 的名称与之前定义的 {1} {2} 重复，请改用其它名字"
        public const string ERR_UNDECLARED_VARIABLE = "E1008";// .SOError.E1008=使用的变量 {0} 没有声明"
        public const string ERR_INVALID_ARRAY_DECLARATION = "E1009";// .SOError.E1009={0} 数组类型变量声明语法错误".
        public const string ERR_INVALID_ARRAY_REFERENCE = "E1010";// .SOError.E1010={0} 变量数组引用语法错误".
        public const string ERR_UNKNOWN_IDENTIFIER = "E1013";// .SOError.E1013=无法识别的标识符 {0}".
        public const string ERR_TYPES_ARE_NOT_COMPATIBLE = "E1015";// .SOError.E1015={0} 类型 {1} 与 数据类型 {2} 不兼容".
        public const string ERR_VARIABLE_TYPE = "E1016";// .SOError.E1016={0} 需要类型 {1} 而不是 {2}".
        public const string ERR_INVALID_NAMESPACE = "E1017";// .SOError.E1017=数据 {0} 所属的根分类 {1} 与当前指标属性的根分类 {2} 不符.
        public const string ERR_ARRAY_VAR_OR_REFINPUT_EXPECTED = "E1018";// .SOError.E1018=表达式 {0} 必须是一个变量名 或 指标引用.
        public const string ERR_SIMPLE_VAR_NO_BACKREF = "E1020";// .SOError.E1020=非函数参数指定的变量 {0} ，不可对前面第 {1} 期数据引用".
        public const string ERR_FUNC_REF_SELF = "E1021";// .SOError.E1021=指标 {0} 不能引用自己的前面 {1} 期数据" 
        public const string ERR_WRONG_INPUT_EXPR = "E1022";// .SOError.E1022=错误的FFInput表达式: {0} ,输入定义不属于当前类型".
        public const string ERR_INPUT_TYPE = "E1023";// .SOError.E1023=错误的FFInput类型: {0}.
        public const string ERR_FIELD_NO_BACK_REF = "E1024";// .SOError.E1024=数据字段 {0} 无法包含对前面第 {1} 期数据的引用".
        public const string ERR_EXPECT_LOGICAL_EXPR = "E1025";// .SOError.E1025={0} 需要逻辑表达式".
        public const string ERR_INVALID_BREAK = "E1026";// .SOError.E1026=Break需要在循环语句中定义".
        public const string ERR_UNVERIFIED_FUNC = "E1027";// .SOError.E1027=内部指标 {0} 还没有验证通过".
        public const string ERR_INVALID_INPUT = "E1028";// .SOError.E1028=无效的数据输入源 {0}. FFInput表格未定义".
        public const string ERR_INVALID_EXPR = "E1029";// .SOError.E1029={0} 无效的表示式".
        public const string ERR_X_NOT_SUPPORT_IN_Y = "E1030";// .SOError.E1030={0} 无法使用 {1} 语言环境".
        public const string ERR_NOT_SUPPORT_ID = "E1031";// .SOError.E1031={0} 标识符不可使用".
        public const string ERR_ASSIGN_HISTORY_VALUE = "E1032";// .SOError.E1032=变量 {0} 不能引用前面第 {1} 期得数据，因为它被赋值了".
        public const string ERR_NOT_ARRAY = "E1033";// .SOError.E1033={0} 不是一个Array变量".
        public const string ERR_OFFSET = "E1034";// .SOError.E1034=Offset {0} 不可用。对变量引用偏移量最大不可超过 {1}".
        public const string ERR_WRONG_COUNT_FNC_ARG = "E1035";// .SOError.E1035=函数 {0} 应该有 {1} 个参数但只提供了 {2} 个.
        public const string ERR_WRONG_COUNT_N_OR_MORE_FNC_ARG = "E1036";// .SOError.E1036=函数 {0} 至少应该有 {1} 个参数但只提供了 {2} 个.
        public const string ERR_WRONG_FNC_ARG = "E1037";// .SOError.E1037=函数 {0} 的第 {1} 个参数定义错误: {2}".
        public const string ERR_WRONG_COUNT_MORE_FNC_ARG = "E1038";// .SOError.E1038=函数 {0} 至多应该有 {1} 个参数但却提供了 {2} 个".
        public const string ERR_WRONG_USE_FIELD = "E1039";// .SOError.E1039=标识符 {0} 不可作为指标属性名(第{1}行,第{2}列).
        public const string ERR_WRONG_USE_IDEN = "E1040";// .SOError.E1040=未知标识符 {0} (第{1}行,第{2}列).

        public const string ERR_SYNTAX_EOF = "E1041";// .SOError.E1041="请检查语法是否完整"
        /// <summary>
        /// In E1042 to E1045 the position comes first as {0},{1} and the two types follow as
        /// {2},{3}, so callers must pass the arguments in that order.
        /// </summary>
        public const string ERR_TYPES_ARE_NOT_COMPATIBLE_BINARY_OPERAND = "E1042";// .SOError.E1042="类型 {2} 与类型 {3} 的运算不兼容 （操作数） 发生在: {0},{1}"
        public const string ERR_TYPES_ARE_NOT_COMPATIBLE_BINARY_OPERATOR = "E1043";// .SOError.E1043="类型 {2} 与类型 {3} 的运算不兼容 （操作符） 发生在: {0},{1}"
        public const string ERR_TYPES_ARE_NOT_COMPATIBLE_UNARY = "E1044";// .SOError.E1044="类型 {2} 与类型 {3} 的运算不兼容 （单目运算符） 发生在 {0},{1}"
        public const string ERR_TYPES_ARE_NOT_COMPATIBLE_FOR = "E1045";// .SOError.E1045="类型 {2} 与类型 {3} 的运算不兼容 （for语句） 发生在: {0},{1}"
        public const string ERR_INVALID_EMPTY_STATEMENT = "E1046";// .SOError.E1046="语法定义错误：缺少右大括号"
        public const string ERR_CASE_EXPR = "E1047";// .SOError.E1047="语法定义错误：case语句不完整"

        public const string ERR_INPUT_ARRAY_NO_INDICE = "E1048";// .SOError.E1048="数组类型的 FFInput(对应变量：{0}) 需要指定数组索引"
        public const string ERR_INPUT_NOT_ARRAY_WITH_INDICE = "E1049";// .SOError.E1049="非数组类型的 FFInput(对应变量：{0}) 无需指定数组索引"

        public const string ERR_ILLEGAL_VAR_NAME = "E1050";// .SOError.E1050="Illegal variable name , {0} contain illegal character {1} "

        public const string ERR_ERR_USE_OUTPUTFIELD = "E1051";// .SOError.E1051=不可使用 {0} {1}，输出数据{1} 只能用在函数参数和赋值语句的左值".
        public const string ERR_WRONG_FNC_ARG_REVERSE = "E1052";// .SOError.E1052=函数 {0} 的第 {1} 个可选参数Result可用选项的定义错误: {2}"
        public const string ERR_EMPTY_SCRIPT = "E1053";// .SOError.E1053=空指标脚本不能编译"

        public const string ERR_NOT_SUPPORT_StartWith = "E1054";// .SOError.E1054=数据字段名不支持用 {0} 开头"
        public const string ERR_O_FIELD_NOT_SUPPORT_GETFIELDDATE = "E1055";// .SOError.E1055=输出数据 {0} 不支持 GetFieldDate 访问方式"

        public const string ERR_DUPLICATE_INPUT_NAME = "E1056";// .SOError.E1056=引用输入源中的名称 {0} 存在重复".

        public const string ERR_INVALID_PATH = "E1057";// .SOError.E1057=路径中的特殊字符仅支持 '@'(当前数据)和'\'(根路径)".
        public const string ERR_INVALID_SYMBOLID = "E1058";// .SOError.E1058=提供的标的{1}无效：{0}，".

        public const string ERR_INVALID_NAMEDPARAMETER = "E1059";// .SOError.E1059=未知的有名参数标识: {0}".
        public const string ERR_NOT_SUPPORT_NAMEDPARAMETER = "E1060";// .SOError.E1060=函数 {0} 不支持有名参数，位置参数应该在该参数之前".
        public const string ERR_NAMEDPARAM_BEFORE_POSPARAM = "E1061";// .SOError.E1061=有名参数：{0} 应该在所有的位置参数之前".

        public const string ERR_LACK_REQUIREDPARAM = "E1062";// .SOError.E1062=函数 {0} 还缺少必需的参数定义: {1}".     
        public const string ERR_MULTI_OUTPUTFIELD_ORDER = "E1063";// .SOError.E1063={0} 和 {1} 对 {2} 不可以因为不兼容而共用".
        public const string ERR_PARAMETER_INPUT = "E1064";// .SOError.E1064=FFInput {0} 引用内部指标 请不要使用括号\"()\".
        public const string ERR_DIFFERENT_TYPE = "E1065";// .SOError.E1065={0}参数预期类型应为{1}， 实际{2}.
        public const string ERR_DUPLICATE_KEY = "E1066";// .SOError.E1066=输入{0} 拆分的key有重复{1}.
        public const string ERR_WRONG_FNC_ARG2 = "E1067";// .SOError.E1067=函数 {0} 的第 {1} 个参数定义错误: {2}".
        public const string ERR_WRONG_COUNT_FNC_ARG2 = "E1068";// .SOError.E1068=函数 {0} 需要定义{1}个索引 但只提供了 {2} 个.
        public const string ERR_WRONG_FUC_ARG3 = "E1069";// .SOError.E1069=函数 {0} 的第 {1} 个参数 {2} 个数与类型数不一致.
        public const string ERR_DIFFERENT_VALUE_TYPE = "E1070";// .SOError.E1070={0}变量值类型应为{1}， 实际{2}.
        public const string ERR_FIELD_NOT_SUPPORT_PARAM = "E1071";// .SOError.E1071={0} 不支持赋值，输出数据不支持调仓参数".

        public const string ERR_ONLY_LITERAL = "E1072";// .SOError.E1072=函数{0}的第{1}个参数，仅支持常量表达式。"
        public const string ERR_PARAM_COMPARE = "E1073";// .SOError.E1073=函数{0}的参数，字符串{1} {2}字符串{3}。"
        public const string ERR_OUT_RANGE = "E1074";// .SOError.E1074=函数{0}的参数，{1}范围超上限"
        public const string ERR_OUT_RANGE2 = "E1075";// .SOError.E1075=函数{0}的参数，{1}范围超下限."

        public const string ERR_NUMBER_COMPARE = "E1076";// .SOError.E1076=函数{0}的参数，数字{1} {2}数字{3}"
        public const string ERR_PLOT_NO_SUPPORT_BACK_REF = "E1077";// .SOError.E1077={0}输出子图内不支持回溯计算".

        public const string ERR_NOT_OPERATED = "E1078";// .SOError.E1078={0}参数，{1}标识符未操作"
        public const string ERR_CYCLIC_REFERENCE = "E1079";// .SOError.E1079=参数{0}与参数{1}不允许相互引用"
        public const string ERR_STRING_LONGER_THAN = "E1080";// .SOError.E1080=函数{0}的第{1}个参数{2}长度必须大于等于{3}"

        public const string ERR_NOT_ALLOW_BEGINNING_WORD = "E1081";// .SOError.E1081=函数{0}的第{1}个参数{2}不允许以{3}开头"
        public const string ERR_NOT_SIPPORT_FIELD_NAME = "E1082";// .SOError.E1082=输出数据{0}不支持{1}"
        public const string ERR_NOT_SPECIFY_FREQ = "E1083";// .SOError.E1083=编译器无法确定输出字段{0}的频率。使用数据字段{1}无法确定唯一频率，请明确指定输出数据的频率（通过‘\'符号）"
        public const string ERR_WRONG_ARG_WITH_WHITESPACE = "E1084";// .SOError.E1084=函数{0}的第{1}个参数{2}不允许出现空格"

        public const string ERR_NOT_SUPPORT_BACKREF = "E1085";// .SOError.E1085=输出数据{0}不支持{1}的分量赋值"
        /// <summary>
        /// Codes from here on carry no inline message text; their wording lives only in the
        /// resource tables.
        /// </summary>
        public const string ERR_NOT_USE_TWO_PLOT_SYNTAX = "E1086";
        public const string ERR_FUNC_USE_TOO_MANY_TIMES = "E1087";
        public const string ERR_FUNC_NOT_USE_FIELD = "E1088";

        public const string ERR_FIELD_NOT_SUPPORT_FREQ = "E1089";
        public const string ERR_NOT_SUPPORT_ARRAY_INPUT = "E1090";

        public const string ERR_FIELD_NOT_SUPPORT_FREQ_IN_SCRIPTYPE = "E1091";
        public const string ERR_SPLIT_A_STRING = "E1092";
        public const string ERR_FUNC_REF_ARG_USE_BB = "E1093";

        public const string ERR_CANNOT_BE_ASSIGNED = "E1094";
        public const string ERR_WRONG_USE_GIVE_SUGGEST = "E1095";

        public const string ERR_INVALID_WITHIN_BLOCK = "E1096";

        public const string ERR_WRONG_FUC_ARG_NAMEDPARAMETER = "E1097";
        public const string ERR_INPUT_TOO_MUCH = "E1098";
        public const string ERR_TOO_MANY_PLOTS = "E1099";

        public const string ERR_SOME_INPUT_TOO_MUCH = "E1100";
        public const string ERR_SAME_INDICATOR_CAN_ONLY_USE_N_TIMES = "E1101";

        public const string ERR_REPEATED_TRADE_LABEL = "E1102";

    }
    /// <summary>
    /// Exception used to output some error infos.
    /// </summary>
    public class ELException : Exception
    {
        /// <summary>
        /// Line number of the source file where the error happen
        /// </summary>
        public int SrcLineNumber
        {
            // Returns -1 when the exception was raised without node info, so callers can tell "no
            // position" from a real line.
            get
            {
                return NodeInfo?.LineNumber ?? -1;
            }
        }
        /// <summary>
        /// Line position of the source file where the error happen 
        /// </summary>
        public int SrcPosition
        {
            // Same -1 fallback as SrcLineNumber when NodeInfo is null.
            get
            {
                return NodeInfo?.LinePosition ?? -1;
            }
        }
        /// <summary>
        /// Node info
        /// </summary>
        public ELNodeInfo NodeInfo
        {
            get;
            private set;
        }
        /// <summary>
        /// Error Code of the exception
        /// </summary>
        public string ErrorCode
        {
            get;
            private set;
        }
        /// <summary>
        /// Create Exception by Error code
        /// </summary>
        /// <param name="strErrCode">Error code</param>
        /// <param name="info">Node info of the error node</param>
        /// <param name="strArgs">args which pass to format the error message</param>
        public ELException(string strErrCode, ELNodeInfo info, params object[] strArgs) : base(FormatExceptionMsg(strErrCode, strArgs))
        {
            ErrorCode = strErrCode;
            NodeInfo = info;
        }
        /// <summary>
        /// Create Exception by Error code at a line and 0-based column (callers that keep the
        /// position as two numbers).
        /// </summary>
        /// <summary>
        /// Create Exception by Error code, with no position (the caller's node gives none).
        /// </summary>
        public ELException(string strErrCode) : this(strErrCode, (ELNodeInfo)null)
        {
        }
        public ELException(string strErrCode, int nLine, int nPos, params object[] strArgs) : this(strErrCode, new ELNodeInfo(nLine, nPos), strArgs)
        {
        }
        /// <summary>
        /// This overload takes a ready-made message and leaves ErrorCode null, so code that
        /// switches on ErrorCode must handle null.
        /// </summary>
        public ELException(ELNodeInfo info, String msg) : base(msg)
        {
            NodeInfo = info;
        }
        /// <summary>
        /// Format exception message by error code and args
        /// </summary>
        /// <param name="strErrCode"></param>
        /// <param name="strArgs"></param>
        /// <returns></returns>
        static private string FormatExceptionMsg(string strErrCode, params object[] strArgs)
        {
            // Placeholders beyond the supplied args throw FormatException; extra args are ignored.
            return string.Format(ELException.GetErrMsg(strErrCode), strArgs);
        }

        /// <summary>
        /// AsyncLocal, not ThreadStatic, so the override follows an async call across awaits and
        /// thread-pool hops, and a value set inside a child flow does not leak back to the caller.
        /// </summary>
        private static System.Threading.AsyncLocal<GlobalConfig.CULTURE?> s_threadCulture = new AsyncLocal<GlobalConfig.CULTURE?>();
        /// <summary>
        /// Parsing is case-insensitive against GlobalConfig.CULTURE names, so "en" and "EN" both
        /// work. Null, empty or an unknown name clears the override rather than throwing, and
        /// lookups then fall back to GlobalConfig.ErrMsgCulture.
        /// </summary>
        public static void SetThreadCulture(String lang)
        {
            if (String.IsNullOrEmpty(lang))
            {
                s_threadCulture.Value = null;
                return;
            }
            GlobalConfig.CULTURE culture;
            var bRet = Enum.TryParse(lang,true, out culture);

            if (bRet)
                s_threadCulture.Value = culture;
            else
                s_threadCulture.Value = null;
        }
        /// <summary>
        /// Call this when the flow ends its request if the override should not carry into later
        /// work started from the same context.
        /// </summary>
        public static void ClearThreadCulture()
        {
            s_threadCulture.Value = null;
        }
        /// <summary>
        /// Get the error message from resource file
        /// </summary>
        /// <param name="strErrCode"></param>
        /// <returns></returns>
        public static string GetErrMsg(string strErrCode)
        {
            // The per-flow override, when set, takes precedence over the process-wide
            // GlobalConfig.ErrMsgCulture.
            var culture = s_threadCulture.Value.HasValue ? s_threadCulture.Value.Value : GlobalConfig.ErrMsgCulture;
                //线程级别设置，优先.
            if (culture == GlobalConfig.CULTURE.EN)
                return ErrorMsgTableEn.ResourceManager.GetString(strErrCode, ErrorMsgTableEn.Culture);
            else if (culture == GlobalConfig.CULTURE.CH)
                return ErrorMsgTableCh.ResourceManager.GetString(strErrCode, ErrorMsgTableCh.Culture);
            else if (culture == GlobalConfig.CULTURE.CN)
                return ErrorMsgTableCn.ResourceManager.GetString(strErrCode, ErrorMsgTableCn.Culture);
            // Reached only for a CULTURE value other than EN, CH or CN, so adding an enum member
            // requires a new branch here and in ELWarning.GetWarnMsg.
            throw new Exception("Load error msg failed");
        }
    }
}

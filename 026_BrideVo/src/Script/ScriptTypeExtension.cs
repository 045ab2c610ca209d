using BrideVo.Common;

namespace BrideVo.Script
{
    /// <summary>
    /// Short and display names of the script types (dll names use ToAbbr, messages ToCultureName).
    /// </summary>
    public static class ScriptTypeExtension
    {
        public static string ToAbbr(this ScriptType type)
        {
            switch (type)
            {
                case ScriptType.Function: return "FN";
                case ScriptType.Indicator: return "ID";
                case ScriptType.Sensor: return "SN";
                case ScriptType.Filter: return "FT";
                case ScriptType.Rank: return "RK";
                case ScriptType.ValueFunction: return "VF";
                case ScriptType.AutoTrade: return "AT";
                case ScriptType.LocalRank: return "LR";
                default: return type.ToString();
            }
        }

        /// <summary>The type's name in the message culture (GlobalConfig.ErrMsgCulture).</summary>
        public static string ToCultureName(this ScriptType type)
        {
            bool en = GlobalConfig.ErrMsgCulture == GlobalConfig.CULTURE.EN;
            bool cn = GlobalConfig.ErrMsgCulture == GlobalConfig.CULTURE.CN;
            switch (type)
            {
                case ScriptType.Function: return en ? "Function" : cn ? "函数" : "函數";
                case ScriptType.Indicator: return en ? "Indicator" : cn ? "指标" : "指標";
                case ScriptType.Sensor: return en ? "Sensor" : cn ? "警示" : "警示";
                case ScriptType.Filter: return en ? "Filter" : cn ? "选股" : "選股";
                case ScriptType.Rank: return en ? "Rank" : cn ? "排行" : "排行";
                case ScriptType.ValueFunction: return en ? "Value Function" : cn ? "数值函数" : "數值函數";
                case ScriptType.AutoTrade: return en ? "Auto Trade" : cn ? "自动交易" : "自動交易";
                case ScriptType.LocalRank: return en ? "Local Rank" : cn ? "区域排行" : "區域排行";
                default: return type.ToString();
            }
        }

        /// <summary>True when the type is one of the given types.</summary>
        public static bool Is(this ScriptType type, params ScriptType[] types)
        {
            return types != null && System.Array.IndexOf(types, type) >= 0;
        }

        /// <summary>True when the int type (as ScriptDoc keeps it) is one of the given types.</summary>
        public static bool Is(this int type, params ScriptType[] types)
        {
            return types != null && System.Array.IndexOf(types, (ScriptType)type) >= 0;
        }

        /// <summary>
        /// Names of the used functions that are not preset ones (the preset library is linked
        /// anyway), joined by ','.
        /// </summary>
        public static string GetUsedFunctionsWithoutPreset(this ScriptDoc script)
        {
            return string.Join(",", System.Linq.Enumerable.Select(System.Linq.Enumerable.Where(script.UsedFunctions, f => !string.IsNullOrEmpty(f.AppID)), f => f.Name));
        }

        /// <summary>A ranking script (rank, table plugin or local rank).</summary>
        public static bool IsRank(this int type)
        {
            return type.Is(ScriptType.Rank, ScriptType.LocalRank);
        }

        /// <summary>A function script (function or value function).</summary>
        public static bool IsFunctions(this int type)
        {
            return type.Is(ScriptType.Function, ScriptType.ValueFunction);
        }

        /// <summary>ScriptDoc keeps its type as an int.</summary>
        public static string ToCultureName(this int type)
        {
            return ((ScriptType)type).ToCultureName();
        }
    }
}

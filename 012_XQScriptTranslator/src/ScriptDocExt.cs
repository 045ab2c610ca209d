/*
 * Maps a script's declared return type to the C++ type name used in generated code: Double gives
 * "double", Boolean gives "bool" and String gives "std::string". A null script or any other type
 * gives an empty string.
 */
using BrideVo.Script;

namespace XQScriptTranslator
{
    internal static class ScriptDocExt
    {
        /// <summary>
        /// Get ScriptDoc's Return Type.
        /// </summary>
        /// <param name="script"></param>
        /// <returns></returns>
        public static string GetRetTypeString(this ScriptDoc script)
        {
            if (script == null)
            {
                return string.Empty;
            }

            switch(script.RetType)
            {
                case BrideVo.Common.ELType.Double:
                    return "double";
                case BrideVo.Common.ELType.Boolean:
                    return "bool";
                case BrideVo.Common.ELType.String:
                    return "std::string";
                default:
                    return string.Empty;
			}
		}
	}
}

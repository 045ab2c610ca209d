using System;
using System.Collections.Generic;
using BrideMex.Common.Enums;
using BrideMex.Common.ExportImport;
using BrideMex.Common.Script;

namespace BrideMex.Interface.Manager
{
    public delegate void ScriptChangeEvent(ScriptChangeCode code, string scriptID, string name);

    /// <summary>
    /// The host's script store: scripts, their arguments, running instances, import/export.
    /// </summary>
    public interface IXQScriptManager
    {
        event ScriptChangeEvent ScriptChange;

        string GetScriptName(string groupID, string scriptID);

        XQScript GetXQScript(string groupID, string scriptID, ScriptType type);

        ScriptItemProperty GetScriptItemProperty(string groupID, string scriptID, ScriptType type);

        bool IsScriptDirty(string groupID, string scriptID);

        bool IsScriptReadable(string groupID, string scriptID);

        void OpenScript(string groupID, string scriptID, ScriptType type);

        /// <summary>
        /// argList is passed by ref and may be replaced, so read the variable again after the call.
        /// </summary>
        bool SyncScriptArgList(string groupID, string scriptID, ScriptType type, ref XQScriptArgList argList);

        /// <summary>
        /// The int is a status code, and reason is set through out.
        /// </summary>
        int CheckAndPrepareScriptRunning(string scriptID, ScriptType type, out string reason);

        /// <summary>
        /// On success, instanceID is the value to pass later to RemoveScriptInstance.
        /// </summary>
        bool AddScriptInstance(ScriptType type, string groupID, string scriptID, string name, string param, int freq, out int instanceID, string strategyName);

        void RemoveScriptInstance(int instanceID);

        /// <summary>
        /// max limits how many results come back.
        /// </summary>
        List<ScriptSearchData> SearchScripts(string text, ScriptType type, int max);

        List<string> GetArgListShowString(XQScript script);

        List<Tuple<string, string, string>> GetArgListShowStringTuple(XQScript script);

        XQScriptArgList DoModualScriptArgListDB(IntPtr hwnd, XQScriptArgList argList);

        bool DoModualSearchScriptDB(IntPtr hwnd, string groupID, string scriptID, out XQScript script);

        /// <summary>
        /// scripts is passed by ref here and may be rewritten. ImportScript takes it by value.
        /// </summary>
        int ImportCheck(string xsbPath, XQScriptEncryptSetting encryptSetting, ref string scripts);

        int ImportScript(string xsbPath, XQScriptEncryptSetting encryptSetting, string scripts);

        /// <summary>
        /// canViewCode has the opposite sense of ExportItems' cannotViewCode.
        /// </summary>
        byte[] ExportScriptBytes(List<Tuple<ScriptType, string>> scripts, bool refDependencyFunction, string exportKey, bool canViewCode);

        int ExportItems(bool refDependencyFunction, string scripts, string exportKey, string filePath, bool cannotViewCode, IntPtr parent, bool oldStylePath);
    }
}

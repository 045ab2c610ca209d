// Stand-in for the native host program's script store (IXQScriptManager): scripts with their
// argument lists kept in memory, running instances counted, script packages written and read as
// JSON (no encryption, no compiler).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrideMex.Common.Enums;
using BrideMex.Common.ExportImport;
using BrideMex.Common.Script;
using BrideMex.Interface.Manager;
using Newtonsoft.Json;

namespace XQHost
{
    public class XQScriptManager : IXQScriptManager
    {
        private readonly Dictionary<string, XQScript> _scripts = new Dictionary<string, XQScript>();
        private readonly HashSet<int> _instances = new HashSet<int>();
        private int _nextInstance = 1;

        public event ScriptChangeEvent ScriptChange;

        public IReadOnlyCollection<int> RunningInstances => _instances;

        public void AddScript(XQScript script)
        {
            _scripts[script.ScriptID] = script;
            ScriptChange?.Invoke(ScriptChangeCode.MODIFY, script.ScriptID, script.Name);
        }

        public string GetScriptName(string groupID, string scriptID) => Find(scriptID)?.Name ?? string.Empty;

        public XQScript GetXQScript(string groupID, string scriptID, ScriptType type) => Find(scriptID)?.Clone();

        public ScriptItemProperty GetScriptItemProperty(string groupID, string scriptID, ScriptType type) => Find(scriptID) == null ? null : new ScriptItemProperty();

        public bool IsScriptDirty(string groupID, string scriptID) => false;

        public bool IsScriptReadable(string groupID, string scriptID) => Find(scriptID) != null;

        public void OpenScript(string groupID, string scriptID, ScriptType type)
        {
        }

        /// <summary>Replaces the argument list with the script's current one, keeping the values of arguments that remain.</summary>
        public bool SyncScriptArgList(string groupID, string scriptID, ScriptType type, ref XQScriptArgList argList)
        {
            var script = Find(scriptID);
            if (script == null)
            {
                return false;
            }
            var old = argList?.ArgList ?? new List<XQScriptArg>();
            var synced = script.Clone().ScriptArgList;
            foreach (var arg in synced.ArgList)
            {
                var kept = old.FirstOrDefault(o => o.Name == arg.Name && o.Type == arg.Type);
                if (kept != null)
                {
                    arg.Value = kept.Value;
                }
            }
            argList = synced;
            return true;
        }

        public int CheckAndPrepareScriptRunning(string scriptID, ScriptType type, out string reason)
        {
            reason = Find(scriptID) == null ? "script not found" : string.Empty;
            return reason.Length == 0 ? 0 : 1;
        }

        public bool AddScriptInstance(ScriptType type, string groupID, string scriptID, string name, string param, int freq, out int instanceID, string strategyName)
        {
            instanceID = -1;
            if (Find(scriptID) == null)
            {
                return false;
            }
            instanceID = _nextInstance++;
            _instances.Add(instanceID);
            return true;
        }

        public void RemoveScriptInstance(int instanceID) => _instances.Remove(instanceID);

        /// <summary>Scripts whose name holds the text (those with a group only, as XQScript says), at most max.</summary>
        public List<ScriptSearchData> SearchScripts(string text, ScriptType type, int max) =>
            _scripts.Values.Where(s => s.GroupID != string.Empty && s.Name.IndexOf(text ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0)
                .Take(max).Select(s => new ScriptSearchData { Name = s.Name, ScriptID = s.ScriptID, GroupID = s.GroupID }).ToList();

        public List<string> GetArgListShowString(XQScript script) => script.ScriptArgList.ArgList.Select(a => a.Name + "=" + a.Value).ToList();

        public List<Tuple<string, string, string>> GetArgListShowStringTuple(XQScript script) =>
            script.ScriptArgList.ArgList.Select(a => Tuple.Create(a.Name, a.Value, a.Type.ToString())).ToList();

        public XQScriptArgList DoModualScriptArgListDB(IntPtr hwnd, XQScriptArgList argList) => argList;

        public bool DoModualSearchScriptDB(IntPtr hwnd, string groupID, string scriptID, out XQScript script)
        {
            script = null;
            return false;
        }

        /// <summary>0 when the package can be read; the ids of its scripts, ";"-separated.</summary>
        public int ImportCheck(string xsbPath, XQScriptEncryptSetting encryptSetting, ref string scripts)
        {
            var package = Read(xsbPath);
            if (package == null)
            {
                return (int)ImportXQScriptManagerResult.UNKNOWREASON;
            }
            scripts = string.Join(";", package.Select(s => s.ScriptID));
            return (int)ImportXQScriptManagerResult.SUCCESS;
        }

        public int ImportScript(string xsbPath, XQScriptEncryptSetting encryptSetting, string scripts)
        {
            var package = Read(xsbPath);
            if (package == null)
            {
                return 1;
            }
            var wanted = scripts.Split(';');
            foreach (var s in package.Where(s => wanted.Contains(s.ScriptID)))
            {
                AddScript(s);
            }
            return 0;
        }

        public byte[] ExportScriptBytes(List<Tuple<ScriptType, string>> scripts, bool refDependencyFunction, string exportKey, bool canViewCode)
        {
            var list = scripts.Select(s => Find(s.Item2)).Where(s => s != null).ToList();
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(list));
        }

        public int ExportItems(bool refDependencyFunction, string scripts, string exportKey, string filePath, bool cannotViewCode, IntPtr parent, bool oldStylePath)
        {
            var ids = scripts.Split(';').Select(id => Tuple.Create(ScriptType.AutoTrade, id)).ToList();
            File.WriteAllBytes(filePath, ExportScriptBytes(ids, refDependencyFunction, exportKey, !cannotViewCode));
            return 0;
        }

        private XQScript Find(string scriptID) => scriptID != null && _scripts.TryGetValue(scriptID, out var s) ? s : null;

        private static List<XQScript> Read(string path)
        {
            try
            {
                return JsonConvert.DeserializeObject<List<XQScript>>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

/*
 * Extension helpers for ScriptDoc cover several jobs: function lists are turned to and from
 * delimited strings, dependency graphs are walked to find scripts that need recompiling, and
 * wrapper value-function scripts are built. They also check ownership and cycles, copy plot and
 * extra data between script sets, and decide whether a compiled DLL is up to date. The dependency
 * walks recurse over ReferencedScripts or UsedFunctions, and each collects results into one shared
 * list that also serves as the record of what has been seen. The up-to-date check asks the remote
 * HTTP client for file info when one is configured, and otherwise inspects the local DLL's write
 * time and file version.
 */
using BrideVo.Common.HttpHelper;
using BrideVo.Common.Process;
using BrideVo.Resources;
using BrideVo.Script;
using BrideVo.Script.Property;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using BrideVo.Util;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BrideVo.Common.Script
{
    public static class ScriptDocExtensions
    {
        /// <summary>
        /// Splits on commas, drops empty entries and removes duplicates; null input gives an empty
        /// set, e.g. "a,,b,a" becomes {a, b}.
        /// </summary>
        public static HashSet<string> ToUserFunctionList(this String src)
        {
            HashSet<String> r = new HashSet<string>(
                src?.Split(',')?.Where(s => !string.IsNullOrEmpty(s))
                ?? Enumerable.Empty<string>());

            return r;
        }
        /// <summary>
        /// Joins with commas in enumeration order, so a HashSet round-trips its contents but not
        /// any particular order.
        /// </summary>
        public static string Serialize(this IEnumerable<String> c) => String.Join(",", c);

        /// <summary>
        /// Entries are split on ';' and each is read as "Namespace.Name" from its first two
        /// dot-separated parts, e.g. "Sys.Avg;Sys.Max" yields two functions; an entry with no dot
        /// makes ElementAt(1) throw, and parts after the second dot are ignored.
        /// </summary>
        public static HashSet<PresetFunction> ToPresetFunctionList(this String src)
        {
            HashSet<PresetFunction> r = new HashSet<PresetFunction>(
                src?.Split(';')?.Where(s => !string.IsNullOrEmpty(s))
                ?.Select(s =>
                {
                    var arr = s.Split('.');
                    return new PresetFunction { Namespace = arr.First(), Name = arr.ElementAt(1) };
                })
                ?? Enumerable.Empty<PresetFunction>());

            return r;
        }
        /// <summary>
        /// Writes each function as Namespace.Name joined with ';', the form ToPresetFunctionList
        /// reads back.
        /// </summary>
        public static string Serialize(this IEnumerable<PresetFunction> c)
            => String.Join(";", c.Select(s => s.Namespace + "." + s.Name));



        /// <summary>
        /// 用來取得因為被呼叫的以及用自己所有更動的需重新編譯的變更之script
        /// </summary>
        public static IEnumerable<ScriptDoc> GetDependentDirted(this IEnumerable<ScriptDoc> ordered)
        {
            // The list is both the result and the visited set for all the walks started below.
            List<ScriptDoc> dirted = new List<ScriptDoc>();

            // Only Function and ValueFunction scripts are visited, and because the Contains filter
            // runs lazily, scripts marked by earlier iterations are skipped.
            foreach (var script in ordered.Where(s => s.Scripttype.Is(new[] { ScriptType.Function, ScriptType.ValueFunction }))
                .Where(s => !dirted.Contains(s)))
            {
                GetDependentDirted(script, dirted);
            }
            return dirted;
        }
        // 取得此script下依存的function是否有修改 如果有修改該script也視為dirty
        private static void GetDependentDirted(ScriptDoc callee, List<ScriptDoc> dirted)
        {
            List<ScriptDoc> dirtyUsedFunctions = new List<ScriptDoc>();
            foreach (var used in callee.ReferencedScripts.Where(s => !dirted.Contains(s)))
            {
                // A referenced script is marked, not the callee, when the callee changed after its
                // last compile or was compiled after that referenced script; e.g. callee compiled
                // at 10 and reference compiled at 5 marks the reference.
                if (callee.UpdateTime > callee.LastCompileTime || callee.LastCompileTime > used.LastCompileTime)
                {
                    dirtyUsedFunctions.Add(used);
                    dirted.Add(used);
                }
            }

            // Each newly marked reference then pulls in its whole transitive reference set, minus
            // scripts already marked, in reverse order of detection.
            foreach (var dirtyFunc in dirtyUsedFunctions.Reverse<ScriptDoc>())
            {
                dirted.AddRange(dirtyFunc.GetWholeReferencedScripts().Except<ScriptDoc>(dirted));
            }
        }

        // 找到script下所有使用到的function
        public static IEnumerable<ScriptDoc> GetWholeReferencedScripts(this ScriptDoc script)
        {
            // Result holds each referenced script once, each added before its own references are
            // visited.
            List<ScriptDoc> scripts = new List<ScriptDoc>();
            GetReferencedScripts(script, scripts);
            return scripts;
        }
        private static void GetReferencedScripts(ScriptDoc script, List<ScriptDoc> scripts)
        {
            foreach (var sc in script.ReferencedScripts)
            {
                // The Contains check keeps each script to one entry and stops cycles from
                // recursing forever, at the cost of a linear search per step.
                if (scripts.Contains(sc)) continue;
                scripts.Add(sc);
                GetReferencedScripts(sc, scripts);
            }
        }
        /// <summary>
        /// 在被修改script順序已被修改的情況下使用
        /// </summary>
        public static IEnumerable<ScriptDoc> CheckUseScriptsDirted(this IEnumerable<ScriptDoc> ordered)
        {
            // Scripts are processed in the given order, so a caller placed after its callees can
            // see them already in the list.
            List<ScriptDoc> dirtedScripts = new List<ScriptDoc>();
            foreach (var script in ordered)
            {
                CheckUseScriptsDirted(script, dirtedScripts);
                // A script is also added when any non-System used function is already marked;
                // since the helper may have added it too, it can appear more than once.
                if (script.UsedFunctions.Where(w => !w.UserID.Equals("System")).Intersect(dirtedScripts).Any())
                {
                    dirtedScripts.Add(script);
                }
            }
            return dirtedScripts;
        }
        /// <summary>
        /// A caller is added for each non-System callee updated after the caller's last successful
        /// compile, and the walk then continues into that callee so its own stale callees add it as
        /// well.
        /// </summary>
        public static void CheckUseScriptsDirted(ScriptDoc caller, List<ScriptDoc> dirted)
        {
            foreach (ScriptDoc callee in caller.UsedFunctions.Where(w => !w.UserID.Equals("System")))
            {
                if (callee.UpdateTime > caller.LastCompileOKTime)
                {
                    dirted.Add(caller);
                    CheckUseScriptsDirted(callee, dirted);
                }
            }
        }

        /// <summary>
        /// A script with a null or empty AppID counts as a preset.
        /// </summary>
        public static bool IsPreset(this ScriptDoc script)
        {
            return string.IsNullOrEmpty(script.AppID);
        }

        /// <summary>
        /// Plain concatenation: workingDirectory only in absolute-path mode, then the stage's
        /// OutputDirectory and the script's DLLName.
        /// </summary>
        public static string EvalOutputPath(this ScriptDoc script, WorkItem stage)
        {
            return (GlobalConfig.AbsolutePathMode ? GlobalConfig.workingDirectory : "")
                + stage.OutputDirectory
                + script.DLLName;
        }

        /// <summary>
        /// 建立中轉Function數值函數
        /// 所有ref的數值型呈現property尚為空白
        /// script從基本資料屬性的變更如 屬性/參數/分類/函數名稱 需重新建立的都可從此建立中轉用數值函數
        /// </summary>
        /// <param name="src">原始的script物件</param>
        /// <returns>中轉用script物件</returns>
        public static ScriptDoc ToValueFunction(this ScriptDoc src)
        {
            // Only numeric-returning scripts get a wrapper; the copy keeps the rest of the
            // source's data but gets a new type, a "VF"-prefixed name and generated text.
            if (src.RetType != ELType.Numeric)
                return null;

            ScriptDoc v = new ScriptDoc(src)
            {
                Scripttype = (int)ScriptType.ValueFunction,
                Name = "VF" + src.Name,
                RetType = ELType.Numeric,
                XS = OrganizeValueFunctionXS(src)
            };

            // The generated text is empty only when a numeric array parameter made
            // OrganizeValueFunctionXS give up, so that case yields null.
            if (!v.XS.Any())
                return null;

            // A stored VFID keeps the wrapper's ID stable across rebuilds; without one, each call
            // makes a new 32-character hex ID with the hyphens removed.
            if (src.Extra.GetChilds<VFID>().Count > 0)
                v.ID = src.Extra.GetChilds<VFID>()[0].val;
            else
                v.ID = Guid.NewGuid().ToString().Replace("-", string.Empty);

            return v;
        }


        /// <summary>
        /// The text declares an input for each parameter with a type default, calls the source
        /// function with those parameters, and both returns value1 and outputs it on field 1 under
        /// the function's name.
        /// </summary>
        private static string OrganizeValueFunctionXS(ScriptDoc src)
        {
            string xs = String.Empty;
            string inputs = String.Empty;
            string oparam = String.Empty;
            string param = String.Empty;

            foreach (var p in src.ParamList.GetChilds<Param>())
            {
                param = p.varname;

                switch (p.type)
                {
                    case ELType.Numeric:
                        if (p.isArray)
                            return string.Empty;
                        else
                        {
                            // A by-reference numeric parameter also gets a var named "var"+name,
                            // initialized from the input, and that var is passed in the call
                            // instead of the input; e.g. x gives "input:x(0);" then "var:varx(x);"
                            // and the argument varx.
                            if (p.isRef)
                            {
                                inputs += string.Format("input:{0}(0);\n", p.varname);
                                param = string.Format("var{0}", p.varname);
                                inputs += string.Format("var:{0}({1});\n", param, p.varname);
                            }
                            else
                                inputs += string.Format("input:{0}(0);\n", p.varname);
                        }
                        break;
                    case ELType.TrueFalse:
                        inputs += string.Format("input:{0}(false);\n", p.varname);
                        break;
                    case ELType.None:
                    case ELType.File:
                    case ELType.String:
                        // None, File and String inputs default to an empty string, except the
                        // Field subtype, which defaults to group; types not listed add no input
                        // but are still passed in the call.
                        if (p.subtype != ArgSubType.NUMERICTYPE_SUBTYPE_Field)
                            inputs += string.Format("input:{0}(\"\");\n", p.varname);
                        else
                            inputs += string.Format("input:{0}(group);\n", p.varname);
                        break;
                }

                oparam += string.Format("{0},", param);
            }


            xs = string.Format("{0}", inputs);
            // The trailing comma from the argument loop is cut off; with no parameters the call
            // has no argument list, e.g. "value1 = CallFunction(\"Avg\");".
            if (oparam.Length > 0)
                xs += string.Format("value1 = CallFunction(\"{0}\",{1});\n", src.Name, oparam.Substring(0, oparam.Length - 1));
            else
                xs += string.Format("value1 = CallFunction(\"{0}\");\n", src.Name);
            xs += string.Format("ret = value1;\n");
            xs += string.Format("outputfield(1, value1, \"{0}\");", src.Name);

            return xs;
        }

        // app & user identification

        public static bool IsBelongTo(this ScriptDoc script, GlobalConfig config)
        {
            // Both AppID and UserID must match, ignoring case; two nulls compare equal.
            return string.Equals(config.AppID, script.AppID, StringComparison.OrdinalIgnoreCase)
                && string.Equals(config.UserID, script.UserID, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// check DFS
        /// </summary>
        public static bool IsCyclicReferenced(this ScriptDoc script, ScriptDoc target)
        {
            // Depth-first over target's UsedFunctions: true as soon as script is found at any
            // depth, meaning target directly or indirectly uses script.
            foreach (ScriptDoc used in target.UsedFunctions)
            {
                if (used.Equals(script))
                    return true;
                if (script.IsCyclicReferenced(used))
                    return true;
            }
            return false;
        }

        public static void CopyPlotList(this IEnumerable<ScriptDoc> scripts, IEnumerable<ScriptDoc> ori_scripts)
        {
            if (scripts == null)
                return;

            // Only Indicator scripts take plot lists, each from the first original with the same
            // ID; scripts without a match keep their own.
            foreach (var script in scripts.Where(i => (ScriptType)i.Scripttype == ScriptType.Indicator))
            {
                var ori = ori_scripts.FirstOrDefault(i => script.ID.Equals(i.ID));
                if (ori != null)
                    script.PlotList = ori.PlotList;
            }
        }


        public static void CopyExtra(this IEnumerable<ScriptDoc> scripts, IEnumerable<ScriptDoc> ori_scripts)
        {
            if (scripts == null)
                return;

            // Works like CopyPlotList but copies Extra, again only for Indicator scripts matched
            // by ID.
            foreach (var script in scripts.Where(i => (ScriptType)i.Scripttype == ScriptType.Indicator))
            {
                var ori = ori_scripts.FirstOrDefault(i => script.ID.Equals(i.ID));
                if (ori != null)
                    script.Extra = ori.Extra;
            }
        }

        /// <summary>
        /// check file info
        /// </summary>
        public static async Task<bool> IsTargetFileUpToDate(this ScriptDoc script, GlobalConfig config, EngineMode mode, string workingDirectory = null)
        {
            // The whole check runs on the thread pool, and the timing logger is disposed when the
            // lambda ends, on every return or throw.
            return await Task.Run<bool>(async () =>
            {
                using var timeMeasureLogger = new Utils.TimeMeasureLogger(script, "檢查目標檔案");
                if (GlobalConfig.peltaRenHttpClient != null)
                {
                    try
                    {
                        // AutoTrade scripts in backtest mode are looked up under a "BT_" prefixed
                        // DLL name, and other scripts under the plain DLLName.
                        var r = await GlobalConfig.peltaRenHttpClient.QueryFinfo(script.AppID, script.UserID
                            , (ScriptType)script.Scripttype == ScriptType.AutoTrade
                                && mode == EngineMode.BackTest
                                    ? "BT_" + script.DLLName
                                    : script.DLLName)
                                .ConfigureAwait(false);
                        if (r.IsSuccessed)
                        {
                            // Finfo is read as "version;ticks", so a missing second field or a
                            // non-numeric tick count throws into the catch below.
                            var dllinfo = r.Finfo.Split(';');
                            string dllversion = dllinfo[0];
                            var dllDate = new DateTime(long.Parse(dllinfo[1]));

                            GlobalConfig.Logger.Information($"{0d,10}ms {script} file:{dllDate}, script:{script.UpdateTime}, dllversion:{dllversion}");

                            // A DLL older than the script's last update is stale; when no version
                            // is configured the timestamp alone decides, and otherwise the version
                            // strings must match exactly.
                            if (dllDate < script.UpdateTime)
                                return false;

                            if (string.IsNullOrEmpty(GlobalConfig.DllFileVersion))
                                return true;

                            return dllversion == GlobalConfig.DllFileVersion;
                        }
                        else
                        {
                            GlobalConfig.Logger.Information($"{script} 查詢FileInfo失敗");
                            return false;
                        }
                    }
                    catch (Exception e)
                    {
                        // On any query or parse failure the remote DLL under the same name is
                        // deleted, the outcome is logged with status 500 as failure, and the
                        // original exception is rethrown to the caller.
                        GlobalConfig.Logger.Error($"{script} 查詢腳本DLL失敗:{e}");
                        var sw = new Stopwatch();
                        sw.Start();
                        int status = await GlobalConfig.peltaRenHttpClient.DeleteDLLAsync(script.AppID, script.UserID
                            , (ScriptType)script.Scripttype == ScriptType.AutoTrade
                                    && mode == EngineMode.BackTest
                                        ? "BT_" + script.DLLName
                                        : script.DLLName);
                        if (status == 500)
                        {
                            GlobalConfig.Logger.Error($"{sw.Elapsed.TotalMilliseconds,10}ms {script} 刪除DLL失敗 status:{status}");
                        }
                        else
                        {
                            GlobalConfig.Logger.Information($"{sw.Elapsed.TotalMilliseconds,10}ms {script} 刪除DLL成功");
                        }

                        throw;
                    }
                }
                else
                {
                    // With no HTTP client the DLL is looked for locally under the given or default
                    // folder, e.g. "xs/" and "u1/" give "xs/u1/DLL/<DLLName>"; the parts are
                    // concatenated as given.
                    string dll_path = (workingDirectory ?? GlobalConfig.XSFolder) + config.UserBinDir + "DLL" + Path.DirectorySeparatorChar + script.DLLName;

                    if (!Directory.Exists(Path.GetDirectoryName(dll_path)))
                        return false;

                    if (!File.Exists(dll_path))
                        return false;

                    var info = new FileInfo(dll_path);

                    timeMeasureLogger.Add($" file:{info.LastWriteTime}, script:{script.UpdateTime}");

                    // The local rules match the remote ones, using the file's LastWriteTime and
                    // the FileVersion string read from the DLL itself.
                    if (info.LastWriteTime < script.UpdateTime)
                        return false;

                    if (string.IsNullOrEmpty(GlobalConfig.DllFileVersion))
                        return true;

                    return FileVersionInfo.GetVersionInfo(dll_path).FileVersion == GlobalConfig.DllFileVersion;
                }
            }).ConfigureAwait(false);
        }

    }
}

/*
 * Compiles every preset script of one script type for the configured user into a single assembly,
 * then stamps each script with that assembly's MD5 hash. When the request names a folder, it first
 * rebuilds the type's table and folders from the XML files in that folder and rejects duplicate
 * IDs. For ValueFunction requests it also turns each INT-returning Function into a generated
 * wrapper script. Otherwise it loads the scripts already stored. The scripts are ordered by
 * dependency, parsed and translated one at a time, then handed to an external compile process, and
 * each script's status is written back to storage.
 */
using System;
using System.IO;
using System.Dynamic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Common.Process;
using BrideVo.Compile;
using BrideVo.Script;
using BrideVo.Script.Property.Arg;
using BrideVo.Script.Property.Extra;
using static BrideVo.Util.Utils;
using BrideVo.Xml;
using XQScriptParser;
using CalteTor;
using SQLite = BrideVo.Data.DbHelper.SQLite;
using static System.IO.File;
using static System.IO.FileAttributes;
using static System.Text.Encoding;
using Global = BrideVo.Common.GlobalConfig;
using static System.Environment;



namespace XSLynxCompile
{
    public partial class ScriptCompiler
    {
        /// <summary>
        /// Exceptions raised inside the work stage are caught and reported through the returned
        /// response's Status and Message rather than thrown to the caller.
        /// </summary>
        public CompileResponse CompilePresetScriptHash(CompilerPresetRequest request)
        {
            // Times the whole call; the outer finally logs it whether or not the compile
            // succeeded.
            Stopwatch _w = new Stopwatch();
            _w.Start();
            CompileResponse response = new CompileResponse();
            try {
                Dictionary<string, string> dicNametoID;
                WorkItem workItem = Config.CreateWorkStage();
                // Each script type gets its own temp subdirectory, named by the type's
                // abbreviation plus a backslash.
                workItem.TempDirectory += ScriptTypeExtension.ToAbbr(request.Type) + @"\";
                IStorage storage = FunctionTracker.PresetStorage;
                try {
                    // The output assembly is named after the user and type. Its read-only
                    // attribute is cleared first, because File.Delete refuses read-only files.
                    // Removing it means the hash read after the external compile can only come
                    // from a file written by this run.
                    string binFile = workItem.OutputDirectory + workItem.UserId + "_" + ScriptTypeExtension.ToAbbr(request.Type) + ".dll";
                    if (Exists(binFile)) {
                        SetAttributes(binFile, Normal);
                        Delete(binFile);
                    }

                    if (System.IO.Directory.Exists(workItem.OutputDirectory) == false) {
                        System.IO.Directory.CreateDirectory(workItem.OutputDirectory);
                    }

                    Stopwatch _w_sw = new Stopwatch();
                    IEnumerable<ScriptDoc> predoc = null;
                    _w_sw.Start();
                    // The rebuild-from-folder branch runs for any Folder value other than the
                    // empty string; with an empty Folder the stored scripts are compiled as they
                    // are.
                    if (request.Folder != String.Empty) {
                        // delete 資料表
                        dynamic sQueryPara = new ExpandoObject();
                        // For ValueFunction, the name-to-ID map of the stored wrappers is captured
                        // before the table is rebuilt, so regenerated wrappers can keep their old
                        // IDs. Dictionary.Add throws if two stored wrappers share a name.
                        sQueryPara.Preset = Config.UserID;
                        dicNametoID = new Dictionary<string, string>();
                        if (request.Type == BrideVo.Script.ScriptType.ValueFunction) {
                            sQueryPara.Type = (int)request.Type;
                            foreach (ScriptDoc doc in storage.QueryScriptsAsync((object)sQueryPara).Result) {
                                dicNametoID.Add(doc.Name, doc.ID);
                            }
                        }
                        // The rebuild needs the storage to be the SQLite implementation and is
                        // told the table by the type's enum name; Type is set only afterwards, so
                        // the rebuild call sees only Preset and Table.
                        sQueryPara.Table = request.Type.ToString();
                        ((storage as StorageSqlite).RebuildScriptTable((object)sQueryPara)).Wait();
                        sQueryPara.Type = (int)request.Type;
                        if (storage.QueryScriptFoldersAsync((object)sQueryPara).Result.Any()) {
                            storage.DeleteScriptFoldersAsync((object)sQueryPara).Wait();
                        }
                        Global.Logger.Information($"{_w_sw.Elapsed} 清理資料表 {request.Type} 以及腳本資料夾。");
                        _w_sw.Restart();

                        // Files are decoded with code page 950 and parsed in parallel, without
                        // ordering, so document order is arbitrary until the dependency sort. The
                        // query is deferred: until a ToList materializes it, every enumeration
                        // re-reads and re-parses the files.
                        predoc =
                            (from file in System.IO.Directory.GetFiles(request.Folder).AsParallel()
                             select XmlHelper.CreateScriptDocs(File.ReadAllText(file, GetEncoding(950)))).
                            SelectMany(s => s);
                        // A ValueFunction request also keeps Function scripts, since those are the
                        // sources for the generated wrappers.
                        predoc = predoc.Where(
                            s => (s.Scripttype == (int)(request.Type)) || (((request.Type).Is(BrideVo.Script.ScriptType.ValueFunction)) && (s.Scripttype == (int)BrideVo.Script.ScriptType.Function)));
                        // Enumerates once, only to reject duplicate IDs. Every group with more
                        // than one document is listed, and if any exist the result selector throws
                        // with the total count first. For example, two documents with ID A and
                        // three with ID B give "找到 5 個重複的腳本。" and both listings.
                        predoc.
                            GroupBy(s => s.ID).
                            Where(g => g.Count() > 1).
                            Aggregate(
                                Tuple.Create(new StringBuilder(), new List<ScriptDoc>()),
                                (a, g) => {
                                    StringBuilder sb = a.Item1;
                                    sb.AppendLine("group: '" + g.Key + "'");
                                    foreach (ScriptDoc s in g) {
                                        sb.AppendLine(String.Format("{0}", s));
                                    }
                                    sb.AppendLine();
                                    a.Item2.AddRange(g);
                                    return a;
                                },
                               a => {
                                   if (a.Item2.Any() == false) {
                                       return a;
                                   }
                                   a.Item1.Insert(0, NewLine);
                                   a.Item1.Insert(0, $"找到 {a.Item2.Count()} 個重複的腳本。");
                                   throw new InvalidOperationException($"{a.Item1}");
                               });
                        // Stamps the app and user IDs lazily; because the query is still deferred,
                        // the stamp is reapplied to each freshly parsed document on every
                        // enumeration.
                        predoc = predoc.Select(
                             s => {
                                 s.AppID = Config.AppID;
                                 s.UserID = Config.UserID;
                                 return s;
                             }
                            );

                        if (request.Type == BrideVo.Script.ScriptType.ValueFunction) {
                            // Wrapper scripts already in the folder are kept as they are,
                            // materialized so they are parsed only once.
                            var preset_depends = predoc.Where(s => s.Scripttype == (int)BrideVo.Script.ScriptType.ValueFunction).ToList();
                            // Each Function is converted in place into its wrapper; Functions that
                            // cannot be wrapped become null and are filtered out. The stored
                            // Function of the same name must already exist for this preset, or
                            // First throws. The wrapper's Extra gets a PrototypeID pointing at
                            // that stored Function. The stored Function gets a single VFID
                            // pointing at the wrapper and is saved, and that VFID lets the next
                            // rebuild reuse the wrapper's ID.
                            var depend_predoc = predoc.Where(s => s.Scripttype == (int)BrideVo.Script.ScriptType.Function).
                                Select(s => {
                                    ScriptDoc tScriptDoc;

                                    // 真正轉換用函數
                                    if (!TranslatePresetFunctionToValueFunction(s, dicNametoID, out tScriptDoc)) {
                                        return null;
                                    }
                                    else {
                                        // 產生擴充 ValueFunction
                                        // 編譯過的 preset 取得
                                        var query = new { Preset = Config.UserID, Name = s.Name, Type = s.Scripttype };
                                        ScriptDoc doc_user = storage.QueryScriptsAsync(query).Result.First();

                                        s.Name = tScriptDoc.Name;
                                        s.ID = tScriptDoc.ID;
                                        s.Scripttype = tScriptDoc.Scripttype;
                                        s.XS = tScriptDoc.XS;

                                        PrototypeID _prototype = new PrototypeID();
                                        _prototype.val = doc_user.ID;
                                        ((XmlHelper.XmlSerializable)(s.Extra)).Set(_prototype);

                                        VFID _vf = new VFID();
                                        _vf.val = tScriptDoc.ID;
                                        ((XmlHelper.XmlSerializable)(doc_user.Extra)).Remove(typeof(VFID));
                                        ((XmlHelper.XmlSerializable)(doc_user.Extra)).Set(_vf);
                                        storage.UpdateScriptsAsync(doc_user).Wait();
                                        return s;
                                    }
                                }).
                                Where(s => s != null);
                            // ToList forces the lazy conversion, including the storage updates
                            // above, to run exactly once.
                            predoc = depend_predoc.Concat(preset_depends).ToList();
                        }

                        // Creates each missing non-root folder for the document's own script type,
                        // which can be Function or ValueFunction in a ValueFunction request.
                        foreach (ScriptDoc doc in predoc.Where(s => !s.Folder.IsRoot())) {
                            var qryPara = new { Preset = Config.UserID, Folder = doc.Folder.Name, Type = doc.Scripttype };
                            if (storage.QueryScriptFoldersAsync(qryPara).Result.FirstOrDefault() == null) {
                                storage.InsertScriptFoldersAsync(qryPara).Wait();
                            }
                        }
                        // Materializes the list, so the insert, the dependency sort and the status
                        // updates all work on the same document objects.
                        predoc = predoc.ToList();
                        Global.Logger.Information($"{_w_sw.Elapsed} 讀取 \"{request.Folder}\" 下的 {request.Type} 腳本。");
                        _w_sw.Restart();
                        storage.InsertScriptsAsync(predoc).Wait();
                        Global.Logger.Information($"{_w_sw.Elapsed} 插入 {predoc.Count()} 個腳本至 {storage}。");
                    }
                    else {
                        // Without a folder, only the stored scripts of the requested type are
                        // compiled.
                        var qryPara = new { Preset = Config.UserID, Type = (int)request.Type };
                        predoc = storage.QueryScriptsAsync(qryPara).Result;
                    }
                    // The tracker resolves references between functions. Successfully translated
                    // Functions are added to it below, so later documents in the build order can
                    // find them.
                    var tracker = new FunctionTracker(Config) { Storage = storage };
                    predoc = Config.DependentGraphHelper.GetBuildOrderAsync(predoc, tracker, default(CancellationToken), false, true).Result;
                    Global.Logger.Information($"{_w_sw.Elapsed} 分析 {predoc.Count()} 個 {request.Type} 腳本相依性。");
                    _w_sw.Restart();
                    // One timestamp is shared by every document attempted in this compile.
                    var thisCompileTime = SQLite.Now;
                    using (new TimeMeasureLogger("Parse and translator {0} script(s)", predoc.Count())) {
                        // Begin and End bracket the per-document translations. Documents that fail
                        // are recorded and skipped so the rest still translate.
                        m_translate_helper.BeginTranslateScripts(request.Type);
                        foreach (ScriptDoc doc in predoc) {
                            doc.LastCompileTime = thisCompileTime;
                            var parser = new ELParserImp(tracker, Config) { SolveDependency = true };
                            IELTree tree = null;
                            try {
                                // ParsingTree is a task; on a fault its inner exception is
                                // rethrown so that an ELException reaches the handler below. Any
                                // other exception type leaves the loop and goes to the outer
                                // catch.
                                if (doc.ParsingTree.IsFaulted)
                                    throw doc.ParsingTree.Exception.InnerException;
                                tree = doc.ParsingTree.Result;
                            }
                            catch (ELException e) {
                                // A parse failure records its source line and position and is the
                                // only kind added to response.Exceptions.
                                doc.CompileStatus = BrideVo.Script.CompileStatus.Fail;
                                doc.CompileMsg = $"{((e.InnerException != null) ? e.InnerException.Message : e.Message)} At Line:[{e.SrcLineNumber}] Pos:[{e.SrcPosition}]";
                                response.Exceptions.Add(new CompileException(doc, e));
                                storage.UpdateScriptsAsync(doc).Wait();
                                Global.Logger.LogError($"{e} {doc}");
                                continue;
                            }
                            try {
                                m_translate_helper.TranslateScripts(doc, tree, request.Lang).Wait();
                            }
                            catch (Exception e) {
                                // A translation failure is stored on the document but not added to
                                // response.Exceptions.
                                doc.CompileStatus = BrideVo.Script.CompileStatus.Translate_Fail;
                                doc.CompileMsg = e.Message;
                                storage.UpdateScriptsAsync(doc).Wait();
                                Global.Logger.LogError($"{e} {doc}");
                                continue;
                            }
                            doc.CompileStatus = BrideVo.Script.CompileStatus.OK;
                            doc.CompileMsg = string.Empty;
                            // Only Function scripts are registered with the tracker.
                            if (doc.Scripttype == (int)BrideVo.Script.ScriptType.Function) {
                                tracker.Add(doc);
                            }
                        }
                        m_translate_helper.EndTranslateScripts();
                    }
                    Global.Logger.Information($"{_w_sw.Elapsed} 剖析及翻譯 {predoc.Count()} 個 {request.Type} 腳本完成。");
                    _w_sw.Restart();
                    // If any document failed, the external compiler is never run. The message
                    // lists the user, the type and the parse exceptions only, and the throw is
                    // caught below with this Error status kept.
                    if (predoc.Any(s => (s.CompileStatus != BrideVo.Script.CompileStatus.OK))) {
                        response.Status = BrideVo.Script.CompileStatus.Error;
                        response.Message = $"Error: {Config.UserID} {request.Type}\n";
                        foreach (CompileException e in response.Exceptions) {
                            response.Message += e.Message + "\n";
                        }
                        throw new ApplicationException(response.Message);
                    }
                    ProcessResult cprocess = null;
                    // Runs the external compiler over the translated sources for this user and
                    // type, with the work item's reference files.
                    cprocess = new CompileProcess(WorkItem, request.Lang).CompilePreset(Config.UserID, request.Type, WorkItem.ReferenceFiles);
                    Global.Logger.Information($"{_w_sw.Elapsed} 外部編譯器編譯 {predoc.Count()} 個 {request.Type} 腳本完成。");
                    _w_sw.Restart();
                    if (cprocess.ExitCode == 0) {
                        response.Status = BrideVo.Script.CompileStatus.OK;
                        response.Message = string.Empty;
                        // All scripts in the batch receive the same success time and the same MD5
                        // of the new assembly, which ties each script to the build it went into.
                        var dll_hash = GetMd5Hash(ReadAllBytes(binFile));
                        var thisCompileOKTime = SQLite.Now;
                        foreach (ScriptDoc doc in predoc) {

                            doc.LastCompileOKTime = thisCompileOKTime;
                            doc.Identify = dll_hash;
                        }
                        storage.UpdateScriptsAsync(predoc).Wait();
                        Global.Logger.Information($"{_w_sw.Elapsed} 更新 {predoc.Count()} 個 {request.Type} 腳本。");
                    }
                    else {
                        // A non-zero exit reports the compiler's standard error; the throw only
                        // routes to the shared logging in the catch.
                        response.Status = BrideVo.Script.CompileStatus.Compile_Fail;
                        response.Message = cprocess.StdErr;
                        throw new ApplicationException(response.Message);
                    }
                }
                catch (Exception e) {
                    // Keeps the Error or Compile_Fail status and message set above; any other
                    // exception, such as the duplicate-ID failure, becomes Error with the
                    // exception's own message.
                    if (response.Status != BrideVo.Script.CompileStatus.Error && response.Status != BrideVo.Script.CompileStatus.Compile_Fail) {
                        response.Status = BrideVo.Script.CompileStatus.Error;
                        response.Message = e.Message;
                    }
                    Global.Logger.LogError($"{e} {request}");
                }
                finally {
                    // Pairs with CreateWorkStage and runs on success or failure.
                    Config.CompleteWorkStage();
                }
            }
            finally {
                _w.Stop();
                Global.Logger.Information($"{_w.Elapsed} {nameof(CompilePresetScriptHash)} {nameof(request.Type)}={request.Type} {nameof(request.Folder)}=\"{request.Folder}\" {nameof(request.Lang)}={request.Lang} {nameof(request.GrammarUsage)}={request.GrammarUsage}");
            }
            return response;
        }

        //預設的 preset 轉換

        bool  TranslatePresetFunctionToValueFunction(ScriptDoc FuScriptDoc, Dictionary<string, string> dicNametoID,out ScriptDoc VFScriptDoc) {
            // Returns false, leaving the copy unused, unless the Function returns INT. The wrapper
            // is named VF plus the function name, so Foo becomes VFFoo. Its ID comes from the
            // Function's VFID if there is one, then from the prior wrapper of that name, and
            // otherwise from a new GUID reduced to 32 hex digits. The copy's ID receives default
            // from a failed TryGetValue, but the GUID branch overwrites it.
            VFScriptDoc = new ScriptDoc(FuScriptDoc);
            if (FuScriptDoc.RetType != ELType.INT) {
                return false;
            }
            VFScriptDoc.Scripttype = 6;
            VFScriptDoc.Name = string.Format("VF{0}", FuScriptDoc.Name);
            // 透過自訂函數同名可判定擴充函數是否有此 attr 現存
            if (((XmlHelper.XmlSerializable)FuScriptDoc.Extra).GetChilds<VFID>().Count > 0) {
                VFScriptDoc.ID = ((XmlHelper.XmlSerializable)FuScriptDoc.Extra).GetChilds<VFID>()[0].val;
            } else if (dicNametoID.TryGetValue(VFScriptDoc.Name, out VFScriptDoc.ID) == false){
                // 真正不存在時產生新的 ID
                VFScriptDoc.ID = Guid.NewGuid().ToString().Replace("-", string.Empty);
            }
            VFScriptDoc.XS = OrganizeValueFunctionXS(FuScriptDoc);
            // An empty source means some parameter could not be wrapped, currently an INT array.
            if (VFScriptDoc.XS == "") {
                return false;
            }
            return true;
        }
        //使用者自訂函數的轉換
        bool TranslateUserFunctionToValueFunction(ScriptDoc FuScriptDoc,out ScriptDoc VFScriptDoc)
        {
            // Same conversion for user functions, but with no name map: the ID comes from VFID or
            // a new GUID, and the return type is set to INT explicitly.
            VFScriptDoc = new ScriptDoc(FuScriptDoc);
            if (FuScriptDoc.RetType != ELType.INT)
            {
                return false;
            }
            VFScriptDoc.Scripttype = 6;
            VFScriptDoc.Name = string.Format("VF{0}", FuScriptDoc.Name);
            VFScriptDoc.RetType = ELType.INT; 
            // 透過自訂函數同名可判定擴充函數是否有此 attr 現存
            if (((XmlHelper.XmlSerializable)FuScriptDoc.Extra).GetChilds<VFID>().Count > 0)
            {
                VFScriptDoc.ID = ((XmlHelper.XmlSerializable)FuScriptDoc.Extra).GetChilds<VFID>()[0].val;
            }
            else
            {
                VFScriptDoc.ID = Guid.NewGuid().ToString().Replace("-", string.Empty);
            }
            VFScriptDoc.XS = OrganizeValueFunctionXS(FuScriptDoc);
            if (VFScriptDoc.XS == "")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds wrapper source that declares one input per parameter with a default, calls the
        /// named function with them, returns its value and outputs it as field 1. For Foo(a INT, b
        /// ref INT, c BOOL) it yields "input:a(0); input:b(0); var:varb(b); input:c(false); value1
        /// = CallFunction("Foo",a,varb,c); ret = value1; outputfield(1, value1, "Foo");", one
        /// statement per line.
        /// </summary>
        string OrganizeValueFunctionXS(ScriptDoc script)
        {
            string xs_src = string.Empty;
            string xs_iput = string.Empty;
            string callstr = string.Empty;
            string varLast = string.Empty;
            foreach (Param param in ((XmlHelper.XmlSerializable)script.ParamList).GetChilds<Param>())
            {
                // Each parameter is passed by its own name, except ref INT parameters, which pass
                // a local variable seeded from the input. Parameters of an unlisted type still
                // join the call but get no input declaration.
                varLast = param.varname;
                switch (param.type)
                {
                    case ELType.INT:
                        if (param.isArray)
                        {
                            // Only INT parameters are checked for arrays; an INT array aborts the
                            // whole wrapper with an empty result.
                            return "";
                        }
                        if (param.isRef)
                        {
                            xs_iput += string.Format("input:{0}(0);\n", param.varname);
                            varLast = string.Format("var{0}",param.varname);
                            xs_iput += string.Format("var:{0}({1});\n", varLast, param.varname);
                        }
                        else
                        {
                            xs_iput += string.Format("input:{0}(0);\n", param.varname);
                        }
                        break;
                    case ELType.BOOL:
                        xs_iput += string.Format("input:{0}(false);\n", param.varname);
                        break;
                    case ELType.STR:
                    case ELType.CONTAINER:
                    case ELType.UNDEFINED:
                        xs_iput += string.Format("input:{0}(\"\");\n", param.varname);
                        break;
                    default:
                        break;
                }

                callstr += string.Format("{0},", varLast);
            }
            xs_src = string.Format("{0}", xs_iput);
            // Substring drops the trailing comma, and a function with no parameters is called with
            // its name alone.
            if (callstr.Length > 0)
            {
                xs_src += string.Format("value1 = CallFunction(\"{0}\",{1});\n", script.Name, callstr.Substring(0,callstr.Length-1));
            }
            else
            {
                xs_src += string.Format("value1 = CallFunction(\"{0}\");\n", script.Name);
            }
            xs_src += string.Format("ret = value1;\n");
            xs_src += string.Format("outputfield(1, value1, \"{0}\");", script.Name);
            return xs_src;
        }
    }
}

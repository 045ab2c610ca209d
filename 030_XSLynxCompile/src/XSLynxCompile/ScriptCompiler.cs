/*
 * Parses and compiles user scripts for a work item, recording each attempt's status in a script
 * store. Init runs once per process under a lock: it preparses an embedded function-library XML
 * and sets a flag only when that succeeds. The constructor binds a work item and builds a parse
 * helper from its owner config and a translate helper from the work item itself. ParseScript only
 * parses and records the outcome through the config's ScriptDocHelper. CompileUserScript looks up
 * or inserts the script in the request's storage, parses it, decides whether output must be
 * rebuilt, then translates, runs an external compile process and stores hash, seeds and plot
 * styles.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.Common;
using System.Text;
using BrideVo.Common;
using BrideVo.Common.Data;
using BrideVo.Common.Process;
using BrideVo.Common.Script;
using BrideVo.Compile;
using static BrideVo.Data.DbHelper;
using BrideVo.Script;
using BrideVo.Util;
using BrideVo.Xml;
using XQScriptTranslator;
using XQScriptParser;
using System.Security.Cryptography;

namespace XSLynxCompile {
    /// <summary>
    /// 動態語言腳本解析類
    /// An dynamic language script parsing class.
    /// </summary>
    public partial class ScriptCompiler
    {

        /// <summary>
        /// Built in the constructor from Config and used by both ParseScript and CompileUserScript;
        /// each call passes the request's tracker.
        /// </summary>
        private XQScriptParser.ParseHelper m_parse_helper;

        /// <summary>
        /// Used only by CompileUserScript, and only after a parse has produced the tree it
        /// translates.
        /// </summary>
        private XQScriptTranslator.TranslateHelper m_translate_helper;

        /// <summary>
        /// Compute the MD5 message-digest for an array of Bytes(input)
        /// </summary>
        private static string GetMd5Hash(byte[] input)
        {
            // Each digest byte becomes two lowercase hex digits, so a 16-byte MD5 digest always
            // gives a 32-character string.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] data = md5.ComputeHash(input);
            StringBuilder sBuilder = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                // "x2" pads to two digits: byte 0x05 gives "05" rather than "5", which keeps the
                // string length fixed.
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        /// <summary>
        /// work item of Gcc client class library.
        /// </summary>
        private WorkItem WorkItem { get; set; }

        /// <summary>
        /// 檢查、預先剖析一般函數定義檔
        /// Preparsed function library xml file
        /// </summary>
        public static bool Init()
        {
            // The stopwatch starts before the lock, so the logged time includes any wait for
            // another thread's initialisation.
            var stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            // Concurrent callers wait here; the first one preparses and later ones see IsInited
            // and return true. A failed attempt leaves IsInited false, so the next call tries
            // again.
            lock (m_mtx)
            {
                if (IsInited)
                    return true;
                // Result blocks on the async config fetch; the config stays alive until parsing
                // and logging finish, then is disposed.
                using (var config = GlobalConfig.GetConfigAsync(string.Empty, "System").Result)
                {
                    try
                    {
                        var asm = System.Reflection.Assembly.GetExecutingAssembly();
                        var func_tracker = new FunctionTracker(config);
                        // If the named resource is not embedded, the stream is null and the
                        // StreamReader constructor throws; that lands in the catch below and Init
                        // returns false.
                        using (var reader = new StreamReader(asm.GetManifestResourceStream("XSLynxCompile.InitGCC.Preparsed.xml")))
                        {
                            // Only the first script document in the XML is parsed; any further
                            // documents are ignored.
                            var doc = XmlHelper.CreateScriptDocs(reader.ReadToEnd()).FirstOrDefault();
                            var el_parser = new XQScriptParser.ELParserImp(func_tracker, config);
                            // The parser's return is not kept here; what Init achieves is whatever
                            // the parser records through func_tracker and config.
                            el_parser.Parse(doc);
                        }
                        GlobalConfig.Logger.Information($"{stopwatch.Elapsed.TotalMilliseconds,10}ms 預先剖析。");
                        // Set only after a parse completed without throwing, so callers can rely
                        // on true meaning the library was preparsed.
                        IsInited = true;
                        return true;
                    }
                    catch (System.Exception ex)
                    {
                        // The managed thread id is logged with the exception to tell apart
                        // failures from concurrent callers.
                        var threadid = System.Threading.Thread.CurrentThread.ManagedThreadId;
                        GlobalConfig.Logger.LogError($"{ex} {threadid}");
                        return false;
                    }
                }
            }
        }

        private readonly int UsedFunctionLimit = 256;

        /// <summary>
        /// 建構式
        /// </summary>
        /// <param name="workitem">工作項目</param>
        public ScriptCompiler(WorkItem workitem)
        {
            // Config reads WorkItem.Owner, so WorkItem must be assigned before the parse helper is
            // created on the next line.
            WorkItem = workitem;
            m_parse_helper = new XQScriptParser.ParseHelper(Config);
            m_translate_helper = new XQScriptTranslator.TranslateHelper(WorkItem);
        }
        /// <summary>
        /// Re-read from WorkItem.Owner on every access; the app and user ids used for storage
        /// lookups come from here.
        /// </summary>
        private GlobalConfig Config { get => WorkItem.Owner; }

        /// <summary>
        /// 解釋腳本
        /// </summary>
        /// <param name="request"></param>
        public CompileResponse ParseScript(CompileRequest request)
        {
            var response = new CompileResponse();
            // Makes ELException messages follow the request language; the finally block clears it
            // again on every path.
            ELException.SetThreadCulture(request.Lang);
            try
            {
                // A script with no type never reaches storage; the plain exception falls into the
                // last catch and becomes ParseError.
                if (request.Script.Scripttype == (int)ScriptType.None)
                    throw new System.Exception("No Script Type.");
                // Stamped before the lookup, so a freshly inserted record and the final update
                // both carry this attempt's time.
                request.Script.LastCompileTime = SQLite.Now;
                // A record is inserted only when none matches this app, user, ID and type;
                // creation and update times are set only for that new record.
                if (Config.ScriptDocHelper.FindScriptDocByGUID(Config.AppID, Config.UserID, string.Empty, request.Script.ID, request.Script.Scripttype) == null)
                {
                    request.Script.CreateTime = SQLite.Now;
                    request.Script.UpdateTime = SQLite.Now;
                    Config.ScriptDocHelper.InsertScript(Config.AppID, Config.UserID, string.Empty, request.Script);
                }
                request.Script.Clear();

                m_parse_helper.ParseScript(request.Script, request.Tracker);
                
                // The record is updated only on this success path; on failure the status and
                // message live only on request.Script and the response.
                request.Script.CompileStatus = CompileStatus.Success;
                request.Script.CompileMsg = string.Empty;
                Config.ScriptDocHelper.UpdateScript(Config.AppID, Config.UserID, string.Empty, request.Script);
            }
            catch (ELException ex) {
                request.Script.CompileStatus = CompileStatus.ParseError;
                if (ex.InnerException != null)
                    request.Script.CompileMsg = string.Format("Error:[{0}] At Line:[{1}] Pos:[{2}]", ex.InnerException.Message, ex.SrcLineNumber, ex.SrcPosition);
                else
                    request.Script.CompileMsg = string.Format("{0} At Line:[{1}] Pos:[{2}]", ex.Message, ex.SrcLineNumber, ex.SrcPosition);
                response.Exceptions.Add(new CompileException(request.Script, ex));
            }
            catch (DbException ex)
            {
                // Database failures are reported as AuthError rather than ParseError.
                request.Script.CompileStatus = CompileStatus.AuthError;
                request.Script.CompileMsg = ex.Message;
                response.Exceptions.Add(new CompileException(request.Script, ex));
            }
            catch (System.Exception ex)
            {
                request.Script.CompileStatus = CompileStatus.ParseError;
                request.Script.CompileMsg = ex.Message;
                response.Exceptions.Add(new CompileException(request.Script, ex));
            }
            finally {
                // The response always mirrors the status and message the try or catch blocks left
                // on the script.
                response.Status = request.Script.CompileStatus;
                response.Message = request.Script.CompileMsg;
                ELException.ClearThreadCulture();
            }
            return response;
        }

        /// <summary>
        /// 編譯使用者腳本
        /// </summary>
        public CompileResponse CompileUserScript(CompileRequest request)
        {
            // Output path, reference files and the compile process use the request's WorkStage,
            // while app and user ids still come from the constructor's work item.
            WorkItem workitem = request.WorkStage;
            var tracker = request.Tracker;
            var storage = request.Storage;
            ScriptDoc script = request.Script;
            var response = new CompileResponse();
            response.resources = Enumerable.Empty<Uri>();
            // Turned false when no rebuild is needed; then the storage update and OnCompileEnd in
            // the finally block are both skipped.
            bool output = true;
            ELException.SetThreadCulture(request.Lang);

            using (var time = new Utils.TimeMeasureLogger(System.Reflection.MethodBase.GetCurrentMethod().Name , script))
            {
                try
                {
                    // Raised before any validation; the matching OnCompileEnd runs in the finally
                    // block only while output is true.
                    request.OnCompileBegin(null);
                    if (script.Scripttype == (int)ScriptType.None)
                        throw new System.Exception("Script type is None.");
                    // Lookup by ID, type, app and user id; only the first match is used.
                    var existingDoc = storage.QueryScriptsAsync(new
                    {
                        Id = script.ID,
                        Type = script.Scripttype,
                        AppId = Config.AppID,
                        UserId = Config.UserID
                    }).Result.FirstOrDefault();
                    // Decides later whether parameter and plot seeds are kept and whether plot
                    // styles are copied from the stored document.
                    bool istracked = (existingDoc != null);
                    if (existingDoc == null)
                    {
                        script.CreateTime = SQLite.Now;
                        script.UpdateTime = SQLite.Now;
                        // Only a new record gets the default mask; a tracked script keeps whatever
                        // mask it arrived with.
                        if (script.StatusMask == null) 
                            script.StatusMask = "2"; //StatusMask.Consistent
                        storage.InsertScriptsAsync(script).Wait();
                    }
                    else
                    {
                        // Stored identity, timestamps, message and Extra are carried onto the
                        // incoming script so the later update does not reset them; its source and
                        // lists stay the incoming ones.
                        script.ID = existingDoc.ID;
                        script.CompileMsg = existingDoc.CompileMsg;
                        script.CreateTime = existingDoc.CreateTime;
                        script.UpdateTime = existingDoc.UpdateTime;
                        script.LastCompileOKTime = existingDoc.LastCompileOKTime;
                        script.LastCompileTime = existingDoc.LastCompileTime;
                        script.Extra = existingDoc.Extra;
                    }
                    IELTree root = null;
                    try
                    {
                        // Parsing happens before the rebuild check, so a syntax error fails the
                        // compile even when the output would otherwise be reused.
                        root = m_parse_helper.ParseScript(script, tracker);
                    }
                    catch (ELException)
                    {
                        script.CompileStatus = CompileStatus.ParseError;
                        throw;
                    }
                    // When no rebuild is needed the stored document replaces the script; the
                    // response then reports the stored status and message, and nothing is written
                    // back.
                    if ((existingDoc != null) && !CompileExtension.IsNeedCompile(existingDoc, script, request.WorkStage.Owner, tracker.Mode, request.WorkingDirectory).Result)
                    {
                        output = false;
                        script = existingDoc;
                    }
                    if (output)
                    {
                        string outputFile = script.EvalOutputPath(workitem);
                        // An existing output is removed first so a failed build cannot leave a
                        // stale file behind.
                        if (File.Exists(outputFile))
                        {
                            using (var _ = new Utils.TimeMeasureLogger("Check Dll \"" + outputFile + "\""))
                            {
                                // Clearing attributes such as read-only lets the delete succeed; a
                                // locked file means the script is running, so the compile stops
                                // with UserStop, which the outer catch keeps.
                                File.SetAttributes(outputFile, FileAttributes.Normal);
                                if (Utils.IsFileLocked(new FileInfo(outputFile)))
                                {
                                    script.CompileStatus = CompileStatus.UserStop;
                                    script.CompileMsg = "The script is running. Stop it before compiling.";
                                    throw new System.Exception(script.CompileMsg);
                                }
                                File.Delete(outputFile);
                            }
                        }
                        try
                        {
                            // Translation consumes the tree from the parse; its ELException is
                            // marked TranslateError before being rethrown.
                            m_translate_helper.TranslateScript(script, root, request.Lang, request.IsDebugMode);
                        }
                        catch (ELException) {
                            script.CompileStatus = CompileStatus.TranslateError;
                            throw;
                        }
                        using (var _= new Utils.TimeMeasureLogger($"{script} -> \"{outputFile}\""))
                        {
                            string erroroutput = string.Empty;
                            try
                            {
                                int exitcode;
                                // Exit code 0 gives Success and any other code CompileError, with
                                // stderr kept for the message; an exception from the process
                                // itself also becomes CompileError.
                                var result = new CompileProcess(workitem, request.Lang).CompileScript(script, workitem.ReferenceFiles).Result;
                                erroroutput = result.StdErr;
                                exitcode = result.ExitCode;
                                script.CompileStatus = (exitcode == 0) ? CompileStatus.Success : CompileStatus.CompileError;
                            }
                            catch
                            {
                                script.CompileStatus = CompileStatus.CompileError;
                                throw;
                            }

                            if (script.CompileStatus == CompileStatus.Success)
                            {
                                script.LastCompileOKTime = SQLite.Now;
                                script.LastCompileTime = script.LastCompileOKTime;
                                script.CompileMsg = string.Empty;
                                // Convert.ToInt32 turns a null mask into 0; non-numeric text
                                // throws and, with status still Success, is reported as
                                // UnknownError.
                                int mask = Convert.ToInt32(script.StatusMask);
                                // Each detection flag is tested before the XOR, so the XOR only
                                // clears a set bit and never sets a clear one.
                                if ((mask & (int)StatusMask.BreakDetected) == (int)StatusMask.BreakDetected)
                                    mask ^= (int)StatusMask.BreakDetected;
                                if ((mask & (int)StatusMask.InfiniteLoopDetected) == (int)StatusMask.InfiniteLoopDetected)
                                    mask ^= (int)StatusMask.InfiniteLoopDetected;
                                if ((mask & (int)StatusMask.ContinueDetected) == (int)StatusMask.ContinueDetected)
                                    mask ^= (int)StatusMask.ContinueDetected;
                                script.StatusMask = ((int)mask).ToString();
                                // Identify is the hex MD5 of the compiled output, so it changes
                                // whenever the produced bytes change.
                                byte[] bytes = File.ReadAllBytes(outputFile);
                                script.Identify = GetMd5Hash(bytes);
                                string fullpath = Path.GetFullPath(outputFile);
                                // Holds the absolute file URI of the output only on success;
                                // otherwise it stays empty.
                                response.resources = new Uri[] { new Uri(fullpath) };
                                // A new script always gets fresh seeds; a tracked one gets them
                                // only when IsNeedChangeSeed reports that its list differs from
                                // the stored one.
                                if (!istracked || Utils.IsNeedChangeSeed(script.ParamList, existingDoc?.ParamList))
                                    script.ParamList.seed = Guid.NewGuid().ToString();
                                if (!istracked || Utils.IsNeedChangeSeed(script.PlotList, existingDoc?.PlotList))
                                    script.PlotList.seed = Guid.NewGuid().ToString();

                                if (istracked)
                                {
                                    // Each new plot takes the style of the stored plot with the
                                    // same number and type; plots with no match keep their own
                                    // style.
                                    foreach (var plot in script.PlotList.GetPlotCollection())
                                    {
                                        var old_plot = existingDoc.PlotList.GetPlotCollection().Where(w => (w.number == plot.number) && (w.plotType == plot.plotType)).FirstOrDefault();
                                        if (old_plot != null)
                                            plot.CopyStyle(old_plot);
                                    }
                                }
                                if (istracked)
                                {
                                    // When the plot list is equal to the stored one, the stored
                                    // instance is kept. A null stored list keeps the script's
                                    // own plot list.
                                    if (existingDoc.PlotList?.Equals(script.PlotList) ?? false)
                                        script.PlotList = existingDoc.PlotList;
                                }
                                // An equal parameter list is replaced by the stored instance.
                                if (istracked && script.ParamList.Equals(existingDoc.ParamList))
                                    script.ParamList = existingDoc.ParamList;
                            }
                            else
                            {
                                // A failed build stores compiler stderr as the message and clears
                                // Identify, so no hash refers to a missing file.
                                script.CompileMsg = erroroutput;
                                script.Identify = string.Empty;
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    // Errors thrown while status is still Success, such as file or storage
                    // failures, become UnknownError; statuses set before a rethrow are kept.
                    if (script.CompileStatus == CompileStatus.Success)
                        script.CompileStatus = CompileStatus.UnknownError;
                    GlobalConfig.Logger.LogError($"{ex} {script}");
                    // Failures stamp LastCompileTime here; the success path sets it together with
                    // LastCompileOKTime.
                    script.LastCompileTime = SQLite.Now;
                    if (ex is ELException)
                    {
                        var elex = ex as ELException;
                        if (elex.InnerException != null)
                            script.CompileMsg = string.Format("{0} at Line:[{1}] Pos:[{2}]", elex.InnerException.Message, elex.SrcLineNumber, elex.SrcPosition);
                        else
                            script.CompileMsg = string.Format("{0} at Line:[{1}] Pos:[{2}]", elex.Message, elex.SrcLineNumber, elex.SrcPosition);
                        response.Exceptions.Add(new CompileException(script, elex));
                    }
                    else
                    {
                        script.CompileMsg = ex.Message;
                        response.Exceptions.Add(new CompileException(script, ex));
                    }
                }
                finally
                {
                    // Writes the script with whatever status it ended with, failures included,
                    // then raises OnCompileEnd with the response.
                    if (output)
                    {
                        using (var _ = new Utils.TimeMeasureLogger($"Update {request.Script}"))
                            storage.UpdateScriptsAsync(script).Wait();
                        request.OnCompileEnd(response);
                    }
                    // The timing log is marked as an error for every status except Success.
                    time.SetLogger((script.CompileStatus == CompileStatus.Success) ? Utils.TimeMeasureLogger.Status.None : Utils.TimeMeasureLogger.Status.Error,
                        false, script.CompileStatus, script.CompileMsg);
                    response.Status = script.CompileStatus;
                    response.Message = script.CompileMsg;
                    ELException.ClearThreadCulture();
                }
            }
            return response;
        }
    }
}

/*
 * Turns parsed scripts into C++ files in a work item's temporary directory. Create picks the
 * translator for the script type. Translate initialises that translator, lets the parsed tree emit
 * code into it, composes the .cpp and .h text, appends them to files named by user level and
 * registers those files as references. A separate API composer collects one entry per script and
 * is written out as a single "_Api.cpp", either per script via TranslateScript or for a batch
 * bracketed by BeginTranslateScripts and EndTranslateScripts. Every Task-returning method does its
 * work synchronously and returns a completed task.
 */
using System;

using System.IO;
using System.Reflection;
using System.Threading.Tasks;

using BrideVo.Common;
using BrideVo.Script;
using BrideVo.Util;
using BrideVo.Xml;
using BrideVo;


namespace XQScriptTranslator
{
    /// <summary>
    /// 翻译工具
    /// </summary>
    public class TranslateHelper
    {
        /// <summary>
        /// 用户贡献的预置公式数量
        /// </summary>
        private int nPresetScriptCount;

        /// <summary>
        /// Number of shared .cpp files that preset scripts are spread over in turn.
        /// </summary>
        public static readonly int CppFileMaxCount = 40;

        /// <summary>
        /// Collects API entries for the current script or batch. It is null after
        /// EndTranslateScripts until the next BeginTranslateScripts or TranslateScript.
        /// </summary>
        private ComposeValsaTroAPI m_api_composer;

        /// <summary>
        /// Function translators also receive the script's back-reference-return flag before use. An
        /// unrecognised script type throws.
        /// </summary>
        public static IELTranslator Create(ScriptDoc script, GlobalConfig config)
        {
            IELTranslator result = null;
            switch (script.Scripttype)
            {
                case (int)ScriptType.Function:
                {
                    result = new FunctionTranslator(config);
                    ((BaseTranslator)result).SetIsBackRefRetVal(script.IsBackRefRetVal);
                    break;
                }
                case (int)ScriptType.Indicator:
                {
                    result = new IndicatorTranslator(config);
                    break;
                }
                case (int)ScriptType.Sensor:
                {
                    result = new SensorTranslator(config);
                    break;
                }
                case (int)ScriptType.Filter:
                {
                    result = new FilterTranslator(config);
                    break;
                }
                case (int)ScriptType.Rank:
                {
                    result = new RankTranslator(config);
                    break;
                }
                case (int)ScriptType.ValueFunction:
                {
                    result = new ValueFunctionTranslator(config);
                    break;
                }
                case (int)ScriptType.AutoTrade:
                {
                    result = new AutoTradeTranslator(config);
                    break;
                }
                default:
                {
                    throw new Exception("Initial translator failed with error script type.");
                }
            }

            return result;
        }

        private WorkItem WorkItem { get; set; }

        /// <summary>
        /// Configuration comes from the work item's owner, so the constructor's work item must be
        /// set before any translation.
        /// </summary>
        private GlobalConfig Config
        {
            get
            {
                return WorkItem.Owner;
            }
        }

        public TranslateHelper(WorkItem workitem)
        {
            WorkItem = workitem;
        }

        /// <summary>
        /// Translate the specified script.
        /// </summary>
        /// <param name="script"></param>
        /// <param name="elTree"></param>
        /// <param name="Lang"></param>
        /// <param name="IsDebug"></param>
        protected void Translate(ScriptDoc script, IELTree elTree, string Lang, bool IsDebug)
        {
            if (script == null)
            {
                throw new ArgumentNullException("script");
            }

            if (elTree == null)
            {
                throw new ArgumentNullException("elTree");
            }

            // The timing logger wraps the whole translation and is disposed even when an exception
            // escapes.
            using (var logger = new Utils.TimeMeasureLogger(MethodBase.GetCurrentMethod().Name, script))
                try
                {
                    //
                    // Create script translator.
                    //
                    IELTranslator translator = Create(script, Config);

                    //
                    // Initial translator
                    //
                    translator.Init(script.Name, script.GetRetTypeString(), script.ID, script.XS, WorkItem.UniformResourceIdentifier, IsDebug);

                    //
                    // Translate element tree.
                    //
                    elTree.Translate(translator);

                    //
                    // Convert script context into .cpp code by template.
                    //
                    script.CPPCode = translator.ComposeCPP(Config.Preset.IsPreset(script.UserID));
                    // Must follow ComposeCPP. For SensorTranslator in debug mode, composing the
                    // .cpp adds the debugger member declaration to the header buffer, and the
                    // header only picks it up if composed afterwards.
                    script.HCode = translator.ComposeH();

                    string sFN = null;
                    string sHFN = null;
                    // Professional level gets one .cpp and one .h per work item, both named after
                    // its identifier.
                    if (Config.UserLevel == GlobalConfig.USERLEVEL.Professional)
                    {
                        sFN = WorkItem.TempDirectory + WorkItem.UniformResourceIdentifier + ".cpp";

                        sHFN = WorkItem.TempDirectory + WorkItem.UniformResourceIdentifier + ".h";

                        WorkItem.ReferenceFiles.Add(sFN);

                        WorkItem.ReferenceFiles.Add(sHFN);
                    }
                    else if (Config.UserLevel == GlobalConfig.USERLEVEL.Preset)
                    {
                        // Preset scripts share CppFileMaxCount .cpp files. For example, the 41st
                        // script (count 40) gets index 0 and is appended to "0_<identifier>.cpp",
                        // which is already registered, so only the first 40 scripts add .cpp files
                        // to the reference list. Each preset script still gets its own header
                        // named after its class.
                        int nFileIndex = nPresetScriptCount % CppFileMaxCount;
                        sFN = string.Format("{0}{1}_{2}.cpp", WorkItem.TempDirectory, nFileIndex, WorkItem.UniformResourceIdentifier);

                        // h文件放重命名后的xs公式名称
                        sHFN = WorkItem.TempDirectory + script.ClassName + "_" + WorkItem.UniformResourceIdentifier + ".h";

                        WorkItem.ReferenceFiles.Add(sHFN);

                        if (nPresetScriptCount < CppFileMaxCount)
                        {
                            WorkItem.ReferenceFiles.Add(sFN);
                        }

                        ++nPresetScriptCount;
                    }

                    // Create the directory for the files.
                    IoExtensions.CreateDirectoryAsync(WorkItem.TempDirectory, default(System.Threading.CancellationToken)).Wait();

                    // Append mode lets several scripts accumulate in a shared preset .cpp and
                    // keeps earlier content in the same file.
                    using (var sw = new StreamWriter(sFN, true/*append*/))
                    {
                        string sCPP = script.CPPCode;
                        // The language check ignores case. For "cn", the generated code is
                        // converted to simplified characters before writing.
                        if (Lang.ToLower() == "cn")
                        {
                            sCPP = XmlHelper.ToSimplified(script.CPPCode);
                        }

                        sw.Write(sCPP);
                    }

                    using (var sw = new StreamWriter(sHFN, true/*append*/))
                    {
                        sw.Write(script.HCode);
                    }
                }
                catch (Exception ex)
                {
                    // The script is marked failed with the exception's message, and "throw;" then
                    // rethrows with the original stack so callers still see the failure.
                    script.CompileStatus = BrideVo.Script.CompileStatus.Failed;

                    script.CompileMsg = ex.Message;

                    throw;
                }
        }

        /// <summary>
        /// Translate the specified script.
        /// </summary>
        /// <param name="script"></param>
        /// <param name="elTree"></param>
        /// <param name="Lang"></param>
        /// <param name="IsDebug"></param>
        public Task TranslateScript(ScriptDoc script, IELTree elTree,string Lang, bool IsDebug)
        {
            // A fresh composer is made per call, so the _Api.cpp written below covers only this
            // script.
            m_api_composer = new ComposeValsaTroAPI((BrideVo.Script.ScriptType)script.Scripttype, WorkItem);

            // Translate the script with common translator.
            Translate(script, elTree, Lang, IsDebug);

            // Compose the .api file
            m_api_composer.AppendAPI(script);
            // Write the .api with .cpp to the specified directory.
            string sFN = WorkItem.TempDirectory + WorkItem.UniformResourceIdentifier + "_Api.cpp";

            //
            // Create all files and directories leading up to the specified path, unless they already exist.
            //
            IoExtensions.CreateDirectoryAsync(sFN, default(System.Threading.CancellationToken)).Wait();

            // Not append mode, so any earlier _Api.cpp for this work item is overwritten.
            using (var sw = new StreamWriter(sFN))
            {
                sw.Write(m_api_composer.ComposeValsaTroAPICPP());
            }

            WorkItem.ReferenceFiles.Add(sFN);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Translate a local rank script a script uses into the work item's files, beside the
        /// script's own.
        /// </summary>
        public Task TranslateLocalRank(ScriptDoc script, IELTree elTree, string Lang, bool IsDebug)
        {
            // Unlike TranslateScript, no API entry is composed for a local rank; only its .cpp and
            // .h output is added.
            Translate(script, elTree, Lang, IsDebug);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Begin translating multiple scripts.
        /// </summary>
        /// <param name="script_type"></param>
        public void BeginTranslateScripts(BrideVo.Script.ScriptType script_type)
        {
            // Zeroing the preset counter restarts the shared-file assignment at index 0 for this
            // batch.
            Reset();

            m_api_composer = new ComposeValsaTroAPI(script_type, WorkItem);
        }

        public Task TranslateScripts(ScriptDoc script, IELTree elTree, string Lang)
        {
            // Translate the script with common translator.
            Translate(script, elTree, Lang, false);

            // Requires BeginTranslateScripts first, since the composer is otherwise null or left
            // over from an earlier script.
            m_api_composer.AppendAPI(script);
            return Task.CompletedTask;
        }

        public Task EndTranslateScripts()
        {
            // Write the .api with .cpp to the specified directory.
            string sFN = WorkItem.TempDirectory + WorkItem.UniformResourceIdentifier + "_Api.cpp";

            //
            // Create all files and directories leading up to the specified path, unless they already exist.
            //
            IoExtensions.CreateDirectoryAsync(sFN, default(System.Threading.CancellationToken)).Wait();

            // One API file for the whole batch, written once after every TranslateScripts call.
            using (var sw = new StreamWriter(sFN))
            {
                sw.Write(m_api_composer.ComposeValsaTroAPICPP());
            }

            WorkItem.ReferenceFiles.Add(sFN);

            // Clearing the composer ends the batch, so further TranslateScripts calls need a new
            // BeginTranslateScripts.
            m_api_composer = null;
            return Task.CompletedTask;
        }

        public void Reset()
        {
            // Only the preset file counter is reset; the work item's reference files are left as
            // they are.
            nPresetScriptCount = 0;
        }
    }
}

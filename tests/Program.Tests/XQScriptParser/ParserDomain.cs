using System;
using System.IO;
using System.Linq;
using BrideVo.Common;
using BrideVo.Script;
using XQScriptParser;

namespace Program.Tests.XQScriptParser
{
    /// <summary>
    /// Runs the parser in an application domain of its own: the parts' settings come from the
    /// program's configuration file (its Logger section), which the test host does not have, and
    /// the field tables from the program's system folder, the XS folder the build lays out beside
    /// the assemblies.
    /// </summary>
    public sealed class ParserDomain : IDisposable
    {
        private readonly AppDomain m_domain;
        /// <summary>
        /// Nothing creates this folder, so the configuration file below never exists.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "xqparser_" + Guid.NewGuid().ToString("N"));

        public ParserDomain(string systemDir = null)
        {
            // The domain loads the test assemblies from the same folder, but does not read the
            // test host's configuration file.
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = Path.Combine(m_dir, "none.config"),
            };
            m_domain = AppDomain.CreateDomain("parser", null, setup);
            // ScriptRunner is a MarshalByRefObject, so this is a proxy: its methods run inside the
            // parser's domain, and a Result comes back as a serialized copy.
            Runner = (ScriptRunner)m_domain.CreateInstanceAndUnwrap(typeof(ScriptRunner).Assembly.FullName, typeof(ScriptRunner).FullName);
            // The default is the XS folder beside the assemblies, always ending in '/'.
            Runner.Init(systemDir ?? AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/XS/");
        }

        public ScriptRunner Runner { get; }

        public void Dispose()
        {
            // Unloading also drops the parser's static state, GlobalConfig.SystemDir included, so
            // the next domain starts over from Init.
            AppDomain.Unload(m_domain);
        }

        /// <summary>The part of a test that runs inside the parser's domain.</summary>
        public class ScriptRunner : MarshalByRefObject
        {
            public void Init(string systemDir)
            {
                // Set inside the parser's domain; the test domain's value is not changed.
                GlobalConfig.SystemDir = systemDir;
            }

            /// <summary>The outcome of parsing one script.</summary>
            [Serializable]
            public class Result
            {
                public string Error;
                public string ErrorCode;
                public int Line;
                public int Position;
                public string[] Inputs;
                public int[] Plots;
                public string Extra;
                public string Tree;
            }

            public Result Parse(ScriptType type, string name, string xs)
            {
                var script = new ScriptDoc { Name = name, Scripttype = (int)type, XS = xs, RetType = ELType.Numeric };
                var result = new Result();
                try
                {
                    var tree = new ParseHelper(null).ParseScript(script, new Tracker());
                    // Tree stays null when the result is not an ELTreeImp or has no root.
                    result.Tree = (tree as ELTreeImp)?.Root?.GetType().Name;
                }
                catch (ELException e)
                {
                    result.Error = e.Message;
                    result.ErrorCode = e.ErrorCode;
                    result.Line = e.SrcLineNumber;
                    result.Position = e.SrcPosition;
                }
                // Inputs, plots and extra data are read even after a failed parse, from whatever
                // the script doc holds by then.
                result.Inputs = script.ParamList.GetChilds<BrideVo.Script.Property.Arg.Param>().Select(p => $"{p.name}={p.value}:{p.type}").ToArray();
                result.Plots = script.PlotList.GetPlotCollection().Select(p => p.number).ToArray();
                result.Extra = script.Extra.ToString();
                return result;
            }

            public Result SyntaxCheck(string xs)
            {
                var result = new Result();
                try
                {
                    // Only the script text is set; name and script type do not matter for a syntax
                    // check.
                    ParseHelper.SyntaxParse(new ScriptDoc { XS = xs });
                }
                catch (ELException e)
                {
                    result.Error = e.Message;
                    result.ErrorCode = e.ErrorCode;
                    result.Line = e.SrcLineNumber;
                    result.Position = e.SrcPosition;
                }
                // With no error, Error stays null and Line and Position stay 0.
                return result;
            }
        }

        /// <summary>The host's function tracker: knows one user function, "Doubled".</summary>
        private class Tracker : IFunctionTracker
        {
            public BrideVo.Common.Data.IStorage Storage { get; set; }
            public EngineMode Mode { get; set; }

            public System.Threading.Tasks.Task<ScriptDoc> GetFuncAsync(string ns, string name)
            {
                ScriptDoc fnc = null;
                // The name matches whatever its case; any other name gets a completed task holding
                // null.
                if (name.Equals("Doubled", StringComparison.OrdinalIgnoreCase))
                {
                    fnc = new ScriptDoc { Name = "Doubled", AppID = "app", Scripttype = (int)ScriptType.Function, RetType = ELType.Numeric };
                    fnc.ParamList.Add(new BrideVo.Script.Property.Arg.Param("x", "x", ELType.Numeric, ArgSubType.None, "", false, false, false, false));
                }
                return System.Threading.Tasks.Task.FromResult(fnc);
            }

            public System.Collections.Generic.IEnumerable<ScriptDoc> GetLocalRankList() => Enumerable.Empty<ScriptDoc>();
            /// <summary>
            /// Functions handed back by the parser are not kept.
            /// </summary>
            public void Add(ScriptDoc fnc) { }
            public void Add(System.Collections.Generic.IEnumerable<ScriptDoc> funcs) { }
        }
    }
}

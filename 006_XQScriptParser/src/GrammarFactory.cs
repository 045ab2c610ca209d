/*
 * Loads the EL grammar from an embedded resource once, on a task started when the class is first
 * used, and hands the same Grammar to every caller; the load time is logged even if loading fails.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using BrideVo.Common;

namespace XQScriptParser
{
    public static class GrammarFactory
    {
        private static string GrammarCgtName { get; } = "XQScriptParser.Grammar.EL.cgt";

        private static Task<Grammar> GrammarGenerator { get; } =
            Task.Factory.StartNew(() =>
            {
                var sw = System.Diagnostics.Stopwatch.StartNew();
                try
                {
                    using (BinaryReader reader = new BinaryReader(
                        Assembly.GetExecutingAssembly().GetManifestResourceStream(GrammarCgtName)))
                        return new Grammar(reader);
                }
                finally { GlobalConfig.Logger.LogInfo($"{sw.Elapsed.TotalMilliseconds,10}ms shared grammar initialed."); }
            });

        public static Task<Grammar> GetGrammarAsync() => GrammarGenerator;

        /// <summary>
        /// Blocks until loading ends; if loading threw, Result rethrows it wrapped in an
        /// AggregateException.
        /// </summary>
        public static Grammar Grammar => GetGrammarAsync().Result;
    }
}

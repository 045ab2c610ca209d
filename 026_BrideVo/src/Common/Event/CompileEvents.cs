/*
 * Reads compile hook definitions from a configuration section and turns them into begin and end
 * events. Create loads the section into an XElement. CompileBeginEvents and CompileEndEvents then
 * build one event for each Event element under PreEvents or PostEvents, and each event calls
 * ParseCommand with its element. ParseCommand copies the compiled output to the folder named by
 * Dst, applying a timeout and retries, and logs how long the attempt took.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using BrideVo.Common.Script;
using BrideVo.Compile;
using BrideVo.Script;

namespace BrideVo.Common.Event
{
    public class CompileEvents : EventBase<CompileEvents>, IConfigurationSectionHandler
    {
        internal XElement Section { get; set; }

        public static TimeSpan MaxOperationTimeout => IoExtensions.MaxOperationTimeout;

        /// <summary>
        /// The sequence is built lazily, so every enumeration creates new event objects. A missing
        /// section or a missing PreEvents element gives an empty sequence.
        /// </summary>
        public IEnumerable<CompileBeginEvent> CompileBeginEvents => Section?.Element("PreEvents")?.Elements("Event")?.Select(n => new CompileBeginEvent((CompileRequest sender, Object e) => ParseCommand(n, sender, e))) ?? Enumerable.Empty<CompileBeginEvent>();

        /// <summary>
        /// An Event is skipped only when its Enable attribute parses as false. A missing value or
        /// one that does not parse, such as "yes", leaves the event enabled.
        /// </summary>
        public IEnumerable<CompileEndEvent> CompileEndEvents => Section?.Element("PostEvents")?.Elements("Event")?.Where(n => {
            XAttribute enables = n.Attribute("Enable");
            if (enables == null)
            {
                return true;
            }

            bool Enable = true;
            if (!Boolean.TryParse(enables.Value,out Enable))
            {
                return true;
            }

            return Enable;

            }).Select(n => new CompileEndEvent(async (CompileRequest sender, CompileResponse e) =>
            {
                // The copy runs only after a successful compile.
                if (e.Status != CompileStatus.OK)
                {
                    return;
                }

                await ParseCommand(n, sender, e);
            })) ?? Enumerable.Empty<CompileEndEvent>();

        /// <summary>
        /// error_count counts the earlier failed attempts. Failures at counts 0, 1 and 2 wait five
        /// seconds and retry, so the fourth failure rethrows to the caller.
        /// </summary>
        private static async Task ParseCommand(XElement n, CompileRequest req, Object e, int error_count = 0)
        {
            using (var cts = new CancellationTokenSource())
            {
                var ct = cts.Token;
                Task t = null;
                string msg = null;
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                var strSource = string.Empty;
                sw.Start();
                try
                {
                    // Cmd is matched case-insensitively, so "copy" and "COPY" both select the
                    // copy.
                    if (n.Attribute("Cmd").Value.Equals("Copy", StringComparison.OrdinalIgnoreCase))
                    {
                        strSource = req.Script.EvalOutputPath(req.WorkStage);
                        // The target is the output path with the working directory replaced by
                        // Dst. For example, with WorkingDirectory C:\w, output C:\w\a.dll and Dst
                        // D:\o, the target is D:\o\a.dll.
                        var strTarget = strSource.Replace(req.WorkStage.WorkingDirectory, n.Attribute("Dst").Value);
                        msg = $"Cmd.Copy \"{ strSource }\" -> \"{ strTarget }\"";

                        t = IoExtensions.CopyFileToAsync(strSource, strTarget, cts.Token);
                    }

                    // Any Cmd other than Copy starts nothing and returns at once. The finally
                    // block still logs the elapsed time, with a null message.
                    if (t == null)
                    {
                        return;
                    }

                    // The timeout clock starts only after the copy has started. When it expires,
                    // the token passed to the copy is cancelled.
                    cts.CancelAfter(MaxOperationTimeout);
                    await t;
                }
                catch (Exception ex)
                {
                    GlobalConfig.Logger.LogError($"{ex} 複製失敗:{new { n, req.Script.AppID, req.Script.UserID, req.Script.ID }}");
                    if (error_count < 3)
                    {
                        // Wait blocks the current thread for the five seconds instead of awaiting
                        // the delay.
                        Task.Delay(5 * 1000).Wait();
                        await ParseCommand(n, req, e, error_count + 1);
                    }
                    else
                    {
                        throw;
                    }
                }
                finally
                {
                    sw.Stop();
                    GlobalConfig.Logger.Information("{0}", new { sw.Elapsed, msg });
                }
            }
        }

        /// <summary>
        /// Called by the configuration system for the section. Each call returns a new instance
        /// that holds its own loaded copy of the XML.
        /// </summary>
        public object Create(object parent, object configContext, XmlNode section)
        {
            var sec = new CompileEvents()
            {
                Section = XElement.Load(section.CreateNavigator().ReadSubtree())
            };

            return sec;
        }
    }
}

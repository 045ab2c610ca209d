using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit.Sdk;

namespace Program.Tests.XQScriptStore
{
    /// <summary>
    /// The store reads its settings through GlobalConfig from the program's config file (schema
    /// version, log folder, a &lt;Logger&gt; section, its folder). The test host's config has none of them, so
    /// the store tests run in an application domain of their own whose config file has them, the
    /// test host's binding redirects kept.
    /// </summary>
    internal static class StoreConfig
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "xsstore_" + Process.GetCurrentProcess().Id) + "/";
        private static readonly Lazy<Runner> s_runner = new Lazy<Runner>(CreateRunner);

        /// <summary>Runs a static test body in the store's domain; a failure there fails the test.</summary>
        public static void Run(Action test) => Run(s_runner.Value, test);

        /// <summary>Runs a static test body in the runner's domain; a failure there fails the test.</summary>
        internal static void Run(Runner runner, Action test)
        {
            string failure = runner.Run(test.Method.DeclaringType.AssemblyQualifiedName, test.Method.Name);
            if (failure != null)
                throw new XunitException(failure);
        }

        /// <summary>Made in a domain of its own; runs test bodies there (in WorkingDirectory, when set).</summary>
        internal class Runner : MarshalByRefObject
        {
            public string WorkingDirectory { get; set; }

            public string Run(string type, string method)
            {
                try
                {
                    if (WorkingDirectory != null)
                        Environment.CurrentDirectory = WorkingDirectory;
                    Type.GetType(type).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
                    return null;
                }
                catch (TargetInvocationException ex)
                {
                    return ex.InnerException.ToString();
                }
            }
        }

        /// <summary>A working folder of its own for one test.</summary>
        public static string NewWorkingDirectory()
        {
            string dir = Root + Guid.NewGuid().ToString("N") + "/";
            Directory.CreateDirectory(dir);
            return dir;
        }

        private static Runner CreateRunner()
        {
            Directory.CreateDirectory(Root);
            return CreateRunner("XQScriptStore tests", AppDomain.CurrentDomain.BaseDirectory, Root + "store.config", Root + "log/", Setting("XSFolder", Root));
        }

        /// <summary>
        /// A runner in a domain of its own whose config file (written to <paramref name="file"/>) is
        /// the test host's with the store's settings (schema version, log folder, a Logger section)
        /// and the <paramref name="settings"/> given.
        /// </summary>
        internal static Runner CreateRunner(string name, string applicationBase, string file, string logDir, params XElement[] settings)
        {
            string hostConfig = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XDocument config = File.Exists(hostConfig) ? XDocument.Load(hostConfig) : new XDocument(new XElement("configuration"));
            config.Root.AddFirst(new XElement("configSections",
                new XElement("section", new XAttribute("name", "Logger"), new XAttribute("type", "System.Configuration.IgnoreSectionHandler"))));
            config.Root.Add(new XElement("appSettings", Setting("SqliteVersion", "6.1"), Setting("LogDir", logDir), settings),
                new XElement("Logger"));
            config.Save(file);

            var setup = new AppDomainSetup { ApplicationBase = applicationBase, ConfigurationFile = file };
            AppDomain domain = AppDomain.CreateDomain(name, null, setup);
            return (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
        }

        /// <summary>One appSettings entry.</summary>
        internal static XElement Setting(string key, string value)
        {
            return new XElement("add", new XAttribute("key", key), new XAttribute("value", value));
        }
    }
}

using System;
using System.IO;
using BrideMex.Utilities.Logger;

namespace Program.Tests.BrideMexUtilities
{
    /// <summary>
    /// Points the program's logger at a temporary folder with the plain (unencrypted) layout,
    /// once per test run, before anything logs. The encrypted layout needs the native library.
    /// </summary>
    internal static class PlainLog
    {
        private static readonly object _lock = new object();
        private static string _folder;

        public static string Folder
        {
            get
            {
                lock (_lock)
                {
                    if (_folder == null)
                    {
                        _folder = Path.Combine(Path.GetTempPath(), "bridemex-log-" + Guid.NewGuid().ToString("N"));
                        Directory.CreateDirectory(_folder);
                        Logger.Initialize(new LoggerConfiguration { FileRootPath = _folder, Encrypted = false, MinimumLevel = LoggerConfiguration.LogLvl.Debug });
                        Logger.ReLoadConfig();
                    }
                    return _folder;
                }
            }
        }
    }
}

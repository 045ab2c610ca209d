/*
 * Wraps two named NLog loggers behind level methods and builds the whole NLog configuration in
 * code. A single file target uses ${logger} in its file name, so each logger gets its own file,
 * and it archives daily and by size. Each line is passed through the Encrypt renderer.
 * LoadConfiguration rebuilds and replaces the global configuration on the first access of each
 * lazy logger and on every ReLoadConfig call. A LoggerConfiguration stored by Initialize or
 * SetConfig is applied during that rebuild, so store it before the first use of LogUI or
 * LogManager, or call ReLoadConfig afterwards.
 */
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.LayoutRenderers;
using System;
using System.IO;
using System.Text;

namespace BrideMex.Utilities.Logger
{
    public class Logger
    {
        /// <summary>
        /// Construction rebuilds the global NLog configuration. Because both instances are lazy,
        /// this happens once for each, on the first access of LogUI or LogManager.
        /// </summary>
        private Logger(NLog.Logger logger)
        {
            LoadConfiguration();
            _logger = logger;
        }

        public static Logger LogUI => _lazyLogUI.Value;
        public static Logger LogManager => _lazyLogManager.Value;

        /// <summary>
        /// ${logger} expands to the logger name, e.g. CyleRix.log.
        /// </summary>
        private const string DefaultFileName = "${logger}.log";
        /// <summary>
        /// The .enc names are used only when a user configuration sets Encrypted. Without one, the
        /// plain .log name is used even though the default layout encrypts.
        /// </summary>
        private const string EncryptedFileName = "${logger}.log.enc";
        /// <summary>
        /// {#} is replaced by the archive number. With DateAndSequence numbering and the yyyyMMdd
        /// date format set below, archives get the date plus a sequence number.
        /// </summary>
        private const string DefaultArchiveFileName = "${logger}{#}.log";
        private const string EncryptedArchiveFileName = "${logger}{#}.log.enc";
        private NLog.Logger _logger;

        #region Write Log API
        public void Debug(string message)
        {
            _logger.Debug(message);
        }

        public void Info(string message)
        {
            _logger.Info(message);
        }

        public void Warn(string message)
        {
            _logger.Warn(message);
        }

        public void Error(string message)
        {
            _logger.Error(message);
        }

        public void Fatal(string message)
        {
            _logger.Fatal(message);
        }

        /// <summary>
        /// The header overloads add a prefix: header "Net" and message "up" give "&lt;Net&gt; up".
        /// </summary>
        public void Debug(string header, string message)
        {
            _logger.Debug(FormatMsg(header, message));
        }

        public void Info(string header, string message)
        {
            _logger.Info(FormatMsg(header, message));
        }

        public void Warn(string header, string message)
        {
            _logger.Warn(FormatMsg(header, message));
        }

        public void Error(string header, string message)
        {
            _logger.Error(FormatMsg(header, message));
        }

        public void Fatal(string header, string message)
        {
            _logger.Fatal(FormatMsg(header, message));
        }

        public void Debug(Exception ex)
        {
            _logger.Debug(ex);
        }

        public void Info(Exception ex)
        {
            _logger.Info(ex);
        }

        public void Warn(Exception ex)
        {
            _logger.Warn(ex);
        }

        public void Error(Exception ex)
        {
            _logger.Error(ex);
        }

        public void Fatal(Exception ex)
        {
            _logger.Fatal(ex);
        }

        /// <summary>
        /// Here the formatted header alone is the message and the exception is passed separately;
        /// the layout's withException=true appends the exception text after it.
        /// </summary>
        public void Debug(string header, Exception ex)
        {
            _logger.Debug(ex, FormatMsg(header));
        }

        public void Info(string header, Exception ex)
        {
            _logger.Info(ex, FormatMsg(header));
        }

        public void Warn(string header, Exception ex)
        {
            _logger.Warn(ex, FormatMsg(header));
        }

        public void Error(string header, Exception ex)
        {
            _logger.Error(ex, FormatMsg(header));
        }

        public void Fatal(string header, Exception ex)
        {
            _logger.Fatal(ex, FormatMsg(header));
        }
        #endregion Write Log API

        #region Configuration API
        /// <summary>
        /// Only stores the configuration. It takes effect at the next LoadConfiguration, which is
        /// the first access of a logger or a ReLoadConfig call.
        /// </summary>
        public static void Initialize(LoggerConfiguration config)
        {
            _userConfig = config;
        }

        public static void SetConfig(LoggerConfiguration config)
        {
            _userConfig = config;
        }

        public static void ReLoadConfig()
        {
            LoadConfiguration();
        }

        #region Load Configuration
        private static void LoadConfiguration()
        {
            _isInit = true;
            // Makes configuration and logging errors throw instead of being swallowed, so a bad
            // setup reaches the catch below.
            NLog.LogManager.ThrowConfigExceptions = true;
            NLog.LogManager.ThrowExceptions = true;
            try
            {
                // The Encrypt renderer must be registered before the layout string below is
                // parsed, because that string refers to it by name.
                LayoutRenderer.Register<EncryptLayoutRendererWrapper>("Encrypt");

                var config = new LoggingConfiguration();

                // Without a user configuration, this target writes ${logger}.log with every line
                // encrypted. It keeps 14 days of archives and rolls daily or above 1024*1024*200 =
                // 209,715,200 bytes.
                var fileTarget = new NLog.Targets.FileTarget
                {
                    Name = "f",
                    FileName = DefaultFileName,
                    Layout = "${Encrypt:${date:format=HH\\:mm\\:ss.fff:padding=-15}${level:lowercase=true:padding=-10}${message:exceptionSeparator=:withException=true}:IsEncrypt=true}", // 加密選項，預設為true
                    
                    // set archive file
                    MaxArchiveDays = 14, // 保留14天
                    ArchiveEvery = NLog.Targets.FileArchivePeriod.Day,
                    ArchiveFileName = DefaultArchiveFileName, // 封存的檔案名稱
                    ArchiveDateFormat = "yyyyMMdd",
                    ArchiveNumbering = NLog.Targets.ArchiveNumberingMode.DateAndSequence, // 以日期加數字序的方式編號
                    
                    // 設定寫log方式
                    AutoFlush = false,
                    KeepFileOpen = true,
                    OpenFileCacheTimeout = 30,
                    ConcurrentWrites = false,
                    OpenFileFlushTimeout = 1,
                    Encoding = System.Text.Encoding.Default,
                    // 設定log檔的最大容量
                    ArchiveAboveSize = 1024 * 1024 * 200 // 200 MB左右
                };

                config.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget, "*");
                config.AddTarget(fileTarget);

                // The configuration is assigned first because LoadUserConfiguration edits
                // NLog.LogManager.Configuration directly.
                NLog.LogManager.Configuration = config;

                // NOTE: 在此處設定使用者的設定
                if (_userConfig != null)
                {
                    LoadUserConfiguration(fileTarget, _userConfig);
                }

                // Pushes the changed rules to loggers that were already handed out.
                NLog.LogManager.ReconfigExistingLoggers();
            }
            catch (Exception ex)
            {
                // Writes the exception to log\LoggerException.txt under the current directory
                // before rethrowing. This write itself throws if that folder does not exist.
                System.IO.File.WriteAllText(Path.Combine(Environment.CurrentDirectory, "log", "LoggerException.txt"), ex.ToString());
                throw ex;
            }
        }
        #endregion

        #region Load User Configuration

        /// <summary>
        /// Overrides the file paths, retention, encryption and minimum level on the target built by
        /// LoadConfiguration.
        /// </summary>
        private static void LoadUserConfiguration(NLog.Targets.FileTarget nlogTarget, LoggerConfiguration config)
        {
            // NOTE: 目前只有設定 FileTarget Property
            // 1. 修改路徑
            nlogTarget.FileName = Path.Combine(config.FileRootPath, DefaultFileName);
            // Example: FileRootPath ".\\Log" gives ".\\Log\\${logger}.log" and
            // ".\\Log\\${logger}{#}.log".
            nlogTarget.ArchiveFileName = Path.Combine(config.FileRootPath, DefaultArchiveFileName);
            
            // 2. 修改保留天數
            nlogTarget.MaxArchiveDays = config.RetainedDays;

            // 3. 是否加密Log的訊息
            string layout = "${Encrypt:${date:format=HH\\:mm\\:ss.fff:padding=-15}${level:lowercase=true:padding=-10}${message:exceptionSeparator=:withException=true}:IsEncrypt=false}";
            // With Encrypted false, the layout keeps the Encrypt wrapper but sets IsEncrypt=false,
            // so text passes through unchanged.
            if (config.Encrypted)
            {
                // 產生的Log檔名為 .log.enc
                nlogTarget.FileName = Path.Combine(config.FileRootPath, EncryptedFileName);
                nlogTarget.ArchiveFileName = Path.Combine(config.FileRootPath, EncryptedArchiveFileName);
                layout = "${Encrypt:${date:format=HH\\:mm\\:ss.fff:padding=-15}${level:lowercase=true:padding=-10}${message:exceptionSeparator=:withException=true}:IsEncrypt=true}";
            }
            // 4. log 的版型
            nlogTarget.Layout = layout;

            // All existing rules, including the Debug-to-Fatal rule from LoadConfiguration, are
            // dropped. One rule starting at MinimumLevel replaces them, so Warn keeps Warn, Error
            // and Fatal.
            NLog.LogManager.Configuration.LoggingRules.Clear();
            NLog.LogManager.Configuration.AddRule(
                ConvertLevel(config.MinimumLevel),
                LogLevel.Fatal,
                nlogTarget,
                "*");
        }
        #endregion

        #endregion Configuration API
        private static string FormatMsg(string header)
        {
            return "<" + header + "> ";
        }
        private static string FormatMsg(string header, string msg)
        {
            return "<" + header + "> " + msg;
        }

        /// <summary>
        /// Values outside the enum fall back to Debug, so nothing is filtered out.
        /// </summary>
        private static NLog.LogLevel ConvertLevel(LoggerConfiguration.LogLvl level)
        {
            switch (level)
            {
                case LoggerConfiguration.LogLvl.Debug:
                    return LogLevel.Debug;
                case LoggerConfiguration.LogLvl.Info:
                    return LogLevel.Info;
                case LoggerConfiguration.LogLvl.Warn:
                    return LogLevel.Warn;
                case LoggerConfiguration.LogLvl.Error:
                    return LogLevel.Error;
                case LoggerConfiguration.LogLvl.Fatal:
                    return LogLevel.Fatal;
                default:
                    return LogLevel.Debug;
            }
        }

        private static readonly Lazy<Logger> _lazyLogUI = new Lazy<Logger>(() => new Logger(NLog.LogManager.GetLogger("CyleRix")));
        private static readonly Lazy<Logger> _lazyLogManager = new Lazy<Logger>(() => new Logger(NLog.LogManager.GetLogger("BrideMexManager")));

        
        private static bool _isInit = false;
        private static LoggerConfiguration _userConfig = null;
    }
}

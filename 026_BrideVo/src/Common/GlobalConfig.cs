/*
 * Holds process-wide settings that are loaded by reflection from an exe config file into static
 * properties. It also holds per-user instances, keyed by upper-cased AppID and UserID, which are
 * shared through a reference-counted static cache. GetConfigAsync and DisposeAsync take the same
 * semaphore. The first request builds a preset or user instance, later requests raise its count,
 * and each Dispose lowers the count until the last one disposes the doc helpers and drops the
 * cache entry. Each instance derives its bin, data and database paths from UserLevel. It hands out
 * work stages that, in Single mode, run one at a time through a queue of TaskCompletionSources. It
 * also tracks compile statuses so that equal scripts share one compile task.
 */
using BrideVo.Attributes;
using BrideVo.Common;
using BrideVo.Common;
using BrideVo.Common.Event;
using BrideVo.Common.HttpHelper;
using BrideVo.Common.Log;
using BrideVo.Common.User;
using BrideVo.Script;
using static BrideVo.Util.Utils;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace BrideVo.Common
{
    /// <summary>
    /// 設定容器
    /// </summary>
    public class GlobalConfig : IDisposable
    {
        /// <summary>
        /// Cache key for a config. Both parts are upper-cased in the constructor, so "abc"/"x" and
        /// "ABC"/"X" map to the same entry. A null part throws NullReferenceException from ToUpper.
        /// </summary>
        protected class UserUri : IEquatable<UserUri>
        {
            public string AppID { get; set; }

            public string UserID { get; set; }

            public UserUri(string app_id, string user_id)
            {
                AppID = app_id.ToUpper();
                UserID = user_id.ToUpper();
            }

            /// <summary>
            /// Passing null throws ArgumentNullException rather than returning false. The
            /// comparison is ordinal on the already upper-cased values.
            /// </summary>
            public bool Equals(UserUri user)
            {
                if(user == null)
                    throw new ArgumentNullException("user");
                if(user == this)
                    return true;
                return AppID.Equals(user.AppID) && UserID.Equals(user.UserID);
            }

            public override bool Equals(object obj)
            {
                // Delegates to the typed Equals with the roles swapped. A null or non-UserUri
                // argument yields false.
                return (obj as UserUri)?.Equals(this) ?? false;
            }

            /// <summary>
            /// Hashes the "APP/USER" text from ToString, so keys that are equal hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return this.ToString().GetHashCode();
            }

            public override string ToString()
            {
                return AppID + "/" + UserID;
            }
        }

        /// <summary>
        /// Query assumes the key is present, which GetConfigAsync checks with ContainsKey first.
        /// Each hit adds one reference that a later Dispose must release.
        /// </summary>
        protected class ConfigCollection : DictionaryTemp<UserUri, GlobalConfig>
        {
            public GlobalConfig Query(UserUri user)
            {
                GlobalConfig config = this[user];
                config.ReferenceCount++;
                return config;
            }
        }

        public static XSLogger Logger;

        /// <summary>
        /// Cache of live configs. It is read and written only inside GetConfigAsync and
        /// DisposeAsync, while the semaphore below is held.
        /// </summary>
        private static ConfigCollection s_managed_configs = new ConfigCollection();

        /// <summary>
        /// Single-slot gate that serializes cache lookup, creation and release across all callers.
        /// </summary>
        private static SemaphoreSlim semaphore = new SemaphoreSlim(1);

        protected static TimeSpan LoginTimeout
        {
            get
            {
                return new TimeSpan(0, 0, 30);
            }
        }

        /// <summary>
        /// Every writable property marked Configurable can be overridden from appSettings at load,
        /// keyed by the attribute's name or else the property name. These defaults are declared
        /// above s_configuration, so their initializers run first and the loaded values replace
        /// them. An initializer placed below it would overwrite the loaded value.
        /// </summary>
        [Configurable]
        public static string defaultLoggerDirectory { get; set; } = "Log\\";

        [Configurable]
        public static string defaultLoggerName { get; set; } = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

        [Configurable]
        public static string BinDir { get; protected set; } = @"Bin\";

        [Configurable]
        public static string DataDir { get; protected set; } = @"Data\";

        [Configurable]
        public static string LogDir { get; set; } = null;

        [Configurable]
        public static string TempDir { get; protected set; } = @"Tmp\";

        [Configurable]
        public static string IncDir { get; protected set; } = @"Inc\";

        [Configurable]
        public static string LibDir { get; protected set; } = @"Lib\";

        [Configurable]
        public static string SystemDir { get; set; } = @"XS\";

        /// <summary>
        /// Read from the appSettings key "ErrorMsg" and parsed case-insensitively, so "en" selects
        /// CULTURE.EN.
        /// </summary>
        [Configurable("ErrorMsg")]
        public static CULTURE ErrMsgCulture { get; protected set; } = CULTURE.TW;


        /// <summary>
        /// Resolved through Type.GetType in CreateInstance when a user-level config is built.
        /// Presets ignore these names and use fixed ones.
        /// </summary>
        [Configurable]
        public static string scriptStoreAssemblyQualifiedName { get; protected set; } = "XQScriptStore.ScriptDocHelperSqlite, XSLynxStoreSqlite";

        [Configurable]
        public static string folderStoreAssemblyQualifiedName { get; protected set; } = "XQScriptStore.FolderDocHelperSqlite, XSLynxStoreSqlite";

        [Configurable]
        public static string versionStoreAssemblyQualifiedName { get; protected set; } = "XQScriptStore.VersionDocHelperSqlite, XSLynxStoreSqlite";

        /// <summary>
        /// Instantiated by InitConfig, with the config instance passed as the constructor argument.
        /// </summary>
        [Configurable]
        public static string dependentGraphAssemblyQualifiedName { get; protected set; } = "XSLynxDependentGraphParse.DependentGraphParser, XSLynxDependentGraphParse";

        /// <summary>
        /// XSFolder路徑
        /// </summary>
        [Configurable]
        public static string XSFolder { get; set; } = @"XS\";

        [Configurable]
        public static string XSBTFolder { get; set; } = @"XSBT\";


        [Configurable]
        public static bool Verbose { get; protected set; } = false;

        [Configurable]
        public static int ScriptVersion { get; protected set; }

        [Configurable]
        public static string SqliteVersion { get; protected set; }

        /// <summary>
        /// Sql重試次數
        /// </summary>
        [Configurable]
        public static int SqlRetryTimes
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// Read from the key "Toolset"; for example, the value "msvc140" becomes Toolset.Msvc140.
        /// </summary>
        [Configurable("Toolset")]
        public static Toolset CompilerToolset { get; protected set; } = Toolset.Gcc;

        /// <summary>
        /// Multi lets work stages run concurrently. Single makes callers take turns through
        /// m_workitems.
        /// </summary>
        [Configurable]
        public static WORKMODE WorkMode { get; protected set; } = WORKMODE.Multi;

        [Configurable]
        public static int ScriptRunVersion { get; protected set; }

        [Configurable]
        public static string DllFileVersion { get; protected set; }
        /// <summary>
        /// Assembly folder with a trailing separator. It is declared above s_configuration because
        /// FindConfiguration reads it during static initialization; declared later, it would still
        /// be null at that point.
        /// </summary>
        public static string StartingDirectory { get; } = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Makes workingDirectory the assembly folder, and makes the work-stage methods prefix
        /// TempDirectory with it.
        /// </summary>
        [Configurable]
        public static bool AbsolutePathMode { get; set; } = false;
        #region environment static 
        public static string Newline
        {
            get
            {
                return Environment.NewLine;
            }
        }

        public static SqlConnectionStringBuilder SqlConnectionInfo { get; protected set; }
        #endregion
        /// <summary>
        /// Number of outstanding holders. It starts at 1 for the caller that created the config, is
        /// raised by ConfigCollection.Query and is lowered by DisposeAsync.
        /// </summary>
        internal ushort ReferenceCount { get; set; } = 1;
        /// <summary>
        /// Resolves the type by its assembly-qualified name and picks the constructor that matches
        /// args. An unknown name makes Type.GetType return null, and Activator.CreateInstance then
        /// throws ArgumentNullException.
        /// </summary>
        public static T CreateInstance<T>(string assemblyQualifiedName, params object[] args)
        {
            return (T)Activator.CreateInstance(Type.GetType(assemblyQualifiedName), args);
        }
        #region event library
        public static CompileEvents CompileEvents { get; protected set; }
        public static ScriptEvents ScriptEvents { get; protected set; }
        #endregion

        #region 設定檔
        /// <summary>
        /// Assigning a configuration reloads every setting, the logger and the events from it. Null
        /// is ignored and the current configuration is kept.
        /// </summary>
        public static Configuration Configuration
        {
            get { return s_configuration; }
            set
            {
                if(value == null)
                    return;
                s_configuration = LoadConfiguration(value);
            }
        }

        /// <summary>
        /// Runs during static initialization, so the first use of GlobalConfig locates and applies
        /// the config file. If no file is found the value is null and the defaults stay.
        /// </summary>
        private static Configuration s_configuration = LoadConfiguration(FindConfiguration());

        /// <summary>
        /// Applies a configuration to the static state and returns it, or returns null when given
        /// null. A bad enum or number in appSettings, or a bad PeltaRen/Disk pair, throws out of
        /// this method.
        /// </summary>
        private static Configuration LoadConfiguration(Configuration config)
        {
            void loadPropertiesFromConfig()
            {
                // Getter-only properties are skipped; they keep their built-in values.
                foreach(PropertyInfo p in typeof(GlobalConfig).GetProperties().Where(p => p.CanWrite && p.GetCustomAttribute<Configurable>() != null))
                {
                    Configurable att = p.GetCustomAttribute<Configurable>();
                    string name = att.name ?? p.Name;
                    // A missing key leaves the property untouched.
                    string value = config.AppSettings.Settings[name]?.Value;
                    if(value != null)
                    {
                        object item = null;
                        // Enums parse by name or by number, ignoring case.
                        if(p.PropertyType.IsEnum)
                            item = Enum.Parse(p.PropertyType, value, true);
                        else
                        {
                            // Strings are assigned as they are; other types go through
                            // Convert.ChangeType, e.g. "True" for Verbose or "3" for
                            // ScriptVersion.
                            if(p.PropertyType.Equals(value.GetType()))
                                item = value;
                            else
                                item = Convert.ChangeType(value, p.PropertyType);
                        }
                        p.SetValue(null, item);
                    }
                }
            }
            // Created before the null check, so Logger is set even when no config file was found.
            GlobalConfig.Logger = new XSLogger();
            if(config == null)
                return null;
            loadPropertiesFromConfig();
            // The logger takes its settings from the full text of the config file.
            Logger.SetConfig(File.ReadAllText(config.FilePath));
            CompileEventSection sec = config.GetSection("CompileEvents") as CompileEventSection;
            // An enable value of "0" drops the section, which leaves CompileEvents.Section null.
            if(sec?.enable == "0")
                sec = null;
            // Rebuilds the section as XML: each PreEvents and PostEvents entry becomes an Event
            // element carrying its Cmd and Dst.
            CompileEvents ce = new CompileEvents
            {
                Section = sec == null ? null :
                    new XElement("CompileEvents",
                        new XElement("PreEvents", from EventElement i in sec.PreEvents
                                                  select new XElement("Event",
                                                    new XAttribute("Cmd", i.Cmd),
                                                    new XAttribute("Dst", i.Dst))),
                        new XElement("PostEvents", from EventElement i in sec.PostEvents
                                                   select new XElement("Event",
                                                    new XAttribute("Cmd", i.Cmd),
                                                    new XAttribute("Dst", i.Dst)))
                )
            };
            CompileEvents = ce;
            // Read through ConfigurationManager, which uses the process's default config rather
            // than the config argument. An absent section becomes ScriptEvents.Empty.
            ScriptEvents = ConfigurationManager.GetSection("ScriptEvents") as ScriptEvents ?? ScriptEvents.Empty;

            try
            {
                // The upload client is created only when both PeltaRen and Disk are set. Otherwise
                // peltaRenHttpClient keeps its previous value.
                if(config.AppSettings.Settings["PeltaRen"]?.Value != null && config.AppSettings.Settings["Disk"]?.Value != null)
                {
                    Logger.Information("啟用上傳dll至XQSvc:" + config.AppSettings.Settings["PeltaRen"]?.Value + ", Disk:" + config.AppSettings.Settings["Disk"]?.Value);
                    peltaRenHttpClient = new PeltaRenHttpClient(config.AppSettings.Settings["PeltaRen"]?.Value, int.Parse(config.AppSettings.Settings["Disk"]?.Value));
                }
            }
            catch(Exception ex)
            {
                // A non-numeric Disk or a failing client constructor is logged with both values
                // and then rethrown.
                Logger.Error($"XQSvc資訊解析失敗 host:{config.AppSettings.Settings["PeltaRen"]?.Value}, Disk={config.AppSettings.Settings["Disk"]?.Value}, ex:{ex}");
                throw;
            }

            return config;
        }

        /// <summary>
        /// Tries the AppDomain config file first, then the same file name and
        /// "&lt;module&gt;.config" in the current directory, then both in the assembly folder.
        /// Distinct drops repeats and the first existing path wins; for module Foo.exe with
        /// Foo.exe.config, the second and third candidates are equal. Returns null when no
        /// candidate exists.
        /// </summary>
        private static Configuration FindConfiguration()
        {
            string module = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
            string configFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            string configFileName = Path.GetFileName(configFile);
            string conifgPath
                = new[] 
                {
                    configFile,
                    Environment.CurrentDirectory + @"\" + configFileName,
                    Environment.CurrentDirectory + @"\" + module + ".config",
                    StartingDirectory + configFileName ,
                    StartingDirectory + module + ".config"
                }
                .Distinct()
                .FirstOrDefault(i => File.Exists(i));
            if(conifgPath == null)
                return null;
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() 
                { ExeConfigFilename = conifgPath }, ConfigurationUserLevel.None);
        }
        #endregion
        #region session and role simulator
        /// <summary>
        /// Base folder with a trailing separator. In AbsolutePathMode it is the assembly folder;
        /// otherwise it is the current directory, which can change during the run.
        /// </summary>
        public static string workingDirectory
        {
            get
            {
                #region 轉換路徑
                if(AbsolutePathMode)
                {
                    return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
                }
                else
                {
                    return Environment.CurrentDirectory + Path.DirectorySeparatorChar;
                }
                #endregion
            }
        }
        #endregion

        /// <summary>
        /// Only turns encryption on; passing false does nothing.
        /// </summary>
        public static void SetLogEncyrpt(bool _NeedEncyrpt)
        {
            if(_NeedEncyrpt)
            {
                Logger.SetLogEncyrpt(_NeedEncyrpt);
            }
        }


        public static PeltaRenHttpClient peltaRenHttpClient { get; set; }

        /// <summary>
        /// Builds the dependency-graph helper by reflection. A failure is logged,
        /// DependentGraphHelper stays null, and the error does not propagate.
        /// </summary>
        private void InitConfig()
        {
            #region create object
            try
            {
                this.DependentGraphHelper = CreateInstance<IDependentGraph>(dependentGraphAssemblyQualifiedName, this);
            }
            catch(Exception ex)
            {
                Logger.LogError($"{ex} {new { dependentGraphAssemblyQualifiedName }}");
            }
            #endregion
        }

        /// <summary>
        /// Returns the shared config of the given AppID and UserID. An empty AppID means a preset.
        /// </summary>
        /// <param name="sAppId"></param>
        /// <param name="sUserId"></param>
        public static async Task<GlobalConfig> GetConfigAsync(string sAppId, string sUserId)
        {
            try
            {
                // Upper-casing here makes lookups case-insensitive. A null id throws at this
                // point, and the outer catch logs and rethrows it.
                UserUri user = new UserUri(sAppId, sUserId);
                var sw = new Stopwatch();
                sw.Start();
                await semaphore.WaitAsync();
                try
                {
                    // Waits longer than one second for the semaphore are logged.
                    if(sw.Elapsed.TotalMilliseconds > 1000)
                        Logger.LogInfo(string.Format("{0}ms 取得Config容器所有權 long time {1} {2} ", sw.Elapsed.TotalMilliseconds, sAppId, sUserId));
                    sw.Stop();
                    // For an existing entry the count is raised and the same instance is returned,
                    // so each caller must call Dispose once.
                    if(s_managed_configs.ContainsKey(user))
                    {
                        return s_managed_configs.Query(user);
                    }
                    else
                    {
                        GlobalConfig config;
                        // An empty AppID builds a preset named by UserID; otherwise a user config
                        // is built on the thread pool. The semaphore stays held meanwhile, so
                        // concurrent requests for other users also wait.
                        if(string.IsNullOrEmpty(user.AppID))
                            config = InitPreset(user.UserID);
                        else
                            config = await InitUserAsync(user.AppID, user.UserID);
                        // Stored with ReferenceCount 1 for this caller, including a config whose
                        // level is None.
                        s_managed_configs[user] = config;
                        return config;
                    }
                }
                finally
                {
                    semaphore.Release();
                }
            }
            catch(Exception e)
            {
                Logger.LogError($"{e} {new { sAppId, sUserId }}");
                throw;
            }
        }

        /// <summary>
        /// Builds a user config on the thread pool. With an empty AppID or UserID it returns right
        /// after construction, without InitConfig and with the ids as passed.
        /// </summary>
        protected static async Task<GlobalConfig> InitUserAsync(string sAppID, string sUserID)
        {
            return await Task.Run(() =>
            {
                var sw = new Stopwatch();
                sw.Start();
                GlobalConfig config = new GlobalConfig(sAppID, sUserID);
                if(sw.Elapsed.TotalSeconds > 1)
                    Logger.Information($"{sw.Elapsed.TotalMilliseconds}ms create GlobalConfig long time {sAppID} {sUserID} ");
                if(string.IsNullOrEmpty(sAppID) || string.IsNullOrEmpty(sUserID))
                    return config;
                // let app_id and user_id upper-case
                config.AppID = sAppID.ToUpper();
                config.UserID = sUserID.ToUpper();
                sw.Restart();
                config.InitConfig();
                if(sw.Elapsed.TotalSeconds > 1)
                    Logger.LogInfo($"{sw.Elapsed.TotalMilliseconds}ms InitConfig long time {sAppID} {sUserID} ");
                sw.Stop();
                return config;
            });
        }

        /// <summary>
        /// Builds a config with an empty AppID. An empty name gives level None and skips both
        /// InitConfig and the cleanup; any other name also sweeps the tmp folder each time such a
        /// preset is created.
        /// </summary>
        protected static GlobalConfig InitPreset(string PresetName)
        {
            GlobalConfig config = new GlobalConfig(string.Empty, PresetName);
            if(string.IsNullOrEmpty(PresetName))
                return config;
            config.InitConfig();
            // 去除暫存夾中超過三日的檔案.
            CleanTmpDirectory();
            return config;
        }

        /// <summary>
        /// Works under workingDirectory + SystemDir + TempDir, e.g. "&lt;cwd&gt;\XS\Tmp\" by
        /// default. It deletes files last written three or more days ago (2.9 days stays, 3.0 goes)
        /// and every subdirectory regardless of age. The first failure is logged and ends the
        /// sweep.
        /// </summary>
        private static void CleanTmpDirectory()
        {
            var dir = new DirectoryInfo(workingDirectory + SystemDir + TempDir);
            if(!dir.Exists)
                return;

            DateTime now = DateTime.Now;
            try
            {
                foreach(var file in dir.GetFiles())
                {
                    if(now.Subtract(file.LastWriteTime).TotalDays >= 3)
                        file.Delete();
                }
                foreach(var subdir in dir.GetDirectories())
                    subdir.Delete(true);
            }
            catch(Exception ex)
            {
                Logger.LogError($"{ex}");
            }
        }

        #region Work
        /// <summary>
        /// FIFO of work stages used in Single mode. The head is the running stage, and the queue is
        /// guarded by lock(this).
        /// </summary>
        private Queue<WorkItem> m_workitems = new Queue<WorkItem>();

        /// <summary>
        /// Compile statuses in progress. The list also serves as the lock object for the two
        /// compile-status methods.
        /// </summary>
        protected List<User.CompileStatus> CompileStatus { get; set; } = new List<User.CompileStatus>();

        /// <summary>
        /// Chooses the doc helpers by UserLevel. Level None creates none, so their properties stay
        /// null. The whole setup is timed under "login".
        /// </summary>
        public GlobalConfig(string sAppId, string sUserId)
        {
            using(new TimeMeasureLogger("login", sAppId, sUserId))
            {
                this.IsDisposed = false;
                this.AppID = sAppId;
                this.UserID = sUserId;
                if(UserLevel == USERLEVEL.Preset)
                {
                    InitAsPreset();
                }
                else if(UserLevel == USERLEVEL.User)
                {
                    InitAsUser();
                }
            }
        }

        #region initialize
        /// <summary>
        /// Uses the configurable store type names.
        /// </summary>
        protected void InitAsUser()
        {
            ScriptDocHelper = CreateInstance<IScriptDocHelper>(scriptStoreAssemblyQualifiedName);
            FolderDocHelper = CreateInstance<IFolderDocHelper>(folderStoreAssemblyQualifiedName);
            VersionDocHelper = CreateInstance<IVersionDocHelper>(versionStoreAssemblyQualifiedName);
        }


        /// <summary>
        /// Uses fixed store type names and ignores the configurable ones.
        /// </summary>
        protected void InitAsPreset()
        {
            ScriptDocHelper = CreateInstance<IScriptDocHelper>("XQScriptStore.ScriptDocHelperSqlite, XSLynxStoreSqlite");
            FolderDocHelper = CreateInstance<IFolderDocHelper>("XQScriptStore.FolderDocHelperSqlite, XSLynxStoreSqlite");
            VersionDocHelper = CreateInstance<IVersionDocHelper>("XQScriptStore.VersionDocHelperSqlite, XSLynxStoreSqlite");
        }
        #endregion

        #region IDisposable
        public bool IsDisposed { get; protected set; }

        /// <summary>
        /// Blocks until the asynchronous release has finished.
        /// </summary>
        public void Dispose()
        {
            DisposeAsync(true).Wait();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Lowers the reference count; only when it reaches zero are the three doc helpers disposed
        /// and the cache entry removed. E.g. two GetConfigAsync calls for A/B give a count of 2:
        /// the first Dispose leaves 1 and does nothing else, and the second releases. Calls after
        /// that return at once. Exceptions are logged and swallowed.
        /// </summary>
        protected virtual async Task DisposeAsync(bool disposing)
        {
            if(!disposing)
                return;
            // The count is lowered while the semaphore is held, so it cannot interleave with a
            // GetConfigAsync that hands out the same config.
            await semaphore.WaitAsync();
            try
            {
                if(IsDisposed)
                    return;
                --ReferenceCount;
                if(ReferenceCount > 0)
                    return;
                IsDisposed = true;
                using(new TimeMeasureLogger("logout", AppID, UserID))
                {
                    this.ScriptDocHelper.Dispose();
                    this.FolderDocHelper.Dispose();
                    this.VersionDocHelper.Dispose();

                    // The new key upper-cases AppID and UserID, so it matches the key
                    // GetConfigAsync stored.
                    s_managed_configs.Remove(new UserUri(AppID, UserID));
                }
            }
            catch
            {
                Logger.Error($"logout error:" + AppID + ", " + UserID);
            }
            finally
            {
                semaphore.Release();
            }
        }
        #endregion

        protected Preset m_preset;
        /// <summary>
        /// Created on first access under lock(this) and reused afterwards.
        /// </summary>
        public Preset Preset
        {
            get
            {
                lock(this)
                {
                    if(m_preset != null)
                        return m_preset;
                    return m_preset = new Preset(this);
                }
            }
        }

        public string AppID { get; protected set; }

        public string UserID { get; protected set; }

        /// <summary>
        /// Both ids set gives User, and only UserID set gives Preset. Anything else, including an
        /// AppID with an empty UserID, gives None.
        /// </summary>
        public USERLEVEL UserLevel
        {
            get
            {
                if(!string.IsNullOrEmpty(AppID) && !string.IsNullOrEmpty(UserID))
                    return USERLEVEL.User;
                else if(string.IsNullOrEmpty(AppID) && !string.IsNullOrEmpty(UserID))
                    return USERLEVEL.Preset;
                else
                    return USERLEVEL.None;
            }
        }

        /// <summary>
        /// For example, user A/B gives "Bin\User\A\B\" and preset P gives "Bin\P\" (this system's
        /// separator after the folder names). Level None
        /// throws.
        /// </summary>
        public string UserBinDir
        {
            get
            {
                if(UserLevel == USERLEVEL.Preset)
                    return BinDir + UserID + Path.DirectorySeparatorChar;
                else if(UserLevel == USERLEVEL.User)
                    return BinDir + "User" + Path.DirectorySeparatorChar + AppID + Path.DirectorySeparatorChar + UserID + Path.DirectorySeparatorChar;
                throw new ArgumentException($"不支援的使用者等級 '{UserLevel}'。", "UserLevel");
            }
        }

        /// <summary>
        /// Presets keep their data with the binaries; user A/B gets DataDir + "A\B\", using this
        /// system's separator. Level None throws.
        /// </summary>
        public string UserDataDir
        {
            get
            {
                if(UserLevel == USERLEVEL.Preset)
                    return UserBinDir;
                else if(UserLevel == USERLEVEL.User)
                    return DataDir + AppID + Path.DirectorySeparatorChar + UserID + Path.DirectorySeparatorChar;
                throw new ArgumentException($"不支援的使用者等級 '{UserLevel}'。");
            }
        }

        /// <summary>
        /// Preset P gives "P_Script.sqlite" and user A/B gives "A_B_Script.sqlite". Level None
        /// throws.
        /// </summary>
        public string UserLocalDbFileName
        {
            get
            {
                if(UserLevel == USERLEVEL.Preset)
                    return UserID + "_Script.sqlite";
                else if(UserLevel == USERLEVEL.User)
                    return AppID + "_" + UserID + "_Script.sqlite";
                throw new ArgumentException($"不支援的使用者等級 '{UserLevel}'。", "UserLevel");
            }
        }

        /// <summary>
        /// With the Windows defaults this gives "Data\A\B\A_B_Script.sqlite" for user A/B and
        /// "Bin\P\P_Script.sqlite" for preset P.
        /// </summary>
        public string UserLocalDbPath
        {
            get
            {
                return UserDataDir + UserLocalDbFileName;
            }
        }

        public IScriptDocHelper ScriptDocHelper { get; protected set; }

        public IFolderDocHelper FolderDocHelper { get; protected set; }

        public IVersionDocHelper VersionDocHelper { get; protected set; }

        public IDependentGraph DependentGraphHelper { get; protected set; }

        #region 解壓工作區
        /// <summary>
        /// Describes a work area under sWorkDirectory, or under XSFolder when that is null. With
        /// the defaults and user A/B this gives DataDirectory "XS\Data\A\B\", BinDirectory
        /// "XS\Bin\User\A\B\" and TempDirectory "XS\Tmp\". TempDirectory is prefixed with
        /// workingDirectory in AbsolutePathMode. Level None throws from the path properties.
        /// </summary>
        public WorkItem CreateWorkStage(string sWorkDirectory = null)
        {
            sWorkDirectory = sWorkDirectory ?? XSFolder;
            WorkItem item = new WorkItem()
            {
                Owner = this,
                UniformResourceIdentifier = Guid.NewGuid().ToString("N"),
                WorkingDirectory = sWorkDirectory,
                DataDirectory = sWorkDirectory + UserDataDir,
                BinDirectory = sWorkDirectory + UserBinDir,
                TempDirectory = (AbsolutePathMode ? workingDirectory : "") + SystemDir + TempDir,
            };
            // In Multi mode the stage returns at once without being queued, and CompleteWorkStage
            // does nothing.
            if(WorkMode == WORKMODE.Multi)
                return item;
            lock(this)
            {
                // In Single mode the first stage gets no Tcs and proceeds. Later stages get a Tcs,
                // and their callers block until CompleteWorkStage for the stage ahead signals
                // them.
                if(m_workitems.Any())
                    item.Tcs = new TaskCompletionSource<WorkItem>();
                m_workitems.Enqueue(item);
            }
            // Waits outside the lock so that the running stage can still enter CompleteWorkStage.
            item.Tcs?.Task.Wait();

            return item;
        }

        /// <summary>
        /// Uses the same paths as CreateWorkStage, but every item carries a Tcs. The returned task
        /// completes when the stage may start: at once in Multi mode or when the queue is empty,
        /// otherwise when CompleteWorkStage reaches it.
        /// </summary>
        public Task<WorkItem> CreateWorkStageAsync(string sWorkDirectory = null)
        {
            sWorkDirectory = sWorkDirectory ?? XSFolder;
            WorkItem item = new WorkItem()
            {
                Owner = this,
                UniformResourceIdentifier = Guid.NewGuid().ToString("N"),
                WorkingDirectory = sWorkDirectory,
                DataDirectory = sWorkDirectory + UserDataDir,
                BinDirectory = sWorkDirectory + UserBinDir,
                TempDirectory = (AbsolutePathMode ? workingDirectory : "") + SystemDir + TempDir,
                Tcs = new TaskCompletionSource<WorkItem>()
            };
            if(WorkMode == WORKMODE.Multi)
            {
                item.Tcs.SetResult(item);
                return item.Tcs.Task;
            }
            lock(this)
            {
                if(!m_workitems.Any())
                    item.Tcs.SetResult(item);
                m_workitems.Enqueue(item);
            }
            return item.Tcs.Task;
        }

        /// <summary>
        /// In Single mode this must be called once per finished stage. It removes the queue head,
        /// whichever stage that is, and starts the next stage by completing its Tcs. On an empty
        /// queue it throws from Dequeue.
        /// </summary>
        public void CompleteWorkStage()
        {
            if(WorkMode == WORKMODE.Multi)
                return;
            lock(this)
            {
                m_workitems.Dequeue();
                if(m_workitems.Any())
                {
                    WorkItem item = m_workitems.First();
                    item.Tcs.SetResult(item);
                }
            }
        }
        #endregion
        #region 建立與移除編譯狀態
        /// <summary>
        /// 建立編譯狀態，不再建立編譯工作
        /// </summary>
        public void EstablishCompileStatus(IEnumerable<ScriptDoc> scripts)
        {
            // Locking on the status list serializes this with EradicateCompileStatus.
            lock(this.CompileStatus)
            {
                // The snapshot is taken once, so scripts are matched only against statuses that
                // existed before this call. Two equal scripts within one call each get a new
                // status.
                var ss = (from i in this.CompileStatus
                          select i.Script).ToList();
                foreach(ScriptDoc script in scripts)
                {
                    // Same ID and XS counts as the same compile, so the script shares the existing
                    // status and its task instead of starting another.
                    var q = ss.FirstOrDefault(k => ScriptDocEqualityComparer.Default.Equals(k, script));
                    if(q != null)
                    {
                        script.CompileStatusSource = q.CompileStatusSource;
                        Logger.LogInfo($"{script} 參考編譯工作 {q.CompileStatusSource.Tcs.Task.Id}，目前 {this.CompileStatus.Count()} 個編譯工作。");
                    }
                    else
                    {
                        var status = new User.CompileStatus() { Script = script, Tcs = new TaskCompletionSource<object>() };
                        script.CompileStatusSource = status;
                        this.CompileStatus.Add(status);
                        Logger.LogInfo($"{script} 建立編譯工作 {status.Tcs.Task.Id}，目前 {this.CompileStatus.Count()} 個編譯工作。");
                    }
                }
            }
        }

        /// <summary>
        /// 移除編譯狀態
        /// </summary>
        public void EradicateCompileStatus(ScriptDoc script)
        {
            // Only a script marked Pioneer removes the status, and only when that status has a
            // Script.
            lock(this.CompileStatus)
            {
                if(script.CompileStatusSource.Script != null && script.Pioneer)
                {
                    try
                    {
                        // List.Remove matches by CompileStatus.Equals and removes the first entry
                        // with the same script and XS. A miss or an exception is logged, not
                        // thrown.
                        if(!this.CompileStatus.Remove(script.CompileStatusSource))
                            Logger.LogError($"{script} 移除失敗。 [{this.CompileStatus.Count()}]");
                        else
                            Logger.LogInfo($"{script} 移除編譯工作 {script.CompileStatusSource.Tcs.Task.Id}，目前 {this.CompileStatus.Count()} 個編譯工作。");
                    }
                    catch(Exception ex)
                    {
                        Logger.LogError($"{script} 捕獲例外，移除失敗。 [{this.CompileStatus.Count()}] {ex}");
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Overwrites the static client, so the change affects every config, not just this
        /// instance.
        /// </summary>
        public void initXQHttpClient()
        {
            peltaRenHttpClient = new PeltaRenHttpClient("svc-host.example", 19);
        }
        #endregion

        /// <summary>
        /// Shows both ids and the current reference count.
        /// </summary>
        public override string ToString()
        {
            return $"{AppID} {UserID} {ReferenceCount}";
        }

        /// <summary>
        /// USER and Professional are aliases with the same values as Preset and User.
        /// </summary>
        public enum USERLEVEL : ushort
        {
            None = 0,
            Preset = 1,
            User = 2,
            USER = Preset,
            Professional = User
        }

        public enum WORKMODE : ushort
        {
            Multi,
            Single
        }

        public enum Toolset : ushort
        {
            Undefined = 0, Gcc, Msvc140,
        }

        /// <summary>
        /// CH is an alias with the same value as TW.
        /// </summary>
        public enum CULTURE : ushort
        {
            TW = 0,
            EN,
            CN,
            CH = TW
        }
    }
}

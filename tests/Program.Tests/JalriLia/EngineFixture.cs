using System;
using System.IO;
using System.Threading;
using BrideMex;
using BrideMex.Common.Trade;
using BrideMex.Common.Enums;
using Program.Tests.BrideMexUtilities;
using Xunit;

namespace Program.Tests.JalriLia
{
    /// <summary>
    /// The strategy centre is one per process (BrideMexMgr.Instance over JalriLia.Instance): it is
    /// started once with the host and engine stand-ins and logged in as one user; the tests that
    /// use it run one after another.
    /// </summary>
    public class EngineFixture : IDisposable
    {
        public string Root { get; }
        public string UserFolder { get; }
        public string SystemFolder { get; }
        public XQHost.XQAppInfoManager App { get; }
        public XQHost.XQTradeHelperWrapper Trade { get; } = new XQHost.XQTradeHelperWrapper();
        public XQHost.XQStockkeyWrapper Quotes { get; } = new XQHost.XQStockkeyWrapper();
        public XQHost.XQSymbolGroupUtil Symbols { get; } = new XQHost.XQSymbolGroupUtil();
        public XQHost.XQScriptManager Scripts { get; } = new XQHost.XQScriptManager();
        public XSTradeEngine.XSTradeDAQEngineProxyClient Engine { get; } = new XSTradeEngine.XSTradeDAQEngineProxyClient();

        public EngineFixture()
        {
            _ = PlainLog.Folder;
            Root = Path.Combine(Path.GetTempPath(), "bridemex-engine-" + Guid.NewGuid().ToString("N"));
            UserFolder = Path.Combine(Root, "user");
            SystemFolder = Path.Combine(Root, "system");
            Directory.CreateDirectory(UserFolder);
            Directory.CreateDirectory(Path.Combine(SystemFolder, "AutoTrade"));
            App = new XQHost.XQAppInfoManager("tester", UserFolder, SystemFolder);

            Symbols.AddSymbol("2330.TW", "台積電");
            Symbols.AddSymbol("2317.TW", "鴻海");
            Symbols.AddSymbol("2454.TW", "聯發科");
            Scripts.AddScript(new BrideMex.Common.Script.XQScript { ScriptID = "script-1", GroupID = "g", Name = "突破策略" });
            Trade.AddAccount(new TradeAccountInfo { AccountID = "9801-123456", AccountName = "測試帳號", TSID = "TS1", UID = "U1", AccountType = TradeAccountType.Stock }, DateTime.Now.AddYears(1));

            Host(() =>
            {
                BrideMexMgr.Instance.Init(App, Symbols, Scripts, Engine, Trade, Quotes);
                BrideMexMgr.Instance.Login();
            });
        }

        /// <summary>
        /// Runs a call the way the host makes it, on a thread of its own with no synchronisation
        /// context: the engine starts long-running async work (sound player, record notifier,
        /// run time limit) that must not be tied to the test's context, which waits for it.
        /// </summary>
        public static void Host(Action call)
        {
            try
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(null);
                    call();
                }).Wait();
            }
            catch (AggregateException e) when (e.InnerExceptions.Count == 1)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public static T Host<T>(Func<T> call)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                SynchronizationContext.SetSynchronizationContext(null);
                return call();
            }).Result;
        }

        /// <summary>Waits up to five seconds for a condition the engine's answers bring about.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 100; i++)
            {
                if (condition())
                {
                    return true;
                }
                Thread.Sleep(50);
            }
            return condition();
        }

        public void Dispose()
        {
            Host(() => BrideMexMgr.Instance.LogOut());
        }
    }

    [CollectionDefinition("Engine")]
    public class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}

/*
 * Opens a trade-strategy wizard to add or modify a strategy. The name validators it uses come from
 * the classify tree manager. WizardUtility sends every dialog request to one lazily created
 * WizardDialogManager. On the first OpenDialog call the manager builds a service and wizard and
 * reuses them afterwards. Each call builds a fresh window that hosts the shared wizard control,
 * pushes the window into a subject the default service reads, and shows the window so it blocks
 * only its owner. When the window closes, the call reads IsSuccess and Strategy from the service.
 * GetSettingPages and GetEditPages build standalone pages and hand disposal of their service to
 * the caller.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Shell;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.Script;
using BrideMex.Common.StrategyTreeView;
using BrideMex.Utilities.Logger;
using BrideMex.Utilities.Performance;
using CyleRix.Components.XSWindow;
using CyleRix.StrategySettingWizard.ExternalService;
using CyleRix.StrategySettingWizard.Interface;
using CyleRix.StrategySettingWizard.Wizard;
using CyleRix.Utility;
using CyleRix.ViewConfig;
using JalriLia;

namespace CyleRix.Utility
{
    internal class WizardDialogManager : IDisposable
    {
        /// <summary>
        /// This flag is set after Initilize runs. Later OpenDialog calls therefore ignore the
        /// service argument they receive.
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// Each new dialog window is pushed here. The default service built in Initilize takes this
        /// subject as its window source.
        /// </summary>
        private Subject<Window> _windowSequence = new Subject<Window>();
        private Subject<XSTradeStrategy> _strategySequence = new Subject<XSTradeStrategy>();
        private CompositeDisposable _disposer = new CompositeDisposable();
        private StrategySettingPartWizard? _wizard;
        private IStrategySettingWizardService? _service;


        /// <summary>
        /// The given service is used as is. When it is null, a WizardServiceFromXQ is built. That
        /// service reads windows from _windowSequence and gets one freshly created strategy.
        /// </summary>
        private void Initilize(IStrategySettingWizardService? service)
        {
            if (service is not null)
            {
                this._service = service;
            }
            else
            {
                // The strategy is pushed only after the service is constructed, because a Subject
                // does not replay earlier values. Take(1) limits the service to this single
                // initial value.
                var initialStrategySequence = new Subject<XSTradeStrategy>();
                // The lambda reads _nameChecker each time it runs. The service therefore always
                // validates with the checker that the latest OpenDialog call stored.
                this._service = new WizardServiceFromXQ(_windowSequence, initialStrategySequence.Take(1), v => this._nameChecker(v));
                initialStrategySequence.OnNext(this._service.CreateNewStrategy());
            }
            _wizard = new StrategySettingPartWizard(this._service!);
            // The wizard and service live until the manager's Dispose. They are not released per
            // dialog.
            Disposable.Create(() =>
            {
                _wizard.Dispose();
                this._service.Dispose();
            }).DisposeBy(_disposer);
        }


        private IDisposable BuildWindow(out XSCustomerWindow outputWindow)
        {
            // A new window is built for every dialog. The same wizard control is moved into it
            // each time.
            var wizardWindow = new XSCustomerWindow()
            {
                Width = 800,
                Height = 712,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = Properties.Resources.AddStrategy,
            };
            // The resize border is zero on the left and right and five on the top and bottom, so
            // the window can be resized only vertically.
            WindowChrome.GetWindowChrome(wizardWindow).ResizeBorderThickness = new Thickness(0, 5, 0, 5);
            wizardWindow.Child = _wizard!.Control;
            outputWindow = wizardWindow;
            // The returned disposable detaches the shared wizard control from this window. The
            // next dialog's window can then host it.
            return Disposable.Create(() =>
            {
                wizardWindow.Child = null;
            });
        }
        /// <summary>
        /// The jump waits for Loaded so the wizard is on screen first. A negative index, such as
        /// ModifyStrategy's default of -1, leaves the wizard on its current page. OpenWizard passes
        /// 0.
        /// </summary>
        private IDisposable ToJump(XSCustomerWindow wizardWindow, int jumpIndex)
        {
            //只执行一次，且不需要释放
            return Observable.FromEventPattern<RoutedEventArgs>(wizardWindow, "Loaded").Take(1)
                .Subscribe(_ =>
                {
                    if (jumpIndex >= 0)
                    {
                        _wizard!.JumpToIndex(jumpIndex);
                    }
                });
        }
        public void Dispose()
        {
            _disposer.Dispose();
        }

        private bool _openDialogReentrant = false;
        private Func<string, string?> _nameChecker = default!;
        /// <summary>
        /// Returns true only when the service reports success. In that case result holds the
        /// service's Strategy; otherwise result is null.
        /// </summary>
        public bool OpenDialog(out XSTradeStrategy? result, IStrategySettingWizardService? service, int jumpIndex, XSTradeStrategy? modifyStrategy, Func<string, string?>? strategyNameChecker, Window? owner = null)
        {
            // The nested dispatcher frame keeps handling input while a dialog is open. A second
            // call made during that time returns false with a null result.
            if (_openDialogReentrant)
            {
                result = default;
                return false;
            }
            _openDialogReentrant = true;
           
            if (!this._initialized)
            { Initilize(service); this._initialized = true; }
            //使用house keeping之类的service处理reset情况
            service = this._service!;
            var localDispoable = new CompositeDisposable();
            // Without a checker, every name is accepted, because null means no error message.
            var strategyNameCheckerInner = strategyNameChecker ?? (_ => null);
            var  lifecycle = service;
            if (modifyStrategy is null)
            {
                modifyStrategy = service.CreateNewStrategy();
            }
            // The strategy is always forced to a script strategy with a script type of None,
            // whether it was passed in or created here.
            modifyStrategy.Type = StrategyType.Script;
            modifyStrategy.ScriptSetting.Type = ScriptType.None;
            BuildWindow(out var wizardWindow).DisposeBy(localDispoable);
            // The window is pushed before the wizard switches strategy. The service then has the
            // current window when it reacts to the change.
            this._windowSequence.OnNext(wizardWindow);
            this._strategySequence.OnNext(modifyStrategy);
            this._nameChecker = strategyNameCheckerInner;
            _wizard!.ChangeStrategy(modifyStrategy);
            // IsSuccess is cleared so a success from an earlier dialog does not carry over to this
            // one.
            lifecycle.IsSuccess = false;
            ToJump(wizardWindow, jumpIndex).DisposeBy(localDispoable);
            // A logout closes the window on the dispatcher thread. Closing ends the nested frame,
            // so OpenDialog returns.
            service.LogoutNotification.ObserveOnDispatcher()
                .Subscribe(_ =>
                {
                    wizardWindow.Close();
                })
                .DisposeBy(localDispoable);
            var hasOwner = owner is not null;
            wizardWindow.Owner = hasOwner ? owner : null;
            wizardWindow.WindowStartupLocation = hasOwner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            // Exceptions from showing the dialog are logged and swallowed. The result is then read
            // from the service as usual.
            try
            {
                wizardWindow.ShowDialogOnlyBlockParent();
            }
            catch (Exception e)
            {
                Logger.LogUI.Error(e);
            }
            // Disposing the local set removes the Loaded and logout subscriptions and detaches the
            // wizard control from the closed window.
            localDispoable.Dispose();
            var isSuccess = lifecycle.IsSuccess;
            result = isSuccess ? lifecycle.Strategy : default;
            wizardWindow = null;
            _openDialogReentrant = false;
            return isSuccess;
        }
    }

    public static class WizardUtility
    {
        private static JalriLia.ClassifyTreeManager TreeManager { get => JalriLia.ClassifyTreeManager.TreeViewManager; }
        /// <summary>
        /// The returned checker calls parentNodeIDGetter on every validation. It returns the tree
        /// manager's message when a name fails and null when it passes.
        /// </summary>
        public static Func<string, string?> NameCheckerForAddStrategy(Func<string> parentNodeIDGetter)
        {
            return newName =>
            {
                var parentNodeID = parentNodeIDGetter();
                var message = TreeManager.CreateNameVerification(parentNodeID, newName);
                if (!message.IsPass)
                {
                    return message.Message;
                }
                return null;
            };
        }
        /// <summary>
        /// The checker calls inputStrategyGetter on every validation, so it checks the rename
        /// against whichever strategy the getter currently returns.
        /// </summary>
        private static Func<string, string?> NameCheckerForModifyStrategy(Func<XSTradeStrategy> inputStrategyGetter)
        {
            return newName =>
            {
                var inputStrategy = inputStrategyGetter();
                var message = TreeManager.ReNameVerification(inputStrategy.ID, newName);
                if (!message.IsPass)
                {
                    return message.Message;
                }
                return null;
            };
        }
        
        
        private static bool OpenWizardImplementation(out XSTradeStrategy result,
            IStrategySettingWizardService? service = default,
            int jumpIndex = 0,
            XSTradeStrategy? modifyStrategy = null,
            Action<Window>? doOnWindow = null,
            Action<StrategySettingPartWizard>? doOnWizard = null,
            Func<string, string?>? strategyNameChecker = default,
            Window? owner = default
            )
        {
            // Only service, jumpIndex, modifyStrategy, strategyNameChecker and owner are forwarded
            // to the shared manager.
            return _dialogManager.Value.OpenDialog(out result, service, jumpIndex, modifyStrategy, strategyNameChecker, owner);
        }
        public static bool OpenWizard(out XSTradeStrategy result, string parentNodeID, XQScript? script = null, Window? owner = null)
        {
            var nameChecker = NameCheckerForAddStrategy(() => parentNodeID);
            var nameCheckAlias = (string s) => nameChecker(s) == null;
            var newName = Properties.Resources.AutoTradeSerialName;
            if (script is not null)
            {
                //name 可能时arm的，会和程序语句冲突。
                var huameName = script.Name.Replace("{", "{{").Replace("}", "}}");
                // A script name that is free is used unchanged. Otherwise "({0})" is appended. For
                // example, if "A{x}" is taken, the format becomes "A{{x}}({0})", which yields
                // "A{x}(1)", "A{x}(2)" and so on.
                newName = nameCheckAlias(script.Name) ? huameName : huameName + "({0})";
            }
            // The candidates are generated lazily, so FirstOrDefault stops at the first name that
            // passes. If all 10000 candidates fail, the name is an empty string.
            var candidateNames = Enumerable.Range(1, 10000)
                .Select(i =>
                {
                    return $"{string.Format(newName, i)}";
                });
            var checkedName = candidateNames
                .Where(nameCheckAlias)
                .FirstOrDefault() ?? "";
            var strategy = JalriLia.JalriLia.Instance.GetNewStrategy();
            strategy.Name = checkedName;
            if (script is not null)
            {
                strategy.ScriptSetting.Script = script;
            }
            // The wizard opens on page index 0 and uses the add-name checker tied to parentNodeID.
            return OpenWizardImplementation(out result, default, 0, strategy, null, null, nameChecker, owner);
        }
        public static bool ModifyStrategy(XSTradeStrategy inputStrategy, int jumpIndex = -1)
        {
            var nameChecker = NameCheckerForModifyStrategy(() => inputStrategy) ;
            // The returned strategy is discarded. Callers get only the success flag; the input
            // strategy is passed to the wizard as the strategy to modify.
            return OpenWizardImplementation(out var _, default, jumpIndex, inputStrategy, null, null, nameChecker);
        }


        public static IDisposable GetSettingPages(Window windowForExecutingSymbol, XSTradeStrategy modifyingStrategy, out StrategySettingPreviewPages pages)
        {
            // The service gets a single window and a single strategy, and its name checker accepts
            // every name.
            var service = new WizardServiceFromXQ(
            Observable.Return<Window>(windowForExecutingSymbol),
            Observable.Return<XSTradeStrategy>(modifyingStrategy),
             _ => null);//dummy
            var tabPages = new StrategySettingPreviewPages(service);
            // The preview font size is applied only when the configured value parses as a double.
            // Otherwise the pages keep their defaults.
            if(double.TryParse(ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSize_StrategyPreview), out var fontSize))
            {
                tabPages.SettingPages.FontSize = fontSize;
                tabPages.TradeMonitoring.FontSize = fontSize;
            }
            pages = tabPages;
            // The caller owns the returned disposable and must dispose it to release the service.
            return Disposable.Create(() =>
            {
                service.Dispose();
            });
        }
        public static IDisposable GetEditPages(Window windowForExecutingSymbol, XSTradeStrategy modifyingStrategy, out StrategySettingTabWizard wizard)
        {
            // This captured variable is replaced through setStrategy. The name checker therefore
            // validates against the strategy the wizard last reported, not the original one.
            var strategyForNameCheck = modifyingStrategy;
            var nameChecker = NameCheckerForModifyStrategy(() => strategyForNameCheck) ;
            var executeSymbolGenerator = nameChecker;
            var service = WizardServiceFromXQ.ForTabWizard(windowForExecutingSymbol, modifyingStrategy, executeSymbolGenerator);
            //dummy
            Action gotoNext = () => { };
            Action<XSTradeStrategy> setStrategy = s => strategyForNameCheck = s; 
            wizard = new StrategySettingTabWizard(service, gotoNext, gotoNext, setStrategy);

            //initial size
            if(double.TryParse(ViewSettingManager.ViewSetting.GetParameterValue(ConfigEnum.FontSize_StrategyPreview), out var fontSize))
            {
                wizard.BasicSetting.FontSize = fontSize;
                wizard.TradeSetting.FontSize = fontSize;
            }
            return Disposable.Create(() =>
            {
                service.Dispose();
            });
        }
        public static void Dispose()
        {
            // Reading Value creates the manager if no dialog was ever opened, and then disposes
            // it.
            _dialogManager.Value.Dispose();
        }


        public static bool DebugOpenWizard(out XSTradeStrategy result, IStrategySettingWizardService serv)
        {
            // The given service takes effect only if no dialog has been opened yet, because the
            // manager keeps the service from its first call.
            return OpenWizardImplementation(out result, serv);
        }

        /// <summary>
        /// re-use wizard is error-prone
        /// </summary>
        public static bool DebugModifyStrategy(XSTradeStrategy inputStrategy, IStrategySettingWizardService serv, Action<Window> doOnWindow, int jumpIndex = -1)
        {
            return OpenWizardImplementation(out var _, serv, jumpIndex, inputStrategy, doOnWindow);
        }
        /// <summary>
        /// One manager is shared by every wizard call. It is created on first access.
        /// </summary>
        private static Lazy<WizardDialogManager> _dialogManager = new Lazy<WizardDialogManager>(() => new WizardDialogManager());
    }
}

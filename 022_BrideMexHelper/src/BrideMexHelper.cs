/*
 * Bridges calls from a host scripting layer (the Lua_ methods) and host events to the strategy
 * center window, its manager and a set of wrapper objects held in fields. Almost every method
 * checks that its target field is non-null and then forwards the call, so a component that was
 * never set is skipped. Lua_SetupProxyEvent logs the components in and Lua_DestroyAll logs them
 * out in a different order. ShowStrategyCenter opens the window only after the manager reports
 * that auto-trade login is done. Script and compile events become m_script.OnScriptChange calls
 * with a numeric code from 0 to 3.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Interop;
using BrideMex;
using BrideMex.Utilities.Logger;
using CyleRix;
using CyleRix.Components.MessageBox;
using XQAppWrapper;

namespace BrideMexHelper
{
    /// <summary>
    /// Carries the ID and Name that OnScriptNodeEvent passes on; when it is null, that handler
    /// returns 0 and forwards nothing.
    /// </summary>
    public class ScriptNodeEventExtra
    {
        public string ID;
        public string Name;
    }

    public partial class BrideMexHelper
    {
        /// <summary>
        /// Stays null until InitStrategyCenterUI or ShowStrategyCenter creates it; Lua_DestroyAll
        /// hides and disables it but keeps the same instance.
        /// </summary>
        private BrideMexMainWindow m_mainWindow;
        /// <summary>
        /// Its IsAutoTradeLoginDone result decides whether the window may be shown and whether
        /// LogOut is called.
        /// </summary>
        private BrideMexMgr m_strategyCenterMgr;
        private XQSymbolUtilWrapper m_symbolUtil;
        /// <summary>
        /// Besides login and logout, this field only acts as a gate for the execution-record
        /// methods and receives UI-idle notifications.
        /// </summary>
        private XQAppV2Wrapper m_app;
        /// <summary>
        /// Receives the numeric change codes built by the script-node and compile event handlers.
        /// </summary>
        private XQScriptWrapper m_script;
        private XSTradeProxyClientWrapper m_tradeProxyClient;
        private XQTradeHelperWrapper m_tradeHelper;
        private XQStockkeyWrapper m_stockkey;

        /// <summary>
        /// Reads the owner's m_app at each notification rather than copying it, so an app assigned
        /// after the listener was built is still reached.
        /// </summary>
        public class CJDMsgDataNotifyListener
        {
            private readonly BrideMexHelper m_owner;

            public CJDMsgDataNotifyListener(BrideMexHelper owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Other notification types and szMsg are ignored; the idle type is passed on as its
            /// integer value.
            /// </summary>
            public void OnNotify(MsgDataNotify.NotifyType type, string szMsg)
            {
                if (m_owner != null)
                {
                    if (MsgDataNotify.NotifyType.NOTIFY_SYS_MODULE_UI_IDLE == type)
                    {
                        XQAppV2Wrapper app = m_owner.m_app;
                        if (app != null)
                        {
                            app.OnUIIdleNotify(((int)MsgDataNotify.NotifyType.NOTIFY_SYS_MODULE_UI_IDLE));
                        }
                    }
                }
            }
        }

        public int Lua_GetScriptTaskList(SCRIPT_CATEGORY category, string strScriptID)
        {
            return 0;
        }

        public void Lua_SetStatusByDependency(uint dwTaskID, IList pDependencyNodeList)
        {
        }

        public void Lua_DependencyRemoveMergeNode(SCRIPT_CATEGORY category, string strScriptID)
        {
        }

        public void Lua_DependencySetCompileNodeState(SCRIPT_CATEGORY category, string strScriptID, COMPILE_STATE state)
        {
        }

        public void Lua_SetTaskRunning(string strGroupID, uint dwTaskID)
        {
        }

        public void Lua_CompileScriptFinish(string strGroupID, uint dwTaskID, ref COMPILE_NODE_RESULT result, string strRetMessage)
        {
        }

        public void Lua_AddToDependency(uint dwTaskID, string strScriptID, COMPILE_STATE state, COMPILE_NODE_RESULT result, string strMessage)
        {
        }

        public void SetStatus(int status)
        {
        }

        /// <summary>
        /// Only creates the window and does not log it in or show it; a later ShowStrategyCenter
        /// finds it non-null and logs in only if IsLogin returns false.
        /// </summary>
        public void InitStrategyCenterUI()
        {
            Logger.LogManager.Info("InitStrategyCenterUI");
            if (m_mainWindow == null)
            {
                Logger.LogManager.Info("MainWindow not exits, start creating...");
                m_mainWindow = new BrideMexMainWindow();
                Logger.LogManager.Info("MainWindow construct done");
            }
        }

        /// <summary>
        /// Returns true after showing the window, or false after a warning dialog when the manager
        /// is null or its auto-trade login is not done.
        /// </summary>
        public bool ShowStrategyCenter()
        {
            Logger.LogManager.Info("ShowStrategyCenter");
            if ((m_strategyCenterMgr != null) && m_strategyCenterMgr.IsAutoTradeLoginDone())
            {
                // A newly created window is logged in at once, so the window is always logged in
                // before it is shown.
                if (m_mainWindow == null)
                {
                    Logger.LogManager.Info("MainWindow not exits, start creating...");
                    m_mainWindow = new BrideMexMainWindow();
                    Logger.LogManager.Info("MainWindow construct done");
                    Logger.LogManager.Info("MainWindow login");
                    m_mainWindow.Login();
                    Logger.LogManager.Info("MainWindow login done");
                    Logger.LogManager.Info("MainWindow Create done");
                }
                else if (!m_mainWindow.IsLogin())
                {
                    Logger.LogManager.Info("MainWindow login");
                    m_mainWindow.Login();
                    Logger.LogManager.Info("MainWindow login done");
                    Logger.LogManager.Info("MainWindow Create done");
                }

                // Re-enabling is needed because Lua_DestroyAll disables and collapses the window;
                // a minimized window is restored before Activate and Show bring it forward.
                m_mainWindow.IsEnabled = true;
                if (m_mainWindow.WindowState == WindowState.Minimized)
                {
                    m_mainWindow.WindowState = WindowState.Normal;
                }

                m_mainWindow.Activate();
                m_mainWindow.Show();
                return true;
            }

            Logger.LogManager.Info("BrideMex not login yet");
            XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, "", "自動交易中心尚未完成登入, 請稍後再試", null, XSMessageBoxButtonType.Confirm);
            return false;
        }

        public bool Lua_OpenWizzardWithScript(string strGroupID, string strScriptID, SCRIPT_CATEGORY category)
        {
            // OpenWizzardWithScript is only called once the strategy center has been shown;
            // otherwise false is returned, since m_mainWindow may still be null at that point.
            if (!ShowStrategyCenter())
            {
                return false;
            }

            // The category enum is passed as an int, and the window's result is returned
            // unchanged.
            return m_mainWindow.OpenWizzardWithScript(strGroupID, strScriptID, (int)category);
        }

        /// <summary>
        /// Proxy events are set up and the logger config is reloaded before any login; components
        /// then log in in this order: app, manager, window, script, trade helper, each skipped when
        /// null.
        /// </summary>
        public void Lua_SetupProxyEvent()
        {
            InitProxyEvent();
            Logger.ReLoadConfig();
            Logger.LogManager.Info("BrideMexHelper Login");
            if (m_app != null)
            {
                m_app.Login();
            }

            if (m_strategyCenterMgr != null)
            {
                m_strategyCenterMgr.Login();
            }

            if (m_mainWindow != null)
            {
                // The window logs in here only if it already exists; otherwise ShowStrategyCenter
                // logs it in when it creates it.
                m_mainWindow.Login();
            }

            if (m_script != null)
            {
                m_script.Login();
            }

            if (m_tradeHelper != null)
            {
                m_tradeHelper.Login();
            }
        }

        /// <summary>
        /// The window is logged out only if it reports being logged in, and the manager only if its
        /// auto-trade login is done; the app logs out last.
        /// </summary>
        public void Lua_DestroyAll()
        {
            Logger.LogManager.Info("BrideMexHelper Logout");
            if ((m_mainWindow != null) && m_mainWindow.IsLogin())
            {
                m_mainWindow.Logout();
                // The window is disabled and collapsed rather than closed, which lets
                // ShowStrategyCenter reuse it.
                m_mainWindow.IsEnabled = false;
                m_mainWindow.Visibility = Visibility.Collapsed;
            }

            if ((m_strategyCenterMgr != null) && m_strategyCenterMgr.IsAutoTradeLoginDone())
            {
                m_strategyCenterMgr.LogOut();
            }

            if (m_script != null)
            {
                m_script.Logout();
            }

            if (m_tradeHelper != null)
            {
                m_tradeHelper.Logout();
            }

            if (m_app != null)
            {
                m_app.Logout();
            }
        }

        public void OnScriptGroupChange(int nGroupType, string groupID)
        {
            if (m_symbolUtil != null)
            {
                m_symbolUtil.OnSymbolGroupContentChange(nGroupType, groupID);
            }
        }

        /// <summary>
        /// Returns true when nothing blocks the caller, meaning no manager, zero executing trades,
        /// or a confirmed stop; it returns false only when the user does not confirm.
        /// </summary>
        public bool Lua_StopAllAutoTrade(IntPtr parent)
        {
            if (m_strategyCenterMgr == null)
            {
                return true;
            }

            if (m_strategyCenterMgr.AutoTradeExecutingCount() == 0)
            {
                return true;
            }

            // Initial checked state of the dialog's checkbox option; its final state decides
            // whether related orders are deleted.
            bool? isChecked = true;
            XSMessageBoxResult result = XSMessageBox.ShowDialog(XSMessageBoxIconType.Warning, "停止", "尚有執行中的自動交易, 是否立即停止?(XQ關閉後會自動停止)", "刪除相關委託", isChecked, null, XSMessageBoxButtonType.ConfirmCancel, false);
            // Setting Owner to the native parent handle makes the host window own the modal
            // dialog; ShowDialog then blocks until the user closes it.
            WindowInteropHelper helper = new WindowInteropHelper((Window)result.MessageBox);
            helper.Owner = parent;
            ((Window)result.MessageBox).ShowDialog();
            if (result.MessageBox.ButtonState == XSMessageBoxButtonType.Confirm)
            {
                bool deleteOrders;
                bool? checkedState = result.MessageBox.IsChecked;
                // A null checkbox state falls back to deleting orders.
                if (checkedState.HasValue)
                {
                    deleteOrders = result.MessageBox.IsChecked.Value;
                }
                else
                {
                    deleteOrders = true;
                }

                m_strategyCenterMgr.StopAllAutoTrade(deleteOrders);
                return true;
            }

            // Any button other than Confirm leaves the executing trades running.
            return false;
        }

        public void Lua_ShutdownATM()
        {
            if (m_strategyCenterMgr != null)
            {
                m_strategyCenterMgr.ShutdownATMonitor();
            }
        }

        public void Lua_ProcessATMonCmd(string strJson)
        {
            if (m_strategyCenterMgr != null)
            {
                m_strategyCenterMgr.ProcessATMonitorCmd(strJson);
            }
        }

        public void Lua_SetSysStatus(int state)
        {
            if (m_strategyCenterMgr != null)
            {
                m_strategyCenterMgr.JDSSystemStatusNotify(state);
            }
        }

        public void OnScriptChange(STRATEGY_CHANGE_ACTION action, string strID)
        {
            if (m_symbolUtil != null)
            {
                m_symbolUtil.OnFilterStockChange((int)action, strID);
            }
        }

        /// <summary>
        /// m_app is not used in the call itself; when it is null the result is 0, otherwise the
        /// total size in MB from ExecutionRecordUtil.
        /// </summary>
        public int GetExecutionRecordSize()
        {
            if (m_app == null)
            {
                return 0;
            }

            return ExecutionRecordUtil.GetTotalSizeMB();
        }

        /// <summary>
        /// When m_app is null the requested number of days is dropped.
        /// </summary>
        public void SetDaysOfRecord(int nDays)
        {
            if (m_app != null)
            {
                ExecutionRecordUtil.SetKeepDays(nDays);
            }
        }

        /// <summary>
        /// Always returns 0. Group change sends code 1 with an empty name, script change sends code
        /// 2 with extra.Name, and filter change sends code 0; other event codes forward nothing.
        /// </summary>
        public int OnScriptNodeEvent(IXSScriptSvc pSender, SCRIPTNODE_CHANGEEVENT code, uint dwClientCtx, string strGroupID, SCRIPT_CATEGORY category, SCRIPT_NODE_TYPE nodeType, string strParentPath, string strName, ScriptNodeEventExtra extra)
        {
            if (extra == null)
            {
                return 0;
            }

            switch (code)
            {
                case SCRIPTNODE_CHANGEEVENT.NODEEVENT_SCRIPTGROUP_CHANGE:
                    m_script.OnScriptChange(1, extra.ID, "");
                    break;
                case SCRIPTNODE_CHANGEEVENT.NODEEVENT_SCRIPT_CHANGE:
                    m_script.OnScriptChange(2, extra.ID, extra.Name);
                    break;
                case SCRIPTNODE_CHANGEEVENT.NODEEVENT_SCRIPTGROUP_FILTER_CHANGE:
                    if (m_script == null)
                    {
                        return 0;
                    }

                    m_script.OnScriptChange(0, extra.ID, "");
                    break;
            }

            return 0;
        }

        public void OnCompileNodeProgressEvent(uint dwTaskID, SCRIPT_NODE_TYPE nodeType, string strParentPath, string strName, string strScriptID, COMPILE_STATE state, int nNodeIndex, int nNodeComplete, COMPILE_NODE_RESULT result, string strMessage)
        {
            // Only script-file nodes that reach compile-done are forwarded, as code 3 with the
            // script ID and name.
            if ((SCRIPT_NODE_TYPE.NODETYPE_SCRIPT_FILE == nodeType) && (COMPILE_STATE.STATE_COMPILE_DONE == state))
            {
                m_script.OnScriptChange(3, strScriptID, strName);
            }
        }

        public void OnCompileNodeFinishEvent(uint dwGroupTaskID, int nTaskFinish, int nTaskTotal, uint dwTaskID, SCRIPT_NODE_TYPE nodeType, string strParentPath, string strName, string strScriptID, COMPILE_STATE state, int nNodeIndex, int nNodeComplete, COMPILE_NODE_RESULT result, string strMessage)
        {
            // Unlike the progress handler, this one does not check the node type, so any node that
            // finishes compiling sends code 3; if both events report the same file as done,
            // OnScriptChange gets code 3 twice.
            if (COMPILE_STATE.STATE_COMPILE_DONE == state)
            {
                m_script.OnScriptChange(3, strScriptID, strName);
            }
        }

        /// <summary>
        /// Same handling as CJDMsgDataNotifyListener.OnNotify, but it reads m_app directly.
        /// </summary>
        public void OnNotify(MsgDataNotify.NotifyType type, string szMsg)
        {
            if (MsgDataNotify.NotifyType.NOTIFY_SYS_MODULE_UI_IDLE == type)
            {
                if (m_app != null)
                {
                    m_app.OnUIIdleNotify(((int)MsgDataNotify.NotifyType.NOTIFY_SYS_MODULE_UI_IDLE));
                }
            }
        }
    }
}

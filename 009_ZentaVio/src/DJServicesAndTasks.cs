/*
 * Hosts configurable background services and the worker-thread tasks behind them. DJSvcInstaller
 * registers the executable as a Windows service and appends /s=<name> to its ImagePath so the
 * started process can tell it runs as a service. DJServicesManager builds one service per child
 * element of a configuration node and registers it by name. It initializes each service at once or
 * on start, starts matching services in ascending startIndex order and finishes them in ascending
 * closeIndex order. DJSourceBasicService maps that service contract onto the task lifecycle,
 * DJTaskBase starts the threads that run Svc, and DJTask<T> adds a lock-protected queue through
 * which producers hand items to those threads.
 */
#region using

using System;
using System.Net.Sockets;
using System.Collections;
using System.Configuration;
using System.Threading;
using System.Data;
using System.Xml;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.ServiceProcess;
using System.Configuration.Install;
using Microsoft.Win32;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Collections.Generic;

#endregion

namespace ZentaVio
{
    /// <summary>
    /// class DJSvcInstaller
    /// </summary>
    [Obsolete("待淘汰，.net6不支援System.Configuration.Install")]
    public class DJSvcInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// serviceInstaller
        /// </summary>
        protected ServiceInstaller serviceInstaller;

        /// <summary>
        /// processInstaller
        /// </summary>
        protected ServiceProcessInstaller processInstaller;

        /// <summary>
        /// m_strServiceName
        /// </summary>
        protected String m_strServiceName = "";

        /// <summary>
        /// DJSvcInstaller
        /// </summary>
        /// <param name="strServiceName"></param>
        public DJSvcInstaller(String strServiceName)
        {
            // The constructor sets defaults only: LocalSystem account, no credentials, automatic
            // start. OnBeforeInstall may replace the name and account from installer context
            // parameters.
            m_strServiceName = strServiceName;

            // Instantiate installers for process and services.
            processInstaller = new ServiceProcessInstaller();
            serviceInstaller = new ServiceInstaller();

            // The services run under the system account.
            processInstaller.Account = ServiceAccount.LocalSystem;

            // The built-in accounts need no credentials; they are read only when OnBeforeInstall
            // selects the User account.
            processInstaller.Username = null;
            processInstaller.Password = null;

            // serviceInstaller
            serviceInstaller.StartType = ServiceStartMode.Automatic;
            serviceInstaller.ServiceName = m_strServiceName;

            // Add installers to collection. Order is not important.
            Installers.Add(serviceInstaller);
            // Both installers run as children of this installer when ManagedInstallerClass drives
            // installation.
            Installers.Add(processInstaller);

        }

        /// <summary>
        /// GetContextParameter
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public String GetContextParameter(String key)
        {
            // A missing key makes the indexer return null, so ToString throws and the catch turns
            // it into "". An absent parameter and an empty one therefore look the same to callers.
            String retCode = "";

            try
            {
                retCode = Context.Parameters[key].ToString();
            }
            catch
            {
                retCode = "";
            }
            return retCode;
        }

        /// <summary>
        /// OnBeforeInstall
        /// </summary>
        /// <param name="savedState"></param>
        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);

            bool parameterFound = false;

            //These Are Your Custom Parameters
            //name = user defined service name
            string parameter = GetContextParameter("name");
            // A name parameter overrides the constructor's service name; uninstall applies the
            // same rule, so a service installed under a custom name must be uninstalled with that
            // name too.
            if (parameter != "") serviceInstaller.ServiceName = parameter;

            // The services run under the system or user account.
            parameter = GetContextParameter("account").ToLower();
            if (parameter.Length == 0) parameter = "localsystem";

            // "user" and any unrecognized value both select the User account and read credentials;
            // for example account=admin also lands in the default branch. The three built-in
            // accounts ignore user and password.
            switch (parameter)
            {
                case "user":
                    processInstaller.Account = ServiceAccount.User;
                    parameterFound = true;
                    break;
                case "localservice":
                    processInstaller.Account = ServiceAccount.LocalService;
                    break;
                case "localsystem":
                    processInstaller.Account = ServiceAccount.LocalSystem;
                    break;
                case "networkservice":
                    processInstaller.Account = ServiceAccount.NetworkService;
                    break;
                default:
                    processInstaller.Account = ServiceAccount.User;
                    parameterFound = true;
                    break;
            }

            if (parameterFound)
            {
                // Credentials come from the user and password context parameters; when they are
                // missing both become "".
                processInstaller.Username = GetContextParameter("user");
                processInstaller.Password = GetContextParameter("password");
            }
        }

        /// <summary>
        /// OnBeforeUninstall
        /// </summary>
        /// <param name="savedState"></param>
        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            // Applies the same name override as install, so the uninstaller targets the same
            // service key.
            base.OnBeforeUninstall(savedState);

            //These Are Your Custom Parameters
            String parameter = GetContextParameter("name");
            if (parameter != "") serviceInstaller.ServiceName = parameter;
        }

        /// <summary>
        /// Install
        /// </summary>
        /// <param name="stateServer"></param>
        public override void Install(IDictionary stateServer)
        {
            // After the base installer has created the service entry under
            // HKLM\System\CurrentControlSet\Services, the ImagePath value is extended so the
            // process started by the service controller receives /s=<ServiceName>.
            // FenroDex.ProcessIsRunAsService and ProcessGetConfigFile read that argument.
            base.Install(stateServer);

            RegistryKey systemKey, controlSetKey, servicesKey, serviceKey;
            String value;

            // Primero buscamos la clave "HKEY_LOCAL_MACHINE\SYSTEM".
            systemKey = Registry.LocalMachine.OpenSubKey("System");

            // Ahora abrimos la subclave "CurrentControlSet".
            controlSetKey = systemKey.OpenSubKey("CurrentControlSet");

            // Ahora abrimos la subclave "Services".
            servicesKey = controlSetKey.OpenSubKey("Services");

            // Ahora abrimos la subclave "NOMBRE_DEL_SERVICIO", permitiendo escribir (true).
            serviceKey = servicesKey.OpenSubKey(serviceInstaller.ServiceName, true);

            // Nos situamos sobre la entrada "ImagePath".
            value = (String)serviceKey.GetValue("ImagePath");      //lee 

            // Example: an ImagePath of "X.exe" for service Svc becomes "X.exe /s=Svc".
            value = value + " /s=" + serviceInstaller.ServiceName;

            // Asignamos al registro el nuevo path del ejecutable del servicio. 
            serviceKey.SetValue("ImagePath", value);

            //Cerrar Llaves
            serviceKey.Close();
            // Keys are closed from the innermost outward after the new value is written.
            servicesKey.Close();
            controlSetKey.Close();
            systemKey.Close();
        }

        /// <summary>
        /// InstallHelper
        /// </summary>
        /// <param name="strExePath"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [Obsolete("待淘汰，.net6不支援System.Configuration.Install")]
        public static bool InstallHelper(string strExePath, string[] args)
        {
            // Returns false when neither the install nor the uninstall switch is present, so the
            // caller goes on to run normally. It returns true after running the installer.
            DJCmdLineArgs CmdLineArgs = new DJCmdLineArgs(args);

            bool install = false, uninstall = false;

            // If both switches are given, install wins, because the uninstall check sits in the
            // else branch.
            if (CmdLineArgs["i"] != null || CmdLineArgs["install"] != null) install = true;
            else if (CmdLineArgs["u"] != null || CmdLineArgs["uninstall"] != null) uninstall = true;
            else return false;
            //调用installUtil ，安装服务

            var Args = new ArrayList();

            if (uninstall)
                Args.Add("/u");

            // Only non-empty values are forwarded, each as /key=value. With name Svc and account
            // user, the list is "/name=Svc", "/account=user", then the executable path.
            String[] names = { "name", "account", "user", "password" };

            foreach (String attr in names)
            {
                var value = CmdLineArgs[attr];
                if (value != null && value != "")
                    Args.Add(String.Format("/{0}={1}", attr, value));
            }

            // The assembly path must come last; "/u", when present, comes first.
            Args.Add(strExePath);

            // Runs the Installer classes found in the assembly at the given path. The forwarded
            // /key=value pairs become the Context.Parameters read by GetContextParameter.
            ManagedInstallerClass.InstallHelper((string[])Args.ToArray(typeof(string)));
            return true;
        }
    }

    /// <summary>
    /// class DJService
    /// </summary>
    public abstract class DJService : IDJService
    {
        /// <summary>
        /// source which set/get serviceName
        /// </summary>
        private String m_serviceName;

        /// <summary>
        /// source which set/get serviceName
        /// </summary>
        public String ServiceName
        {
            get
            {
                return m_serviceName;
            }
            set
            {
                m_serviceName = value;
            }
        }

        /// <summary>
        /// Config
        /// </summary>
        private DJXmlConfig m_config = new DJXmlConfig();

        /// <summary>
        /// Config
        /// </summary>
        public DJXmlConfig Config
        {
            get
            {
                // There is no setter; the object is filled in place, as
                // DJServicesManager.CreateService does through Config.SetConfig.
                return m_config;
            }
        }

        /// <summary>
        /// InitializeService
        /// </summary>
        /// <returns></returns>
        public abstract Int32 InitializeService();

        /// <summary>
        /// StartService
        /// </summary>
        /// <returns></returns>
        public abstract Int32 StartService();

        /// <summary>
        /// SuspendService
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public abstract Int32 SuspendService(Int32 value);

        /// <summary>
        /// FinishService
        /// </summary>
        /// <returns></returns>
        public abstract Int32 FinishService();

        /// <summary>
        /// 取得運作摘要訊息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type">1 EventChannel 相關訊息</param>
        /// <returns></returns>
        public abstract int GetCommInfo(StringBuilder mesg, Int32 type);
    }

    /// <summary>
    /// class DJServicesManager
    /// </summary>
    public class DJServicesManager
    {
        /// <summary>
        /// class ServiceObj
        /// </summary>
        private class ServiceObj
        {
            /// <summary>
            /// Kind
            /// </summary>
            public int Kind;

            /// <summary>
            /// DelayInit
            /// </summary>
            public int DelayInit;

            /// <summary>
            /// Service
            /// </summary>
            public IDJService Service;
        }

        /// <summary>
        /// serivceDic
        /// </summary>
        private Dictionary<string, ServiceObj> m_serivceDic = new Dictionary<string, ServiceObj>();

        /// <summary>
        /// serivceDic
        /// </summary>
        private SortedDictionary<int, ServiceObj> m_startSerivceDic = new SortedDictionary<int, ServiceObj>();

        /// <summary>
        /// serivceDic
        /// </summary>
        private SortedDictionary<int, ServiceObj> m_closeSerivceDic = new SortedDictionary<int, ServiceObj>();

        /// <summary>
        /// GetService
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetService<T>() where T : class
        {
            // The key is the type's full name. A service registered without a name attribute is
            // stored under service.ToString(), which by default is also its full type name, so it
            // can be found this way when T is the concrete type.
            T retCode = default(T);
            retCode = GetService<T>(typeof(T).ToString());

            return retCode;
        }

        /// <summary>
        /// GetService
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        public T GetService<T>(string serviceName) where T : class
        {
            // Returns null when the name is unknown or the registered service is not a T.
            T retCode = default(T);

            IDJService service = GetService(serviceName);
            if (service != null)
            {
                retCode = service as T;
            }
            return retCode;
        }

        /// <summary>
        /// GetService
        /// </summary>
        /// <param name="serviceName"></param>
        public IDJService GetService(string serviceName)
        {
            // An unknown name gives null rather than an exception.
            IDJService service = null;

            if (m_serivceDic.ContainsKey(serviceName))
            {
                service = m_serivceDic[serviceName].Service;
            }
            return service;
        }

        /// <summary>
        /// Init
        /// </summary>
        /// <param name="sNode"></param>
        public void Init(XmlNode sNode)
        {
            // Each child element describes one service; a null node leaves the manager empty.
            if (sNode == null) return;
            XmlNodeList serviceNodeList = sNode.SelectNodes("*");
            for (int idx = 0; idx < serviceNodeList.Count; idx++)
            {
                XmlNode node = serviceNodeList[idx];
                // Elements whose type cannot be created return null and are skipped without being
                // registered.
                IDJService service = CreateService(node);
                if (service != null)
                {
                    ServiceObj serviceObj = new ServiceObj();
                    // kind, delayInit, startIndex and closeIndex default to "0"; a non-numeric
                    // value makes Convert.ToInt32 throw and stops Init part way.
                    serviceObj.Kind = Convert.ToInt32(FenroDex.GetDataValue(node, "kind", "0"));
                    serviceObj.DelayInit = Convert.ToInt32(FenroDex.GetDataValue(node, "delayInit", "0"));
                    serviceObj.Service = service;
                    // Without a name attribute the service's ToString() is the key, which
                    // GetService<T>() relies on.
                    string name = FenroDex.GetDataValue(node, "name", service.ToString());
                    // A duplicate name replaces the earlier entry in the lookup table.
                    m_serivceDic[name] = serviceObj;
                    int startIndex = Convert.ToInt32(FenroDex.GetDataValue(node, "startIndex", "0"));
                    // Only a positive startIndex puts the service in the start order; two services
                    // with the same index keep only the later one.
                    if (startIndex > 0)
                    {
                        m_startSerivceDic[startIndex] = serviceObj;
                    }
                    // Only a positive closeIndex puts the service in the close order; CloseService
                    // never finishes a service without one.
                    int closeIndex = Convert.ToInt32(FenroDex.GetDataValue(node, "closeIndex", "0"));
                    if (closeIndex > 0)
                    {
                        m_closeSerivceDic[closeIndex] = serviceObj;
                    }
                    // delayInit 0 initializes right away; any other value defers InitializeService
                    // until StartService picks the service up.
                    if (serviceObj.DelayInit == 0) serviceObj.Service.InitializeService();
                }
            }
        }

        /// <summary>
        /// StartService
        /// </summary>
        /// <param name="kind"></param>
        public void StartService(int kind)
        {
            // The sorted dictionary yields ascending startIndex. With indexes 1 (kind 1), 2 (kind
            // 2) and 3 (kind 1), StartService(1) starts index 1 and then index 3.
            foreach (KeyValuePair<int, ServiceObj> kvp in m_startSerivceDic)
            {
                int iKind = kvp.Value.Kind;
                if (iKind == kind)
                {
                    // A deferred service is initialized immediately before its start; calling
                    // StartService again for the same kind initializes and starts it again.
                    if (kvp.Value.DelayInit != 0) kvp.Value.Service.InitializeService();
                    kvp.Value.Service.StartService();
                }
            }
        }

        /// <summary>
        /// CloseService
        /// </summary>
        public void CloseService()
        {
            // Finishes services in ascending closeIndex order, independent of start order.
            foreach (KeyValuePair<int, ServiceObj> kvp in m_closeSerivceDic)
            {
                kvp.Value.Service.FinishService();
            }
        }

        /// <summary>
        /// CreateService
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public IDJService CreateService(XmlNode node)
        {
            // The element's assembly and type attributes, or its element name, choose the class
            // through FenroDex.CreateType.
            object obj = null;
            string serviceName = node.Name;
            IDJService service = null;
            FenroDex.CreateType(node, out obj);
            if (obj != null)
            {
                service = obj as IDJService;
                // The element is handed to the new service's config before any InitializeService
                // call, so initialization can read its attributes.
                service.Config.SetConfig(node);
            }
            return service;
        }
    }

    /// <summary>
    /// class DJSourceBasicService
    /// </summary>
    public class DJSourceBasicService : DJSourceBasicTask, IDJService
    {
        /// <summary>
        /// source which set/get serviceName
        /// </summary>
        private string m_serviceName;

        /// <summary>
        /// source which set/get serviceName
        /// </summary>
        public string ServiceName
        {
            get
            {
                return m_serviceName;
            }
            set
            {
                m_serviceName = value;
            }
        }

        /// <summary>
        /// InitializeService
        /// </summary>
        /// <returns></returns>
        virtual public int InitializeService()
        {
            // Reads serviceName, taskName and timeout from the service's own element; a missing
            // timeout keeps the current TTimeout, which starts at 1000 ms in DJSourceBasicTask.
            XmlNode node = Config.ConfNode;
            ServiceName = FenroDex.GetDataValue(node, "serviceName");
            TaskName = FenroDex.GetDataValue(node, "taskName");
            TTimeout = Convert.ToInt32(FenroDex.GetDataValue(node, "timeout", TTimeout.ToString()));

            // Returns the status InitializeTask leaves, 1 after a normal first initialization.
            return InitializeTask();
        }

        /// <summary>
        /// StartService
        /// </summary>
        /// <returns></returns>
        virtual public int StartService()
        {
            // A service always runs its task on exactly one worker thread.
            return StartTask(1);
        }

        /// <summary>
        /// SuspendService
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        virtual public int SuspendService(int value)
        {
            // The value is stored as the suspend flag; a worker loop treats 1 as suspended.
            return SuspendTask(value);
        }

        /// <summary>
        /// FinishService
        /// </summary>
        /// <returns></returns>
        virtual public int FinishService()
        {
            // Sets the shutdown flag and interrupts the worker threads, which then leave Svc.
            return FinishTask();
        }

        /// <summary>
        /// 取得運作摘要訊息
        /// </summary>
        /// <param name="mesg"></param>
        /// <param name="type">1 Measure</param>
        /// <returns></returns>
        public virtual int GetCommInfo(StringBuilder mesg, Int32 type)
        {
            // Appends the task's monitor attributes to mesg; type 1 or higher also adds
            // measurement data.
            return GetMonitorInfo(mesg, type);
        }
    }


    /// <summary>
    /// class DJSyncMethods
    /// </summary>
    public class DJSyncMethods
    {
        /// <summary>
        /// CAS
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="location"></param>
        /// <param name="comparand"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public static bool CAS<T>(ref T location, T comparand, T newValue) where T : class
        {
            // CompareExchange returns the previous value, so equality with comparand, by reference
            // for class types, means the swap happened. It returns false and leaves location
            // untouched when another thread changed it first.
            return comparand == Interlocked.CompareExchange<T>(ref location, newValue, comparand);
        }
    }

    /// <summary>
    /// class DJTask
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class DJTask<T> : DJTaskBase
    {
        /// <summary>
        /// m_lockObj
        /// </summary>
        private object m_lockObj = new object();

        /// <summary>
        /// m_queue
        /// </summary>
        protected Queue<T> m_queue = new Queue<T>();

        /// <summary>
        /// Count of m_queue
        /// </summary>
        private int m_queueCount = 0;

        /// <summary>
        /// QueueCount
        /// </summary>
        public int QueueCount
        {
            get
            {
                // Read without taking the lock. The field is updated inside the lock after every
                // queue change, so it may lag slightly behind a concurrent change.
                return m_queueCount;
            }
        }

        /// <summary>
        /// Svc
        /// </summary>
        public override void Svc()
        {
        }

        /// <summary>
        /// 回收非託管資源
        /// </summary>
        public override void DisposeManaged()
        {
            // Empties the queue under the lock before base disposal, so later GetQ calls see
            // nothing queued.
            object obj = m_lockObj;
            Monitor.Enter(obj);
            try
            {
                m_queue.Clear();
                m_queueCount = m_queue.Count;
            }
            finally
            {
                Monitor.Exit(obj);
            }
            base.DisposeManaged();
        }

        /// <summary>
        /// 放入佇列
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public int PutQ(T message)
        {
            // Each put wakes at most one thread waiting in GetQ; the return value is always 1.
            object obj = m_lockObj;
            Monitor.Enter(obj);
            try
            {
                m_queue.Enqueue(message);
                m_queueCount = m_queue.Count;
                Monitor.Pulse(m_lockObj);
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return 1;
        }

        /// <summary>
        /// 從佇列取出物件
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public int GetQ(ref T obj, int timeout)
        {
            // Returns 1 with the item in obj, or 0 with obj unchanged. A timeout of 0 never waits,
            // a positive timeout waits up to that many milliseconds, and -1 waits without limit.
            int iRet = 0;

            object lockObj = m_lockObj;
            Monitor.Enter(lockObj);
            try
            {
                try
                {
                    bool isWait = false;
                    // An item already queued is taken without waiting.
                    if (m_queue.Count > 0)
                    {
                        obj = m_queue.Dequeue();
                        iRet = 1;
                    }
                    else
                    {
                        isWait = true;
                    }
                    if (isWait && timeout != 0)
                    {
                        // Exceptions from the wait, such as ThreadInterruptedException raised when
                        // DJTaskBase.Interrupt is called, are swallowed, and GetQ returns 0.
                        try
                        {
                            // Wait releases the lock while blocked and takes it back before
                            // returning. It returns false on timeout, and there is a single wait:
                            // if another consumer takes the pulsed item first, the queue is empty
                            // here and 0 is returned even with time left.
                            if (Monitor.Wait(m_lockObj, timeout))
                            {
                                if (m_queue.Count > 0)
                                {
                                    obj = m_queue.Dequeue();
                                    iRet = 1;
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }                    
                }
                catch (Exception ex)
                {
                    StringBuilder logStr = new StringBuilder();
                    logStr.AppendFormat("DJTask::GetQ() Error ({0})({1})", Thread.CurrentThread.ManagedThreadId, this);

                    FenroDex.LogException(logStr.ToString(), ex);
                }
                // Keeps the lock-free QueueCount in step with whatever the steps above removed.
                m_queueCount = m_queue.Count;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return iRet;
        }

        /// <summary>
        /// 退回一個Q
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public int UnGetQ(T message)
        {
            // Puts the message back at the head, so it is the next item taken. Example: queue [a,
            // b] and UnGetQ(x) gives [x, a, b].
            object lockObj = m_lockObj;
            Monitor.Enter(lockObj);
            try
            {
                T[] array = new T[m_queue.Count + 1];
                // Copying from index 1 leaves slot 0 free for the returned message.
                m_queue.CopyTo(array, 1);
                m_queue.Clear();
                array[0] = message;
                // A new queue object replaces the old one, so a queue handed out earlier by
                // GetQs() is not affected.
                m_queue = new Queue<T>(array);
                m_queueCount = m_queue.Count;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }
            return 1;
        }

        /// <summary>
        /// 批次取出佇列
        /// </summary>
        /// <returns></returns>
        public Queue<T> GetQs()
        {
            // Hands the whole queue to the caller and installs an empty one, so the caller owns
            // the returned queue without further locking. Returns null when fewer than two items
            // are queued.
            Queue<T> qs = null;

            object obj = m_lockObj;
            Monitor.Enter(obj);
            try
            {
                if (m_queue.Count > 1)
                {
                    qs = m_queue;
                    m_queue = new Queue<T>();
                    m_queueCount = 0;
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return qs;
        }

        /// <summary>
        /// 分批取出佇列元素
        /// </summary>
        /// <param name="contents"></param>
        /// <returns></returns>
        public int GetQs(ref T[] contents)
        {
            // Moves up to contents.Length items, oldest first, into the array and returns how many
            // were stored. Example: five queued items and an array of three store three, return 3
            // and leave two queued. With fewer than two items queued nothing moves and 0 is
            // returned.
            int retCode = 0;
            object obj = m_lockObj;
            Monitor.Enter(obj);
            try
            {
                if (m_queue.Count > 1)
                {
                    //保留區
                    try
                    {
                        List<T> remainQ = new List<T>();
                        //判斷僅可取出指定陣列大小
                        Int32 arrayLength = contents.Length;
                        Int32 queueCount = m_queue.Count;
                        int idx = 0;
                        // Array slots are filled in queue order; items beyond the array length are
                        // collected in remainQ and kept.
                        foreach (T poso in m_queue)
                        {
                            if (arrayLength > idx)
                            {
                                //如果陣列還有戶長，放入陣列
                                contents[idx] = poso;
                                retCode = idx + 1;
                            }
                            else
                            {
                                //否則，放入保留區
                                remainQ.Add(poso);
                            }
                            idx++;
                        }
                        m_queue.Clear();
                        //保留未取出元素於佇列
                        if (remainQ.Count > 0)
                        {
                            // When every item fit into the array, the cleared queue stays in place
                            // and empty.
                            m_queue = new Queue<T>(remainQ);
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder logStr = new StringBuilder();
                        logStr.AppendFormat("DJTask::GetQs() Error ({0})({1})", Thread.CurrentThread.ManagedThreadId, this);
                        FenroDex.LogException(logStr.ToString(), ex);
                    }
                    // Updated only when items were moved, because the other case changes nothing.
                    m_queueCount = m_queue.Count;
                }
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return retCode;
        }

        /// <summary>
        /// 批次退回陣列
        /// </summary>
        /// <param name="datas"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public int UnGetQs(T[] datas, Int32 index, Int32 count)
        {
            // Puts datas[index] through datas[index+count-1] at the head in their array order.
            // Example: datas [p, q, r], index 1, count 2 and queue [a] give [q, r, a].
            object lockObj = m_lockObj;
            Monitor.Enter(lockObj);
            try
            {
                T[] array = new T[count + m_queue.Count];
                Array.Copy(datas, index, array, 0, count);
                m_queue.CopyTo(array, count);
                m_queue.Clear();
                m_queue = new Queue<T>(array);
                m_queueCount = m_queue.Count;
            }
            finally
            {
                Monitor.Exit(lockObj);
            }

            return 1;
        }

        /// <summary>
        /// 清空 Queue 的內容
        /// </summary>
        /// <returns>清空 Queue 前的元素</returns>
        public int Flush()
        {
            // Returns how many items were discarded.
            int count = 0;

            object obj = m_lockObj;
            Monitor.Enter(obj);
            try
            {
                count = m_queue.Count;
                m_queue.Clear();
                m_queueCount = m_queue.Count;
            }
            finally
            {
                Monitor.Exit(obj);
            }
            return count;
        }

        /// <summary>
        /// 取得 Queue 的容器大小
        /// </summary>
        /// <returns></returns>
        public Int32 GetQueueCount()
        {
            // Same value as QueueCount, read without the lock.
            return m_queueCount;
        }
    }


    /// <summary>
    /// class DJTaskBase
    /// </summary>
    public abstract class DJTaskBase : DJDisposable
    {
        /// <summary>
        /// ThreadArray
        /// </summary>
        private Thread[] m_threadArray = null;

        /// <summary>
        /// m_run
        /// </summary>
        private bool m_run = false;

        /// <summary>
        /// Svc
        /// </summary>
        public abstract void Svc();

        /// <summary>
        /// 回收非託管資源
        /// </summary>
        public override void DisposeManaged()
        {

            base.DisposeManaged();
        }

        /// <summary>
        /// Open
        /// </summary>
        /// <returns></returns>
        public virtual int Open()
        {
            // Called once per thread just before that thread starts; its return value is ignored.
            return 1;
        }

        /// <summary>
        /// Interrupt
        /// </summary>
        public virtual void Interrupt()
        {
            // Does nothing before Activate has created the threads. A thread blocked in Sleep,
            // Wait or Join gets a ThreadInterruptedException; a running thread gets it at its next
            // blocking call.
            if (m_threadArray == null) return;
            foreach (Thread th in m_threadArray)
            {
                th.Interrupt();
            }
        }

        /// <summary>
        /// Activate
        /// </summary>
        /// <param name="threadCount"></param>
        /// <returns></returns>
        public virtual int Activate(int threadCount)
        {
            // m_run is private and only ever set to true, so after the first successful Activate
            // every later call returns 0 and starts nothing. With threadCount 0 no thread starts
            // and m_run stays false.
            if (!m_run)
            {
                m_threadArray = new Thread[threadCount];
                for (int i = 0; i < threadCount; i++)
                {
                    Open();
                    // Every thread runs the same Svc method on this one object, so any state Svc
                    // touches is shared across threads.
                    ThreadStart ts = new ThreadStart(Svc);
                    m_threadArray[i] = new Thread(ts);
                    m_threadArray[i].Start();
                    m_run = true;
                }
                return 1;
            }
            else
                return 0;
        }
    }
}

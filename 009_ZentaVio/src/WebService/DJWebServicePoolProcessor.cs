/*
 * Builds and manages pools of web-service module instances and pairs them with content processors
 * before a request runs. InitializeTask fills each Module element's missing settings from the
 * pool-level defaults, stores a per-module XML snapshot, and pre-creates that module's instances.
 * CreateModule builds each instance from its snapshot and registers it in m_moduleMonitors.
 * CheckOutModule and CheckInModule lend instances out and take them back under a lock on
 * m_modules. PrepareResource picks which instance a request gets. GetResource can borrow a
 * processor from a shared pool. FinishTask disposes every registered instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using ZentaVio;
using DJEncryption;

namespace ZentaVio.WebService
{
	public class DJWebServicePoolProcessor : DJTaskPoolProcessor<DJWebServiceContentProcessor>
	{
		/// <summary>
		/// ID of another pool to borrow processors from when this pool has none free; empty
		/// disables sharing.
		/// </summary>
		private string m_shareId = string.Empty;
		/// <summary>
		/// Module ID to a Stack of idle module instances; CheckOutModule pops from it,
		/// CheckInModule pushes back, and it is also the lock object for both.
		/// </summary>
		private Hashtable m_modules = new Hashtable();
		/// <summary>
		/// Every instance ever created, per module ID, keyed by creation index 0, 1, 2…; used for
		/// monitoring, disposal and Single mode.
		/// </summary>
		private Dictionary<string, SortedDictionary<int, DJWebServiceModule>> m_moduleMonitors = new Dictionary<string, SortedDictionary<int, DJWebServiceModule>>();
		/// <summary>
		/// Module ID to the OuterXml of its configured Module node, from which each new instance is
		/// parsed.
		/// </summary>
		private Hashtable m_moduleConfig = new Hashtable();

		public DJWebService Server { get; set; }

		public override int InitializeTask()
		{
			int resultValue = 0;
			XmlNode node = Config.ConfNode;
			// The base call must run first so that Processors is populated before each processor
			// is given the Server.
			resultValue = base.InitializeTask();
			//初始化Processor
			foreach (var kv in this.Processors)
			{
				DJWebServiceContentProcessor processor = kv.Value;
				processor.Server = this.Server;
			}

			//读取配置
			m_shareId = FenroDex.GetDataValue(node, "shareId", string.Empty, 0);
			string defTask = FenroDex.GetDataValue(node, "task", string.Empty, 0);
			string defTaskMax = FenroDex.GetDataValue(node, "taskMax", string.Empty, 0);
			string defTaskStep = FenroDex.GetDataValue(node, "taskStep", string.Empty, 0);
			string defAssembly = FenroDex.GetDataValue(node, "assembly", string.Empty, 0);
			string defDbConnectionString = FenroDex.GetDataValue(node, "dbConnectionString", "1", 0);
			string defTaskTimeout = FenroDex.GetDataValue(node, "taskTimeout", string.Empty, 0);
			string defWaitTimeout = FenroDex.GetDataValue(node, "waitTimeout", string.Empty, 0);
			string defWaitKind = FenroDex.GetDataValue(node, "waitKind", string.Empty, 0);
			string defLogLevel = FenroDex.GetDataValue(node, "logLevel", string.Empty, 0);
			string defResourceInit = FenroDex.GetDataValue(node, "resourceInit", string.Empty, 0);
			string defSingle = FenroDex.GetDataValue(node, "single", string.Empty, 0);
			string defAsyncId = FenroDex.GetDataValue(node, "asyncId", string.Empty, 0);
			XmlNodeList mNodeList = node.SelectNodes("Modules/Module");
			for (int i = 0; i < mNodeList.Count; i++)
			{
				XmlNode mNode = mNodeList[i];
				// Each attribute is written back with the module's own value or the pool-level
				// default read above, so the stored snapshot carries the effective settings.
				FenroDex.SetAttribute(mNode, "task", FenroDex.GetDataValue(mNode, "task", defTask.ToString(), 0));
				FenroDex.SetAttribute(mNode, "taskMax", FenroDex.GetDataValue(mNode, "taskMax", defTaskMax.ToString(), 0));
				FenroDex.SetAttribute(mNode, "taskStep", FenroDex.GetDataValue(mNode, "taskStep", defTaskStep.ToString(), 0));
				FenroDex.SetAttribute(mNode, "assembly", FenroDex.GetDataValue(mNode, "assembly", defAssembly.ToString(), 0));
				FenroDex.SetAttribute(mNode, "dbConnectionString", FenroDex.GetDataValue(mNode, "dbConnectionString", defDbConnectionString, 0));
				FenroDex.SetAttribute(mNode, "taskTimeout", FenroDex.GetDataValue(mNode, "taskTimeout", defTaskTimeout, 0));
				FenroDex.SetAttribute(mNode, "waitTimeout", FenroDex.GetDataValue(mNode, "waitTimeout", defWaitTimeout, 0));
				FenroDex.SetAttribute(mNode, "waitKind", FenroDex.GetDataValue(mNode, "waitKind", defWaitKind, 0));
				FenroDex.SetAttribute(mNode, "logLevel", FenroDex.GetDataValue(mNode, "logLevel", defLogLevel, 0));
				FenroDex.SetAttribute(mNode, "resourceInit", FenroDex.GetDataValue(mNode, "resourceInit", defResourceInit, 0));
				FenroDex.SetAttribute(mNode, "single", FenroDex.GetDataValue(mNode, "single", defSingle, 0));
				FenroDex.SetAttribute(mNode, "asyncId", FenroDex.GetDataValue(mNode, "asyncId", defAsyncId, 0));

				// Runs before the OuterXml snapshot, so anything it writes into mNode becomes part
				// of every instance's config.
				Server.SetModuleNode(node, mNode);

				string moduleId = FenroDex.GetDataValue(mNode, "id", string.Empty, 0);
				this.m_moduleConfig[moduleId] = mNode.OuterXml;

				// The instance count comes from the "task" attribute, not "taskMax".
				int taskMax = FenroDex.GetDataValueInt(mNode, "task", defTask);
				int intiCanResourceInit = FenroDex.GetDataValueInt(mNode, "resourceInit", taskMax.ToString());
				// A value of -1 means every pre-created instance may init resources.
				intiCanResourceInit = intiCanResourceInit == -1 ? taskMax : intiCanResourceInit;
				for (int j = 0; j < taskMax; j++)
				{
					// Only the last intiCanResourceInit instances get 1. With task=5 and
					// resourceInit=2, j=0..2 give 5,4,3 > 2 → 0, and j=3,4 give 2,1 → 1.
					int canResourceInit = (taskMax - j) > intiCanResourceInit ? 0 : 1;
					DJWebServiceModule module = CreateModule(moduleId, canResourceInit, -1);
					Stack<DJWebServiceModule> stack = FenroDex.GetDictionaryValue<Stack<DJWebServiceModule>>(this.m_modules, moduleId);
					stack.Push(module);
				}
			}
			return resultValue;
		}

		/// <summary>
		/// Returns null when moduleId has no stored config. Each call parses a fresh copy of the
		/// snapshot, so the canResourceInit attribute set here affects only this instance. The
		/// CanResourceInit property takes the third argument instead.
		/// </summary>
		private DJWebServiceModule CreateModule(string moduleId, int canResourceInit, int intiCanResourceInit)
		{
			DJWebServiceModule result = null;
			if (m_moduleConfig.ContainsKey(moduleId))
			{
				string configStr = m_moduleConfig[moduleId].ToString();
				DJXmlConfig config = new DJXmlConfig();
				config.SetConfigStr(configStr, null);
				XmlNode node = config.ConfNode;
				FenroDex.SetAttribute(node, "canResourceInit", canResourceInit.ToString());

				string assembly = FenroDex.GetDataValue(node, "assembly", string.Empty, 0);
				string type = FenroDex.GetDataValue(node, "type", string.Empty, 0);

				DJWebServiceModule module = null;
				try
				{
					module = CreatePoolModule(node, assembly, type);
					module.CanResourceInit = intiCanResourceInit;
					module.Server = Server;
					module.PoolProcessor = this;
					module.Token = Server.Token;
					module.Config.SetConfig(node);
					module.Init();
				}
				catch (Exception)
				{
					string mesg = string.Format("DJWebServicePoolProcessor::CreateModule Error, assembly:[{0}] type:[{1}] moduleIsNull:[{2}]\r\n {3}",
						assembly, type, module == null, FenroDex.GetStackTrace());
					Console.WriteLine(mesg);
					throw;
				}

				if (!this.m_moduleMonitors.ContainsKey(moduleId))
				{
					this.m_moduleMonitors[moduleId] = new SortedDictionary<int, DJWebServiceModule>(DJComparer<int>.Descend);
				}
				var modulesMonitor = this.m_moduleMonitors[moduleId];
				// The key is the current count, so the first instance of a module is key 0, which
				// Single mode relies on.
				int index = modulesMonitor.Count;
				this.m_moduleMonitors[moduleId][index] = module;
				result = module;
			}
			return result;
		}

		/// <summary>
		/// When both assembly and type are empty, the built-in DJWebServiceModuleBase is used;
		/// otherwise FenroDex.CreateType builds the named type. Overridable to supply custom
		/// instances.
		/// </summary>
		public virtual DJWebServiceModule CreatePoolModule(XmlNode node, string assembly, string type)
		{
			DJWebServiceModule module = null;
			if (
				string.IsNullOrEmpty(assembly)
				&& string.IsNullOrEmpty(type)
			)
			{
				module = new DJWebServiceModuleBase();
			}
			else
			{
				module = FenroDex.CreateType<DJWebServiceModule>(assembly, type);
			}
			return module;
		}

		public override int FinishTask()
		{
			// Iterates the monitor map, not the idle stacks, so checked-out instances are disposed
			// too.
			foreach (var kv in this.m_moduleMonitors)
			{
				var monitors = kv.Value;
				foreach (var kv2 in monitors)
				{
					var module = kv2.Value;
					module.Dispose();
				}
			}
			return base.FinishTask();
		}

		/// <summary>
		/// Writes one DJWebServiceModules element per module ID, wrapping each instance's own
		/// monitor output.
		/// </summary>
		public int GetMonitorInfoModule(System.Text.StringBuilder mesg, int type)
		{
			//生成Module信息
			foreach (var kv in m_moduleMonitors)
			{
				var monitors = kv.Value;
				mesg.AppendFormat("<DJWebServiceModules id='{0}' >", kv.Key);
				foreach (var kv2 in monitors)
				{
					var module = kv2.Value;
					module.GetMonitorInfo(mesg, type);
				}
				mesg.AppendFormat("</DJWebServiceModules>");
			}
			return 1;
		}

		/// <summary>
		/// Returns null for an unknown module ID. An empty stack grows the pool: a new instance is
		/// created with 0 for both flags and has PrepareResource run for this processor. Popped
		/// instances skip that call. Creation happens inside the lock, so concurrent check-outs
		/// wait for it.
		/// </summary>
		public DJWebServiceModule CheckOutModule(DJWebServiceContentProcessor processor, string moduleId)
		{
			// Module同步占用
			DJWebServiceModule resultValue = null;
			if (m_modules.ContainsKey(moduleId))
			{
				DJWebServiceModule module = null;
				Hashtable sync = m_modules;
				lock (sync)
				{
					Stack<DJWebServiceModule> stack = m_modules[moduleId] as Stack<DJWebServiceModule>;
					if (stack.Count > 0)
					{
						module = stack.Pop();
						resultValue = module;
					}
					else
					{
						module = CreateModule(moduleId, 0, 0);
						module.PrepareResource(processor);
						resultValue = module;
					}
				}
			}
			return resultValue;
		}

		/// <summary>
		/// Instances whose ID is not a pool key are dropped. An instance created on demand joins
		/// the stack here, so the pool keeps its peak size.
		/// </summary>
		public void CheckInModule(DJWebServiceModule module)
		{
			if (m_modules.ContainsKey(module.ID))
			{
				Hashtable sync = m_modules;
				lock (sync)
				{
					Stack<DJWebServiceModule> stack = m_modules[module.ID] as Stack<DJWebServiceModule>;
					stack.Push(module);
				}
			}
		}

		public override DJWebServiceContentProcessor GetResource()
		{
			DJWebServiceContentProcessor processor = base.GetResource();
			//自己的processor 没数据 且  共享率 非空且 不等于自己
			if (processor == null && !string.IsNullOrEmpty(this.m_shareId) && m_shareId != this.ID)
			{
				//取得其他的processor
				DJWebServicePoolProcessor poolProcessor = Server.GetPoolProcessor(this.m_shareId);
				if (poolProcessor != null)
				{
					//取得processor
					processor = poolProcessor.CheckOutResource();
				}
			}
			return processor;
		}

		/// <summary>
		/// Returns 1 when the context received a module and 0 otherwise. With Single == 1, every
		/// request for a module shares instance key 0 and nothing is checked out or in.
		/// </summary>
		public override int PrepareResource(DJWebServiceContentProcessor processor, DJEventContent content)
		{
			DJTaskContent taskContent = content.Obj as DJTaskContent;
			DJWebServiceContext context = taskContent.Obj as DJWebServiceContext;
			context.Processor = processor;
			if (Single == 1)
			{
				if (m_moduleMonitors.ContainsKey(context.ModuleID))
				{
					var modulesMonitor = m_moduleMonitors[context.ModuleID];
					if (modulesMonitor.ContainsKey(0))
					{
						context.Module = modulesMonitor[0];
					}
				}
			}
			else
			{
				context.Module = CheckOutModule(processor, context.ModuleID);
			}
			return context.Module == null ? 0 : 1;
		}
	}
}

using System;
using DAQEngineComm;
using DAQEngineComm.Data;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools.Ribbon;

namespace XQEngineExcelAddIn
{
    /// <summary>
    /// The add-in as the spreadsheet loads it: the host creates it with its Application and
    /// factory, calls Startup, shows the ribbons from CreateRibbonObjects and calls Shutdown at the
    /// end. Init brings up the connection to the data engine; the forms call it when they open.
    /// </summary>
    public partial class ThisAddIn
    {
        private readonly object m_InitLock = new object();
        private bool m_bEngineConnected = false;

        public ThisAddIn(Microsoft.Office.Tools.Excel.ApplicationFactory factory, Application application)
        {
            Globals.Factory = factory;
            Globals.ThisAddIn = this;
            this.Application = application;
        }

        public Application Application { get; private set; }

        public void Startup()
        {
            GlobalData.ThisApp = this;

            // Field and frequency catalogs the forms and the ribbon read.
            QuoteFieldMgr.instance.Init();
            HistFieldMgr.instance.Init();
            FrequencyFieldMgr.instance.Init();
        }

        public RibbonBase[] CreateRibbonObjects()
        {
            return new RibbonBase[] { new RibbonControl() };
        }

        public void Shutdown()
        {
            DAQEngineCommMgr.instance.Fini();
            GlobalData.ThisApp = null;
        }

        /// <summary>
        /// Connects to the data engine once. Returns false, and logs it, while the engine is not
        /// running; a later call tries again.
        /// </summary>
        public bool Init(bool bIsBIG5)
        {
            lock (m_InitLock)
            {
                if (m_bEngineConnected)
                    return true;

                m_bEngineConnected = DAQEngineCommMgr.instance.Init(bIsBIG5);
                if (!m_bEngineConnected)
                {
                    GlobalData.LogError("DAQEngine is not running");
                }
                return m_bEngineConnected;
            }
        }
    }

    /// <summary>
    /// The add-in's globals: the loaded add-in and the host's factory the ribbon is built with.
    /// </summary>
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static Microsoft.Office.Tools.Excel.ApplicationFactory Factory { get; set; }
    }
}

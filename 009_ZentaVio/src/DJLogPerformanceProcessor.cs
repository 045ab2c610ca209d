/*
 * Samples Windows performance counters for the running process and writes their readings to a log
 * file as one XML line per idle cycle. InitializeTask registers counters in a dictionary keyed by
 * attribute name. It adds a fixed set of .NET CLR Memory counters first, when PerformanceClrMemory
 * is "1", and then any PerformanceCounters nodes from the configuration. IdleTask reads every
 * registered counter, scales and formats each reading, and writes a PERFORMANCE element. ExitTask
 * disposes the counters. PerformanceClrMemory must be set before InitializeTask runs for the CLR
 * set to be included.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Management;
using DJEncryption;

namespace ZentaVio
{
    /// <summary>
    /// Holds one registered counter together with the attribute name it is written under, an
    /// optional composite format string and a divisor. A Dev of 0 means the reading is written
    /// unscaled.
    /// </summary>
    [Obsolete("改.net6後，PerformanceCounter要改using System.Diagnostics.PerformanceCounter")]
    public class DJLogPerformanceInfo
    {
        public PerformanceCounter Counter;
        public string Name = string.Empty;
        public string Format = string.Empty;
        public int Dev = 0;
    }

    public class DJLogPerformanceProcessor : DJEventProcessor
    {
        /// <summary>
        /// Counters are keyed by attribute name. A later registration with the same name replaces
        /// an earlier one, so a configured counter can override a built-in CLR counter.
        /// </summary>
        private Dictionary<string, DJLogPerformanceInfo> m_performanceInfoDic = new Dictionary<string, DJLogPerformanceInfo>();
        private string m_performanceClrMemory = string.Empty;

        /// <summary>
        /// Only the value "1" enables the built-in CLR memory counters. Any other value, including
        /// empty, leaves them out.
        /// </summary>
        public string PerformanceClrMemory
        {
            get { return m_performanceClrMemory; }
            set { m_performanceClrMemory = value; }
        }

        public override int InitializeTask()
        {
            int ret = 1;
            // The process name fills the {%THIS%} placeholder in instance names, which selects
            // this process's counter instance.
            string processName = FenroDex.GetProcessName();

            if (m_performanceClrMemory == "1")
            {
                // Each row holds the attribute name, the counter name, the format and the divisor.
                // A divisor of 1048576 turns bytes into megabytes: 52428800 bytes gives 50,
                // written as "50" by {0:00}.
                string[][] array = {
                                new string[] { "MBytes_in_all_Heaps",                    "# Bytes in all Heaps",               "{0:00}", "1048576" },
                                new string[] { "GC_Handles",                             "# GC Handles",                       "" },
                                new string[] { "Gen_0_Collections",                      "# Gen 0 Collections",                "" },
                                new string[] { "Gen_1_Collections",                      "# Gen 1 Collections",                "", "" },
                                new string[] { "Gen_2_Collections",                      "# Gen 2 Collections"                  },
                                new string[] { "Induced_GC",                             "# Induced GC",                       "" },
                                new string[] { "of_Pinned_Objects",                      "# of Pinned Objects",                "" },
                                new string[] { "of_Sink_Blocks_in_use",                  "# of Sink Blocks in use",            "" },
                                new string[] { "Total_committed_MBytes",                 "# Total committed Bytes",            "{0:00}", "1048576" },
                                new string[] { "Total_reserved_MBytes",                  "# Total reserved Bytes" ,            "{0:00}", "1048576" },

                                new string[] { "Time_in_GC",                             "% Time in GC" ,                      "{0:000}", "" },

                                new string[] { "Allocated_MBytes_Second",                "Allocated Bytes/sec" ,               "{0:00}", "1048576" },
                                new string[] { "Finalization_Survivors",                 "Finalization Survivors",             "" },
                                new string[] { "Gen_0_heap_size_MBytes",                 "Gen 0 heap size",                    "{0:00}", "1048576" },
                                new string[] { "Gen_0_Promoted_MBytes_Sec",              "Gen 0 Promoted Bytes/Sec",           "{0:00}", "1048576" },
                                new string[] { "Gen_1_heap_size_MBytes",                 "Gen 1 heap size",                    "{0:00}", "1048576" },
                                new string[] { "Gen_1_Promoted_MBytes_Sec",              "Gen 1 Promoted Bytes/Sec",           "{0:00}", "1048576" },
                                new string[] { "Gen_2_heap_size_MBytes",                 "Gen 2 heap size",                    "{0:00}", "1048576" },
                                new string[] { "Large_Object_Heap_size_MBytes",          "Large Object Heap size",             "{0:00}", "1048576" },
                                new string[] { "Process_ID",                             "Process ID",                         "" },
                                new string[] { "Promoted_Finalization-Memory_from_Gen_0_MBytes", "Promoted Finalization-Memory from Gen 0", "{0:00}", "1048576" },
                                new string[] { "Promoted_Memory_from_Gen_0_MBytes",      "Promoted Memory from Gen 0",         "{0:00}", "1048576" },
                                new string[] { "Promoted_Memory_from_Gen_1_MBytes",      "Promoted Memory from Gen 1",         "{0:00}", "1048576" }
                };

                for (int i = 0; i < array.Length; i++)
                {
                    string[] settings = array[i];

                    // The length checks let short rows through. Rows with fewer than three entries
                    // get an empty format, and rows with fewer than four get divisor 0, so
                    // Gen_2_Collections is written raw.
                    string name = (settings.Length > 0) ? settings[0] : string.Empty;
                    string counter = (settings.Length > 1) ? settings[1] : string.Empty;
                    string format = (settings.Length > 2) ? settings[2] : string.Empty;
                    string dev = (settings.Length > 3) ? FenroDex.GetDataValue(settings[3], "0", 0) : "0";
                    int intDev = FenroDex.GetDataValueInt(dev, "0");

                    // All built-in counters use the .NET CLR Memory category, with this process as
                    // the instance.
                    string category = ".NET CLR Memory";
                    string instance = "{%THIS%}";
                    instance = instance.Replace("{%THIS%}", processName);

                    // A counter that cannot be created is logged and skipped, so the rest of the
                    // list still registers.
                    try
                    {
                        PerformanceCounter performanceCounter;
                        performanceCounter = new PerformanceCounter(category, counter, instance);

                        DJLogPerformanceInfo info = new DJLogPerformanceInfo();

                        info.Name = name;
                        info.Format = format;
                        info.Dev = intDev;
                        info.Counter = performanceCounter;

                        m_performanceInfoDic[name] = info;
                    }
                    catch (Exception ex)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.AppendFormat("DJLogPerformanceProcessor::InitializeTask() Error ({0})({1})({2})({3}({4})", name, counter, category, instance, ex.Message);
                        FenroDex.LogException(builder, ex, 10, null);
                    }
                }
            }

            if (Config.ConfNode != null)
            {
                // Each PerformanceCounters node supplies name, categoryName, counterName,
                // instanceName, format and dev. The instance may contain {%THIS%} to select the
                // current process.
                XmlNodeList nodeList = Config.ConfNode.SelectNodes("PerformanceCounters");

                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode node = nodeList[i];

                    string name     = FenroDex.GetDataValue(node, "name",          string.Empty, 0);
                    string category = FenroDex.GetDataValue(node, "categoryName",  string.Empty, 0);
                    string counter  = FenroDex.GetDataValue(node, "counterName",   string.Empty, 0);
                    string instance = FenroDex.GetDataValue(node, "instanceName",  string.Empty, 0);
                    instance = instance.Replace("{%THIS%}", processName);
                    string format   = FenroDex.GetDataValue(node, "format",    string.Empty, 0);
                    // A missing dev defaults to "0", so the reading is written without division.
                    string dev      = FenroDex.GetDataValue(node, "dev",       "0", 0);
                    int intDev      = FenroDex.GetDataValueInt(dev, "0");

                    try
                    { 
                        PerformanceCounter performanceCounter;
                        performanceCounter = new PerformanceCounter(category, counter, instance);

                        DJLogPerformanceInfo info = new DJLogPerformanceInfo();

                        info.Name = name;
                        info.Format = format;
                        info.Dev = intDev;
                        info.Counter = performanceCounter;

                        m_performanceInfoDic[name] = info;
                    }
                    catch (Exception ex)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.AppendFormat("DJLogPerformanceProcessor::InitializeTask() Error ({0})({1})({2})({3}({4})", name, counter, category, instance, ex.Message);
                        FenroDex.LogException(builder, ex, 10, null);
                    }
                }
            }

            // Base initialization runs however many counters registered, including none.
            ret = base.InitializeTask();
            return ret;
        }

        /// <summary>
        /// Disposes every registered counter. The dictionary entries themselves stay in place.
        /// </summary>
        public override int ExitTask()
        {
            foreach (KeyValuePair<string, DJLogPerformanceInfo> pair in m_performanceInfoDic)
            {
                pair.Value.Counter.Dispose();
            }

            return 0;
        }

        /// <summary>
        /// Writes one self-closing PERFORMANCE element with the current date and time and one
        /// attribute per counter, for example MBytes_in_all_Heaps='50'. The line is appended to the
        /// memory file under monitor\performance.
        /// </summary>
        public override int IdleTask()
        {
            // These locals hold the counter being processed so the catch block can report which
            // one failed. value keeps the raw reading before division.
            string name     = string.Empty;
            string dev      = string.Empty;
            string format   = string.Empty;
            float value     = 0;

            try
            { 
                StringBuilder builder = new StringBuilder();

                builder.AppendFormat("<PERFORMANCE date='{0}' time='{1}'  ", FenroDex.GetCurrentDate(0), FenroDex.GetCurrentTime(0));

                foreach (KeyValuePair<string, DJLogPerformanceInfo> pair in m_performanceInfoDic)
                {
                    DJLogPerformanceInfo info = pair.Value;

                    name = info.Name;
                    dev = info.Dev.ToString();
                    format = info.Format;

                    // NextValue returns the current sample. For rate and percentage counters, the
                    // first call after creation yields 0 because these counters need two samples.
                    float intValue = info.Counter.NextValue();
                    value = intValue;

                    // A Dev of 0 skips division, which avoids dividing by zero. Float division
                    // keeps fractions until the format rounds them.
                    if (info.Dev != 0)
                    {
                        intValue = intValue / info.Dev;
                    }

                    // Without a format, the float's default string is used, for example 12.5. With
                    // {0:000}, a reading of 7 becomes 007.
                    string text = string.IsNullOrEmpty(info.Format) ?  intValue.ToString() : string.Format(info.Format, intValue);
                    // The attribute name is the dictionary key, so names with spaces do not
                    // produce well-formed XML attributes.
                    builder.AppendFormat(" {0}='{1}'", pair.Key, text);
                }

                // Closes the element and ends the line with CRLF, so each cycle occupies one line
                // of the file.
                builder.AppendFormat("/>{0}", "\r\n");

                string file = "memory";
                string path = @"monitor\performance";
                FenroDex.LogToFile(builder, path, file, DJLogService.NOANY);
            }
            catch (Exception ex)
            {
                // Any failure drops the whole line for this cycle. The log names the last counter
                // touched, with its divisor, format and raw value.
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("DJLogPerformanceProcessor IdleTask Error ({0})({1})({2})({3})", name, dev, format, value);
                FenroDex.LogException(builder.ToString(), ex, 10, null);
            }

            // The base idle work still runs after a failed cycle.
            return base.IdleTask();
        }

        public override void ProcessEvent(DJEventHead head, System.Collections.Hashtable itemMap)
        {
            // Adds no event handling of its own and passes every event to the base class.
            base.ProcessEvent(head, itemMap);
        }

        /// <summary>
        /// Opens the element and lets the base class append its attributes inside the tag, then
        /// closes it. This processor adds no attributes of its own.
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJLogPerformanceProcessor ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</DJLogPerformanceProcessor>");
            return 1;
        }
    }
}

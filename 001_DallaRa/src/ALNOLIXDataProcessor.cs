/*
 * Stores text payloads as files under a "data" folder beside the log directory and reads them
 * back. Callers queue a save with SaveData, which wraps the object in a "SAVE" event sent through
 * the base agenda processor. ProcessEvent later routes SAVE and SAVES events to SaveDataToFile,
 * which writes only when the payload hash differs from the last one written to that path. Reads go
 * straight to disk through GetDataFromFile and GetDataFromFiles, or through GetData, which runs
 * the read inside the base class's GetObjectInofSafe. InitializeTask must run first because it
 * sets the data path; until then every save and read does nothing.
 */
namespace DallaRa
{
    using System;
    using System.Xml;
    using System.IO;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;
    using ZentaVio;

    public class ALNOLIXDataProcessor : DJEventAgendaProcessor, IDJObserver
    {
        public string ObserverName { get; set; }

        public ALNOLIXServer Server { get; set; }

        /// <summary>
        /// Accepts every event head, so every notification reaches Update.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }
        /// <summary>
        /// Forwards only the head, in a fresh content object; itemMap is not passed on.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = new DJEventContent();
            content.Head = head;
            this.SendMessage(content);
        }

        /// <summary>
        /// Registers this processor with the timer service once for each Times/Time node in the
        /// config. ret never changes from 1, so base.InitializeTask always runs and its result is
        /// returned.
        /// </summary>
        public override int InitializeTask()
        {
            int result = 0;
            int ret = 1;
            {
                XmlNode conf = null;
                XmlNodeList confList = null;

                confList = this.Config.ConfNode.SelectNodes("Times/Time");
                for (int i = 0; i < confList.Count; i++)
                {
                    conf = confList[i];
                    DJSingleton<DJTimerService>.Instance().AddTimeListen(conf, this);
                }

                var log = DJSingleton<DJLogService>.Instance();
                if (log.WriteProcessor != null && !string.IsNullOrEmpty(log.WriteProcessor.LogDir))
                {
                    // With LogDir "D:\logs", the data root becomes "D:\logs\data". If no log
                    // writer or directory exists, m_dataPath stays empty and file operations are
                    // skipped.
                    this.m_dataPath = string.Format("{0}\\{1}", log.WriteProcessor.LogDir, "data");
                }
            }
            if (ret == 1)
            {
                result = base.InitializeTask();
            }
            return result;
        }
        public override int ProcessEventBefore()
        {
            this.Measure.Start();
            return 1;
        }

        public override int ProcessEventAfter()
        {
            this.Measure.Stop();
            return 1;
        }
        /// <summary>
        /// Produces "&lt;ALNOLIXDataProcessor", then the attributes from GetOtherMonitorInfo and
        /// the base class, then " &gt;&lt;/ALNOLIXDataProcessor&gt;".
        /// </summary>
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<ALNOLIXDataProcessor ");
            this.GetOtherMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</ALNOLIXDataProcessor>");
            return 1;
        }
        /// <summary>
        /// Empty extension point that subclasses can override to add their own attributes.
        /// </summary>
        public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
        {
        }
        /// <summary>
        /// Any event name not listed here is ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            switch (head.EventName)
            {
                case "SAVE":
                    this.ProcessSAVE(head, itemMap);
                    break;
                case "SAVES":
                    this.ProcessSAVES(head, itemMap);
                    break;
                case "TIME":
                    this.ProcessTIME(head, itemMap);
                    break;
                case "GETOBJECTINFO":
                    base.ProcessGETOBJECTINFO(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Queues the write as a SAVE event instead of writing here; the file is written when
        /// ProcessSAVE handles the event.
        /// </summary>
        public void SaveData(ALNOLIXData data)
        {
            DJEventContent content = new DJEventContent();
            content.Head.EventName = "SAVE";
            content.Obj = data;
            this.SendMessage(content);
        }

        public void GetData(ALNOLIXData data)
        {
            this.GetObjectInofSafe((state) =>
            {
                this.GetDataFromFile(data);
            }, null);
        }

        /// <summary>
        /// Only logs the token carried in the head value.
        /// </summary>
        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            string str = head.Value;
            StringBuilder mesg = new StringBuilder();
            mesg.AppendFormat("ALNOLIXDataProcessor::ProcessTIME OK (Token:{0})", str);
            FenroDex.Log(mesg.ToString(), LogLevel.DEBUG, null);
        }

        private void ProcessSAVE(DJEventHead head, Hashtable itemMap)
        {
            // Rebuilds the content from the head and item map; Obj is expected to be the
            // ALNOLIXData that SaveData queued.
            var content = FenroDex.GetDJEventContent(head, itemMap);
            var data = content.Obj as ALNOLIXData;
            this.SaveDataToFile(data);
        }
        private void ProcessSAVES(DJEventHead head, Hashtable itemMap)
        {
            var content = FenroDex.GetDJEventContent(head, itemMap);
            // Each item in the list is saved independently, so one failure does not stop the rest.
            var list = content.Obj as List<ALNOLIXData>;
            foreach (var data in list)
            {
                this.SaveDataToFile(data);
            }
        }
        /// <summary>
        /// Returns 1 when written, 0 when the content is unchanged, and -1 when there is no data
        /// path, the path is outside the root, the directory can't be created, or the write throws.
        /// </summary>
        private int SaveDataToFile(ALNOLIXData data)
        {
            int ret = -1;
            if (!string.IsNullOrEmpty(this.m_dataPath))
            {
                var path = string.Format("{0}\\{1}", this.m_dataPath, data.GetFileFullName());
                var fi = new FileInfo(path);
                if (this.IsInDataPath(path) && FenroDex.CheckAndCreateDirectory(fi.DirectoryName) > 0)
                {
                    try
                    {
                        // Saving the same Data to the same path twice means the second call finds
                        // an equal hash and returns 0 without touching the disk.
                        var hash = data.Data.GetHashCode();
                        var checkHash = 0;
                        if (this.m_checks.ContainsKey(path))
                        {
                            checkHash = this.m_checks[path];
                        }
                        if (checkHash != hash)
                        {
                            File.WriteAllText(path, data.Data);
                            // The cache is updated only after the write succeeds, so a failed
                            // write is tried again on the next save.
                            this.m_checks[path] = hash;
                            StringBuilder mesg = new StringBuilder();
                            mesg.AppendFormat("ALNOLIXDataProcessor::SaveDataToFile OK (TDate:{0})(Aid:{1})(Name:{2})(Code:{3})",
                                data.Date, data.Account, path, hash);
                            FenroDex.Log(mesg.ToString(), LogLevel.DEBUG, "data");
                            ret = 1;
                        }
                        else
                        {
                            ret = 0;
                        }
                    }
                    catch (Exception ex)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("ALNOLIXDataProcessor::SaveDataToFile() Error ({0}){1}", path, ex.Message);
                        FenroDex.LogException(mesg, ex, LogLevel.DEBUG, null);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Last written hash for each full path, held in memory for the life of this instance.
        /// </summary>
        private Dictionary<string, int> m_checks = new Dictionary<string, int>();

        private bool IsInDataPath(string path)
        {
            try
            {
                // The trailing separator stops a sibling folder from matching. Root
                // "C:\logs\data\" does not prefix "C:\logs\data2\x", though "C:\logs\data" would.
                // GetFullPath resolves ".." segments, so a file name that climbs out of the root
                // is refused.
                var root = Path.GetFullPath(this.m_dataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var full = Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath can't handle count as outside the root.
                return false;
            }
        }

        /// <summary>
        /// Fills data.Data in place. The object is left unchanged when the file is missing, the
        /// path is refused, or the read fails.
        /// </summary>
        public void GetDataFromFile(ALNOLIXData data)
        {
            if (!string.IsNullOrEmpty(this.m_dataPath))
            {
                var path = string.Format("{0}\\{1}", this.m_dataPath, data.GetFileFullName());
                if (this.IsInDataPath(path) && File.Exists(path))
                {
                    try
                    {
                        data.Data = File.ReadAllText(path);
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("ALNOLIXDataProcessor::GetDataFromFile OK (Name:{0})", path);
                        FenroDex.Log(mesg.ToString(), LogLevel.DEBUG, "data");
                    }
                    catch (Exception ex)
                    {
                        StringBuilder mesg = new StringBuilder();
                        mesg.AppendFormat("ALNOLIXDataProcessor::GetDataFromFile() Error ({0}){1}", path, ex.Message);
                        FenroDex.LogException(mesg, ex, LogLevel.DEBUG, null);
                    }
                }
            }
        }
        /// <summary>
        /// Returns one clone per file directly inside the folder from GetFilePath. Subfolders are
        /// not searched, and the list is empty when no path or folder exists.
        /// </summary>
        public List<ALNOLIXData> GetDataFromFiles(ALNOLIXData data)
        {
            List<ALNOLIXData> result = new List<ALNOLIXData>();
            if (!string.IsNullOrEmpty(this.m_dataPath))
            {
                var path = string.Format("{0}\\{1}", this.m_dataPath, data.GetFilePath());
                if (this.IsInDataPath(path) && Directory.Exists(path))
                {
                    var files = Directory.GetFiles(path);
                    foreach (var filePath in files)
                    {
                        try
                        {
                            var fi = new FileInfo(filePath);
                            var ndata = data.Clone();
                            // Account takes the file name including any extension.
                            ndata.Account = fi.Name;
                            ndata.Data = File.ReadAllText(filePath);
                            result.Add(ndata);
                            StringBuilder mesg = new StringBuilder();
                            mesg.AppendFormat("ALNOLIXDataProcessor::GetDataFromFiles OK (Name:{0})", filePath);
                            FenroDex.Log(mesg.ToString(), LogLevel.DEBUG, "data");
                        }
                        catch (Exception ex)
                        {
                            // A file that fails to read is logged and left out of the result.
                            StringBuilder mesg = new StringBuilder();
                            mesg.AppendFormat("ALNOLIXDataProcessor::GetDataFromFiles() Error ({0}){1}", filePath, ex.Message);
                            FenroDex.LogException(mesg, ex, LogLevel.DEBUG, null);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Stays empty until InitializeTask finds a log directory.
        /// </summary>
        private string m_dataPath = string.Empty;

    }
}

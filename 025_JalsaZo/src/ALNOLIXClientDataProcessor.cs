/*
 * Stores and loads text records as files under a data folder beside the log directory.
 * InitializeTask sets that folder and subscribes the processor to the configured timers. SaveData
 * and the SAVE and SAVES events send writes through SaveDataToFile, while GetData, GetDataFromFile
 * and GetDataFromFiles read records back. Each file's path is built from the record's keys, and
 * IsInDataPath checks every read and write so that the resolved path stays inside the data folder.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Collections;
using System.IO;
using ZentaVio;
using ZentaVio.WebService;

namespace JalsaZo
{
    public class ALNOLIXClientDataProcessor : DJEventAgendaProcessor, IDJObserver
    {
        /// <summary>
        /// Root folder for record files, "&lt;LogDir&gt;\data". It stays empty when the log service
        /// has no writer or no log directory, and then every file method below does nothing.
        /// </summary>
        string m_dataPath = string.Empty;
        public string ObserverName
        {
            get;
            set;
        }
        public ALNOLIXClientServer Server
        {
            get;
            set;
        }
        public ALNOLIXClientDataProcessor()
        {
        }
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }
        /// <summary>
        /// Wraps the notification head in a new event content with no object and dispatches it
        /// through SendMessage instead of handling it inline.
        /// </summary>
        public void Update(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = default(DJEventContent);
            content.Head = head;
            SendMessage(content);
        }
        public override int InitializeTask()
        {
            int ret = 0;
            int errCode = EventResult.Success;

            XmlNode timerNode = null;

            XmlNode confNode = Config.ConfNode;
            // Each Times/Time node in the config registers this processor as an observer with the
            // shared timer service. With no nodes, no timers are registered.
            XmlNodeList nodeList = confNode.SelectNodes("Times/Time");
            for (int index = 0; index < nodeList.Count; index++)
            {
                timerNode = nodeList[index];
                DJTimerService timeService = DJSingleton<DJTimerService>.Instance();
                timeService.AddTimeListen(timerNode, this as IDJObserver);
            }
            DJLogService logService = DJSingleton<DJLogService>.Instance();
            // The data folder is set only when a log writer with a non-empty LogDir exists, e.g.
            // LogDir "C:\logs" gives "C:\logs\data".
            if (logService.WriteProcessor != null && !string.IsNullOrEmpty(logService.WriteProcessor.LogDir))
            {
                m_dataPath = string.Format("{0}\\{1}", logService.WriteProcessor.LogDir, "data");
            }
            // Base initialisation runs only when errCode is positive; otherwise the method returns
            // 0.
            if (errCode > 0)
            {
                ret = base.InitializeTask();
            }
            return ret;
        }

        /// <summary>
        /// These before and after hooks start and stop the TaskTotal measurement around each event.
        /// </summary>
        public override int ProcessEventBefore()
        {
            Measure.Start(Performance.TaskTotal);
            return EventResult.Success;
        }
        public override int ProcessEventAfter()
        {
            Measure.Stop(Performance.TaskTotal);
            return EventResult.Success;
        }
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // GetOtherMonitorInfo and the base write their text inside the opening tag, before "
            // >", so an override must append attribute text only. The element closes empty.
            mesg.AppendFormat("<ALNOLIXClientDataProcessor ");
            GetOtherMonitorInfo(mesg, type);
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" >");
            mesg.AppendFormat("</ALNOLIXClientDataProcessor>");
            return EventResult.Success;
        }
        public virtual void GetOtherMonitorInfo(StringBuilder mesg, int type)
        {
        }
        /// <summary>
        /// Event names other than SAVE, SAVES, TIME and GETOBJECTINFO are ignored.
        /// </summary>
        public override void ProcessEvent(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;
            switch (eventName)
            {
                case EventName.SAVE:
                    ProcessSAVE(head, itemMap);
                    break;
                case EventName.SAVES:
                    ProcessSAVES(head, itemMap);
                    break;
                case EventName.TIME:
                    ProcessTIME(head, itemMap);
                    break;
                case EventName.GETOBJECTINFO:
                    base.ProcessGETOBJECTINFO(head, itemMap);
                    break;
            }
        }

        /// <summary>
        /// No file is written here. The record is sent as a SAVE event, and ProcessSAVE writes the
        /// file when that event is processed.
        /// </summary>
        public void SaveData(ALNOLIXClientData data)
        {
            DJEventContent content = default(DJEventContent);
            content.Head.EventName = EventName.SAVE;
            content.Obj = data;
            SendMessage(content);
        }

        /// <summary>
        /// Reads through GetObjectInofSafe, with GetDataFromFile in the callback. The result comes
        /// back by overwriting the passed record's Data, not as a return value.
        /// </summary>
        public void GetData(ALNOLIXClientData data)
        {
            GetObjectInofSafe(new DJEventProcessorCallback((object state) =>
            {
                GetDataFromFile(data);
            }), null);
        }

        public override void ProcessTIME(DJEventHead head, Hashtable itemMap)
        {
            int defaultTimerID = head.Kind;
            string defaultTimerName = head.Mesg;
            string defaultToken = head.Value;

            // The token is split on '_' with the time first and the account second, e.g. "0800_A7"
            // gives "0800" and "A7". A missing part becomes an empty string. Only a debug log
            // follows.
            string[] valueArr = FenroDex.GetStringSplitArray(defaultToken, '_');
            string timeString = valueArr.Length > 0 ? valueArr[0] : string.Empty;
            string accountID = valueArr.Length > 1 ? valueArr[1] : string.Empty;
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientDataProcessor::ProcessTIME OK (Token:{0})", defaultToken);
            FenroDex.Log(sb.ToString(), LogLevel.Debug);
        }

        void ProcessSAVE(DJEventHead head, Hashtable itemMap)
        {
            // The record is recovered from the event content, and the OK log is written whatever
            // SaveDataToFile returns.
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            ALNOLIXClientData data = content.Obj as ALNOLIXClientData;
            SaveDataToFile(data);
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientDataProcessor::ProcessSAVE OK ");
            FenroDex.Log(sb.ToString(), LogLevel.Debug);
        }
        void ProcessSAVES(DJEventHead head, Hashtable itemMap)
        {
            DJEventContent content = FenroDex.GetDJEventContent(head, itemMap);
            List<ALNOLIXClientData> dataList = content.Obj as List<ALNOLIXClientData>;
            // Records are written in list order. A failure is logged inside SaveDataToFile and the
            // loop goes on to the next record.
            foreach (ALNOLIXClientData data in dataList)
            {
                SaveDataToFile(data);
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("ALNOLIXClientDataProcessor::ProcessSAVES OK ");
            FenroDex.Log(sb.ToString(), LogLevel.Debug);
        }
        /// <summary>
        /// Returns EventResult.Success after a write. It returns 0 when the data folder is unset,
        /// the path leaves the folder, directory creation does not report a positive result, or the
        /// write throws.
        /// </summary>
        int SaveDataToFile(ALNOLIXClientData data)
        {
            int ret = 0;
            if (!string.IsNullOrEmpty(m_dataPath))
            {
                // With m_dataPath "C:\logs\data" and keys "a", "", "t", "x", the target is
                // "C:\logs\data\a\t\x".
                string fileName = string.Format("{0}\\{1}", m_dataPath, data.GetFileFullName());
                FileInfo info = new FileInfo(fileName);
                // The containment check runs before directory creation, so a key such as "..\.."
                // cannot create folders outside the data folder.
                if (IsInDataPath(fileName) && FenroDex.CheckAndCreateDirectory(info.DirectoryName) > 0)
                {
                    try
                    {
                        // An existing file is overwritten with the record's Data.
                        File.WriteAllText(fileName, data.Data);
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("ALNOLIXClientDataProcessor::SaveDataToFile OK (Name:{0})", fileName);
                        FenroDex.Log(sb.ToString(), LogLevel.Debug, "data");
                        ret = EventResult.Success;
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("ALNOLIXClientDataProcessor::SaveDataToFile() Error ({0}){1}", fileName, ex.Message);
                        FenroDex.LogException(sb, ex);
                    }
                }
            }
            return ret;
        }
        
        /// <summary>
        /// data.Data keeps its current value when the folder is unset, the path leaves the folder
        /// or the file is missing. A read error is logged and also leaves it unchanged.
        /// </summary>
        public void GetDataFromFile(ALNOLIXClientData data)
        {
            if (!string.IsNullOrEmpty(m_dataPath))
            {
                string fileName = string.Format("{0}\\{1}", m_dataPath, data.GetFileFullName());
                if (IsInDataPath(fileName) && File.Exists(fileName))
                {
                    try
                    {
                        data.Data = File.ReadAllText(fileName);
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("ALNOLIXClientDataProcessor::GetDataFromFile OK (Name:{0})", fileName);
                        FenroDex.Log(sb.ToString(), LogLevel.Debug, "data");
                    }
                    catch (Exception ex)
                    {
                        StringBuilder sb = new StringBuilder();
                        sb.AppendFormat("ALNOLIXClientDataProcessor::GetDataFromFile() Error ({0}){1}", fileName, ex.Message);
                        FenroDex.LogException(sb, ex);
                    }
                }
            }
        }
        private bool IsInDataPath(string path)
        {
            try
            {
                // The base gets exactly one trailing separator, so a sibling such as
                // "C:\logs\data2" does not match "C:\logs\data". The comparison ignores case.
                string basePath = Path.GetFullPath(m_dataPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                string fullPath = Path.GetFullPath(path);
                return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Any path that GetFullPath rejects counts as outside the folder.
                return false;
            }
        }
        /// <summary>
        /// Lists only the files directly inside the record's folder, not its subfolders. Each file
        /// becomes a clone of the query record, with Account set to the file name and Data set to
        /// its content.
        /// </summary>
        public List<ALNOLIXClientData> GetDataFromFiles(ALNOLIXClientData data)
        {
            List<ALNOLIXClientData> dataList = new List<ALNOLIXClientData>();
            if (!string.IsNullOrEmpty(m_dataPath))
            {
                string fileName = string.Format("{0}\\{1}", m_dataPath, data.GetFilePath());
                if (IsInDataPath(fileName) && Directory.Exists(fileName))
                {
                    string[] fileArr = Directory.GetFiles(fileName);
                    foreach (string fileString in fileArr)
                    {
                        try
                        {
                            FileInfo fileInfo = new FileInfo(fileString);
                            ALNOLIXClientData fileData = data.Clone();
                            fileData.Account = fileInfo.Name;
                            fileData.Data = File.ReadAllText(fileString);
                            dataList.Add(fileData);
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("ALNOLIXClientDataProcessor::GetDataFromFiles OK (Name:{0})", fileString);
                            FenroDex.Log(sb.ToString(), LogLevel.Debug, "data");
                        }
                        catch (Exception ex)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("ALNOLIXClientDataProcessor::GetDataFromFiles() Error ({0}){1}", fileString, ex.Message);
                            FenroDex.LogException(sb, ex);
                        }
                    }
                }
            }
            // An unset folder or a missing directory gives an empty list, not null.
            return dataList;
        }
    }
}

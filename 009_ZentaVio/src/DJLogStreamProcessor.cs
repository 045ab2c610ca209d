/*
 * Writes log records to files as a batch-mode task. Each LOG event names a target path. With the
 * WRITESINGLEFILE flag the file is recreated, written and closed at once; otherwise an append
 * stream is opened once and kept in m_logFiles for later records. Records pass through the shared
 * buffer stream, may be encrypted per buffer segment, and are written; streams with unflushed
 * writes are flushed after each batch and on idle. A new calendar day, a CLEAN event or disposal
 * closes the kept streams, and a write failure logs the error to a side file and switches the task
 * off.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using DJEncryption;

namespace ZentaVio
{
	public class DJLogStreamProcessor : DJEventBasicTask
    {
		/// <summary>
		/// Scratch buffer shared by all writes; it is cleaned after each record is written.
		/// </summary>
		private DJBufferStream m_bufferStream;
        /// <summary>
        /// Open append streams keyed by the upper-cased path, so case variants of one path share a
        /// stream.
        /// </summary>
        private Dictionary<string, DJLogStream> m_logFiles = new Dictionary<string, DJLogStream>();
        /// <summary>
        /// Reused message builder; each user clears it before appending.
        /// </summary>
        private StringBuilder m_logMesg = new StringBuilder();
        private int m_logBatchLength ;
        private int m_id;
        /// <summary>
        /// Last seen day as a yyyyMMdd integer; its start value of 0 makes the first idle pass
        /// count as a new day.
        /// </summary>
        private int m_currDate;

        private string m_logDir;
        private string m_subDir;
        /// <summary>
        /// Flush policy. At 0 or less, count-driven and idle flushing are off; at 1, CheckFlush
        /// flushes after every write; larger values are a threshold on writes since the last flush.
        /// </summary>
        private int m_dirtyCount;
        private int m_flushSleep;

        private string m_processName = string.Empty;
        private string m_processPID = string.Empty;
        private string m_encryptType = "";
        /// <summary>
        /// A value of 1 selects the retrying openers, which fall back to a per-process file name;
        /// any other value opens the file directly.
        /// </summary>
        private int m_createFileStreamType = 0;

        public string ProcessName
        {
            get { return m_processName; }
            set { m_processName = value; }
        }

        public string ProcessPID
        {
            get { return m_processPID; }
            set { m_processPID = value; }
        }

        public int LogBatchLength
        {
            get { return m_logBatchLength; }
            set { m_logBatchLength = value; }
        }

        public int Id
        {
            get { return m_id; }
            set { m_id = value; }
        }

        public string LogDir
        {
            get { return m_logDir; }
            set { m_logDir = value; }
        }

        public string SubDir
        {
            get { return m_subDir; }
            set { m_subDir = value; }
        }


        public int DirtyCount
        {
            get { return m_dirtyCount; }
            set { m_dirtyCount = value; }
        }

        public int FlushSleep 
        {
            get { return m_flushSleep; }
            set { m_flushSleep = value; }
        }

        public DJBufferStream BufferStream
        {
            get { return m_bufferStream; }
            set { m_bufferStream = value; }
        }

        public int CreateFileStreamType
        {
            get { return m_createFileStreamType; }
            set { m_createFileStreamType = value; }
        }

        public DJLogProcessor LogProcessor
        {
            get;
            set;
        }

        /// <summary>
        /// Uses batch mode with LogBatchLength as the batch size and reads the default encryption
        /// type from the encrypt setting of the config node.
        /// </summary>
        public override int InitializeTask()
        {
            this.TaskMode = ((int)DJEventBasicTask.TaskModeType.MT_BATCH);
            this.BatchLength = m_logBatchLength;

            m_encryptType = FenroDex.GetDataValue(this.Config.ConfNode, "encrypt", m_encryptType, 0);
            return base.InitializeTask();
        }

        public override int IdleTask()
        {
            DateTime now = FenroDex.GetNow();
            m_logMesg.Remove(0, m_logMesg.Length);
            // Builds the day as the year plus a two-digit month and day, e.g. year Y, month 3, day
            // 7 gives Y0307. The integer parse accepts the trailing space, and because the digits
            // run year, month, day, a later day compares greater.
            m_logMesg.AppendFormat("{0}{1:00}{2:00} ", now.Year.ToString(), now.Month, now.Day);

            int date = Convert.ToInt32(m_logMesg.ToString());
            // On a new day each kept stream is closed, so later records reopen their files; on the
            // same day pending writes are only flushed.
            if( date > m_currDate )
            {
                m_currDate = date;
                this.CloseAllFileStream(1);
            }
            else
            {
                this.FlushAllLogStream();
            }

            return base.IdleTask();
        }

        public override void DisposeManaged()
        {
            this.CloseAllFileStream(1);
            base.DisposeManaged();
        }

        /// <summary>
        /// Handles the single content held by the base task, then flushes; errors are logged and
        /// swallowed, and the count is 1 either way.
        /// </summary>
        public override int ServiceTask()
        {
            int count = 1;

            try
            {
                this.ProcessEventContent(m_content);
                this.FlushAllLogStream();
            }
            catch (Exception exception)
            {
                StringBuilder logMesg = new StringBuilder();
                logMesg.Append("ServiceTask Error");
                FenroDex.LogException(logMesg.ToString(), exception);
            }

            return count;
        }

        /// <summary>
        /// Processes the whole queued batch and flushes once at the end. An exception stops the
        /// remaining items and that flush, and it is logged rather than rethrown.
        /// </summary>
        public override void ServiceTasks(int count, Queue<object> contents)
        {
            try
            {
                foreach (var item in contents)
                {
                    DJEventContent content = (DJEventContent)item;
                    this.ProcessEventContent(content);
                }

                this.FlushAllLogStream();
            }
            catch (Exception exception)
            {
                StringBuilder logMesg = new StringBuilder();
                logMesg.Append("ServiceTasks Error");
                FenroDex.LogException(logMesg.ToString(), exception);
            }
        }

        private void ProcessEventContent(DJEventContent content)
        {
            switch (content.Head.EventName)
            {
                case "BATCH":
                    this.ProcessBATCH(content.Obj);
                    break;
                case "LOG":
                    this.ProcessLOG(content);
                    break;
                case "CLEAN":
                    this.ProcessCLEAN(content);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A BATCH content carries an object array of nested contents, which are dispatched
        /// recursively, so a nested BATCH is unpacked as well.
        /// </summary>
        private void ProcessBATCH(Object obj)
        {
            Object[] contents = obj as Object[];
            foreach (Object item in contents)
            {
                DJEventContent content = (DJEventContent)item;
                this.ProcessEventContent(content);
            }
        }

        /// <summary>
        /// Head.Value is the full target path and Head.Type holds the write flags; nothing is
        /// written while m_logDir is null.
        /// </summary>
        private void ProcessLOG(DJEventContent content)
        {
            DJLogInfo logInfo = content.Obj as DJLogInfo;
            string fileName = content.Head.Value;
            int fileType = content.Head.Type;

            if (m_logDir != null)
            {
                try
                {
                    FileInfo dirInfo = new FileInfo(fileName);
                    string logDir = dirInfo.DirectoryName;

                    FileStream fileStream = null;
                    if ((fileType & DJLogService.WRITESINGLEFILE) > 0)
                    {
                        //only full name match,will be write into a single log file
                        this.CreateDirectory(logDir.ToString());

                        // FileMode.Create truncates an existing file, so a single-file log holds
                        // only the latest record.
                        if (m_createFileStreamType == 1)
                        {
                            fileStream = this.CreateFileStream(fileName);
                        }
                        else
                        {
                            fileStream = System.IO.File.Open(
                                fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                        }
                        this.WriteToFile(m_bufferStream, fileStream, logInfo);
                        m_bufferStream.Clean();

                        // This stream is flushed and closed right away and is not kept in
                        // m_logFiles.
                        fileStream.Flush();
                        fileStream.Close();
                    }
                    else
                    {
                        DJLogStream logStream = null;

                        // Upper-casing the key makes stream lookups ignore case.
                        String fileNameUpper = fileName.ToUpper();
                        if (!m_logFiles.ContainsKey(fileNameUpper))
                        {
                            this.CreateDirectory(logDir.ToString());
                            logStream = new DJLogStream();
                            logStream.Target = fileName;

                            if (m_createFileStreamType == 1)
                            {
                                fileStream = this.CreateFileStreamAppend(fileName);
                            }
                            else
                            {
                                fileStream = System.IO.File.Open(fileName,
                                    FileMode.Append, FileAccess.Write, FileShare.Read);
                            }

                            // The retrying opener can return null; then nothing is stored and the
                            // lookup below finds no stream.
                            if (fileStream != null)
                            {
                                logStream.Stream = fileStream;
                                m_logFiles[fileNameUpper] = logStream;
                            }
                        }

                        fileStream = null;
                        if (m_logFiles.ContainsKey(fileNameUpper))
                        {
                            logStream = m_logFiles[fileNameUpper];
                            // CurrentCount tracks writes since the last flush, which
                            // IdleCheckFlush and CheckFlush read.
                            logStream.CurrentCount++;
                            fileStream = logStream.Stream;
                        }

                        this.WriteToFile(m_bufferStream, fileStream, logInfo);
                        m_bufferStream.Clean();
                    }
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Error path: builds a message naming the failing path and exception,
                        // writes it to an exception log, and also passes it to the service log.
                        m_logMesg.Remove(0, m_logMesg.Length);
                        m_logMesg.AppendFormat(
                            "DJLogStreamProcessor::ProcessLOG() Error ({0}){1}",
                            fileName, "\r\n");
                        m_logMesg.Append(FenroDex.FormatException(ex));

                        DJLogInfo newLogInfo = new DJLogInfo();
                        // Library-mode records keep their mode and encryption type and go to
                        // <path>_exception. Other records go under category error to
                        // <category>_<log>_exception, with the DATE, TIME, ADDRESS and WRITEFILE
                        // flags.
                        if (logInfo.Mode == DJLogService.DJLIBRARYMODE)
                        {
                            newLogInfo.Mode = logInfo.Mode;
                            newLogInfo.Mesg = m_logMesg.ToString();
                            newLogInfo.Type = 0;
                            newLogInfo.Level = 10;
                            newLogInfo.Cate = string.Empty;
                            newLogInfo.Log = string.Format("{0}_exception", fileName);
                            newLogInfo.EncryptType = logInfo.EncryptType;
                        }
                        else
                        {
                            newLogInfo.Mode = 0;
                            newLogInfo.Mesg = m_logMesg.ToString();
                            newLogInfo.Type = DJLogService.DATE | DJLogService.TIME | DJLogService.ADDRESS | DJLogService.WRITEFILE;
                            newLogInfo.Level = 10;
                            newLogInfo.Cate = "error";
                            newLogInfo.Log = string.Format("{0}_{1}_exception", logInfo.Cate, logInfo.Log);
                        }

                        DJEventContent newLogContent = new DJEventContent();
                        newLogContent.Head.Mesg = newLogInfo.Cate;
                        newLogContent.Head.Value = newLogInfo.Log;
                        newLogContent.Head.Type = newLogInfo.Type;
                        newLogContent.Obj = newLogInfo;
                        // The log processor turns the record into a content whose Head.Value is
                        // the target path for the exception log.
                        DJEventContent exContent = this.LogProcessor.GetLogContent(newLogContent);

                        string newFileName = exContent.Head.Value;

                        DJLogService logService = DJSingleton<DJLogService>.Instance();
                        logService.GeneralLogInfo(newLogInfo, DJLogService.SERVICELOGNAME, 0);

                        FileInfo dirInfo = new FileInfo(newFileName);
                        string newDir = dirInfo.DirectoryName;

                        FileStream fileStream = null;
                        this.CreateDirectory(newDir.ToString());
                        // Opened directly, not through the retrying helpers, and not kept; it is
                        // closed after this one write.
                        fileStream = System.IO.File.Open(newFileName,
                            FileMode.Append, FileAccess.Write, FileShare.Read);

                        this.WriteToFile(m_bufferStream, fileStream, newLogInfo);
                        m_bufferStream.Clean();

                        fileStream.Flush();
                        fileStream.Close();
                    }
                    catch (Exception)
                    {
                    }

                    // Whether or not the error could be written, the kept streams are closed
                    // without logging close errors, and the task is switched off.
                    this.CloseAllFileStream(DJLogService.NO);
                    this.Status = ((int)DJEventCategory.SVS_OFF);
                }
            }
        }

        private void ProcessCLEAN(DJEventContent content)
        {
            // The count is taken before closing, because closing empties the dictionary.
            int count = m_logFiles.Count;
            this.CloseAllFileStream(DJLogService.YES);

            m_logMesg.Remove(0, m_logMesg.Length);
            m_logMesg.AppendFormat("DJLogStreamProcessor::ProcessCLEAN({0}) OK ", count);
            FenroDex.Log(m_logMesg);
        }

        /// <summary>
        /// An error while flushing is logged and ends this flush pass for the remaining streams.
        /// </summary>
        private void FlushAllLogStream()
        {
            try
            {
                foreach (KeyValuePair<String, DJLogStream> item in m_logFiles)
                {
                    this.IdleCheckFlush(item.Value);
                }
            }
            catch (Exception exception)
            {
                m_logMesg.Remove(0, m_logMesg.Length);
                m_logMesg.AppendFormat("DJLogStreamProcessor::FlushAllLogStream() Error {0}", exception.Message);
                FenroDex.LogException(m_logMesg, exception);
            }
        }

        //必须保证不能出现Count!= 0的情况
        private void CloseAllFileStream(int logException)
        {
            try
            {
                foreach (KeyValuePair<String, DJLogStream> item in m_logFiles)
                {
                    this.IdleCheckFlush(item.Value);
                    item.Value.Stream.Close();
                }
            }
            catch (Exception exception)
            {
                // logException is compared with DJLogService.YES; the error path passes NO so that
                // a failing close adds no further log.
                if (logException == DJLogService.YES)
                {
                    m_logMesg.Remove(0, m_logMesg.Length);
                    m_logMesg.AppendFormat("DJLogStreamProcessor::CloseAllFileStream() Error {0}", exception.Message);
                    FenroDex.LogException(m_logMesg, exception);
                }
            }
            
            // Clear runs outside the try, so the dictionary ends empty even if a flush or close
            // throws partway through.
            m_logFiles.Clear();
        }

        /// <summary>
        /// Creates or truncates the file, trying up to 20 times 100 ms apart. A last try follows
        /// outside the loop so that its exception reaches the handler below: 21 attempts and about
        /// two seconds of waiting in all.
        /// </summary>
        private FileStream CreateFileStream(string fileFullName)
        {
            FileStream fileStream = null;
            try
            {
                int retry = 20;
                int sleepS = 100;
                while (retry > 0)
                {
                    try
                    {
                        fileStream = System.IO.File.Open(fileFullName,
                            FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                        break;
                    }
                    catch (Exception)
                    {
                        retry--;
                        System.Threading.Thread.Sleep(sleepS);
                    }
                }

                if (fileStream == null)
                {
                    fileStream = System.IO.File.Open(fileFullName,
                        FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                }
            }
            catch (IOException ioEx)
            {
                // The low 16 bits of the HRESULT are the Win32 code, and 32 and 33 are the sharing
                // and lock violations: another process holds the file. In that case a per-process
                // name such as app.log.<name>_<pid> is opened instead. Other IO errors leave the
                // result null, and non-IO exceptions from the last try reach the caller.
                int ioExErrorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ioEx) & 0xffff;
                if (ioExErrorCode == 32 || ioExErrorCode == 33)
                {
                    try
                    {
                        fileFullName = String.Format("{0}.{1}_{2}", fileFullName, m_processName, m_processPID);
                        fileStream = System.IO.File.Open(fileFullName,
                            FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return fileStream;
        }

        /// <summary>
        /// Same retries and fallback name as CreateFileStream, but the file is opened for
        /// appending, so existing content is kept.
        /// </summary>
        private FileStream CreateFileStreamAppend(string fileFullName)
        {
            FileStream fileStream = null;
            try
            {
                int retry = 20;
                int sleepS = 100;
                while (retry > 0)
                {
                    try
                    {
                        fileStream = System.IO.File.Open(fileFullName,
                            FileMode.Append, FileAccess.Write, FileShare.Read);
                        break;
                    }
                    catch (Exception)
                    {
                        retry--;
                        System.Threading.Thread.Sleep(sleepS);
                    }
                }

                if (fileStream == null)
                {
                    fileStream = System.IO.File.Open(fileFullName,
                        FileMode.Append, FileAccess.Write, FileShare.Read);
                }
            }
            catch (IOException ioEx)
            {
                int ioExErrorCode = System.Runtime.InteropServices.Marshal.GetHRForException(ioEx) & 0xffff;
                if (ioExErrorCode == 32 || ioExErrorCode == 33)
                {
                    try
                    {
                        fileFullName = String.Format("{0}.{1}_{2}", fileFullName, m_processName, m_processPID);
                        fileStream = System.IO.File.Open(fileFullName,
                            FileMode.Append, FileAccess.Write, FileShare.Read);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return fileStream;
        }

        /// <summary>
        /// Returns 1 when the directory exists or was created, and -1 for a null path or a failure,
        /// which is logged rather than thrown.
        /// </summary>
        private int CreateDirectory(string directory)
        {
            int status = -1;
            if (directory != null)
            {
                try
                {
                    if (!System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }
                    status = 1;
                }
                catch (Exception exception)
                {
                    m_logMesg.Remove(0, m_logMesg.Length);
                    m_logMesg.AppendFormat("DJLogStreamProcessor::CreateDirectory() Error {0}", exception.Message);
                    FenroDex.LogException(m_logMesg, exception);
                }
            }

            return status;
        }

        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJLogStreamProcessor ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat(" />");
            return 1;
        }

        /// <summary>
        /// Writes the prefix, message, raw data and suffix into the buffer in that order, skipping
        /// empty or null parts, then hands the buffered segments to the file.
        /// </summary>
        private void WriteToFile(DJBufferStream bufferStream, FileStream fileStream, DJLogInfo logInfo)
        {
            string temp = string.Empty;
            temp = logInfo.Prefix;
            if (!string.IsNullOrEmpty(temp))
            {
                // When MAXLOGSIZE is positive, each string is cut to that many characters; e.g.
                // with a limit of 4096, a 5000-character message keeps its first 4096. A limit of
                // 0 or less means no cut.
                if (DJLogService.MAXLOGSIZE > 0)
                {
                    if (temp.Length >= DJLogService.MAXLOGSIZE)
                    {
                        temp = temp.Substring(0, DJLogService.MAXLOGSIZE);
                    }
                }
                bufferStream.Write(DJConstant.ENCODING, temp);
            }

            temp = logInfo.Mesg;
            if (!string.IsNullOrEmpty(temp))
            {
                if (DJLogService.MAXLOGSIZE > 0)
                {
                    if (temp.Length >= DJLogService.MAXLOGSIZE)
                    {
                        temp = temp.Substring(0, DJLogService.MAXLOGSIZE);
                    }
                }
                bufferStream.Write(DJConstant.ENCODING, temp);
            }

            if (logInfo.Data != null)
            {
                // Data is capped the same way, but in bytes.
                int len = logInfo.Data.Length;
                if (DJLogService.MAXLOGSIZE > 0)
                {
                    if (len >= DJLogService.MAXLOGSIZE)
                    {
                        len = DJLogService.MAXLOGSIZE;
                    }
                }
                bufferStream.Write(logInfo.Data, 0, len);
            }

            temp = logInfo.Suffix;
            if (!string.IsNullOrEmpty(temp))
            {
                if (DJLogService.MAXLOGSIZE > 0)
                {
                    if (temp.Length >= DJLogService.MAXLOGSIZE)
                    {
                        temp = temp.Substring(0, DJLogService.MAXLOGSIZE);
                    }
                }
                bufferStream.Write(DJConstant.ENCODING, temp);
            }

            
            // Called once per buffered segment. An EncryptType of "-1" means the configured
            // default is used and an empty type writes plain bytes; any other type encrypts the
            // segment in place before it is written.
            bufferStream.GetBuffers((byte[] bufferSend, int offsetSend, int countSend) =>
            {
                string encryptType = (logInfo.EncryptType == "-1" ? m_encryptType : logInfo.EncryptType);
                if (!string.IsNullOrEmpty(encryptType))
                {
                    DJLogEncrypt.Encrypt(bufferSend, offsetSend, countSend, encryptType);
                }

                fileStream.Write(bufferSend, offsetSend, countSend);
                return 1 ;
            });
        }

        /// <summary>
        /// Count-driven flush: a threshold of 1 flushes on every call, a larger one once the stream
        /// has that many unflushed writes, and 0 or less never.
        /// </summary>
        private void CheckFlush(DJLogStream stream)
        {
            if (m_dirtyCount == 1)
            {
                this.Flush(stream);
            }
            else
            {
                if (m_dirtyCount > 0)
                {
                    if (stream.CurrentCount >= m_dirtyCount)
                    {
                        this.Flush(stream);
                    }
                }
            }
        }

        //对时钟时间，发生的刷新
        private void IdleCheckFlush(DJLogStream stream)
        {
            // Flushes any stream with unflushed writes, whatever the threshold, as long as a
            // positive DirtyCount turns flushing on.
            if (m_dirtyCount > 0)
            {
                if(stream.CurrentCount > 0)
                {
                    this.Flush(stream);
                }
            }
        }

        private void Flush(DJLogStream stream)
        {
            // The counter is reset before flushing, so a flush that throws still leaves the stream
            // counted as clean.
            stream.CurrentCount = 0;
            if (stream.Stream != null)
            {
                stream.Stream.Flush();
            }
        }
	}
}

/*
 * Runs one external command as a supervised child process and forwards its output. Init reads
 * timeoutExit, id, check and command from Config, may first ask Server to run CheckKillProcess,
 * and builds a Process with redirected output and exit events. Start launches the process and
 * begins asynchronous line reads. Each output or error line becomes a DJTaskResultInfo passed to
 * Server.SendResult. On exit, the handler pauses one second and runs Init and Start again, so the
 * command keeps restarting until Finish detaches the handlers. Server and Config must be set
 * before Init.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;

namespace ZentaVio
{
    public class DJDaemonProcess : DJDisposable
    {
        private string m_id = string.Empty;
        private string m_command = string.Empty;
        private DJXmlConfig m_config = new DJXmlConfig();
        private Process m_process = null;
        /// <summary>
        /// Passed to the shutdown HTTP request in Finish. Config can override the default of 4000.
        /// </summary>
        private int m_timeoutExit = 4000;
        /// <summary>
        /// With the default of "1", Init calls Server.CheckKillProcess for this id and command
        /// before building the process.
        /// </summary>
        private string m_check = "1";

        public string ID
        {
            get { return m_id; }
            set { m_id = value; }
        }
        public string Command
        {
            get { return m_command; }
            set { m_command = value; }
        }
        public DJXmlConfig Config
        {
            get { return m_config; }
            set { m_config = value; }
        }
        public DJDaemonService Server { get; set; }

        public void Init()
        {
            StringBuilder mesg = new StringBuilder();
            if (Config.ConfNode != null)
            {
                XmlNode confNode = Config.ConfNode;
                m_timeoutExit = FenroDex.GetDataValueInt(confNode, "timeoutExit", m_timeoutExit.ToString());
                m_id = FenroDex.GetDataValue(confNode, "id", string.Empty);
                m_check = FenroDex.GetDataValue(confNode, "check", m_check);
                m_command = FenroDex.GetDataValue(confNode, "command", string.Empty);

                if (m_check == "1")
                {
                    Server.CheckKillProcess(m_id, m_command);
                }
                if (!string.IsNullOrEmpty(m_command))
                {
                    // The first space splits file from arguments: "app.exe -p 5" gives file
                    // "app.exe" and arguments "-p 5". For that reason the file part cannot contain
                    // a space.
                    int index = m_command.IndexOf(" ");
                    string file = m_command;
                    string parameter = null;
                    if (index > -1)
                    {
                        file = m_command.Substring(0, index);
                        parameter = m_command.Substring(index + 1);
                    }
                    try
                    {
                        // The working directory is the directory of the executable. A relative
                        // file path is resolved against the current directory.
                        FileInfo fileInfo = new FileInfo(file);
                        string fielDir = fileInfo.Directory.FullName;
                        m_process = new Process();
                        m_process.StartInfo.FileName = file;
                        m_process.StartInfo.Arguments = parameter;
                        m_process.StartInfo.RedirectStandardOutput = true;
                        m_process.StartInfo.RedirectStandardError = true;
                        // .NET needs UseShellExecute false to redirect the standard output and
                        // error streams.
                        m_process.StartInfo.UseShellExecute = false;
                        m_process.StartInfo.WorkingDirectory = fielDir;

                        // Without EnableRaisingEvents the Exited event does not fire, and the
                        // process would not be restarted.
                        m_process.EnableRaisingEvents = true;
                        m_process.Exited += new EventHandler(ProcessExited);
                        m_process.OutputDataReceived += new DataReceivedEventHandler(ProcessOutputDataReceived);
                        m_process.ErrorDataReceived += new DataReceivedEventHandler(ProcessErrorDataReceived);
                        mesg.Remove(0, mesg.Length);
                        mesg.AppendFormat("DJDaemonProcess:Init OK({0})", m_command);
                        FenroDex.Log(mesg, 10);
                    }
                    catch (Exception ex)
                    {
                        mesg.Remove(0, mesg.Length);
                        mesg.AppendFormat("DJDaemonProcess:Init Error");
                        FenroDex.LogException(mesg, ex, 10);
                    }
                }
            }
        }

        public void Clear()
        {
            if (m_process != null)
            {
                // Removal with new delegate instances works because delegates compare equal when
                // they share the same target and method.
                m_process.Exited -= new EventHandler(ProcessExited);
                m_process.OutputDataReceived -= new DataReceivedEventHandler(ProcessOutputDataReceived);
                m_process.ErrorDataReceived -= new DataReceivedEventHandler(ProcessErrorDataReceived);
            }

        }
        public void Finish()
        {
            try
            {
                // The handlers are detached first so that the exit caused below does not run
                // ProcessExited and restart the command.
                Clear();
                StringBuilder mesg = new StringBuilder();
                mesg.AppendFormat("http://localhost/{0}/SetMessage?_command=100", m_id);
                // A GET to a local endpoint named by the id, with _command=100. After that the
                // process gets up to 3000 ms to exit on its own before CloseMainWindow, which is
                // tried only when the process is responding, and Kill.
                FenroDex.GetHttpResponseNode(mesg.ToString(), "GET", m_timeoutExit);

                m_process.WaitForExit(3000);
                if (!m_process.HasExited)
                {
                    if (m_process.Responding)
                    {
                        m_process.CloseMainWindow();
                    }
                    m_process.Kill();
                }
                Close();

                StringBuilder mesg1 = new StringBuilder();
                mesg1.Remove(0, mesg1.Length);
                // The log line includes the request text built above. Any exception during
                // shutdown is logged rather than thrown.
                mesg1.AppendFormat("DJDaemonProcess:Finish OK({0})", mesg.ToString());
                FenroDex.Log(mesg1, 10);
            }
            catch (Exception ex)
            {
                StringBuilder mesg2 = new StringBuilder();
                mesg2.Remove(0, mesg2.Length);
                mesg2.AppendFormat("DJDaemonProcess:Finish Error");
                FenroDex.LogException(mesg2, ex, 10);
            }
        }

        public override void DisposeManaged()
        {
            if (m_process != null)
            {
                // Close releases the process handle but does not stop the process.
                m_process.Close();
            }
            base.DisposeManaged();
        }
        public void Start()
        {
            if (m_process != null)
            {
                try
                {
                    m_process.Start();
                    // The asynchronous reads must begin after Start; without them the DataReceived
                    // handlers never receive lines.
                    m_process.BeginErrorReadLine();
                    m_process.BeginOutputReadLine();

                    StringBuilder mesg = new StringBuilder();
                    mesg.Remove(0, mesg.Length);
                    mesg.AppendFormat("DJDaemonProcess:Start OK({0})({1})", m_process.Id, m_command);
                    FenroDex.Log(mesg, 10);
                }
                catch (Exception ex)
                {
                    StringBuilder mesg = new StringBuilder();
                    mesg.Remove(0, mesg.Length);
                    mesg.AppendFormat("DJDaemonProcess:Start Error");
                    FenroDex.LogException(mesg, ex, 10);
                }
            }
        }

        public int GetCommInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJDaemonProcess ");
            mesg.AppendFormat(" id='{0}' ", m_id);
            mesg.AppendFormat(" command='{0}' ", m_command);
            mesg.AppendFormat(" />");
            return 1;
        }
        private void ProcessExited(object sender, EventArgs e)
        {
            // Detaches and releases the exited process, waits one second on the event's thread,
            // then re-reads Config through Init. That may call CheckKillProcess again and creates
            // a new Process.
            Clear();
            m_process.Close();
            System.Threading.Thread.Sleep(1000);
            Init();
            Start();
        }
        private void ProcessOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            SendResult(e.Data);
        }
        private void ProcessErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            SendResult(e.Data);
        }
        private void SendResult(string message)
        {
            DJTaskResultInfo task = new DJTaskResultInfo();
            task.Date = FenroDex.GetCurrentDate();
            task.Time = FenroDex.GetCurrentTime();
            task.Id = m_id;
            task.Command = m_command;
            // This also runs for the final end-of-stream callback, where .NET passes null Data, so
            // that callback also produces a result sent to Server.
            task.Message = FenroDex.GetDataValue(message, string.Empty);
            Server.SendResult(task);
        }
    }
}

/*
 * Runs one configured command line as a child process and reports what it printed. Svc reads the
 * command attribute from Config.ConfNode, splits it into program and arguments, and starts the
 * program in the program's own directory. It waits for the program to end and passes the captured
 * standard output to SendResult, followed by a separate message for a nonzero exit code or a start
 * failure. SendResult adds the node's timer_id and command plus the current date and time to each
 * message and hands it to Server. Config and Server must both be set before Svc runs, because
 * neither is checked.
 */
using System;
using System.Xml;
using System.Text;
using System.Diagnostics;
using System.IO;

namespace ZentaVio
{
    /// <summary>
    /// class DJSchedulerTask
    /// </summary>
    public class DJSchedulerTask : DJTaskBase
    {
        /// <summary>
        /// m_config
        /// </summary>
        private DJXmlConfig m_config = new DJXmlConfig();

        /// <summary>
        /// Config
        /// </summary>
        public DJXmlConfig Config
        {
            set
            {
                // Replacing the config object changes what both Svc and SendResult read from then
                // on; the object is held, not duplicated.
                m_config = value;
            }
            get
            {
                return m_config;
            }
        }

        /// <summary>
        /// Receives every result built by SendResult; it must be assigned before Svc runs or
        /// reporting fails with a null reference.
        /// </summary>
        public DJSchedulerService Server { get; set; }

        /// <summary>
        /// Svc
        /// </summary>
        public override void Svc()
        {
            // One builder is reused for every error text and cleared before each message, so no
            // earlier text leaks into a later report.
            StringBuilder str = new StringBuilder();
            
            // Without a configuration node nothing is run and nothing is reported at all.
            if (Config.ConfNode != null)
            {
                XmlNode node = Config.ConfNode;
                // An absent or empty command attribute yields the empty default, which takes the
                // "Command is null" branch below.
                string command = FenroDex.GetDataValue(node, "command", string.Empty);
                if (!string.IsNullOrEmpty(command))
                {
                    // Only the first space separates program from arguments: "tool.exe -a 1" gives
                    // file "tool.exe" and parameter "-a 1", and a command with no space runs with
                    // null arguments.
                    int idx = command.IndexOf(" ");
                    string file = command;
                    string parameter = null;

                    if (idx > -1)
                    {
                        file = command.Substring(0, idx);
                        parameter = command.Substring(idx + 1);
                    }

                    try
                    {
                        // The child's working directory is the folder holding the program file; a
                        // relative program name is resolved against the current directory by
                        // FileInfo.
                        FileInfo fInfo = new FileInfo(file);
                        string WorkingDirectory = fInfo.Directory.FullName;

                        Process proc = new Process();
                        proc.StartInfo.FileName = file;
                        proc.StartInfo.Arguments = parameter;

                        // Redirecting standard output needs UseShellExecute set to false, as set
                        // just below.
                        proc.StartInfo.RedirectStandardOutput = true;
                        proc.StartInfo.UseShellExecute = false;
                        proc.StartInfo.WorkingDirectory = WorkingDirectory;

                        proc.Start();
                        // All output is read to the end before WaitForExit, so a child that fills
                        // the pipe buffer is drained instead of being left blocked while this
                        // thread waits.
                        StreamReader streamReader = proc.StandardOutput;
                        string result = streamReader.ReadToEnd();
                        proc.WaitForExit();
                        // Output is reported even when the process fails; a nonzero exit code adds
                        // a second message after it.
                        SendResult(result);
                        if (proc.ExitCode != 0)
                        {
                            str.Remove(0, str.Length);
                            str.AppendFormat("DJSchedulerTask:Svc Error : Process ExitCode is not null ({0}) ", proc.ExitCode);
                            SendResult(str.ToString());
                        }
                    }
                    catch (Exception ex)
                    {
                        // Covers start failures such as a missing program or directory; the
                        // formatted exception text follows the fixed prefix.
                        str.Remove(0, str.Length);
                        str.AppendFormat("DJSchedulerTask:Svc Error : Start Error ");
                        str.AppendFormat("{0}", FenroDex.FormatException(ex));
                        SendResult(str.ToString());
                    }
                }
                else
                {
                    str.Remove(0, str.Length);
                    str.AppendFormat("DJSchedulerTask:Svc Error : Command is null ");
                    SendResult(str.ToString());
                }
            }
        }

        /// <summary>
        /// SendResult
        /// </summary>
        /// <param name="message"></param>
        void SendResult(string message)
        {
            // The command and timer_id are read again from the node for every message, so all
            // results from one run carry the same identifiers.
            XmlNode node = Config.ConfNode;
            string command = FenroDex.GetDataValue(node, "command", string.Empty);
            string id = FenroDex.GetDataValue(node, "timer_id", string.Empty);
            DJTaskResultInfo resultInfo = new DJTaskResultInfo();
            resultInfo.Date = FenroDex.GetCurrentDate();
            resultInfo.Time = FenroDex.GetCurrentTime();
            resultInfo.Id = id;
            resultInfo.Command = command;
            // A null or empty message is stored as the empty string.
            resultInfo.Message = FenroDex.GetDataValue(message);

            // A null Server throws here, inside Svc's try block or on the error paths.
            Server.SendResult(resultInfo);
        }
    }
}

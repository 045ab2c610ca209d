/*
 * Feeds text from a file or from standard input to a DJConsoleEventProcessor as events.
 * InitializeTask registers the processor as a subtask and, when FileName is set, sets the
 * processor's AutoFinishTask. ServiceTask then replays the file once, one event per line, clears
 * the name and returns -2; with no file name it reads standard input in chunks until input ends.
 * Processor and FileName must be set before InitializeTask for both steps to apply.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using ZentaVio.IO;

namespace ZentaVio
{
    public class DJConsoleEventSource : DJSourceBasicTask
    {
        private DJConsoleEventProcessor m_processor = null;
        private int    m_readLineBufferSize= 2048;
        private string m_fileName = null;

        public DJConsoleEventProcessor Processor { get { return m_processor; } set { m_processor = value; } }
        public string FileName { get { return m_fileName; } set { m_fileName = value; } }
        public int    ReadLineBufferSize { get { return m_readLineBufferSize; } set { m_readLineBufferSize = value; } }

        public override int InitializeTask()
        {
            if (m_processor != null)
            {
                AddTask(m_processor);
                if (!string.IsNullOrEmpty(m_fileName))
                {
                    m_processor.AutoFinishTask = true;
                }
            }
            return base.InitializeTask();
        }
        public void SendXmlEventFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                // A file that does not exist dispatches nothing and raises no error.
                string[] content = File.ReadAllLines(fileName);
                for (int i = 0; i < content.Length; i++)
                {
                    // Each line gets a new DJEventContent, stored in the inherited m_content
                    // before dispatch.
                    m_content = new DJEventContent();
                    m_content.Body = content[i];
                    DispatchEvent();
                }
            }
        }


        public override int ServiceTask()
        {
            if (!string.IsNullOrEmpty(m_fileName))
            {
                SendXmlEventFile(m_fileName);
                // Clearing the name means any later ServiceTask call reads from the console
                // instead.
                m_fileName = null;
                return -2;
            }

            Console.WriteLine("Input Xml Data");
            // This loop runs until standard input ends. Each read takes at most ReadLineBufferSize bytes, so longer
            // input is split across several events. A multi-byte character can be cut at that
            // boundary.
            while (true)
            {
                // A new input stream is opened on every pass, with the buffer size as its limit.
                Stream stream = Console.OpenStandardInput(m_readLineBufferSize);
                byte[] bytes = new byte[m_readLineBufferSize];
                int count = stream.Read(bytes, 0, m_readLineBufferSize);
                // A read of zero bytes marks the end of standard input and ends the task.
                if (count <= 0)
                {
                    return -2;
                }

                string reads = Console.InputEncoding.GetString(bytes, 0, count);
                // Unlike the file path, this reuses whatever m_content already holds and
                // overwrites only its Body.
                m_content.Body = reads;
                DispatchEvent();
            }

        }
        public override int GetMonitorInfo(StringBuilder mesg, int type)
        {
            mesg.AppendFormat("<DJConsoleEventSource ");
            base.GetMonitorInfo(mesg, type);
            mesg.AppendFormat("/>");
            return 1;
        }

    }
}

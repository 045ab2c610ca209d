// Stand-in for the data engine's port hand-over: every client that opens the named pipe reads
// one line holding the engine's TCP port (under Mono the pipe is a Unix socket in /tmp).
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace DAQEngineStub
{
    class PortPipe
    {
        private readonly string m_sName;
        private readonly int m_nPort;

        public PortPipe(string sName, int nPort)
        {
            m_sName = sName;
            m_nPort = nPort;
        }

        public void Start()
        {
            Thread t = new Thread(Loop);
            t.IsBackground = true;
            t.Start();
        }

        private void Loop()
        {
            while (true)
            {
                try
                {
                    using (NamedPipeServerStream pipe = new NamedPipeServerStream(m_sName, PipeDirection.Out, 1))
                    {
                        pipe.WaitForConnection();
                        StreamWriter writer = new StreamWriter(pipe);
                        writer.WriteLine(m_nPort);
                        writer.Flush();
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("pipe: " + ex.Message);
                    Thread.Sleep(200);
                }
            }
        }
    }
}

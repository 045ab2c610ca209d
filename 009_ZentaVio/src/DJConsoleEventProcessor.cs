/*
 * Event processor for console input that sets TTimeout to 3000 before base initialization and
 * carries an AutoFinishTask flag.
 */
using ZentaVio.IO;

namespace ZentaVio
{
    public class DJConsoleEventProcessor : DJEventParseXmlProcessor
    {
        private bool m_autoFinishTask = false;

        public bool AutoFinishTask
        {
            get { return m_autoFinishTask; }
            set { m_autoFinishTask = value; }
        }

        public override int InitializeTask()
        {
            TTimeout = 3000;
            return base.InitializeTask();
        }
    }
}

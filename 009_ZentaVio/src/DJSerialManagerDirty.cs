/*
 * Hands out sequence numbers in blocks and stores only the block number. The SERIAL counter in a
 * DJSerialManager database supplies the block value. Each block yields dirtyCount numbers computed
 * as value * dirtyCount + serial, with serial running from 1 to dirtyCount, so the database is
 * written only once per block. Init reads the XML settings, opens the store and registers this
 * object with the timer service. Each TIME event then reaches ReloadData through Update, which
 * resets the stored counter so numbering starts again at 1. m_lock guards m_value and m_serial
 * together.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using ZentaVio.DB;

/// <summary>
/// 顺序，脏读的SQLite序列化号
/// </summary>
namespace ZentaVio
{
    /// <summary>
    /// 顺序，脏读的SQLite序列化号。这个类的包装了一套顺序脏读序列化号机制
    /// 简单描述其核心作用
    /// 首先定义一个持久化的序列化标识 value
    /// 然后选择划分value的范围行成序号serial,
    /// 由参数 dirtyCount所定义
    /// 从而，可以顺序的从value*dirtyCount+1到 (value+1)*dirtyCount 范围取一不重叠的值
    /// 由CheckoutSerialNumber实现
    /// </summary>
    public class DJSerialManagerDirty : IDJObserver
    {
        public DJXmlConfig Config
        {
            get
            {
                return m_config;
            }
        }

        public string ObserverName { get; set; }

        /// <summary>
        /// Accepts every event; Update then picks out the ones it handles.
        /// </summary>
        public bool Filter(DJEventHead head, Hashtable itemMap)
        {
            return true;
        }

        public void Update(DJEventHead head, Hashtable itemMap)
        {
            string eventName = head.EventName;
            switch (eventName)
            {
                // Only TIME events are acted on; any other event name is ignored.
                case "TIME":
                    ProcessTime(head, itemMap);
                    break;
                default:
                    break;
            }
        }

        private void ProcessTime(DJEventHead head, Hashtable itemMap)
        {
            string mesg = head.Mesg;
            string token = head.Value;
            // Each timer tick resets the block counter; the token and the time text are only
            // written to the log.
            ReloadData();
            System.Text.StringBuilder bs = new System.Text.StringBuilder();
            bs.AppendFormat("DJSerialManagerDirty::ProcessTime (Token:{0})(Time:{1})", 
                                                        token,mesg);
            FenroDex.Log(bs, 10, null);
            return;
        }

        #region public Function
        /// <summary>
        /// 初始化，读取配置文件中相关信息
        /// </summary>
        public void Init()
        {
            XmlNode conf = Config.ConfNode;
            // dirtyCount is the number of values per block and step is the stored counter's
            // MaxValue; both default to 1000.
            m_dirtyCount = Convert.ToInt32(FenroDex.GetDataValue(conf, "dirtyCount", "1000", 2));
            m_step = Convert.ToInt32(FenroDex.GetDataValue(conf, "step", "1000", 2));
            m_time = FenroDex.GetDataValue(conf, "timer_time", string.Empty, 0);
            m_time_id = FenroDex.GetDataValue(conf, "timer_id", string.Empty, 0);
            string dataSource = FenroDex.GetDataValue(conf, "dataSource", string.Empty, 0);
            // Without a dataSource setting, no database is opened and no timer is registered.
            if(!string.IsNullOrEmpty(dataSource))
            {
                DJDBSQLiteConfig sqlConfig =
                    new DJDBSQLiteConfig();
                sqlConfig.DataSource = dataSource;
                m_serialManager = 
                    new DJSerialManager();
                m_serialManager.Init(sqlConfig);
                // An existing SERIAL row keeps its stored value, so after a restart numbering
                // continues from the next block.
                m_serialManager.InitSerial("SERIAL", 0, m_step);
                DJTimerService timerService = DJSingleton<DJTimerService>.Instance();
                timerService.AddTimeListen(conf, this);
                // A fresh database stores 0, the checkout returns 1, and subtracting 1 makes the
                // first block 0, so its numbers run from 1 to dirtyCount.
                m_value = m_serialManager.CheckOutSerial("SERIAL") - 1;
                m_serial = 0;
            }
            
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            m_serialManager.Close();
        }

        /// <summary>
        /// 将持久性储存中的值重置，重新索取value，并将serial归零
        /// </summary>
        public void ReloadData()
        {
            lock (m_lock)
            {
                // With the stored value set to 0, the next checkout returns 1, so m_value becomes
                // 0 and numbering restarts at 1.
                m_serialManager.SetSerial("SERIAL", 0);
                m_value = m_serialManager.CheckOutSerial("SERIAL") - 1;
                m_serial = 0;
            }
            System.Text.StringBuilder bs = new System.Text.StringBuilder();
            bs.AppendFormat("DJSerialManagerDirty::ReloadData (Value:{0})",
                                                        m_value.ToString());
            FenroDex.Log(bs, 10, null);
        }

        /// <summary>
        /// 顺序检出一个序列值
        /// </summary>
        /// <returns></returns>
        public int CheckoutSerialNumber()
        {
            int rtn = 0;
            lock (m_lock)
            {
            // When the current block is used up, the next one is reserved from the store. Example:
            // with dirtyCount 1000 and m_value 4, calls give 4001 to 5000; the 1001st call
            // reserves block 5 and returns 5001.
            if ((m_serial >= m_dirtyCount))
            {
                m_serial = 0;
                m_value = m_serialManager.CheckOutSerial("SERIAL") - 1;
            }
            m_serial++;
            // A negative block comes from the store returning 0 after the counter wraps past step,
            // or -1 for a missing key; in both cases the caller gets -1.
            if (m_value < 0)
            {
                rtn = -1;
            }
            else
            {
                // The counter update and the computation run under one lock, so each caller
                // receives its own number.
                rtn = (m_value) * m_dirtyCount + (m_serial);
            }
            }
            return rtn;
        }

        /// <summary>
        /// 获得当前序列值，该值不会被改变
        /// </summary>
        /// <returns></returns>
        public int GetCurrentSerial()
        {
            // Gives the last number handed out, or m_value * dirtyCount when none has been taken
            // from the current block yet.
            return m_value * m_dirtyCount + m_serial;
        }


        #endregion

        #region IDJMonitor

        public int GetMonitorInfo(StringBuilder mesg, int type)
        {
            // Appends one XML element with the settings and counters, then returns 1.
            mesg.AppendFormat("<DJSerialManagerDirty dirtyCount='{0}' step='{1}' value='{2}' serial='{3}' current='{4}' timer_id='{5}' timer_time='{6}' dataSource='{7}' />", new object[] { m_dirtyCount.ToString(), m_step.ToString(), m_value.ToString(), m_serial.ToString(), GetCurrentSerial(), m_time_id, m_time, m_serialManager.Storage.Config.DataSource });
            return 1;
        }

        #endregion

        DJXmlConfig m_config = new DJXmlConfig();
        /// <summary>
        /// Number of values handed out from each block.
        /// </summary>
        private int m_dirtyCount;
        private int m_step;
        /// <summary>
        /// Current block number: the stored counter minus 1.
        /// </summary>
        private int m_value;
        /// <summary>
        /// How many numbers of the current block have been taken, from 0 to dirtyCount.
        /// </summary>
        private int m_serial;
        private string m_time = string.Empty;
        private DJSerialManager m_serialManager;
        private string m_time_id = string.Empty;
        /// <summary>
        /// Guards m_value and m_serial so that a block refill and the number computation happen as
        /// one step.
        /// </summary>
        private readonly object m_lock = new object();
    }
}

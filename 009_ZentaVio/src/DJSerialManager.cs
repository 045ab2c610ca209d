/*
 * Keeps named integer counters in the SQLite table SERIALNUMBER, one row per key holding the last
 * value handed out and a MinValue to MaxValue range. Init opens the database file, and creates the
 * table only when the file did not exist beforehand. InitSerial must then insert or update a key's
 * row before CheckOutSerial can use that key. Every read and write builds a SQL string, with
 * single quotes in key names doubled, and runs it through the DJDBSQLiteStatmentHelp instance.
 * Per-key lock objects serialize CheckOutSerial and SetSerial for the same key, so one
 * read-increment-write on a key cannot interleave with another on that key within this instance.
 */
using System;
using System.Collections;
using System.Text;
using ZentaVio.DB;
using ZentaVio;

namespace ZentaVio
{
    /// <summary>
    /// SQLite 序列化号管理器
    /// </summary>
    public class DJSerialManager
    {
        /// <summary>
        /// SQLite 数据存储的处理类实例
        /// </summary>
        public DJDBSQLiteStatmentHelp Storage
        {
            get
            {
                return m_storage;
            }
        }

        #region public function

        /// <summary>
        /// 初始化SQLite 存储文件，如果存储文件不存在则会创建它
        /// 但是已存在的存储文件会复用，请注意这一点
        /// </summary>
        /// <param name="sqlConfig"></param>
        public void Init(DJDBSQLiteConfig sqlConfig)
        {
            // Rebuilds the path as the directory plus the file name joined with a backslash, and
            // creates the directory so the database file can be placed there.
            string dataSource = sqlConfig.DataSource;
            System.IO.FileInfo fi = new System.IO.FileInfo(dataSource);
            System.IO.Directory.CreateDirectory(fi.DirectoryName);
            sqlConfig.DataSource = fi.DirectoryName + "\\" + fi.Name;
            // The existence check comes before m_storage.Init, so it reflects the file as it was;
            // only a file that did not exist gets CreateSchema.
            if (System.IO.File.Exists(sqlConfig.DataSource))
            {
                m_storage.Init(sqlConfig);
            }
            else
            {
                m_storage.Init(sqlConfig);
                CreateSchema();
            }
        }

        /// <summary>
        /// 关闭 SQLite 存储文件
        /// </summary>
        public void Close()
        {
            m_storage.Dispose();
        }

        /// <summary>
        /// 初始化序列号的相关信息
        /// </summary>
        /// <param name="keyName">序列集合名</param>
        /// <param name="minValue">取值范围下限</param>
        /// <param name="maxValue">取值范围上限</param>
        public void InitSerial(string keyName,
            int minValue, int maxValue)
        {
            // A new key starts with a stored value of 0; an existing key keeps its stored value
            // and only its range is replaced.
            DJSerialData serialData = new DJSerialData();
            serialData.KeyName = keyName;
            serialData.MinValue = minValue;
            serialData.MaxValue = maxValue;
            InitSerialData(serialData);
            // The lock object for a key is created on first use, here or in CheckOutSerial and
            // SetSerial.
            GetLockObj(keyName);
        }

        /// <summary>
        /// 原值返回序列集合中keyName所对应的最后一个检出的值
        /// 而当前尚未被检出的值为该值+1
        /// </summary>
        /// <param name="keyName">序列集合名</param>
        /// <returns></returns>
        public int GetSerial(string keyName)
        {
            // Throws NullReferenceException when no row exists for keyName, whereas CheckOutSerial
            // returns -1 in that case.
            DJSerialData serialData = GetSerialData(keyName);
            return serialData.KeyValue;
        }

        /// <summary>
        /// 检出一个序列集合中keyName所对应的一个值，
        /// 超出上限后从下限重新开始
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        public int CheckOutSerial(string keyName)
        {
            int rtn = 0;
            lock(GetLockObj(keyName))
            {
                DJSerialData serialData = GetSerialData(keyName);
                if (serialData != null)
                {
                    // Example: with range 0..1000, a stored 1000 gives 1001, which wraps to 0; a
                    // fresh stored 0 with MinValue 5 gives 1, which is raised to 5.
                    int serial = serialData.KeyValue + 1;
                    if (serial < serialData.MinValue)
                    {
                        serial = serialData.MinValue;
                    }
                    if (serial > serialData.MaxValue)
                    {
                        serial = serialData.MinValue;
                    }
                    // The new value is saved before it is returned, so the next checkout, even
                    // after a restart, continues from it.
                    CheckInSerial(keyName, serial);
                    rtn = serial;
                }
                else
                {
                    // -1 means no row exists for this key, as when InitSerial was never run for
                    // it.
                    rtn = -1;
                }
            }
            return rtn;
        }

        public int[] CheckOutSerials(string keyName,int count)
        {
            // Each value takes the key's lock separately, so values from concurrent callers can
            // interleave and the array need not be consecutive.
            int[] rtn = new int[count]; 
            for(int i=0;i<count;i++)
            {
                rtn[i] = CheckOutSerial(keyName);
            }
            return rtn;
        }

        /// <summary>
        /// 直接设置序列集合中制定keyName 对应的值
        /// 将导致在下一次checkoutserial操作中返回值serial+1
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="serial"></param>
        public void SetSerial(string keyName,int serial)
        {
            // Stores serial as given, with no range check; the next CheckOutSerial applies the
            // wrap rules to serial + 1.
            lock (GetLockObj(keyName))
            {
                CheckInSerial(keyName, serial);
            }
        }

        #endregion
        #region inter function

        private object GetLockObj(string keyName)
        {
            // A Hashtable returns null for a missing key, which triggers creation; holding
            // SyncRoot makes the lookup and the insert one step, so two threads never get
            // different lock objects for the same key.
            lock (m_lockObjMap.SyncRoot)
            {
                object lockObj = m_lockObjMap[keyName];
                if (lockObj == null)
                {
                    lockObj = new object();
                    m_lockObjMap[keyName] = lockObj;
                }
                return lockObj;
            }
        }

        private static string EscapeSql(string value)
        {
            // Doubling single quotes keeps a key name inside its SQL string literal.
            return value == null ? null : value.Replace("'", "''");
        }

        private void CheckInSerial(string keyName, int serial)
        {
            StringBuilder updateStr = new StringBuilder();
            updateStr.Append("UPDATE SERIALNUMBER SET ");
            // Only KEYVALUE changes; if no row matches the key, the UPDATE changes nothing.
            updateStr.AppendFormat("KEYVALUE              = {0} ", serial.ToString());
            updateStr.AppendFormat("WHERE KEYNAME='{0}' ", EscapeSql(keyName));
            m_storage.ExecuteNonQuery(updateStr.ToString());
        }

        /// <summary>
        /// Called only from Init, and only for a newly created database file.
        /// </summary>
        private void CreateSchema()
        {
            StringBuilder createStr = new StringBuilder();
            createStr.Append("CREATE TABLE SERIALNUMBER(");
            createStr.Append("KEYNAME    TEXT RIMARY KEY,");
            createStr.Append("KEYVALUE           INTEGER,");
            createStr.Append("MINVALUE           INTEGER,");
            createStr.Append("MAXVALUE           INTEGER,");
            createStr.Append("MEMO                  TEXT ");
            createStr.Append(")");
            m_storage.ExecuteNonQuery(createStr.ToString());
        }

        /// <summary>
        /// Inserts a row for a new key; otherwise it rewrites the range and the memo and writes
        /// back the KEYVALUE it just read.
        /// </summary>
        private void InitSerialData(DJSerialData serialData)
        {
            DJSerialData serialDataOld =
                 GetSerialData(serialData.KeyName);
            if (serialDataOld == null)
            {
                StringBuilder value = new StringBuilder();
                StringBuilder insertStr = new StringBuilder();
                insertStr.Append("INSERT INTO SERIALNUMBER(");
                value.Append("(");

                insertStr.Append("KEYNAME          ,");
                value.AppendFormat("'{0}',", EscapeSql(serialData.KeyName));
                insertStr.Append("KEYVALUE         ,");
                // A new key's last value starts at 0, so its first checkout gives 1, or MinValue
                // if that is higher.
                value.AppendFormat(" {0} ,", "0");
                insertStr.Append("MINVALUE         ,");
                value.AppendFormat(" {0} ,", serialData.MinValue.ToString());
                insertStr.Append("MAXVALUE         ,");
                value.AppendFormat(" {0} ,", serialData.MaxValue.ToString());
                insertStr.Append("MEMO              ");
                value.AppendFormat("'{0}' ", string.Empty);

                insertStr.Append(") VALUES ");
                value.Append(")");
                insertStr.Append(value.ToString());
                m_storage.ExecuteNonQuery(insertStr.ToString());
            }
            else
            {
                StringBuilder updateStr = new StringBuilder();
                updateStr.Append("UPDATE SERIALNUMBER SET ");
                updateStr.AppendFormat("KEYVALUE              = {0} ,", serialDataOld.KeyValue.ToString());
                updateStr.AppendFormat("MINVALUE              = {0} ,", serialData.MinValue.ToString());
                updateStr.AppendFormat("MAXVALUE              = {0} ,", serialData.MaxValue.ToString());
                updateStr.AppendFormat("MEMO                  ='{0}' ", string.Empty);
                updateStr.AppendFormat("WHERE KEYNAME='{0}' ", EscapeSql(serialData.KeyName));
                m_storage.ExecuteNonQuery(updateStr.ToString());
            }
        }

        private DJSerialData GetSerialData(string keyName)
        {
            DJSerialData rtnValue = null;
            StringBuilder queryStr = new StringBuilder();
            queryStr.Append("SELECT * FROM SERIALNUMBER WHERE ");
            queryStr.AppendFormat("KEYNAME='{0}'", EscapeSql(keyName));
            // rtnValue is set only inside the callback, so it stays null if the callback never
            // runs; callers treat null as an unknown key.
            m_storage.ExecuteReader(queryStr.ToString(), (reader) =>
            {
                rtnValue = new DJSerialData();
                rtnValue.KeyName = reader["KEYNAME"].ToString();
                rtnValue.KeyValue = Convert.ToInt32(reader["KEYVALUE"].ToString());
                rtnValue.MinValue = Convert.ToInt32(reader["MINVALUE"].ToString());
                rtnValue.MaxValue = Convert.ToInt32(reader["MAXVALUE"].ToString());
            }
            );
            return rtnValue;
        }

        #endregion

        /// <summary>
        /// In-memory copy of one SERIALNUMBER row: KeyValue is the last checked-out value, and
        /// MinValue and MaxValue bound the next one.
        /// </summary>
        public class DJSerialData
        {
            public string KeyName;
            public int KeyValue;
            public int MinValue;
            public int MaxValue;
        }

        private DJDBSQLiteStatmentHelp m_storage = new DJDBSQLiteStatmentHelp();
        /// <summary>
        /// Maps each key name to its lock object; entries are added by GetLockObj.
        /// </summary>
        private Hashtable m_lockObjMap = new Hashtable();
    }
}

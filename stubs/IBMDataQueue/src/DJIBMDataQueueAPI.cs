// Plain stand-in for the native IBM i Access data-queue client (cwbCO_* system, cwbDQ_* data
// queue and cwbSV_* error calls) under the name the callers use. No IBM i host is reached: each
// queue opened here is an in-process FIFO of records keyed by system, library and queue name, so
// what one handle writes another handle on the same queue reads. Handles are counters.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace ZentaVio.Business
{
    public static class DJIBMDataQueueAPI
    {
        public const UInt32 CWB_OK = 0;
        public const UInt32 CWB_TRUE = 1;
        public const UInt32 CWB_FALSE = 0;
        public const UInt32 CWB_INVALID_HANDLE = 6;
        public const UInt32 CWB_NOT_CONNECTED = 8404;
        public const UInt32 CWBCO_SERVICE_DATAQUEUES = 2;
        public const UInt32 CWBDQ_TIMED_OUT = 6007;
        public const UInt32 DQERR_EXCEPTION = 6099;

        /// <summary>
        /// Text encoding of the records the callers build and read.
        /// </summary>
        public static readonly Encoding ENCODING = Encoding.GetEncoding(950);

        private class SystemInfo
        {
            public string Name;
            public string User;
            public bool Connected;
        }

        private class DataInfo
        {
            public byte[] Buffer;
            public ulong Length;
            public bool Convert;
        }

        private static readonly object s_lock = new object();
        private static long s_nextHandle = 0;
        private static readonly Dictionary<IntPtr, SystemInfo> s_systems = new Dictionary<IntPtr, SystemInfo>();
        private static readonly Dictionary<IntPtr, string> s_queues = new Dictionary<IntPtr, string>();
        private static readonly Dictionary<IntPtr, DataInfo> s_datas = new Dictionary<IntPtr, DataInfo>();
        private static readonly HashSet<IntPtr> s_attrs = new HashSet<IntPtr>();
        private static readonly Dictionary<IntPtr, List<string>> s_errors = new Dictionary<IntPtr, List<string>>();
        private static readonly Dictionary<string, Queue<byte[]>> s_records = new Dictionary<string, Queue<byte[]>>();

        private static IntPtr NewHandle()
        {
            return new IntPtr(Interlocked.Increment(ref s_nextHandle));
        }

        private static UInt32 Fail(IntPtr errorHandle, UInt32 code, string text)
        {
            lock (s_lock)
            {
                List<string> errors;
                if (s_errors.TryGetValue(errorHandle, out errors))
                {
                    errors.Clear();
                    errors.Add(text);
                }
            }
            return code;
        }

        // error handles
        public static UInt32 cwbSV_CreateErrHandle(ref IntPtr errorHandle)
        {
            errorHandle = NewHandle();
            lock (s_lock) { s_errors[errorHandle] = new List<string>(); }
            return CWB_OK;
        }

        public static UInt32 cwbSV_DeleteErrHandle(IntPtr errorHandle)
        {
            lock (s_lock) { return s_errors.Remove(errorHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        public static UInt32 cwbSV_GetErrCount(IntPtr errorHandle, ref UInt64 count)
        {
            lock (s_lock)
            {
                List<string> errors;
                count = s_errors.TryGetValue(errorHandle, out errors) ? (UInt64)errors.Count : 0;
            }
            return CWB_OK;
        }

        public static UInt32 cwbSV_GetErrTextIndexed(IntPtr errorHandle, UInt64 index, StringBuilder text, UInt64 length, ref UInt64 returnLength)
        {
            lock (s_lock)
            {
                List<string> errors;
                if (!s_errors.TryGetValue(errorHandle, out errors) || index < 1 || index > (UInt64)errors.Count)
                {
                    return CWB_INVALID_HANDLE;
                }
                string message = errors[(int)index - 1];
                text.Length = 0;
                text.Append(message.Length > (int)length ? message.Substring(0, (int)length) : message);
                returnLength = (UInt64)text.Length;
            }
            return CWB_OK;
        }

        // system
        public static UInt32 cwbCO_CreateSystem(string systemName, ref IntPtr systemHandle)
        {
            systemHandle = NewHandle();
            lock (s_lock) { s_systems[systemHandle] = new SystemInfo { Name = systemName ?? string.Empty }; }
            return CWB_OK;
        }

        public static UInt32 cwbCO_DeleteSystem(IntPtr systemHandle)
        {
            lock (s_lock) { return s_systems.Remove(systemHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        public static UInt32 cwbCO_SetUserIDEx(IntPtr systemHandle, string userId)
        {
            lock (s_lock)
            {
                SystemInfo system;
                if (!s_systems.TryGetValue(systemHandle, out system)) return CWB_INVALID_HANDLE;
                system.User = userId;
            }
            return CWB_OK;
        }

        /// <summary>
        /// The password is ignored here; the IBM i Access client keeps it for signing on to the
        /// host.
        /// </summary>
        public static UInt32 cwbCO_SetPassword(IntPtr systemHandle, string password)
        {
            lock (s_lock) { return s_systems.ContainsKey(systemHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        /// <summary>
        /// The secure-sockets flag is ignored here; the real client uses it to choose TLS for the
        /// connection.
        /// </summary>
        public static UInt32 cwbCO_UseSecureSockets(IntPtr systemHandle, UInt64 useSecureSockets)
        {
            lock (s_lock) { return s_systems.ContainsKey(systemHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        public static UInt32 cwbCO_SetPromptMode(IntPtr systemHandle, UInt64 promptMode)
        {
            lock (s_lock) { return s_systems.ContainsKey(systemHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        /// <summary>
        /// Only a flag is set and no host is contacted, so connecting never fails for a valid
        /// system handle, unlike the real client.
        /// </summary>
        public static UInt32 cwbCO_Connect(IntPtr systemHandle, UInt32 service, IntPtr errorHandle)
        {
            lock (s_lock)
            {
                SystemInfo system;
                if (!s_systems.TryGetValue(systemHandle, out system)) return Fail(errorHandle, CWB_INVALID_HANDLE, "invalid system handle");
                system.Connected = true;
            }
            return CWB_OK;
        }

        public static UInt32 cwbCO_IsConnected(IntPtr systemHandle, UInt32 service, ref UInt64 isConnected)
        {
            lock (s_lock)
            {
                SystemInfo system;
                isConnected = (s_systems.TryGetValue(systemHandle, out system) && system.Connected) ? 1UL : 0UL;
            }
            return CWB_OK;
        }

        public static UInt32 cwbCO_Disconnect(IntPtr systemHandle, UInt32 service, IntPtr errorHandle)
        {
            lock (s_lock)
            {
                SystemInfo system;
                if (!s_systems.TryGetValue(systemHandle, out system)) return Fail(errorHandle, CWB_INVALID_HANDLE, "invalid system handle");
                system.Connected = false;
            }
            return CWB_OK;
        }

        // queue attributes
        public static IntPtr cwbDQ_CreateAttr()
        {
            IntPtr handle = NewHandle();
            lock (s_lock) { s_attrs.Add(handle); }
            return handle;
        }

        public static UInt32 cwbDQ_DeleteAttr(IntPtr attrHandle)
        {
            lock (s_lock) { return s_attrs.Remove(attrHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        /// <summary>
        /// The description, order and maximum record length below are fixed values and the
        /// attribute handle is not checked; the real calls report the attributes of the queue.
        /// </summary>
        public static UInt32 cwbDQ_GetDesc(IntPtr attrHandle, StringBuilder desc)
        {
            desc.Length = 0;
            desc.Append("in-process data queue");
            return CWB_OK;
        }

        public static UInt32 cwbDQ_GetOrder(IntPtr attrHandle, ref UInt16 order)
        {
            order = 0; // first in, first out
            return CWB_OK;
        }

        public static UInt32 cwbDQ_GetMaxRecLen(IntPtr attrHandle, ref UInt64 maxRecordLength)
        {
            maxRecordLength = 64512;
            return CWB_OK;
        }

        // data objects
        public static IntPtr cwbDQ_CreateData()
        {
            IntPtr handle = NewHandle();
            lock (s_lock) { s_datas[handle] = new DataInfo(); }
            return handle;
        }

        public static UInt32 cwbDQ_DeleteData(IntPtr dataHandle)
        {
            lock (s_lock) { return s_datas.Remove(dataHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        public static UInt32 cwbDQ_SetDataAddr(IntPtr dataHandle, byte[] buffer, UInt64 length)
        {
            lock (s_lock)
            {
                DataInfo data;
                if (!s_datas.TryGetValue(dataHandle, out data)) return CWB_INVALID_HANDLE;
                data.Buffer = buffer;
                data.Length = length;
            }
            return CWB_OK;
        }

        /// <summary>
        /// The flag is stored, but Write and Read never use it, so no ASCII/EBCDIC conversion takes
        /// place, unlike the real client when conversion is on.
        /// </summary>
        public static UInt32 cwbDQ_SetConvert(IntPtr dataHandle, UInt32 convert)
        {
            lock (s_lock)
            {
                DataInfo data;
                if (!s_datas.TryGetValue(dataHandle, out data)) return CWB_INVALID_HANDLE;
                data.Convert = convert == CWB_TRUE;
            }
            return CWB_OK;
        }

        // queues
        public static UInt32 cwbDQ_OpenEx(IntPtr systemHandle, string queueName, string libraryName, ref IntPtr queueHandle, IntPtr errorHandle)
        {
            lock (s_lock)
            {
                SystemInfo system;
                if (!s_systems.TryGetValue(systemHandle, out system) || !system.Connected)
                {
                    return Fail(errorHandle, CWB_NOT_CONNECTED, "system not connected");
                }
                string key = string.Format("{0}/{1}/{2}", system.Name, libraryName, queueName).ToUpperInvariant();
                if (!s_records.ContainsKey(key))
                {
                    s_records[key] = new Queue<byte[]>();
                }
                queueHandle = NewHandle();
                s_queues[queueHandle] = key;
            }
            return CWB_OK;
        }

        public static UInt32 cwbDQ_Close(IntPtr queueHandle)
        {
            lock (s_lock) { return s_queues.Remove(queueHandle) ? CWB_OK : CWB_INVALID_HANDLE; }
        }

        /// <summary>
        /// The commit argument is ignored here.
        /// </summary>
        public static UInt32 cwbDQ_Write(IntPtr queueHandle, IntPtr dataHandle, UInt32 commit, IntPtr errorHandle)
        {
            lock (s_lock)
            {
                string key;
                DataInfo data;
                if (!s_queues.TryGetValue(queueHandle, out key) || !s_datas.TryGetValue(dataHandle, out data) || data.Buffer == null)
                {
                    return Fail(errorHandle, CWB_INVALID_HANDLE, "invalid queue or data handle");
                }
                byte[] record = new byte[(int)Math.Min(data.Length, (ulong)data.Buffer.Length)];
                Array.Copy(data.Buffer, record, record.Length);
                s_records[key].Enqueue(record);
                Monitor.PulseAll(s_lock);
            }
            return CWB_OK;
        }

        /// <summary>
        /// Takes the oldest record into the data object's buffer, waiting up to waitTime seconds
        /// (a negative value waits for ever); CWBDQ_TIMED_OUT when none came.
        /// </summary>
        public static UInt32 cwbDQ_Read(IntPtr queueHandle, IntPtr dataHandle, Int32 waitTime, IntPtr errorHandle)
        {
            DateTime end = waitTime < 0 ? DateTime.MaxValue : DateTime.Now.AddSeconds(waitTime);
            lock (s_lock)
            {
                while (true)
                {
                    string key;
                    DataInfo data;
                    if (!s_queues.TryGetValue(queueHandle, out key) || !s_datas.TryGetValue(dataHandle, out data) || data.Buffer == null)
                    {
                        return Fail(errorHandle, CWB_INVALID_HANDLE, "invalid queue or data handle");
                    }
                    Queue<byte[]> records = s_records[key];
                    if (records.Count > 0)
                    {
                        byte[] record = records.Dequeue();
                        int length = (int)Math.Min((ulong)record.Length, Math.Min(data.Length, (ulong)data.Buffer.Length));
                        Array.Copy(record, data.Buffer, length);
                        return CWB_OK;
                    }
                    TimeSpan left = end - DateTime.Now;
                    if (left <= TimeSpan.Zero)
                    {
                        return CWBDQ_TIMED_OUT;
                    }
                    Monitor.Wait(s_lock, left > TimeSpan.FromSeconds(1) ? TimeSpan.FromSeconds(1) : left);
                }
            }
        }

        /// <summary>
        /// EBCDIC (CCSID 37) bytes to ASCII text bytes.
        /// </summary>
        public static byte[] EBCDIC_2_ASCII(byte[] buffer)
        {
            string text = Encoding.GetEncoding(37).GetString(buffer);
            return Encoding.ASCII.GetBytes(text);
        }
    }
}

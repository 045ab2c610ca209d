/*
 * Shared static helpers used across the framework. Most value access goes through the GetDataValue
 * overloads, which return a default for missing or empty input. For numeric kinds they pass the
 * text through GetTypeCheckValue, so the Convert call in the typed getters and BindSqlParameter
 * helpers gets parsable text. Logging helpers build a DJLogInfo for the DJLogService singleton,
 * and write to the console when a DJConstant switch allows it. ProcessorSocketEventSend and
 * ProcessorSocketEventReceive mirror each other over a length-prefixed binary frame, which
 * SocketEventSplitReceiveMessage cuts from a byte stream. The HTTP helpers build requests alike in
 * sync and async form and retry backup hosts found by ParseRequestUrl.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Net;
using System.Net.Cache;
using System.Threading;
using System.Configuration.Install;
using System.Xml;
using System.Xml.XPath;
using System.Web;

namespace ZentaVio
{
    public class FenroDex
    {
        /// <summary>
        /// A 32-character alphabet: the 5-bit value 0..31 picks a character in ToBase32String, and
        /// IndexOf reverses the mapping in FromBase32String. Reordering it makes strings encoded
        /// earlier decode to different bytes.
        /// </summary>
        static string Base32ValidChars = "QAZ2WSX3EDC4RFV5TGB6YHN7UJM8K9LP";
        /// <summary>
        /// The invalid file-name characters are escaped so they can sit inside a regex character
        /// class.
        /// </summary>
        static string FileNameInvalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
        /// <summary>
        /// Two alternatives: invalid characters followed by one or more dots at the end of the
        /// text, or any run of invalid characters. Example: "report.." ends as "report_", and "a:b"
        /// becomes "a_b".
        /// </summary>
        static string FileNameInvalidCharsRegexString = string.Format("([{0}]*\\.+$)|([{0}]+)", FileNameInvalidChars);
        /// <summary>
        /// Built and compiled once, then reused by every GetValidFileName call.
        /// </summary>
        static Regex FileNameInvalidCharsRegex = new Regex(FileNameInvalidCharsRegexString, RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Sends a message through DaemonLog at level 3 with date, time and address flags but no
        /// WRITEFILE flag. An empty fileName falls back to the service's AllLog name.
        /// </summary>
        public static void Trace(string str, string fileName)
        {
            int type = DJLogService.DATE | DJLogService.TIME | DJLogService.ADDRESS;
            DJLogService log = DJSingleton<DJLogService>.Instance();
            if (log != null)
            {
                DJLogInfo logInfo = new DJLogInfo();
                logInfo.Mesg = str;
                logInfo.Type = type;
                logInfo.Level = 3;
                logInfo.Cate = log.AllCate;
                logInfo.Log = (string.IsNullOrEmpty(fileName)) ? log.AllLog : fileName;

                log.DaemonLog(logInfo);
            }
        }

        public static void Trace(StringBuilder sb, string fileName)
        {
            Trace(sb.ToString(), fileName);
        }

        /// <summary>
        /// A named service selects category "service" with the service name as log name; otherwise
        /// the service's AllCate and AllLog are used. Mode is always 1.
        /// </summary>
        public static void Log(string str, int level = DJLogLevel.PRIORITY_LEVEL10, string service = null)
        {
            DJLogService log = DJSingleton<DJLogService>.Instance();
            string cate = (!string.IsNullOrEmpty(service)) ? "service" : log.AllCate;
            service = (!string.IsNullOrEmpty(service)) ? service : log.AllLog;

            Log(str, level, cate, service, 1);
        }

        public static void Log(StringBuilder sb, int level = DJLogLevel.PRIORITY_LEVEL10, string service = null)
        {
            Log(sb.ToString(), level, service);
        }

        public static void Log(string str, int level, string cate, string service)
        {
            Log(str, level, cate, service, 1);
        }

        public static void Log(StringBuilder sb, int level, string cate, string service)
        {
            Log(sb, level, cate, service, 1);
        }

        public static void Log(StringBuilder sb, int level, string cate, string service, int mode)
        {
            Log(sb.ToString(), level, cate, service, mode);
        }

        /// <summary>
        /// Builds one log record and sends it to up to three sinks, each enabled by its own
        /// DJConstant switch.
        /// </summary>
        public static void Log(string str, int level, string cate, string service, int mode)
        {
            // Unlike Trace, the flags include WRITEFILE.
            int type = DJLogService.DATE | DJLogService.TIME | DJLogService.ADDRESS | DJLogService.WRITEFILE;
            DJLogInfo logInfo = new DJLogInfo();
            logInfo.Mode = mode;
            logInfo.Mesg = str;
            logInfo.Type = type;
            logInfo.Level = level;
            logInfo.Cate = cate;
            logInfo.Log = service;
            // Levels above 1000 also carry a period equal to level / 1000 with integer division,
            // so 5000 gives 5 and 1999 gives 1.
            if (level > 1000)
            {
                logInfo.Period = level / 1000;
            }

            DJLogService log = null;
            if (DJConstant.ZENTAVIOLOG == 1)
            {
                log = DJSingleton<DJLogService>.Instance();
                // The service log is written only when a log name is supplied.
                if (service != null)
                {
                    log.ServiceLog(logInfo);
                }
            }

            if (DJConstant.DJLIBRARYLOG == 1)
            {
                log = DJSingleton<DJLogService>.Instance();
                // The library log sink is used only when the Log member is set.
                if (log.Log != null)
                {
                    log.Log(logInfo);
                }
            }

            if (DJConstant.CONNSOLLOG == 1)
            {
                Console.WriteLine(str);
            }
        }

        /// <summary>
        /// Uses the same category and log rules as Log, then formats the exception and updates
        /// exception counters.
        /// </summary>
        public static void LogException(string str, Exception exception, int level = DJLogLevel.PRIORITY_LEVEL10, string service = null)
        {
            DJLogService log = DJSingleton<DJLogService>.Instance();
            string cate = (!string.IsNullOrEmpty(service)) ? "service" : log.AllCate;
            service = (!string.IsNullOrEmpty(service)) ? service : log.AllLog;

            LogException(str, exception, level, cate, service);
        }

        public static void LogException(StringBuilder sb, Exception exception, int level = DJLogLevel.PRIORITY_LEVEL10, string service = null)
        {
            LogException(sb.ToString(), exception, level, service);
        }

        /// <summary>
        /// The text is the caller's message, a blank line and the FormatException output, written
        /// through Log. SetExceptionCountInfo then records the exception in the log service.
        /// </summary>
        public static void LogException(string str, Exception exception, int level, string cate, string service)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}", str);
            sb.AppendFormat("{0}{1}", "\r\n", "\r\n");
            sb.AppendFormat("{0}", FormatException(exception));
            Log(sb.ToString(), level, cate, service);

            DJLogService log = DJSingleton<DJLogService>.Instance();
            log.SetExceptionCountInfo(exception);
        }

        public static void LogException(StringBuilder sb, Exception exception, int level, string cate, string service)
        {
            LogException(sb.ToString(), exception, level, cate, service);
        }

        public static void LogExceptionToOther(Exception ex, string errType, Dictionary<string, string> details)
        {
            DJLogService log = DJSingleton<DJLogService>.Instance();
            log.LogExceptionToOther(ex, errType, details);
        }

        /// <summary>
        /// A type of -1 gives mode 0, with no date, time or address flags; any other type is
        /// combined with those three flags. The record goes to GeneralLogInfo and then to
        /// DaemonLogToFile.
        /// </summary>
        public static void LogToFile(byte[] data, string cate, string log, int type, int level)
        {
            int mode = (type == -1) ? 0 : DJLogService.DATE | DJLogService.TIME | DJLogService.ADDRESS | type;
            DJLogService dJLog = DJSingleton<DJLogService>.Instance();

            if (dJLog != null)
            {
                DJLogInfo logInfo = new DJLogInfo();
                logInfo.Data = data;
                logInfo.Type = mode;
                logInfo.Cate = cate;
                logInfo.Log = log;
                logInfo.Level = level;
                // Same period rule as Log: levels above 1000 carry level / 1000.
                if (level > 1000)
                {
                    logInfo.Period = level / 1000;
                }
                dJLog.GeneralLogInfo(logInfo, string.Empty, 1);
                dJLog.DaemonLogToFile(logInfo);
            }
        }

        public static void LogToFile(byte[] data, string cate, string log, int type)
        {
            // Uses PRIORITY_LEVEL10 as the level.
            FenroDex.LogToFile(data, cate, log, type, DJLogLevel.PRIORITY_LEVEL10);
        }

        public static void LogToFile(string str, string cate, string log, int type, int level)
        {
            // String form of the byte-array writer: same mode rule, same period rule, same two
            // calls.
            int mode = (type == -1) ? 0 : DJLogService.DATE | DJLogService.TIME | DJLogService.ADDRESS | type;
            DJLogService dJLog = DJSingleton<DJLogService>.Instance();

            if (dJLog != null)
            {
                DJLogInfo logInfo = new DJLogInfo();
                logInfo.Mesg = str;
                logInfo.Type = mode;
                logInfo.Cate = cate;
                logInfo.Log = log;
                logInfo.Level = level;
                if (level > 1000)
                {
                    logInfo.Period = level / 1000;
                }
                dJLog.GeneralLogInfo(logInfo, string.Empty, 1);
                dJLog.DaemonLogToFile(logInfo);
            }
        }

        public static void LogToFile(string str, string cate, string log, int type = 0)
        {
            FenroDex.LogToFile(str, cate, log, type, DJLogLevel.PRIORITY_LEVEL10);
        }

        public static void LogToFile(StringBuilder sb, string cate, string log, int type, int level)
        {
            FenroDex.LogToFile(sb.ToString(), cate, log, type, level);
        }

        public static void LogToFile(StringBuilder sb, string cate, string log, int type = 0)
        {
            FenroDex.LogToFile(sb.ToString(), cate, log, type, DJLogLevel.PRIORITY_LEVEL10);
        }

        /// <summary>
        /// Lists type, source, message, stack trace, target site and inner exception, each followed
        /// by two CRLF pairs, then one line per Data entry. The inner exception is printed through
        /// its ToString.
        /// </summary>
        public static string FormatException(Exception expection)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Type:{0}{1}{2}", expection.GetType(), "\r\n", "\r\n");
            sb.AppendFormat("Source:{0}{1}{2}", expection.Source, "\r\n", "\r\n");
            sb.AppendFormat("Message:{0}{1}{2}", expection.Message, "\r\n", "\r\n");
            sb.AppendFormat("StackTrace:{0}{1}{2}", expection.StackTrace, "\r\n", "\r\n");
            sb.AppendFormat("TargetSite:{0}{1}{2}", expection.TargetSite, "\r\n", "\r\n");
            sb.AppendFormat("InnerException:{0}{1}{2}", expection.InnerException, "\r\n", "\r\n");
            sb.AppendFormat("ExceptionData:{0}", "\r\n");

            foreach (DictionaryEntry item in expection.Data)
            {
                sb.AppendFormat("Data:{0},Value:{1}{2}", item.Key, item.Value, "\r\n");
            }

            return sb.ToString();
        }

        /// <summary>
        /// A null or empty input returns "". The ampersand is replaced first so the ampersands of
        /// the entities added afterwards are not escaped again; "a&lt;b" becomes "a&amp;lt;b".
        /// </summary>
        public static string XmlEncode(string str)
        {
            string outStr = string.Empty;

            if (!string.IsNullOrEmpty(str))
            {
                outStr = str.Replace("&", "&amp;").Replace(">", "&gt;").Replace("<", "&lt;").Replace("\"", "&quot;").Replace("'", "&apos;");
                // Control characters 0x00 to 0x1F become _xNN_ tokens, except tab, line feed and
                // carriage return (0x09, 0x0A, 0x0D), which are left as they are.
                outStr = outStr.Replace("\x00", "_x00_").Replace("\x01", "_x01_").Replace("\x02", "_x02_").Replace("\x03", "_x03_").Replace("\x04", "_x04_");
                outStr = outStr.Replace("\x05", "_x05_").Replace("\x06", "_x06_").Replace("\x07", "_x07_").Replace("\x08", "_x08_");
                outStr = outStr.Replace("\x0B", "_x0B_").Replace("\x0C", "_x0C_").Replace("\x0E", "_x0E_").Replace("\x0F", "_x0F_");
                outStr = outStr.Replace("\x10", "_x10_").Replace("\x11", "_x11_").Replace("\x12", "_x12_").Replace("\x13", "_x13_");
                outStr = outStr.Replace("\x14", "_x14_").Replace("\x15", "_x15_").Replace("\x16", "_x16_").Replace("\x17", "_x17_");
                outStr = outStr.Replace("\x18", "_x18_").Replace("\x19", "_x19_").Replace("\x1A", "_x1A_").Replace("\x1B", "_x1B_");
                outStr = outStr.Replace("\x1C", "_x1C_").Replace("\x1D", "_x1D_").Replace("\x1E", "_x1E_").Replace("\x1F", "_x1F_");
            }

            return outStr;
        }

        /// <summary>
        /// The navigator is expected to sit on an element that has attributes. It is left on the
        /// last attribute, not on the element.
        /// </summary>
        public static Hashtable CreateHashTableFromXPathNavigator(XPathNavigator navi)
        {
            Hashtable itemMap = new Hashtable();

            navi.MoveToFirstAttribute();
            do
            {
                itemMap[navi.Name] = navi.Value;
            }
            while (navi.MoveToNextAttribute());

            return itemMap;
        }

        /// <summary>
        /// A null node gives null rather than an empty table; attribute names become keys with
        /// their values as strings.
        /// </summary>
        public static Hashtable CreateHashTableFormNode(XmlNode node)
        {
            Hashtable itemMap = null;

            if (node != null)
            {
                itemMap = new Hashtable();

                XmlAttributeCollection attrs = node.Attributes;
                foreach (XmlAttribute attr in attrs)
                {
                    itemMap[attr.Name] = attr.Value;
                }
            }

            return itemMap;
        }

        /// <summary>
        /// Parses "k1:v1,k2:v2" into two entries. Text after a second colon is dropped, so
        /// "t:12:30" stores "12" under "t". Every comma item needs a colon, because item[1] is read
        /// unconditionally. A null string gives null.
        /// </summary>
        public static Hashtable CreateHashTableFormString(string value)
        {
            Hashtable itemMap = null;

            if (value != null)
            {
                itemMap = new Hashtable();

                string[] attrs = value.Split(new char[] { ',' });
                string[] item;
                for (int i = 0; i < attrs.Length; i++)
                {
                    item = attrs[i].Split(new char[] { ':' });
                    itemMap[item[0]] = item[1];
                }
            }

            return itemMap;
        }

        /// <summary>
        /// Entries whose key is null or empty are skipped, and null values become "". A later
        /// duplicate key overwrites an earlier one.
        /// </summary>
        public static Hashtable CreateHashTableFormNameValueCollection(NameValueCollection iremMap)
        {
            Hashtable itemMap = new Hashtable();
            for (int i = 0; i < iremMap.Count; i++)
            {
                string key = GetDataValue(iremMap.GetKey(i), string.Empty, 0);
                string value = GetDataValue(iremMap.Get(i), string.Empty, 0);
                if (!string.IsNullOrEmpty(key))
                {
                    itemMap[key] = value;
                }
            }

            return itemMap;
        }

        /// <summary>
        /// With upper set, keys are upper-cased, so "id" and "ID" collapse into one entry and the
        /// later value wins.
        /// </summary>
        public static Hashtable CreateHashTableFormNameValueCollection(NameValueCollection iremMap, bool upper)
        {
            Hashtable itemMap = new Hashtable();
            for (int i = 0; i < iremMap.Count; i++)
            {
                string key = GetDataValue(iremMap.GetKey(i), string.Empty, 0);
                string value = GetDataValue(iremMap.Get(i), string.Empty, 0);
                if (!string.IsNullOrEmpty(key))
                {
                    key = (upper) ? key.ToUpper() : key;
                    itemMap[key] = value;
                }
            }

            return itemMap;
        }
        /// <summary>
        /// Writes one element whose attribute names get the given prefix. The key "TagName" is
        /// skipped and the key "cdata" becomes a CDATA body instead of an attribute. Attribute
        /// values are written without XML escaping, in the Hashtable's enumeration order.
        /// </summary>
        public static string CreateXmlStringFormHashTable(string tagName, Hashtable itemMap, string prefix)
        {
            string str = string.Empty;
            StringBuilder sb = new StringBuilder();
            string cdata = string.Empty;

            sb.AppendFormat("<{0} ", tagName);

            foreach (DictionaryEntry item in itemMap)
            {
                string key = item.Key as string;
                string value = item.Value as string;
                if (!string.IsNullOrEmpty(key) && key != "TagName")
                {
                    if (key == "cdata")
                    {
                        cdata = value as string;
                    }
                    else
                    {
                        // A value that is not a string becomes null through the as cast, and then
                        // "", so the attribute is still written, as ''.
                        value = GetDataValue(value, string.Empty, 0);
                        sb.AppendFormat(" {0}{1}='{2}'", prefix, key, value);
                    }
                }

            }

            // Example: tag "Q" with {a: "1"} gives "<Q  a='1' />"; adding cdata "x" gives "<Q
            // a='1' ><![CDATA[x]]></Q>".
            if (!string.IsNullOrEmpty(cdata))
            {
                sb.AppendFormat(" ><![CDATA[");
                sb.AppendFormat("{0}", cdata);
                sb.AppendFormat("]]></{0}>", tagName);
            }
            else
            {
                sb.AppendFormat(" />");
            }
            str = sb.ToString();

            return str;
        }

        /// <summary>
        /// Same as the prefixed overload without a prefix.
        /// </summary>
        public static string CreateXmlStringFormHashTable(string tagName, Hashtable itemMap)
        {
            string str = string.Empty;
            StringBuilder sb = new StringBuilder();
            string cdata = string.Empty;

            sb.AppendFormat("<{0} ", tagName);

            foreach (DictionaryEntry item in itemMap)
            {
                string key = item.Key as string;
                string value = item.Value as string;
                if (!string.IsNullOrEmpty(key) && key != "TagName")
                {
                    if (key == "cdata")
                    {
                        cdata = value as string;
                    }
                    else
                    {
                        value = GetDataValue(value, string.Empty, 0);
                        sb.AppendFormat(" {0}='{1}'", key, value);
                    }
                }
            }

            if (!string.IsNullOrEmpty(cdata))
            {
                sb.AppendFormat(" ><![CDATA[");
                sb.AppendFormat("{0}", cdata);
                sb.AppendFormat("]]></{0}>", tagName);
            }
            else
            {
                sb.AppendFormat(" />");
            }
            str = sb.ToString();

            return str;
        }

        /// <summary>
        /// The new element belongs to refeNode's document so it can be inserted there, but it is
        /// not inserted. Only attributes are copied; child nodes and text are not. A null source
        /// gives null.
        /// </summary>
        public static XmlNode CreateNodeFromNode(XmlNode refeNode, XmlNode sourceNode)
        {
            XmlNode tagetNode = null;
            XmlAttribute attribute = null;

            if (sourceNode != null)
            {
                tagetNode = refeNode.OwnerDocument.CreateNode(XmlNodeType.Element, sourceNode.Name, string.Empty);

                XmlAttributeCollection attrs = sourceNode.Attributes;
                foreach (XmlAttribute attr in attrs)
                {
                    if (!string.IsNullOrEmpty(attr.Name.ToString()) && attr.Value != null)
                    {
                        attribute = tagetNode.OwnerDocument.CreateAttribute(attr.Name);
                        attribute.Value = attr.Value;
                        tagetNode.Attributes.Append(attribute);
                    }
                }
            }

            return tagetNode;
        }

        /// <summary>
        /// Entries with an empty key or a null value are skipped, and keys and values are written
        /// through ToString. The element is created but not inserted.
        /// </summary>
        public static XmlNode CreateNodeFromHashTable(XmlNode refeNode, string tagName, Hashtable itemMap)
        {
            XmlNode tagetNode = null;
            XmlAttribute attribute = null;

            tagetNode = refeNode.OwnerDocument.CreateNode(XmlNodeType.Element, tagName, string.Empty);

            if (itemMap != null)
            {
                foreach (DictionaryEntry item in itemMap)
                {
                    if (!string.IsNullOrEmpty(item.Key.ToString()) && item.Value != null)
                    {
                        attribute = tagetNode.OwnerDocument.CreateAttribute(item.Key.ToString());
                        attribute.Value = item.Value.ToString();
                        tagetNode.Attributes.Append(attribute);
                    }
                }
            }

            return tagetNode;
        }

        /// <summary>
        /// Copies the entries as strings into target and overwrites keys it already has. Entries
        /// with a null key, a null value or an empty key text are left out.
        /// </summary>
        public static void HashtableClone(Hashtable source, Hashtable target)
        {
            string key = string.Empty;
            string value = string.Empty;

            foreach (DictionaryEntry item in source)
            {
                if (item.Key != null && item.Value != null)
                {
                    key = item.Key.ToString();
                    value = item.Value.ToString();
                    if (!string.IsNullOrEmpty(key))
                    {
                        target[key] = value;
                    }
                }
            }
        }

        /// <summary>
        /// Each pair is prefixed with '&amp;' and nothing is URL-encoded; {a: 1} gives "&amp;a=1".
        /// A null map gives "".
        /// </summary>
        public static string HashTableToUrl(Hashtable itemMap)
        {
            string item = string.Empty;
            StringBuilder sb = new StringBuilder();

            if (itemMap != null)
            {
                foreach (DictionaryEntry par in itemMap)
                {
                    sb.AppendFormat("&{0}={1}", par.Key, par.Value);
                }
            }

            item = sb.ToString();

            return item;
        }

        /// <summary>
        /// Null or empty input gives an empty array rather than one empty element. Empty pieces in
        /// between are kept, so "a,,b" gives three elements.
        /// </summary>
        public static string[] GetStringSplitArray(string value, char splitChar = ',')
        {
            string[] array = new string[0];

            if (!string.IsNullOrEmpty(value))
            {
                array = GetDataValue(value, string.Empty, 0).Split(new char[] { splitChar });
            }

            return array;
        }

        /// <summary>
        /// The single source of the current local time for GetCurrentDate and GetCurrentTime.
        /// </summary>
        public static DateTime GetNow()
        {
            return DateTime.Now;
        }

        [Obsolete("MD5已過時，不建議使用")]
        public static string GetMD5Hash(System.Security.Cryptography.MD5CryptoServiceProvider provider, byte[] buffer)
        {
            string hashCode = string.Empty;
            
            // A provider the caller passes in is used and left open; one created here is cleared
            // after hashing. The hash is returned as lowercase hex, 32 characters.
            bool hasProvider = (provider != null);
            provider = (provider == null) ? new System.Security.Cryptography.MD5CryptoServiceProvider() : provider;
            buffer = provider.ComputeHash(buffer);
            if (!hasProvider)
            {
                provider.Clear();
            }

            StringBuilder sb = new StringBuilder();
            foreach (byte data in buffer)
            {
                sb.Append(data.ToString("x2").ToLower());
            }
            hashCode = sb.ToString();

            return hashCode;
        }

        /// <summary>
        /// 取得現在日期時間
        /// </summary>
        public static string GetCurrentDate(int type = 0)
        {
            string str = string.Empty;

            DateTime now = FenroDex.GetNow();
            // The date starts as yyyyMMdd text, which DJDateInfo.GetDateInfo then reformats for
            // the requested type.
            str = string.Format("{0:yyyyMMdd}", now);
            str = DJDateInfo.GetDateInfo(str, type);
            return str;
        }

        /// <summary>
        /// 取得現在時間
        /// </summary>
        public static string GetCurrentTime(int type = 0)
        {
            string str = string.Empty;
            DateTime now = FenroDex.GetNow();
            // Time text with milliseconds, such as 09:05:03.120, reformatted by
            // DJDateInfo.GetTimeInfo for the requested type.
            str = string.Format("{0:HH:mm:ss.fff}", now);
            str = DJDateInfo.GetTimeInfo(str, type);
            return str;
        }

        /// <summary>
        /// Lock-free add: the value is read, the sum computed and stored only if location still
        /// holds the value read, otherwise the loop retries. Example: 5 plus 3 leaves 8 even when
        /// other threads update the same location at the same time.
        /// </summary>
        public static void OffsetValue(ref int location, int value)
        {
            while (true)
            {
                int i = location;
                int j = i + value;
                if (Interlocked.CompareExchange(ref location, j, i) == i)
                    break;
            }
        }

        /// <summary>
        /// Not atomic. When adding a positive size wraps past long.MaxValue the sum turns negative
        /// and smaller than data, so the counter restarts at 0 instead.
        /// </summary>
        public static void IncrementLong(ref long data, long size = 1)
        {
            if (data + size < data)
            {
                data = 0;
            }
            else
            {
                data = data + size;
            }
        }

        /// <summary>
        /// When subtracting a positive size wraps below long.MinValue the result exceeds data, and
        /// the counter is set to 0. No locking is used.
        /// </summary>
        public static void DecrementLong(ref long data, long size)
        {
            if (data - size > data)
            {
                data = 0;
            }
            else
            {
                data = data - size;
            }
        }

        /// <summary>
        /// Used for the task counters such as initOK and fail; an overflow past int.MaxValue
        /// restarts the counter at 0. Not atomic.
        /// </summary>
        public static void IncrementInt(ref int data, int size)
        {
            if (data + size < data)
            {
                data = 0;
            }
            else
            {
                data = data + size;
            }
        }

        /// <summary>
        /// A subtraction that wraps below int.MinValue sets the counter to 0.
        /// </summary>
        public static void DecrementInt(ref int data, int size)
        {
            if (data - size > data)
            {
                data = 0;
            }
            else
            {
                data = data - size;
            }
        }

        /// <summary>
        /// var1 >= var2
        /// </summary>
        public static bool GtSameFloat(double var1, double var2)
        {
            // Values within 1e-08 of each other count as equal, so 1.000000001 is treated as equal
            // to 1.
            return (FenroDex.SameFloat(var1, var2) || (var1 > var2));
        }

        /// <summary>
        /// var1 <= var2
        /// </summary>
        public static bool LtSameFloat(double var1, double var2)
        {
            return (FenroDex.SameFloat(var1, var2) || (var1 < var2));
        }

        /// <summary>
        /// var1 == var2
        /// </summary>
        public static bool SameFloat(double var1, double var2)
        {
            // An absolute tolerance of 1e-08, independent of the size of the values compared.
            return Math.Abs(var1 - var2) < 1e-08;
        }

        /// <summary>
        /// var1 == 0
        /// </summary>
        public static bool FloatIsZero(double var1)
        {
            // Anything closer to zero than 1e-08 counts as zero.
            return Math.Abs(var1) < 1e-08;
        }

        /// <summary>
        /// var1 >= 0
        /// </summary>
        public static bool FloatIsPositive(double var1)
        {
            // Values between 0 and 1e-08 are not positive under this rule, which agrees with
            // FloatIsZero.
            return var1 >= 1e-08;
        }

        /// <summary>
        /// var1 <= 0
        /// </summary>
        public static bool FloatIsNegative(double var1)
        {
            // Values between -1e-08 and 0 are not negative under this rule.
            return var1 <= -1e-08;
        }

        // (value * 10 ** square).ToString("F" + decimalSize.ToString())
        /// <summary>
        /// var1 為原來value
        /// </summary>
        public static string GetDoubleValue(string var1, int decimalSize, int square)
        {
            // Text that does not parse as a double becomes "0" before formatting.
            return FenroDex.GetDoubleValue(Convert.ToDouble(FenroDex.GetDataValue(var1, "0", DJConstant.NUMBERDOUBLE)), decimalSize, square);
        }

        // (value * 10 ** square).ToString("F" + decimalSize.ToString())
        /// <summary>
        /// var1 為原來value
        /// </summary>
        public static string GetDoubleValue(double var1, int decimalSize, int square)
        {
            StringBuilder sb = new StringBuilder();
            // Builds a format such as "{0:F2}"; the value is multiplied by 10 to the power square
            // first. Example: 1.2345 with 2 decimals and square 2 gives "123.45", and square -3
            // divides by 1000. The current culture decides the decimal separator.
            string temp = "{0:F" + decimalSize.ToString() + "}";
            sb.AppendFormat(temp, var1 * Math.Pow(10, square));
            return sb.ToString();
        }

        /// <summary>
        /// Loads the assembly by name; the result is null when the type is not found or is not a T.
        /// The type needs a public parameterless constructor.
        /// </summary>
        public static T CreateType<T>(string assembly, string typeName) where T : class
        {
            T obj = default(T);
            Assembly ass = Assembly.Load(assembly);
            Type objType = ass.GetType(typeName);
            if (objType != null)
            {
                object item = Activator.CreateInstance(objType);
                obj = item as T;
            }

            return obj;
        }

        /// <summary>
        /// The assembly attribute names an assembly to load; without it, assObj's assembly is used.
        /// The type attribute, or else the element name, is the full type name looked up there. obj
        /// stays null when no such type exists.
        /// </summary>
        public static void CreateType(XmlNode node, out Object obj, Object assObj = null)
        {
            obj = null;
            XmlAttribute attribute;

            Assembly ass = null;
            if ((attribute = node.Attributes["assembly"]) != null && attribute.Value != string.Empty)
            {
                ass = Assembly.Load(attribute.Value);
            }
            else
            {
                ass = Assembly.GetAssembly(assObj.GetType());
            }

            string typeName;
            if ((attribute = node.Attributes["type"]) != null && attribute.Value != string.Empty)
            {
                typeName = attribute.Value;
            }
            else
            {
                typeName = node.Name;
            }

            if (ass != null)
            {
                Type objType = ass.GetType(typeName);
                if (objType != null)
                {
                    obj = Activator.CreateInstance(objType);
                }
            }
        }

        /// <summary>
        /// Typed wrapper: null when nothing was created or the object is not a T.
        /// </summary>
        public static T CreateType<T>(XmlNode node, object assObj) where T : class
        {
            T obj = default(T);

            object instObj = null;
            FenroDex.CreateType(node, out instObj, assObj);
            if (instObj != null)
            {
                obj = instObj as T;
            }

            return obj;
        }

        /// <summary>
        /// Looks the type up only in the assembly that defines assObj's type.
        /// </summary>
        public static void CreateType(string typeStr, out Object obj, Object assObj)
        {
            obj = null;
            Assembly ass = Assembly.GetAssembly(assObj.GetType());
            Type objType = ass.GetType(typeStr);
            if (objType != null)
            {
                obj = Activator.CreateInstance(objType);
            }
        }

        public static T CreateType<T>(string typeStr, object assObj) where T : class
        {
            T obj = default(T);

            object instObj = null;
            FenroDex.CreateType(typeStr, out instObj, assObj);
            if (instObj != null)
            {
                obj = instObj as T;
            }

            return obj;
        }

        /// <summary>
        /// Looks the type up in an assembly the caller already holds.
        /// </summary>
        public static void CreateType(string typeStr, out Object obj, Assembly assem)
        {
            obj = null;
            Type objType = assem.GetType(typeStr);
            if (objType != null)
            {
                obj = Activator.CreateInstance(objType);
            }
        }

        public static T CreateType<T>(string typeStr, Assembly assem) where T : class
        {
            T obj = default(T);

            object instObj = null;
            FenroDex.CreateType(typeStr, out instObj, assem);
            if (instObj != null)
            {
                obj = instObj as T;
            }

            return obj;
        }

        /// <summary>
        /// Resolves the type the same way as CreateType(XmlNode, ...), but returns the Type without
        /// creating an instance.
        /// </summary>
        public static void CreateTypeObj(XmlNode node, out Type obj, object assObj)
        {
            obj = null;
            XmlAttribute attribute;

            Assembly ass = null;
            if ((attribute = node.Attributes["assembly"]) != null && attribute.Value != string.Empty)
            {
                ass = Assembly.Load(attribute.Value);
            }
            else
            {
                ass = Assembly.GetAssembly(assObj.GetType());
            }

            string typeName;
            if ((attribute = node.Attributes["type"]) != null && attribute.Value != string.Empty)
            {
                typeName = attribute.Value;
            }
            else
            {
                typeName = node.Name;
            }

            if (ass != null)
            {
                obj = ass.GetType(typeName);
            }
        }

        /// <summary>
        /// Reads the inner text of the first node matched by the XPath name relative to node. A
        /// missing node or empty text falls back to defValue.
        /// </summary>
        public static string GetNodeValue(XmlNode node, string name, string defValue, int type)
        {
            string value = defValue;

            if (node != null && !string.IsNullOrEmpty(name))
            {
                node = node.SelectSingleNode(name);
                if (node != null && !string.IsNullOrEmpty(node.InnerText))
                {
                    value = node.InnerText;
                }
            }

            if (type != DJConstant.VALUEDEFAULT)
            {
                // For numeric types, text that does not parse is replaced by defValue.
                value = FenroDex.GetTypeCheckValue(type, value, defValue);
            }

            return value;
        }

        /// <summary>
        /// Only null maps to SQL NULL; an empty string stays an empty string, unlike the numeric
        /// binders, which treat "" as NULL.
        /// </summary>
        public static SqlString BindSqlParameterString(string value)
        {
            SqlString str = SqlString.Null;

            if (value != null)
            {
                str = value;
            }

            return str;
        }

        /// <summary>
        /// Null or empty maps to SQL NULL. Non-numeric or out-of-range text such as "300" makes
        /// Convert throw.
        /// </summary>
        public static SqlByte BindSqlParameterByte(string value)
        {
            SqlByte data = SqlByte.Null;

            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToByte(value);
            }

            return data;
        }

        public static SqlInt16 BindSqlParameterInt16(string value)
        {
            SqlInt16 data = SqlInt16.Null;

            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToInt16(value);
            }

            return data;
        }

        public static SqlInt32 BindSqlParameterInt32(string value)
        {
            SqlInt32 data = SqlInt32.Null;

            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToInt32(value);
            }

            return data;
        }

        public static SqlInt64 BindSqlParameterInt64(string value)
        {
            SqlInt64 data = SqlInt64.Null;

            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToInt64(value);
            }

            return data;
        }

        public static SqlDouble BindSqlParameterDouble(string value)
        {
            SqlDouble data = SqlDouble.Null;

            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToDouble(value);
            }

            return data;
        }

        public static SqlDecimal BindSqlParameterDecimal(string value)
        {
            // The SqlInt32 null converts implicitly to a null SqlDecimal.
            SqlDecimal data = SqlInt32.Null;

            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToDecimal(value);
            }

            return data;
        }

        public static SqlDateTime BindSqlParameterDateTime(string value)
        {
            SqlDateTime data = SqlDateTime.Null;

            if (!string.IsNullOrEmpty(value))
            {
                // The text is parsed by DJDateInfo.ConvertDate. SqlDateTime accepts only years
                // 1753 through 9999, so an earlier date throws.
                DateTime dateTime;
                DJDateInfo.ConvertDate(value, out dateTime);
                data = new SqlDateTime(dateTime);
            }

            return data;
        }

        // 沒有自動補齊時間部分
        public static SqlDateTime BindSqlParameterDateTimeExt(DateTime dt)
        {
            SqlDateTime data = SqlDateTime.Null;

            // Wraps the value as given; no time part is added or changed.
            data = new SqlDateTime(dt);
            return data;
        }

        // 沒有自動補齊時間部分
        public static SqlDateTime BindSqlParameterDateTimeExt(string value)
        {
            SqlDateTime data = SqlDateTime.Null;

            if (!string.IsNullOrEmpty(value))
            {
                // Uses DateTime.TryParse with the current culture. Unparsable text stays SQL NULL;
                // the starting DateTime.Now is always replaced by TryParse.
                DateTime dateTime = DateTime.Now;
                if (DateTime.TryParse(value, out dateTime))
                {
                    data = new SqlDateTime(dateTime);
                }
            }

            return data;
        }

        // 沒有自動補齊時間部分
        public static SqlDateTime BindSqlParameterDateTimeExt(string value, string format)
        {
            SqlDateTime data = SqlDateTime.Null;

            if (!string.IsNullOrEmpty(value))
            {
                DateTime dateTime = DateTime.Now;
                // The text must match format exactly, apart from leading, trailing and inner white
                // space; the null provider means the current culture.
                if (DateTime.TryParseExact(value, format, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out dateTime))
                {
                    data = new SqlDateTime(dateTime);
                }
            }

            return data;
        }

        /// <summary>
        /// Returns SQL NULL when the key is absent. Single quotes are doubled, so O'Neil becomes
        /// O''Neil.
        /// </summary>
        public static SqlString BindSqlParameterString(Hashtable itemMap, string name)
        {
            SqlString data = SqlString.Null;

            if (itemMap.ContainsKey(name))
            {
                data = itemMap[name].ToString().Replace("'", "''");
            }

            return data;
        }

        /// <summary>
        /// The key must be present and its text non-empty; otherwise the result is SQL NULL. The
        /// text is not validated before Convert, so non-numeric text throws.
        /// </summary>
        public static SqlByte BindSqlParameterByte(Hashtable itemMap, string name)
        {
            SqlByte data = SqlByte.Null;

            if (itemMap.ContainsKey(name))
            {
                string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
                if (!string.IsNullOrEmpty(value))
                {
                    data = Convert.ToByte(value);
                }
            }

            return data;
        }

        public static SqlInt16 BindSqlParameterInt16(Hashtable itemMap, string name)
        {
            SqlInt16 data = SqlInt16.Null;

            if (itemMap.ContainsKey(name))
            {
                string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
                if (!string.IsNullOrEmpty(value))
                {
                    data = Convert.ToInt16(value);
                }
            }

            return data;
        }

        public static SqlInt32 BindSqlParameterInt32(Hashtable itemMap, string name)
        {
            SqlInt32 data = SqlInt32.Null;

            if (itemMap.ContainsKey(name))
            {
                string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
                if (!string.IsNullOrEmpty(value))
                {
                    data = Convert.ToInt32(value);
                }
            }

            return data;
        }

        public static SqlInt64 BindSqlParameterInt64(Hashtable itemMap, string name)
        {
            SqlInt64 data = SqlInt64.Null;

            if (itemMap.ContainsKey(name))
            {
                string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
                if (!string.IsNullOrEmpty(value))
                {
                    data = Convert.ToInt64(value);
                }
            }

            return data;
        }

        public static SqlDouble BindSqlParameterDouble(Hashtable itemMap, string name)
        {
            SqlDouble data = SqlDouble.Null;

            // Without a ContainsKey check a missing key still yields SQL NULL, because
            // GetDataValue returns the empty default.
            string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToDouble(value);
            }

            return data;
        }

        public static SqlDecimal BindSqlParameterDecimal(Hashtable itemMap, string name)
        {
            SqlDecimal data = SqlInt32.Null;

            string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
            if (!string.IsNullOrEmpty(value))
            {
                data = Convert.ToDecimal(value);
            }
            return data;
        }

        public static SqlDateTime BindSqlParameterDateTime(Hashtable itemMap, string name)
        {
            SqlDateTime data = SqlDateTime.Null;

            // Same date rules as the string overload.
            string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
            if (!string.IsNullOrEmpty(value))
            {
                DateTime dateTime;
                DJDateInfo.ConvertDate(value, out dateTime);
                data = new SqlDateTime(dateTime);
            }

            return data;
        }

        // 沒有自動補齊時間部分
        public static SqlDateTime BindSqlParameterDateTimeExt(Hashtable itemMap, string name)
        {
            SqlDateTime data = SqlDateTime.Null;

            // Culture-based TryParse as in the string overload; unparsable text stays SQL NULL.
            string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
            if (!string.IsNullOrEmpty(value))
            {
                DateTime dateTime = DateTime.Now;
                if (DateTime.TryParse(value, out dateTime))
                {
                    data = new SqlDateTime(dateTime);
                }
            }

            return data;
        }

        // 沒有自動補齊時間部分
        public static SqlDateTime BindSqlParameterDateTimeExt(Hashtable itemMap, string name, string format)
        {
            SqlDateTime data = SqlDateTime.Null;

            string value = FenroDex.GetDataValue(itemMap, name, string.Empty, DJConstant.VALUESTRING);
            if (!string.IsNullOrEmpty(value))
            {
                DateTime dateTime = DateTime.Now;
                if (DateTime.TryParseExact(value, format, null, System.Globalization.DateTimeStyles.AllowWhiteSpaces, out dateTime))
                {
                    data = new SqlDateTime(dateTime);
                }
            }

            return data;
        }
        public static string GetArrayValue(string[] datas, int index, string defaultValue)
        {
            // An index beyond the array, or an empty element, gives defaultValue.
            string value = defaultValue;

            if (datas.Length > index)
            {
                value = FenroDex.GetDataValue(datas[index], defaultValue, DJConstant.VALUESTRING);
            }

            return value;
        }

        public static Int16 GetDataValueShort(XmlNode node, string name, string defValue)
        {
            // Text is checked as an int before conversion, so "12.00" becomes 12 and "abc" becomes
            // the default. A value that fits an int but not a short, such as "70000", still makes
            // Convert.ToInt16 throw.
            return Convert.ToInt16(FenroDex.GetDataValue(node, name, defValue, DJConstant.NUMBERINT));
        }

        public static Int16 GetDataValueShort(Hashtable itemMap, string name, string defValue)
        {
            return Convert.ToInt16(FenroDex.GetDataValue(itemMap, name, defValue, DJConstant.NUMBERINT));
        }

        public static Int16 GetDataValueShort(Dictionary<string, string> itemDic, string name, string defValue)
        {
            return Convert.ToInt16(FenroDex.GetDataValue(itemDic, name, defValue, DJConstant.NUMBERINT));
        }

        public static Int16 GetDataValueShort(string value, string defValue)
        {
            return Convert.ToInt16(FenroDex.GetDataValue(value, defValue, DJConstant.NUMBERINT));
        }

        public static int GetDataValueInt(XmlNode node, string name, string defValue = "0")
        {
            // Defaults to "0". Whole-number text with a zero fraction passes: "15.000" converts to
            // 15, while "15.5" gives the default.
            return Convert.ToInt32(FenroDex.GetDataValue(node, name, defValue, DJConstant.NUMBERINT));
        }

        public static int GetDataValueInt(Hashtable itemMap, string name, string defValue)
        {
            // Same rule for a Hashtable entry.
            return Convert.ToInt32(FenroDex.GetDataValue(itemMap, name, defValue, DJConstant.NUMBERINT));
        }

        public static int GetDataValueInt(Dictionary<string, string> itemDic, string name, string defValue)
        {
            return Convert.ToInt32(FenroDex.GetDataValue(itemDic, name, defValue, DJConstant.NUMBERINT));
        }

        /// <summary>
        /// Same rule for a bare string.
        /// </summary>
        public static int GetDataValueInt(string value, string defValue = "0")
        {
            return Convert.ToInt32(FenroDex.GetDataValue(value, defValue, DJConstant.NUMBERINT));
        }

        public static float GetDataValueSingle(XmlNode node, string name, string defValue)
        {
            // Text that float.TryParse rejects becomes the default before conversion.
            return Convert.ToSingle(FenroDex.GetDataValue(node, name, defValue, DJConstant.NUMBERSINGLE));
        }

        public static float GetDataValueSingle(Hashtable itemMap, string name, string defValue)
        {
            return Convert.ToSingle(FenroDex.GetDataValue(itemMap, name, defValue, DJConstant.NUMBERSINGLE));
        }

        public static float GetDataValueSingle(Dictionary<string, string> itemDic, string name, string defValue)
        {
            return Convert.ToSingle(FenroDex.GetDataValue(itemDic, name, defValue, DJConstant.NUMBERSINGLE));
        }

        public static float GetDataValueSingle(string value, string defValue = "0")
        {
            return Convert.ToSingle(FenroDex.GetDataValue(value, defValue, DJConstant.NUMBERSINGLE));
        }

        public static double GetDataValueDouble(XmlNode node, string name, string defValue)
        {
            // Text that double.TryParse rejects becomes the default before conversion.
            return Convert.ToDouble(FenroDex.GetDataValue(node, name, defValue, DJConstant.NUMBERDOUBLE));
        }

        public static double GetDataValueDouble(Hashtable itemMap, string name, string defValue)
        {
            return Convert.ToDouble(FenroDex.GetDataValue(itemMap, name, defValue, DJConstant.NUMBERDOUBLE));
        }

        public static double GetDataValueDouble(Dictionary<string, string> itemDic, string name, string defValue)
        {
            return Convert.ToDouble(FenroDex.GetDataValue(itemDic, name, defValue, DJConstant.NUMBERDOUBLE));
        }

        public static double GetDataValueDouble(string value, string defValue = "0")
        {
            return Convert.ToDouble(FenroDex.GetDataValue(value, defValue, DJConstant.NUMBERDOUBLE));
        }

        public static decimal GetDataValueDecimal(XmlNode node, string name, string defValue)
        {
            // Text that decimal.TryParse rejects becomes the default before conversion.
            return Convert.ToDecimal(FenroDex.GetDataValue(node, name, defValue, DJConstant.NUMBERDECIMAL));
        }

        public static decimal GetDataValueDecimal(Hashtable itemMap, string name, string defValue)
        {
            return Convert.ToDecimal(FenroDex.GetDataValue(itemMap, name, defValue, DJConstant.NUMBERDECIMAL));
        }

        public static decimal GetDataValueDecimal(Dictionary<string, string> itemDic, string name, string defValue)
        {
            return Convert.ToDecimal(FenroDex.GetDataValue(itemDic, name, defValue, DJConstant.NUMBERDECIMAL));
        }

        public static decimal GetDataValueDecimal(string value, string defValue = "0")
        {
            return Convert.ToDecimal(FenroDex.GetDataValue(value, defValue, DJConstant.NUMBERDECIMAL));
        }

        public static long GetDataValueLong(XmlNode node, string name, string defValue)
        {
            // Checked as a long, so "3000000000", which is too large for an int, converts
            // correctly.
            return Convert.ToInt64(FenroDex.GetDataValue(node, name, defValue, DJConstant.NUMBERLONG));
        }

        public static long GetDataValueLong(Hashtable itemMap, string name, string defValue)
        {
            return Convert.ToInt64(FenroDex.GetDataValue(itemMap, name, defValue, DJConstant.NUMBERLONG));
        }

        public static long GetDataValueLong(Dictionary<string, string> itemDic, string name, string defValue)
        {
            return Convert.ToInt64(FenroDex.GetDataValue(itemDic, name, defValue, DJConstant.NUMBERLONG));
        }

        public static long GetDataValueLong(string value, string defValue = "0")
        {
            return Convert.ToInt64(FenroDex.GetDataValue(value, defValue, DJConstant.NUMBERLONG));
        }

        public static double GetDataValue(double value, double defValue)
        {
            double data = value;

            // NaN and either infinity are replaced by defValue.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                data = defValue;
            }

            return data;
        }

        /// <summary>
        /// Reads an attribute. A missing node, an empty name, a missing attribute or an empty value
        /// all give defValue. The type check is applied afterwards, to the default as well.
        /// </summary>
        public static string GetDataValue(XmlNode node, string name, string defValue = "", int type = DJConstant.VALUEDEFAULT)
        {
            string value = defValue;
            XmlAttribute attribute;

            // The attribute lookup runs inside the condition, so it is skipped when node is null
            // or name is empty.
            if (node != null && !string.IsNullOrEmpty(name) &&
                (attribute = node.Attributes[name]) != null && !string.IsNullOrEmpty(attribute.Value))
            {
                value = attribute.Value;
            }

            if (type != DJConstant.VALUEDEFAULT)
            {
                value = FenroDex.GetTypeCheckValue(type, value, defValue);
            }

            return value;
        }

        /// <summary>
        /// Any stored object is read through ToString; null or empty text falls back to defValue.
        /// </summary>
        public static string GetDataValue(Hashtable itemMap, string name, string defValue = "", int type = DJConstant.VALUEDEFAULT)
        {
            string value = defValue;

            if (itemMap != null && !string.IsNullOrEmpty(name))
            {
                object objItem = itemMap[name];
                if (objItem != null)
                {
                    string strItem = objItem.ToString();
                    if (!string.IsNullOrEmpty(strItem))
                    {
                        value = strItem;
                    }
                }
            }

            if (type != DJConstant.VALUEDEFAULT)
            {
                value = FenroDex.GetTypeCheckValue(type, value, defValue);
            }

            return value;
        }

        /// <summary>
        /// A missing key or an empty value gives defValue.
        /// </summary>
        public static string GetDataValue(Dictionary<string, string> itemDic, string name, string defValue = "", int type = DJConstant.VALUEDEFAULT)
        {
            string value = defValue;

            if (itemDic != null && !string.IsNullOrEmpty(name) && itemDic.ContainsKey(name) && !string.IsNullOrEmpty(itemDic[name]))
            {
                value = itemDic[name];
            }

            if (type != DJConstant.VALUEDEFAULT)
            {
                value = FenroDex.GetTypeCheckValue(type, value, defValue);
            }

            return value;
        }

        public static string GetDataValue(string value, string defValue = "", int type = DJConstant.VALUEDEFAULT)
        {
            // Null or empty input gives defValue; otherwise the text is returned, after the type
            // check when a type is given.
            string data = (!string.IsNullOrEmpty(value)) ? value : defValue;

            if (type != DJConstant.VALUEDEFAULT)
            {
                data = FenroDex.GetTypeCheckValue(type, data, defValue);
            }

            return data;
        }

        public static string GetDataValueDoubleToString(double value)
        {
            // Prints up to 20 decimals without trailing zeros: 1.50 gives "1.5" and 2.0 gives "2".
            // The current culture decides the separator.
            return value.ToString("0.####################");
        }

        public static double GetCalcDataValueDouble(double value, int digit)
        {
            double data = value;

            if (digit >= 0)
            {
                // Math.Round rounds halves to even by default, so 2.5 at 0 digits gives 2. A
                // negative digit uses DJConstant.DOUBLEDEFAULTDIGIT.
                data = Math.Round(value, digit);
            }
            else
            {
                data = Math.Round(value, DJConstant.DOUBLEDEFAULTDIGIT);
            }

            return data;
        }

        public static double GetCalcDataValueDouble(double value)
        {
            return FenroDex.GetCalcDataValueDouble(value, -1);
        }

        /// <summary>
        /// Returns text the later Convert call can accept. For int and long kinds, a number with an
        /// all-zero fraction is cut to its integer part: "15.000" and "15." give "15", while "15.5"
        /// and "1.2.3" give defValue. Other type codes pass the text through unchanged.
        /// </summary>
        public static string GetTypeCheckValue(int type, string data, string defValue)
        {
            string value = data;

            switch (type)
            {
                case DJConstant.NUMBERINT:
                    int nInt = 0;
                    if (!int.TryParse(value, out nInt))
                    {
                        // Exactly two parts are needed; the integer part is checked again by
                        // recursion, so ".0" gives "", which fails and falls to defValue.
                        string[] s = value.Split('.');
                        if (s.Length == 2 && string.IsNullOrEmpty(FenroDex.GetArrayValue(s, 1, string.Empty).TrimEnd(new char[] { '0' })))
                        {
                            value = FenroDex.GetTypeCheckValue(type, s[0], defValue);
                        }
                        else
                        {
                            value = defValue;
                        }
                    }
                    break;

                case DJConstant.NUMBERLONG:
                    long nLong = 0;
                    if (!long.TryParse(value, out nLong))
                    {
                        string[] s = value.Split('.');
                        if (s.Length == 2 && string.IsNullOrEmpty(FenroDex.GetArrayValue(s, 1, string.Empty).TrimEnd(new char[] { '0' })))
                        {
                            value = FenroDex.GetTypeCheckValue(type, s[0], defValue);
                        }
                        else
                        {
                            value = defValue;
                        }
                    }
                    break;
                case DJConstant.NUMBERSINGLE:
                    float nFloat = 0;
                    // float, double and decimal use their own TryParse with the current culture
                    // and no fraction trimming.
                    if (!float.TryParse(value, out nFloat))
                    {
                        value = defValue;
                    }
                    break;

                case DJConstant.NUMBERDOUBLE:
                    double nDouble = 0;
                    if (!double.TryParse(value, out nDouble))
                    {
                        value = defValue;
                    }
                    break;

                case DJConstant.NUMBERDECIMAL:
                    decimal nDecimal = 0;
                    if (!decimal.TryParse(value, out nDecimal))
                    {
                        value = defValue;
                    }
                    break;
            }

            return value;
        }

        /// <summary>
        /// Returns the value for key, first storing a new U when the key is missing, so the result
        /// is never a missing-key error. No locking is used.
        /// </summary>
        public static U GetDictionaryValue<T, U>(Dictionary<T, U> datas, T key) where U : new()
        {
            U value = default(U);
            if (!datas.ContainsKey(key))
            {
                datas[key] = new U();
            }
            value = datas[key];

            return value;
        }

        /// <summary>
        /// Same get-or-add for a Hashtable; an existing value of another type makes the as cast
        /// return null.
        /// </summary>
        public static U GetDictionaryValue<U>(Hashtable datas, string key) where U : class, new()
        {
            U value = default(U);
            if (!datas.ContainsKey(key))
            {
                datas[key] = new U();
            }
            value = datas[key] as U;

            return value;
        }

        /// <summary>
        /// Numbers longer than size keep their leading digits: 123456 with size 4 gives "1234", and
        /// 42 with size 5 gives "00042". The sign counts as a character, so -5 with size 3 gives
        /// "0-5".
        /// </summary>
        public static string FormatNumber(long value, int size)
        {
            String str = String.Empty;

            string temp = value.ToString();
            if (temp.Length > size)
            {
                str = temp.Substring(0, size);
            }
            else
            {
                str = temp.PadLeft(size, '0');
            }

            return str;
        }

        /// <summary>
        /// Fixed-width text: longer input is cut to size and shorter input padded with spaces on
        /// the right.
        /// </summary>
        public static string FormatString(string str, int size)
        {
            String temp = String.Empty;

            if (str.Length > size)
            {
                temp = str.Substring(0, size);
            }
            else
            {
                temp = str.PadRight(size, ' ');
            }

            return temp;
        }

        /// <summary>
        /// Always returns exactly len characters. Example: "ABCDE" with index 3 and len 4 gives "DE
        /// "; an index at or beyond the end gives all spaces.
        /// </summary>
        public static string GetSubstring(string mesg, int index, int len)
        {
            String str = String.Empty;

            if (mesg.Length >= (index + len))
            {
                str = mesg.Substring(index, len);
            }
            else if (mesg.Length > index)
            {
                int copyLen = Math.Min(mesg.Length - index, len);
                if (index >= 0 && copyLen > 0)
                {
                    str = mesg.Substring(index, copyLen);
                }
            }

            str = str.PadRight(len, ' ');
            return str;
        }

        /// <summary>
        /// Every space is removed, including spaces inside the field.
        /// </summary>
        public static string GetRecordString(string record, int index, int len)
        {
            return FenroDex.GetSubstring(record, index, len).Replace(" ", "");
        }

        /// <summary>
        /// Removes spaces, plus signs and leading zeros: "+0012" gives 12. An all-zero field
        /// becomes "", which falls back to "0".
        /// </summary>
        public static int GetRecordInt(string record, int index, int len)
        {
            string str = FenroDex.GetSubstring(record, index, len).Replace(" ", "").Replace("+", "").TrimStart(new char[] { '0' });
            return FenroDex.GetDataValueInt(str, "0");
        }

        /// <summary>
        /// Same cleanup as GetRecordInt, then double parsing with default "0".
        /// </summary>
        public static double GetRecordDouble(string record, int index, int len)
        {
            string str = FenroDex.GetSubstring(record, index, len).Replace(" ", "").Replace("+", "").TrimStart(new char[] { '0' });
            return FenroDex.GetDataValueDouble(str, "0");
        }

        public static Hashtable GetUrlParameter(string query)
        {
            // Keys keep their case and values are decoded as UTF-8.
            return FenroDex.GetUrlParameter(query, false);
        }
        public static Hashtable GetUrlParameter(string query, bool upper)
        {
            return FenroDex.GetUrlParameter(query, upper, Encoding.UTF8);
        }
        /// <summary>
        /// Null input is treated as "". A null encoding means UTF-8. Parse failures are logged and
        /// return the empty table built at the start.
        /// </summary>
        public static Hashtable GetUrlParameter(string query, bool upper, Encoding encoding)
        {
            Hashtable htDic = new Hashtable();
            try
            {
                query = FenroDex.GetDataValue(query, string.Empty, 0);
                NameValueCollection qDic = null;
                if (encoding == null)
                {
                    qDic = HttpUtility.ParseQueryString(query, Encoding.UTF8);
                }
                else
                {
                    qDic = HttpUtility.ParseQueryString(query, encoding);
                }
                htDic = FenroDex.CreateHashTableFormNameValueCollection(qDic, upper);
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetUrlParameter() Error ({0})", query);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return htDic;
        }

        /// <summary>
        /// Creates the attribute when missing and overwrites it otherwise; a null node, name or
        /// value does nothing.
        /// </summary>
        public static void SetAttribute(XmlNode node, string name, string value)
        {
            if (node != null && name != null && value != null)
            {
                XmlAttribute attribute = null;
                if ((attribute = node.Attributes[name]) == null)
                {

                    attribute = node.OwnerDocument.CreateAttribute(name);
                    node.Attributes.Append(attribute);
                }
                attribute.Value = value;
            }
        }

        /// <summary>
        /// A null encoding means UTF-16 little-endian, Encoding.Unicode; no byte-order mark is
        /// written.
        /// </summary>
        public static void WriteStringToStream(string value, Stream stream, Encoding encoding)
        {
            Encoding coding = (encoding == null) ? Encoding.Unicode : encoding;
            byte[] buffer = coding.GetBytes(value);

            stream.Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Needs a stream with a known Length; it reads from the current position with a buffer of
        /// Length bytes, and the same default encoding as WriteStringToStream.
        /// </summary>
        public static string ReadStringFromStream(Stream stream, Encoding encoding)
        {
            Encoding coding = (encoding == null) ? Encoding.Unicode : encoding;
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);

            return coding.GetString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Asks Windows for the system message text of the error code. CRLF pairs are removed,
        /// "Unknown" is kept when no text is found, and showCode appends the code in parentheses.
        /// </summary>
        public static string GetLastWin32ErrorMessgaeByCode(int dwError, bool showCode)
        {
            String str = "Unknown";

            StringBuilder strBuilder = new StringBuilder(1024);
            int ret = DJKernel32.FormatMessage(DJKernel32.FormatMessageFlags.FORMAT_MESSAGE_IGNORE_INSERTS | DJKernel32.FormatMessageFlags.FORMAT_MESSAGE_FROM_SYSTEM, IntPtr.Zero, dwError, 0, strBuilder, strBuilder.Capacity, IntPtr.Zero);
            if (ret > 0)
            {
                str = strBuilder.ToString();
                str = str.Replace("\r\n", "");
            }

            if (showCode)
            {
                str = str + "(" + dwError + ")";
            }

            return str;
        }

        public static string GetLastWin32ErrorMessgae(bool showCode)
        {
            // Uses the error code the last P/Invoke call left for this thread.
            return FenroDex.GetLastWin32ErrorMessgaeByCode(Marshal.GetLastWin32Error(), showCode);
        }

        /// <summary>
        /// Reads count consecutive null-terminated ANSI strings starting at ptr. Even positions are
        /// keys and odd positions values: four strings "a","1","b","2" give {a: "1", b: "2"}. A
        /// pair whose key is empty is skipped.
        /// </summary>
        public static void ParseToStringMapFormUnmanagedPtr(IntPtr ptr, int count, Dictionary<string, string> dataMap, Encoding encoding)
        {
            StringBuilder strBuilder = new StringBuilder();
            StringBuilder keyBuilder = new StringBuilder();
            StringBuilder valueBuilder = new StringBuilder();
            Encoding coding = (encoding == null) ? Encoding.Default : encoding;

            for (int i = 0; i < count; i++)
            {
                strBuilder.Remove(0, strBuilder.Length);
                strBuilder.AppendFormat("{0}", Marshal.PtrToStringAnsi(ptr));
                // Moves past the string's encoded bytes plus one terminator byte, so the given
                // encoding must produce the same byte count as the ANSI code page the string was
                // read with.
                ptr = new IntPtr(ptr.ToInt64() + coding.GetBytes(strBuilder.ToString()).Length + 1);

                if (i % 2 == 1)
                {
                    valueBuilder.Remove(0, valueBuilder.Length);
                    valueBuilder.AppendFormat("{0}", strBuilder.ToString());
                    if (keyBuilder.Length > 0)
                    {
                        dataMap[keyBuilder.ToString()] = valueBuilder.ToString();
                    }
                }
                else
                {
                    keyBuilder.Remove(0, keyBuilder.Length);
                    keyBuilder.AppendFormat("{0}", strBuilder.ToString());
                }
            }
        }

        public static long GetSequNum(ref Int64 num)
        {
            // Cycles through 0..99999.
            return FenroDex.GetSequNum(ref num, 0, 99999);
        }

        public static long GetSequNum(ref Int64 num, long min, long max)
        {
            Int64 seq = 0;

            // num runs min+1, ..., max and then starts again at min: from 99999 the next value is
            // 0. No locking is used.
            num = (num >= max) ? min : (num + 1);
            // Whole seconds since year 1 times 100000 plus num, so within one second the last five
            // digits carry the counter. With T seconds and num 42 the result is T*100000+42.
            seq = DateTime.Now.Ticks / 10000000 * 100000 + num;

            return seq;
        }

        public static string GetToken(ref int token, int max = (int)DJConstant.DJ_SEQU_NUM)
        {
            // Atomic increment, reduced modulo max and appended to the current ticks as "ticks_n".
            // After the counter passes int.MaxValue it is negative, and so is the remainder.
            int temp = Interlocked.Increment(ref token);
            temp = temp % max;
            return DateTime.Now.Ticks + "_" + temp;
        }

        public static int CheckAndCreateDirectory(string directory)
        {
            int result = DJConstant.VALUEFALSE;

            // Empty input returns VALUEFALSE. An existing or newly created directory returns
            // VALUETRUE, and errors are logged with VALUEFALSE.
            if (!string.IsNullOrEmpty(directory))
            {
                try
                {
                    if (!System.IO.Directory.Exists(directory))
                    {
                        System.IO.Directory.CreateDirectory(directory);
                    }
                    result = DJConstant.VALUETRUE;
                }
                catch (Exception ex)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("FenroDex::CheckAndCreateDirectory() Error ({0}){1}", directory, ex.Message);
                    FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
                }
            }
            return result;
        }

        public static int CreateDirectory(string fileFullName)
        {
            int result = DJConstant.VALUEFALSE;

            try
            {
                // Creates the parent folder of a file path; nothing changes when it already
                // exists.
                FileInfo finfo = new FileInfo(fileFullName);
                System.IO.Directory.CreateDirectory(finfo.DirectoryName);
                result = DJConstant.VALUETRUE;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::CreateDirectory() Error ({0}){1}", fileFullName, ex.Message);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }
            return result;
        }

        public static string GetAppStartPath()
        {
            string str = null;
            string temp = AppDomain.CurrentDomain.BaseDirectory;

            // Removes one trailing backslash from the application base directory, so callers can
            // append "\\name".
            str = (temp.Substring(temp.Length - 1, 1) == "\\") ?
                    temp.Substring(0, temp.Length - 1) : temp;

            return str;
        }

        public static string GetExecutingAssemblyInfo()
        {
            string str = null;

            string startPath = FenroDex.GetAppStartPath();
            string pName = FenroDex.GetProcessName();
            // Reads the last write time of <start path>\<process name>.exe and formats it as date
            // and time.
            string fullName = startPath + "\\" + pName + ".exe";

            FileInfo fi = new FileInfo(fullName);
            DateTime datetime = fi.LastWriteTime;
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendFormat("{0} {1}", DJDateInfo.GetDateInfo(datetime, 0), DJDateInfo.GetTimeInfo(datetime, 0));
            str = strBuilder.ToString();

            return str;
        }

        public static string GetProcessName()
        {
            string str = null;

            // Drops only the last dot-separated part: "My.App.Svc" gives "My.App". A name without
            // a dot is returned as is.
            string[] strs = Process.GetCurrentProcess().ProcessName.Split(new char[] { '.' });
            str = strs[0];
            for (int i = 1; i < strs.Length - 1; i++)
            {
                str = str + "." + strs[i];
            }

            return str;
        }

        public static string GetFullFillName(string fileName)
        {
            return FenroDex.GetFullFillNameExt(fileName, DJConstant.CONFIGROOT);
        }

        /// <summary>
        /// Searches in a fixed order and returns the first file that exists: the name as given,
        /// then under the start path, then &lt;parent&gt;\config\, then
        /// &lt;parent&gt;\config\&lt;process name&gt;\. Returns "" when none exists. An empty
        /// configRoot means the application start path.
        /// </summary>
        public static string GetFullFillNameExt(string fileName, string configRoot)
        {
            string fullName = string.Empty;

            if (!string.IsNullOrEmpty(fileName))
            {
                string chkName = string.Empty;
                string path = string.Empty;

                string processName = FenroDex.GetProcessName();
                string startPath = string.IsNullOrEmpty(configRoot) ? FenroDex.GetAppStartPath() : configRoot;
                // The start path carries no trailing backslash, so GetDirectoryName gives its
                // parent: a start path ending in \bin gives the folder above bin.
                string basePath = Path.GetDirectoryName(@startPath);

                if (string.IsNullOrEmpty(chkName))
                {
                    path = fileName;
                    // The name as given is resolved against the current directory and stored as a
                    // full path.
                    if (File.Exists(path))
                    {
                        FileInfo fi = new FileInfo(path);
                        chkName = fi.FullName;
                    }
                }

                if (string.IsNullOrEmpty(chkName))
                {
                    path = string.Format(@"{0}\{1}", startPath, fileName);
                    if (File.Exists(path))
                    {
                        chkName = path;
                    }
                }

                if (string.IsNullOrEmpty(chkName))
                {
                    path = string.Format(@"{0}\config\{1}", basePath, fileName);
                    if (File.Exists(path))
                    {
                        chkName = path;
                    }
                }

                if (string.IsNullOrEmpty(chkName))
                {
                    path = string.Format(@"{0}\config\{1}\{2}", basePath, processName, fileName);
                    if (File.Exists(path))
                    {
                        chkName = path;
                    }
                }

                fullName = chkName;
            }

            return fullName;
        }

        public static string GetProcessConfigName(string processName)
        {
            string configName = null;
            processName = (!string.IsNullOrEmpty(processName)) ? processName : FenroDex.GetProcessName();
            // The process or service name plus ".xml" is resolved through the GetFullFillName
            // search.
            string name = string.Format("{0}.xml", processName);

            configName = FenroDex.GetFullFillName(name);

            return configName;
        }

        public static XmlNode GetProcessConfigNode(string processName)
        {
            XmlNode node = null;
            string startPath = FenroDex.GetAppStartPath();
            string pName = (!string.IsNullOrEmpty(processName)) ? processName : FenroDex.GetProcessName();
            // Unlike GetProcessConfigName, this loads only <start path>\<name>.xml, with no
            // search. External resolution is off, and errors are logged and return null.
            string fullName = startPath + "\\" + pName + ".xml";

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fullName);
                node = xmlDoc.DocumentElement;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetProcessConfigNode() Error {0}", ex.Message);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return node;
        }

        public static byte[] GetNetWorkByteFromHostInt16(Int16 data)
        {
            byte[] buffer = new byte[2];

            // Reorders to network order, big-endian, before taking the bytes: 1 becomes bytes 00
            // 01.
            data = IPAddress.HostToNetworkOrder(data);
            buffer = BitConverter.GetBytes(data);

            return buffer;
        }

        public static Int16 GetHostInt16FromNetWorkByte(byte[] buffer, int offset, int count)
        {
            Int16 data = 0;
            byte[] newbuf = new byte[2];

            // A short field is right-aligned into two zeroed bytes, so one byte 05 reads as 5.
            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);
            Int16 temp = BitConverter.ToInt16(newbuf, 0);
            data = IPAddress.NetworkToHostOrder(temp);

            return data;
        }

        public static UInt16 GetHostUInt16FromNetWorkByte(byte[] buffer, int offset, int count)
        {
            UInt16 data = 0;
            byte[] newbuf = new byte[2];

            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);

            // Reverses the big-endian bytes by hand, which gives the right value on a
            // little-endian host; the Int16 variant uses NetworkToHostOrder instead.
            byte[] temp = new byte[] { newbuf[1], newbuf[0] };
            data = BitConverter.ToUInt16(temp, 0);

            return data;
        }

        public static byte[] GetNetWorkByteFromHostFloat(float data)
        {
            byte[] buffer = new byte[4];

            byte[] temp = BitConverter.GetBytes(data);
            // The four float bytes are reversed into network order on a little-endian host.
            buffer = new byte[] { temp[3], temp[2], temp[1], temp[0] };

            return buffer;
        }

        public static float GetHostFloatFromNetWorkByte(byte[] buffer, int offset, int count)
        {
            byte[] newbuf = new byte[4];
            // Shorter input is right-aligned into four bytes before the bytes are reversed back.
            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);

            byte[] temp = new byte[] { newbuf[3], newbuf[2], newbuf[1], newbuf[0] };
            return BitConverter.ToSingle(temp, 0);
        }

        public static byte[] GetNetWorkByteFromHostInt32(int data)
        {
            byte[] buffer = new byte[4];

            // Four big-endian bytes; the socket frame's length fields are written with this.
            data = IPAddress.HostToNetworkOrder(data);
            buffer = BitConverter.GetBytes(data);

            return buffer;
        }

        public static int GetHostInt32FromNetWorkByte(byte[] buffer, int offset, int count)
        {
            int data = 0;
            byte[] newbuf = new byte[4];

            // Right-aligns up to four bytes, so a one-byte field is zero-extended: byte 07 reads
            // as 7.
            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);
            int temp = BitConverter.ToInt32(newbuf, 0);
            data = IPAddress.NetworkToHostOrder(temp);

            return data;
        }

        public static UInt32 GetHostUInt32FromNetWorkByte(byte[] buffer, int offset, int count)
        {
            UInt32 data = 0;
            byte[] newbuf = new byte[4];

            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);

            // Manual reversal, correct on little-endian hosts.
            byte[] temp = new byte[] { newbuf[3], newbuf[2], newbuf[1], newbuf[0] };
            data = BitConverter.ToUInt32(temp, 0);

            return data;
        }

        public static byte[] GetNetWorkByteFromHostInt64(long data)
        {
            byte[] buffer = new byte[8];

            // Eight big-endian bytes.
            data = IPAddress.HostToNetworkOrder(data);
            buffer = BitConverter.GetBytes(data);

            return buffer;
        }

        public static byte[] GetNetWorkByteFromHostDouble(double data)
        {
            byte[] buffer = new byte[8];

            byte[] temp = BitConverter.GetBytes(data);
            // The eight double bytes are reversed into network order on a little-endian host.
            buffer = new byte[] { temp[7], temp[6], temp[5], temp[4], temp[3], temp[2], temp[1], temp[0] };

            return buffer;
        }

        public static double GetHostDoubleFromNetWorkByte(byte[] buffer, int offset, int count)
        {
            double data = 0;
            byte[] newbuf = new byte[8];

            // Right-aligns up to eight bytes, then reverses them back for BitConverter.
            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);
            byte[] temp = new byte[] { newbuf[7], newbuf[6], newbuf[5], newbuf[4], newbuf[3], newbuf[2], newbuf[1], newbuf[0] };
            data = BitConverter.ToDouble(temp, 0);

            return data;
        }

        public static long GetHostInt64FromNetWorkByte(byte[] buffer, int offset, int count)
        {
            long data = 0;
            byte[] newbuf = new byte[8];

            // Right-aligns up to eight bytes and converts from network order.
            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);
            long temp = BitConverter.ToInt64(newbuf, 0);
            data = IPAddress.NetworkToHostOrder(temp);

            return data;
        }

        public static UInt64 GetHostUInt64FromNetWorkByte(byte[] buffer, int offset, int count)
        {
            UInt64 data = 0;
            byte[] newbuf = new byte[8];

            Array.Copy(buffer, offset, newbuf, newbuf.Length - count, count);

            // Manual reversal, correct on little-endian hosts.
            byte[] temp = new byte[] { newbuf[7], newbuf[6], newbuf[5], newbuf[4], newbuf[3], newbuf[2], newbuf[1], newbuf[0] };
            data = BitConverter.ToUInt64(temp, 0);

            return data;
        }

        [Obsolete("待淘汰，.net6不支援System.Configuration.Install")]
        public static bool ProcessStart(string[] args, string location, ref string fullConfigFile, ref bool runAsService)
        {
            // Returns false when the arguments asked for install or uninstall, which InstallHelper
            // has then carried out, or when that attempt threw. It also returns false when the
            // config file cannot be found. Otherwise it fills fullConfigFile and runAsService and
            // returns true.
            bool doIt = true;

            try
            {
                if (DJSvcInstaller.InstallHelper(location, args))
                {
                    doIt = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(FenroDex.FormatException(ex));
                doIt = false;
            }

            if (doIt)
            {
                string configFile = ProcessGetConfigFile(args);
                runAsService = FenroDex.ProcessIsRunAsService(args);
                fullConfigFile = FenroDex.GetProcessConfigName(configFile);
                // A missing config file is reported on the console and to the other-exception log
                // with its path.
                if (!System.IO.File.Exists(fullConfigFile))
                {
                    Console.WriteLine("File({0}) is Not Exists ", fullConfigFile);
                    doIt = false;

                    Dictionary<string, string> details = new Dictionary<string, string>();
                    details[DJLogDetailTag.Base_ClassName] = "FenroDex";
                    details[DJLogDetailTag.Base_MethodName] = "ProcessStart";
                    details[DJLogDetailTag.Base_ErrMsg] = "File not exists";
                    details[DJLogDetailTag.FILE_Path] = fullConfigFile;
                    FenroDex.LogExceptionToOther(null, DJLogDetailTag.Type_File, details);
                }
            }

            return doIt;
        }

        public static bool ProcessIsRunAsService(string[] args)
        {
            bool val = false;
            DJCmdLineArgs argsCmdLine = new DJCmdLineArgs(args);

            // Any non-empty s value, such as the one DJSvcInstaller.Install appends to ImagePath,
            // marks a run as a service.
            string value = argsCmdLine["s"];
            val = (!string.IsNullOrEmpty(value));

            return val;
        }

        public static string ProcessGetConfigFile(string[] args)
        {
            string configFile = string.Empty;
            DJCmdLineArgs argsCmdLine = new DJCmdLineArgs(args);

            string value = argsCmdLine["s"];
            if (args.Length > 0)
            {
                // The s value names the config; without it the first argument is used. No
                // arguments give "", which GetProcessConfigName turns into <process name>.xml.
                configFile = FenroDex.GetDataValue(value, args[0], DJConstant.VALUEDEFAULT);
            }

            return configFile;
        }

        public static string GetAssemblyXmlConfig(object obj)
        {
            string str = string.Empty;

            // The config sits next to the assembly and is named after the first dot-separated part
            // of the file name: "Zen.Core.dll" gives "Zen.xml".
            string location = System.Reflection.Assembly.GetAssembly(obj.GetType()).Location;
            string[] tags = Path.GetFileName(location).Split('.');
            string fileName = Path.Combine(Path.GetDirectoryName(location), tags[0] + ".xml");
            str = fileName;

            return str;
        }

        public static DJEventContent GetDJEventContent(DJEventHead head, Hashtable itemMap)
        {
            // Pairs with GetDJEventItemMap: the body is read from "contentBody" and the attached
            // object from "contentObj".
            return new DJEventContent()
            {
                Head = head,
                Body = FenroDex.GetDataValue(itemMap, "contentBody", null, DJConstant.VALUEDEFAULT),
                Obj = itemMap["contentObj"],
            };
        }

        public static Hashtable GetDJEventItemMap(DJEventContent content)
        {
            Hashtable itemMap = new Hashtable();
            // Stores the body and object under the keys GetDJEventContent reads back.
            itemMap["contentBody"] = content.Body;
            itemMap["contentObj"] = content.Obj;
            return itemMap;
        }

        /// <summary>
        /// Builds one frame: total length, kind, mode and type as big-endian integers; eight single
        /// bytes ID, Cookie, Token1, Token2, Token3, Urgent, TTL and Filter; key length and key;
        /// then the body. The body is the value length, the value and the message, filtered unless
        /// filterType is 255. The total length is written last over a placeholder. Returns the
        /// frame size.
        /// </summary>
        public static int ProcessorSocketEventSend(DJEventHead head, Hashtable itemMap, int filterType, out byte[] buffer)
        {
            int size = 0;
            int toSendLength = 0;
            byte[] toSend = new byte[0];
            byte[] data = new byte[0];
            MemoryStream outMemStream = new MemoryStream();

            // A null value or message is sent as empty text.
            string val = FenroDex.GetDataValue(head.Value, string.Empty, 0);
            byte[] valBytes = DJConstant.ENCODING.GetBytes(val);

            //////// Serialize Not Include TotalSize
            toSendLength = DJSocketEventHeadSize.ValueSize;
            // The value gets a length prefix; the message does not and simply runs to the end of
            // the body, which the receiver relies on.
            toSend = FenroDex.GetNetWorkByteFromHostInt32(valBytes.Length);
            outMemStream.Write(toSend, 0, toSendLength);

            toSend = valBytes;
            toSendLength = toSend.Length;
            outMemStream.Write(toSend, 0, toSendLength);

            string mesg = FenroDex.GetDataValue(head.Mesg, string.Empty, 0);
            toSend = DJConstant.ENCODING.GetBytes(mesg);
            toSendLength = toSend.Length;
            outMemStream.Write(toSend, 0, toSendLength);

            //// Event Body (Compress)
            outMemStream.Seek(0, SeekOrigin.Begin);
            // The body is copied out so it can be filtered as a whole.
            data = new byte[outMemStream.Length];
            outMemStream.Read(data, 0, data.Length);

            // 255 skips filtering; otherwise the filter chosen by head.Filter transforms the body,
            // and the receiver undoes it with the same byte.
            if (filterType != 255)
            {
                DJEventDataFilter filter = DJSingleton<DJEventDataFilter>.Instance();
                data = filter.ProcessOutData(data, head.Filter);
            }

            // The same stream is emptied and reused for the frame.
            outMemStream.SetLength(0);
            outMemStream.Seek(0, SeekOrigin.Begin);

            toSendLength = DJSocketEventHeadSize.TotalSize;
            // A zero placeholder keeps the header layout fixed until the real length is known.
            toSend = FenroDex.GetNetWorkByteFromHostInt32(0);
            outMemStream.Write(toSend, 0, toSendLength);

            toSendLength = DJSocketEventHeadSize.Kind;
            toSend = FenroDex.GetNetWorkByteFromHostInt32((int)head.Kind);
            outMemStream.Write(toSend, 0, toSendLength);

            toSendLength = DJSocketEventHeadSize.Mode;
            toSend = FenroDex.GetNetWorkByteFromHostInt32((int)head.Mode);
            outMemStream.Write(toSend, 0, toSendLength);

            toSendLength = DJSocketEventHeadSize.Type;
            toSend = FenroDex.GetNetWorkByteFromHostInt32((int)head.Type);
            outMemStream.Write(toSend, 0, toSendLength);

            // The eight single-byte header fields, in the order the receiver reads them.
            outMemStream.WriteByte(head.ID);
            outMemStream.WriteByte(head.Cookie);
            outMemStream.WriteByte(head.Token1);
            outMemStream.WriteByte(head.Token2);
            outMemStream.WriteByte(head.Token3);
            outMemStream.WriteByte(head.Urgent);
            outMemStream.WriteByte(head.TTL);
            outMemStream.WriteByte(head.Filter);

            // The key travels outside the filtered body, so it stays readable without the filter.
            string key = FenroDex.GetDataValue(head.Key, string.Empty, 0);
            byte[] keyBytes = DJConstant.ENCODING.GetBytes(key);

            toSendLength = DJSocketEventHeadSize.KeySize;
            toSend = FenroDex.GetNetWorkByteFromHostInt32(keyBytes.Length);
            outMemStream.Write(toSend, 0, toSendLength);

            toSendLength = keyBytes.Length;
            toSend = keyBytes;
            outMemStream.Write(toSend, 0, toSendLength);

            toSendLength = data.Length;
            toSend = data;
            outMemStream.Write(toSend, 0, toSendLength);

            // Goes back to the start and overwrites the placeholder with the full frame length,
            // header included.
            toSendLength = DJSocketEventHeadSize.TotalSize;
            toSend = FenroDex.GetNetWorkByteFromHostInt32((int)outMemStream.Length);
            outMemStream.Seek(0, SeekOrigin.Begin);
            outMemStream.Write(toSend, 0, toSendLength);

            outMemStream.Seek(0, SeekOrigin.Begin);
            buffer = new byte[outMemStream.Length];
            outMemStream.Read(buffer, 0, buffer.Length);
            outMemStream.Close();

            size = buffer.Length;

            return size;
        }

        /// <summary>
        /// Reverses ProcessorSocketEventSend for exactly one frame held in
        /// buffer[offset..offset+count). Key and value lengths are checked against the remaining
        /// bytes, and everything after the value is the message. The event name is derived from the
        /// ID byte.
        /// </summary>
        public static DJEventContent ProcessorSocketEventReceive(byte[] buffer, int offset, int count, int filterType)
        {
            DJEventContent eventContent = new DJEventContent();
            eventContent.Head = FenroDex.CreateEventHead(0, 0);

            int total = 0;
            byte[] lentgtBytes = new byte[0];
            MemoryStream inMemStream = new MemoryStream();

            // Flush original data
            inMemStream.Write(buffer, offset, count);
            // The frame is copied into a private stream and read from its start.
            inMemStream.Seek(0, SeekOrigin.Begin);

            total = DJSocketEventHeadSize.TotalSize;
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            // The stored total length is read to move past the field; parsing relies on count
            // instead.
            int totalSize = FenroDex.GetHostInt32FromNetWorkByte(lentgtBytes, 0, total);
            total = DJSocketEventHeadSize.Kind;
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            eventContent.Head.Kind = FenroDex.GetHostInt32FromNetWorkByte(lentgtBytes, 0, total);

            total = DJSocketEventHeadSize.Mode;
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            eventContent.Head.Mode = FenroDex.GetHostInt32FromNetWorkByte(lentgtBytes, 0, total);

            total = DJSocketEventHeadSize.Type;
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            eventContent.Head.Type = FenroDex.GetHostInt32FromNetWorkByte(lentgtBytes, 0, total);

            // The single-byte fields come in the sender's order.
            eventContent.Head.ID = (byte)inMemStream.ReadByte();
            eventContent.Head.Cookie = (byte)inMemStream.ReadByte();
            eventContent.Head.Token1 = (byte)inMemStream.ReadByte();
            eventContent.Head.Token2 = (byte)inMemStream.ReadByte();
            eventContent.Head.Token3 = (byte)inMemStream.ReadByte();
            eventContent.Head.Urgent = (byte)inMemStream.ReadByte();
            eventContent.Head.TTL = (byte)inMemStream.ReadByte();
            eventContent.Head.Filter = (byte)inMemStream.ReadByte();

            total = DJSocketEventHeadSize.KeySize;
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            total = FenroDex.GetHostInt32FromNetWorkByte(lentgtBytes, 0, total);
            // Throws InvalidDataException when the declared key length is negative or longer than
            // what is left.
            total = FenroDex.CheckSocketEventLength(inMemStream, total);
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            eventContent.Head.Key = DJConstant.ENCODING.GetString(lentgtBytes, 0, total);

            // Everything after the key is the body, possibly filtered.
            total = (int)(inMemStream.Length - inMemStream.Position);
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);

            // Undoes the sender's filter using the Filter byte carried in the header.
            if (filterType != 255)
            {
                DJEventDataFilter filter = DJSingleton<DJEventDataFilter>.Instance();
                lentgtBytes = filter.ProcessInputData(lentgtBytes, eventContent.Head.Filter);
            }

            // The stream is reused to hold the unfiltered body.
            inMemStream.SetLength(0);
            inMemStream.Write(lentgtBytes, 0, lentgtBytes.Length);
            inMemStream.Seek(0, SeekOrigin.Begin);


            total = DJSocketEventHeadSize.KeySize;
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            total = FenroDex.GetHostInt32FromNetWorkByte(lentgtBytes, 0, total);
            // The value length is checked the same way as the key length.
            total = FenroDex.CheckSocketEventLength(inMemStream, total);
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            eventContent.Head.Value = DJConstant.ENCODING.GetString(lentgtBytes, 0, total);

            // The message has no length prefix; it is whatever remains.
            total = (int)(inMemStream.Length - inMemStream.Position);
            lentgtBytes = new byte[total];
            inMemStream.Read(lentgtBytes, 0, total);
            eventContent.Head.Mesg = DJConstant.ENCODING.GetString(lentgtBytes, 0, total);

            inMemStream.Close();
            // IDs missing from GetHeadEventName leave the event name empty.
            eventContent.Head.EventName = FenroDex.GetHeadEventName(eventContent.Head.ID);
            return eventContent;
        }

        private static int CheckSocketEventLength(Stream stream, int length)
        {
            // Guards each length read from the wire before a buffer is sized from it.
            if (length < 0 || length > stream.Length - stream.Position)
            {
                throw new InvalidDataException(string.Format("Invalid socket event length ({0})", length));
            }

            return length;
        }

        /// <summary>
        /// Maps a header ID to its event name, and any other ID to "". The name is also used as the
        /// XML tag by CreateSocketEventContent.
        /// </summary>
        public static string GetHeadEventName(byte eventId)
        {
            string str = string.Empty;

            switch (eventId)
            {
                case DJConstant.EVENT_HEAD_ID_LOGEVENT:
                    str = "LOGEVENT";
                    break;

                case DJConstant.EVENT_HEAD_ID_ALIVE:
                    str = "ALIVE";
                    break;

                case DJConstant.EVENT_HEAD_ID_PERFORMANCE:
                    str = "PERFORMANCE";
                    break;

                case DJConstant.EVENT_HEAD_ID_SUBSCRIBE:
                    str = "SUBSCRIBE";
                    break;

                case DJConstant.EVENT_HEAD_ID_SYSTEM:
                    str = "SYSTEM";
                    break;

                case DJConstant.EVENT_HEAD_ID_STOCKORDER:
                    str = "STOCKORDER";
                    break;

                case DJConstant.EVENT_HEAD_ID_STOCKMATCH:
                    str = "STOCKMATCH";
                    break;

                case DJConstant.EVENT_HEAD_ID_STOCKTICK:
                    str = "STOCKTICK";
                    break;

                case DJConstant.EVENT_HEAD_ID_STOCKREFRESH:
                    str = "STOCKREFRESH";
                    break;

                case DJConstant.EVENT_HEAD_ID_FUTUREORDER:
                    str = "FUTUREORDER";
                    break;

                case DJConstant.EVENT_HEAD_ID_FUTUREMATCH:
                    str = "FUTUREMATCH";
                    break;

                case DJConstant.EVENT_HEAD_ID_FUTURETICK:
                    str = "FUTURETICK";
                    break;

                case DJConstant.EVENT_HEAD_ID_FUTUREREFRESH:
                    str = "FUTUREREFRESH";
                    break;

                case DJConstant.EVENT_HEAD_ID_INVOICE:
                    str = "INVOICE";
                    break;

                case DJConstant.EVENT_HEAD_ID_POSITION:
                    str = "POSITION";
                    break;

                case DJConstant.EVENT_HEAD_ID_BONDORDER:
                    str = "BONDORDER";
                    break;

                case DJConstant.EVENT_HEAD_ID_BONDMATCH:
                    str = "BONDMATCH";
                    break;
            }

            return str;
        }

        public static string GetSocketEventMessage(DJSocketEventPrefixInfo prefixInfo)
        {
            // Nine fields joined by commas, with Data last; ParseSocketEventPrefixInfo splits at
            // most nine ways, so commas inside Data survive.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0},", prefixInfo.Token);
            sb.AppendFormat("{0},", prefixInfo.Ip);
            sb.AppendFormat("{0},", prefixInfo.Cookie);
            sb.AppendFormat("{0},", prefixInfo.Mode);
            sb.AppendFormat("{0},", prefixInfo.EventName);
            sb.AppendFormat("{0},", prefixInfo.Cate);
            sb.AppendFormat("{0},", prefixInfo.Log);
            sb.AppendFormat("{0},", prefixInfo.Type);
            sb.AppendFormat("{0}", prefixInfo.Data);
            return sb.ToString();
        }

        /// <summary>
        /// Returns null for an empty message. A message judged to have no prefix is taken as Data;
        /// token and ip come from the arguments, and event name, category and log name from the log
        /// service. A prefixed message is split into its nine fields.
        /// </summary>
        public static DJSocketEventPrefixInfo ParseSocketEventPrefixInfo(DJEventHead head, Hashtable itemMap, string ip, string token)
        {
            DJSocketEventPrefixInfo prefixInfo = null;
            string message = FenroDex.GetDataValue(head.Mesg, string.Empty, 0);
            if (!string.IsNullOrEmpty(message))
            {
                prefixInfo = new DJSocketEventPrefixInfo();
                prefixInfo.Mesg = message;

                // The prefix test: with no '<', any comma means a prefix. With '<' at the start,
                // the message is plain data even if it contains commas. With '<' later, any comma
                // means a prefix.
                bool isNeedCombine = false;

                // 為了防止後台原始的DataTag帶入逗號
                // 避免處理(value),value 這種情況Type裡面會有逗號
                int begin = message.IndexOf('<');
                if (begin == -1)
                {
                    isNeedCombine = (message.IndexOf(',') > -1);
                }
                else
                {
                    if (begin > 0)
                    {
                        // 起碼要從Index(1)開始以後的Index才會碰到'>'
                        // 所以如果(begin == 0) 基本上都是'<'  沒有','
                        isNeedCombine = (message.IndexOf(',') > -1);
                    }
                }

                if (!isNeedCombine)
                {
                    DJLogService dJLog = DJSingleton<DJLogService>.Instance();

                    prefixInfo.Token = token;
                    prefixInfo.Ip = ip;

                    prefixInfo.EventName = dJLog.EventName;
                    prefixInfo.Cate = dJLog.AllCate;
                    prefixInfo.Log = dJLog.AllLog;
                    prefixInfo.Data = message;
                }
                else
                {
                    bool isNeedReset = true;
                    // At most nine parts, so commas in the trailing data stay in Data:
                    // "t,i,c,m,E,C,L,T,<x a='1,2'/>" keeps "<x a='1,2'/>" whole.
                    string[] vsTemp = message.Split(new char[] { ',' }, 9);

                    prefixInfo.Token = (vsTemp.Length > 0) ? vsTemp[0] : prefixInfo.Token;
                    prefixInfo.Ip = (vsTemp.Length > 1) ? vsTemp[1] : prefixInfo.Ip;
                    prefixInfo.Cookie = (vsTemp.Length > 2) ? vsTemp[2] : prefixInfo.Cookie;
                    prefixInfo.Mode = (vsTemp.Length > 3) ? vsTemp[3] : prefixInfo.Mode;

                    prefixInfo.EventName = (vsTemp.Length > 4) ? vsTemp[4] : prefixInfo.EventName;
                    prefixInfo.Cate = (vsTemp.Length > 5) ? vsTemp[5] : prefixInfo.Cate;
                    prefixInfo.Log = (vsTemp.Length > 6) ? vsTemp[6] : prefixInfo.Log;
                    prefixInfo.Type = (vsTemp.Length > 7) ? vsTemp[7] : prefixInfo.Type;

                    prefixInfo.Data = (vsTemp.Length > 8) ? vsTemp[8] : prefixInfo.Data;

                    // An empty token or ip in the prefix is filled from the arguments, and the
                    // message text is rebuilt so the forwarded message carries the filled values.
                    if (string.IsNullOrEmpty(prefixInfo.Token))
                    {
                        prefixInfo.Token = token;
                        isNeedReset = false;
                    }

                    if (string.IsNullOrEmpty(prefixInfo.Ip))
                    {
                        prefixInfo.Ip = ip;
                        isNeedReset = false;
                    }

                    if (!isNeedReset)
                    {
                        vsTemp[0] = prefixInfo.Token;
                        vsTemp[1] = prefixInfo.Ip;

                        StringBuilder sb = new StringBuilder();
                        // Rewrites every field but the last with its comma, then appends Data.
                        for (int i = 0; i < vsTemp.Length - 1; i++)
                        {
                            sb.AppendFormat("{0},", vsTemp[i]);
                        }
                        sb.Append(prefixInfo.Data);

                        prefixInfo.Mesg = sb.ToString();
                    }
                }
            }

            return prefixInfo;
        }

        /// <summary>
        /// kind picks the list: -1 all addresses, 1 IPv4 only, 2 IPv6 only; any other kind,
        /// including the default 0, selects no list and returns null. type -1 takes the last
        /// address, anything else the first.
        /// </summary>
        public static IPAddress GetIpAddress(int type = 0, int kind = 0)
        {
            IPAddress ipAddr = null;
            IPHostEntry iPHostEntry = Dns.GetHostEntry(Environment.MachineName);

            if (iPHostEntry != null)
            {
                IPAddress[] addrs = iPHostEntry.AddressList;
                List<IPAddress> all = new List<IPAddress>();
                List<IPAddress> iPv4 = new List<IPAddress>();
                List<IPAddress> iPv6 = new List<IPAddress>();
                if (addrs != null)
                {
                    for (int i = 0; i < addrs.Length; i++)
                    {
                        if (addrs[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            iPv4.Add(addrs[i]);
                        }
                        else if (addrs[i].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        {
                            iPv6.Add(addrs[i]);
                        }
                        all.Add(addrs[i]);
                    }

                    List<IPAddress> addrList = null;
                    if (kind == -1)
                    {
                        // 不管
                        addrList = all;
                    }
                    else if (kind == 1)
                    {
                        // 只挑 V4
                        addrList = iPv4;
                    }
                    else if (kind == 2)
                    {
                        // 只挑 V6
                        addrList = iPv6;
                    }

                    if (addrList != null)
                    {
                        // With type -1 an empty list gives index -1 and a null result.
                        int index = (type == -1) ? (addrList.Count - 1) : 0;
                        if (index >= 0)
                        {
                            ipAddr = addrList[index];
                        }
                    }
                }
            }

            return ipAddr;
        }
        public delegate int SplitBufferCallback(byte[] buffer, int offset, int count);
        public delegate int SplitMessageCallback(string mesg);

        public static int SplitBuffer(byte[] buffer, int offset, int count, int maxSize, SplitBufferCallback splitBufferCallback)
        {
            int nRetCode = 0;

            // Example: count 10 with maxSize 4 calls back with 4, 4 and 2 bytes; count 8 stops
            // after two calls. Count 0 still makes one call with zero bytes. The last callback's
            // result is returned.
            int loop = (count / maxSize) + 1;
            for (int i = 0; i < loop; i++)
            {
                int len = Math.Min(maxSize, count);

                nRetCode = splitBufferCallback(buffer, offset, len);
                offset += len;
                count -= len;

                if (count <= 0)
                {
                    break;
                }
            }

            return nRetCode;
        }

        /// <summary>
        /// Same chunking over characters: a 10-character message with maxSize 4 gives pieces of 4,
        /// 4 and 2. An empty message produces one call with "".
        /// </summary>
        public static int SplitMessage(string mesg, int maxSize, SplitMessageCallback SplitMessageCallback)
        {
            int nRetCode = 0;

            int total = mesg.Length;
            int offset = 0;
            int loop = (total / maxSize) + 1;
            for (int i = 0; i < loop; i++)
            {
                int len = Math.Min(maxSize, total);
                string val = mesg.Substring(offset, len);

                nRetCode = SplitMessageCallback(val);

                offset += len;
                total -= len;
                if (total <= 0)
                {
                    break;
                }
            }

            return nRetCode;
        }

        public static DJEventContent CreateSystemEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_SYSTEM);
            eventContent.Head.Value = CreateSystemHeadValue(DJConstant.EVENT_HEAD_ID_SYSTEM, itemMap);
            eventContent.Head.Type = FenroDex.GetDataValueInt(itemMap, "type", "0");
            // Type and cookie come from the item map. The cookie is cut to one byte, so 300
            // becomes 44.
            eventContent.Head.Cookie = (byte)FenroDex.GetDataValueInt(itemMap, "cookie", "0");

            return eventContent;
        }

        public static DJEventContent CreateStockOrderEventContent(Hashtable itemMap, byte filter)
        {
            // Business events all share one head value built by CreateBusinessHeadValue; only the
            // ID differs.
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_STOCKORDER);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_STOCKORDER, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateStockMatchEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_STOCKMATCH);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_STOCKMATCH, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateStockTickventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_STOCKTICK);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_STOCKTICK, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateStockRefreshventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_STOCKREFRESH);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_STOCKREFRESH, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateFutureOrderEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_FUTUREORDER);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_FUTUREORDER, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateFutureMatchEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_FUTUREMATCH);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_FUTUREMATCH, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateFutureTickEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_FUTURETICK);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_FUTURETICK, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateFutureRefreshEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_FUTUREREFRESH);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_FUTUREREFRESH, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateBondOrderEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_BONDORDER);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_BONDORDER, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateBondMatchEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_BONDMATCH);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_BONDMATCH, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateBondTickventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_BONDTICK);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_BONDTICK, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateBondRefreshventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_BONDREFRESH);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_BONDREFRESH, itemMap);
            return eventContent;
        }

        public static DJEventContent CreateInvoiceEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_INVOICE);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_INVOICE, itemMap);
            return eventContent;
        }

        public static DJEventContent CreatePositionEventContent(Hashtable itemMap, byte filter)
        {
            DJEventContent eventContent = CreateSocketEventContent(itemMap, filter, DJConstant.EVENT_HEAD_ID_POSITION);
            eventContent.Head.Value = CreateBusinessHeadValue(DJConstant.EVENT_HEAD_ID_POSITION, itemMap);
            return eventContent;
        }

        /// <summary>
        /// The message becomes an XML element named after the event name, with the item map entries
        /// as attributes.
        /// </summary>
        public static DJEventContent CreateSocketEventContent(Hashtable itemMap, byte filter, byte id)
        {
            DJEventContent eventContent = new DJEventContent();
            eventContent.Head = CreateEventHead(id, filter);
            eventContent.Head.Mesg = CreateXmlStringFormHashTable(eventContent.Head.EventName, itemMap);
            return eventContent;
        }

        public static DJEventHead CreateEventHead(byte id, byte filter)
        {
            // TTL is a fixed constant, and the event name is resolved from the ID.
            return new DJEventHead()
            {
                ID = id,
                TTL = DJConstant.EVENT_TYPE_TTL,
                Filter = filter,
                EventName = GetHeadEventName(id),
            };
        }

        public static string CreateSystemHeadValue(byte id, Hashtable itemMap)
        {
            // The system head value is always empty.
            string sValue = string.Empty;

            return sValue;
        }

        public static string CreateBusinessHeadValue(byte id, Hashtable itemMap)
        {
            string sValue = string.Empty;
            StringBuilder sb = new StringBuilder();
            // Seven fields in a fixed order: broker_id, account, sales, clerk, channel,
            // department, group. Missing ones leave empty slots, so broker_id B1 and account A9
            // give "B1,A9,,,,,".
            sb.AppendFormat("{0}", FenroDex.GetDataValue(itemMap, "broker_id", string.Empty, DJConstant.VALUESTRING));
            sb.AppendFormat(",{0}", FenroDex.GetDataValue(itemMap, "account", string.Empty, DJConstant.VALUESTRING));
            sb.AppendFormat(",{0}", FenroDex.GetDataValue(itemMap, "sales", string.Empty, DJConstant.VALUESTRING));
            sb.AppendFormat(",{0}", FenroDex.GetDataValue(itemMap, "clerk", string.Empty, DJConstant.VALUESTRING));
            sb.AppendFormat(",{0}", FenroDex.GetDataValue(itemMap, "channel", string.Empty, DJConstant.VALUESTRING));
            sb.AppendFormat(",{0}", FenroDex.GetDataValue(itemMap, "department", string.Empty, DJConstant.VALUESTRING));
            sb.AppendFormat(",{0}", FenroDex.GetDataValue(itemMap, "group", string.Empty, DJConstant.VALUESTRING));
            sValue = sb.ToString();

            return sValue;
        }

        /// <summary>
        /// Cuts a received byte range into complete frames using each frame's leading total-length
        /// field. It stops at the first partial frame or invalid length. Bytes after the last
        /// complete frame are not returned, so the caller must keep them for the next read.
        /// </summary>
        public static List<DJBuffer> SocketEventSplitReceiveMessage(byte[] buffer, int offset, int count)
        {
            List<DJBuffer> dataList = new List<DJBuffer>();
            DJBuffer data;

            int total = offset;
            int remain = count;
            while (remain > DJSocketEventHeadSize.TotalSize)
            {
                // The total-length field at the current offset gives this frame's size.
                int packSize = FenroDex.GetHostInt32FromNetWorkByte(buffer, total, DJSocketEventHeadSize.TotalSize);

                // A length smaller than the field itself, or longer than what is left, ends the
                // scan. Example: frames of 30 and 40 bytes followed by 10 bytes of a third give
                // two buffers.
                if (packSize >= DJSocketEventHeadSize.TotalSize && remain >= packSize)
                {
                    data = new DJBuffer(buffer, total, packSize);
                    dataList.Add(data);

                    total += packSize;
                    remain = remain - packSize;
                }
                else
                {
                    break;
                }
            }

            return dataList;
        }

        /// <summary>
        /// Reports progress through result codes: VALUEFALSE before any I/O, VALUETRUE on success,
        /// -1 sending the body, -2 getting the response, -3 reading it, -4 setting up.
        /// </summary>
        public delegate void GetHttpResponseAsyncCallBack(int result, Exception e, DJHttpRequestState status);
        /// <summary>
        /// Starts an asynchronous request chain. Sending the body (when present) is followed by
        /// getting the response, and the body is then read chunk by chunk until the stream ends.
        /// requestState.CallBack reports each outcome to responseCallback and, after a failure, may
        /// retry on the next backup host.
        /// </summary>
        public static void GetHttpResponseAsync(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType, Encoding dataEncoding,
            CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback, GetHttpResponseAsyncCallBack responseCallback, object token)
        {
            try
            {
                // Placeholder hosts or ';'-separated hosts in the URL are resolved into a first
                // host in the URL and the remaining ones in hosts.
                DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, hosts, url);
                hosts = urlInfo.Hosts;
                url = urlInfo.Url;

                string destUrl = url;
                string dataStr = string.Empty;

                // A POST without a body moves everything after the first '&' into the body: a URL
                // ending in "page?x=1&a=2&b=3" is requested as "page?x=1" with body "a=2&b=3",
                // encoded with dataEncoding or DJConstant.ENCODING.
                if (method == "POST" && postData == null)
                {
                    int idex = url.IndexOf('&');
                    destUrl = (idex != -1) ? url.Substring(0, idex) : url;
                    dataStr = (idex != -1) ? url.Substring(idex + 1) : string.Empty;

                    if (!string.IsNullOrEmpty(dataStr))
                    {
                        dataEncoding = (dataEncoding == null) ? DJConstant.ENCODING : dataEncoding;
                        postData = dataEncoding.GetBytes(dataStr);
                    }
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(destUrl);
                request.Method = method;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.KeepAlive = true;
                // Every request is sent as HTTP/1.0 with keep-alive requested.
                request.ProtocolVersion = HttpVersion.Version10;
                // With buffering off, ContentLength must be set before the body is written, which
                // happens below before the request stream is opened.
                request.AllowWriteStreamBuffering = false;
                request.CachePolicy = DJConstant.NoHttpCachePolicy;
                request.CookieContainer = cookieContainer;
                if (requestCallback != null)
                {
                    // The caller can adjust the request before the content type and body are
                    // applied.
                    requestCallback(request);
                }

                if (!string.IsNullOrEmpty(contentType))
                {
                    request.ContentType = contentType;
                }

                long beginTicks = DateTime.Now.Ticks;
                DJHttpRequestState requestState = new DJHttpRequestState();
                requestState.Request = request;
                requestState.Token = token;
                requestState.Hosts = hosts;
                requestState.Url = url;
                requestState.BeginTick = beginTicks;
                // The timeout is in milliseconds and a tick is 100 ns, so 5000 ms adds 50,000,000
                // ticks. A timeout of 0 or less stores 0; the value is only stored on the state
                // here.
                requestState.ExpireTimeTick = (timeout > 0) ? (beginTicks + (timeout * 10000L)) : 0;
                // Every later outcome goes through this wrapper: the caller's callback first, then
                // the failover logic on failure.
                requestState.CallBack = (result, e, status) =>
                {
                    responseCallback(result, e, requestState);

                    if (result < DJConstant.VALUETRUE)
                    {
                        result = DJConstant.VALUEFALSE;

                        // 如果遇到異常，判斷要不要嘗試容錯作業
                        HttpWebResponse response = status.Response;
                        if (responseErrorCallback != null)
                        {
                            // The error callback may return a value below VALUEFALSE to suppress
                            // failover.
                            result = responseErrorCallback(request, response, e, requestState.BeginTick, requestState.EndTick);
                        }

                        // 設定的URLs有備援且回應是NULL時，則依序進行詢問。
                        if (result >= DJConstant.VALUEFALSE && response == null && !string.IsNullOrEmpty(hosts))
                        {
                            string[] hostList = GetStringSplitArray(hosts, ';');
                            if (hostList.Length > 0)
                            {
                                string currHost = hostList[0];
                                // The failing host's text is removed from the list and the next
                                // host becomes current. Hosts "h2;h3" retry on h2 with "h3" left,
                                // so the chain ends when the list is used up.
                                string otherHosts = hosts.Replace(currHost, "").TrimStart(new char[] { ';' });

                                urlInfo.Host = currHost;
                                string currUrl = urlInfo.CreateUrl();

                                FenroDex.GetHttpResponseAsync(otherHosts, currUrl, method, postData, timeout, cookieContainer, contentType, dataEncoding,
                                    requestCallback, responseErrorCallback, responseCallback, token);
                            }
                        }
                    }
                };

                // The caller gets the state object before any I/O starts.
                responseCallback(DJConstant.VALUEFALSE, null, requestState);

                // A non-empty body goes through the request-stream step; an empty or missing body
                // goes straight to the response. A null body leaves ContentLength unset.
                if (postData != null)
                {
                    request.ContentLength = postData.Length;
                    requestState.BufferWrite = postData;
                    if (postData.Length > 0)
                    {
                        request.BeginGetRequestStream(new AsyncCallback(GetHttpRequestStreamCallback), requestState);
                    }
                    else
                    {
                        request.BeginGetResponse(new AsyncCallback(GetHttpResponseCallBack), requestState);
                    }
                }
                else
                {
                    request.BeginGetResponse(new AsyncCallback(GetHttpResponseCallBack), requestState);
                }
            }
            catch (Exception ex)
            {
                // A setup failure is reported with a fresh state whose hosts are empty, and it
                // bypasses the failover wrapper.
                DJHttpRequestState requestState = new DJHttpRequestState();
                requestState.Hosts = string.Empty;
                responseCallback(-4, ex, requestState);

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("({0})({1}) GetHttpResponseAsync Error", method, url);
                FenroDex.LogException(sb.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
            }
        }

        /// <summary>
        /// First async step: writes the stored body into the request stream, closes it and starts
        /// waiting for the response.
        /// </summary>
        public static void GetHttpRequestStreamCallback(IAsyncResult asyncResult)
        {
            DJHttpRequestState requestState = (DJHttpRequestState)asyncResult.AsyncState;
            string method = string.Empty;
            try
            {
                HttpWebRequest request = requestState.Request;
                method = request.Method;

                // Step1 送出資料
                Stream postStream = request.EndGetRequestStream(asyncResult);
                byte[] buffer = requestState.BufferWrite;
                if (buffer != null)
                {
                    postStream.Write(buffer, 0, buffer.Length);
                }
                postStream.Close();

                // Step2 接收資料
                request.BeginGetResponse(new AsyncCallback(GetHttpResponseCallBack), requestState);
            }
            catch (Exception e)
            {
                // On failure the end time is recorded, the wrapper gets -1 and may fail over, and
                // the state is disposed.
                requestState.EndTick = DateTime.Now.Ticks;
                // 作業失敗
                if (requestState.CallBack != null)
                {
                    requestState.CallBack(-1, e, requestState);
                }
                requestState.Dispose();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("(Cost={0})({1})({2}) GetRequestStreamCallback Error", (requestState.EndTick - requestState.BeginTick) / 10000, requestState.Url, method);
                FenroDex.LogException(sb.ToString(), e, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
            }
        }

        /// <summary>
        /// Second async step: ends the response wait, keeps the response and its stream on the
        /// state, and starts reading into the state's read buffer.
        /// </summary>
        public static void GetHttpResponseCallBack(IAsyncResult asyncResult)
        {
            DJHttpRequestState requestState = (DJHttpRequestState)asyncResult.AsyncState;
            string method = string.Empty;
            try
            {
                WebRequest request = requestState.Request;
                method = request.Method;

                // Error status codes raise a WebException here, so the response is not stored on
                // the state and the wrapper gets -2.
                HttpWebResponse response = request.EndGetResponse(asyncResult) as HttpWebResponse;
                requestState.Response = response;

                Stream stream = response.GetResponseStream();

                requestState.ResponseStream = stream;
                byte[] buffer = requestState.BufferRead;

                // The read result is handled by GetHttpResponseReadCallBack, which keeps reading
                // until the stream ends.
                IAsyncResult readResult = stream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(GetHttpResponseReadCallBack), requestState);
            }
            catch (Exception e)
            {
                requestState.EndTick = DateTime.Now.Ticks;

                // 連線失敗
                if (requestState.CallBack != null)
                {
                    requestState.CallBack(-2, e, requestState);
                }
                requestState.Dispose();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("(Cost={0})({1})({2}) GetHttpResponseCallBack Error ", (requestState.EndTick - requestState.BeginTick) / 10000, requestState.Url, method);
                FenroDex.LogException(sb.ToString(), e, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
            }
        }

        /// <summary>
        /// Third async step, which repeats itself: each chunk is appended to the state's
        /// ResultStream and another read is started.
        /// </summary>
        public static void GetHttpResponseReadCallBack(IAsyncResult asyncResult)
        {
            DJHttpRequestState requestState = (DJHttpRequestState)asyncResult.AsyncState;
            string method = string.Empty;

            try
            {
                WebRequest request = requestState.Request;
                method = request.Method;

                Stream responseStream = requestState.ResponseStream;
                HttpWebResponse response = requestState.Response;

                // 接收作業
                int cnt = responseStream.EndRead(asyncResult);

                // A read of 0 bytes ends the stream; the wrapper then gets VALUETRUE with the
                // complete body in ResultStream.
                if (cnt > 0)
                {
                    byte[] buffer = requestState.BufferRead;
                    requestState.ResultStream.Write(buffer, 0, cnt);

                    IAsyncResult readResult = responseStream.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(GetHttpResponseReadCallBack), requestState);
                }
                else
                {
                    requestState.EndTick = DateTime.Now.Ticks;
                    if (requestState.CallBack != null)
                    {
                        requestState.CallBack(DJConstant.VALUETRUE, null, requestState);
                    }
                    requestState.Dispose();

                    StringBuilder sb = new StringBuilder();
                    // The cost is logged in milliseconds: ticks divided by 10000.
                    sb.AppendFormat("(Cost={0})({1})({2})", (requestState.EndTick - requestState.BeginTick) / 10000, method, requestState.Url);
                    FenroDex.Log(sb.ToString(), DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
                }
            }
            catch (Exception e)
            {
                requestState.EndTick = DateTime.Now.Ticks;
                // 接收失敗
                if (requestState.CallBack != null)
                {
                    requestState.CallBack(-3, e, requestState);
                }
                requestState.Dispose();

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("(Cost={0})({1})({2}) GetHttpResponseReadCallBack Error ", (requestState.EndTick - requestState.BeginTick) / 10000, requestState.Url, method);
                FenroDex.LogException(sb.ToString(), e, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
            }
        }

        public static HttpWebRequest CreateHttpWebRequest(string url, string method, CookieContainer cookieContainer, string contentType)
        {
            // Uses DJConstant.ENCODING for any body moved out of the URL.
            return FenroDex.CreateHttpWebRequest(url, method, null, cookieContainer, contentType, DJConstant.ENCODING, null);
        }

        public static HttpWebRequest CreateHttpWebRequest(string url, string method, CookieContainer cookieContainer, string contentType, Encoding dataEncoding)
        {
            return FenroDex.CreateHttpWebRequest(url, method, null, cookieContainer, contentType, dataEncoding, null);
        }

        public static HttpWebRequest CreateHttpWebRequest(string url, string method, CookieContainer cookieContainer, string contentType, Encoding dataEncoding,
            CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.CreateHttpWebRequest(url, method, null, cookieContainer, contentType, dataEncoding,requestCallback);
        }

        public delegate void CreateHttpWebRequestCallback(HttpWebRequest request);
        /// <summary>
        /// Builds a request with the same settings as the async path and writes the body at once.
        /// Any failure is logged and returns null.
        /// </summary>
        public static HttpWebRequest CreateHttpWebRequest(string url, string method, byte[] postData, CookieContainer cookieContainer, string contentType, Encoding dataEncoding,
            CreateHttpWebRequestCallback requestCallback)
        {
            HttpWebRequest request = null;
            try
            {
                string destUrl = url;
                string dataStr = string.Empty;

                // The same split of a POST URL at the first '&' as in GetHttpResponseAsync.
                if (method == "POST" && postData == null)
                {
                    int idex = url.IndexOf('&');
                    destUrl = (idex != -1) ? url.Substring(0, idex) : url;
                    dataStr = (idex != -1) ? url.Substring(idex + 1) : string.Empty;

                    if (!string.IsNullOrEmpty(dataStr))
                    {
                        dataEncoding = (dataEncoding == null) ? DJConstant.ENCODING : dataEncoding;
                        postData = dataEncoding.GetBytes(dataStr);
                    }
                }

                request = (HttpWebRequest)WebRequest.Create(destUrl);
                request.Method = method;
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                request.KeepAlive = true;
                request.ProtocolVersion = HttpVersion.Version10;
                request.AllowWriteStreamBuffering = false;
                request.CachePolicy = DJConstant.NoHttpCachePolicy;
                request.CookieContainer = cookieContainer;

                if (requestCallback != null)
                {
                    requestCallback(request);
                }

                if (!string.IsNullOrEmpty(contentType))
                {
                    request.ContentType = contentType;
                }

                if (postData != null)
                {
                    request.ContentLength = postData.Length;
                    // Only a non-empty body opens the request stream; this is a synchronous
                    // network step that can throw and lead to a null return.
                    if (postData.Length > 0)
                    {
                        Stream postStream = request.GetRequestStream();
                        postStream.Write(postData, 0, postData.Length);
                        postStream.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                request = null;

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("({0})({1}) CreateHttpWebRequest Error", method, url);
                FenroDex.LogException(sb.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
            }

            return request;
        }


        public static HttpWebResponse GetHttpResponse(string url, string method, int timeout, CookieContainer cookieContainer, string contentType)
        {
            // Single URL, no backup hosts, no callbacks.
            return FenroDex.GetHttpResponse(null, url, method, null, timeout, cookieContainer, contentType, DJConstant.ENCODING, null, null);
        }

        public static HttpWebResponse GetHttpResponse(string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.GetHttpResponse(null, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, null);
        }

        public delegate int GetHttpResponseErrorCallback(HttpWebRequest request, HttpWebResponse response, Exception e, long beginTick, long endTick);
        public static HttpWebResponse GetHttpResponse(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback)
        {
            return GetHttpResponse(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback, null);
        }

        public delegate void GetHttpResponseCallback(HttpWebRequest request, HttpWebResponse response, long beginTick, long endTick);
        /// <summary>
        /// Each call starts a fresh attempt counter that limits the failover recursion below.
        /// </summary>
        public static HttpWebResponse GetHttpResponse(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback, GetHttpResponseCallback responseCallback)
        {
            HttpWebResponse response = null;

            int outLoop = 0;
            response = FenroDex.GetHttpResponse(ref outLoop, hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding,
                                                    requestCallback, responseErrorCallback, responseCallback);

            return response;
        }

        /// <summary>
        /// Tries the URL and, after a failure, each backup host in turn. Each attempt counts
        /// against DJConstant.RECURSION, and when the count is exceeded a plain Exception
        /// propagates to the caller. Returns the first response or null.
        /// </summary>
        private static HttpWebResponse GetHttpResponse(ref int counts, string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback, GetHttpResponseCallback responseCallback)
        {
            // 遞迴機制
            if (counts > DJConstant.RECURSION)
            {
                throw new Exception();
            }
            // Nested failover calls share the counter through ref.
            counts += DJConstant.VALUETRUE;

            HttpWebRequest request = null;
            HttpWebResponse response2 = null;

            long beginTicks = DateTime.Now.Ticks;
            long endTicks = 0;

            // DomainUrl：用處 多DomainUrl的規劃
            // 所以先轉換成 Host,Url
            DJUrlInfo urlInfo = FenroDex.ParseRequestUrl(false, hosts, url);
            // The URL and hosts resolved from the placeholder or host list are used for this
            // attempt.
            hosts = urlInfo.Hosts;
            url = urlInfo.Url;

            try
            {
                request = FenroDex.CreateHttpWebRequest(url, method, postData, cookieContainer, contentType, dataEncoding, requestCallback);
                // The timeout is in milliseconds; 0 or less keeps the request's default.
                request.Timeout = (timeout > 0) ? timeout : request.Timeout;

                // A 304 response is returned normally; other error statuses throw and land in the
                // catch.
                response2 = FenroDex.GetHttpResponse(request);
                endTicks = DateTime.Now.Ticks;
                if (responseCallback != null)
                {
                    responseCallback(request, response2, beginTicks, endTicks);
                }

                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("(Cost={0})({1})({2})", (endTicks - beginTicks) / 10000, method, url);
                FenroDex.Log(sb.ToString(), DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
            }
            catch (Exception ex)
            {
                endTicks = DateTime.Now.Ticks;
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("({0})({1}) GetHttpResponse Error", method, url);
                sb.AppendFormat("(Cost={0})({1})({2})", (endTicks - beginTicks) / 10000, method, url);
                FenroDex.LogException(sb.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);

                // 遇到異常
                int result = DJConstant.VALUEFALSE;
                // The caller's error callback sees the failed request and may return a value below
                // VALUEFALSE to stop failover.
                if (responseErrorCallback != null)
                {
                    result = responseErrorCallback(request, response2, ex, beginTicks, endTicks);
                }

                // 設定的URLs有備援且回應是NULL時，則依序進行詢問。
                if (result >= DJConstant.VALUEFALSE && response2 == null && !string.IsNullOrEmpty(hosts))
                {
                    // Hosts are tried in list order, and each nested call gets null hosts so it
                    // does not start its own failover.
                    string[] hostList = GetStringSplitArray(hosts, ';');
                    for (int i = 0; i < hostList.Length; i++)
                    {
                        urlInfo.Host = hostList[i];
                        string currUrl = urlInfo.CreateUrl();

                        response2 = GetHttpResponse(ref counts, null, currUrl, method, postData, timeout,
                            cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback, responseCallback);

                        if (response2 != null)
                        {
                            break;
                        }
                    }
                }
            }

            return response2;
        }
        /// <summary>
        /// Returns the response for 200-class results and also for 304 Not Modified. Any other
        /// error response is closed, and the WebException rethrown.
        /// </summary>
        public static HttpWebResponse GetHttpResponse(HttpWebRequest request)
        {
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException webEx)
            {
                if (webEx.Response != null)
                {
                    HttpWebResponse response = (HttpWebResponse)webEx.Response;
                    if (response != null && response.StatusCode == HttpStatusCode.NotModified)
                    {
                        return response;
                    }
                    webEx.Response.Close();
                }

                throw;
            }
        }

        public static XmlNode GetHttpResponseNode(string url, string method, int timeout, CookieContainer cookieContainer = null, string contentType = null)
        {
            return FenroDex.GetHttpResponseNode(null, url, method, null, timeout, cookieContainer, contentType, DJConstant.ENCODING, null, null);
        }

        public static XmlNode GetHttpResponseNode(string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.GetHttpResponseNode(null, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, null);
        }

        public static XmlNode GetHttpResponseNode(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback)
        {
            return GetHttpResponseNode(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback, null);
        }

        public static XmlNode GetHttpResponseNode(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback, GetHttpResponseCallback responseCallback)
        {
            XmlNode node = null;
            HttpWebResponse response = FenroDex.GetHttpResponse(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback, responseCallback);
            // Only a 200 response is parsed; any other status, or a parse failure, gives null. The
            // response is closed in both cases.
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // External entity resolution is off while loading the body.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.Load(response.GetResponseStream());
                    // "/" selects the document node itself, so the caller gets the whole document.
                    node = xmlDoc.SelectSingleNode(@"/");
                }
                catch (Exception ex)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat("({0})({1}) GetHttpResponseNode Error", method, url);
                    FenroDex.LogException(builder.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
                }

                response.Close();
            }

            return node;
        }

        public static XmlNode GetHttpResponseNodeExt(string url, string method, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding)
        {
            // encoding decodes the response text; DJConstant.ENCODING encodes any POST body.
            return FenroDex.GetHttpResponseNodeExt(null, url, method, null, timeout, cookieContainer, contentType, encoding, DJConstant.ENCODING, null, null);
        }

        public static XmlNode GetHttpResponseNodeExt(string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding encoding, Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.GetHttpResponseNodeExt(null, url, method, postData, timeout, cookieContainer, contentType, encoding, dataEncoding, requestCallback, null);
        }

        public static XmlNode GetHttpResponseNodeExt(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback)
        {
            return GetHttpResponseNodeExt(hosts, url, method, postData, timeout, cookieContainer, contentType, encoding, dataEncoding, requestCallback, responseErrorCallback, null);
        }

        public static XmlNode GetHttpResponseNodeExt(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback, GetHttpResponseCallback responsecallback)
        {
            XmlNode node = null;
            HttpWebResponse response = FenroDex.GetHttpResponse(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback, responsecallback);
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    Stream resStream = response.GetResponseStream();
                    // The body is decoded with the given encoding before parsing, so the encoding
                    // named in the XML declaration has no effect.
                    System.IO.StreamReader sr = new System.IO.StreamReader(resStream, encoding);
                    string str = sr.ReadToEnd();
                    sr.Close();
                    resStream.Close();

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(str);
                    node = xmlDoc.SelectSingleNode(@"/");
                }
                catch (Exception ex)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat("({0})({1}) GetHttpResponseNodeExt Error", method, url);
                    FenroDex.LogException(builder.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
                }

                response.Close();
            }

            return node;
        }

        public static XPathDocument GetHttpResponseNavigator(string url, string method, int timeout, CookieContainer cookieContainer, string contentType)
        {
            return FenroDex.GetHttpResponseNavigator(null, url, method, null, timeout, cookieContainer, contentType, DJConstant.ENCODING, null, null);
        }

        public static XPathDocument GetHttpResponseNavigator(string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.GetHttpResponseNavigator(null, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, null);
        }

        public static XPathDocument GetHttpResponseNavigator(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType, Encoding dataEncoding,
            CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback)
        {
            XPathDocument navi = null;
            HttpWebResponse response = FenroDex.GetHttpResponse(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback);
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTDs are ignored and external resolution is off; the XPathDocument holds the
                    // whole body in memory.
                    settings.DtdProcessing = DtdProcessing.Ignore;
                    settings.XmlResolver = null;
                    navi = new XPathDocument(XmlReader.Create(response.GetResponseStream(), settings));
                }
                catch (Exception ex)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat("({0})({1}) GetHttpResponseNavigator Error", method, url);
                    FenroDex.LogException(builder.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
                }

                response.Close();
            }

            return navi;
        }

        public static string GetHttpResponseString(string url, string method, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding)
        {
            return FenroDex.GetHttpResponseString(null, url, method, null, timeout, cookieContainer, contentType, encoding, DJConstant.ENCODING, null, null);
        }

        public static string GetHttpResponseString(string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding encoding, Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.GetHttpResponseString(null, url, method, postData, timeout, cookieContainer, contentType, encoding, dataEncoding, requestCallback, null);
        }

        public static string GetHttpResponseString(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback)
        {
            return GetHttpResponseString(hosts, url, method, postData, timeout, cookieContainer, contentType, encoding, dataEncoding, requestCallback, responseErrorCallback, null);
        }

        public static string GetHttpResponseString(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType, Encoding encoding,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback, GetHttpResponseCallback responsecallback)
        {
            string data = string.Empty;
            HttpWebResponse response = FenroDex.GetHttpResponse(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback, responsecallback);
            // Non-200 results give "", the same as an empty body.
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                Stream resStream = response.GetResponseStream();
                System.IO.StreamReader sr = new System.IO.StreamReader(resStream, encoding);
                data = sr.ReadToEnd();
                sr.Close();
                resStream.Close();

                response.Close();
            }

            return data;
        }

        public static byte[] GetHttpResponseByte(string url, string method, int timeout, CookieContainer cookieContainer, string contentType)
        {
            return FenroDex.GetHttpResponseByte(null, url, method, null, timeout, cookieContainer, contentType, DJConstant.ENCODING, null, null);
        }

        public static byte[] GetHttpResponseByte(string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback)
        {
            return FenroDex.GetHttpResponseByte(null, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, null);
        }

        public static byte[] GetHttpResponseByte(string hosts, string url, string method, byte[] postData, int timeout, CookieContainer cookieContainer, string contentType,
            Encoding dataEncoding, CreateHttpWebRequestCallback requestCallback, GetHttpResponseErrorCallback responseErrorCallback)
        {
            byte[] data = null;
            HttpWebResponse response = FenroDex.GetHttpResponse(hosts, url, method, postData, timeout, cookieContainer, contentType, dataEncoding, requestCallback, responseErrorCallback);
            if (response != null && response.StatusCode == HttpStatusCode.OK)
            {
                try
                {
                    Stream resStream = response.GetResponseStream();
                    MemoryStream memStream = new MemoryStream();
                    int length;
                    // Copies the response in 4 KB chunks. Any failure leaves null, as does a
                    // non-200 status.
                    byte[] rbuffer = new byte[4096];

                    while ((length = resStream.Read(rbuffer, 0, rbuffer.Length)) > 0)
                    {
                        memStream.Write(rbuffer, 0, length);
                    }

                    data = memStream.ToArray();
                    memStream.Dispose();
                    resStream.Dispose();
                }
                catch (Exception ex)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendFormat("({0})({1}) GetHttpResponseByte Error", method, url);
                    FenroDex.LogException(builder.ToString(), ex, DJLogLevel.PRIORITY_LEVEL10, DJConstant.NORELEVANCELOG_HTTPCOMM);
                }

                response.Close();
            }

            return data;
        }

        /// <summary>
        /// A missing file gives an empty array. A file that cannot be opened is copied next to
        /// itself with a trailing '_' and read from the copy. If that fails too, the result is
        /// null.
        /// </summary>
        public static byte[] ReadFileStream(string fileName)
        {
            byte[] datas = new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buffer = new Byte[4096];

                if (File.Exists(fileName))
                {
                    // 正常讀取檔案
                    try
                    {
                        // Shared read access lets the file be read while another process has it
                        // open for reading.
                        using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            FenroDex.ReadSreamToStream(fileStream, stream, fileStream.Length, buffer, 0, buffer.Length);

                            stream.Seek(0, SeekOrigin.Begin);
                            datas = stream.ToArray();
                        }
                    }
                    catch (Exception)
                    {
                        // 忽略檔案正在被使用的異常
                        // 複製檔案來讀取
                        try
                        {
                            string lockFile = fileName + "_";
                            // The copy overwrites any leftover file of the same name.
                            File.Copy(fileName, lockFile, true);
                            using (FileStream lockStream = new FileStream(lockFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                            {
                                FenroDex.ReadSreamToStream(lockStream, stream, lockStream.Length, buffer, 0, buffer.Length);

                                stream.Seek(0, SeekOrigin.Begin);
                                datas = stream.ToArray();
                            }
                            // The temporary copy is deleted after a successful read.
                            File.Delete(lockFile);
                        }
                        catch (Exception)
                        {
                            // 忽略異常
                            // 這樣還不行就算了
                            datas = null;
                        }
                    }
                }

                stream.Close();
            }

            return datas;
        }

        /// <summary>
        /// Reads until total bytes have been taken from the source, writing each chunk to the
        /// target in the same buffer slice.
        /// </summary>
        public static void ReadSreamToStream(Stream sourceStream, Stream targetStream, long total, byte[] buffer, int offset, int length)
        {
            while (total > 0)
            {
                int count = sourceStream.Read(buffer, offset, length);
                if (count > 0)
                {
                    targetStream.Write(buffer, offset, count);
                }
                total -= count;
            }
        }

        public static byte[] GunZipMessage(byte[] data)
        {
            byte[] dest = null;

            MemoryStream destMemStream = new MemoryStream();
            // Compresses into a memory stream, which stays open after the GZip stream closes.
            GZipStream gzipStream = new GZipStream(destMemStream, CompressionMode.Compress, true);
            gzipStream.Write(data, 0, data.Length);
            // Closing the GZip stream writes the final block and trailer; the bytes are taken only
            // after that.
            gzipStream.Close();
            dest = destMemStream.ToArray();
            destMemStream.Close();

            return dest;
        }

        /// <summary>
        /// Decompresses in 4 KB reads until Read returns 0.
        /// </summary>
        public static byte[] UnGunZipMessage(byte[] data)
        {
            using (GZipStream gzipStream = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            {
                byte[] buffer = new byte[4096];
                using (MemoryStream destMemStream = new MemoryStream())
                {
                    int count = 0;
                    do
                    {
                        count = gzipStream.Read(buffer, 0, 4096);
                        if (count > 0)
                        {
                            destMemStream.Write(buffer, 0, count);
                        }
                    }
                    while (count > 0);

                    return destMemStream.ToArray();
                }
            }
        }

        public int EncoderGetByte(Encoding encoder, string mesg, byte[] buffer, int offset, int count)
        {
            int length = 0;

            return length;
        }

        public static string ToBase32String(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(); // holds the base 32 chars
            byte b;
            // hi tracks how far into the current byte the next 5-bit group reaches. Bits are taken
            // from the least significant end of each byte. One input byte gives two characters,
            // and n bytes give ceil(8n/5) characters, with no padding characters.
            int hi = 5;
            int index = 0;

            while (index < bytes.Length)
            {
                // The group spans two bytes: the top bits of this byte, then the low bits of the
                // next one placed above them. At the end of the input the missing bits stay zero.
                if (hi > 8)
                {
                    // the 5 bits span the current byte and the next one
                    b = (byte)(bytes[index++] >> (hi - 5));
                    if (index != bytes.Length)
                    {
                        b = (byte)(((byte)(bytes[index] << (16 - hi)) >> 3) | b);
                    }

                    hi -= 3;
                }
                else if (hi == 8)
                {
                    // The group ends exactly at the top of this byte: its highest 5 bits.
                    b = (byte)(bytes[index++] >> 3);
                    hi -= 3;
                }
                else
                {
                    // The group lies inside this byte; shifting left then right cuts out 5 bits.
                    // Example: byte 33 (00100001) gives index 1 from its low 5 bits, then index 1
                    // again from its top 3 bits.
                    b = (byte)((byte)(bytes[index] << (8 - hi)) >> 3);
                    hi += 5;
                }

                sb.Append(Base32ValidChars[b]);
            }

            return sb.ToString();
        }

        public static byte[] FromBase32String(string str)
        {
            // Output length is floor(5 × characters / 8); extra bits at the end are dropped. Input
            // is upper-cased first, so case does not matter.
            int numBytes = ((str.Length * 5) / 8);
            byte[] bytes = new Byte[numBytes];
            str = str.ToUpper();

            // all UPPERCASE chars

            if (str.Length < 3)
            {
                bytes[0] = (byte)(Base32ValidChars.IndexOf(str[0]) | Base32ValidChars.IndexOf(str[1]) << 5);
                return bytes;
            }

            // The first two characters supply 10 bits, low bits first, matching ToBase32String's
            // order. Indices 1 and 1 give 1 | 1<<5 = 33, the byte from the example there.
            int buffer = (Base32ValidChars.IndexOf(str[0]) | Base32ValidChars.IndexOf(str[1]) << 5);
            int next = 2, bitsLeft = 10;

            for (int i = 0; i < bytes.Length; i++)
            {
                // Each byte is the lowest 8 bits still buffered, which are then shifted out.
                bytes[i] = (byte)buffer;
                buffer >>= 8;
                bitsLeft -= 8;

                // Five more bits are added above the remaining ones until at least 8 are buffered
                // or the input ends.
                while (bitsLeft < 8 && next < str.Length)
                {
                    buffer |= Base32ValidChars.IndexOf(str[next++]) << bitsLeft;
                    bitsLeft += 5;
                }
            }

            return bytes;
        }

        /// <summary>
        /// Counts up to 8 are copied byte by byte from the end backwards; larger counts go through
        /// Array.Copy.
        /// </summary>
        public static void BytesCopy(byte[] sourceBuffer, int sourceOffset, byte[] tagetBuffer, int tagetOffset, int count)
        {
            if (count <= 8)
            {
                int i = count;
                while ((--i) >= 0)
                {
                    tagetBuffer[tagetOffset + i] = sourceBuffer[sourceOffset + i];
                }
            }
            else
            {
                Array.Copy(sourceBuffer, sourceOffset, tagetBuffer, tagetOffset, count);
            }
        }

        /// <summary>
        /// Scans the stream for the patterns in rotation: matchs[0], then matchs[1], then matchs[0]
        /// again, and so on. Each hit is reported with its pattern index, absolute position and
        /// length. The callback gets the stream being searched, so moving its position changes the
        /// search.
        /// </summary>
        public delegate void SearchStreamCallback(Stream stream, int i, long position, int length);
        // 搜尋資料流，把每一段交給 Callback函數處理
        public static void SearchStream(int bufferSize, Stream stream, long total, byte[][] matchs, SearchStreamCallback callback)
        {
            byte[] buffer = new byte[bufferSize];
            long orgPos = stream.Position;
            int pos = 0;
            // At most total bytes, and at most one buffer, are read per pass.
            int length = (int)Math.Min(total, (long)bufferSize);
            int idx = 0;
            int count = matchs.Length;
            byte[] match = matchs[idx % count];

            // Stream缺少不用Copy的API
            // Stream.Lenght長度不穩定
            if (bufferSize >= match.Length)
            {
                // Nothing is searched when the buffer is shorter than the first pattern; a buffer
                // of 2 with "<Hello" finds nothing.
                length = stream.Read(buffer, pos, length);
                total -= length;
                while (length > 0)
                {
                    int bufLen = length - pos;
                    if (bufLen > 0)
                    {
                        // Searches only the unscanned part of the buffer, from pos to the bytes
                        // read.
                        int result = FenroDex.SearchBinary(buffer, pos, bufLen, match);
                        // 已經找到本次的匹配
                        if (result >= 0)
                        {
                            // Scanning continues in the same buffer just after the hit, now for
                            // the next pattern.
                            pos = result + match.Length;
                            // The stream is past the whole buffer, so the hit's stream position is
                            // the current position minus the bytes read plus the hit's index.
                            long tagPos = stream.Position - length + result;

                            callback(stream, idx % count, tagPos, match.Length);

                            // 換下一個Match
                            idx++;
                            match = matchs[idx % count];
                            continue;
                        }
                        // 還沒有本次的匹配
                        else
                        {
                            // No hit in the rest of this buffer, so it counts as scanned.
                            pos = length;
                        }
                    }
                    else if (total > 0)
                    {
                        // 本次都沒有找... 且還有資料...
                        int cpyLen = match.Length - 1;
                        // 不能等於原本的位置
                        if (stream.Position - cpyLen >= orgPos)
                        {
                            // Steps back pattern length minus one bytes before reading on, so a
                            // pattern split across two buffers is still found.
                            total += cpyLen;
                            stream.Seek((int)(cpyLen * -1), SeekOrigin.Current);

                            pos = 0;
                            length = (int)Math.Min(total, (long)bufferSize);
                            length = stream.Read(buffer, pos, length);
                            total -= length;
                        }
                    }
                    else
                    {
                        // 結束Loop
                        // 已經找光了，沒有要再找對應的Match
                        length = 0;
                        // The buffer is scanned and no data is left, so the search ends.
                        break;
                    }
                }
            }
        }

        /// 二進位搜尋
        public static int SearchBinary(byte[] buffer, int offset, int length, byte[] match)
        {
            int idx = -1;
            if (match.Length == 0)
            {
                return offset;
            }

            byte[] compBuf = new byte[match.Length];
            byte[] main = new byte[length];
            Buffer.BlockCopy(buffer, offset, main, 0, length);
            // Only positions holding the pattern's first byte, with room for the whole pattern,
            // are compared in full.
            for (int i = Array.IndexOf(main, match[0], 0);
                i >= 0 && i <= (main.Length - match.Length);
                i = Array.IndexOf(main, match[0], i + 1))
            {
                Buffer.BlockCopy(main, i, compBuf, 0, match.Length);
                if (compBuf.SequenceEqual(match))
                {
                    idx = i + offset;
                    break;
                }
            }

            return idx;
        }

        /// <summary>
        /// Self-check for SearchStream. Each case lists the expected sum of positions for matchs[0]
        /// and for matchs[1], plus a buffer size. A mismatch prints an error, and a timing of a
        /// full search over fileName is printed in milliseconds.
        /// </summary>
        public static void SearchStreamTest(string fileName)
        {
            Encoding enc = Encoding.ASCII;
            string tagName = "Hello";
            byte[][] matchs = new byte[2][];

            matchs[0] = enc.GetBytes(string.Format("<{0}", tagName));
            matchs[1] = enc.GetBytes(string.Format("</{0}>", tagName));

            int r = 0;
            string data = "";
            long[][] total;

            // TagFind
            total = new long[3][];
            // A buffer of 2 is shorter than "<Hello", so both sums are expected to be 0 in every
            // case.
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 0, 10 };
            total[2] = new long[] { 0, 0, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error1:{0}", r); }

            data = "<Hell";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 0, 10 };
            total[2] = new long[] { 0, 0, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error2:{0}", r); }

            data = "<Hello ";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 0, 10 };
            total[2] = new long[] { 0, 0, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error3:{0}", r); }

            data = "<Hello >";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 0, 10 };
            total[2] = new long[] { 0, 0, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error4:{0}", r); }

            data = " <Hello >";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 1, 0, 10 };
            total[2] = new long[] { 1, 0, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error5:{0}", r); }

            data = "<Hello >123456</H";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 0, 10 };
            total[2] = new long[] { 0, 0, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error6:{0}", r); }

            data = "<Hello >123456</Hello>";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 14, 10 };
            total[2] = new long[] { 0, 14, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error7:{0}", r); }

            data = "<Hello >123456</Hello>\r\n";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 0, 14, 10 };
            total[2] = new long[] { 0, 14, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error8:{0}", r); }

            data = "<Hello >123456</Hello>\r\n<Hello>789123";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 24, 14, 10 };
            total[2] = new long[] { 24, 14, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error8:{0}", r); }

            // The open tags are at 0 and 24, giving 24; the close tags are at 14 and 37, giving
            // 51.
            data = "<Hello >123456</Hello>\r\n<Hello>789123</Hello>";
            total = new long[3][];
            total[0] = new long[] { 0, 0, 2 };
            total[1] = new long[] { 24, 51, 10 };
            total[2] = new long[] { 24, 51, 1024 };
            r = SearchStreamTest(data, tagName, total);
            if (r < 1) { Console.WriteLine("Error9:{0}", r); }

            // The file is opened read-only with read-write sharing, so a file being written can
            // still be timed.
            FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            long start = DateTime.Now.Ticks;
            FenroDex.SearchStream(8192, fileStream, fileStream.Length, matchs,
                (stream, i, position, length) =>
                {
                });
            long end = DateTime.Now.Ticks;
            Console.WriteLine((end - start) / 10000);

            fileStream.Dispose();
        }

        /// <summary>
        /// Returns 1 when every buffer size gives the expected sums, else the failing buffer size
        /// negated.
        /// </summary>
        public static int SearchStreamTest(string data, string tag, long[][] totals)
        {
            int result = 1;
            Encoding enc = Encoding.ASCII;

            byte[][] matchs = new byte[2][];
            matchs[0] = enc.GetBytes(string.Format("<{0}", tag));
            matchs[1] = enc.GetBytes(string.Format("</{0}>", tag));

            byte[] buffer = enc.GetBytes(data);

            long total0 = 0;
            long total1 = 0;

            MemoryStream stream = new MemoryStream();

            // ASCII gives one byte per character, so data.Length is also the byte count.
            stream.Write(buffer, 0, data.Length);
            foreach (long[] total in totals)
            {
                total0 = 0;
                total1 = 0;
                stream.Seek(0, SeekOrigin.Begin);
                FenroDex.SearchStream((int)total[2], stream, stream.Length, matchs,
                        (str, i, position, length) =>
                        {
                            total0 += (i == 0) ? position : 0;
                            total1 += (i == 1) ? position : 0;
                        });

                // Sums positions per pattern so one number per pattern checks all hits.
                if (total0 != total[0] || total1 != total[1])
                {
                    result = (int)total[2] * -1;
                    break;
                }
            }

            stream.Dispose();

            return result;
        }

        public static IPHostEntry GetHostEntry()
        {
            IPHostEntry ipEntry = null;

            // Resolves the local host name through DNS.
            IPHostEntry hostInfo = Dns.GetHostEntry(Dns.GetHostName());
            ipEntry = hostInfo;

            return ipEntry;
        }

        public static byte[] GetTrustWebHeader(DJCrypt crypt, Dictionary<string, string> headers, string uid, string mima, string hk)
        {
            // bodyType "0" keeps the encrypted body as raw bytes.
            return 
                GetTrustWebHeader(crypt, headers, uid, mima, hk, "0");
        }

        public static byte[] GetTrustWebHeader(DJCrypt crypt, Dictionary<string, string> headers, string uid, string mima, string hk, string bodyType)
        {
            byte[] data = null;

            Dictionary<string, string> infos = new Dictionary<string, string>();

            infos["MIMA"] = mima;
            infos["UID"] = uid;
            infos["HK"] = hk;
            infos["BODYTYPE"] = bodyType;

            data = FenroDex.GetTrustWebHeader(crypt, headers, infos);

            return data;
        }

        /// <summary>
        /// Fills headers and returns the encrypted request body. The UID is encrypted and
        /// URL-encoded into X-XT-UIDENC, together with the method (default "M1"), a date-based key
        /// and the HK flag. The body carries the time and the encrypted MIMA value.
        /// </summary>
        public static byte[] GetTrustWebHeader(DJCrypt crypt, Dictionary<string, string> headers, Dictionary<string, string> infos)
        {
            byte[] data = null;

            DateTime nowTime = DateTime.Now;

            string sMima = FenroDex.GetDataValue(infos, "MIMA", string.Empty, DJConstant.VALUESTRING);
            string sUid = FenroDex.GetDataValue(infos, "UID", string.Empty, DJConstant.VALUESTRING);
            // The encrypted UID is URL-encoded because it travels in a header.
            string encryptAcc = System.Web.HttpUtility.UrlEncode(crypt.EncryptTrustWeb(sUid));

            string encryptMethod = FenroDex.GetDataValue(infos, "ENCRYPTMETHOD", "M1", DJConstant.VALUESTRING);
            // The key is today's date in DATEDEFAULT10 form followed by "-1". The same nowTime
            // feeds the body, so both carry the same date.
            string encryptKey = string.Format("{0}-{1}", DJDateInfo.GetDateInfo(nowTime, DJConstant.DATEDEFAULT10), "1");
            string hk = FenroDex.GetDataValue(infos, "HK", DJConstant.VALUEFALSE.ToString(), DJConstant.VALUESTRING);
            string bodyType = FenroDex.GetDataValue(infos, "BODYTYPE", DJConstant.VALUEFALSE.ToString(), DJConstant.VALUESTRING);

            headers["X-XT-UIDENC"] = encryptAcc;
            headers["X-XT-EncMethod"] = encryptMethod;
            headers["X-XT-EncKey"] = encryptKey;
            headers["X-XT-EnableHK"] = hk;

            string time = string.Format("{0}-{1}", DJDateInfo.GetDateInfo(nowTime, DJConstant.DATEDEFAULT10), DJDateInfo.GetTimeInfo(nowTime, DJConstant.TIMEDEFAULT02));
            // The MIMA value is encrypted with the time text joined to crypt.Key, so the same MIMA
            // gives different text at different times.
            string encryptPwd = crypt.Encrypt(sMima, time + crypt.Key);
            string body = string.Format("time={0}&pwd={1}", time, encryptPwd);
            // The whole "time=…&pwd=…" string is URL-encoded, including '=' and '&'.
            body = System.Web.HttpUtility.UrlEncode(body);

            // The text is turned into bytes with the encoding named by DJConstant.ENCODINGBIGCODE
            // before encryption.
            Encoding encoding = Encoding.GetEncoding(DJConstant.ENCODINGBIGCODE);
            byte[] bodyData = encoding.GetBytes(body);

            // The body is encrypted with the same date-based key sent in X-XT-EncKey.
            bodyData = crypt.EnCryptData(bodyData, encryptKey);

            // Body type "1" sends the encrypted bytes as Base64 text in UTF-8 and announces it in
            // the X-XT-BodyType header.
            if (bodyType == "1")
            {
                headers["X-XT-BodyType"] = bodyType;
                string strBase64 = Convert.ToBase64String(bodyData);
                bodyData = Encoding.UTF8.GetBytes(strBase64);
            }

            data = bodyData;

            return data;
        }

        public static string GetValidFileName(string name)
        {
            string inFileName = string.Empty;

            // Null becomes "".
            name = FenroDex.GetDataValue(name, string.Empty, 0);
            // Runs of invalid characters and trailing dots each become one '_': "a:b?.txt" gives
            // "a_b_.txt" and "report.." gives "report_".
            inFileName = FileNameInvalidCharsRegex.Replace(name, "_");
            // The result is cut to at most 100 characters.
            inFileName = (inFileName.Length > 100) ? inFileName.Substring(0, 100) : inFileName;

            return inFileName;
        }

        public static void GetThreadPoolInfo(StringBuilder sb)
        {
            int work = 0;
            int cp = 0;

            ThreadPool.GetAvailableThreads(out work, out cp);

            // In-use counts are measured against the DJConstant totals, not against the pool
            // maximums read below.
            int useWork = DJConstant.THREADWORKCOUNT - work;
            int useCP = DJConstant.THREADCPCOUNT - cp;
            sb.AppendFormat(" UseWork:{0}, UseCP:{1}, ", useWork, useCP);
            sb.AppendFormat(" AvailWork:{0}, AvailCP:{1}, ", work, cp);

            int t1 = 0;
            int t2 = 0;
            ThreadPool.GetMinThreads(out t1, out t2);
            sb.AppendFormat(" MinWork:{0}, MinCP:{1}, ", t1, t2);

            int t3 = 0;
            int t4 = 0;
            ThreadPool.GetMaxThreads(out t3, out t4);
            sb.AppendFormat(" MaxWork:{0}, MaxCP:{1}, ", t3, t4);
        }

        public static string GetStackTrace()
        {
            StringBuilder sb = new StringBuilder();

            StackTrace f = new StackTrace(true);
            StackFrame[] frames = f.GetFrames();
            // Frame 0, this method, is skipped, and at most frames 1 through 9 are listed with
            // file, method and line.
            int begin = (frames.Length >= 1) ? 1 : 0;
            for (int i = begin, loop = Math.Min(frames.Length, 10); i < loop; i++)
            {
                sb.AppendFormat("Stack:[{0}] FileName:[{1}] Method:[{2}] Len:[{3}]\r\n", i,
                    frames[i].GetFileName(), frames[i].GetMethod(), frames[i].GetFileLineNumber());
            }

            return sb.ToString();
        }

        /// <summary>
        /// Splits the URL into scheme, host and path. A host of DJSYMBOL, DJRT or DJHOST, compared
        /// case-insensitively, or a host containing ';' is replaced by the first entry of a host
        /// list. The remaining entries become Hosts, and the URL is rebuilt. With random set, the
        /// given hosts are shuffled first.
        /// </summary>
        public static DJUrlInfo ParseRequestUrl(bool ramdom, string hosts, string url)
        {
            DJUrlInfo urlInfo = new DJUrlInfo();
            hosts = FenroDex.GetDataValue(hosts, string.Empty, 0);
            url = FenroDex.GetDataValue(url, string.Empty, 0);
            hosts = ramdom ? FenroDex.RandomValueIndex(hosts) : hosts;

            DJUrlInfo dJUrlInfo = new DJUrlInfo();
            dJUrlInfo.OrgHosts = hosts;
            dJUrlInfo.OrgUrl = url;
            dJUrlInfo.Hosts = hosts;
            dJUrlInfo.Url = url;

            int index = url.IndexOf("/");
            dJUrlInfo.Schema = (index > -1) ? url.Substring(0, index) : string.Empty;
            string temp = (index > -1) ? url.Substring(index + 2) : string.Empty;

            index = temp.IndexOf("/");
            dJUrlInfo.Host = (index > -1) ? temp.Substring(0, index) : temp;
            dJUrlInfo.OrgHost = dJUrlInfo.Host;
            dJUrlInfo.PathAndQuery = (index > -1) ? temp.Substring(index) : string.Empty;

            // Example: URL host DJHOST with hosts "h1;h2" gives host h1 and Hosts "h2"; a URL host
            // of "h1;h2" gives the same result using the URL's own list.
            if (dJUrlInfo.OrgHost.Contains(";") || dJUrlInfo.OrgHost.ToUpper() == "DJSYMBOL" || dJUrlInfo.OrgHost.ToUpper() == "DJRT" ||
                dJUrlInfo.OrgHost.ToUpper() == "DJHOST")
            {
                // 以原URL為優先
                hosts = (dJUrlInfo.Host.Contains(";")) ? dJUrlInfo.Host : dJUrlInfo.Hosts;

                StringBuilder sb = new StringBuilder();
                string[] vsTemp = GetStringSplitArray(hosts, ';');
                for (int i = 0; i < vsTemp.Length; i++)
                {
                    if (i == 0)
                    {
                        dJUrlInfo.Host = vsTemp[i];
                    }
                    else
                    {
                        sb.AppendFormat("{0};", vsTemp[i]);
                    }
                }
                // Hosts keeps only the unused backups, in order, without a trailing ';'.
                dJUrlInfo.Hosts = sb.ToString().TrimEnd(new char[] { ';' });
                dJUrlInfo.Url = dJUrlInfo.CreateUrl();
            }

            urlInfo = dJUrlInfo;

            return urlInfo;
        }

        public static DJUrlInfo CreateNewUrlInfo(string hosts, string url, string host)
        {
            DJUrlInfo urlInfo = new DJUrlInfo();

            urlInfo.Hosts = hosts;
            urlInfo.Url = url;

            // Switches the URL to host and moves the old host into the backup list. Nothing
            // changes when any input is empty or the host is already current, compared
            // case-insensitively.
            if (!string.IsNullOrEmpty(hosts) && !string.IsNullOrEmpty(url) &&
                !string.IsNullOrEmpty(host)
                )
            {
                DJUrlInfo orgUrlInfo = ParseRequestUrl(false, string.Empty, url);
                if (orgUrlInfo.Host.ToUpper() != host.ToUpper())
                {
                    string oldHost = orgUrlInfo.Host;
                    string newHost = host;
                    // Example: hosts "h2;h3", URL host h1 and new host h2 give "h2;h3;h1", then
                    // "h3;h1" after h2 is removed.
                    hosts = string.Format("{0};{1}", hosts, oldHost);
                    hosts = hosts.Replace(newHost + ";", "").Replace(";" + newHost, "").Replace(newHost, "");
                    urlInfo.Hosts = hosts;

                    orgUrlInfo.Host = host;
                    urlInfo.Url = orgUrlInfo.CreateUrl();
                }
            }

            return urlInfo;
        }

        /// <summary>
        /// Shuffles the non-empty ';' entries. With fewer than two of them the input is returned
        /// unchanged, empty entries included.
        /// </summary>
        public static string RandomValueIndex(string values)
        {
            string result = values;
            if (!string.IsNullOrEmpty(values))
            {
                Random random = new Random();
                List<int> indexList = new List<int>();
                string[] arrayValues = GetStringSplitArray(values, ';');
                for (int i = 0; i < arrayValues.Length; i++)
                {
                    if (!string.IsNullOrEmpty(arrayValues[i]))
                    {
                        indexList.Add(i);
                    }
                }

                if (indexList.Count > 1)
                {
                    // 洗牌
                    for (int i = indexList.Count - 1; i >= 0; i--)
                    {
                        // Next(0, i) picks an index below i, so every entry moves to another slot:
                        // two entries "a;b" always become "b;a". At i = 0, Next returns 0 and
                        // nothing changes.
                        int ranIndex = random.Next(0, i);
                        int value = indexList[ranIndex];
                        indexList[ranIndex] = indexList[i];
                        indexList[i] = value;
                    }

                    StringBuilder sb = new StringBuilder();
                    foreach (int index in indexList)
                    {
                        sb.AppendFormat("{0};", arrayValues[index]);
                    }
                    // Empty entries are dropped from the shuffled result.
                    result = sb.ToString().TrimEnd(new char[] { ';' });
                }
            }

            return result;
        }

        public static LitJson.JsonData GetJsonData(LitJson.JsonData jsonData, string name)
        {
            LitJson.JsonData val = null;
            try
            {
                // Returns null when the data is not an object or lacks the key; exceptions are
                // logged and also give null.
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name))
                {
                    val = jsonData[name];
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonData Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }
            return val;
        }

        public static string GetJsonDataString(LitJson.JsonData jsonData, string name)
        {
            string val = string.Empty;
            try
            {
                // A missing key or null value gives ""; otherwise the value's ToString.
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
                {
                    val = jsonData[name].ToString();
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonDataString Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }
            return val;
        }

        public static int GetJsonDataInt(LitJson.JsonData jsonData, string name)
        {
            int val = 0;
            try
            {
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
                {
                    // The value's text is parsed like other int text, with VALUEFALSE's text as
                    // the default for unparsable input.
                    val = FenroDex.GetDataValueInt(jsonData[name].ToString(), DJConstant.VALUEFALSE.ToString());
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonDataInt Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return val;
        }

        public static double GetJsonDataDouble(LitJson.JsonData jsonData, string name)
        {
            double val = 0;
            try
            {
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
                {
                    // Unparsable text falls back to VALUEFALSE's text before conversion.
                    val = FenroDex.GetDataValueDouble(jsonData[name].ToString(), DJConstant.VALUEFALSE.ToString());
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonDataDouble Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return val;
        }

        public static long GetJsonDataLong(LitJson.JsonData jsonData, string name)
        {
            long val = 0;
            try
            {
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
                {
                    // Unparsable text falls back to VALUEFALSE's text before conversion.
                    val = FenroDex.GetDataValueLong(jsonData[name].ToString(), DJConstant.VALUEFALSE.ToString());
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonDataLong Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return val;
        }

        public static bool GetJsonDataBool(LitJson.JsonData jsonData, string name)
        {
            bool val = false;
            try
            {
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
                {
                    // A non-boolean value makes the cast throw; the exception is logged and false
                    // returned.
                    val = (bool)jsonData[name];
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonDataBool Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return val;
        }

        public static decimal GetJsonDataDecimal(LitJson.JsonData jsonData, string name)
        {
            decimal val = 0;
            try
            {
                if (jsonData != null && jsonData.Inst_Object != null &&
                    jsonData.Inst_Object.ContainsKey(name) && jsonData[name] != null)
                {
                    // Unparsable text falls back to VALUEFALSE's text before conversion.
                    val = FenroDex.GetDataValueDecimal(jsonData[name].ToString(), DJConstant.VALUEFALSE.ToString());
                }
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("FenroDex::GetJsonDataDecimal Error ({0})", name);
                FenroDex.LogException(sb, ex, DJLogLevel.PRIORITY_LEVEL10, null);
            }

            return val;
        }
    }
}

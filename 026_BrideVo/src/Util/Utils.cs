using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using BrideVo.Common;
using static BrideVo.Xml.XmlHelper;

namespace BrideVo.Util
{
    /// <summary>
    /// Common helpers of the script library: timing log, storage encryption, time text, files.
    /// </summary>
    public static partial class Utils
    {
        /// <summary>
        /// Logs how long the block it guards takes (using (new TimeMeasureLogger(...)) { ... }); the
        /// arguments name the work in the log line.
        /// </summary>
        public class TimeMeasureLogger : IDisposable
        {
            private readonly Stopwatch m_watch = Stopwatch.StartNew();
            private object[] m_args;
            private Status m_status = Status.None;

            /// <summary>How the line written at the end is logged.</summary>
            public enum Status { None, Error }

            /// <summary>
            /// Sets how the line written at the end is logged and adds the arguments to it.
            /// </summary>
            public void SetLogger(Status status, bool reset, params object[] args)
            {
                m_status = status;
                if (reset)
                    m_watch.Restart();
                m_args = m_args.Concat(args).ToArray();
            }

            public TimeMeasureLogger(params object[] args)
            {
                m_args = args ?? new object[0];
            }

            /// <summary>Adds text to the line written at the end.</summary>
            public void Add(string text)
            {
                m_args = m_args.Concat(new object[] { text }).ToArray();
            }

            public void Dispose()
            {
                m_watch.Stop();
                string line = $"{m_watch.Elapsed.TotalMilliseconds,10}ms {string.Join(" ", m_args.Select(a => a is object[] inner ? string.Join(" ", inner) : a?.ToString()))}";
                if (m_status == Status.Error)
                    GlobalConfig.Logger?.LogError(line.Replace("{", "{{").Replace("}", "}}"));
                else
                    GlobalConfig.Logger?.LogInfo(line);
            }
        }

        public static class DirectoryHelper
        {
            /// <summary>True when both paths name the same folder ('/' or '\' and a trailing separator aside).</summary>
            public static bool CompareDirectories(string left, string right)
            {
                string Norm(string p) => Path.GetFullPath(p.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar))
                    .TrimEnd(Path.DirectorySeparatorChar);
                return string.Equals(Norm(left), Norm(right), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>Stream of a resource embedded in this assembly, or null.</summary>
        public static Stream GetManifestResourceStream(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }

        private const string TimeFormat = "yyyy/MM/dd HH:mm:ss";

        public static string DateTimeToFormatString(DateTime time)
        {
            return time.ToString(TimeFormat, CultureInfo.InvariantCulture);
        }

        public static DateTime ParseFormatString(string text)
        {
            DateTime time;
            if (DateTime.TryParseExact(text, TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                return time;
            return DateTime.Parse(text, CultureInfo.InvariantCulture);
        }

        // Storage encryption of script text: AES over UTF-8, written as one Base64 line.
        private static readonly byte[] s_salt = Encoding.UTF8.GetBytes("BrideVo.Util.Utils");

        private static SymmetricAlgorithm CreateCipher()
        {
            var aes = Aes.Create();
            using (var kdf = new Rfc2898DeriveBytes(typeof(Utils).FullName, s_salt, 1000))
            {
                aes.Key = kdf.GetBytes(32);
                aes.IV = kdf.GetBytes(16);
            }
            return aes;
        }

        public static string Encrypt(this string text)
        {
            if (text == null) return null;
            using (var aes = CreateCipher())
            using (var enc = aes.CreateEncryptor())
            {
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(enc.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        public static string Decrypt(this string cypher)
        {
            if (cypher == null) return null;
            using (var aes = CreateCipher())
            using (var dec = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cypher);
                return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// A new seed is needed when there is no stored list or the lists differ (the seed itself
        /// aside: each list's Equals compares its children).
        /// </summary>
        public static bool IsNeedChangeSeed(XmlSerializable current, XmlSerializable stored)
        {
            if (current == null || stored == null)
                return true;
            return !current.Equals(stored);
        }

        /// <summary>True when the file exists and another process holds it open.</summary>
        public static bool IsFileLocked(FileInfo file)
        {
            if (!file.Exists) return false;
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}

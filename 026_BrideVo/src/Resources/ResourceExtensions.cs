/*
 * Writes a Windows version resource (RT_VERSION, ID 1) into an executable file through the
 * kernel32 resource-update calls. The VS_FIXEDFILEINFO overload of UpdateTo builds a tree of
 * VersionStamp nodes mirroring the VS_VERSIONINFO layout, with a string table and a translation
 * entry, and hands it to the VersionStamp overload. Serialize writes the tree recursively: each
 * node's six-byte header, its null-terminated key, its value and its children, with each part
 * padded to a four-byte boundary. GetLength computes the same size in advance, so the header's
 * length field can be filled first. Data objects become bytes through reflection over properties
 * marked with OrderedPropertyAttribute, taken in Order.
 */
using BrideVo.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace BrideVo.Resources
{
    public static class ResourceExtensions
    {
        /// <summary>
        /// Used for string keys and values, and its code page goes into the string table key and
        /// the translation entry; Unicode gives code page 1200.
        /// </summary>
        public static Encoding DefaultEncoding { get; set; } = Encoding.Unicode;
        /// <summary>
        /// Its LCID names the string table, fills the translation entry and is the resource
        /// language passed to UpdateResource.
        /// </summary>
        public static CultureInfo DefaultCulture { get; set; } = CultureInfo.GetCultureInfo("en-US");

        private static IntPtr RT_VERSION { get; } = new IntPtr(16);
        private static IntPtr VS_VERSION_INFO { get; } = new IntPtr(1);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool UpdateResource(IntPtr hUpdate, IntPtr lpType, IntPtr lpName, ushort wLanguage, byte[] lpData, uint cbData);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr BeginUpdateResource(string pFileName, [MarshalAs(UnmanagedType.Bool)]bool bDeleteExistingResources);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool EndUpdateResource(IntPtr hUpdate, bool fDiscard);

        public static void UpdateTo(this VS_FIXEDFILEINFO info, string path)
        {
            new VersionStamp
            {
                Key = "VS_VERSION_INFO",
                Type = DataTypes.Binary,
                Data = info,
                Children = new VersionStamp[]
                {
                    new VersionStamp
                    {
                        Key = "StringFileInfo",
                        Type = DataTypes.Text,
                        Children = new VersionStamp[]
                        {
                            new VersionStamp
                            {
                                // Language in the high word and code page in the low word, as
                                // eight hex digits: en-US (0x0409) with Unicode (1200 = 0x04B0)
                                // gives "040904b0".
                                Key = string.Format("{0:x8}", DefaultCulture.LCID << 16 | DefaultEncoding.CodePage),
                                Type = DataTypes.Text,
                                Children = new VersionStamp[]
                                {
                                    new VersionStamp {
                                        Key = "FileVersion", Type = DataTypes.Text, Data = info.FileVersionString
                                    },
                                    new VersionStamp {
                                        Key = "FileDescription", Type = DataTypes.Text, Data = info.FileVersionString + ";" + info.FileDescription + ";" + info.UsedFunctions
                                    }
                                }
                            }
                        }
                    },
                    new VersionStamp
                    {
                        Key = "VarFileInfo",
                        Type = DataTypes.Text,
                        Children = new VersionStamp[]
                        {
                            new VersionStamp {
                                // Here the order is reversed, with the code page in the high word.
                                // Written little-endian by BitConverter, the four bytes read 09 04
                                // B0 04, that is the language word followed by the code-page word.
                                Key = "Translation", Type = DataTypes.Binary, Data = (uint)(DefaultEncoding.CodePage << 16 | DefaultCulture.LCID)
                            }
                        }
                    }
                }
            }.UpdateTo(path);
        }

        public static void UpdateTo(this VersionStamp stamp, string path)
        {
            // Passing false keeps the file's other resources; only the version entry is replaced.
            var handle = BeginUpdateResource(path, false);
            // Stays true until the update succeeds, so an exception makes EndUpdateResource
            // discard the pending changes.
            var discard = true;

            try
            {
                if (stamp.IsNull)
                {
                    // A null buffer with length zero asks Windows to delete the existing version
                    // resource instead of replacing it.
                    if (UpdateResource(handle, RT_VERSION, VS_VERSION_INFO, (ushort)DefaultCulture.LCID, null, 0) == false)
                        throw new Win32Exception();

                    discard = false;
                    return;
                }

                var block = Serialize(stamp);
                if (UpdateResource(handle, RT_VERSION, VS_VERSION_INFO, (ushort)DefaultCulture.LCID, block, (uint)block.Length) == false)
                    throw new Win32Exception();

                discard = false;
            }
            finally
            {
                // If BeginUpdateResource failed, the handle is zero and End is skipped; the
                // UpdateResource call with that handle has then already thrown. Win32Exception
                // picks up the last error these calls set.
                if (handle != IntPtr.Zero && EndUpdateResource(handle, discard) == false)
                    throw new Win32Exception();
            }
        }

        private static byte[] Serialize(this VersionStamp stamp)
        {
            // The stream is sized by GetLength, and that capacity is written as the node's total
            // length, so GetLength and this method must count the same bytes in the same order.
            using (var ms = new MemoryStream(stamp.GetLength()))
            {
                SerializeTo(new VS_VERSION_HEADER
                {
                    Lenght = (ushort)ms.Capacity,
                    ValueLength = (ushort)stamp.Data.SizeOf(),
                    Type = (ushort)stamp.Type,
                }, ms);

                SerializeTo(stamp.Key ?? "", ms);

                if (stamp.Data != null)
                {
                    // Seeking past the end and then writing leaves zero bytes in the gap; this
                    // produces the four-byte padding before the value and before each child.
                    ms.Seek(Round((int)ms.Position), SeekOrigin.Begin);
                    SerializeTo(stamp.Data, ms);
                }

                foreach (var child in stamp.Children)
                {
                    ms.Seek(Round((int)ms.Position), SeekOrigin.Begin);

                    // Each child is serialized on its own, header included, and copied in, so its
                    // length field covers only its own subtree.
                    var bytes = child.Serialize();
                    ms.Write(bytes, 0, bytes.Length);
                }

                ms.Seek(0, SeekOrigin.Begin);
                return ms.ToArray();
            }
        }

        private static int GetLength(this VersionStamp stamp)
        {
            // Root node example: 6 header bytes plus "VS_VERSION_INFO" with its terminator (16
            // UTF-16 characters, or 32 bytes) gives 38. Rounding to 40 and adding the 52-byte
            // fixed info gives 92 before the children.
            var length = typeof(VS_VERSION_HEADER).SizeOf();
            length += Encoding.Unicode.GetByteCount(stamp.Key + "\0");

            if (stamp.Data != null)
                length = Round(length) + stamp.Data.SizeOf();

            foreach (var child in stamp.Children)
                length = Round(length) + child.GetLength();

            return length;
        }

        /// <summary>
        /// Rounds up to the next multiple of modula: 38 becomes 40, and 40 stays 40.
        /// </summary>
        private static int Round(int value, int modula = 4)
            => value + ((value % modula) > 0 ? modula - (value % modula) : 0);

        /// <summary>
        /// Byte size of a value as SerializeTo would write it; null counts as zero, which gives
        /// nodes without data a ValueLength of 0.
        /// </summary>
        private static int SizeOf(this object o)
        {
            if (o == null)
                return 0;

            if (o is string)
                return DefaultEncoding.GetByteCount(string.Format("{0}\0", o));

            if (o is byte[])
                return (o as byte[]).Length;

            if (o.GetType().IsPrimitive)
                return Marshal.SizeOf(o.GetType());

            // For other objects only ordered properties count, each by its marshalled size:
            // VS_FIXEDFILEINFO gives 13 uints, or 52 bytes, and VS_VERSION_HEADER gives three
            // ushorts, or 6.
            return o
                .GetOrderedProperties()
                .Sum(p => Marshal.SizeOf(p.PropertyType));
        }

        private static int SizeOf<T>()
            => typeof(T).SizeOf();

        private static void SerializeTo(this object o, Stream os)
        {
            if (o is string)
            {
                var bytes = DefaultEncoding.GetBytes(string.Format("{0}\0", o));
                os.Write(bytes, 0, bytes.Length);
                return;
            }

            if (o is byte[])
            {
                var bytes = o as byte[];
                os.Write(bytes, 0, bytes.Length);
                return;
            }

            if (o.GetType().IsPrimitive)
            {
                // Picks the BitConverter.GetBytes overload that matches the exact runtime type, so
                // the bytes come out in machine order.
                var bytes = typeof(BitConverter).GetMethod("GetBytes", new Type[] { o.GetType() }).Invoke(null, new object[] { o }) as byte[];
                os.Write(bytes, 0, bytes.Length);
                return;
            }

            // Properties are written back to back with no padding, so each property type needs a
            // matching GetBytes overload, as ushort and uint have.
            o.GetOrderedProperties().ToList().ForEach(p =>
            {
                var bytes = typeof(BitConverter).GetMethod("GetBytes", new Type[] { p.PropertyType }).Invoke(null, new object[] { p.GetValue(o) }) as byte[];
                os.Write(bytes, 0, bytes.Length);
            });
        }

        private static IEnumerable<PropertyInfo> GetOrderedProperties(this object o)
        {
            // Accepts either a Type, as GetLength passes for the header, or an instance. Unmarked
            // properties are skipped, and only the relative Order values matter, not the gaps
            // between them.
            return (o as Type ?? o.GetType())
                .GetProperties()
                .Where(p => p.IsDefined(typeof(OrderedPropertyAttribute)))
                .OrderBy(p => p.GetCustomAttribute<OrderedPropertyAttribute>().Order);
        }
    }

    public sealed class VersionStamp
    {
        /// <summary>
        /// Reference comparison with the shared Null instance, so only that object counts as null;
        /// a newly created empty stamp does not.
        /// </summary>
        public bool IsNull
            => this == Null;

        public DataTypes Type { get; set; }
        public string Key { get; set; }
        public object Data { get; set; }

        /// <summary>
        /// Defaults to an empty sequence, so the serialization loops need no null check.
        /// </summary>
        public IEnumerable<VersionStamp> Children { get; set; } = Enumerable.Empty<VersionStamp>();

        public override string ToString()
            => IsNull ? "Null" : string.Format("\"{0}\"{1} ({2}): [{3}]", Key, Data == null ? null : string.Format(" [{0}]", Data), Type, Children.Count());

        public static VersionStamp Null { get; } = new VersionStamp();
    }

    //
    // typedef struct tagVS_FIXEDFILEINFO {
    //   DWORD dwSignature;
    //   DWORD dwStrucVersion;
    //   DWORD dwFileVersionMS;
    //   DWORD dwFileVersionLS;
    //   DWORD dwProductVersionMS;
    //   DWORD dwProductVersionLS;
    //   DWORD dwFileFlagsMask;
    //   DWORD dwFileFlags;
    //   DWORD dwFileOS;
    //   DWORD dwFileType;
    //   DWORD dwFileSubtype;
    //   DWORD dwFileDateMS;
    //   DWORD dwFileDateLS;
    // } VS_FIXEDFILEINFO, *PVS_FIXEDFILEINFO, *LPVS_FIXEDFILEINFO;
    //
    public sealed class VS_FIXEDFILEINFO
    {
        /// <summary>
        /// Fixed signature value that opens this block.
        /// </summary>
        [OrderedProperty(10)] public uint dwSignature { get; set; } = 0xfeef04bd;
        [OrderedProperty(13)] public uint dwStrucVersion { get; set; }

        /// <summary>
        /// Only set through FileVersion, which packs four parts into these two words.
        /// </summary>
        [OrderedProperty(16)] public uint dwFileVersionMS { get; private set; }
        [OrderedProperty(19)] public uint dwFileVersionLS { get; private set; }

        [OrderedProperty(22)] public uint dwProductVersionMS { get; private set; }
        [OrderedProperty(25)] public uint dwProductVersionLS { get; private set; }

        [OrderedProperty(28)] public uint dwFileFlagsMask { get; set; }
        [OrderedProperty(31)] public uint dwFileFlags { get; set; }
        [OrderedProperty(34)] public uint dwFileOS { get; set; }

        [OrderedProperty(37)] public uint dwFileType { get; set; } = 1;
        [OrderedProperty(40)] public uint dwFileSubtype { get; set; }

        [OrderedProperty(43)] public uint dwFileDateMS { get; set; }
        [OrderedProperty(46)] public uint dwFileDateLS { get; set; }

        public IEnumerable<ushort> FileVersion
        {
            get => new ushort[]
            {
                (ushort)(dwFileVersionMS >> 16),
                (ushort)(dwFileVersionMS & 0xffff),
                (ushort)(dwFileVersionLS >> 16),
                (ushort)(dwFileVersionLS & 0xffff)
            };
            set
            {
                if (value.Count() != 4)
                    throw new ArgumentException("檔案版本必須為四分位數。", nameof(FileVersion));

                dwFileVersionMS = (uint)(value.First() << 16 | value.ElementAt(1));
                dwFileVersionLS = (uint)(value.ElementAt(2) << 16 | value.ElementAt(3));
            }
        }

        public string FileVersionString
            => string.Format("{0}.{1}.{2}.{3}", dwFileVersionMS >> 16, dwFileVersionMS & 0xffff, dwFileVersionLS >> 16, dwFileVersionLS & 0xffff);

        /// <summary>
        /// Not marked as ordered, so it is left out of the binary block. It appears only in the
        /// FileDescription string, as "version;description;functions", where a null value becomes
        /// an empty segment.
        /// </summary>
        public string FileDescription { get; set; }
        public string UsedFunctions { get; set; }
    }

    //
    // typedef struct _VS_VERSIONINFO {
    //   WORD  wLength;
    //   WORD  wValueLength;
    //   WORD  wType;
    //   WCHAR szKey[];
    //   WORD  Padding1[];
    //   VS_FIXEDFILEINFO Value;
    //   WORD  Padding2[];
    //   WORD  Children[];
    // } VS_VERSIONINFO;
    //
    public class VS_VERSION_HEADER
    {
        /// <summary>
        /// Total byte size of the node, including key, value, padding and children, as computed by
        /// GetLength.
        /// </summary>
        [OrderedProperty(7)] public ushort Lenght { get; set; }
        /// <summary>
        /// Size of the node's value in bytes, as SizeOf reports it.
        /// </summary>
        [OrderedProperty(10)] public ushort ValueLength { get; set; }
        [OrderedProperty(13)] public ushort Type { get; set; }
    }
}

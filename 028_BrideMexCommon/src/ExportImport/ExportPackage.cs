/*
 * Bundles the raw bytes of four files (DSTX, XSB, XAT, DSL) with a version string. Each byte array
 * has a matching path property beside it.
 */
using System;

namespace BrideMex.Common.ExportImport
{
    [Serializable]
    public class ExportPackage
    {
        // 版本號（目前先固定）
        public string Version { get; set; } = "1.0";

        // 裡面是 byte[]，XmlSerializer 可支援
        public byte[] DSTXByte { get; set; }
        public byte[] XSBByte { get; set; }
        public byte[] XATByte { get; set; }
        public byte[] DSLByte { get; set; }

        // XML 裡面不要記錄原本電腦的絕對路徑（完全不用來做可攜與還原，只做還原路徑比對用）
        // 要嘛不序列化
        // 要嘛用別的（較沒意義的）變數
        [NonSerialized]
        private string _dstxPath = string.Empty;
        [NonSerialized]
        private string _xsbPath = string.Empty;
        [NonSerialized]
        private string _xatPath = string.Empty;
        [NonSerialized]
        private string _dslPath = string.Empty;

        /// <summary>
        /// The path properties are plain read/write wrappers. NonSerialized is placed on their
        /// backing fields, and formatter-based serialization honors that attribute.
        /// </summary>
        public string DSTXPath
        {
            get { return _dstxPath; }
            set { _dstxPath = value; }
        }

        public string XSBPath
        {
            get { return _xsbPath; }
            set { _xsbPath = value; }
        }

        public string XATPath
        {
            get { return _xatPath; }
            set { _xatPath = value; }
        }

        public string DSLPath
        {
            get { return _dslPath; }
            set { _dslPath = value; }
        }
    }
}

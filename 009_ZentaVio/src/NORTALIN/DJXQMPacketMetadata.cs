/*
 * Builds a tree of packet metadata from XML. Each node's "value" setting, a comma-separated name
 * list, becomes two-way maps between the names and 1-based codes. Each child PacketMetadata
 * element is built recursively and stored by its id and kind, and its memo is kept per id. The
 * message conversion methods look up ChildMetadatas by packet code.
 */
using System.Collections.Generic;
using System.Xml;

namespace ZentaVio.NORTALIN
{
    //数据包元数据
    public class DJXQMPacketMetadata
    {
        //子元数据
        private Dictionary<string, Dictionary<string, DJXQMPacketMetadata>> m_childMetadatas = new Dictionary<string, Dictionary<string, DJXQMPacketMetadata>>();
        public Dictionary<string, Dictionary<string, DJXQMPacketMetadata>> ChildMetadatas
        {
            get
            {
                return m_childMetadatas;
            }
        }
        //数据包ID->数据包名
        private Dictionary<string, string> m_keyCodeToNameMap = new Dictionary<string, string>();
        public Dictionary<string, string> KeyCodeToNameMap
        {
            get
            {
                return m_keyCodeToNameMap;
            }
        }
        //数据包名->数据包ID
        private Dictionary<string, string> m_nameToKeyCodeMap = new Dictionary<string, string>();
        public Dictionary<string, string> NameToKeyCodeMap
        {
            get
            {
                return m_nameToKeyCodeMap;
            }
        }
        //数据包注释
        private Dictionary<string, string> m_memos = new Dictionary<string, string>();
        public Dictionary<string, string> Memos
        {
            get
            {
                return m_memos;
            }
        }
        //生成数据包元数据
        public static DJXQMPacketMetadata CreateMetadata(XmlNode metadataNode)
        {
            // Starts the shared node counter at zero for each tree that is built.
            int counts = 0;
            return CreateMetadata(metadataNode, ref counts);
        }
        //生成数据包元数据
        private static DJXQMPacketMetadata CreateMetadata(XmlNode metadataNode, ref int counts)
        {
            DJXQMPacketMetadata metadata = null;
            if (counts > DJConstant.RECURSION)
            {
                throw new System.Exception();
            }
            else
            {
                // counts is never given back, so it bounds the total number of metadata nodes in
                // the tree, not only their depth. Building throws on node number
                // DJConstant.RECURSION + 2.
                ++counts;
            }
            DJXQMPacketMetadata childMetadata = new DJXQMPacketMetadata();
            string valueStr = FenroDex.GetDataValue(metadataNode, "value", string.Empty);
            if (!string.IsNullOrEmpty(valueStr))
            {
                int index = 1;
                string keyStr = string.Empty;
                // Codes are assigned by position from 1. Example: a,b,c maps a to "1", b to "2"
                // and c to "3". A repeated name keeps its last code, and an empty item between
                // commas still takes a code.
                string[] valueStrSplit = valueStr.Split(new char[] { ',' });
                foreach (string item in valueStrSplit)
                {
                    keyStr = index.ToString();
                    childMetadata.NameToKeyCodeMap[item] = keyStr;
                    childMetadata.KeyCodeToNameMap[keyStr] = item;
                    ++index;
                }
            }
            XmlNodeList list = metadataNode.SelectNodes("PacketMetadata");
            for (int indexP = 0; indexP < list.Count; ++indexP)
            {
                // metadataNode is reused for each child; the child list was already taken, so this
                // does not affect the loop.
                metadataNode = list[indexP];
                string id = FenroDex.GetDataValue(metadataNode, "id", string.Empty);
                string kind = FenroDex.GetDataValue(metadataNode, "kind", string.Empty);
                string memo = FenroDex.GetDataValue(metadataNode, "memo", string.Empty);
                if (!childMetadata.ChildMetadatas.ContainsKey(id))
                {
                    childMetadata.ChildMetadatas[id] = new Dictionary<string, DJXQMPacketMetadata>();
                }
                // A later element with the same id and kind replaces the earlier one, and the memo
                // stored for an id comes from the last element with that id.
                childMetadata.ChildMetadatas[id][kind] = CreateMetadata(metadataNode, ref counts);
                childMetadata.Memos[id] = memo;
            }
            metadata = childMetadata;
            return metadata;
        }
    }
}

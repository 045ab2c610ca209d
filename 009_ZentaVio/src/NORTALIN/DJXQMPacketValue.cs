/*
 * Represents one node of a typed packet tree, where the Type code picks what Value holds: text for
 * NUMBER and STRING, a List of child nodes for ARRAY, a string-keyed Dictionary of child nodes for
 * OBJECT, or a byte array for BYTE, as the Create methods set it. Static Create methods build
 * nodes. The Get methods read children of a dictionary-valued node or flatten a whole tree into
 * plain doubles, strings, lists and dictionaries, and the Clone methods copy a tree.
 * ConvertReadValue and ConvertWriteValue walk a tree with a metadata map, turning OBJECT keys from
 * key codes into names on read and back on write, and they replace each container's Value on the
 * node itself instead of building new nodes. Null checks throughout rest on IsNull, which treats
 * an empty NUMBER as null but not an empty STRING.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ZentaVio.NORTALIN
{
    /// <summary>
    /// Fields are public and mutable, and Value is typed object, so readers here cast it with as; a
    /// Value of the wrong shape then reads as null rather than failing at the cast.
    /// </summary>
    public class DJXQMPacketValue
    {
        /// <summary>
        /// Type codes start at 3. The values 0 and 1 are Kind values of a NUMBER, tested by
        /// IsNumber_Absolute and IsNumber_Relative.
        /// </summary>
        public const int NUMBER = 3;
        public const int STRING = 4;
        public const int ARRAY = 5;
        public const int OBJECT = 6;
        public const int BYTE = 7;

        /// <summary>
        /// Type values under the names the JSON reader uses.
        /// </summary>
        public static class PacketValueType
        {
            public const int NUMBER = DJXQMPacketValue.NUMBER;
            public const int STRING = DJXQMPacketValue.STRING;
            /// <summary>
            /// ARRAY and OBJECT appear here as VALUES and KEY_VALUE with the same codes, so a type
            /// read under either set of names compares equal.
            /// </summary>
            public const int VALUES = DJXQMPacketValue.ARRAY;
            public const int KEY_VALUE = DJXQMPacketValue.OBJECT;
            public const int BYTE = DJXQMPacketValue.BYTE;
        }

        /// <summary>
        /// One of the codes 3 to 7 above; any other value falls to the default branch of the
        /// switches below, which hand back the node itself.
        /// </summary>
        public int Type;
        /// <summary>
        /// For a NUMBER, 0 and 1 drive IsNumber_Absolute and IsNumber_Relative; for other types it
        /// is only carried through the creators and clones.
        /// </summary>
        public int Kind;
        /// <summary>
        /// Carried through the creators and clones; nothing in this class reads it.
        /// </summary>
        public int Compress;
        public object Value;

        public Dictionary<string, DJXQMPacketMetadata> Metadatas = null;
        /// <summary>
        /// Key that the Convert methods look up in the metadata map. A container whose MetadataKind
        /// has no entry in the map is left as it is, so with the default "1" the map needs an entry
        /// under "1".
        /// </summary>
        public string MetadataKind = "1";

        public bool IsNull
        {
            get
            {
                // A NUMBER also counts as null when its text is empty, so
                // CreatePacketValueAbsoluteNumber("") reports IsNull. An empty STRING or an empty
                // list does not count as null, because for the other types only a null Value
                // counts.
                if (Type == DJXQMPacketValue.NUMBER)
                {
                    if (Value == null || Value.ToString() == string.Empty)
                        return true;
                    else
                        return false;
                }
                else
                {
                    if(Value == null)
                        return true;
                    else
                        return false;
                }
            }
        }
        public bool IsNumber
        {
            get { return Type == DJXQMPacketValue.NUMBER; }
        }
        public bool IsString
        {
            get { return Type == DJXQMPacketValue.STRING; }
        }
        public bool IsArray
        {
            get { return Type == DJXQMPacketValue.ARRAY; }
        }
        public bool IsObject
        {
            get { return Type == DJXQMPacketValue.OBJECT; }
        }
        public bool IsByte
        {
            get { return Type == DJXQMPacketValue.BYTE; }
        }
        /// <summary>
        /// This tests Kind on a NUMBER. A value made by CreatePacketValueAbsoluteNumber therefore
        /// reports true here, because that method puts 0 into Kind.
        /// </summary>
        public bool IsNumber_Absolute
        {
            get { return Type == DJXQMPacketValue.NUMBER && Kind == 0; }
        }
        public bool IsNumber_Relative
        {
            get { return Type == DJXQMPacketValue.NUMBER && Kind == 1; }
        }

        public static DJXQMPacketValue CreatePacketValueAbsoluteNumber(string value)
        {
            return DJXQMPacketValue.CreatePacketValueNumber(value, 0, 0);
        }
        public static DJXQMPacketValue CreatePacketValueNumber(string value, int kind, int compress)
        {
            DJXQMPacketValue r = new DJXQMPacketValue();
            r.Type = DJXQMPacketValue.NUMBER;
            r.Kind = kind;
            r.Compress = compress;
            r.Value = value;
            return r;
        }
        public static DJXQMPacketValue CreatePacketValueString(string value, int kind = 0, int compress = 0)
        {
            DJXQMPacketValue r = new DJXQMPacketValue();
            r.Type = DJXQMPacketValue.STRING;
            r.Kind = kind;
            r.Compress = compress;
            r.Value = value;
            return r;
        }
        /// <summary>
        /// The list is stored by reference, so later changes to it show in the node.
        /// </summary>
        public static DJXQMPacketValue CreatePacketValueArray(List<DJXQMPacketValue> value, int kind, int compress)
        {
            DJXQMPacketValue r = new DJXQMPacketValue();
            r.Type = DJXQMPacketValue.ARRAY;
            r.Kind = kind;
            r.Compress = compress;
            r.Value = value;
            return r;
        }
        public static DJXQMPacketValue CreatePacketValueObject(Dictionary<string, DJXQMPacketValue> value, int kind = 0, int compress = 0)
        {
            DJXQMPacketValue r = new DJXQMPacketValue();
            r.Type = DJXQMPacketValue.OBJECT;
            r.Kind = kind;
            r.Compress = compress;
            r.Value = value;
            return r;
        }
        public static DJXQMPacketValue CreatePacketValueByte(byte[] value, int kind = 0, int compress = 0)
        {
            DJXQMPacketValue r = new DJXQMPacketValue();
            r.Type = DJXQMPacketValue.BYTE;
            r.Kind = kind;
            r.Compress = compress;
            r.Value = value;
            return r;
        }
        /// <summary>
        /// Returns the text of a child NUMBER or STRING under key. An empty string comes back when
        /// Value is not a dictionary, the key is absent, the child is null or null-valued, or the
        /// child is an array, object or byte node, so callers can't tell these cases from an empty
        /// STRING.
        /// </summary>
        public string GetPacketValueDictionary(string key)
        {
            string r = string.Empty;
            Dictionary<string, DJXQMPacketValue> dic = this.Value as Dictionary<string, DJXQMPacketValue>;
            if (dic != null)
            {
                if (dic.ContainsKey(key))
                {
                    DJXQMPacketValue pv = dic[key];
                    if (pv != null && pv.IsNull == false)
                    {
                        if (pv.IsNumber || pv.IsString)
                        {
                            r = pv.ToString();
                        }
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Flattens a node tree into plain .NET values: NUMBER to a boxed double, STRING to string,
        /// ARRAY to List&lt;Object&gt;, OBJECT to Dictionary&lt;string, Object&gt; and BYTE to its
        /// byte array. A null or null-valued node yields null, and a node with an unknown Type is
        /// returned as the node itself.
        /// </summary>
        public static object GetObjectValueAny(DJXQMPacketValue packetValue)
        {
            object r = null;
            if (packetValue != null && packetValue.IsNull == false)
            {
                switch (packetValue.Type)
                {
                    case DJXQMPacketValue.NUMBER:
                        r = DJXQMPacketValue.GetObjectValueNumber(packetValue);
                        break;
                    case DJXQMPacketValue.STRING:
                        r = DJXQMPacketValue.GetObjectValueString(packetValue);
                        break;
                    case DJXQMPacketValue.ARRAY:
                        r = DJXQMPacketValue.GetObjectValueArray(packetValue.Value as List<DJXQMPacketValue>);
                        break;
                    case DJXQMPacketValue.OBJECT:
                        r = DJXQMPacketValue.GetObjectValueDictionary(packetValue.Value as Dictionary<string, DJXQMPacketValue>);
                        break;
                    case DJXQMPacketValue.BYTE:
                        r = DJXQMPacketValue.GetObjectValueByte(packetValue);
                        break;
                    default:
                        r = packetValue;
                        break;
                }
            }
            return r;
        }

        public static double GetObjectValueNumber(DJXQMPacketValue packetValue)
        {
            // Passes the node's text, with "0" as the second argument, to
            // FenroDex.GetDataValueDouble.
            return FenroDex.GetDataValueDouble(packetValue.GetString(), "0");
        }

        public static string GetObjectValueString(DJXQMPacketValue packetValue)
        {
            return packetValue.GetString();
        }

        /// <summary>
        /// Each element goes through GetObjectValueAny, so the list keeps the source length and
        /// order, with null for a null or null-valued element; for example [NUMBER "", STRING "a"]
        /// becomes [null, "a"].
        /// </summary>
        public static List<Object> GetObjectValueArray(List<DJXQMPacketValue> packetValues)
        {
            List<Object> r = new List<Object>();
            List<Object> tempList = new List<Object>();
            foreach (DJXQMPacketValue packetValue in packetValues)
            {
                tempList.Add(DJXQMPacketValue.GetObjectValueAny(packetValue));
            }
            r = tempList;
            return r;
        }

        /// <summary>
        /// Keys are copied unchanged and values converted with GetObjectValueAny, so an empty
        /// NUMBER child stays present as a key with a null value.
        /// </summary>
        public static Dictionary<string, Object> GetObjectValueDictionary(Dictionary<string, DJXQMPacketValue> packetValues)
        {
            Dictionary<string, Object> r = new Dictionary<string, Object>();
            Dictionary<string, Object> tempDic = new Dictionary<string, Object>();
            foreach (KeyValuePair<string, DJXQMPacketValue> kvp in packetValues)
            {
                string key = kvp.Key;
                Object value = DJXQMPacketValue.GetObjectValueAny(kvp.Value);
                tempDic[key] = value;
            }
            r = tempDic;
            return r;
        }

        public static byte[] GetObjectValueByte(DJXQMPacketValue packetValue)
        {
            return packetValue.Value as byte[];
        }

        /// <summary>
        /// The typed getters below all read the entry through GetObjectValueStringDictionary and
        /// pass its text with "0" to the matching FenroDex method, so a missing or null entry
        /// reaches that method as an empty string.
        /// </summary>
        public static double GetObjectDoubleDictionary(Dictionary<string, Object> objectValues, string key)
        {
            string temp = DJXQMPacketValue.GetObjectValueStringDictionary(objectValues, key);
            return FenroDex.GetDataValueDouble(temp, "0");
        }

        public static float GetObjectSingleDictionary(Dictionary<string, Object> objectValues, string key)
        {
            string temp = DJXQMPacketValue.GetObjectValueStringDictionary(objectValues, key);
            return FenroDex.GetDataValueSingle(temp, "0");
        }

        public static long GetObjectLongDictionary(Dictionary<string, Object> objectValues, string key)
        {
            string temp = DJXQMPacketValue.GetObjectValueStringDictionary(objectValues, key);
            return FenroDex.GetDataValueLong(temp, "0");
        }

        public static int GetObjectIntDictionary(Dictionary<string, Object> objectValues, string key)
        {
            string temp = DJXQMPacketValue.GetObjectValueStringDictionary(objectValues, key);
            return FenroDex.GetDataValueInt(temp, "0");
        }

        public static Int16 GetObjectShortDictionary(Dictionary<string, Object> objectValues, string key)
        {
            string temp = DJXQMPacketValue.GetObjectValueStringDictionary(objectValues, key);
            return FenroDex.GetDataValueShort(temp, "0");
        }

        /// <summary>
        /// Returns an empty string for a missing key or a null entry, otherwise the entry's
        /// ToString.
        /// </summary>
        public static string GetObjectValueStringDictionary(Dictionary<string, Object> objectValues, string key)
        {
            string r = string.Empty;
            if (objectValues.ContainsKey(key) && objectValues[key] != null)
            {
                r = objectValues[key].ToString();
            }
            return r;
        }

        /// <summary>
        /// A missing key gives an empty array, but a present entry that is not a byte[], including
        /// a null one, gives null from the as cast. Callers therefore see two different results for
        /// absence.
        /// </summary>
        public static byte[] GetObjectValueBytesDictionary(Dictionary<string, Object> objectValues, string key)
        {
            byte[] r = new byte[0];
            if (objectValues.ContainsKey(key))
            {
                r = objectValues[key] as byte[];
            }
            return r;
        }

        /// <summary>
        /// default(T) is null because T is constrained to a class, so both a missing key and an
        /// entry of another type return null.
        /// </summary>
        public static T GetObjectValueDictionary<T>(Dictionary<string, Object> objectValues, string key) where T : class, new()
        {
            T r = default(T);
            if (objectValues.ContainsKey(key))
            {
                r = objectValues[key] as T;
            }
            return r;
        }

        /// <summary>
        /// Returns the child's raw Value as stored, without the flattening that GetObjectValueAny
        /// does. The result is null when Value is not a dictionary, the key is absent or the child
        /// is null-valued.
        /// </summary>
        public Object GetPacketValueObjectDictionary(string key)
        {
            Object r = null;
            Dictionary<string, DJXQMPacketValue> dic = this.Value as Dictionary<string, DJXQMPacketValue>;
            if (dic != null)
            {
                if (dic.ContainsKey(key))
                {
                    DJXQMPacketValue pv = dic[key];
                    if (pv.IsNull == false)
                    {
                        r = pv.Value;
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Returns null unless Value is a dictionary whose child under key holds a List. Otherwise
        /// it builds a list of each element's raw Value and skips null-valued elements, so the
        /// result can be shorter than the source: three elements, one of them NUMBER "", give two
        /// items.
        /// </summary>
        public List<Object> GetPacketValueObjectsDictionary(string key)
        {
            List<Object> r = null;
            Dictionary<string, DJXQMPacketValue> dic = this.Value as Dictionary<string, DJXQMPacketValue>;
            if (dic != null)
            {
                if (dic.ContainsKey(key))
                {
                    DJXQMPacketValue pv = dic[key];
                    List<DJXQMPacketValue> pvs = pv.Value as List<DJXQMPacketValue>;
                    if (pvs != null)
                    {
                        r = new List<Object>();
                        foreach (DJXQMPacketValue pvv in pvs)
                        {
                            if (pvv.IsNull == false)
                            {
                                r.Add(pvv.Value);
                            }
                        }
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Yields an empty array unless the child under key is a non-null BYTE node; in that case
        /// it returns the stored array itself, not a copy.
        /// </summary>
        public byte[] GetPacketValueByteDictionary(string key)
        {
            byte[] r = new byte[0];
            Dictionary<string, DJXQMPacketValue> dic = this.Value as Dictionary<string, DJXQMPacketValue>;
            if (dic != null)
            {
                if (dic.ContainsKey(key))
                {
                    DJXQMPacketValue pv = dic[key];
                    if (pv.IsNull == false)
                    {
                        if (pv.IsByte)
                        {
                            r = pv.Value as byte[];
                        }
                    }
                }
            }
            return r;
        }

        /// <summary>
        /// Read side of the key-code mapping: recurses into ARRAY and OBJECT nodes and returns
        /// scalars as the same instance. A null or null-valued node returns null, which is how such
        /// children become null entries in converted containers.
        /// </summary>
        public static DJXQMPacketValue ConvertReadValue(DJXQMPacketValue packetValue, Dictionary<string, DJXQMPacketMetadata> metadatas)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null && packetValue.IsNull == false)
            {
                switch (packetValue.Type)
                {
                    case DJXQMPacketValue.ARRAY:
                        r = DJXQMPacketValue.ConvertReadValueArray(packetValue, metadatas);
                        break;
                    case DJXQMPacketValue.OBJECT:
                        r = DJXQMPacketValue.ConvertReadValueObject(packetValue, metadatas);
                        break;
                    default:
                        r = packetValue;
                        break;
                }
            }
            return r;
        }

        public static DJXQMPacketValue ConvertReadValueArray(DJXQMPacketValue packetValue, Dictionary<string, DJXQMPacketMetadata> metadatas)
        {
            if (packetValue != null && packetValue.IsNull == false)
            {
                List<DJXQMPacketValue> packetValues = packetValue.Value as List<DJXQMPacketValue>;
                if (packetValues != null)
                {
                    // Elements are converted only when the map has an entry for this array's
                    // MetadataKind. They all get the same map, not a child map, so each element is
                    // looked up under its own MetadataKind in it.
                    if (metadatas != null && metadatas.ContainsKey(packetValue.MetadataKind))
                    {
                        List<DJXQMPacketValue> tempPacketValues = new List<DJXQMPacketValue>();
                        foreach (DJXQMPacketValue pc in packetValues)
                        {
                            tempPacketValues.Add(DJXQMPacketValue.ConvertReadValue(pc, metadatas));
                        }
                        // Value is replaced on the passed node itself, so the caller's tree
                        // changes and the returned node is the same instance.
                        packetValue.Value = tempPacketValues;
                    }
                }
            }
            return packetValue;
        }

        public static DJXQMPacketValue ConvertReadValueObject(DJXQMPacketValue packetValue, Dictionary<string, DJXQMPacketMetadata> metadatas)
        {
            if (packetValue != null && packetValue.IsNull == false)
            {
                Dictionary<string, DJXQMPacketValue> packetValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (packetValues != null)
                {
                    if (metadatas != null && metadatas.ContainsKey(packetValue.MetadataKind))
                    {
                        DJXQMPacketMetadata metadata = metadatas[packetValue.MetadataKind];
                        Dictionary<string, DJXQMPacketValue> tempPacketValues = new Dictionary<string, DJXQMPacketValue>();
                        foreach (KeyValuePair<string, DJXQMPacketValue> kvp in packetValues)
                        {
                            string keyCode = kvp.Key;
                            // The stored key is whatever FenroDex.GetDataValue returns for the
                            // incoming code in KeyCodeToNameMap, with the code passed as its third
                            // argument. The result is written through the indexer, so when two
                            // codes yield the same key only the later one in enumeration order is
                            // kept.
                            string key = FenroDex.GetDataValue(metadata.KeyCodeToNameMap, keyCode, keyCode);

                            // ChildMetadatas is looked up by the resolved name, not the code, and
                            // the write side also looks it up by name, so both directions share
                            // one child map per name. A child without an entry gets a null map,
                            // and its contents stay as they are.
                            Dictionary<string, DJXQMPacketMetadata> childMetadatas = metadata.ChildMetadatas.ContainsKey(key) ? metadata.ChildMetadatas[key] : null;
                            tempPacketValues[key] = DJXQMPacketValue.ConvertReadValue(kvp.Value, childMetadatas);
                        }
                        packetValue.Value = tempPacketValues;
                    }
                }
            }
            return packetValue;
        }

        /// <summary>
        /// Write-side mirror of ConvertReadValue with the same null handling; it turns names back
        /// into key codes.
        /// </summary>
        public static DJXQMPacketValue ConvertWriteValue(DJXQMPacketValue packetValue, Dictionary<string, DJXQMPacketMetadata> metadatas)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null && packetValue.IsNull == false)
            {
                switch (packetValue.Type)
                {
                    case DJXQMPacketValue.ARRAY:
                        r = DJXQMPacketValue.ConvertWriteValueArray(packetValue, metadatas);
                        break;
                    case DJXQMPacketValue.OBJECT:
                        r = DJXQMPacketValue.ConvertWriteValueObject(packetValue, metadatas);
                        break;
                    default:
                        r = packetValue;
                        break;
                }
            }
            return r;
        }

        public static DJXQMPacketValue ConvertWriteValueArray(DJXQMPacketValue packetValue, Dictionary<string, DJXQMPacketMetadata> metadatas)
        {
            if (packetValue != null && packetValue.IsNull == false)
            {
                List<DJXQMPacketValue> packetValues = packetValue.Value as List<DJXQMPacketValue>;
                if (packetValues != null)
                {
                    // Same rule as on read: the elements are converted only when this array's
                    // MetadataKind is in the map, and all of them get that same map.
                    if (metadatas != null && metadatas.ContainsKey(packetValue.MetadataKind))
                    {
                        List<DJXQMPacketValue> tempPacketValues = new List<DJXQMPacketValue>();
                        foreach (DJXQMPacketValue pc in packetValues)
                        {
                            tempPacketValues.Add(DJXQMPacketValue.ConvertWriteValue(pc, metadatas));
                        }
                        packetValue.Value = tempPacketValues;
                    }
                }

            }
            return packetValue;
        }

        public static DJXQMPacketValue ConvertWriteValueObject(DJXQMPacketValue packetValue, Dictionary<string, DJXQMPacketMetadata> metadatas)
        {
            if (packetValue != null && packetValue.IsNull == false)
            {
                Dictionary<string, DJXQMPacketValue> packetValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (packetValues != null)
                {
                    if (metadatas != null && metadatas.ContainsKey(packetValue.MetadataKind))
                    {
                        DJXQMPacketMetadata metadata = metadatas[packetValue.MetadataKind];
                        Dictionary<string, DJXQMPacketValue> tempPacketValues = new Dictionary<string, DJXQMPacketValue>();
                        foreach (KeyValuePair<string, DJXQMPacketValue> kvp in packetValues)
                        {
                            string key = kvp.Key;
                            // Here the incoming key is a name, and the result from
                            // NameToKeyCodeMap becomes the stored key. The child map below is
                            // still taken by the name before mapping.
                            string keyCode = FenroDex.GetDataValue(metadata.NameToKeyCodeMap, key, key);

                            Dictionary<string, DJXQMPacketMetadata> childMetadatas = metadata.ChildMetadatas.ContainsKey(key) ? metadata.ChildMetadatas[key] : null;
                            tempPacketValues[keyCode] = DJXQMPacketValue.ConvertWriteValue(kvp.Value, childMetadatas);
                        }
                        packetValue.Value = tempPacketValues;
                    }
                }
            }
            return packetValue;
        }

        /// <summary>
        /// Copies containers deeply and scalars shallowly. Arrays and objects get new lists and
        /// dictionaries filled with recursive clones, while NUMBER, STRING and BYTE go through
        /// Clone, so a cloned BYTE node shares its byte array with the source. Null or null-valued
        /// nodes clone to null.
        /// </summary>
        public static DJXQMPacketValue CloneValue(DJXQMPacketValue packetValue)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null && packetValue.IsNull == false)
            {
                switch (packetValue.Type)
                {
                    case DJXQMPacketValue.NUMBER:
                        r = DJXQMPacketValue.CloneValueNumber(packetValue);
                        break;
                    case DJXQMPacketValue.STRING:
                        r = DJXQMPacketValue.CloneValueString(packetValue);
                        break;
                    case DJXQMPacketValue.ARRAY:
                        r = DJXQMPacketValue.CloneValueArray(packetValue);
                        break;
                    case DJXQMPacketValue.OBJECT:
                        r = DJXQMPacketValue.CloneValueObject(packetValue);
                        break;
                    case DJXQMPacketValue.BYTE:
                        r = DJXQMPacketValue.CloneValueByte(packetValue);
                        break;
                    default:
                        r = packetValue;
                        break;
                }
            }

            return r;
        }

        public static DJXQMPacketValue CloneValueNumber(DJXQMPacketValue packetValue)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null)
            {
                r = packetValue.Clone();
            }
            return r;
        }

        public static DJXQMPacketValue CloneValueString(DJXQMPacketValue packetValue)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null)
            {
                r = packetValue.Clone();
            }
            return r;
        }

        public static DJXQMPacketValue CloneValueArray(DJXQMPacketValue packetValue)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null && packetValue.IsNull == false)
            {
                List<DJXQMPacketValue> packetValues = packetValue.Value as List<DJXQMPacketValue>;
                if (packetValues != null)
                {
                    List<DJXQMPacketValue> tempPacketValues = new List<DJXQMPacketValue>();
                    foreach (DJXQMPacketValue pv in packetValues)
                    {
                        tempPacketValues.Add(DJXQMPacketValue.CloneValue(pv));
                    }
                    // CreatePacketValueArray keeps Kind and Compress but leaves MetadataKind at
                    // its default "1" and Metadatas null, whereas Clone copies MetadataKind.
                    r = DJXQMPacketValue.CreatePacketValueArray(tempPacketValues, packetValue.Kind, packetValue.Compress);
                }
            }

            return r;
        }

        public static DJXQMPacketValue CloneValueObject(DJXQMPacketValue packetValue)
        {
            DJXQMPacketValue r = null;
            if (packetValue != null && packetValue.IsNull == false)
            {
                Dictionary<string, DJXQMPacketValue> packetValues = packetValue.Value as Dictionary<string, DJXQMPacketValue>;
                if (packetValues != null)
                {
                    Dictionary<string, DJXQMPacketValue> tempPacketValues = new Dictionary<string, DJXQMPacketValue>();
                    foreach (KeyValuePair<string, DJXQMPacketValue> kvp in packetValues)
                    {
                        tempPacketValues[kvp.Key] = DJXQMPacketValue.CloneValue(kvp.Value);
                    }
                    // As with arrays, the new node keeps Kind and Compress but takes the default
                    // MetadataKind.
                    r = DJXQMPacketValue.CreatePacketValueObject(tempPacketValues, packetValue.Kind, packetValue.Compress);
                }
            }

            return r;
        }

        public static DJXQMPacketValue CloneValueByte(DJXQMPacketValue packetValue)
        {

            DJXQMPacketValue r = null;
            if (packetValue != null)
            {
                r = packetValue.Clone();
            }
            return r;
        }

        /// <summary>
        /// Copies the header fields and the Value reference, not the Value's contents, and leaves
        /// Metadatas null; use CloneValue to get independent children for lists and dictionaries.
        /// </summary>
        public DJXQMPacketValue Clone()
        {
            DJXQMPacketValue target = new DJXQMPacketValue();

            target.MetadataKind = this.MetadataKind;
            target.Type = this.Type;
            target.Kind = this.Kind;
            target.Compress = this.Compress;
            target.Value = this.Value;

            return target;
        }

        /// <summary>
        /// Returns an empty string for a null-valued node, including a NUMBER with empty text, and
        /// otherwise Value.ToString. For a List or Dictionary that is the collection's type text,
        /// not its contents.
        /// </summary>
        public string GetString()
        {
            string r = string.Empty;
            if (this.IsNull == false)
            {
                r = this.Value.ToString();
            }
            return r;
        }

        /// <summary>
        /// Gives the same result as GetString; GetPacketValueDictionary reads child text through
        /// this override.
        /// </summary>
        public override string ToString()
        {
            string r = string.Empty;
            if (this.IsNull == false)
            {
                r = this.Value.ToString();
            }
            return r;
        }
    }
}

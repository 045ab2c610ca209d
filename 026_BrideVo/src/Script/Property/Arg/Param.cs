/*
 * Describes one script parameter for XML serialization. It holds the name and variable name, type
 * and subtype, and default value. It also holds flags for series, array and reference use, plus
 * editor hints: input kind, quick-edit display, key type, numeric range, extra range, list type
 * and enum text. Each constructor overload sets the common fields and one optional group. Anything
 * an overload does not set keeps its default, so min, max and step stay null unless the range
 * overload or the copy constructor assigns them.
 */
using BrideVo.Attributes;
using BrideVo.Common;
using static BrideVo.Xml.XmlHelper;
using System.Xml.Serialization;

namespace BrideVo.Script.Property.Arg
{
    public class Param : XmlSerializable
    {
        public Param()
        {
        }

        /// <summary>
        /// Copies every settable property; strings are immutable, so the copy shares nothing that
        /// can change under it.
        /// </summary>
        public Param(Param rhs)
        {
            name = rhs.name;
            varname = rhs.varname;
            type = rhs.type;
            subtype = rhs.subtype;
            value = rhs.value;
            isSerial = rhs.isSerial;
            isArray = rhs.isArray;
            isRef = rhs.isRef;
            isPreExecConst = rhs.isPreExecConst;
            quickedit = rhs.quickedit;
            inputkind = rhs.inputkind;
            keytype = rhs.keytype;
            max = rhs.max;
            min = rhs.min;
            step = rhs.step;
            _enum_ = rhs._enum_;
            ExRange = rhs.ExRange;
            groupType = rhs.groupType;
        }

        /// <summary>
        /// Trailing optional arguments let callers omit quick edit and input kind, which then
        /// default to false and None.
        /// </summary>
        public Param(string s_name, string s_varname
        , ELType el_type, ArgSubType sub_type, string s_value
        , bool is_serial, bool is_array, bool is_ref, bool is_pre_exec_const, bool is_quickedit = false, ELInputkindType inputkind = ELInputkindType.None)
        {
            name = s_name;
            varname = s_varname;
            type = el_type;
            subtype = sub_type;
            value = s_value;
            isSerial = is_serial;
            isArray = is_array;
            isRef = is_ref;
            isPreExecConst = is_pre_exec_const;
            quickedit = is_quickedit;
            this.inputkind = inputkind;
        }

        /// <summary>
        /// For dictionary parameters; el_keytype gives the type of the keys.
        /// </summary>
        public Param(string s_name, string s_varname, ELType el_type, ArgSubType sub_type, string s_value
        , bool is_serial, bool is_array, bool is_ref, bool is_pre_exec_const, bool is_quickedit, ELInputkindType inputkind, ELType el_keytype)
        {
            name = s_name;
            varname = s_varname;
            type = el_type;
            subtype = sub_type;
            value = s_value;
            isSerial = is_serial;
            isArray = is_array;
            isRef = is_ref;
            isPreExecConst = is_pre_exec_const;
            quickedit = is_quickedit;
            this.inputkind = inputkind;
            keytype = el_keytype;
        }

        /// <summary>
        /// The only overload that sets the numeric range; it does not check that d_min is below
        /// d_max.
        /// </summary>
        public Param(string s_name, string s_varname, ELType el_type, ArgSubType sub_type, string s_value
        , bool is_serial, bool is_array, bool is_ref, bool is_pre_exec_const, bool is_quickedit, ELInputkindType inputkind, double d_min, double d_max, double d_step)
        {
            name = s_name;
            varname = s_varname;
            type = el_type;
            subtype = sub_type;
            value = s_value;
            isSerial = is_serial;
            isArray = is_array;
            isRef = is_ref;
            isPreExecConst = is_pre_exec_const;
            quickedit = is_quickedit;
            this.inputkind = inputkind;
            min = d_min;
            max = d_max;
            step = d_step;
        }

        /// <summary>
        /// Stores the extra-range text in ExRange as given.
        /// </summary>
        public Param(string s_name, string s_varname, ELType el_type, ArgSubType sub_type, string s_value
        , bool is_serial, bool is_array, bool is_ref, bool is_pre_exec_const, bool is_quickedit, ELInputkindType inputkind, string s_exrange)
        {
            name = s_name;
            varname = s_varname;
            type = el_type;
            subtype = sub_type;
            value = s_value;
            isSerial = is_serial;
            isArray = is_array;
            isRef = is_ref;
            isPreExecConst = is_pre_exec_const;
            quickedit = is_quickedit;
            this.inputkind = inputkind;
            ExRange = s_exrange;
        }

        /// <summary>
        /// Stores the list type in groupType.
        /// </summary>
        public Param(string s_name, string s_varname, ELType el_type, ArgSubType sub_type, string s_value
        , bool is_serial, bool is_array, bool is_ref, bool is_pre_exec_const, bool is_quickedit, ELInputkindType n_inputkind, ListType gtype)
        {
            name = s_name;
            varname = s_varname;
            type = el_type;
            subtype = sub_type;
            value = s_value;
            isSerial = is_serial;
            isArray = is_array;
            isRef = is_ref;
            isPreExecConst = is_pre_exec_const;
            quickedit = is_quickedit;

            inputkind = n_inputkind;
            groupType = gtype;
        }

        public string name { get; set; }
        public string varname { get; set; }
        public ELType type { get; set; }
        public ArgSubType subtype { get; set; }
        public string value { get; set; }
        public bool isSerial { get; set; }    // 序列
        public bool isArray { get; set; }
        public bool isRef { get; set; }       // 參考參數
        public bool isPreExecConst { get; set; }// 執行前不會被改變   
        public ELInputkindType inputkind { get; set; }
        public bool quickedit { get; set; }   // 參數是否顯示在快捷編輯區
        public ELType keytype { get; set; }   // The type of the elements' key when this is a dictionary type.

        /// <summary>
        /// Nullable, so null means no bound was given.
        /// </summary>
        public double? max { get; set; }      // 參數最大值
        public double? min { get; set; }      // 參數最小值
        public double? step { get; set; }     // 參數Spin

        public string ExRange { get; set; }

        public ListType groupType { get; set; }// 清單類型

        public string _enum_ { get; set; }

        /// <summary>
        /// Computed code, left out of XML: the type's numeric value plus 3 for series, 6 for
        /// reference and 12 for array. For example, a type of value 2 that is a series array gives
        /// 2 + 3 + 12 = 17.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]         // 不序列
        public int ParamType
        {
            get
            {
                int tp = (int)type;
                if (isSerial)
                    tp += 3;
                if (isRef)
                    tp += 6;
                if (isArray)
                    tp += 12;
                return tp;
            }
        }
    }
}

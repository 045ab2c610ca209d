/*
 * Models a script (indicator or strategy) together with its ordered argument list and the run
 * settings around it, and turns them into anonymous objects for JSON output.
 * XQScriptSetting.JsonObj nests XQScript.JsonObj, which in turn maps each XQScriptArg.JsonObj, so
 * argument formatting happens at the innermost step. Every Clone is a deep copy made through
 * DeepCloner, so lists and nested objects are never shared with the source. CopyArgValueType moves
 * argument values between lists by position, and each argument chooses its editor kind through
 * GetControlType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrideMex.Common;
using BrideMex.Common.Attributes;
using BrideMex.Common.Enums;
using System.Xml.Serialization;
using Force.DeepCloner;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrideMex.Common.Script
{
    //技術指標、交易策略屬性對象定義
    public class ScriptItemProperty
    {
        /// <summary>
        /// 指定時段回測
        /// </summary>
        public Nullable<int> Totalbar { get; set; }

        /// <summary>
        /// 指定日期回測
        /// </summary>
        public Nullable<int> FirstBarDate { get; set; }
    }

    /// <summary>
    /// 商品組(XQScriptArgList.SymbolGroupType)
    /// </summary>
    public class ScriptSearchData
    {
        /// <summary>
        /// 策略名稱
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 策略Id
        /// </summary>
        public string ScriptID { get; set; }

        /// <summary>
        /// 商品群組Id
        /// </summary>
        public string GroupID { get; set; }
    }

    /// <summary>
    /// 指標 or 策略
    /// </summary>
    public class XQScript
    {

        public string ScriptID { get; set; } = string.Empty;       // Script's UUID

        public string GroupID { get; set; } = string.Empty;       // only when set, Search would return this Script

        public XQScriptArgList ScriptArgList { get; set; } = new XQScriptArgList();

        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// DeepClone also copies ScriptArgList and each of its arguments, so edits to the clone
        /// leave this script unchanged.
        /// </summary>
        public XQScript Clone()
        {
            return this.DeepClone();
        }

        public object JsonObj()
        {
            // Args is a lazy LINQ query over ArgList that is evaluated only when the object is
            // serialized. A null entry in ArgList comes out as null.
            return new
            {
                ScriptID,
                Name,
                GroupID,
                Args = from arg in ScriptArgList.ArgList select arg?.JsonObj(),
            };
        }

    }

    /// <summary>
    /// 值對
    /// </summary>
    public class XQScriptArg
    {
        /// <summary>
        /// Uppercases only the first character, using the current culture; for example, close
        /// becomes Close. A null or empty input gives an empty string.
        /// </summary>
        private static string uppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            char[] a = s.ToCharArray();
            a[0] = char.ToUpper(a[0]);
            return new string(a);
        }

        public string Name { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;

        public BrideMex.Common.Enums.ScriptArgType Type { get; set; }
        public ScriptArgSubType DBLSubType { get; set; }
        public string DBLSubValue { get; set; } = string.Empty;

        /// <summary>
        /// The JsonIgnore members affect only direct Json.NET serialization of the argument.
        /// JsonObj builds its own anonymous object and leaves them out regardless.
        /// </summary>
        [JsonIgnore]
        public List<Tuple<string, string>> Param_DICT { get; set; } = new
            List<Tuple<string, string>>();

        [JsonIgnore]
        public long Param_DBL_MAX { get; set; }

        [JsonIgnore]
        public long Param_DBL_MIN { get; set; }

        [JsonIgnore]
        public long Param_DBL_STEP { get; set; }

        [JsonIgnore]
        public bool ShowQuickEdit { get; set; }

        [JsonIgnore]
        public InputKindEnum Inputkind { get; set; }

        [JsonIgnore]
        public string Key { get; set; } = string.Empty;

        [JsonIgnore]
        public string ExchangeRange { get; set; } = string.Empty;

        [JsonIgnore]
        public int DictKeyType { get; set; }

        [JsonIgnore]
        public int DateRangeFreq { get; set; }

        public string VarName { get; set; } = string.Empty;             // only for BackTest Value Setting

        public SymbolGroupType SymbolGroupType { get; set; }

        public string GroupID { get; set; }

        /// <summary>
        /// Maps Type to an editor kind when no Inputkind is set. A String whose DBLSubType is
        /// OHLVCSTRICT gets the symbol-group editor, and any type not listed stays Item_Error.
        /// </summary>
        private BrideMex.Common.Enums.ScriptArgUIType GetNormalUIType()
        {
            BrideMex.Common.Enums.ScriptArgUIType ctrType =
                BrideMex.Common.Enums.ScriptArgUIType.Item_Error;

            switch (this.Type)
            {
                case BrideMex.Common.Enums.ScriptArgType.Number:
                    ctrType = BrideMex.Common.Enums.ScriptArgUIType.Item_Str_Edit_Special;
                    break;


                case BrideMex.Common.Enums.ScriptArgType.String:
                    if (this.DBLSubType==Enums.ScriptArgSubType.OHLVCSTRICT)
                         ctrType = ScriptArgUIType.Item_SymbolGroup;
                    else
                         ctrType = BrideMex.Common.Enums.ScriptArgUIType.Item_Str_Edit;
                    break;


                case BrideMex.Common.Enums.ScriptArgType.Boolean:
                    ctrType = Common.Enums.ScriptArgUIType.Item_ComboBox_BOOL;
                    break;

            }

            return ctrType;
        }

        /// <summary>
        /// ExchangeRange, like any kind not listed, leaves the result at Item_Error.
        /// </summary>
        private ScriptArgUIType GetInputKindUIType()
        {
            ScriptArgUIType ctrType = ScriptArgUIType.Item_Error;

            switch (this.Inputkind)
            {
                case InputKindEnum.Dict:
                    ctrType = ScriptArgUIType.Item_ComboBox_Text;
                    break;

                case InputKindEnum.DateRange:
                    ctrType = ScriptArgUIType.Item_DateEdit_CalendarBtn;
                    break;

                case InputKindEnum.SymbolPrice:
                    ctrType = ScriptArgUIType.Item_ComboBox_Num;
                    break;

                case InputKindEnum.NumRange:
                    ctrType = ScriptArgUIType.Item_NumRange;
                    break;

                case InputKindEnum.ExchangeRange:
                    break;
            }

            return ctrType;
        }

        /// <summary>
        /// Any Inputkind other than Null takes priority over Type.
        /// </summary>
        public BrideMex.Common.Enums.ScriptArgUIType GetControlType()
        {
            if (this.Inputkind != InputKindEnum.Null)
            {
                return GetInputKindUIType();
            }
            else
            {
                return GetNormalUIType();
            }
        }

        public XQScriptArg Clone()
        {
            return this.DeepClone();
        }

        /// <summary>
        /// Copies only the value fields and keeps this argument's Type and DBLSubType;
        /// CopyValueType below copies those two as well. Neither method touches Name, VarName or
        /// the Param_ limits.
        /// </summary>
        public void CopyValue(XQScriptArg arg)
        {
            this.Value = arg.Value;
            this.DBLSubValue = arg.DBLSubValue;
            this.SymbolGroupType = arg.SymbolGroupType;
            this.GroupID = arg.GroupID;
        }

        public void CopyValueType(XQScriptArg arg)
        {
            this.Value = arg.Value;
            this.Type = arg.Type;
            this.DBLSubType = arg.DBLSubType;
            this.DBLSubValue = arg.DBLSubValue;
            this.SymbolGroupType = arg.SymbolGroupType;
            this.GroupID = arg.GroupID;
        }

        /// <summary>
        /// Number arguments are normalized before output. If DBLSubValue, with its first letter
        /// uppercased, is a name in XSArgField, the output becomes OHLVCSTRICT with that name as
        /// the value. Enum.IsDefined with a string is case-sensitive, which is why the uppercasing
        /// is needed. Otherwise the output becomes NUM and keeps Value.
        /// </summary>
        public object JsonObj()
        {
            ScriptArgSubType dblsubtype = DBLSubType;
            string value = Value;
            
            if (Type==ScriptArgType.Number)
            {
                string upperDBLSubValue = uppercaseFirst(DBLSubValue);
                if (Enum.IsDefined(typeof(XSArgField), upperDBLSubValue))
                {
                    dblsubtype = ScriptArgSubType.OHLVCSTRICT;
                    value = upperDBLSubValue;
                }
                else
                {
                    dblsubtype = ScriptArgSubType.NUM;
                }
            }

            // Strict String lists are written with semicolons instead of commas, so A,B,C becomes
            // A;B;C. This check uses the original DBLSubType, not the normalized one.
            if (Type == ScriptArgType.String && DBLSubType == ScriptArgSubType.OHLVCSTRICT)
            {
                value = value.Replace(',', ';');
            }

            // The output field DBLSubValue carries the value chosen above, not the DBLSubValue
            // property.
            return new
            {
                VarName,
                Type,
                DBLSubType = dblsubtype,
                DBLSubValue = value
            };
        }

    }

    public class XQScriptArgList
    {
        public List<XQScriptArg> ArgList { get; set; } = new List<XQScriptArg>();

        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// A null ArgList counts as 0.
        /// </summary>
        public int Count
        {
            get
            {
                if (this.ArgList != null)
                    return this.ArgList.Count;
                else
                    return 0;
            }

        }

        /// <summary>
        /// Returns null when the list is null or the index is at or past the end. A negative index
        /// is not checked here and throws from the List indexer.
        /// </summary>
        public XQScriptArg GetAt(int idx)
        {
            if (this.ArgList == null || idx >= this.ArgList.Count)
                return null;
            else
            {
                return this.ArgList[idx];
            }
        }

        public void Save()
        {

        }

        public string ToXML()
        {
            return "";
        }

        public XQScriptArgList Clone()
        {
            return this.DeepClone();
        }

        /// <summary>
        /// Pairs arguments by position, not by name, and Zip stops at the shorter list. Copying a
        /// 2-item list into a 3-item one updates only the first two arguments. Neither list may be
        /// null.
        /// </summary>
        public void CopyArgValueType(XQScriptArgList anotherArgList)
        {
            // 用 Zip 做值與型態的搬移
            var zippedArgList = this.ArgList.Zip(anotherArgList.ArgList, (my, another) => new { my, another });

            foreach (var s in zippedArgList)
            {
                s.my.CopyValueType(s.another);
            }
        }
    }

    public class XQScriptSetting
    {
        public BrideMex.Common.Enums.ScriptDateType DateType { get; set; } = BrideMex.Common.Enums.ScriptDateType.ScriptDateType_Date;

        /// <summary>
        /// Date and TotalbarDate default to 30 days before the day the object is constructed.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.Today.AddDays(-30);

        public int Days { get; set; } = 100;

        public BrideMex.Common.Enums.ScriptDateType TotalbarType { get; set; } = BrideMex.Common.Enums.ScriptDateType.ScriptDateType_Days;

        public int Totalbar { get; set; } = 100;

        public DateTime TotalbarDate { get; set; } = DateTime.Today.AddDays(-30);

        public int Freq { get; set; } = 8;

        public bool UseAdjustFreq { get; set; }

        public bool AutoTrade { get; set; } = false;

        public bool RealTimeSimTick { get; set; } = true;

        public int AutoTradePeriod { get; set; }

        public int AutoTradeStart { get; set; } = -1;

        public int AutoTradeEnd { get; set; } = -1;

        public ScriptType Type { get; set; }

        public XQScript Script { get; set; } = new XQScript();

        public bool EnableHistory { get; set; } = false;

        public bool HistorySimTick { get; set; } = false;

        public bool ExtendHours { get; set; } = false;

        public XQScriptSetting Clone()
        {
            return this.DeepClone();
        }

        /// <summary>
        /// Each range emits its date in round-trip "o" form when its type is ScriptDateType_Date,
        /// and otherwise emits the count as a string. RealTimeSimTick feeds both AutoUpdate and
        /// SubSymbol, and AutoTrade maps to SimTimer.Enable.
        /// </summary>
        public object JsonObj()
        {
            return new
            {
                DateRange = new
                {
                    Type = DateType,
                    V = DateType == ScriptDateType.ScriptDateType_Date ? Date.ToString("o") : Days.ToString(),
                },
                TotalbarRange = new
                {
                    Type = TotalbarType,
                    V = TotalbarType == ScriptDateType.ScriptDateType_Date ? TotalbarDate.ToString("o") : Totalbar.ToString(),
                },
                Freq,
                UseAdjustFreq,
                ScriptType = Type,
                AutoUpdate = RealTimeSimTick,
                EnableHistory,
                SubSymbol = RealTimeSimTick,
                Script = Script.JsonObj(),
                SimTimer = new
                {
                    Enable = AutoTrade,
                    Start = AutoTradeStart,
                    End = AutoTradeEnd,
                    Interval = AutoTradePeriod
                },
                ExtendHours
            };
        }
    }
}

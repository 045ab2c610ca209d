/*
 * Holds one "Routing" packet object: a command, parameters, a byte payload and routing fields such
 * as forward/back sockets, path triples, direction, token and context key. GetPacketValue packs
 * every property into an object value keyed "1" to "18", in the order of Metadata. SetPacketValue
 * fills the properties back by looking up the field names listed in Metadata. How numeric keys and
 * names relate is left to DJXQMPacketValue.
 */
using System.Collections.Generic;
using ZentaVio.NORTALIN;

namespace ZentaVio.IO
{
    /// <summary>
    /// 路由数据确定
    /// </summary>
    public class DJRoutingObjectRouting : DJXQMPacketObject, IDJXQMPacketObject
    {
        #region 常量

        /// <summary>
        /// 18 comma-separated field names. A name's 1-based position is its key in GetPacketValue;
        /// for example "forward" is 7th and is written under "7", and "contextKey" is 18th.
        /// </summary>
        public const string Metadata = "pt,cmd,param,data,mesg,logId,forward,back,path,"
                    + "tpath1,tpath2,tpath3,spath1,spath2,spath3,"
                    + "dire,token,contextKey";
        public const string Name = "Routing";
        /// <summary>
        /// Matches the initial m_pt value, so a new object reports Pt "0".
        /// </summary>
        public const string PT = "0";
        #endregion

        #region 属性

        /// <summary>
        /// Backed by m_pt, so unlike the other string properties it starts at "0" and not null.
        /// </summary>
        public string Pt
        {
            get
            {
                return this.m_pt;
            }
            set
            {
                this.m_pt = value;
            }
        }
        public string Cmd { get; set; }
        public string Param { get; set; }
        public byte[] Data { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string Mesg { get; set; }

        /// <summary>
        /// 日志
        /// </summary>
        public string LogId { get; set; }

        /// <summary>
        /// 路由SOCKET
        /// </summary>
        public string Forward { get; set; }
        /// <summary>
        /// 命令SOCKET
        /// </summary>
        public string Back { get; set; }

        /// <summary>
        /// 命令路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// These triples carry the same-named TPath and SPath values that DJMessageRoutingPathInfo
        /// holds.
        /// </summary>
        public string TPath1 { get; set; }
        public string TPath2 { get; set; }
        public string TPath3 { get; set; }

        public string SPath1 { get; set; }
        public string SPath2 { get; set; }
        public string SPath3 { get; set; }

        /// <summary>
        /// 消息流向
        /// </summary>
        public string Dire { get; set; }

        /// <summary>
        /// 源
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// 关联KEY
        /// </summary>
        public string ContextKey { get; set; }

        #endregion

        #region 成员变量

        private string m_pt = "0";

        #endregion

        #region 接口对象方法


        /// <summary>
        /// 获取对象的包装的数据
        /// </summary>
        public override DJXQMPacketValue GetPacketValue()
        {
            DJXQMPacketValue value = null;
            DJXQMPacketValue temp = null;
            // Every property is written, including unset ones, which reach the Create calls as
            // null.
            Dictionary<string, DJXQMPacketValue> map = new Dictionary<string, DJXQMPacketValue>();

            // pt 类型
            temp = DJXQMPacketValue.CreatePacketValueAbsoluteNumber(this.Pt);
            // Pt is the only field encoded as a number, and Data the only one encoded as bytes;
            // all the rest are strings.
            map["1"] = temp;

            // cmd 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Cmd);
            map["2"] = temp;

            // param 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Param);
            map["3"] = temp;

            // data 类型
            temp = DJXQMPacketValue.CreatePacketValueByte(this.Data);
            map["4"] = temp;

            // mesg 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Mesg);
            map["5"] = temp;

            // logId 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.LogId);
            map["6"] = temp;

            // forward 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Forward);
            map["7"] = temp;

            // back 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Back);
            map["8"] = temp;

            // path 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Path);
            map["9"] = temp;

            // tpath1 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.TPath1);
            map["10"] = temp;

            // tpath2 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.TPath2);
            map["11"] = temp;

            // tpath3 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.TPath3);
            map["12"] = temp;

            // spath1 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.SPath1);
            map["13"] = temp;

            // spath2 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.SPath2);
            map["14"] = temp;

            // spath3 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.SPath3);
            map["15"] = temp;

            // dire 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Dire);
            map["16"] = temp;

            // token 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.Token);
            map["17"] = temp;

            // contextKey 类型
            temp = DJXQMPacketValue.CreatePacketValueString(this.ContextKey);
            map["18"] = temp;

            // The map is wrapped as a single object value, which SetPacketValue expects.
            value = DJXQMPacketValue.CreatePacketValueObject(map);

            return value;
        }

        /// <summary>
        /// 设置对象的包装的数据
        /// </summary>
        public override void SetPacketValue(DJXQMPacketValue packetValue)
        {
            // A null value, a null-valued packet or a non-object packet leaves every property as
            // it was.
            if (packetValue != null && (!packetValue.IsNull) && packetValue.IsObject)
            {
                // pt 类型
                this.Pt = packetValue.GetPacketValueDictionary("pt");

                // cmd 类型
                this.Cmd = packetValue.GetPacketValueDictionary("cmd");

                // param 类型
                this.Param = packetValue.GetPacketValueDictionary("param");

                // data 类型
                this.Data = packetValue.GetPacketValueByteDictionary("data");

                // mesg 类型
                this.Mesg = packetValue.GetPacketValueDictionary("mesg");

                // logId 类型
                this.LogId = packetValue.GetPacketValueDictionary("logId");

                // forward 类型
                this.Forward = packetValue.GetPacketValueDictionary("forward");

                // back 类型
                this.Back = packetValue.GetPacketValueDictionary("back");

                // path 类型
                this.Path = packetValue.GetPacketValueDictionary("path");

                // tpath1 类型
                this.TPath1 = packetValue.GetPacketValueDictionary("tpath1");

                // tpath2 类型
                this.TPath2 = packetValue.GetPacketValueDictionary("tpath2");

                // tpath3 类型
                this.TPath3 = packetValue.GetPacketValueDictionary("tpath3");

                // spath1 类型
                this.SPath1 = packetValue.GetPacketValueDictionary("spath1");

                // spath2 类型
                this.SPath2 = packetValue.GetPacketValueDictionary("spath2");

                // spath3 类型
                this.SPath3 = packetValue.GetPacketValueDictionary("spath3");

                // dire 类型
                this.Dire = packetValue.GetPacketValueDictionary("dire");

                // token 类型
                this.Token = packetValue.GetPacketValueDictionary("token");

                // contextKey 类型
                this.ContextKey = packetValue.GetPacketValueDictionary("contextKey");
            }
        }

        #endregion

    }
}

/*
 * Holds one log entry and a set of string key constants. DJLogInfo travels as the Obj of an event
 * content, and DJLogProcessor reads its Mode and Period to build the target file path.
 */
using System;
using System.Timers;

namespace ZentaVio
{
    public class DJLogInfo
    {
        public int Mode = 0; // 0 默认模式, !=0 线上模式
        public int Type = 0; // file
        public int Level = 0;
        /// <summary>
        /// A positive value is a slot length in minutes that DJLogProcessor.GetLogContent appends
        /// to the file name as _HHmm.
        /// </summary>
        public int Period = 0; // 0 标识不分区域
        public string EncryptType = "-1";
        public string Prefix = string.Empty;
        public string Mesg = string.Empty;
        public string Suffix = string.Empty;
        public string Cate = string.Empty;
        public string Log = string.Empty;
        public byte[] Data = null;
    }

    /// <summary>
    /// Each constant's value equals its own field name.
    /// </summary>
    public class DJLogDetailTag
    {
        // file type
        public static string Type_DB = "Type_DB";
        public static string Type_Socket = "Type_Socket";
        public static string Type_File = "Type_File";

        // base
        public static string Base_ClassName = "Base_ClassName";
        public static string Base_MethodName = "Base_MethodName";
        public static string Base_ErrMsg = "Base_ErrMsg";

        // db
        public static string DB_IP = "DB_IP";
        public static string DB_DBName = "DB_DBName";
        public static string DB_UserID = "DB_UserID";

        // socket
        public static string SOCKET_IP = "SOCKET_IP";
        public static string SOCKET_Port = "SOCKET_Port";

        // file
        public static string FILE_Path = "FILE_Path";
    }
}

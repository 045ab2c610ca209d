/*
 * Builds JSON request frames for querying and maintaining strategy execution records. Each public
 * method returns a QueryLogFrame whose Content is a JObject with XsatType, AppId, UserId and
 * Action. Most methods also carry a Cookie and a Data payload scoped to the strategy ID fixed at
 * Create. Token is always set to a fresh GUID, which most methods also write as Cookie. The
 * XsatBase methods read the application ID and user ID from JalriLia.Instance without null checks,
 * while the two ExecLogDb methods return null when the instance, wrapper, app ID or user ID is
 * missing.
 */
using System;
using BrideMex.Common;
using BrideMex.Common.Enums;
using BrideMex.Common.ExecuteRecord;
using Newtonsoft.Json.Linq;
using JalriLia.ExecutionRecord;

namespace JalriLia.XSATFrame.Client
{
    /// <summary>
    /// 查询数据帧构建
    /// </summary>

    public class FrameBuilder
    {
        /// <summary>
        /// Strategy ID captured once by Create and written as StrategyId into every XsatBase
        /// payload. It stays empty when Create is called without an argument, and the ExecLogDb
        /// frames never use it.
        /// </summary>
        private string _strategyID = "";
        /// <summary>
        /// Private, so Create is the only way to get an instance and its strategy ID.
        /// </summary>
        private FrameBuilder()
        {

        }

        /// <summary>
        /// The object initializer can set the private field because this static method is inside
        /// the class. Each call returns a separate builder, so builders for different strategies do
        /// not share state.
        /// </summary>
        public static FrameBuilder Create(string strategyID = "")
        {
            return new FrameBuilder { _strategyID = strategyID };
        }

        /// <summary>
        /// Pages records from a trigger time, with EventSerialID and Index both fixed at 0. The
        /// trigger time is formatted with "o", the ISO 8601 round-trip pattern. Any Order value
        /// other than ASC is sent as "DESC". filter must not be null because its Actions and
        /// SymbolKeyword are read directly; count is passed through, so 50 becomes Count: 50.
        /// </summary>
        public QueryLogFrame SingleExecRecords(DateTime dt, DateTime triggerTime, int count, ExecutionRecordOrdering order, SearchCondition filter)
        {
            // A new GUID per call gives each frame a distinct cookie. The same string is copied
            // into Token below.
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "SingleExecRecords",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID,
                    Dt = dt.ToString("o"),
                    Filter = new
                    {
                        Actions = JArray.FromObject(filter.Actions),
                        SymbolKeyword = filter.SymbolKeyword,
                        TriggerTime = triggerTime.ToString("o")
                    },
                    EventSerialID = 0,
                    Index = 0,
                    Count = count,
                    Order = (order == ExecutionRecordOrdering.ASC ? "ASC" : "DESC")
                }
            });
            frame.Token = cookie;
            return frame;
        }
        /// <summary>
        /// Same shape as the trigger-time overload, except that eventSerialID is sent as given. The
        /// trigger time also goes through ExecutionRecordConverter.ToSingleRecordTriggerTime
        /// instead of the "o" format.
        /// </summary>
        public QueryLogFrame SingleExecRecords(DateTime dt, DateTime triggerTime, int eventSerialID, int count, ExecutionRecordOrdering order, SearchCondition filter)
        {
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "SingleExecRecords",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID,
                    Dt = dt.ToString("o"),
                    Filter = new
                    {
                        Actions = JArray.FromObject(filter.Actions),
                        SymbolKeyword = filter.SymbolKeyword,
                        TriggerTime = ExecutionRecordConverter.ToSingleRecordTriggerTime(triggerTime)
                    },
                    EventSerialID = eventSerialID,
                    Index = 0,
                    Count = count,
                    Order = (order == ExecutionRecordOrdering.ASC ? "ASC" : "DESC")
                }
            });
            frame.Token = cookie;
            return frame;
        }
        /// <summary>
        /// Index-based paging: Filter has no TriggerTime and Data has no EventSerialID. With index
        /// 100 and count 50, the request asks for 50 records starting at index 100 in the chosen
        /// order.
        /// </summary>
        public QueryLogFrame SingleExecRecords(DateTime dt, int index, int count, ExecutionRecordOrdering order, SearchCondition filter)
        {
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "SingleExecRecords",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID,
                    Dt = dt.ToString("o"),
                    Filter = new
                    {
                        Actions = JArray.FromObject(filter.Actions),
                        SymbolKeyword = filter.SymbolKeyword
                    },
                    Index = index,
                    Count = count,
                    Order = (order == ExecutionRecordOrdering.ASC ? "ASC" : "DESC")
                }
            });
            frame.Token = cookie;
            return frame;
        }
        /// <summary>
        /// Minimal query with an empty Actions array and an empty SymbolKeyword, and no Index,
        /// Count or Order fields. It needs no SearchCondition.
        /// </summary>
        public QueryLogFrame SingleExecRecords(DateTime dt)
        {
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "SingleExecRecords",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID,
                    Dt = dt.ToString("o"),
                    Filter = new
                    {
                        Actions = JArray.FromObject(new ActionType[] { }),
                        SymbolKeyword = ""
                    }
                }
            });
            frame.Token = cookie;
            return frame;
        }
        /// <summary>
        /// Data holds only StrategyId, so an empty strategy ID from Create is sent as an empty
        /// string.
        /// </summary>
        public QueryLogFrame StrategyFilledEntryRecords()
        {
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "StrategyFilledEntryRecords",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID
                }
            });
            frame.Token = cookie;
            return frame;
        }
        /// <summary>
        /// Uses the same Filter fields as the index-paged query but with the SingleExecRecordsCount
        /// action and no paging fields. filter must be non-null.
        /// </summary>
        public QueryLogFrame SingleExecRecordsCount(DateTime dt, SearchCondition filter)
        {
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "SingleExecRecordsCount",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID,
                    Dt = dt.ToString("o"),
                    Filter = new
                    {
                        Actions = JArray.FromObject(filter.Actions),
                        SymbolKeyword = filter.SymbolKeyword
                    }
                }
            });
            frame.Token = cookie;
            return frame;
        }
        /// <summary>
        /// Only StrategyId is sent, like StrategyFilledEntryRecords, but with the StrategyExecTime
        /// action.
        /// </summary>
        public QueryLogFrame StrategyExecTime()
        {
            string cookie = Guid.NewGuid().ToString();
            var frame = new QueryLogFrame();
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.XsatBase,
                AppId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID"),
                UserId = JalriLia.Instance.XQAppWrapper.UserID,
                Action = "StrategyExecTime",
                Cookie = cookie,
                Data = new
                {
                    StrategyId = _strategyID
                }
            });
            frame.Token = cookie;
            return frame;
        }

        /// <summary>
        /// 获取执行记录数据库大小
        /// </summary>
        /// <returns></returns>
        public QueryLogFrame GetExecutionLogDbSize()
        {
            // Returns null instead of throwing, so callers must check the result. The ||
            // short-circuits, so XQAppWrapper is not read when Instance is null.
            if (JalriLia.Instance == null || JalriLia.Instance.XQAppWrapper == null)
                return null;

            string cookie = Guid.NewGuid().ToString();
            string appId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID");
            string userId = JalriLia.Instance.XQAppWrapper.UserID;

            // A null or empty app ID or user ID also yields null rather than a frame with blank
            // identity fields.
            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(userId))
                return null;

            var frame = new QueryLogFrame();
            // No Data object and no StrategyId: this request targets the execution-log database as
            // a whole, not one strategy.
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.ExecLogDb,  // 使用 ExecLogDb 类型
                AppId = appId,
                UserId = userId,
                Action = "GetSize",
                Cookie = cookie
            });
            frame.Token = cookie;
            return frame;
        }

        /// <summary>
        /// 设置执行记录旧数据过期天数
        /// </summary>
        /// <param name="days">保留最近N天的数据</param>
        /// <returns></returns>
        public QueryLogFrame SetExecutionLogKeepDays(int days)
        {
            // Uses the same null guards and null return as GetExecutionLogDbSize.
            if (JalriLia.Instance == null || JalriLia.Instance.XQAppWrapper == null)
                return null;

            string cookie = Guid.NewGuid().ToString();
            string appId = JalriLia.Instance.XQAppWrapper.GetSettingValue("System.APPID");
            string userId = JalriLia.Instance.XQAppWrapper.UserID;

            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(userId))
                return null;

            var frame = new QueryLogFrame();
            // Days sits at the top level of Content rather than under Data. It is passed
            // unchanged, so 30 becomes Days: 30.
            frame.Content = JObject.FromObject(new
            {
                XsatType = XSATAction.ExecLogDb,
                AppId = appId,
                UserId = userId,
                Action = "SetKeepDays",
                Days = days
            });
            frame.Token = cookie;
            return frame;
        }

    }
    /// <summary>
    /// Pairs the JSON request body with the token generated for it. Both are settable, so a frame
    /// can be changed after the builder returns it.
    /// </summary>
    public class QueryLogFrame
    {
        public JObject Content { get; set; }


        /// <summary>
        /// Holds the GUID string generated by the builder method that created the frame.
        /// </summary>
        public string Token { get; set; }

    }
}

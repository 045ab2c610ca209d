/*
 * Supplies one strategy execution's records to a data-virtualizing list, page by page. FetchCount
 * asks the server once for the total under the current filter and caches it. FetchRange requests a
 * window by start index and count, with the stored order and filter. Each request is a blocking
 * round trip through the trade proxy client, so calls wait for the reply.
 */
namespace JalriLia.ExecutionRecord
{
    using System;
    using System.Collections.Generic;
    using BrideMex.Common.Enums;
    using BrideMex.Common.ExecuteRecord;
    using BrideMex.Utilities.DataVirtualization;
    using global::JalriLia.Request;

    public class PagedDataProvider : IPagedSourceProvider<ExecutionRecordItem>
    {
        /// <summary>
        /// Left at its default value when the two-argument constructor is used.
        /// </summary>
        private ExecutionRecordOrdering _order;

        /// <summary>
        /// 策略ID
        /// </summary>
        private string _strategyID = "";
        private DateTime _dt = DateTime.MinValue;
        /// <summary>
        /// -1 means not yet fetched; a reply of -1 makes FetchCount return 0 and ask the server
        /// again on the next call.
        /// </summary>
        private int _recordsCount = -1;
        private object _lock = new object();
        private SearchCondition _filter = new SearchCondition();

        /// <summary>
        /// 策略执行记录接口构造器
        /// </summary>
        /// <param name="strategyID">策略ID</param>
        /// <param name="dt">策略执行时间</param>
        public PagedDataProvider(string strategyID, DateTime dt)
        {
            // A null or empty ID leaves _strategyID as an empty string rather than null.
            if (!string.IsNullOrEmpty(strategyID))
            {
                _strategyID = strategyID;
            }

            _dt = dt;
        }

        /// <summary>
        /// 策略执行记录接口构造器
        /// </summary>
        /// <param name="strategyID">策略ID</param>
        /// <param name="dt">策略执行时间</param>
        /// <param name="order">升序/降序</param>
        /// <param name="filter">筛选条件</param>
        public PagedDataProvider(string strategyID, DateTime dt, ExecutionRecordOrdering order, SearchCondition filter)
        {
            if (!string.IsNullOrEmpty(strategyID))
            {
                _strategyID = strategyID;
            }

            // A null filter keeps the default empty SearchCondition.
            if (filter != null)
            {
                _filter = filter;
            }

            _dt = dt;
            _order = order;
        }

        /// <summary>
        /// 获取指定策略ID和执行日期的执行记录数量
        /// </summary>
        /// <returns>请求的总条数，用于指定UI控间的范围参数</returns>
        public int FetchCount()
        {
            if (_recordsCount < 0)
            {
                BlockingRequest request = new BlockingRequest(JalriLia.Instance.XSTradeProxyClient);
                request.Request(XSATFrame.Client.FrameBuilder.Create(_strategyID).SingleExecRecordsCount(_dt, _filter));
                // Cached, so later calls reuse this total even if the server's count changes.
                _recordsCount = XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetExecRecordsCount();
            }

            if (_recordsCount != -1)
            {
                return _recordsCount;
            }

            return 0;
        }

        /// <summary>
        /// 获取指定策略ID和执行日期的执行记录
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IList<ExecutionRecordItem> FetchRange(int startIndex, int count)
        {
            List<ExecutionRecordItem> items = new();
            BlockingRequest request = new BlockingRequest(JalriLia.Instance.XSTradeProxyClient);
            request.Request(XSATFrame.Client.FrameBuilder.Create(_strategyID).SingleExecRecords(_dt,
                startIndex, count, _order, _filter));
            // The parsed items replace the empty list created above, and the total from the reply
            // is not used here.
            XSATFrame.Server.FrameParser.Parse(request.ResponseData).GetExecRecords(out items, out int totalCount);
            return items;
        }
    }
}

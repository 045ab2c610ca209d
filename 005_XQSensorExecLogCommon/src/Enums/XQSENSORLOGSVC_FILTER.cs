namespace XQSensorExecLog.Common.Enums
{
	/// <summary>
	/// ALL is pinned to 0 and the rest follow in order; the interface methods take the filter as a
	/// plain int, so these numbers are what callers pass.
	/// </summary>
	public enum XQSENSORLOGSVC_FILTER : int
	{
		XQSENSORLOGSVC_ALL = 0,
		XQSENSORLOGSVC_TRIGGER_ONLY,
		XQSENSORLOGSVC_EXECUTION_ONLY,
		XQSENSORLOGSVC_ORDER,
		XQSENSORLOGSVC_ORDER_STATUS,
		XQSENSORLOGSVC_ORDER_EXECUTE,
		XQSENSORLOGSVC_ORDER_SAFETY,
		XQSENSORLOGSVC_PUSH
	}
}

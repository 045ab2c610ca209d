using System;
using XQSensorExecLog.Common.Enums;

namespace XQSensorExecLog.Common
{
	/// <summary>
	/// The Int64 status values the wrapper interface methods return.
	/// </summary>
	public static class ResultCode
	{
		public const Int64 SUCCESS = (Int64)XSHResults.OK;
	}
}

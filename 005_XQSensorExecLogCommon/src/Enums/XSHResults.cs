/*
 * A two-value result in which OK is 0 and FALSE is 1.
 */
namespace XQSensorExecLog.Common.Enums
{
	public enum XSHResults : int
	{
		OK,
		FALSE
	}
}

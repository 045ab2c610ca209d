/*
 * Separates user sensors (0) from system sensors (1). SYSTEM aliases 1.
 */
namespace XQSensorExecLog.Common.Enums
{
	public enum XQSensorType : int
	{
		XQSensorType_User = 0,
		XQSensorType_System = 1,
		SYSTEM = XQSensorType_System,
	}
}

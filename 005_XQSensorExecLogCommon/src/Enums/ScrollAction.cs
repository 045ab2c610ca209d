namespace XQSensorExecLog.Common.Enums
{
	/// <summary>
	/// Values are positional from Init at 0; inserting a member changes the numbers of all later
	/// ones.
	/// </summary>
	public enum ScrollAction : int
	{
		Init,
		UserAtEnd,
		User_GoMid,
		KeepUpdate,
		ForceLeaveEnd,
		ForceLeaveTop,
		RemoveTop,
		RemoveEnd,
		ForceGoTop,
		ResetGoTop,
		ResetGoEnd
	}
}

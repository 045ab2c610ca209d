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
		ResetGoEnd,
		None,
		NeedsToRect,
		ScrollToHome,
		ScrollToEnd,
		ScrolledToEnd,
		Stop,
		Update,
		ReachTop,
		ReachEnd,
		NearEnd,
		ScrollDown,
		NoScroll,
		GoTop,
		GoEnd_MAX,
		Fetch_MAX,
		End_MAX,
		AtTop_MAX,
		Top_MAX,
		DoNotThing,
		ResetScrollBar_End
	}
}

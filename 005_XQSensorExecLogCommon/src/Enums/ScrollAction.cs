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
		Fetch_MAX,
		// The view model's names for the states the behavior (XQMessageBehavior) acts on or sets.
		None = NeedsToRect,
		GoTop = ScrollToHome,
		GoEnd_MAX = ScrollToEnd,
		End_MAX = ScrolledToEnd,
		AtTop_MAX = ScrollDown,
		Top_MAX = ReachTop,
		DoNotThing = NoScroll,
		ResetScrollBar_End = NearEnd
	}
}

/*
 * Enumerates the change kinds carried by the sensor list change event. Values are implicit from
 * zero, so Action_Delete is 0.
 */
namespace XQSensorExecLog.Common.Enums
{
	public enum ChangeAction : int
	{
		Action_Delete,
		Action_New,
		Action_Modify,
		Action_IDEChange_Rename,
		Action_IDEChange_CompileEnd,
		Action_Rename,
		Action_SearchResult,
		Action_FilterStockSymbolChange,
		Action_Copy,
		Action_TradeStateChange,
		Action_TradeTreeStateChange,
		Action_PushStateChange,
		Action_IDEChange_Delete,
		Action_IDEChange_ScriptDirty,
		Action_HoldStateChange,
		/// <summary>
		/// Add and Delete are aliases that equal 1 and 0.
		/// </summary>
		Add = Action_New,
		Delete = Action_Delete
	}
}

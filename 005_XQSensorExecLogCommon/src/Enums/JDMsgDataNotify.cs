/*
 * Numbers the message notification types as 16-bit unsigned values. A type travels with a message
 * text through DoJDAddMsgDataNotify and the matching event.
 */
using System;

namespace XQSensorExecLog.Common.Enums
{
	/// <summary>
	/// Casts to or from UInt16 keep these values in range 0 to 65535.
	/// </summary>
	public enum JDMsgDataNotify : UInt16
	{
		NotifyType_Msg = 0,
		NotifyType_PostMsg = 1,
		NotifyType_AlertGrid = 2,
		NotifyType_AlertListGroup = 3,
		NotifyType_AlertHistDlg = 4,
		NotifyType_SymbolAlertMgr = 5,
		NotifyType_TSMatchGrid = 6,
		NotifyType_SignalUI = 7,
		NotifyType_SignalWarrantUI = 8,
		NotifyType_QuotePaneSignalUI = 9,
		NotifyType_Indicator = 10,
		NotifyType_Trade = 11,
		NotifyType_TSAlert = 12,
		NotifyType_DDE = 13,
		NotifyType_ATRecord = 14,
		NotifyType_SensorTrigger = 15,
		NotifyType_SensorSymbolsWnd = 16,
		NotifyType_SensorTriggerList = 17,
		NotifyType_QuoteAutoSort = 18,
		NotifyType_UpdateFrameWindow = 19,
		NotifyType_TradeMarkUpdate = 20,
		NotifyType_QuoteUIAutoSort = 21,
		NotifyType_QuoteListRotate = 22,
		NotifyType_QuoteFielsRotate = 23,
		NotifyType_QuoteResetSort = 24,
		NotifyType_QuoteInitSort = 25,
		NotifyType_XQSensorExecLogUI = 26,
		/// <summary>
		/// DiagAddMsg shares the value 26 with NotifyType_XQSensorExecLogUI, so the two compare
		/// equal and a switch can list only one.
		/// </summary>
		DiagAddMsg = NotifyType_XQSensorExecLogUI
	}
}

/*
 * Numbers the sensor execution states. The calculation states count from 0, and later states start
 * at 500 with a few explicit jumps.
 */
namespace XQSensorExecLog.Common.Enums
{
	public enum SENSOREXEC_STATE : int
	{
		SENSOREXEC_None,
		SENSOREXEC_CalcActivate,
		SENSOREXEC_CalcCheckRule,
		SENSOREXEC_CalcWaitDataReady,
		SENSOREXEC_CalcReadData,
		SENSOREXEC_CalcActivated,
		SENSOREXEC_CalcTrigger,
		SENSOREXEC_CalError,
		SENSOREXEC_CalcStop,
		SENSOREXEC_CalcStopHold,
		/// <summary>
		/// The numbering jumps to 500 here, and the following members count up from it, so
		/// FilterStockNoAuth is 501.
		/// </summary>
		SENSOREXEC_StartFilterStock = 500,
		SENSOREXEC_FilterStockNoAuth,
		SENSOREXEC_SystemError,
		SENSOREXEC_FilterStockNoSymbol,
		SENSOREXEC_FilterStockFinish,
		SENSOREXEC_FilterStockError,
		SENSOREXEC_FilterStockSvrConFail,
		SENSOREXEC_StrategyNoExist,
		SENSOREXEC_GroupNoExist,
		SENSOREXEC_FilterStockForceStop,
		SENSOREXEC_XTTradeOrder,
		SENSOREXEC_XTTradeOrderError,
		SENSOREXEC_XTTradeOrderTradeOff,
		SENSOREXEC_XTTradeOrderTradeOn,
		SENSOREXEC_XTTradeOrderStatus,
		SENSOREXEC_FilterStockLimitCount,
		SENSOREXEC_GenerateXMLFail,
		SENSOREXEC_HostInfoError,
		SENSOREXEC_JDKeyError,
		SENSOREXEC_ScirptExpired,
		SENSOREXEC_PushToolbarOff,
		/// <summary>
		/// The explicit 521 matches plain counting, because PushToolbarOff is already 520.
		/// </summary>
		SENSOREXEC_PushToolbarOn = 521,
		SENSOREXEC_PushSettingOff,
		SENSOREXEC_PushSettingOn,
		SENSOREXEC_TradeWaiting,
		SENSOREXEC_Cloudwaiting,
		SENSOREXEC_XTTradeOrderStop,
		SENSOREXEC_SensorStopByUI,
		SENSOREXEC_SensorStopBySchedule,
		SENSOREXEC_ConnNotRTDB,
		SENSOREXEC_ConnDoneRTDB,
		/// <summary>
		/// This value is 533, which leaves 531 and 532 unused after ConnDoneRTDB at 530.
		/// </summary>
		SENSOREXEC_ConnNotDAQEngine = 533,
		SENSOREXEC_ConnDoneDAQEngine,
		SENSOREXEC_SensorRunFilterOutInvlidSymbols,
		/// <summary>
		/// This value is 537, which skips 536 after SensorRunFilterOutInvlidSymbols at 535.
		/// </summary>
		SENSOREXEC_SensorTickNotSupport = 537,
		SENSOREXEC_ConsultingToolReadFileError,
		SENSOREXEC_ConsultingToolFileDoesNotExist,
		SENSOREXEC_TradeCaSignTestError,
		SENSOREXEC_Merge_RT,
		SENSOREXEC_Skip_RT,
		SENSOREXEC_PlaySound,
		/// <summary>
		/// These members keep counting from 537, so ORDER_SENTORDER is 544 and PUSH_CMSENDFAILED is
		/// 550. Inserting a member above shifts every value after it.
		/// </summary>
		ORDER_SENTORDER,
		ORDER_SENTSAFETYORDER,
		ORDER_EXITORDER,
		PUSH_JDSENDSUCCESS,
		PUSH_JDSENDFAILED,
		PUSH_CMSENDSUCCESS,
		PUSH_CMSENDFAILED,
		/// <summary>
		/// TRIGGERED is an alias for CalcTrigger, value 6.
		/// </summary>
		TRIGGERED = SENSOREXEC_CalcTrigger
	}
}

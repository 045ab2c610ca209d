/*
 * Numbers the status codes of sensor execution. Every value is implicit, so each code equals its
 * position in the list.
 */
namespace XQSensorExecLog.Common.Enums
{
	public enum SENSOREXEC_STATUSCODE : int
	{
		/// <summary>
		/// Numbering starts at 0 and rises by one per member. Inserting or reordering any member
		/// renumbers every member after it.
		/// </summary>
		SENSOREXECError_None,
		SENSOREXECError_FAIL,
		/// <summary>
		/// SUCCESS is 2 and FAIL is 1, so a zero or non-zero test cannot tell success from failure.
		/// </summary>
		SENSOREXECError_SUCCESS,
		SENSOREXECError_PARTFAIL,
		SENSOREXECError_SYMBOLDATA_FAIL,
		/// <summary>
		/// The CheckRule_ codes run from 5 at CreateScriptFail to 17 at PrepareScriptFail.
		/// </summary>
		SENSOREXECError_CheckRule_CreateScriptFail,
		SENSOREXECError_CheckRule_SetScriptArgumentFail,
		SENSOREXECError_CheckRule_ScriptNotExist,
		SENSOREXECError_CheckRule_ScriptReachMaxCount,
		SENSOREXECError_CheckRule_ErrorSensorBenchmarkSetupError,
		SENSOREXECError_CheckRule_ErrorStartCalc,
		SENSOREXECError_CheckRule_Exception,
		SENSOREXECError_CheckRule_NotSupportTAData,
		SENSOREXECError_CheckRule_NotSupportHistData,
		SENSOREXECError_CheckRule_ArrayElementExceedMax,
		SENSOREXECError_CheckRule_CreateScriptFail_NeedCompile,
		SENSOREXECError_CheckRule_NotSupportBSData,
		SENSOREXECError_CheckRule_PrepareScriptFail,
		/// <summary>
		/// The CALC_ codes span 18 to 29, and the STOP_ reasons sit inside that range.
		/// </summary>
		SENSOREXECError_CALC_FAIL,
		SENSOREXECError_CALC_STOP_Divide_By_Zero,
		SENSOREXECError_CALC_IsNotReady,
		SENSOREXECError_CALC_Error_Exception,
		SENSOREXECError_CALC_GetField_ERROR,
		SENSOREXECError_CALC_Error_RaiseException,
		SENSOREXECError_CALC_DataCount_ERROR,
		SENSOREXECError_CALC_InvalidField_ERROR,
		SENSOREXECError_CALC_GetDataFuture_ERROR,
		SENSOREXECError_CALC_STOP_Infinite_Loop,
		SENSOREXECError_CALC_STOP_BECAUSE_SCRIPT_IS_DELTEING,
		SENSOREXECError_CALC_STOP_BECAUSE_SCRIPT_IS_COMPILING,
		/// <summary>
		/// The XSK_ codes take 30 through 37.
		/// </summary>
		SENSOREXECError_XSK_SYMBOL_INVALID,
		SENSOREXECError_XSK_HISTLENGTH_NOTENOUGH,
		SENSOREXECError_XSK_K_HIST_URLERROR,
		SENSOREXECError_XSK_K_HIST_PARSEERROR,
		SENSOREXECError_XSK_TA_HIST_URLERROR,
		SENSOREXECError_XSK_TA_HIST_PARSEERROR,
		SENSOREXECError_XSK_TICK_URLERROR,
		SENSOREXECError_XSK_TICK_PARSEERROR,
		SENSOREXECError_CALC_STOP_CONNNOTRTDB,
		SENSOREXECError_SYMBOL_NOAUTH,
		SENSOREXECError_FIELD_NOAUTH,
		SENSOREXECError_SCRIPT_EXPIRE,
		SENSOREXECError_SYMBOL_NOEXIST,
		SENSOREXECError_SYMBOL_EMPTY,
		SENSOREXECError_STRATEGY_NOEXIST,
		SENSOREXECError_FILTERSTOCKSVC_CONFAIL,
		SENSOREXECError_FILTERSTOCK_FORCESTOP,
		/// <summary>
		/// These are the script-dirty forms of PARTFAIL and SUCCESS, at 47 and 48, separate from
		/// the plain 3 and 2.
		/// </summary>
		SENSOREXECError_PARTFAIL_SCRIPTYDIRTY,
		SENSOREXECError_SUCCESS_SCRIPTYDIRTY,
		/// <summary>
		/// These five members lack the Error infix but share the same numbering, 49 to 53.
		/// </summary>
		SENSOREXEC_FREQ_UNVALIDAUTH,
		SENSOREXEC_GROUP_UNVALIDAUTH,
		SENSOREXEC_SYMBOLS_UNVALIDAUTH,
		SENSOREXEC_FILTERSTOCK_UNVALIDAUTH,
		SENSOREXEC_DATA_FILED_LACKAUTH,
		SENSOREXECError_FILTERSTOCK_LIMITCOUNT,
		SENSOREXECError_SENSOR_TRIALRUNTIMEUP,
		SENSOREXECError_FILTERSTOCK_GenerateXMLFail,
		SENSOREXECError_FILTERSTOCK_HostInfoError,
		SENSOREXECError_FILTERSTOCK_JDKeyError,
		SENSOREXECError_FILTERSTOCK_ScirptExpired,
		/// <summary>
		/// The TRADE_ codes run from 60 to 66 and the CLOUD_ codes take 67 and 68.
		/// </summary>
		SENSOREXECError_TRADE_Account_OverLimit,
		SENSOREXECError_TRADE_WAIT_AccountLogIn_Success,
		SENSOREXECError_TRADE_WAIT_AccountLogIn_LogIn,
		SENSOREXECError_TRADE_WAIT_AccountLogIn_Waiting,
		SENSOREXECError_TRADE_WAIT_AccountLogIn_NotLogIn,
		SENSOREXECError_TRADE_WAIT_SymbolsPullBack_Success,
		SENSOREXECError_TRADE_WAIT_SymbolsPullBack_Failed,
		SENSOREXECError_CLOUD_WAIT_GetResult_Success,
		SENSOREXECError_CLOUD_WAIT_GetResult_Waiting,
		SENSOREXECError_TradeCaSignTestError_NoParam,
		SENSOREXECError_TradeCaSignTestError_NoACC,
		SENSOREXECError_TradeCaSignTestError_Fail,
		SENSOREXECError_TradeCaSignTestError_NoResult,
		SENSOREXECError_TradeCaSignTestError_NotDefine,
		SENSOREXECError_DisconnectionCrossOverRefresh,
		/// <summary>
		/// The last member is 75.
		/// </summary>
		SENSOREXECError_PlaySoundFileNotFound
	}
}

/*
 * Defines the contract for log entries that can be written to and restored from a CTurboDataSet.
 * It also declares the enumerations the logging code shares: language keys for titles, messages
 * and expected and actual texts, an error type, numeric log levels and the running states of the
 * execution control unit. An entry carries a level, a timestamp and a parent object. Persistence
 * goes through a named table: CreateDataSetTable builds it, WriteToDataSet fills it, and
 * LoadFromDataSet reads one row back into a CLogEntryBase.
 */
using System;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

/// <summary>
/// Level, Timestamp and Parent are settable, while Message and TABLE_NAME are getter-only, so
/// callers cannot change an entry's text or table name through this interface.
/// </summary>
public interface ILogEntry
{
    ELogLevel Level { get; set; }
    DateTime Timestamp { get; set; }
    object Parent { get; set; }
    string TABLE_NAME { get; }
    string Message { get; }
    /// <summary>
    /// Any class already meets this member through object.ToString, so redeclaring it adds no new
    /// obligation for implementers.
    /// </summary>
    string ToString();
    CTurboDataTable CreateDataSetTable(CTurboDataSet ds);

    int WriteToDataSet(CTurboDataSet ds);

    /// <summary>
    /// Takes a table and a row index rather than a row, so the caller walks the rows; the parent
    /// argument has the same object type as the Parent property.
    /// </summary>
    CLogEntryBase LoadFromDataSet(CTurboDataTable table, int rowIdx, object parent);
}

/// <summary>
/// Keys fall into families by prefix (LogTitle_, LogMessage_, LogExpected_, LogActual_), each
/// followed by a level and a subject, but not every subject appears in every family. For example,
/// LogMessage_Error_SSP and LogMessage_Error_OpenDisplayPort have no LogTitle_ counterpart. Values
/// are implicit and follow declaration order, so inserting a key in the middle shifts every later
/// value.
/// </summary>
public enum ELogLanguageKeys
{
    LogTitle_Error_ParameterWrite,
    LogTitle_Error_ParameterPreEdit,
    LogTitle_Error_ParameterPostEdit,
    LogTitle_Error_ParameterWriteOverwrittenByDevice,
    LogTitle_Error_ParameterWriteSuccessExpectedFail,
    LogTitle_Error_ParameterRead,
    LogTitle_Error_ParameterNotFound,
    LogTitle_Error_ParameterVisible,
    LogTitle_Error_ParameterInfo,
    LogTitle_Error_ParameterInfoMethodNotSupported, 
    LogTitle_Error_ParseError,
    LogTitle_Error_RuntimeException,
    LogTitle_Error_DisplayOutOfBounds,
    LogTitle_Error_DisplayUserInput,
    LogTitle_Error_DisplayImages,
    LogTitle_Error_DisplaySetup,
    LogTitle_Error_DisplayMismatch,
    LogTitle_Error_DisplayNodesNotReadable,
    LogTitle_Error_PreValuesCheck,
    LogTitle_Error_ActiveValuesTimeout,
    LogTitle_Error_ExpectedValuesCheck,
    LogTitle_Info_CancellingRequested,
    LogTitle_Info_Cancelling,
    LogTitle_Info_PauseRequested,
    LogTitle_Info_Paused,
    LogTitle_Info_ParameterInfo,
    LogTitle_Error_MessageBoxText,
    LogTitle_Warning_ParameterWrite,
    LogTitle_Info_PreValuesCheck,
    LogTitle_Info_ActiveValuesCheck,
    LogTitle_Info_ActiveValuesOutside,
    LogTitle_Info_ExpectedValuesCheck,
    LogTitle_Info_DisplayMatch,
    LogMessage_Error_ParameterWrite,
    LogMessage_Error_ParameterPreEdit,
    LogMessage_Error_ParameterPostEdit,
    LogMessage_Error_ParameterWriteOverwrittenByDevice,
    LogMessage_Error_ParameterWriteSuccessExpectedFail,
    LogMessage_Error_ParameterRead,
    LogMessage_Error_ParameterNotFound,
    LogMessage_Error_ParameterVisible,
    LogMessage_Error_ParameterInfo,
    LogMessage_Error_ParameterInfoMethodNotSupported, 
    LogMessage_Error_ParseError,
    LogMessage_Error_RuntimeException,
    LogMessage_Error_DisplayOutOfBounds,
    LogMessage_Error_DisplayUserInput,
    LogMessage_Error_DisplayImages,
    LogMessage_Error_OpenDisplayPort,
    LogMessage_Error_SSP,
    LogMessage_Error_DisplayMismatch,
    LogMessage_Error_DisplayNodesNotReadable,
    LogMessage_Error_PreValuesCheck,
    LogMessage_Error_ActiveValuesTimeout,
    LogMessage_Error_ExpectedValuesCheck,
    LogMessage_Info_CancellingRequested,
    LogMessage_Info_Cancelling,
    LogMessage_Info_PauseRequested,
    LogMessage_Info_Paused,
    LogMessage_Info_ParameterInfo,
    LogMessage_Info_DisplayMatch,
    LogMessage_Error_MessageBoxText,
    LogMessage_Warning_ParameterWrite,
    LogMessage_Info_PreValuesCheck,
    LogMessage_Info_ActiveValuesCheck,
    LogMessage_Info_ActiveValuesOutside,
    LogMessage_Info_ExpectedValuesCheck,
    LogExpectedValues,
    LogExpectedCancellationRequested,
    LogExpectedPausingRequested,
    LogExpectedPaused,
    LogExpected_Error_DisplaySetup,
    LogExpected_Error_DisplayImages,
    LogExpected_Error_ParameterNotFound,
    LogExpected_Error_ParameterWrite,
    LogExpected_Error_ParameterPostEdit,
    LogExpected_Error_ParameterPreEdit,
    LogExpected_Error_ParameterRead,
    LogExpected_Error_ParameterVisible,
    LogExpected_Error_ParameterWriteSuccessExpectedFail,
    LogExpected_Error_DisplayMatch,
    LogExpected_Debug_ParameterWrite,
    LogActualValues,
    LogActualCancellationRequested,
    LogActualPausingRequested,
    LogActualPaused,
    LogActual_Error_DisplaySetup,
    LogActual_Error_DisplayImages,
    LogActual_Error_ParameterNotFound,
    LogActual_Error_ParameterWrite,
    LogActual_Error_ParameterPostEdit,
    LogActual_Error_ParameterPreEdit,
    LogActual_Error_ParameterRead,
    LogActual_Error_ParameterVisible,
    LogActual_Error_ParameterWriteSuccessExpectedFail,
    LogActual_Error_DisplayMatch,
    LogActual_Debug_ParameterWrite
}

/// <summary>
/// Has a single member, so CONNECTION_ERROR is 0 and is also default(EErrorType).
/// </summary>
public enum EErrorType
{
    CONNECTION_ERROR
}

/// <summary>
/// Levels step by 10 from NOTSET 0 to CRITICAL 50, so severity compares numerically; for example,
/// WARNING (30) &gt;= INFO (20) holds. NOTSET is the default of an unset field.
/// </summary>
public enum ELogLevel
{
    NOTSET = 0,
    DEBUG = 10,
    INFO = 20,
    WARNING = 30,
    ERROR = 40,
    CRITICAL = 50
}

/// <summary>
/// Implicit values follow declaration order, from NotRunning = 0, the default, to Finished = 7.
/// </summary>
public enum EControlUnitRunningStatus
{
    NotRunning,
    Running,
    PauseRequested,
    Paused,
    PausedOnError,
    CancelRequested,
    Cancelled,
    Finished
}

/*
 * Log entry subclass whose constructor hands level, timestamp and parent unchanged to its base.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;


public class CDisplayErrorLogEntry : CLogEntryBase {

  public CDisplayErrorLogEntry( ELogLevel a_Level, DateTime a_Timestamp, object a_Parent ) : base( a_Level, a_Timestamp, a_Parent ) {
  }
}

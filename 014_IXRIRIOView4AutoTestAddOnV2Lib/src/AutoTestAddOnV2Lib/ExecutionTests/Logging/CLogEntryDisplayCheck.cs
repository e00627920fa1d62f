/*
 * Log entry for a display comparison result. It picks mismatch or match translation keys from the
 * level and passes the expected and actual similarities, rounded to 4 digits, as additional
 * messages. It also keeps the display data, a copy of the difference bytes and the unrounded
 * actual similarity for later use.
 */
using System;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display.Types;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
  public class CLogEntryDisplayCheck : CLogEntryParameter
  {
    public RDisplayPixelsAndBytes DisplayPixelsAndBytes { get; private set; }
    public byte[] Differences { get; private set; }
    public double ActualSimilarity { get; private set; }

    public CLogEntryDisplayCheck
    (
      RDisplayPixelsAndBytes a_DisplayPixelsAndBytes,
      byte[] differences,
      ELogLevel a_Level,
      DateTime a_Timestamp,
      CExecutionParameterBase a_Parent,
      double a_ExpectedSimilarity,
      double a_ActualSimilarity,
      EParameterSource a_ParameterSource
    ) : base
    (
      a_Level: a_Level,
      a_Timestamp: a_Timestamp,
      a_Parent: a_Parent,
      a_ExpectedTranslationKey: ELogLanguageKeys.LogExpected_Error_DisplayMatch.ToString(),
      a_ActualTranslationKey: ELogLanguageKeys.LogActual_Error_DisplayMatch.ToString(),
      a_TitleTranslationKey: a_Level == ELogLevel.ERROR ? ELogLanguageKeys.LogTitle_Error_DisplayMismatch.ToString() : ELogLanguageKeys.LogTitle_Info_DisplayMatch.ToString(),
      a_MessageTranslationKey: a_Level == ELogLevel.ERROR ? ELogLanguageKeys.LogMessage_Error_DisplayMismatch.ToString() : ELogLanguageKeys.LogMessage_Info_DisplayMatch.ToString(),
      a_Source: a_ParameterSource,
      a_AdditionalMessages: new()
      {
        ["expectedSimilarity"] = Math.Round(a_ExpectedSimilarity, 4).ToString(),
        ["actualSimilarity"] = Math.Round(a_ActualSimilarity, 4).ToString(),
      }
    )
    {
      DisplayPixelsAndBytes = new(a_DisplayPixelsAndBytes);
      // Cloning the byte array means later changes to the caller's buffer do not alter this entry.
      Differences = (byte[])differences.Clone();
      // Stored unrounded, unlike the 4-digit value in the message text.
      ActualSimilarity = a_ActualSimilarity;
    }
  }
}

using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging.TestSteps;

/// <summary>
/// Watches parameters in one phase of a test: each parameter is read from the device and its
/// value, as "value", is checked against the bool expression of the phase. Pre values are checked
/// once before the test starts; active and expected values are read again until the expression
/// holds or the parameter's timeout (ms) has passed.
/// </summary>
public class CWatchTestStep : CTestStepBase
{
    /// <summary>
    /// The phase picks the expression that is checked, where the reading is stored, and whether
    /// there is a wait.
    /// </summary>
    public enum EWatchTestStep
    {
        PreValues,
        ActiveValues,
        ExpectedValues
    }

    /// <summary>
    /// Time between two readings of a parameter that is waited for.
    /// </summary>
    public const int POLL_INTERVAL_MS = 100;

    private readonly EWatchTestStep m_Step;
    /// <summary>
    /// Set by Cancel and checked only before each parameter; a running wait still polls until its
    /// own deadline or CheckIfCancelled.
    /// </summary>
    private bool m_bCancelled;

    public CWatchTestStep(CExecutionContainerBase a_ExecutionContainerBase, IEnumerable<CExecutionWatchParameter> a_ExecutionParameters, EWatchTestStep a_Step)
        : base(a_ExecutionContainerBase, a_ExecutionParameters)
    {
        m_Step = a_Step;
    }

    public override EExecutionStatus Run(object a_runConfig = null)
    {
        EExecutionStatus status = EExecutionStatus.Success;
        foreach (CExecutionWatchParameter parameter in ExecutionParameters.Cast<CExecutionWatchParameter>())
        {
            // Returns Cancelled at once; the status merged so far is dropped and parameters not
            // yet reached keep their status.
            if (m_bCancelled || CheckIfCancelled(parameter))
            {
                return EExecutionStatus.Cancelled;
            }
            // Start and end times enclose every reading of this parameter, including the waits.
            parameter.ParameterStartDateTime = DateTime.Now;
            EExecutionStatus result = watch(parameter);
            parameter.ParameterEndDateTime = DateTime.Now;
            // The result goes into both the parameter's own status and the status of the whole
            // step.
            parameter.ExecutionStatus = parameter.ExecutionStatus.Merge(result);
            status = status.Merge(result);
        }
        return status;
    }

    public override void Cancel()
    {
        m_bCancelled = true;
    }

    /// <summary>
    /// ExpectedValues falls to the default branch.
    /// </summary>
    private CBoolParser expression(CExecutionWatchParameter a_Parameter)
    {
        switch (m_Step)
        {
            case EWatchTestStep.PreValues:
                return a_Parameter.CompiledPreValues;
            case EWatchTestStep.ActiveValues:
                return a_Parameter.CompiledActiveValues;
            default:
                return a_Parameter.CompiledExpectedValues;
        }
    }

    private EExecutionStatus watch(CExecutionWatchParameter a_Parameter)
    {
        CBoolParser parser = expression(a_Parameter);
        IBaseTreeNode treeNode = GetTreeNode(a_Parameter);
        // The node is checked before the expression, so a missing parameter is reported as not
        // found rather than as a parse error.
        if (treeNode == null)
        {
            addLog_Error_ParameterNotFound(a_Parameter);
            return EExecutionStatus.Error;
        }
        if (parser == null)
        {
            // A null compiled expression is reported as a parse error with only the phase name
            // filled in.
            addLog_Error_ParseError(a_Parameter, "", "", m_Step.ToString(), "", "");
            return EExecutionStatus.Error;
        }

        // Pre values get a deadline of now, so they are read once; a negative timeout counts as 0.
        // E.g. timeOut 2500 gives about 25 readings at 100 ms apart, plus the read time.
        DateTime deadline = DateTime.Now.AddMilliseconds(m_Step == EWatchTestStep.PreValues ? 0 : Math.Max(0, a_Parameter.WatchParameterItem.timeOut));
        while (true)
        {
            // Each reading uses a new helper; the value is then taken from the tree node's
            // parameter.
            var read = new CCommunicationHelper(TestEnvironmentProvider, true).ReadParameters(new[] { treeNode });
            if (read.Result != TV4Interfaces.AsyncCommResult.OK)
            {
                addLog_Error_ParameterRead(a_Parameter);
                return EExecutionStatus.Error;
            }
            // Raw and processed values are the same string here.
            var value = new RParameterValueResult
            {
                RawValue = treeNode.treeItemParameter.Value,
                ProcessedValue = treeNode.treeItemParameter.Value
            };
            // Stored before evaluating, so a failing reading is kept too; active values keep every
            // reading, while pre and expected values keep only the last.
            storeResult(a_Parameter, value);

            bool holds;
            try
            {
                // Overwrites "value" in the parameter's variable dictionary on each reading, so
                // the expression always sees the newest one.
                a_Parameter.VariableDict["value"] = valueOf(value.ProcessedValue);
                holds = parser.Evaluate(a_Parameter.VariableDict, TestExecutionControlUnit.RefResolver);
            }
            catch (Exception e)
            {
                // An exception ends the watch with an error at once; there is no retry.
                addLog_Error_ParseError(a_Parameter, e.Message, parser.CompiledStatement, m_Step.ToString(), parser.CompiledStatement, "");
                return EExecutionStatus.Error;
            }

            if (holds)
            {
                // Only the active phase marks its values as valid.
                if (m_Step == EWatchTestStep.ActiveValues)
                {
                    a_Parameter.ActiveValuesValid = true;
                }
                // Keeps the first time any phase of this parameter held.
                a_Parameter.FirstTimeProofed ??= DateTime.Now;
                return EExecutionStatus.Success;
            }
            // Checked after evaluating, so there is at least one reading even with timeout 0; a
            // cancel here returns Error, not Cancelled.
            if (DateTime.Now >= deadline || CheckIfCancelled(a_Parameter))
            {
                // A failed pre value check never counts as a timeout.
                a_Parameter.TimeoutReached = m_Step != EWatchTestStep.PreValues;
                addLog(a_Parameter, parser);
                return EExecutionStatus.Error;
            }
            // Blocks the calling thread between readings.
            Thread.Sleep(POLL_INTERVAL_MS);
        }
    }

    private void storeResult(CExecutionWatchParameter a_Parameter, RParameterValueResult a_Value)
    {
        switch (m_Step)
        {
            case EWatchTestStep.PreValues:
                a_Parameter.PreValueResult = a_Value;
                break;
            case EWatchTestStep.ActiveValues:
                a_Parameter.ActiveValueResults.Add(a_Value);
                break;
            default:
                a_Parameter.ExpectedValueResult = a_Value;
                break;
        }
    }

    /// <summary>
    /// A number is compared as a number, anything else as text.
    /// </summary>
    private static object valueOf(string a_strValue)
    {
        // Invariant culture: "1.5" is compared as the number 1.5, but "1,5" does not parse with
        // Float and is compared as text.
        return double.TryParse(a_strValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number)
            ? number : a_strValue;
    }

    private void addLog(CExecutionWatchParameter a_Parameter, CBoolParser a_Parser)
    {
        string expression = a_Parser.ToFormattedString(TestExecutionControlUnit.RefResolver);
        switch (m_Step)
        {
            case EWatchTestStep.PreValues:
                a_Parameter.LogEntries.Add(new CLogEntryWatchPreParameter(ELogLevel.ERROR, DateTime.Now, a_Parameter,
                    ELogLanguageKeys.LogExpectedValues.ToString(), ELogLanguageKeys.LogActualValues.ToString(),
                    ELogLanguageKeys.LogTitle_Error_PreValuesCheck.ToString(), ELogLanguageKeys.LogMessage_Error_PreValuesCheck.ToString(),
                    null, null, expression));
                break;
            case EWatchTestStep.ActiveValues:
                a_Parameter.LogEntries.Add(new CLogEntryWatchActiveParameter(ELogLevel.ERROR, DateTime.Now, a_Parameter,
                    ELogLanguageKeys.LogExpectedValues.ToString(), ELogLanguageKeys.LogActualValues.ToString(),
                    ELogLanguageKeys.LogTitle_Error_ActiveValuesTimeout.ToString(), ELogLanguageKeys.LogMessage_Error_ActiveValuesTimeout.ToString(),
                    a_Parameter.ActiveValueResults.LastOrDefault(), null, null, expression));
                break;
            default:
                a_Parameter.LogEntries.Add(new CLogEntryWatchExpectedParameter(ELogLevel.ERROR, DateTime.Now, a_Parameter,
                    ELogLanguageKeys.LogExpectedValues.ToString(), ELogLanguageKeys.LogActualValues.ToString(),
                    ELogLanguageKeys.LogTitle_Error_ExpectedValuesCheck.ToString(), ELogLanguageKeys.LogMessage_Error_ExpectedValuesCheck.ToString(),
                    null, null, expression));
                break;
        }
    }
}

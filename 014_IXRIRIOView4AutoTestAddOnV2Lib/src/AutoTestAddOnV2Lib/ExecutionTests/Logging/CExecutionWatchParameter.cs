/*
 * Records the outcome of monitoring one watch parameter: results for its pre, active and expected
 * values, when it was first proofed, whether a timeout occurred and whether the active values were
 * valid. The three value expressions are compiled into CBoolParser instances through the test's
 * shared bool expression cache. The Compiled… properties recompile an expression whenever the
 * item's text for it has changed, and GetUsedVariables reads the variables through them.
 * WriteToDataSet stores everything as one row, with the active results as a JSON list.
 * CExecutionWatchParameterData.Load reads rows back, ApplyLogEntriesFromDataSet restores them, and
 * Dispose releases the compiled parsers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

/// <summary>
///     Log result for watch parameter
/// </summary>
public class CExecutionWatchParameter : CExecutionParameterBase
{
    /// <summary>
    /// Cached compiled expressions. A field is null when compilation failed in the constructor or
    /// after Dispose, and the matching property then compiles again on its next access.
    /// </summary>
    private CBoolParser m_CompiledPreValues;
    private CBoolParser m_CompiledActiveValues;
    private CBoolParser m_CompiledExpectedValues;

    #region Constructor

    public CExecutionWatchParameter(
        CExecutionContainerBase a_ExecutionContainerBase,
        CWatchParameterItem a_InstructionWatchParam)
        : base(a_ExecutionContainerBase, a_InstructionWatchParam)
    {
        // A tokenizer error is swallowed so that construction still succeeds. The field stays null
        // and the property getter retries the compilation, where the same error is not caught and
        // reaches the caller.
        try
        {
            m_CompiledPreValues =
                ExecutionContainerTest.TestExecutionControlUnit.BoolExpressionCache.CreateBoolParser(WatchParameterItem.PreValuesStr, VariableDict);
        }
        catch (CBoolTokenizer.TokenizerException)
        {
        }

        try
        {
            m_CompiledActiveValues =
                ExecutionContainerTest.TestExecutionControlUnit.BoolExpressionCache.CreateBoolParser(WatchParameterItem.ActiveValuesStr, VariableDict);
        }
        catch (CBoolTokenizer.TokenizerException)
        {
        }

        try
        {
            m_CompiledExpectedValues =
                ExecutionContainerTest.TestExecutionControlUnit.BoolExpressionCache.CreateBoolParser(WatchParameterItem.ExpectedValuesStr, VariableDict);
        }
        catch (CBoolTokenizer.TokenizerException)
        {
        }
    }

    #endregion Constructor

    #region Properties

    public CWatchParameterItem WatchParameterItem => (CWatchParameterItem)ParameterItem;
    public CBoolParser CompiledPreValues
    {
        get
        {
            // Recompiles when nothing is cached or when PreValuesStr no longer equals the text the
            // cached parser was built from, e.g. after the expression was edited.
            if (m_CompiledPreValues == null || WatchParameterItem.PreValuesStr != m_CompiledPreValues.CompiledStatement)
            {
                m_CompiledPreValues = ExecutionContainerTest.TestExecutionControlUnit.BoolExpressionCache.CreateBoolParser(WatchParameterItem.PreValuesStr, VariableDict);
            }

            return m_CompiledPreValues;
        }
    }
    public CBoolParser CompiledActiveValues
    {
        get
        {
            // Same rule as CompiledPreValues, applied to ActiveValuesStr.
            if (m_CompiledActiveValues == null || WatchParameterItem.ActiveValuesStr != m_CompiledActiveValues.CompiledStatement)
            {
                m_CompiledActiveValues =
                    ExecutionContainerTest.TestExecutionControlUnit.BoolExpressionCache
                        .CreateBoolParser(WatchParameterItem.ActiveValuesStr, VariableDict);
            }

            return m_CompiledActiveValues;
        }
    }
    public CBoolParser CompiledExpectedValues
    {
        get
        {
            // Same rule as CompiledPreValues, applied to ExpectedValuesStr.
            if (m_CompiledExpectedValues == null || WatchParameterItem.ExpectedValuesStr != m_CompiledExpectedValues.CompiledStatement)
            {
                m_CompiledExpectedValues =
                    ExecutionContainerTest.TestExecutionControlUnit.BoolExpressionCache
                        .CreateBoolParser(WatchParameterItem.ExpectedValuesStr, VariableDict);
            }

            return m_CompiledExpectedValues;
        }
    }
    public DateTime? FirstTimeProofed { get; set; } = null;
    public RParameterValueResult PreValueResult { get; set; } = new RParameterValueResult();
    /// <summary>
    /// ApplyLogEntriesFromDataSet replaces the whole collection, so handlers attached to the
    /// previous instance do not see the restored items.
    /// </summary>
    public ObservableCollection<RParameterValueResult> ActiveValueResults { get; private set; } = new ObservableCollection<RParameterValueResult>();
    public RParameterValueResult ExpectedValueResult { get; set; } = new RParameterValueResult();
    public bool TimeoutReached { get; set; } = false;
    public bool ActiveValuesValid { get; set; } = false;
    #endregion Properties

    #region Public Methods

    public override IEnumerable<string> GetUsedVariables()
    {
        // Concat keeps duplicates, so a variable appears once for each expression that reports it.
        // Each call goes through the Compiled… properties and may trigger recompilation.
        return GetUsedVariablesPreValues().Concat(GetUsedVariablesActiveValues()).Concat(GetUsedVariablesExpectedValues());
    }

    public virtual IEnumerable<string> GetUsedVariablesPreValues()
    {
        return CompiledPreValues.GetVariables();
    }

    public virtual IEnumerable<string> GetUsedVariablesActiveValues()
    {
        return CompiledActiveValues.GetVariables();
    }

    public virtual IEnumerable<string> GetUsedVariablesExpectedValues()
    {
        return CompiledExpectedValues.GetVariables();
    }

    public override CTurboDataTable CreateDataSetTable()
    {
        var ds = base.CreateDataSetTable();
        ds.addColumn("PreValueResult");
        ds.addColumn("ActiveValueResults");
        ds.addColumn("ExpectedValueResult");
        // The order of these six columns must match the trailing values of the row in
        // WriteToDataSet.
        ds.addColumn("FirstTimeProofed");
        ds.addColumn("TimeoutReached");
        ds.addColumn("ActiveValuesValid");
        return ds;
    }

    public override int WriteToDataSet(CTurboDataSet ds)
    {
        var tup = writeLogEntriesToDataSet(ds);
        var logIds = tup.Item1;
        var errorCount = tup.Item2;
        var tbl = createOrGetTable(ds);
        var id = ParameterItem.id;
        // After the shared leading values, the six watch-specific values follow the columns added
        // in CreateDataSetTable. FirstTimeProofed uses the default DateTime text, not the
        // round-trip format used for the start time.
        tbl.addRow(id.ToString(), string.Join(" ", logIds), errorCount.ToString(), GetType().Name,
            ExecutionStatus.ToString(),
            ParameterStartDateTime.ToString("o"),
            PreValueResult.ToString(),
            JsonConvert.SerializeObject(ActiveValueResults.ToList()),
            ExpectedValueResult.ToString(),
            FirstTimeProofed?.ToString() ?? "",
            TimeoutReached.ToString(),
            ActiveValuesValid.ToString()
            );
        return id;
    }

    public override void ApplyLogEntriesFromDataSet(CExecutionParameterBaseData parameterData, List<CLogEntryParameter.CLogEntryParameterData> a_LogEntriesData)
    {
        base.ApplyLogEntriesFromDataSet(parameterData, a_LogEntriesData);

        if (parameterData is not CExecutionWatchParameterData data) return;

        var preValue = RParameterValueResult.FromString(data.PreValueResult ?? "");
        if (preValue != null)
        {
            PreValueResult = preValue;
        }

        // The collection is replaced only when deserialization returns a list; a null result keeps
        // the current collection.
        var activeValues = JsonConvert.DeserializeObject<List<RParameterValueResult>>(data.ActiveValueResults ?? "");
        if (activeValues != null)
        {
            ActiveValueResults = new ObservableCollection<RParameterValueResult>(activeValues);
        }

        var expectedValue = RParameterValueResult.FromString(data.ExpectedValueResult ?? "");
        if (expectedValue != null)
        {
            ExpectedValueResult = expectedValue;
        }

        // An empty string is how a null FirstTimeProofed was written, so the property stays null.
        // Otherwise this parses the default DateTime text that WriteToDataSet produced; text that does not parse in
        // the current culture leaves the property null instead of ending the load.
        if (data.FirstTimeProofed != null && data.FirstTimeProofed != "")
        {
            if (DateTime.TryParse(data.FirstTimeProofed, out var firstTimeProofed))
            {
                FirstTimeProofed = firstTimeProofed;
            }
        }

        // Missing flags restore as false, the same as on a fresh execution.
        TimeoutReached = data.TimeoutReached ?? false;
        ActiveValuesValid = data.ActiveValuesValid ?? false;
    }

    public override void Dispose()
    {
        // Each parser is disposed and its field is set to null, so a later access to a Compiled…
        // property builds a new parser instead of returning a disposed one.
        m_CompiledPreValues?.Dispose();
        m_CompiledPreValues = null;

        m_CompiledActiveValues?.Dispose();
        m_CompiledActiveValues = null;

        m_CompiledExpectedValues?.Dispose();
        m_CompiledExpectedValues = null;

        ActiveValueResults.Clear();
        // The base Dispose runs last, after the watch-specific state has been released.
        base.Dispose();
    }

    [Description("Tab=CExecutionWatchParameter")]
    public record CExecutionWatchParameterData : CExecutionParameterBaseData
    {
        /// <summary>
        /// The properties are strings or nullable values, so a missing column stays
        /// distinguishable. The string properties hold the JSON or date text that
        /// ApplyLogEntriesFromDataSet parses.
        /// </summary>
        [Description("Col=PreValueResult")]
        public string PreValueResult { get; set; }
        
        [Description("Col=ActiveValueResults")]
        public string ActiveValueResults { get; set; }
        
        [Description("Col=ExpectedValueResult")]
        public string ExpectedValueResult { get; set; }

        [Description("Col=FirstTimeProofed")]
        public string FirstTimeProofed { get; set; }

        [Description("Col=TimeoutReached")]
        public bool? TimeoutReached { get; set; }
        
        [Description("Col=ActiveValuesValid")]
        public bool? ActiveValuesValid { get; set; }

        public static List<CExecutionWatchParameterData> Load(CTurboDataSet ds)
        {
            var tableInstructions = ds.getTable(typeof(CExecutionWatchParameter).Name);
            var instructions = new List<CExecutionWatchParameterData>();
            // A missing or empty table yields an empty list rather than null.
            if (tableInstructions == null || tableInstructions.rowCount <= 0) return instructions;

            for (var i = 0; i < tableInstructions.rowCount; i++)
            {
                var instructionData = new CExecutionWatchParameterData();

                // Rows that the helper cannot read are skipped.
                if (CTurboDataSetHelper.ReadLineFromTurboDataTable(i, instructionData, tableInstructions))
                    instructions.Add(instructionData);
            }

            return instructions;
        }
    }

    #endregion Public Methods
}

/*
 * Records the outcome of executing one start parameter: how long the execution waited, the value
 * read back and whether the write succeeded. It extends the shared parameter log with three
 * columns. WriteToDataSet adds one table row per parameter, after the parameter's log entries.
 * CExecutionStartParameterData.Load turns the table rows into records, and
 * ApplyLogEntriesFromDataSet restores this object's fields from one of them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

// <summary>
//  Log result for start parameter
//  </summary>
public class CExecutionStartParameter : CExecutionParameterBase
{
    public RParameterValueResult ReadValueResult { get; set; } = new RParameterValueResult();
    private double m_timeWaited = 0;

    #region Constructor

    public CExecutionStartParameter(CExecutionContainerBase a_ExecutionContainerBase, CStartParameterItem a_StartParameterItem) : base(a_ExecutionContainerBase, a_StartParameterItem)
    {
    }

    #endregion Constructor

    #region Properties

    /// <summary>
    /// The constructor passes a CStartParameterItem to the base, and this cast relies on that.
    /// </summary>
    public CStartParameterItem StartParameterItem => (CStartParameterItem)ParameterItem;
    public bool WriteSuccessful { get; set; } = false;
    public double TimeWaited
    {
        get => m_timeWaited;
        set => m_timeWaited = value;
    }

    #endregion Properties

    #region Public Methods

    public override CTurboDataTable CreateDataSetTable()
    {
        var ds = base.CreateDataSetTable();
        // These three columns follow the base columns. They must stay in the same order as the
        // last three values in the row built by WriteToDataSet.
        ds.addColumn("TimeWaited");
        ds.addColumn("ReadValueResult");
        ds.addColumn("WriteSuccessful");
        return ds;
    }

    public override int WriteToDataSet(CTurboDataSet ds)
    {
        // Log entries are written first so that their ids and error count can go into this
        // parameter's row.
        var tup = writeLogEntriesToDataSet(ds);
        var logIds = tup.Item1;
        var errorCount = tup.Item2;
        var tbl = createOrGetTable(ds);
        var id = ParameterItem.id;
        // ReadValueResult is stored as JSON text and the start time in round-trip "o" format; the
        // returned id is the parameter item's id.
        tbl.addRow(id.ToString(), string.Join(" ", logIds), errorCount.ToString(), GetType().Name, ExecutionStatus.ToString(), ParameterStartDateTime.ToString("o"), TimeWaited.ToString(), ReadValueResult.ToString(), WriteSuccessful.ToString());
        return id;
    }
    public override void ApplyLogEntriesFromDataSet(CExecutionParameterBaseData parameterData, List<CLogEntryParameter.CLogEntryParameterData> a_LogEntriesData)
    {
        base.ApplyLogEntriesFromDataSet(parameterData, a_LogEntriesData);

        // Data of another record type is handled by the base only, and the start-specific fields
        // stay as they are.
        if (parameterData is not CExecutionStartParameterData data) return;

        // A missing value restores as -1, unlike the 0 of a fresh execution, so an unrecorded wait
        // differs from a zero wait.
        TimeWaited = data.TimeWaited ?? -1;

        // ReadValueResult is replaced only when deserialization returns an object; a null result
        // keeps the current value.
        var value = RParameterValueResult.FromString(data.ReadValueResult ?? "");
        if (value != null)
        {
            ReadValueResult = value;
        }

        WriteSuccessful = data.WriteSuccessful ?? false;
    }

    [Description("Tab=CExecutionStartParameter")]
    public record CExecutionStartParameterData : CExecutionParameterBaseData
    {
        [Description("Col=TimeWaited")] public double? TimeWaited { get; set; }

        [Description("Col=ReadValueResult")]
        public string ReadValueResult { get; set; }

        [Description("Col=WriteSuccessful")]
        public bool? WriteSuccessful { get; set; }

        public static List<CExecutionStartParameterData> Load(CTurboDataSet ds)
        {
            var id = typeof(CExecutionStartParameter).Name;

            var tableInstructions = ds.getTable(id);
            var instructions = new List<CExecutionStartParameterData>();
            // A missing or empty table yields an empty list rather than null.
            if (tableInstructions == null || tableInstructions.rowCount <= 0) return instructions;

            for (var i = 0; i < tableInstructions.rowCount; i++)
            {
                var instructionData = new CExecutionStartParameterData();

                // Rows that the helper reports as unreadable are skipped, so the list can be
                // shorter than the row count.
                if (CTurboDataSetHelper.ReadLineFromTurboDataTable(i, instructionData, tableInstructions))
                    instructions.Add(instructionData);
            }

            return instructions;
        }
    }

    #endregion Public Methods
}

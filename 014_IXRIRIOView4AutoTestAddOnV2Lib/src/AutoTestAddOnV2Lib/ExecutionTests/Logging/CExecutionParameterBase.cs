/*
 * Forms the base for one executed test parameter. It holds the owning container, the parameter
 * item, an observable list of log entries, an execution status and start and end times. Adding log
 * entries updates MostSevereLogEntry. When the test execution control unit has upload enabled and
 * an uploader, each added entry is also sent to that uploader. WriteToDataSet writes the log
 * entries and then one row into a table named after the runtime type, and
 * ApplyLogEntriesFromDataSet rebuilds the state from loaded row data. Derived classes add columns
 * by overriding CreateDataSetTable and WriteToDataSet together.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

public class CExecutionParameterBase : NotificationObject, ICloneable, IDisposable {
   /// <summary>
   ///    Container in dem sich der <see cref="CExecutionParameterBase" /> befindet.
   /// </summary>
   protected CExecutionContainerBase m_ExecutionContainerBase;

   /// <summary>
   /// Uses the runtime type name, so each subclass writes to and reads from its own table.
   /// </summary>
   public string TABLE_NAME => GetType().Name;

   /// <summary>
   ///    List fo the Display Date Result FormatedStrings
   /// </summary>
   public List<string> DisplayDataResult { get; set; } = new();

   public string CurrentReportportalUuid { get; set; } = "";
   /// <summary>
   /// These forward to the container and go through the ExecutionContainerTest cast.
   /// </summary>
   public string ParentReportportalUuid => ExecutionContainerTest.CurrentReportportalUuid;

   public bool IsReportPortalRunning => ExecutionContainerTest.IsReportPortalRunning;

   public int Retries => ExecutionContainerTest.Retries;

   public CVariableDict<object> VariableDict => ExecutionContainerTest.TestData.VariableDict;

   protected CLogEntryParameter? m_MostSevereLogEntry;

   /// <summary>
   /// Through this setter the value only rises. Null, and entries whose Level is equal to or lower
   /// than the current one, are ignored.
   /// </summary>
   public CLogEntryParameter? MostSevereLogEntry {
      get => m_MostSevereLogEntry;
      set {
         if (value != null
             && (m_MostSevereLogEntry == null || m_MostSevereLogEntry.Level < value.Level)) {
            m_MostSevereLogEntry = value;
            OnPropertyChanged(nameof(MostSevereLogEntry));
         }
      }
   }


   /// <summary>
   /// Throws InvalidCastException if the container passed to the constructor is not a
   /// CExecutionContainerTest.
   /// </summary>
   public CExecutionContainerTest ExecutionContainerTest => (CExecutionContainerTest) m_ExecutionContainerBase;

   public CAutoTestBasisParameter ParameterItem { get; protected set; }
   protected FullyObservableCollection<CLogEntryParameter> m_LogEntries = new();
   public FullyObservableCollection<CLogEntryParameter> LogEntries => m_LogEntries;

   public event EventHandler<EExecutionStatus>? ExecutionStatusChanged;

   /// <summary>
   /// Starts as NotRun until the status is first set.
   /// </summary>
   private EExecutionStatus m_ExecutionStatus = EExecutionStatus.NotRun;

   /// <summary>
   /// PropertyChanged and then ExecutionStatusChanged fire only when the value actually changes.
   /// </summary>
   public EExecutionStatus ExecutionStatus {
      get => m_ExecutionStatus;
      set {
         if (value != m_ExecutionStatus) {
            m_ExecutionStatus = value;
            OnPropertyChanged(nameof(ExecutionStatus));
            ExecutionStatusChanged?.Invoke(this, m_ExecutionStatus);
         }
      }
   }

   public DateTime ParameterStartDateTime { get; set; }

   public DateTime ParameterEndDateTime { get; set; }

   public CExecutionParameterBase(CExecutionContainerBase a_ExecutionContainerBase, CAutoTestBasisParameter a_AutoTestBasisParameter) {
      m_ExecutionContainerBase = a_ExecutionContainerBase;
      ParameterItem = a_AutoTestBasisParameter;

      // The handler is detached again in Dispose.
      LogEntries.CollectionChanged += LogEntries_CollectionChanged;
   }

   private void LogEntries_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) {
      // On removals the whole list is rescanned; on additions only the new items are scanned. In
      // both cases the result passes through the MostSevereLogEntry setter, which keeps it only if
      // it outranks the current entry.
      if (e.OldItems is [_, ..]) {
         MostSevereLogEntry = (CLogEntryParameter?) CLogEntryBase.MostSevereLogEntry(LogEntries);
      }

      if (e.NewItems is [_, ..]) {
         IEnumerable<CLogEntryBase> items = e.NewItems!.Cast<CLogEntryBase>();
         MostSevereLogEntry = (CLogEntryParameter?) CLogEntryBase.MostSevereLogEntry(items);
      }
      // Runs for every added entry, including entries added while loading from a dataset.
      if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null) {
         foreach (CLogEntryParameter? logEntry in e.NewItems) {
            if (ExecutionContainerTest.TestExecutionControlUnit.UploadDataToReportPortal && ExecutionContainerTest.TestExecutionControlUnit.ReportPortalUploader != null) {
               ExecutionContainerTest.TestExecutionControlUnit.ReportPortalUploader.CreateLogEntry(this, logEntry);
            }
         }
      }
   }

   public virtual IEnumerable<string> GetUsedVariables() => [];

   public object Clone() {
      // The copy keeps the runtime type and shares the container and parameter item but starts with
      // no log entries, status or times.
      return Activator.CreateInstance(GetType(), m_ExecutionContainerBase, ParameterItem);
   }

   /// <summary>
   /// The cell order in WriteToDataSet must follow this column order.
   /// </summary>
   public virtual TurboDataSet.CTurboDataTable CreateDataSetTable() {
      TurboDataSet.CTurboDataTable table = new TurboDataSet.CTurboDataTable(TABLE_NAME);

      table.addColumn(nameof(CExecutionParameterBaseData.Index));
      table.addColumn(nameof(CExecutionParameterBaseData.LogEntryIds));
      table.addColumn(nameof(CExecutionParameterBaseData.MostSevereLogEntryId));
      table.addColumn(nameof(CExecutionParameterBaseData.ParameterItemType));
      table.addColumn(nameof(CExecutionParameterBaseData.ExecutionStatus));
      table.addColumn(nameof(CExecutionParameterBaseData.ParameterStartDateTime));

      return table;
   }

   /// <summary>
   /// Creates the table the first time and adds it to the dataset. Later calls for the same type
   /// reuse it, so all instances of the type share one table.
   /// </summary>
   protected TurboDataSet.CTurboDataTable createOrGetTable(TurboDataSet.CTurboDataSet ds) {
      TurboDataSet.CTurboDataTable? table;

      if (ds.getTable(TABLE_NAME) == null) {
         table = CreateDataSetTable();
         ds.addTable(table);
      }
      else {
         table = ds.getTable(TABLE_NAME);
      }

      return table;
   }

   /// <summary>
   /// Ids come back in the list's order. The most severe id stays -1 when there are no entries or
   /// none of them matches MostSevereLogEntry.
   /// </summary>
   protected (List<int> logEntryIds, int mostSevereLogEntryId) writeLogEntriesToDataSet(TurboDataSet.CTurboDataSet ds) {
      List<int> logEntryIds = new List<int>(LogEntries.Count);
      int mostSevereLogEntryId = -1;

      foreach (CLogEntryParameter logEntryParameter in LogEntries) {
         int logEntryId = logEntryParameter.WriteToDataSet(ds);
         logEntryIds.Add(logEntryId);

         if (logEntryParameter == MostSevereLogEntry) {
            mostSevereLogEntryId = logEntryId;
         }
      }

      return (logEntryIds, mostSevereLogEntryId);
   }

   /// <summary>
   ///    Serialize <see cref="CExecutionParameterBase" /> to <see cref="TurboDataSet.CTurboDataSet" />.
   /// </summary>
   /// <param name="ds">Output dataset.</param>
   /// <returns>Written id</returns>
   public virtual int WriteToDataSet(TurboDataSet.CTurboDataSet ds) {
      (List<int> logEntryIds, int mostSevereLogEntryId) = writeLogEntriesToDataSet(ds);

      TurboDataSet.CTurboDataTable table = createOrGetTable(ds);

      int parameterItemId = ParameterItem.id;

      // For example, item id 7 with log entries written as 3, 4 and 5 gives Index "7" and
      // LogEntryIds "3 4 5".
      table.addRow([
         parameterItemId.ToString(),
         string.Join(" ", logEntryIds),
         mostSevereLogEntryId.ToString(),
         GetType().Name,
         ExecutionStatus.ToString(),
         ParameterStartDateTime.ToString("o"),
      ]);

      return parameterItemId;
   }

   /// <summary>
   ///    Only loading LogEntries
   /// </summary>
   /// <param name="parameterData"></param>
   public virtual void ApplyLogEntriesFromDataSet(CExecutionParameterBaseData parameterData, List<CLogEntryParameter.CLogEntryParameterData> a_LogEntriesData) {
      EExecutionStatus executionStatus = EExecutionStatus.NoState;
      // On failure, including a null string, TryParse sets its out value to
      // default(EExecutionStatus), so the NoState initial value does not survive.
      Enum.TryParse(parameterData.ExecutionStatus, out executionStatus);
      ExecutionStatus = executionStatus;

      // Datetime
      if (parameterData.ParameterStartDateTime != null && parameterData.ParameterStartDateTime != "") {
         // Text that cannot be parsed throws FormatException from here; nothing in this method
         // catches it.
         ParameterStartDateTime = DateTime.Parse(parameterData.ParameterStartDateTime);
      }

      if (parameterData.LogEntryIds != string.Empty) {
         // A null LogEntryIds passes the empty check and yields null here. "3 4 5" gives 3, 4 and
         // 5. int.Parse runs lazily inside loadLogEntriesFromDataSet, so a bad token such as one
         // from a double space stops loading there.
         IEnumerable<int>? logEntryIds = parameterData.LogEntryIds?.Split(" ")?.Select(int.Parse);
         if (logEntryIds != null) {
            loadLogEntriesFromDataSet(logEntryIds, a_LogEntriesData);
         }
      }

      if (parameterData.MostSevereLogEntryId != null) {
         // The stored value is used as a position in LogEntries. Values of -1 or beyond the list
         // give null, which the setter ignores.
         MostSevereLogEntry = LogEntries.ElementAtOrDefault(parameterData.MostSevereLogEntryId.Value);
      }
   }

   /// <summary>
   /// A FormatException ends the loop but keeps the entries already added. The factory's null
   /// results are skipped. Each Add raises CollectionChanged, so severity tracking and upload run
   /// here as well.
   /// </summary>
   protected void loadLogEntriesFromDataSet(IEnumerable<int> a_LogEntryIds, List<CLogEntryParameter.CLogEntryParameterData> a_LogEntriesData) {
      try {
         foreach (int logEntryId in a_LogEntryIds) {
            CLogEntryParameter? logEntryParameter = CLogEntryParameter.LogEntryParameterFactory(this, a_LogEntriesData, logEntryId);
            if (logEntryParameter != null) {
               LogEntries.Add(logEntryParameter);
            }
         }
      }
      catch (FormatException) {
         //nothing to do in this current step
      }
   }

   /// <summary>
   /// All properties are nullable, so a missing cell loads as null rather than failing.
   /// </summary>
   [System.ComponentModel.Description("Tab=CExecutionParameterBase")]
   public record CExecutionParameterBaseData {
      [System.ComponentModel.Description("Col=Index")]
      public int? Index { get; set; }
      [System.ComponentModel.Description("Col=LogEntryIds")]
      public string? LogEntryIds { get; set; }
      [System.ComponentModel.Description("Col=MostSevereLogEntryId")]
      public int? MostSevereLogEntryId { get; set; }
      [System.ComponentModel.Description("Col=ParameterItemType")]
      public string? ParameterItemType { get; set; }
      [System.ComponentModel.Description("Col=ExecutionStatus")]
      public string? ExecutionStatus { get; set; }
      [System.ComponentModel.Description("Col=ParameterStartDateTime")]
      public string? ParameterStartDateTime { get; set; }
   }

   public virtual void Dispose() {
      // The handler is removed first so that Clear below does not trigger severity recalculation
      // or upload.
      LogEntries.CollectionChanged -= LogEntries_CollectionChanged;
      foreach (CLogEntryParameter logEntryParameter in LogEntries) {
         logEntryParameter.Dispose();
      }

      LogEntries.Clear();

      MostSevereLogEntry = null;
   }
}

/*
 * Records the outcome of one configuration-parameter step: how long it waited, the value read
 * back, whether the write succeeded, a cross-reference read, and whether that reference was
 * updated. It stores this in a dataset table named after the class. WriteToDataSet writes the log
 * entries first, then appends one row whose cells follow the column order set by
 * CreateDataSetTable, with the base columns first. Loading reverses this: the nested record's Load
 * turns each table row into a data object. ApplyLogEntriesFromDataSet then copies one object back
 * onto an instance, after the base has restored the status, start time and log entries.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

public class CExecutionConfigureParameter : CExecutionParameterBase {
   public CExecutionConfigureParameter(Funktionstest.CExecutionContainerBase a_ExecutionContainerBase,
      global::IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel.CConfigurationParameterItem a_ConfigurationParameterItem)
      : base (a_ExecutionContainerBase, a_ConfigurationParameterItem) {
   }

   /// <summary>
   /// Both results start as new instances, so WriteToDataSet can call ToString on them before any
   /// read has happened.
   /// </summary>
   public RParameterValueResult ReadValueResult { get; set; } = new();
   public RParameterValueResult ReadCrossReferenceParameterValueResult { get; set; } = new();
   
   /// <summary>
   /// The constructor only accepts a CConfigurationParameterItem, so this cast holds as long as
   /// ParameterItem is not reassigned to another type.
   /// </summary>
   public global::IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel.CConfigurationParameterItem ConfigurationParameterItem {
      get => (global::IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel.CConfigurationParameterItem) ParameterItem;
   }

   private double m_timeWaited;
   /// <summary>
   /// Set to -1 on load when the stored cell has no value.
   /// </summary>
   public double TimeWaited {
      get => m_timeWaited;
      set => m_timeWaited = value;
   }
   public bool WriteSuccessful { get; set; }

   private bool m_isCrossReferenceUpdated;
   public bool IsCrossReferenceUpdated {
      get => m_isCrossReferenceUpdated;
      set => m_isCrossReferenceUpdated = value;
   }

   /// <summary>
   /// The base adds its six columns first and these five follow. The cell order in WriteToDataSet
   /// must match this order exactly.
   /// </summary>
   public override TurboDataSet.CTurboDataTable CreateDataSetTable() {
      TurboDataSet.CTurboDataTable table = base.CreateDataSetTable();

      table.addColumn(nameof(TimeWaited));
      table.addColumn(nameof(ReadValueResult));
      table.addColumn(nameof(WriteSuccessful));
      table.addColumn(nameof(ReadCrossReferenceParameterValueResult));
      table.addColumn(nameof(IsCrossReferenceUpdated));

      return table;
   }
   
   /// <summary>
   /// Returns the parameter item's id, which is also written into the Index column.
   /// </summary>
   public override int WriteToDataSet(TurboDataSet.CTurboDataSet ds) {
      // Log entries are written first so their ids can be stored in this row.
      var (logEntryIds, mostSevereLogEntryId) = writeLogEntriesToDataSet(ds);

      TurboDataSet.CTurboDataTable table = createOrGetTable(ds);

      int parameterItemId = ParameterItem.id;

      // Cells follow the column order from CreateDataSetTable. The "o" round-trip format lets the
      // base load the start time back with DateTime.Parse.
      table.addRow([
         parameterItemId.ToString(),
         string.Join(" ", logEntryIds),
         mostSevereLogEntryId.ToString(),
         GetType().Name,
         ExecutionStatus.ToString(),
         ParameterStartDateTime.ToString("o"),
         TimeWaited.ToString(),
         ReadValueResult.ToString(),
         WriteSuccessful.ToString(),
         ReadCrossReferenceParameterValueResult.ToString(),
         IsCrossReferenceUpdated.ToString()
      ]);

      return parameterItemId;
   }

   /// <summary>
   /// The base runs first and restores the status, start time and log entries. If the row data is
   /// only the base record, the extra fields keep their current values.
   /// </summary>
   public override void ApplyLogEntriesFromDataSet(CExecutionParameterBaseData parameterData, List<CLogEntryParameter.CLogEntryParameterData> a_LogEntriesData) {
      base.ApplyLogEntriesFromDataSet(parameterData, a_LogEntriesData);

      if (parameterData is not CExecutionConfigureParameterData configureParameterData) {
         return;
      }
      
      TimeWaited = configureParameterData.TimeWaited ?? -1;
      // An empty or unparsable cell leaves the existing result in place whenever FromString
      // returns null.
      RParameterValueResult? readValue = RParameterValueResult.FromString(configureParameterData.ReadValueResult ?? "");
      if (readValue != null) {
         ReadValueResult = readValue;
      }
      
      // Missing booleans load as false.
      WriteSuccessful = configureParameterData.WriteSuccessful ?? false;
      
      RParameterValueResult? readCrossReferenceParameterValue = RParameterValueResult.FromString(configureParameterData.ReadCrossReferenceParameterValueResult ?? "");
      if (readCrossReferenceParameterValue != null) {
         ReadCrossReferenceParameterValueResult = readCrossReferenceParameterValue;
      }
      
      IsCrossReferenceUpdated = configureParameterData.IsCrossReferenceUpdated ?? false;
   }

   /// <summary>
   /// The property names match the column names written by CreateDataSetTable. All of them are
   /// nullable, so empty cells load as null.
   /// </summary>
   [Description("Tab=CExecutionConfigureParameter")]
   public record CExecutionConfigureParameterData : CExecutionParameterBaseData {
      [Description("Col=TimeWaited")]
      public double? TimeWaited { get; set; }
      
      [Description("Col=ReadValueResult")]
      public string? ReadValueResult { get; set; }
      
      [Description("Col=WriteSuccessful")]
      public bool? WriteSuccessful { get; set; }
      
      [Description("Col=ReadCrossReferenceParameterValueResult")]
      public string? ReadCrossReferenceParameterValueResult { get; set; }
      
      [Description("Col=IsCrossReferenceUpdated")]
      public bool? IsCrossReferenceUpdated { get; set; }
      
      /// <summary>
      /// Returns an empty list when the table is missing or has no rows. Rows that
      /// ReadLineFromTurboDataTable rejects are skipped rather than failing the load.
      /// </summary>
      public static List<CExecutionConfigureParameterData> Load(TurboDataSet.CTurboDataSet ds) {
         string classNameTable = typeof(CExecutionConfigureParameter).Name;
      
         TurboDataSet.CTurboDataTable? table = ds.getTable(classNameTable);
         List<CExecutionConfigureParameterData> dataList = [];
      
         if (table == null || table.rowCount == 0) {
            return dataList;
         }
      
         for (int i = 0; i < table.rowCount; i++) {
            CExecutionConfigureParameterData data = new CExecutionConfigureParameterData();
            if (CTurboDataSetHelper.ReadLineFromTurboDataTable(i, data, table)) {
               dataList.Add(data);
            }
         }

         return dataList;
      }
      
      /// <summary>
      /// Produces the same layout as a generated record ToString, for example
      /// "CExecutionConfigureParameterData { Index = 7, ..., IsCrossReferenceUpdated = True }".
      /// </summary>
      public override string ToString() {
         StringBuilder stringBuilder = new StringBuilder();
         stringBuilder.Append(nameof(CExecutionConfigureParameterData));
         stringBuilder.Append(" { ");

         // PrintMembers here always returns true, so a space always comes before the closing
         // brace.
         if (PrintMembers(stringBuilder))
            stringBuilder.Append(' ');

         stringBuilder.Append('}');
         return stringBuilder.ToString();
      }
      
      /// <summary>
      /// A null nullable value appends an empty string, so a missing TimeWaited prints as
      /// "TimeWaited = ".
      /// </summary>
      protected override bool PrintMembers(StringBuilder builder) {
         if (base.PrintMembers(builder)) {
            builder.Append(", ");
         }

         builder.Append($"{nameof(TimeWaited)} = ");
         builder.Append(TimeWaited.ToString());

         builder.Append($", {nameof(ReadValueResult)} = ");
         builder.Append(ReadValueResult);

         builder.Append($", {nameof(WriteSuccessful)} = ");
         builder.Append(WriteSuccessful.ToString());

         builder.Append($", {nameof(ReadCrossReferenceParameterValueResult)} = ");
         builder.Append(ReadCrossReferenceParameterValueResult);

         builder.Append($", {nameof(IsCrossReferenceUpdated)} = ");
         builder.Append(IsCrossReferenceUpdated.ToString());
         
         return true;
      }
   }
}

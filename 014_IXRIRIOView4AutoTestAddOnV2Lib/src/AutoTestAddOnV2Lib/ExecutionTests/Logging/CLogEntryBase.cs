/*
 * Base log entry that holds a level, timestamp, parent object and optional
 * expected/actual/title/message texts, plus helpers that pick entries by severity. It saves
 * entries to and loads them from a CTurboDataSet, in a table named after the entry's runtime type.
 * WriteToDataSet gets or creates that table through createOrGetTable, which calls the virtual
 * CreateDataSetTable, then appends one row whose first cell is the row's own index.
 * LoadFromDataSet parses Level and Timestamp from a row, builds a new entry and fills the texts
 * through loadBaseProperties. The column order in CreateDataSetTable must match the cell order in
 * WriteToDataSet.
 */
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging
{
  public class CLogEntryBase : NotificationObject, ILogEntry, IDisposable
  {
    protected ELogLevel   m_Level;
    protected DateTime    m_Timestamp;
    protected object      m_Parent;
    protected string?     m_Expected;
    protected string?     m_Actual;
    protected string?     m_Title;
    protected string?     m_Message;
    /// <summary>
    /// Uses the runtime type name, so each subclass writes to its own table.
    /// </summary>
    public virtual string TABLE_NAME => GetType().Name;
    public ELogLevel      Level { get => m_Level; set => m_Level = value; }
    public DateTime       Timestamp { get => m_Timestamp; set => m_Timestamp = value; }
    public object?        Parent { get => m_Parent; set => m_Parent = value; }

    protected string m_SerialNumberConnectionProblem = "Connection problem during auto test (f.e. after serial number change)";

    public CLogEntryBase(ELogLevel a_Level, DateTime? a_Timestamp, object a_Parent)
    {
      m_Level = a_Level;
      // A null timestamp falls back to local current time.
      m_Timestamp = a_Timestamp ?? DateTime.Now;
      m_Parent = a_Parent;
    }

    public virtual string Title
    {
      // Null backing fields read as "", so callers never get null text.
      get => m_Title ?? "";
      protected set => m_Title = value;
    }

    public virtual string Message { get => m_Message ?? "";
      protected set => m_Message = value;
    }

    public virtual string Expected
    {
      get => m_Expected ?? "";
      protected set => m_Expected = value;
    }

    public virtual string Actual
    {
      get => m_Actual ?? "";
      protected set => m_Actual = value;
    }

    public override string ToString()
    {
      // The stamp is right-aligned to 23 characters and the level to 7, e.g. ERROR becomes "[
      // ERROR]".
      return $"{m_Timestamp.ToString("yyyy'.'MM'.'dd'T'HH':'mm':'ss'.'fff"),23}" +
        $"[{m_Level.ToString(),7}]";
    }

    public static CLogEntryBase? MostSevereLogEntry(IEnumerable<CLogEntryBase?> a_LogEntries)
    {
      // Highest enum value wins, and ties keep input order because the sort is stable; empty input
      // gives null.
      return a_LogEntries.OrderByDescending(l => l.Level).FirstOrDefault();
    }

    public static CLogEntryBase? FirstWarningOrHigher(IEnumerable<CLogEntryBase?> a_LogEntries)
    {
      // Sorting ascending first means the lowest-valued of WARNING/ERROR/CRITICAL present is
      // returned, not the first in input order.
      return a_LogEntries.OrderBy(l => l.Level).FirstOrDefault(o => o.Level == ELogLevel.CRITICAL || o.Level == ELogLevel.ERROR || o.Level == ELogLevel.WARNING);
    }

    #region Data set handling
    public virtual CTurboDataTable CreateDataSetTable(CTurboDataSet ds)
    {
      CTurboDataTable result = new CTurboDataTable(TABLE_NAME);
      result.addColumn("Idx");
      result.addColumn("Level");
      result.addColumn("Timestamp");
      result.addColumn("Parent");
      result.addColumn("Expected");
      result.addColumn("Actual");
      result.addColumn("Title");
      result.addColumn("Message");

      return result;
    }

    protected CTurboDataTable createOrGetTable(CTurboDataSet ds)
    {
      CTurboDataTable result;
      // A newly created table is registered in ds, so later writes with the same TABLE_NAME append
      // to it.
      if (ds.getTable(TABLE_NAME) == null)
      {
        result = CreateDataSetTable(ds);
        ds.addTable(result);
      }
      else
        result = ds.getTable(TABLE_NAME);

      return result;
    }

    public virtual int WriteToDataSet(CTurboDataSet ds)
    {
      CTurboDataTable result = createOrGetTable(ds);
      // The row count before adding is the new row's index, e.g. 3 existing rows give 3, stored as
      // "3" and returned.
      var rowIdx = result.getRowCount();

      result.addRow([rowIdx.ToString(),
                    Level.ToString(),
                    Timestamp.ToString("o"),
                    Parent?.GetType().Name.ToString() ?? "",
                    Expected,
                    Actual,
                    Title, 
                    Message]);

      return rowIdx;
    }

    public virtual CLogEntryBase? LoadFromDataSet(CTurboDataTable table, int rowIdx, object parent)
    {
      // An empty table yields null.
      if (table.getRowCount() == 0)
        return default;

      var level = table.containsColumn("Level") ? table.getItem("Level", rowIdx) : default;
      var timestamp = table.containsColumn("Timestamp") ? table.getItem("Timestamp", rowIdx) : default;

      // A missing column leaves level null, so parsing fails and null is returned; names written
      // by Level.ToString() parse back.
      if (!Enum.TryParse(level, out ELogLevel loadedLevel))
        return default;

      if (!DateTime.TryParse(timestamp, out DateTime loadedTimestamp))
        return default;

      // This always builds a CLogEntryBase, whatever the type of the current instance.
      var result = new CLogEntryBase(loadedLevel, loadedTimestamp, parent);
      result.loadBaseProperties(table, rowIdx);

      return result;
    }

    protected virtual void loadBaseProperties(CTurboDataTable table, int rowIdx)
    {
      // A missing column leaves the field null, which the getters expose as "".
      m_Expected = table.containsColumn("Expected") ? table.getItem("Expected", rowIdx) : default;
      m_Actual = table.containsColumn("Actual") ? table.getItem("Actual", rowIdx) : default;
      m_Title = table.containsColumn("Title") ? table.getItem("Title", rowIdx) : default;
      m_Message = table.containsColumn("Message") ? table.getItem("Message", rowIdx) : default;
    }

    public virtual void Dispose()
    {
      // Dispose only drops the parent reference.
      Parent = null;
    }
    #endregion
  }
}

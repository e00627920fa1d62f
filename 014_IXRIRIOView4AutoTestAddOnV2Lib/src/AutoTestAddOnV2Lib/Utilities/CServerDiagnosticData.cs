using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// The add-on's performance data: the time statistics that controls record while they are built,
/// snapshots of them (from the developer menu of the log page) and their text.
/// </summary>
public class CServerDiagnosticData
{
    public static CServerDiagnosticData Instance { get; } = new CServerDiagnosticData();

    private readonly List<TimeItem> m_items = new List<TimeItem>();
    private readonly List<string> m_snapShot = new List<string>();

    /// <summary>
    /// The time statistics of one object.
    /// </summary>
    public class TimeItem
    {
        public TimeItem(string a_strName, string a_strInfo, object a_owner)
        {
            Name = a_strName;
            Info = a_strInfo;
            Owner = a_owner;
            TimeStatistic = new CTimeHelper.Statistics(a_strName);
        }

        public string Name { get; }
        public string Info { get; }
        public object Owner { get; }
        public CTimeHelper.Statistics TimeStatistic { get; }
    }

    public TimeItem CreateAndAdd(string a_strName, string a_strInfo, object a_owner)
    {
        TimeItem item = new TimeItem(a_strName, a_strInfo, a_owner);
        lock (m_items)
        {
            m_items.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Takes the statistics recorded so far into the snapshot.
    /// </summary>
    public void CreateSnapShot()
    {
        lock (m_items)
        {
            m_snapShot.Clear();
            foreach (TimeItem item in m_items)
            {
                m_snapShot.Add(item.TimeStatistic.GetAllSpanInMS(CTimeHelper.TypeStatisticItem.Init).TrimEnd());
            }
        }
    }

    public void ResetPerfData()
    {
        lock (m_items)
        {
            m_items.Clear();
            m_snapShot.Clear();
        }
    }

    /// <summary>
    /// The lines of the snapshot, each preceded by the given header when it is not empty.
    /// </summary>
    public List<string> SaveSnapShot(string a_strHeader)
    {
        lock (m_items)
        {
            return m_snapShot.Select(line => string.IsNullOrEmpty(a_strHeader) ? line : a_strHeader + line).ToList();
        }
    }
}

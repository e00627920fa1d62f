using System.Diagnostics;
using System.Text;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Measures how long the steps of a job take, for the trace.
/// </summary>
public static class CTimeHelper
{
    /// <summary>
    /// Time: from a timer started with SetTimer; Single: a span of its own, e.g. one call;
    /// Average: spans of one step taken many times, reported as their mean by info.
    /// </summary>
    public enum TypeStatisticItem
    {
        Time,
        Single,
        Init,
        Average
    }

    /// <summary>
    /// The named spans of one job, e.g. "OpenTestFiles" with "_LoadFiles" and "_OverAll".
    /// </summary>
    public class Statistics
    {
        private readonly Dictionary<string, Stopwatch> m_Timers = new Dictionary<string, Stopwatch>();
        private readonly List<(TypeStatisticItem Type, string Name, string Info, TimeSpan Span)> m_Spans = new();

        public Statistics(string a_strName, bool a_bActive = true)
        {
            Name = a_strName;
            Active = a_bActive;
        }

        public string Name { get; }
        public bool Active { get; }

        public void SetTimer(string a_strName)
        {
            m_Timers[a_strName] = Stopwatch.StartNew();
        }

        /// <summary>
        /// Records the span of timer a_strName, or a_Span when given; a_strInfoExt is added to the info.
        /// </summary>
        public TimeSpan BuildTimeSpan(TypeStatisticItem a_Type, string a_strName, string a_strInfo = "", TimeSpan? a_Span = null, string a_strInfoExt = null)
        {
            TimeSpan span = a_Span ?? (m_Timers.TryGetValue(a_strName, out Stopwatch timer) ? timer.Elapsed : TimeSpan.Zero);
            a_strInfo = string.IsNullOrEmpty(a_strInfoExt) ? a_strInfo : (a_strInfo + " " + a_strInfoExt).Trim();
            if (Active)
            {
                m_Spans.Add((a_Type, a_strName, a_strInfo, span));
            }
            return span;
        }

        /// <summary>
        /// The recorded spans of a kind, one "name: n ms" line each (Average: one "info: n ms (count)"
        /// line per info).
        /// </summary>
        public string GetAllSpanInMS(TypeStatisticItem a_Type)
        {
            var text = new StringBuilder(Name + ":" + Environment.NewLine);
            if (a_Type == TypeStatisticItem.Average)
            {
                foreach (var group in m_Spans.Where(s => s.Type == a_Type).GroupBy(s => s.Info))
                {
                    text.AppendLine($"{group.Key}: {group.Average(s => s.Span.TotalMilliseconds):0} ms ({group.Count()})");
                }
                return text.ToString();
            }
            foreach (var span in m_Spans.Where(s => s.Type == a_Type))
            {
                text.AppendLine($"{span.Name}{(span.Info != "" ? " " + span.Info : "")}: {span.Span.TotalMilliseconds:0} ms");
            }
            return text.ToString();
        }
    }
}

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest
{
    /// <summary>
    /// Estimates how long the containers of a run take, from the mean of their tests' earlier runs;
    /// a control takes the sum of its sub-tests, each as often as it repeats.
    /// </summary>
    public class CCalcExecutionTimeV2
    {
        private readonly List<CExecutionContainerBase> m_Containers;
        private readonly Dictionary<string, TimeSpan?> m_Estimates = new Dictionary<string, TimeSpan?>();

        private CCalcExecutionTimeV2(List<CExecutionContainerBase> a_Containers)
        {
            m_Containers = a_Containers;
        }

        public static CCalcExecutionTimeV2 Create(List<CExecutionContainerBase> a_Containers)
        {
            return new CCalcExecutionTimeV2(a_Containers);
        }

        public void CalcExcecutionTimes()
        {
            m_Estimates.Clear();
            foreach (var container in m_Containers)
            {
                estimate(container);
            }
        }

        private TimeSpan? estimate(CExecutionContainerBase a_Container)
        {
            TimeSpan? time;
            if (a_Container is CExecutionContainerControl control)
            {
                var parts = control.ExecutionContainers.Select(estimate).ToList();
                time = parts.Any(p => p == null) ? null : TimeSpan.FromTicks(parts.Sum(p => p.Value.Ticks));
            }
            else
            {
                time = a_Container.TestData.ExecutionTimeStatistics.AverageExectionTime;
            }
            m_Estimates[a_Container.UniqueID] = time;
            return time;
        }

        /// <summary>
        /// The estimate of the container, e.g. "00:01:30", or "?" when a test never ran before.
        /// </summary>
        public string GetFormattedStringEstimateExcecutionTimeFrom(string a_strUniqueID)
        {
            return m_Estimates.TryGetValue(a_strUniqueID, out TimeSpan? time) && time != null ? time.Value.ToString(@"hh\:mm\:ss") : "?";
        }
    }
}

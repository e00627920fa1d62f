/*
 * CExecutionTime is one stored test run record; its duration is recomputed as FinishedAt minus
 * StartedAt whenever either timestamp changes through its setter. CExecutionTimeStatistics keeps
 * runs in start-time order in an observable collection and adds a deferred ordering by duration.
 * From these it derives last, average, min, max, population standard deviation, median and
 * quartile durations. Each statistic is cached in a field: a getter computes it on first read if
 * any run exists, and every collection change reruns all the calculations. Dispose detaches that
 * change handler.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.TurboDataSet.Attributes;
using System.Collections.ObjectModel;
using System.Data;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData
{
    public class CExecutionTime : CManagedTurboDataTable
    {
        public override string TableName => "CExecutionTime";

        public override object Clone()
        {
            return Clone<CExecutionTime>();
        }

        [CDateTimeColumn("StartedAt", Required = true)]
        public DateTime StartedAt
        {
            get => m_StartedAt;
            set
            {
                // Recalculation happens only on an actual change; writing the public m_ fields
                // directly skips it.
                if (m_StartedAt != value)
                {
                    m_StartedAt = value;
                    calculateExecutionTime();
                }
            }
        }
        public DateTime m_StartedAt;

        [CDateTimeColumn("FinishedAt", Required = true)]
        public DateTime FinishedAt
        {
            get => m_FinishedAt;
            set
            {
                if (m_FinishedAt != value)
                {
                    m_FinishedAt = value;
                    calculateExecutionTime();
                }
            }
        }
        /// <summary>
        /// Backs FinishedAt; see m_StartedAt.
        /// </summary>
        public DateTime m_FinishedAt;

        [CTurboDataSetColumn("TestRevision", Required = true, Default = -1)]
        public int TestRevision { get; set; }

        [CTurboDataSetColumn("Result", Required = true, Default = EExecutionStatus.NotRun)]
        public EExecutionStatus Result { get; set; }

        /// <summary>
        /// Not marked Required, unlike the other columns.
        /// </summary>
        [CTurboDataSetColumn("AllTestsExecuted", Default = true)]
        public bool AllTestsExecuted { get; set; }

        [CTimeSpanColumn("ExecutionTime", Required = true)]
        public TimeSpan? ExecutionTime
        {
            get => m_ExecutionTime;
            set
            {
                // The value is stored as given, so an assignment made after the timestamps
                // overrides the computed difference.
                m_ExecutionTime = value;
            }
        }
        public TimeSpan? m_ExecutionTime = null;

        [CTurboDataSetColumn("StartedBy", Required = true, Default = "")]
        public string StartedBy { get; set; } = "";

        private void calculateExecutionTime()
        {
            _ = StartedAt;
            _ = FinishedAt;

            // For example, 10:00:00 to 10:02:30 gives 00:02:30. While FinishedAt is still
            // DateTime.MinValue after StartedAt is set, the result is negative until FinishedAt
            // arrives.
            m_ExecutionTime = FinishedAt - StartedAt;
        }
    }

    public class CExecutionTimeStatistics : IDisposable, ICloneable
    {
        /// <summary>
        /// Cap used by AddExecutionTime only; the constructors keep every run they receive.
        /// </summary>
        private static readonly int N_SAVED_EXECUTION_TIMES = 16;

        public ObservableCollection<CExecutionTime> ExecutionsTimes { get; private set; }
        /// <summary>
        /// A deferred OrderBy over ExecutionsTimes, so each enumeration re-sorts and sees added or
        /// removed runs. Null durations sort first.
        /// </summary>
        public IOrderedEnumerable<CExecutionTime> ExecutionsTimesAscending { get; private set; }

        public CExecutionTimeStatistics(IXRIRIO.TurboDataSet.CTurboDataSet a_ds)
        {
            var et = CExecutionTime.LoadAsList<CExecutionTime>(a_ds).ToList();

            // Oldest start first, so index 0 is the run AddExecutionTime drops.
            et.Sort((CExecutionTime x, CExecutionTime y) => DateTime.Compare(x.StartedAt, y.StartedAt));

            ExecutionsTimes = new ObservableCollection<CExecutionTime>(et);

            ExecutionsTimesAscending = ExecutionsTimes.OrderBy(t => t.ExecutionTime);

            // Subscribing after filling means the initial load fires no event; statistics are then
            // computed lazily by the getters.
            ExecutionsTimes.CollectionChanged += ExecutionsTimes_CollectionChanged;
        }

        /// <summary>
        /// Used by Clone. The new instance holds the same CExecutionTime objects, not copies.
        /// </summary>
        public CExecutionTimeStatistics(IEnumerable<CExecutionTime> data)
        {
            ExecutionsTimes = new ObservableCollection<CExecutionTime>(data.OrderBy(t => t.StartedAt));

            ExecutionsTimesAscending = ExecutionsTimes.OrderBy(t => t.ExecutionTime);

            ExecutionsTimes.CollectionChanged += ExecutionsTimes_CollectionChanged;
        }

        /// <summary>
        /// Reruns all seven calculations on any add, remove or replace.
        /// </summary>
        private void ExecutionsTimes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            calculateAverageExecutionTime();
            calculateMaxExecutionTime();
            calculateMinExecutionTime();
            calculateStdDeviationExecutionTime();
            calculateMedianExecutionTime();
            calculateQ1ExecutionTime();
            calculateQ3ExecutionTime();
        }

        public TimeSpan? LastExectionTime
        {
            // Returns the run with the latest start, or null when there are none.
            get { return ExecutionsTimes.LastOrDefault()?.ExecutionTime; }
        }

        public TimeSpan? AverageExectionTime
        {
            get
            {
                // The cached value is reused until the collection handler recomputes it; with no
                // runs the getter returns null.
                if (m_AverageExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateAverageExecutionTime();

                return m_AverageExectionTime;
            }
            protected set => m_AverageExectionTime = value;
        }
        protected TimeSpan? m_AverageExectionTime = null;

        public TimeSpan? MaxExectionTime
        {
            get
            {
                if (m_MaxExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateMaxExecutionTime();

                return m_MaxExectionTime;
            }
            protected set => m_MaxExectionTime = value;
        }
        protected TimeSpan? m_MaxExectionTime = null;

        public TimeSpan? MinExectionTime
        {
            get
            {
                if (m_MinExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateMinExecutionTime();

                return m_MinExectionTime;
            }
            protected set => m_MinExectionTime = value;
        }
        protected TimeSpan? m_MinExectionTime = null;

        public TimeSpan? StdDeviationExectionTime
        {
            get
            {
                if (m_StdDeviationExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateStdDeviationExecutionTime();

                return m_StdDeviationExectionTime;
            }
            protected set => m_StdDeviationExectionTime = value;
        }
        protected TimeSpan? m_StdDeviationExectionTime = null;

        public TimeSpan? MedianExectionTime
        {
            get
            {
                if (m_MedianExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateMedianExecutionTime();

                return m_MedianExectionTime;
            }
            protected set => m_MedianExectionTime = value;
        }
        protected TimeSpan? m_MedianExectionTime = null;

        public TimeSpan? Q1ExectionTime
        {
            get
            {
                if (m_Q1ExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateQ1ExecutionTime();

                return m_Q1ExectionTime;
            }
            protected set => m_Q1ExectionTime = value;
        }
        protected TimeSpan? m_Q1ExectionTime = null;

        public TimeSpan? Q3ExectionTime
        {
            get
            {
                if (m_Q3ExectionTime == null && ExecutionsTimes.Count() > 0)
                    calculateQ3ExecutionTime();

                return m_Q3ExectionTime;
            }
            protected set => m_Q3ExectionTime = value;
        }
        protected TimeSpan? m_Q3ExectionTime = null;

        protected void calculateAverageExecutionTime()
        {
            // A run with no duration counts as 0 ms. For example, 100, 200 and null give 100 ms.
            AverageExectionTime = TimeSpan.FromMilliseconds(ExecutionsTimes.Average(t => t.ExecutionTime?.TotalMilliseconds ?? 0.0));
        }

        protected void calculateMaxExecutionTime()
        {
            // LINQ Max over nullable values ignores nulls. For example, 100, null and 300 give 300
            // ms.
            MaxExectionTime = ExecutionsTimes.Max(t => t.ExecutionTime);
        }

        protected void calculateMinExecutionTime()
        {
            MinExectionTime = ExecutionsTimes.Min(t => t.ExecutionTime);
        }

        protected void calculateStdDeviationExecutionTime()
        {
            // Refreshes the average first so the deviation uses the current mean.
            calculateAverageExecutionTime();

            // With a zero average the method returns without assigning, so the previous value
            // (null if never set) remains.
            if (AverageExectionTime == null || AverageExectionTime.Value.TotalMilliseconds == 0.0)
                return;

            var meanExectionTime = AverageExectionTime.Value.TotalMilliseconds;
            double sqDiffExectionTime = 0.0;

            foreach (var execT in ExecutionsTimes)
                sqDiffExectionTime += Math.Pow((execT.ExecutionTime?.TotalMilliseconds ?? 0.0) - meanExectionTime, 2);

            // Population form, dividing by n. For example, 100 and 300 ms give a mean of 200,
            // squared differences of 10000 each, 20000 / 2 = 10000, and a deviation of 100 ms.
            StdDeviationExectionTime = TimeSpan.FromMilliseconds(Math.Sqrt(sqDiffExectionTime / ExecutionsTimes.Count()));
        }

        protected void calculateMedianExecutionTime()
        {
            var count = ExecutionsTimes.Count();

            // Index = floor(n/2), clamped to n-1. For example, n=16 gives 8, n=4 gives 2, and
            // n=1 gives 0.
            int index = (int)Math.Floor(count * 0.5);
            if (index >= count)
                index = count - 1;
            // For an even count this picks the upper middle element without averaging, so for n=4
            // it is the third smallest.
            MedianExectionTime = ExecutionsTimesAscending.ElementAt(index).ExecutionTime;
        }

        protected void calculateQ1ExecutionTime()
        {
            var count = ExecutionsTimes.Count();

            // Index = floor(n/4), clamped to n-1. For example, n=16 gives 4 and n=4 gives 1.
            int index = (int)Math.Floor(count * 0.25);
            if (index >= count)
                index = count - 1;
            Q1ExectionTime = ExecutionsTimesAscending.ElementAt(index).ExecutionTime;
        }

        protected void calculateQ3ExecutionTime()
        {
            var count = ExecutionsTimes.Count();

            // Index = floor(3n/4), clamped to n-1. For example, n=16 gives 12, and n=4 gives 3.
            int index = (int)Math.Floor(count * 0.75);
            if (index >= count)
                index = count - 1;
            Q3ExectionTime = ExecutionsTimesAscending.ElementAt(index).ExecutionTime;
        }

        public void AddExecutionTime(CExecutionTime a_ExecutionTime)
        {
            // Keeps at most 16 runs by removing the earliest-started one first. The removal and
            // the add each raise CollectionChanged, so the statistics are recalculated twice.
            if (ExecutionsTimes.Count >= N_SAVED_EXECUTION_TIMES)
            {
                ExecutionsTimes.RemoveAt(0);
            }

            ExecutionsTimes.Add(a_ExecutionTime);

            ExecutionsTimesAscending = ExecutionsTimes.OrderBy(t => t.ExecutionTime);
        }

        public void Dispose()
        {
            // Unhooks the handler so collection changes no longer trigger recalculation.
            ExecutionsTimes.CollectionChanged -= ExecutionsTimes_CollectionChanged;
        }

        public object Clone()
        {
            // The cloned instance starts with empty caches and computes its statistics lazily.
            return new CExecutionTimeStatistics(ExecutionsTimes.AsEnumerable());
        }
    }
}

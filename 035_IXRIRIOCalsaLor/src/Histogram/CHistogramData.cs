/*
 * Groups the five histogram archives of one object, which share the same interval count: lifetime
 * with 1 set, day with 7, week with 4, month with 12 and year with 6. Each archive is created with
 * its own hex constant, its export name, the database and the remote control object, and archives
 * returns them read-only in that order.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CalsaLor.Histogram
{
    internal class CHistogramData
    {
        public const int HISTOGRAM_SIZE_LIFETIME = 1;
        public const int HISTOGRAM_SIZE_DAY = 7;
        public const int HISTOGRAM_SIZE_WEEK = 4;
        public const int HISTOGRAM_SIZE_MONTH = 12;
        public const int HISTOGRAM_SIZE_YEAR = 6;
        /// <summary>
        /// Type codes 1 to 5, in the same order as the archives list.
        /// </summary>
        public enum HistogramArchiveType : int
        {
            LIFETIME = 1,
            DAY = 2,
            WEEK = 3,
            MONTH = 4,
            YEAR = 5
        };

        private List<CHistogramArchive> m_Archives;

        public int intervalCount { get; private set; }

        private CHistogramArchive m_LifeTimeArchive;
        private CHistogramArchive m_DaysArchive;
        private CHistogramArchive m_WeeksArchive;
        private CHistogramArchive m_MonthsArchive;
        private CHistogramArchive m_YearsArchive;
        private int m_nObjectID;

        internal IList<CHistogramArchive> archives { get { return m_Archives.AsReadOnly(); } }
        public int objectID
        {
            get
            {
                    return m_nObjectID;
            }
        }

        /// <summary>
        /// intervalCount is assigned first because every archive receives it. The archives take the
        /// object ID straight from the argument, and objectID is stored after them.
        /// </summary>
        public CHistogramData(int a_nIntervalCount, int a_nObjectID, IBaseDatabase a_database, IApplicationControlManagerBase a_appRemoteControl)
        {
            this.intervalCount = a_nIntervalCount;
            this.m_LifeTimeArchive = new CHistogramArchive(HISTOGRAM_SIZE_LIFETIME, this.intervalCount, a_nObjectID, 0x1000, "Lifetime", a_database, a_appRemoteControl);
            this.m_DaysArchive = new CHistogramArchive(HISTOGRAM_SIZE_DAY, this.intervalCount, a_nObjectID, 0x2000, "Day", a_database, a_appRemoteControl);
            this.m_WeeksArchive = new CHistogramArchive(HISTOGRAM_SIZE_WEEK, this.intervalCount, a_nObjectID, 0x3000, "Week", a_database, a_appRemoteControl);
            this.m_MonthsArchive = new CHistogramArchive(HISTOGRAM_SIZE_MONTH, this.intervalCount, a_nObjectID, 0x4000, "Month", a_database, a_appRemoteControl);
            this.m_YearsArchive = new CHistogramArchive(HISTOGRAM_SIZE_YEAR, this.intervalCount, a_nObjectID, 0x5000, "Years", a_database, a_appRemoteControl);
            this.m_Archives = new List<CHistogramArchive> { m_LifeTimeArchive, m_DaysArchive, m_WeeksArchive, m_MonthsArchive, m_YearsArchive };

            this.m_nObjectID = a_nObjectID;
        }
    }
}

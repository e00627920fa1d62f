/*
 * Keeps one working date and converts between it and a 1-based day-of-year number by adding or
 * subtracting month lengths from January onward. It also keeps fixed-size tables of days off and
 * holiday ranges, which are sorted and purged in place. The holiday sort swaps entries in m_range,
 * m_holRange and m_MemberShipBuff together, so one index names the same holiday in all three.
 * Errors from building a DateTime are shown in a message box and not rethrown.
 */
using System;
using System.Windows;

namespace IXRIRIO.Trovis5576_TV4
{
    public class CTimeHelper_170
    {
        public int[] m_daysOff;
        public CRange_170[] m_range;
        /// <summary>
        /// Indexed in step with m_range: when two ranges swap places or merge, their entries here
        /// are swapped or cleared the same way.
        /// </summary>
        private int[] m_holRange;
        public byte[] m_MemberShipBuff;

        /// <summary>
        /// The working date. It starts at the current local time, and the day-of-year setters and
        /// SetDayAndMonth replace it.
        /// </summary>
        public DateTime m_sysTime;

        public CTimeHelper_170()
        {
            m_daysOff = new int[CGlobals.MAX_DAYSOFF];
            m_range = new CRange_170[CGlobals.MAX_HOL_RANGE];
            for (int x = 0; x < CGlobals.MAX_HOL_RANGE; x++)
            {
                // Both ends start at 400, above any day-of-year (at most 366), so unused slots
                // sort after real holidays.
                m_range[x] = new CRange_170(400, 400);
            }
            m_holRange = new int[CGlobals.MAX_HOL_RANGE];
            m_MemberShipBuff = new byte[10];
            m_sysTime = DateTime.Now;
        }

        public int GetDayOfCurrentYear()
        {
            int days = 0;
            int idx = 0;
            // Adds the lengths of all months before the current one, then the day of the month.
            // For example, 5 March in a leap year gives 31 + 29 + 5 = 65.
            while (m_sysTime.Month > (idx + 1))
                days += DateTime.DaysInMonth(m_sysTime.Year, ++idx);
            days += m_sysTime.Day;
            return days;
        }

        public void SetDayOfCurrentYear(int nDayOfYear)
        {
            int days = 0;
            int idx = 0;
            // Uses the year of DateTime.Now, not of m_sysTime. Day 366 in a non-leap year is
            // reduced to 365 (31 December).
            if (nDayOfYear == 366 && DateTime.IsLeapYear(DateTime.Now.Year) == false)
            {
                nDayOfYear--;
            }
            // Adds whole months until the running total reaches the target, so idx ends on the
            // month that holds it. For day 40 in a non-leap year this is 31, then 59, so idx = 2
            // and d = 40 + 28 - 59 = 9, which is 9 February at midnight. A value below 1 leaves
            // idx at 0, and the DaysInMonth call on the next use then throws outside the try.
            while (days < nDayOfYear)
                days += DateTime.DaysInMonth(DateTime.Now.Year, ++idx);
            int y = DateTime.Now.Year;
            int m = idx;
            int d = nDayOfYear + DateTime.DaysInMonth(DateTime.Now.Year, idx) - days;
            int hh = 0;
            int mm = 0;
            int s = 0;
            int dms = 0;

            try
            {
                m_sysTime = new DateTime(y, m, d, hh, mm, s, dms);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\r\nDay: " + d.ToString() + " Month: " + m.ToString());
            }
        }

        /// <summary>
        /// Both getters copy m_sysTime into the caller's variable and always return true.
        /// </summary>
        public bool GetOleDateTime(ref DateTime dateTime)
        {
            dateTime = m_sysTime;
            return true;
        }

        public bool GetDateTime(ref DateTime dateTime)
        {
            dateTime = m_sysTime;
            return true;
        }

        public bool FormatDateTime(ref string strText, int nDayOfYear, bool bKT = false)
        {
            bool fHad = false;
            int iMonth = 0;

            // Leap years are judged by the year of m_sysTime, unlike SetDayOfCurrentYear.
            if (nDayOfYear == 366 && DateTime.IsLeapYear(m_sysTime.Year) == false)
            {
                nDayOfYear--;
            }

            do
            {
                // Takes one month's length off the remaining days until the rest fits into the
                // current month. With bKT set, day 40 in a non-leap year becomes "9.2".
                int n = DateTime.DaysInMonth(m_sysTime.Year, iMonth + 1);
                if (n >= nDayOfYear)
                {
                    fHad = true;
                    if (bKT)
                        strText = string.Format("{0:d}.{1:d}", nDayOfYear, iMonth + 1);
                    else
                    {
                        string name;
                        string tmp = string.Empty;
                        name = string.Format("STR_M{0}",iMonth + 1);
                        if (IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString(name, ref tmp))
                        {
                            // The translated month template holds a %d placeholder, which is
                            // rewritten as {0} for string.Format. If the lookup fails, strText
                            // keeps its value and true is still returned.
                            tmp = tmp.Replace("%d","{0}");
                            strText = string.Format(tmp, nDayOfYear);
                        }
                    }
                }
                else
                {
                    nDayOfYear -= n;
                    iMonth++;
                }
            } while (fHad == false);

            return true;
        }

        public void SetDayAndMonth(int day, int month)
        {
            try
            {
                // Keeps the year and time of day. An impossible date such as 30 February shows a
                // message and leaves m_sysTime unchanged.
                m_sysTime = new DateTime(m_sysTime.Year, month, day, m_sysTime.Hour, m_sysTime.Minute, m_sysTime.Second,
                                         m_sysTime.Millisecond);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\r\nSetDayAndMonth --> Day: " + day.ToString() + " Month: " + month.ToString());
            }
        }

        public int GetDay()
        {
            return m_sysTime.Day;
        }

        public int GetMonth()
        {
            return m_sysTime.Month;
        }

        public void SortDayOff()
        {
            bool fSorted = true;

            // Bubble sort into ascending order. It repeats passes until one pass makes no swap,
            // and VALUE_EMPTY slots are sorted by their numeric value like any other entry.
            while (fSorted)
            {
                fSorted = false;
                for (int i = 0; i < CGlobals.MAX_DAYSOFF - 1; ++i)
                {
                    int val1 = m_daysOff[i];
                    int val2 = m_daysOff[i + 1];
                    if (val1 > val2)
                    {
                        m_daysOff[i] = val2;
                        m_daysOff[i + 1] = val1;
                        fSorted = true;
                    }
                }
            }
        }

        public void PurgeDayOff()
        {
            for (int i = 0; i < CGlobals.MAX_DAYSOFF - 1; i++)
            {
                // Keeps the first copy of each value and marks later duplicates VALUE_EMPTY
                // without moving the remaining entries.
                if (m_daysOff[i] == CGlobals.VALUE_EMPTY) continue;
                for (int j = i + 1; j < CGlobals.MAX_DAYSOFF; ++j)
                {
                    if (m_daysOff[j] == m_daysOff[i])
                        m_daysOff[j] = CGlobals.VALUE_EMPTY;
                }
            }
        }

        public void SortHoliday()
        {
            bool fSorted = true;
            while (fSorted)
            {
                fSorted = false;
                for (int i = 0; i < CGlobals.MAX_HOL_RANGE - 1; ++i)
                {
                    CRange_170 v1 = m_range[i];
                    CRange_170 v2 = m_range[i + 1];
                    // Orders the holidays by start day and applies the same swap to the two
                    // parallel arrays.
                    if (v1.m_begin > v2.m_begin)
                    {
                        m_range[i] = v2;
                        m_range[i + 1] = v1;
                        int t = m_holRange[i];
                        m_holRange[i] = m_holRange[i + 1];
                        m_holRange[i + 1] = t;
                        byte bb = m_MemberShipBuff[i];
                        m_MemberShipBuff[i] = m_MemberShipBuff[i + 1];
                        m_MemberShipBuff[i + 1] = bb;
                        fSorted = true;
                    }
                }
            }
        }

        private void PurgeHoliday()
        {
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE - 1; ++i)
            {
                bool fAgain = true;
                // Merges every later range that overlaps slot i into slot i, empties the merged
                // slot and zeroes its m_holRange entry. The scan over j repeats because a widened
                // range may now overlap a slot that was already passed.
                while (fAgain)
                {
                    fAgain = false;
                    for (int j = i + 1; j < CGlobals.MAX_HOL_RANGE; ++j)
                    {
                        if (m_range[i].IntersectRange(m_range[j]).IsRangeEmpty() == false)
                        {
                            m_range[i].Copy(m_range[i].UnionRange(m_range[j]));
                            m_range[j] = new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
                            m_holRange[j] = 0;
                            fAgain = true;
                        }
                    }
                }
            }
        }
    }
}

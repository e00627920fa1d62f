/*
 * Keeps a working date in m_sysTime and converts between it and day-of-year numbers. It can also
 * format a day-of-year as day and month text, either as numbers or through a translated month
 * string. The class holds a fixed-size list of days off and a fixed-size list of holiday ranges,
 * with two arrays that pair with the ranges by index. The sort and purge methods work in place and
 * never change array lengths, so removed entries stay as VALUE_EMPTY slots. When the DateTime
 * constructor fails in either setter, a message box is shown and m_sysTime keeps its old value.
 */
using System;

namespace IXRIRIO.Trovis5578_3_TV4
{
    public class CTimeHelper_170
    {
        /// <summary>
        /// Starts as all zeros; SortDayOff and PurgeDayOff reorder and blank entries in place.
        /// </summary>
        public int[] m_daysOff;
        public CRange_170[] m_range;
        /// <summary>
        /// Holds one value for each entry of m_range, at the same index; SortHoliday swaps it along
        /// with the range, and PurgeHoliday sets it to zero when its range is merged away.
        /// </summary>
        int[] m_holRange;
        /// <summary>
        /// SortHoliday swaps these bytes together with m_range, so index i in both arrays stays
        /// paired.
        /// </summary>
        public byte[] m_MemberShipBuff;
        /// <summary>
        /// The getters and FormatDateTime read this date and the setters write it; it starts as the
        /// local time at construction.
        /// </summary>
        public DateTime m_sysTime;

        public CTimeHelper_170()
        {
            m_daysOff = new int[CGlobals.MAX_DAYSOFF];
            m_range = new CRange_170[CGlobals.MAX_HOL_RANGE];
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                m_range[i] = new CRange_170(400, 400);
            }
            m_holRange = new int[CGlobals.MAX_HOL_RANGE];
            m_MemberShipBuff = new byte[10];
            m_sysTime = DateTime.Now;
        }


        /// <summary>
        /// Adds the lengths of all months before the current one, then the day of month. For
        /// example, 5 March in a non-leap year gives 31 + 28 + 5 = 64.
        /// </summary>
        public int GetDayOfCurrentYear()
        {
            int nTotCnt = 0;
            int nMonthCnt = 0;
            while (m_sysTime.Month > nMonthCnt + 1)
            {
                nTotCnt += DateTime.DaysInMonth(m_sysTime.Year, ++nMonthCnt);
            }

            return (nTotCnt + m_sysTime.Day);
        }

        /// <summary>
        /// Reverses GetDayOfCurrentYear, but takes the year from DateTime.Now rather than m_sysTime
        /// and sets the time of day to midnight. Valid input is 1 to 366. Values outside the year's
        /// range make DaysInMonth get month 0 or 13, which throws outside the try block.
        /// </summary>
        public void SetDayOfCurrentYear(int nDayOfYear)
        {
            int nTotCnt = 0;
            int nMonthCnt = 0;
            // Day 366 in a non-leap year is mapped to 365, as in FormatDateTime.
            if (nDayOfYear == 366 && !DateTime.IsLeapYear(DateTime.Now.Year))
            {
                nDayOfYear--;
            }
            // Adds whole months until the total reaches the target, so nMonthCnt ends on the month
            // that contains the day. For 64 in a non-leap year the totals are 31, 59 and 90, so
            // the month is 3.
            while (nTotCnt < nDayOfYear)
            {
                nTotCnt += DateTime.DaysInMonth(DateTime.Now.Year, ++nMonthCnt);
            }

            int retYear = DateTime.Now.Year;
            int retMonth = nMonthCnt;
            // Subtracts the days before that month from the target: 64 - (90 - 31) = 5, giving 5
            // March.
            int retDay = nDayOfYear - (nTotCnt - DateTime.DaysInMonth(DateTime.Now.Year, nMonthCnt));
            int retHour = 0;
            int retMinute = 0;
            int retSecond = 0;
            int retMilli = 0;

            try
            {
                m_sysTime = new DateTime(retYear, retMonth, retDay, retHour, retMinute, retSecond, retMilli);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\r\n" + "Day: " + retDay.ToString() + " Month: " + retMonth.ToString());
            }
        }

        /// <summary>
        /// Copies m_sysTime into the caller's variable and always returns true; GetDateTime does
        /// the same.
        /// </summary>
        public bool GetOleDateTime(ref DateTime dateTime)
        {
            dateTime = m_sysTime;
            return (true);
        }

        public bool GetDateTime(ref DateTime dateTime)
        {
            dateTime = m_sysTime;
            return (true);
        }

        /// <summary>
        /// Subtracts month lengths of m_sysTime's year until the rest fits into a month. With bKT
        /// the text is day.month, so 64 in a non-leap year gives 5.3. Otherwise the translated
        /// string STR_M3 is used, with %d replaced by the day. If the lookup fails, strText is left
        /// unchanged and the method still returns true.
        /// </summary>
        public bool FormatDateTime(ref string strText, int nDayOfYear, bool bKT = false)
        {
            bool bFound = false;
            int nMonth = 0;
            if (nDayOfYear == 366)
            {
                if (!(DateTime.IsLeapYear(m_sysTime.Year)))
                {
                    nDayOfYear--;
                }
            }

            do
            {
                // Input past the year's length moves nMonth to 12, and month 13 then throws here.
                // Zero or negative input fits January at once and is formatted unchanged.
                int nDaysInMonth = DateTime.DaysInMonth(m_sysTime.Year, nMonth + 1);
                if (nDaysInMonth >= nDayOfYear)
                {
                    bFound = true;
                    if (bKT)
                    {
                        strText = String.Format("{0:d}.{1:d}", nDayOfYear, nMonth + 1);
                    }
                    else
                    {
                        String strTmpText = String.Empty;
                        String strTmpId = String.Empty;
                        strTmpId = String.Format("STR_M{0}", nMonth + 1);
                        if (Trovis55xx.Globals.g_DBase.XMLGetTranslatedString(strTmpId, ref strTmpText))
                        {
                            strTmpText = strTmpText.Replace("%d", "{0}");
                            strText = String.Format(strTmpText, nDayOfYear);
                        }
                    }
                }
                else
                {
                    nDayOfYear -= nDaysInMonth;
                    nMonth++;
                }
            } while (!bFound);
            return true;
        }

        /// <summary>
        /// Keeps the year and the time of day. A pair that is not valid in that year, such as 30
        /// February, shows the message.
        /// </summary>
        public void SetDayAndMonth(int day, int month)
        {
            try
            {
                m_sysTime = new DateTime(m_sysTime.Year, month, day, m_sysTime.Hour, m_sysTime.Minute, m_sysTime.Second, m_sysTime.Millisecond);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\r\n" + "SetDayAndMonth --> Day: " + day.ToString() + " Month: " + month.ToString());
            }
        }

        public int GetDay()
        {
            return (m_sysTime.Day);
        }

        public int GetMonth()
        {
            return (m_sysTime.Month);
        }


        /// <summary>
        /// Bubble sort into ascending order over all slots, VALUE_EMPTY ones included, repeating
        /// passes until a pass makes no swap.
        /// </summary>
        public void SortDayOff()
        {
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                for (int i = 0; i < CGlobals.MAX_DAYSOFF - 1; i++)
                {
                    int nTmp = m_daysOff[i];
                    int nTmpNext = m_daysOff[i + 1];
                    if (nTmp > nTmpNext)
                    {
                        m_daysOff[i] = nTmpNext;
                        m_daysOff[i + 1] = nTmp;
                        bChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the first copy of each value and sets every later copy to VALUE_EMPTY, without
        /// closing gaps: 5, 5, 9, 5 becomes 5, EMPTY, 9, EMPTY.
        /// </summary>
        public void PurgeDayOff()
        {
            for (int i = 0; i < CGlobals.MAX_DAYSOFF - 1; i++)
            {
                if (m_daysOff[i] != CGlobals.VALUE_EMPTY)
                {
                    for (int j = i + 1; j < CGlobals.MAX_DAYSOFF; j++)
                    {
                        if (m_daysOff[j] == m_daysOff[i])
                        {
                            m_daysOff[j] = CGlobals.VALUE_EMPTY;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bubble sort of the ranges by their begin value; the range objects themselves change
        /// places.
        /// </summary>
        public void SortHoliday()
        {
            bool bChanged = true;
            while (bChanged)
            {
                bChanged = false;
                for (int i = 0; i < CGlobals.MAX_HOL_RANGE - 1; i++)
                {
                    CRange_170 currentRange = m_range[i];
                    CRange_170 nextRange = m_range[i + 1];

                    if (currentRange.m_begin > nextRange.m_begin)
                    {
                        m_range[i] = nextRange;
                        m_range[i + 1] = currentRange;

                        // m_holRange and m_MemberShipBuff get the same swap, so their entries stay
                        // with the moved range.
                        int holRange = m_holRange[i];
                        int nextHolRange = m_holRange[i + 1];
                        m_holRange[i] = nextHolRange;
                        m_holRange[i + 1] = holRange;

                        byte membership = m_MemberShipBuff[i];
                        m_MemberShipBuff[i] = m_MemberShipBuff[i + 1];
                        m_MemberShipBuff[i + 1] = membership;

                        bChanged = true;
                    }
                }
            }
        }

        private void PurgeHoliday()
        {
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE - 1; i++)
            {
                // The scan over j is repeated because a merge can widen m_range[i] until it
                // overlaps a range the scan has already passed.
                bool bChanged = true;
                while (bChanged)
                {
                    bChanged = false;
                    for (int j = i + 1; j < CGlobals.MAX_HOL_RANGE; j++)
                    {
                        if (!m_range[i].IntersectRange(m_range[j]).IsRangeEmpty())
                        {
                            // Copy writes the union into the existing object at slot i. Slot j
                            // gets a new empty range, and its m_holRange value is set to zero.
                            m_range[i].Copy(m_range[i].UnionRange(m_range[j]));
                            m_range[j] = new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
                            
                            m_holRange[j] = 0;
                            bChanged = true;
                        }
                    }
                }
            }
        }
    }
}

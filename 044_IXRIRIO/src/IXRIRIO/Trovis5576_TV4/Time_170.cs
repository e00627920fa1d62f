/*
 * Converts and edits day numbers, time values and lists of date ranges held in ITreeItem lists.
 * CRange_170 holds an inclusive begin/end pair and its "begin:end" text form. The static
 * CTimeFunctions methods read values in order through a CDataManager iterator, change them with
 * CTimeHelper_170 or a dialog, and write results back by resetting the iterator and inserting or
 * replacing strings. Two packed hex forms appear: one day/month byte pair per single day, and two
 * such pairs per range. GetDayOfYear turns a pair into a day number.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using System.Windows;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.GalvaVio;

namespace IXRIRIO.Trovis5576_TV4
{
    /// <summary>
    /// A pair of day numbers, with both ends inclusive as IsInRange shows. The fields are public,
    /// and methods in this file write them directly.
    /// </summary>
    public class CRange_170
    {
        public int m_begin;
        public int m_end;
        /// <summary>
        /// Both parameters default to 400, so new CRange_170() is (400, 400). UnionRange overwrites
        /// both fields of such an instance.
        /// </summary>
        public CRange_170(int begin = 400, int end = 400)
        {
            m_begin = begin;
            m_end = end;
        }
        /// <summary>
        /// Parses the "begin:end" text written by GetRange, so "12:40" gives (12, 40). Text without
        /// ':' gives (0, 0), and a non-numeric part makes Convert.ToInt32 throw.
        /// </summary>
        public CRange_170(string strRange)
        {
            int pos = strRange.IndexOf(':');
            m_begin = (pos < 0) ? (0) : Convert.ToInt32(strRange.Substring(0, pos));
            m_end   = (pos < 0) ? (0) : Convert.ToInt32(strRange.Substring(pos + 1));
        }
        public CRange_170(ref CRange_170 rangeSrc)
        {
            Copy(rangeSrc);
        }
        /// <summary>
        /// Empty means both ends equal CGlobals.VALUE_EMPTY, which is what IntersectRange returns
        /// for disjoint ranges.
        /// </summary>
        public bool IsRangeEmpty()
        {
            return ((m_begin == CGlobals.VALUE_EMPTY) && (m_end == CGlobals.VALUE_EMPTY));
        }
        /// <summary>
        /// Returns the overlap of two inclusive ranges, or (VALUE_EMPTY, VALUE_EMPTY) when they do
        /// not touch; ranges sharing one endpoint overlap on that day. The tests run from disjoint,
        /// to one containing the other, to partial overlap. For example, this (10, 50) and r (30,
        /// 80) pass the first four tests and give (30, 50) at the fifth, while r (60, 80) stops at
        /// the first.
        /// </summary>
        public CRange_170 IntersectRange(CRange_170 r)
        {
            if (m_end < r.m_begin) return new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
            if (r.m_end < m_begin) return new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
            if ((m_begin < r.m_begin || m_begin == r.m_begin) && m_end >= r.m_end) return new CRange_170(r.m_begin, r.m_end);
            if ((r.m_begin < m_begin || r.m_begin == m_begin) && r.m_end >= m_end) return new CRange_170(m_begin, m_end);
            if (m_begin <= r.m_begin) return new CRange_170(r.m_begin, m_end);
            if (r.m_end >= m_begin) return new CRange_170(m_begin, r.m_end);
            return new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
        }
        /// <summary>
        /// Spans from the smaller begin to the larger end, so (5, 10) and (20, 30) give (5, 30),
        /// including the gap between them.
        /// </summary>
        public CRange_170 UnionRange(CRange_170 r)
        {
	        CRange_170 u = new CRange_170();
	        u.m_begin = Math.Min(m_begin, r.m_begin);
	        u.m_end = Math.Max(m_end, r.m_end);
	        return u ;
        }
        /// <summary>
        /// Overwrites this instance from r and returns this, not a new object.
        /// </summary>
        public CRange_170 Copy(CRange_170 r)
        {
	        m_begin = r.m_begin;
	        m_end = r.m_end;
	        return this;
        }
        /// <summary>
        /// Inclusive at both ends: (10, 20) accepts 10 and 20 and rejects 9 and 21.
        /// </summary>
        public bool IsInRange(int value)
        {
            if (m_begin > value) return false;
            if (m_end < (value)) return false;
            return true;
        }
        /// <summary>
        /// Produces the text that the string constructor parses back. It always returns true.
        /// </summary>
        public bool GetRange(ref string strRange)
        {
	        strRange= string.Format("{0}:{1}", m_begin, m_end);
            return true;
        }
    }

    /// <summary>
    /// Static handlers that take the item list of one parameter and read its values in order
    /// through a CDataManager. Each one either returns display or raw text or writes edited values
    /// back into the list.
    /// </summary>
    public static class CTimeFunctions
    {
        /// <summary>
        /// Builds display text from three values: a "begin:end" text and separate begin and end day
        /// numbers. The combined text only decides whether the range is in use. The shown dates
        /// come from the separate values, each formatted when inside MIN_DAYYEAR..MAX_DAYYEAR and
        /// replaced by the translated STR_EMPTY otherwise. a_data needs at least two items because
        /// of the icon copy.
        /// </summary>
        public static TConvertInResult ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex; // to prevent loosing parameter icon for section with same name

            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString(); //begin:end
            string str1 = dataMngr.ExtractString(); //begin
            string str2 = dataMngr.ExtractString(); //end

            int pos = str.IndexOf(':');
            // A combined value without ':' is treated as STR_PARAMETER_NOTUSED, so the whole
            // result becomes the translated STR_EMPTY.
            if (pos < 0) str = CGlobals.STR_PARAMETER_NOTUSED;
            if (str != CGlobals.STR_PARAMETER_NOTUSED)
            {
                int begin;
                int end;
                if ((begin = Convert.ToInt32(str1)) >= CGlobals.MIN_DAYYEAR && begin <= CGlobals.MAX_DAYYEAR)
                    timeObject.FormatDateTime(ref str1, begin, false);
                else
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref str1);
                if ((end = Convert.ToInt32(str2)) >= CGlobals.MIN_DAYYEAR && end <= CGlobals.MAX_DAYYEAR)
                    timeObject.FormatDateTime(ref str2, end, false);
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref str2);
                }
                string block = string.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref block);
                str = String.Format(block, str1, str2);
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref str);
            }
            result.Value = str;
                
            return result;
        }

        /// <summary>
        /// Reads all three values of the range but returns only the first, the combined text,
        /// unchanged.
        /// </summary>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();
            string str1 = dataMngr.ExtractString();
            string str2 = dataMngr.ExtractString();
            return str;
        }

        /// <summary>
        /// Edits one day number through CSetDayDlg. An out-of-range stored value leaves timeObject
        /// on its initial date for the dialog. Months are zero-based in the dialog, hence the -1
        /// here and the +1 on the way back.
        /// </summary>
        public static CSimpleEditActionResult EditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            CSetDayDlg urlDlg = new CSetDayDlg();
            dataMngr.InitIterator();
            string strValue = dataMngr.ExtractString();
            urlDlg.m_strName = dataMngr.ExtractString();

            int nIndex = Convert.ToInt32(strValue);
            if (nIndex >= CGlobals.MIN_DAYYEAR && nIndex <= CGlobals.MAX_DAYYEAR)
                timeObject.SetDayOfCurrentYear(nIndex);

            urlDlg.m_day   = timeObject.GetDay();
            urlDlg.m_month = timeObject.GetMonth() - 1;

            // A minValue of exactly 0 on the first item makes the dialog call EmptyWaehlbar. If
            // empty is then chosen, "0" is stored.
            if (a_data[0].minValue == 0.0)
            {
                urlDlg.EmptyWaehlbar();
            }

            // A false or null dialog result returns false and leaves the data untouched. Otherwise
            // the new day number is inserted at the start of the list.
            bool? result = urlDlg.ShowDialog();
            if (result == false || result == null)
                return false;

            if (urlDlg.m_empty)
            {
                strValue = "0";
            }
            else
            {
                timeObject.SetDayAndMonth(urlDlg.m_day, urlDlg.m_month + 1);
                strValue = string.Format("{0}", timeObject.GetDayOfCurrentYear());
            }
            dataMngr.InitIterator();
            dataMngr.AddString(strValue, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);

            return true;
        }

        /// <summary>
        /// The whole part of nValue * FRAC gives the hours. The remainder of nValue divided by the
        /// steps per hour, (int)(1 / FRAC), times DEL gives the minutes. Both fill the translated
        /// STR_FORMAT_TIME pattern, and ConvertTimeToRaw and EditTime compute the inverse.
        /// </summary>
        public static TConvertInResult ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex; // to prevent loosing parameter icon for section with same name
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();
            int nValue = Convert.ToInt32(str);

            int hours;
            int mins = Convert.ToInt32((nValue % (int)(1 / CGlobals.FRAC)) * CGlobals.DEL);

            string strFormat = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strFormat);

            str = string.Format(strFormat,
                (hours = (int)(nValue * CGlobals.FRAC)),
                mins);

            result.Value = str;
            return result;
        }

        /// <summary>
        /// Takes a new begin from the first value and applies it to the "begin:end" text in the
        /// second value, keeping that text's end. Text without ':' starts as (0, 0), so it becomes
        /// the new begin followed by ":0". The rebuilt text is written at the position after the
        /// first value.
        /// </summary>
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            int i =  dataMngr.ExtractInt();
            string str = dataMngr.ExtractString();
            CRange_170 range = new CRange_170(str);
            range.m_begin = i;
            range.GetRange(ref str);
            dataMngr.InitIterator();
            dataMngr.MoveIterator(CGlobals.MOVEITERATOR_NEXT); //next value "end"
            dataMngr.AddString(str, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);

            return true;
        }

        /// <summary>
        /// Same as PostEditFerienA, but the first value replaces the end and the begin is kept.
        /// </summary>
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            int i =  dataMngr.ExtractInt();
            string str = dataMngr.ExtractString();
            CRange_170 range = new CRange_170(str);
            range.m_end = i;
            range.GetRange(ref str);
            dataMngr.InitIterator();
            dataMngr.MoveIterator(CGlobals.MOVEITERATOR_NEXT);
            dataMngr.AddString(str, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT); 

            return true;
        }

        /// <summary>
        /// Decodes a hex list of day/month byte pairs into day numbers. Every two hex characters
        /// form one byte, and byte i lands in buff[i / 2 % 20][i % 2]. For example, "0503" gives
        /// buff[0] = {5, 3}, which GetDayOfYear reads as day 5 of month 3. A trailing odd character
        /// is ignored, and bytes past the 40th wrap around and overwrite earlier slots.
        /// </summary>
        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            var buff = Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            Utility.FillArray2<byte>(buff, 0, new int[] { 20, 2 });

            dataMngr.InitIterator();
            var strBHolidays = dataMngr.ExtractString(); //list

            int nHolidaysLength = buff.Length * buff[0].Length;
            int nHolidaysMaxIndex = strBHolidays.Length / 2;
            for (int i = 0; i < nHolidaysMaxIndex; i++)
            {
                var strDescriptionHoliday = strBHolidays.Substring(i * 2, 2); // a buff item
                buff[i / (2) % (20)][i % (2)] = Convert.ToByte(strDescriptionHoliday, 16);
            }

            // Unfilled pairs stay {0, 0}, which GetDayOfYear turns into 0. Numbers outside the day
            // range are marked VALUE_EMPTY before PurgeDayOff and SortDayOff run.
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                timeObject.m_daysOff[i] = GetDayOfYear(buff[i][1], buff[i][0]);
                if (timeObject.m_daysOff[i] < CGlobals.MIN_DAYYEAR || timeObject.m_daysOff[i] > CGlobals.MAX_DAYYEAR)
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();
            // After sorting, any value still outside the range is written as 0, so each slot
            // yields one inserted value in sorted order.
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                if (timeObject.m_daysOff[i] < CGlobals.MIN_DAYYEAR || timeObject.m_daysOff[i] > CGlobals.MAX_DAYYEAR)
                {
                    timeObject.m_daysOff[i] = 0;
                }

                dataMngr.AddString(timeObject.m_daysOff[i], CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
            }

            // InitIterator returns to the first value, and REPLACE writes the original hex list
            // there again.
            dataMngr.InitIterator();
            dataMngr.AddString(strBHolidays, 0, CGlobals.ADDSTRINGFLAGS.REPLACE); 

            return true;
        }

        /// <summary>
        /// Decodes a 40-byte hex list into date ranges. Byte i goes to buff[i / 4 % 10][i / 2 %
        /// 2][i % 2], so each range takes four bytes: begin day, begin month, end day, end month.
        /// For example, "01031f03" gives range 0 from day 1 of month 3 to day 31 of month 3.
        /// UpdateFerien then writes the ranges, and the hex list is restored as the first value.
        /// </summary>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string str;

            var buff = Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(buff, 0, new int[] { 10, 2, 2 });

            dataMngr.InitIterator();
            str = dataMngr.ExtractString(); //list

            int nHolidaysLength1 = buff.Length * buff[0].Length * buff[0][0].Length;
            int nHolidaysMaxIndex1 = str.Length / 2;
            for (int i = 0; i < nHolidaysMaxIndex1; i++)
            {
                string strDescriptionHoliday1 = str.Substring(i * 2 , 2); // a buff item
                buff[i / (4) % (10)][i / (2) % (2)][i % (2)] = Convert.ToByte(strDescriptionHoliday1, 16);
            }

            CRange_170 wholeYear = new CRange_170(CGlobals.MIN_DAYYEAR, CGlobals.MAX_DAYYEAR);

            for (var i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                timeObject.m_range[i].m_begin = GetDayOfYear(buff[i][0][1], buff[i][0][0]);
                timeObject.m_range[i].m_end = GetDayOfYear(buff[i][1][1], buff[i][1][0]);

                // Only the emptiness of the intersection is used. A range wholly outside
                // MIN_DAYYEAR..MAX_DAYYEAR becomes (0, 0), while one that merely reaches past an
                // end is kept unclipped.
                CRange_170 range = wholeYear.IntersectRange(timeObject.m_range[i]);
                if (range.IsRangeEmpty()) timeObject.m_range[i] = new CRange_170(0, 0);
            }

            UpdateFerien(ref dataMngr, timeObject);

            dataMngr.InitIterator();
            dataMngr.AddString(str, 0, CGlobals.ADDSTRINGFLAGS.REPLACE); 

            return true;
        }

        /// <summary>
        /// Writes three values per range at the current iterator position: begin, end and the
        /// "begin:end" text. Ranges that do not touch the year are first cleared to (0, 0). The
        /// caller positions the iterator beforehand.
        /// </summary>
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            CRange_170 wholeYear = new CRange_170(CGlobals.MIN_DAYYEAR, CGlobals.MAX_DAYYEAR);

            for (var i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                CRange_170 range = wholeYear.IntersectRange(timeObject.m_range[i]);
                if (range.IsRangeEmpty()) timeObject.m_range[i] = new CRange_170(0, 0);
                dataMngr.AddString(timeObject.m_range[i].m_begin, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
                dataMngr.AddString(timeObject.m_range[i].m_end, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
                string strRange = string.Empty;
                timeObject.m_range[i].GetRange(ref strRange);
                dataMngr.AddString(strRange, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
            }

            return true;
        }
    
        /// <summary>
        /// Discards the first value, concatenates the next 28 values in order, and inserts the
        /// joined text at the start of the list.
        /// </summary>
        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            #region WriteTProgs data later

            dataMngr.InitIterator();
            var str = dataMngr.ExtractString(); //list
            str = string.Empty;
            for (int i = 0; i < 24 + 4; i++)
            {
                str += dataMngr.ExtractString();
            }
            dataMngr.InitIterator();
            dataMngr.AddString(str, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT); 

			#endregion 

            return true;
        }

        /// <summary>
        /// The reverse of PostEditFTArray. It reads MAX_DAYSOFF day numbers, marks out-of-range
        /// ones VALUE_EMPTY, then purges and sorts them. It rewrites them from the start with
        /// out-of-range ones as 0, and then appends the packed hex list.
        /// </summary>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string str, str2, str3;
            int end;

            var buff = Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            Utility.FillArray2<byte>(buff, 0, new int[] { 20, 2 });
            dataMngr.InitIterator();
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                timeObject.m_daysOff[i] = dataMngr.ExtractInt();
                if (timeObject.m_daysOff[i] < CGlobals.MIN_DAYYEAR || timeObject.m_daysOff[i] > CGlobals.MAX_DAYYEAR)
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();
            dataMngr.InitIterator();
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                if (timeObject.m_daysOff[i] < CGlobals.MIN_DAYYEAR || timeObject.m_daysOff[i] > CGlobals.MAX_DAYYEAR)
                {
                    timeObject.m_daysOff[i] = 0;
                }
                str2 = string.Empty;
                end = timeObject.m_daysOff[i];
                if (end != 0)
                {
                    // The part before '.' goes to byte 0 and the part after it to byte 1, the
                    // order in which PostEditFTArray reads day and month back. Slots holding 0
                    // keep the bytes 00 00.
                    timeObject.FormatDateTime(ref str2, end, true);  //format : day:month
                    int index = str2.IndexOf('.');
                    buff[i][0] = Convert.ToByte(str2.Substring(0, index));
                    buff[i][1] = Convert.ToByte(str2.Substring(index + 1, str2.Length - (index + 1)));
                }
                dataMngr.AddString(timeObject.m_daysOff[i], CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
            }

            // Writes all 40 bytes as two lowercase hex digits each, 80 characters, in the buff[i /
            // 2 % 20][i % 2] order that PostEditFTArray decodes. Day 5 of month 3 in slot 0 starts
            // the text with "0503".
            str = string.Empty;
            var nHolidaysLength = buff.Length * buff[0].Length;

            for (int i = 0; i < nHolidaysLength; i++)
            {
                str3 = string.Empty;
                str3 = string.Format("{0:x2}", buff[i / 2 % (20)][i % (2)]);
                str += str3;
            }
            dataMngr.AddString(str, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);

            return true;
        }

        /// <summary>
        /// The inverse of ConvertTimeToProcessed: hours times steps per hour, plus minutes divided
        /// by DEL. The text must contain ':', because with none IndexOf gives -1 and Substring
        /// throws.
        /// </summary>
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();
            int pos = str.IndexOf(':');

            int nValue = Convert.ToInt32(Convert.ToInt32(str.Substring(0, pos)) * (int)((1 / CGlobals.FRAC)) + Convert.ToInt32(str.Substring(pos + 1)) / CGlobals.DEL);
            str = string.Format("{0}", nValue);
            return str;
        }

        /// <summary>
        /// Edits one range and one membership byte through CSetFerienDlg_130. It reads the
        /// "begin:end" text, separate begin and end values, a hex string of up to ten membership
        /// bytes, and a list index that is reset to 0 when outside 0..9. Only the byte at that
        /// index is shown and changed. All ten bytes are re-encoded, and the period, begin, end and
        /// hex string are inserted back in that order, without the index.
        /// </summary>
        public static CSimpleEditActionResult EditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Byte[] nMemberShip = new Byte[10]; //all
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            CSetFerienDlg_130 urlDlg = new CSetFerienDlg_130();
            urlDlg.m_iReglerID = 5576;

            dataMngr.InitIterator();
            string strPeriod = dataMngr.ExtractString(); //period or out of range
            string strFrom   = dataMngr.ExtractString(); //from begin
            string strTo     = dataMngr.ExtractString(); //to end
            string strBuff   = dataMngr.ExtractString();
            int nList        = dataMngr.ExtractInt();
            if (nList < 0 || nList > 9) nList = 0;

            int nLength = nMemberShip.Length;
            Utility.FillArray1<byte>(nMemberShip, 0);
            int nBuffMaxIndex = strBuff.Length / 2;
            for (int i = 0; i < nBuffMaxIndex; i++) // get precise memberships
            {
                string strHex = strBuff.Substring(i * 2, 2);
                nMemberShip[i] = Convert.ToByte(strHex, 16);
            }
            int pos = strPeriod.IndexOf(':');
            // The combined text is used when it contains ':'; otherwise the separate values are
            // used.
            int begin = (pos >= 0) ? Convert.ToInt32(strPeriod.Substring(0, pos)) : Convert.ToInt32(strFrom);
            int end =   (pos >= 0) ? Convert.ToInt32(strPeriod.Substring(pos + 1)) : Convert.ToInt32(strTo);
            if (begin >= CGlobals.MIN_DAYYEAR && begin <= CGlobals.MAX_DAYYEAR)
                timeObject.SetDayOfCurrentYear(begin);
            urlDlg.m_day1 = timeObject.GetDay();
            urlDlg.m_month1 = timeObject.GetMonth() - 1;
            // An out-of-range end leaves timeObject on the begin date, or on its initial date, and
            // the dialog shows that as the second date.
            if (end >= CGlobals.MIN_DAYYEAR && end <= CGlobals.MAX_DAYYEAR)
                timeObject.SetDayOfCurrentYear(end);
            urlDlg.m_day2 = timeObject.GetDay();
            urlDlg.m_month2 = timeObject.GetMonth() - 1;
            urlDlg.m_memByte = nMemberShip[nList];

            try
            {
                urlDlg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
            }

            // If the dialog threw, the error is shown and the dialog is then judged by its
            // DialogResult, so any result other than true returns false without writing.
            if (urlDlg.DialogResult == false || urlDlg.DialogResult == null)
                return false;

            nMemberShip[nList] = urlDlg.m_memByte;

            strBuff = string.Empty;
            for (int i = 0; i < nLength; i++)
            {
                string str = string.Empty;
                str = string.Format("{0:x2}", nMemberShip[i]);
                strBuff += str;
            }

            try
            {
                // If SetDayAndMonth throws, the error is shown and nothing is written back.
                timeObject.SetDayAndMonth(urlDlg.m_day1, urlDlg.m_month1 + 1);
                strFrom = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                timeObject.SetDayAndMonth(urlDlg.m_day2, urlDlg.m_month2 + 1);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + urlDlg.m_day1 + "\r\n" + urlDlg.m_month1 + "\r\n" + urlDlg.m_day2 + "\r\n" + urlDlg.m_month2);
                return false;
            }
            strTo = string.Format("{0}", timeObject.GetDayOfCurrentYear());

            strPeriod = strFrom + ":" + strTo;

            dataMngr.InitIterator();
            dataMngr.AddString(strPeriod, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
            dataMngr.AddString(strFrom, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT); 
            dataMngr.AddString(strTo, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT); 
            dataMngr.AddString(strBuff, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT); 

            return true;
        }
        
        /// <summary>
        /// Shows the stored time in STR_FORMAT_TIME form, then parses the dialog text as hours
        /// before ':' and minutes after it. Minutes divided by DEL are truncated to a whole step
        /// before being added to hours times steps per hour.
        /// </summary>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CSetTimeDlg urlDlg = new CSetTimeDlg();
            dataMngr.InitIterator();
            string strValue = dataMngr.ExtractString();
            urlDlg.m_strName = dataMngr.ExtractString();

            int nValue = Convert.ToInt32(strValue);
            
            int mins = Convert.ToInt32((nValue % (int)(1 / CGlobals.FRAC)) * CGlobals.DEL);

            string strFormat = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strFormat);

            urlDlg.m_strTime = string.Format(strFormat,
                (int)(nValue * CGlobals.FRAC),
                mins);

            bool? result = urlDlg.ShowDialog();
            if (result == false || result == null)
                return false;
            

            dataMngr.InitIterator();
            int nSepIndex = urlDlg.m_strTime.IndexOf(':');
            nValue = Convert.ToInt32(urlDlg.m_strTime.Substring(0, nSepIndex)) * (int)((1 / CGlobals.FRAC)) +
                (int)(Convert.ToInt32(urlDlg.m_strTime.Substring(nSepIndex + 1)) / CGlobals.DEL);

            strValue = string.Format("{0}", nValue);
            dataMngr.AddString(strValue, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);
            return true;
        }

        /// <summary>
        /// Adds the lengths of the months before nMonth in the current year to nDay, so the result
        /// depends on DateTime.Now. Month 3 day 5 gives 31 + 28 + 5 = 64, or 65 in a leap year.
        /// Month 0 or 1 adds nothing. Month 14 day 2 gives 365 + 2 = 367 in a non-leap year,
        /// because DaysInMonth throws at 13 and the exception is swallowed. The day is not checked
        /// against the month.
        /// </summary>
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            var nNum = 1;
            var result = 0;

            var local = DateTime.Now;
            try
            {
                while (nNum < nMonth)
                {
                    result += DateTime.DaysInMonth(local.Year, nNum);
                    nNum++;
                }
            }
            catch (Exception) { }
            result += nDay;

            return result;
        }

        public static string ConvertDayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();
            string unit = dataMngr.ExtractString(); // to suppress string merging for unit

            // The result is the extracted value.
            str = string.Format("{0}", str);

            return str;
        }
        /// <summary>
        /// Displays the second of three values as a date when it lies in MIN_DAYYEAR..MAX_DAYYEAR,
        /// and as the translated STR_EMPTY otherwise. If the value is not numeric, the error is
        /// shown and the raw text becomes the result.
        /// </summary>
        public static TConvertInResult ConvertDayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            TConvertInResult result = new TConvertInResult();
            result.iconIndex = a_data[1].iconIndex; // to prevent loosing parameter icon for section with same name
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();
            string str1 = dataMngr.ExtractString();
            string str2 = dataMngr.ExtractString();
            
            str = str1; //do not merge
            try
            {
                int nValue = Convert.ToInt32(str);
                if (nValue >= CGlobals.MIN_DAYYEAR && nValue <= CGlobals.MAX_DAYYEAR)
                {
                    timeObject.FormatDateTime(ref str, nValue, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref str);
                }
            }catch(Exception ex)
            {
                MessageBox.Show(ex.Message + " : value : " + str + " " + ex.StackTrace);
            }
            
            result.Value = str;
            return result;
        }
    }
}

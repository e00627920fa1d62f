/*
 * Static helpers for a controller's time, holiday and register parameters. They convert between
 * raw values kept in a list of tree items and display strings, dialog input and packed hex byte
 * strings. Each method wraps the items in a CDataManager, reads them in order with Extract* calls,
 * then resets or moves the iterator and writes results back with AddString. The write order must
 * therefore match the item layout the reads assumed. Day values are days of the year clamped to
 * 1..366, time values are raw counts scaled through CGlobals.FRAC and CGlobals.DEL, and 16-bit
 * register values have their two bytes swapped when packed into hex text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXRIRIO.GalvaVio;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis55xxGUIs;
using System.Linq;
using System.Diagnostics;
using IXRIRIO.TV4Interfaces;
using System.Windows;
namespace IXRIRIO.Trovis5573_TV4
{
    /// <summary>
    /// Only static members are used from outside; the private constructor below stops instances
    /// being created outside the class.
    /// </summary>
    public class CTime
    {
        private CTime()
        {
        }

        /// <summary>
        /// Parses strData as consecutive two-character hex bytes into Buff. For example, "0A1F"
        /// gives Buff[0]=10 and Buff[1]=31. An odd length returns false before Buff is touched.
        /// </summary>
        private bool SetBits(ref string strData, ref byte[] Buff)
        {
            // Buff size must be min strData length/2
            int iLen = strData.Length;
            if ((iLen % 2) != 0)
                return false;
            
            int bLen = iLen/2;
            for (int i = 0; i < bLen; i++)
            {
                string hexByte = strData.Substring(i * 2, 2);
                Buff[i] = Convert.ToByte(hexByte, 16);
            }
            return true;
        }

        /// <summary>
        /// Reads MAX_HOL_RANGE holiday ranges, then one membership hex string, from the current
        /// iterator position. The caller must call InitIterator first. Returns true in every path;
        /// a null membership string leaves m_MemberShipBuff as it was.
        /// </summary>
        static public bool ExtractFerien_170(CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            CRange_170 fTot = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                // Each range takes three items, matching the begin, end, range-string triple
                // written by UpdateFerien_170. The two numeric items are stepped over and only the
                // range string is parsed.
                dataMngr.MoveIterator(1);
                dataMngr.MoveIterator(1);
                string s = dataMngr.ExtractString();
                timeObject.m_range[i] = new CRange_170(s);
                // An empty intersection with 1..366 means the range lies wholly outside valid
                // days, so both ends become VALUE_EMPTY.
                CRange_170 cc = fTot.IntersectRange(timeObject.m_range[i]);
                if (cc.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
            }
            string strData = dataMngr.ExtractString();
            if (strData == null)
                return true;

            int length = timeObject.m_MemberShipBuff.Length;
            // The buffer is cleared first, so a string shorter than the buffer leaves the trailing
            // bytes at zero. A string encoding more bytes than the buffer holds would index past
            // its end.
            Array.Clear(timeObject.m_MemberShipBuff, 0, length);
            int len = strData.Length / 2;
            for (int i = 0; i < len; i++)
            {
                string hexByte = strData.Substring(i * 2, 2);
                timeObject.m_MemberShipBuff[i] = Convert.ToByte(hexByte, 16);
            }
            return true;
        }

        /// <summary>
        /// Sums the lengths of all months before nMonth in the current year, then adds nDay. Month
        /// 3, day 5 gives 31+28+5=64 in a common year and 65 in a leap year, so the result depends
        /// on the year of DateTime.Now.
        /// </summary>
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            int nCount = 1;
            int nDayCount = 0;
            DateTime dtTime = DateTime.Now;
            try
            {
                // Month 0 or 1 skips the loop and returns nDay alone. A month above 13 makes
                // DaysInMonth throw at month 13. The exception is caught, so 365 or 366 plus nDay
                // is returned, and callers then treat that as out of range.
                while (nCount < nMonth)
                {
                    nDayCount = nDayCount + DateTime.DaysInMonth(dtTime.Year, nCount);
                    nCount++;
                }
            }
            catch (Exception ex)
            {
            }
            nDayCount = nDayCount + nDay;

            return nDayCount;
        }

        /// <summary>
        /// Writes each range as three items: begin, end, and the text from GetRange. A range that
        /// misses 1..366 is reset to (0,0) first, so all three items show zero. This is the layout
        /// ExtractFerien_170 reads back.
        /// </summary>
        public static bool UpdateFerien_170(ref CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            CRange_170 fTot = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                CRange_170 cc = fTot.IntersectRange(timeObject.m_range[i]);
                if (cc.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);
                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);
                string strData = string.Empty;
                timeObject.m_range[i].GetRange(ref strData);
                dataMngr.AddString(strData, 2, 0);
            }
            return true;
        }

        /// <summary>
        /// Normalises the day-off list and also packs it as day/month bytes. It reads MAX_DAYSOFF
        /// day numbers and marks invalid ones VALUE_EMPTY. After PurgeDayOff and SortDayOff it
        /// rewrites the same items in the new order. It then appends one hex string of (day, month)
        /// byte pairs as the next item.
        /// </summary>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string s, sMonth;
            int len;

            // The table is 20 rows of 2 bytes, zero-filled. MAX_DAYSOFF must not exceed 20. Rows
            // for empty slots stay zero and encode as "0000".
            byte[][] Boffs = Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            Utility.FillArray2<byte>(Boffs, 0, new int[] { 20, 2 });
            dataMngr.InitIterator();
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; ++i)
            {
                timeObject.m_daysOff[i] = dataMngr.ExtractInt();
                if (timeObject.m_daysOff[i] < 1 || timeObject.m_daysOff[i] > 366)
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();		             //and sort
            // Resetting the iterator makes the sorted values overwrite the very items just read.
            dataMngr.InitIterator();
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; ++i)
            {
                // After sorting, any slot still outside 1..366, such as a VALUE_EMPTY entry, is
                // stored as 0. Its byte row is left at zero.
                if (timeObject.m_daysOff[i] < 1 || timeObject.m_daysOff[i] > 366)
                {
                   timeObject.m_daysOff[i] = 0;
                }
                s = string.Empty;
                if (timeObject.m_daysOff[i] != 0)
                {
                    timeObject.FormatDateTime(ref s, timeObject.m_daysOff[i], true);
                    // FormatDateTime with true yields text with a dot. The part before the dot is
                    // stored in column 0 and the part after it in column 1; PostEditFTArray reads
                    // these back as day and month. For example, "24.12" stores {24, 12}.
                    int afterDot = s.IndexOf('.');
                    Boffs[i][0] = Convert.ToByte(s.Substring(0, afterDot));
                    Boffs[i][1] = Convert.ToByte(s.Substring(afterDot + 1, s.Length - afterDot - 1));
                }
                dataMngr.AddString(timeObject.m_daysOff[i], 2, 0);
            }
            s = string.Empty;
            // 20×2 = 40 bytes. Index i maps to row i/2 and column i%2, so the output is row-major
            // with 80 hex characters. The row {24, 12} contributes "180c".
            len = Boffs.Length * Boffs[0].Length;
            for (int i = 0; i < len; i++)
            {
                sMonth = string.Empty;
                sMonth = String.Format("{0:x2}", Boffs[(i / 2) % 20][i % 2]);
                s += sMonth;
            }
            dataMngr.AddString(s, 2, 0);
            return true;
        }

        /// <summary>
        /// Shows the raw time value from the first item as hours and minutes in a dialog, titled by
        /// the second item, and writes the edited value back to the first item. It returns false
        /// without writing when the dialog is not confirmed.
        /// </summary>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CSetTimeDlg dlgTime = new CSetTimeDlg();
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            dlgTime.m_strName = dataMngr.ExtractString();
            // A non-numeric first item makes Convert.ToInt32 throw a FormatException before the
            // dialog opens.
            int nValue = Convert.ToInt32(s);
            // mins is the remainder of the raw value within one hour, scaled by DEL into minutes.
            // The hour part is nValue * FRAC truncated to an int.
            int mins = Convert.ToInt32((nValue % (int)(1 / CGlobals.FRAC)) * CGlobals.DEL);
            string format = string.Empty;
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref format);
            // The translated format receives hours as argument 0 and minutes as argument 1. For
            // illustration, with FRAC 0.1 and DEL 6, raw 75 shows as 7 hours and 5*6=30 minutes.
            dlgTime.m_strTime = string.Format(format, (int)(nValue * CGlobals.FRAC), mins);
      
            if (dlgTime.ShowDialog() != true)
                return false;

            dataMngr.InitIterator();
            // The edited text must contain ':'. Without one, IndexOf returns -1 and the Substring
            // call below throws.
            int i = dlgTime.m_strTime.IndexOf(':');

            // Reverses the display conversion: hours times the counts per hour, plus minutes
            // divided by DEL and truncated. With the illustrative FRAC 0.1 and DEL 6, "7:30" gives
            // 70+5=75. Minutes that are not a multiple of DEL fall to the step below.
            nValue = (Convert.ToInt32(dlgTime.m_strTime.Substring(0, i)) * (int)(1 / CGlobals.FRAC) + (int)(Convert.ToInt32(dlgTime.m_strTime.Substring(i + 1)) / CGlobals.DEL));
     
            s = string.Format("{0}", nValue);
            // The iterator was reset above, so the new value replaces the first item; the name
            // item is not rewritten.
            dataMngr.AddString(s, 2, 0);

             return true;
        }

        /// <summary>
        /// Converts "hours:minutes" text from the first item to the raw count, using the same
        /// formula as EditTime. Here the whole sum goes through Convert.ToInt32, which rounds to
        /// nearest when DEL is a floating value. EditTime truncates the minute part instead. Text
        /// without ':' makes Substring throw.
        /// </summary>
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            int i = s.IndexOf(':');
            int nValue = Convert.ToInt32(Convert.ToInt32(s.Substring(0, i)) * (int)(1 / CGlobals.FRAC) + Convert.ToInt32(s.Substring(i + 1)) / CGlobals.DEL);
            s = string.Format("{0}", nValue);

            return s;
        }

        /// <summary>
        /// Formats a raw time count from the first item as translated hours-and-minutes text. This
        /// is the same conversion EditTime uses to fill its dialog.
        /// </summary>
        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string t = dataMngr.ExtractString();

            int nValue = Convert.ToInt32(t);
            int mins = Convert.ToInt32((nValue % (int)(1 / CGlobals.FRAC)) * CGlobals.DEL);
            string format = string.Empty;
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref format);
            t = string.Format(format, (int)(nValue * CGlobals.FRAC), mins);

            return t;
        }

        /// <summary>
        /// Builds the display text for one holiday block from three items: range string, begin day
        /// and end day. The icon index is copied from the second item.
        /// </summary>
        public static TConvertInResult ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            TConvertInResult convResult; convResult = new TConvertInResult();
            convResult.iconIndex = a_data[1].iconIndex;
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            string t = dataMngr.ExtractString();
            string u = dataMngr.ExtractString();
            //형식
            int i = s.IndexOf(':');
            // Only the presence of ':' in the range string decides whether the block is in use.
            // The dates shown come from the separate begin and end items.
            if (i < 0)
                s = CGlobals.STR_PARAMETER_NOTUSED;
            if (s != CGlobals.STR_PARAMETER_NOTUSED)
            {
                // Begin and end must be numeric text or Convert.ToInt32 throws. Values outside
                // 1..366 are shown as the translated empty text, while the other end still shows
                // its date.
                int a = Convert.ToInt32(t);
                int b = Convert.ToInt32(u);
                if (a >= 1 && a <= 366)
                {
                    timeObject.FormatDateTime(ref t, a, false);
                }
                else
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref t);
                if (b >= 1 && b <= 366)
                {
                    timeObject.FormatDateTime(ref u, b, false);
                }
                else
                {
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref u);
                }
                string format = string.Empty;
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref format);
                s = String.Format(format, t, u);
            }
            else
            {
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref s);
            }
            convResult.Value = s;
            return convResult;
        }

        /// <summary>
        /// Returns the first item's range string unchanged. The two further reads only advance the
        /// iterator.
        /// </summary>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            string t = dataMngr.ExtractString();
            string u = dataMngr.ExtractString();

            return s;
        }

        /// <summary>
        /// Edits one holiday block and one membership byte in a dialog. Items are read in order:
        /// range string, begin day, end day, membership hex string, and index. On confirmation the
        /// first four items are rewritten; the index item is left as is.
        /// </summary>
        public static CSimpleEditActionResult EditFerien_170(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            byte[] Bval = new byte[10];
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            CSetFerienDlg_130 dlgFerien = new CSetFerienDlg_130();
            dlgFerien.m_iReglerID = 5573;
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();
            string s1 = dataMngr.ExtractString();
            string s2 = dataMngr.ExtractString();
            string sStr = dataMngr.ExtractString();
            int i = dataMngr.ExtractInt();

            // The index selects which of the 10 membership bytes the dialog edits. Values outside
            // 0..9 fall back to byte 0.
            if (i < 0 || i > 9)
                i = 0;

            int max = Bval.Length;
            Utility.FillArray1<byte>(Bval, 0);
            // The membership string may hold at most 20 hex characters, since Bval has 10 bytes.
            int len = sStr.Length / 2;
            for (int j = 0; j < len; j++)
            {
                string hexByte = sStr.Substring(j * 2, 2);
                Bval[j] = Convert.ToByte(hexByte, 16);
            }
            char[] arr = new char[3];

            int pos;
            pos = str.IndexOf(":");
            // When the range string has a colon, it supplies both days, so "10:20" gives begin 10
            // and end 20. Otherwise the separate begin and end items are used.
            int begin = (pos >= 0) ? Convert.ToInt32(str.Substring(0, pos)) : Convert.ToInt32(s1);
            int end = (pos >= 0) ? Convert.ToInt32(str.Substring(pos + 1)) : Convert.ToInt32(s2);


            // If begin is out of range, SetDayOfCurrentYear is skipped. The dialog then gets
            // whatever date timeObject already holds. For end, that can be the begin date set just
            // before.
            if (begin >= 1 && begin <= 366)
                timeObject.SetDayOfCurrentYear(begin);
            dlgFerien.m_day1 = timeObject.GetDay();
            // The dialog's months are zero-based. The -1 here is undone by the +1 when the values
            // are read back.
            dlgFerien.m_month1 = timeObject.GetMonth() - 1;
            if (end >= 1 && end <= 366)
                timeObject.SetDayOfCurrentYear(end);
            dlgFerien.m_day2 = timeObject.GetDay();
            dlgFerien.m_month2 = timeObject.GetMonth() - 1;
            dlgFerien.m_memByte = Bval[i];
            // An exception while showing the dialog is only reported. DialogResult below still
            // decides whether anything is written.
            try{
                dlgFerien.ShowDialog();
            }
            catch(Exception MsgErr)
            {
                System.Windows.MessageBox.Show(MsgErr.Message + "\r\n" + MsgErr.StackTrace);
            }

            if (dlgFerien.DialogResult != true)
                return false;

            // An emptied block stores the fixed byte value 15 in the selected membership slot, and
            // all three range items become "0".
            if (dlgFerien.m_empty == true)
                Bval[i] = 15;
            else
                Bval[i] = dlgFerien.m_memByte;

            sStr = string.Empty;
            // All 10 bytes are re-encoded, so the stored string is always 20 hex characters, even
            // if the input was shorter.
            for(int j = 0; j < max; j++)
            {
                var sVal = string.Empty;
                sVal = String.Format("{0:x2}", Bval[j]);
                sStr += sVal;
             }	

            if (dlgFerien.m_empty == true)
            {
                str	= "0";
                s1	= "0";
                s2	= "0";
            }
            else
            {
                try
                {
                    // s1 is taken before the second SetDayAndMonth, because both dates reuse the
                    // same timeObject.
                    timeObject.SetDayAndMonth(dlgFerien.m_day1, dlgFerien.m_month1 + 1);
                    s1 = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                    timeObject.SetDayAndMonth(dlgFerien.m_day2, dlgFerien.m_month2 + 1);
                }
                catch (Exception MsgErr)
                {
                    // If SetDayAndMonth throws, the error is shown and nothing is written back.
                    System.Windows.MessageBox.Show(MsgErr.Message + "\r\n" + dlgFerien.m_day1.ToString()+ "\r\n" + dlgFerien.m_month1.ToString() + "\r\n" + dlgFerien.m_day2.ToString() + "\r\n" +dlgFerien.m_month2.ToString());
                    return false;
                }
                s2 = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                // Rebuilds the range string as "begin:end", for example "10:20", matching the form
                // parsed above.
                str = s1 + ":" + s2;
            }
            dataMngr.InitIterator();
            dataMngr.AddString(str, 2, 0);
            dataMngr.AddString(s1, 2, 0);
            dataMngr.AddString(s2, 2, 0);
            dataMngr.AddString(sStr, 2, 0);
            return true;
        }

        /// <summary>
        /// Normalises all holiday ranges and regenerates their packed byte form. It reads the range
        /// triples and membership string, sorts the ranges with SortHoliday, and rewrites the
        /// triples and membership string in the same order. It then writes a hex string of each
        /// range's begin and end as (day, month) bytes to the following item.
        /// </summary>
        public static CSimpleActionResult PostEditFerien_170(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            ExtractFerien_170(dataMngr, ref timeObject);
            timeObject.SortHoliday();
            dataMngr.InitIterator();
            UpdateFerien_170(ref dataMngr, ref timeObject);

            string strBuff;
            string strData = string.Empty;
            //store membership parameter again
            int s2 = timeObject.m_MemberShipBuff.Length;
            for (int i = 0; i < s2; i++)
            {
                strBuff = string.Empty;
                strBuff = String.Format("{0:x2}", timeObject.m_MemberShipBuff[i]);
                strData += strBuff;
            }
            dataMngr.AddString(strData, 2, 0);
            //setting date off from holiday range
            byte[][][] BHoliday = Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(BHoliday, 0, new int[] { 10, 2, 2 });
            CRange_170 fTot = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                string scTemp = string.Empty;
                CRange_170 cc = fTot.IntersectRange(timeObject.m_range[i]);
                if (cc.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);
                int fa = timeObject.m_range[i].m_begin;
                if (fa != 0)
                {
                    timeObject.FormatDateTime(ref scTemp, fa, true);
                    // Same dot split as PostEditFeiertage. For example, "24.12" stores day 24 in
                    // [0] and month 12 in [1].
                    int afterDot = scTemp.IndexOf('.');
                    BHoliday[i][0][0] = Convert.ToByte(scTemp.Substring(0, afterDot));
                    BHoliday[i][0][1] = Convert.ToByte(scTemp.Substring(afterDot + 1, scTemp.Length - (afterDot + 1)));
                }
                scTemp = string.Empty;
                fa = timeObject.m_range[i].m_end;
                if (fa != 0)
                {
                    timeObject.FormatDateTime(ref scTemp, fa, true);
                    int afterDot = scTemp.IndexOf('.');
                    BHoliday[i][1][0] = Convert.ToByte(scTemp.Substring(0, afterDot));
                    BHoliday[i][1][1] = Convert.ToByte(scTemp.Substring(afterDot + 1, scTemp.Length - afterDot - 1));
                }
            }
            strData = string.Empty;
            // 10*2*2 = 40 bytes, written as 80 hex characters.
            s2 = BHoliday.Length * BHoliday[0].Length * BHoliday[0][0].Length;
            for (int i = 0; i < s2; i++)
            {
                strBuff = string.Empty;
                // Index i maps to range i/4, end-point (i/2)%2 (0 for begin, 1 for end), and byte
                // i%2 (0 for day, 1 for month). For example, i=5 is range 1, begin, month.
                strBuff = String.Format("{0:x2}", BHoliday[i / 4 % 10][(i / 2) % 2][i % 2]);
                strData += strBuff;
            }
            dataMngr.AddString(strData, 2, 0);
            return true;
        }

        /// <summary>
        /// Sets the begin day of one range. The first item holds the new day and the second holds
        /// the range string. MoveIterator(1) skips the day item so only the range string is
        /// rewritten.
        /// </summary>
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            int day = dataMngr.ExtractInt();
            string s = dataMngr.ExtractString();
            CRange_170 rTime = new CRange_170(s);
            rTime.m_begin = day;
            rTime.GetRange(ref s);
            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            dataMngr.AddString(s, 2, 0);
            return true;
        }

        /// <summary>
        /// Same as PostEditFerienA but replaces the range's end day.
        /// </summary>
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            int day = dataMngr.ExtractInt();
            string s = dataMngr.ExtractString();
            CRange_170 rTime = new CRange_170(s);
            rTime.m_end = day;
            rTime.GetRange(ref s);
            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            dataMngr.AddString(s, 2, 0);
            return true;
        }

        /// <summary>
        /// Reverses PostEditFeiertage's packing. The first item is a hex string of (day, month)
        /// pairs, and each pair becomes a day of the year. The days are purged, sorted and written
        /// to the items that follow, and then the hex string is written back to the first item.
        /// </summary>
        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string sVal;
            int i;
            byte[][] BHoliday = Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            char[] arr = new char[3];
            Utility.FillArray2<byte>(BHoliday, 0, new int[] { 20, 2 });
            dataMngr.InitIterator();
            sVal = dataMngr.ExtractString();            
            int max = BHoliday.Length * BHoliday[0].Length;
            int len = sVal.Length / 2;

            for (i = 0; i < len; i++)
            {
                string s1 = sVal.Substring(i * 2, 2);
                // Byte 0 of each pair is the day and byte 1 the month. A string longer than 80 hex
                // characters wraps through %20 onto earlier rows.
                BHoliday[(i / 2) % 20][i % 2] = Convert.ToByte(s1, 16);
            }

            for (i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                // Day 24, month 12 gives 334+24=358 in a common year. An all-zero pair gives
                // GetDayOfYear(0,0)=0, which is marked VALUE_EMPTY.
                timeObject.m_daysOff[i] = GetDayOfYear(BHoliday[i][1], BHoliday[i][0]);
                if (timeObject.m_daysOff[i] < 1 || timeObject.m_daysOff[i] > 366)
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }

            timeObject.PurgeDayOff();
            timeObject.SortDayOff();		//and sort
            
            for (i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                if (timeObject.m_daysOff[i] < 1 || timeObject.m_daysOff[i] > 366)
                {
                   timeObject.m_daysOff[i] = (0);
                }
                // The iterator still sits after the hex string, so the days go to the items that
                // follow it.
                dataMngr.AddString(timeObject.m_daysOff[i], 2, 0);
            }
            dataMngr.InitIterator();
            dataMngr.AddString(sVal, 0, 1);
            return true;
        }

        /// <summary>
        /// Reverses the packed holiday table from PostEditFerien_170. It decodes 10 ranges of
        /// (begin, end) × (day, month) bytes into day-of-year ranges. It writes the range triples
        /// after the hex item, then rewrites the hex string itself.
        /// </summary>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            int i;
            char[] arr = new char[3];
            string sVal;
            byte[][][] BHoliday = Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(BHoliday, 0, new int[] { 10, 2, 2 });
            dataMngr.InitIterator();
            sVal = dataMngr.ExtractString();
            int max = BHoliday.Length * BHoliday[0].Length * BHoliday[0][0].Length;
            int len = sVal.Length / 2;

            for (i = 0; i < len; i++)
            {
                string s1 = sVal.Substring(i * 2, 2);
                // Same index mapping as the encoder in PostEditFerien_170, so the two round-trip
                // the same layout.
                BHoliday[(i / 4) % 10][(i/2) % 2][i % 2] = Convert.ToByte(s1, 16);
            }
            CRange_170 fTot = new CRange_170(1, 366);
            for (i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                // The begin and end fields are assigned in place, so m_range entries must already
                // exist after CTimeHelper_170 is constructed.
                timeObject.m_range[i].m_begin = GetDayOfYear(BHoliday[i][0][1], BHoliday[i][0][0]);
                timeObject.m_range[i].m_end = GetDayOfYear(BHoliday[i][1][1], BHoliday[i][1][0]);
                CRange_170 cc = fTot.IntersectRange(timeObject.m_range[i]);
                if (cc.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);
            }
            UpdateFerien(ref dataMngr, timeObject);
            dataMngr.InitIterator();
            dataMngr.AddString(sVal, 0, 1);
            return true;
        }

        /// <summary>
        /// Same item layout and zeroing as UpdateFerien_170, with timeObject passed without ref.
        /// </summary>
        static public bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            CRange_170 fTot = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                CRange_170 cc = fTot.IntersectRange(timeObject.m_range[i]);
                if (cc.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);
                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);
                string strData = string.Empty;
                timeObject.m_range[i].GetRange(ref strData);
                dataMngr.AddString(strData, 2, 0);
            }
            return true;
        }

        /// <summary>
        /// Reads a flag and five 16-bit values. It sorts the values ascending when the application
        /// is not online and writes them back in place. It then writes a 20-character uppercase hex
        /// string of the values, each with its bytes swapped, to the next item.
        /// </summary>
        public static CSimpleActionResult PostEditTempRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            int i;
            UInt16[] KBval = new UInt16[5];
            dataMngr.InitIterator();

            bool bActive = (dataMngr.ExtractInt() == 0) ? false : true;
            // The application info must supply an IApplicationRemoteControl under this key, or the
            // cast or the isOnlineMode access throws. The online state, not the flag item, decides
            // whether to sort.
            var controlManager = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bActive = controlManager.isOnlineMode;

            //2바이트씩 
            for (i = 0; i < KBval.Length; i++)
            {
                // The UInt16 cast keeps only the low 16 bits, so negative values or values above
                // 65535 wrap.
                KBval[i] = (UInt16)dataMngr.ExtractInt();
            }

            if (!bActive)
                System.Array.Sort(KBval);

            // Moves back to the first of the five values so the sorted values replace them in
            // place. The hex string then lands on the item after them.
            dataMngr.MoveIterator(-5);
            string str = string.Empty;
            string strBuff = string.Empty;
            for (i = 0; i < KBval.Length; i++)
            {
                dataMngr.AddString(KBval[i], 2, 0);

                // Swaps the low and high bytes. For example, 0x1234 (4660) becomes 0x3412 and is
                // written as "3412".
                UInt16 temp = (UInt16)((((KBval[i] & 0x00FF) << 8) | ((KBval[i] & 0xFF00) >> 8)));
                strBuff = string.Format("{0:X4}", temp);
                str += strBuff;
            }
            System.Diagnostics.Trace.WriteLine("------------>PostEditTempRegister1<------------ string :" + str);
            dataMngr.AddString(str, 2, 0);

            return true;
        }

        
        /// <summary>
        /// Same as PostEditTempRegister1, except the hex string uses lowercase digits and nothing
        /// is traced.
        /// </summary>
        public static CSimpleActionResult PostEditDeciRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            int i;
            UInt16[] KBval = new UInt16[5];
            dataMngr.InitIterator();

            bool bActive = (dataMngr.ExtractInt() == 0) ? false : true;
            var controlManager = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bActive = controlManager.isOnlineMode;

            //2바이트씩 
            for (i = 0; i < KBval.Length; i++)
            {
                KBval[i] = (UInt16)dataMngr.ExtractInt();
            }

            if (!bActive)
                System.Array.Sort(KBval);

            dataMngr.MoveIterator(-5);
            string str = string.Empty;
            string strBuff = string.Empty;
            for (i = 0; i < KBval.Length; i++)
            {
                dataMngr.AddString(KBval[i], 2, 0);

                UInt16 temp = (UInt16)((((KBval[i] & 0x00FF) << 8) | ((KBval[i] & 0xFF00) >> 8)));
                strBuff = string.Format("{0:x4}", temp);
                str += strBuff;
            }
            dataMngr.AddString(str, 2, 0);
            return true;
        }

        /// <summary>
        /// Reverses PostEditTempRegister1's packing. The first item is a hex string split into
        /// 4-character groups, and each group is byte-swapped back. The results go as decimal text
        /// to the items after the flag. For example, "3412" becomes 0x1234 and is written as
        /// "4660".
        /// </summary>
        public static CSimpleActionResult PostEditTempArray1(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            int i;
            UInt16[] KBval = new UInt16[5];
            dataMngr.InitIterator();
            string KStr = dataMngr.ExtractString();
            bool bActive = (dataMngr.ExtractInt() == 0) ? false : true;
            var controlManager = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bActive = controlManager.isOnlineMode;

            Trace.WriteLine(String.Format(">>>> PostEditTempArray1 TempArray1={0} >>\n", KStr));

            int max = KBval.Length;
            Trace.WriteLine("------------>PostEditTempArray1<-----------------\n");
            // Only whole 4-character groups are read. More than 20 characters would index past the
            // five-element array.
            int len = KStr.Length / 4;

            for (i = 0; i < len; i++)
            {
                string s1 = KStr.Substring(i * 4, 4);
                KBval[i] = Convert.ToUInt16(s1, 16);
                // GetBytes uses machine byte order, but swapping the two bytes reverses the value
                // on either byte order.
                byte[] intBytes = BitConverter.GetBytes(KBval[i]);
                byte temp = intBytes[0];
                intBytes[0] = intBytes[1];
                intBytes[1] = temp;
                KBval[i] = BitConverter.ToUInt16(intBytes, 0);
            }

            for (i = 0; i < len; i++)
            {
                dataMngr.AddString(KBval[i].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Same decoding as PostEditTempArray1, with its own trace text.
        /// </summary>
        public static CSimpleActionResult PostEditDeciArray1(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            int i;
            UInt16[] KBval = new UInt16[5];
            dataMngr.InitIterator();
            string KStr = dataMngr.ExtractString();
            bool bActive = (dataMngr.ExtractInt() == 0) ? false : true;
            var controlManager = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bActive = controlManager.isOnlineMode;

            Trace.WriteLine(String.Format(">>>> PostEditDeciArray1 TempArray1={0} >>\n", KStr));

            int max = KBval.Length;
            Trace.WriteLine("------------>PostEditDeciArray1<-----------------\n");
            int len = KStr.Length / 4;

            for (i = 0; i < len; i++)
            {
                string s1 = KStr.Substring(i * 4, 4);
                KBval[i] = Convert.ToUInt16(s1, 16);
                byte[] intBytes = BitConverter.GetBytes(KBval[i]);
                byte temp = intBytes[0];
                intBytes[0] = intBytes[1];
                intBytes[1] = temp;
                KBval[i] = BitConverter.ToUInt16(intBytes, 0);
            }

            for (i = 0; i < len; i++)
            {
                dataMngr.AddString(KBval[i].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Concatenates the strings of the 28 items after the first item and stores the result in
        /// the first item. The first item's old content is read only to step past it.
        /// </summary>
        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            s = string.Empty;
            for (int i = 0; i < 28; ++i)
            {
                s += dataMngr.ExtractString();
            }

            dataMngr.InitIterator();
            dataMngr.AddString(s, 2, 0);
            return true;
        }

        /// <summary>
        /// Same as PreWriteTProgArray, but joins the 7 items after the first.
        /// </summary>
        public static CSimpleActionResult PreWriteCO3TProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            s = string.Empty;
            for (int i = 0; i < 7; ++i)
            {
                s += dataMngr.ExtractString();
            }
            dataMngr.InitIterator();
            dataMngr.AddString(s, 2, 0);
            return true;
        }

        /// <summary>
        /// Same as PreWriteCO3TProgArray: the 7 items after the first are joined into the first
        /// item.
        /// </summary>
        public static CSimpleActionResult PreWriteTUProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string s = dataMngr.ExtractString();
            s = string.Empty;
            for (int i = 0; i < 7; ++i)
            {
                s += dataMngr.ExtractString();
            }
            dataMngr.InitIterator();
            dataMngr.AddString(s, 2, 0);
            return true;
        }
    }
}

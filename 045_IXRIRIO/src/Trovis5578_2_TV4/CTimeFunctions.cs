/*
 * Converts a controller's time, day and holiday parameters between the raw values held in tree
 * items and display text, and processes the edits made to them. Each method wraps the item list in
 * a CDataManager, resets its iterator, reads values in a fixed order with ExtractString or
 * ExtractInt, and the editors and post-edit steps write their results back with AddString. Day
 * numbers 1..366 stand for dates of the year; other day values are shown as the STR_EMPTY text and
 * are mostly written back as 0. Days off and holiday ranges are also kept as hex strings of
 * two-byte date entries. PostEditFTArray and PostEditFerienArray decode these strings into day
 * numbers through GetDayOfYear, and PostEditFeiertage builds the days-off string from day numbers.
 */
using System;
using System.Collections.Generic;
using System.Windows;


using System.Collections;
using System.Windows.Controls;
using IXRIRIO.Trovis55xx;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TroFileManager;
using System.Printing;
using System.Printing.Interop;
using System.Windows.Xps;
using IXRIRIO.CoreObjects;
using System.Windows.Media.Media3D;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.StandardTrovisCommonTools3;




namespace IXRIRIO.Trovis5578_2_TV4
{
    public static class CTimeFunctions
    {


        /// <summary>
        /// Builds the display text for a holiday range from three items read in order: a combined
        /// begin:end value, the begin day and the end day. Only the separate begin and end items
        /// are formatted.
        /// </summary>
        public static string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string strValue = dataMngr.ExtractString();
            string strBegin = dataMngr.ExtractString();
            string strEnd = dataMngr.ExtractString();
            // The combined value only decides whether the range is used. Without ':' it is
            // replaced by the unused marker, so the whole range is shown as the STR_EMPTY text.
            int nPos = strValue.IndexOf(':');
            if (nPos < 0)
            {
                strValue = CGlobals.STR_PARAMETER_NOTUSED;
            }
            if (strValue != CGlobals.STR_PARAMETER_NOTUSED)
            {
                // Both conversions throw on non-numeric text, so the begin and end items must hold
                // integers whenever the combined value contains ':'.
                int nBegin = Convert.ToInt32(strBegin);
                int nEnd = Convert.ToInt32(strEnd);

                // Only 1..366 are day numbers of the year; 0 and any other value mean no date and
                // are shown as the STR_EMPTY text.
                if (nBegin >= 1 && nBegin <= 366)
                {
                    timeObject.FormatDateTime(ref strBegin, nBegin, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strBegin);
                }
                if (nEnd >= 1 && nEnd <= 366)
                {
                    timeObject.FormatDateTime(ref strEnd, nEnd, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strEnd);
                }
                string temp = string.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref temp);
                // The translated pattern receives the begin text as argument 0 and the end text as
                // argument 1.
                strValue = string.Format(temp, strBegin, strEnd);
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strValue);
            }

            return strValue;
        }

        /// <summary>
        /// Returns the combined value unchanged; the begin and end items are read but not used, and
        /// the helper object is never used.
        /// </summary>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            dataMngr.InitIterator();
            string strValue = dataMngr.ExtractString();
            string strBegin = dataMngr.ExtractString();
            string strEnd = dataMngr.ExtractString();

            return strValue;
        }

        /// <summary>
        /// Opens the day dialog on the stored day-of-year number. On OK it writes the chosen day
        /// back to the first item as a day-of-year number, or as "0" when the dialog reports
        /// m_empty. It returns false when the dialog is cancelled.
        /// </summary>
        public static CSimpleEditActionResult EditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject =  new CTimeHelper_170();

            CSetDayDlg dlg = new CSetDayDlg();
            dataMngr.InitIterator();
            string strData = dataMngr.ExtractString();
            dlg.m_strName = dataMngr.ExtractString();
                        
            int nDayFerien = Convert.ToInt32(strData);
            // A stored value outside 1..366 leaves the helper on its initial date, so the dialog
            // opens on that date instead.
            if (nDayFerien >= 1 && nDayFerien <= 366)
                timeObject.SetDayOfCurrentYear(nDayFerien);
            dlg.m_day = timeObject.GetDay();
            // The dialog uses zero-based months, and the +1 at SetDayAndMonth below undoes this.
            dlg.m_month = timeObject.GetMonth() - 1;

            // EmptyWaehlbar is called only when the first item's minimum is 0, which matches the
            // "0" written when the dialog reports m_empty.
            if (a_data[0].minValue == 0)
            {
                dlg.EmptyWaehlbar();
            }
            if (dlg.ShowDialog() != true)
                return false;
            else
            {
                if (dlg.m_empty)
                {
                    // 0 lies outside 1..366, so ConvertDayToProcessed shows it as the STR_EMPTY
                    // text.
                    strData = "0";
                }
                else
                {
                    timeObject.SetDayAndMonth(dlg.m_day, dlg.m_month + 1);
                    strData = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                }
                // The iterator is reset so that the result goes to the first item, the one the day
                // number was read from.
                dataMngr.InitIterator();
                dataMngr.AddString(strData, 2, 0);
                return true;
            }
        }

        /// <summary>
        /// Turns a raw time count into text. The first part is the count times FRAC, truncated. The
        /// second part is the remainder modulo (int)(1/FRAC), multiplied by DEL. Because % and *
        /// have the same precedence and bind left to right, the remainder is taken before the
        /// scaling. ConvertTimeToRaw reverses this conversion.
        /// </summary>
        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            string strData = dataMngr.ExtractString();

            // Non-numeric raw text throws here.
            int strTime = Convert.ToInt32(strData);
            int nTimeS = Convert.ToInt32(strTime % (int)(1.0 / CGlobals.FRAC) * CGlobals.DEL);

            string temp = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref temp);
            strData = string.Format(temp, (int)(strTime * CGlobals.FRAC), nTimeS);

            return strData;
        }

        /// <summary>
        /// Replaces the begin of the stored range with the day read from the first item, keeps the
        /// range's end, and writes the resulting range text back to the second item.
        /// </summary>
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            //get old value
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            int nPuid = dataMngr.ExtractInt();
            string rawValLentry = dataMngr.ExtractString();
            // The range is parsed from the second item's current text, so its other bound survives
            // the edit.
            CRange_170 objRange = new CRange_170(rawValLentry);
            objRange.m_begin = nPuid;
            objRange.GetRange(ref rawValLentry);

            //set new value on lentry
            dataMngr.InitIterator();
            // Skipping one item makes AddString overwrite the range text instead of the day
            // number.
            dataMngr.MoveIterator(1);
            dataMngr.AddString(rawValLentry, 2, 0);


            return true;
        }

        /// <summary>
        /// Counterpart of PostEditFerienA: it replaces the end bound instead of the begin.
        /// </summary>
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            //get old value
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            int nPuid = dataMngr.ExtractInt();
            string rawValLentry = dataMngr.ExtractString();
            CRange_170 objRange = new CRange_170(rawValLentry);
            objRange.m_end = nPuid;
            objRange.GetRange(ref rawValLentry);

            //set new value on lentry
            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            dataMngr.AddString(rawValLentry, 2, 0);
            
            
            return true;
        }


        /// <summary>
        /// Decodes the days-off hex string from the first item into day-of-year numbers and marks
        /// invalid ones. It purges and sorts them, then writes each as an item after the hex
        /// string. Finally it writes the hex string back with the arguments 0 and 1.
        /// </summary>
        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            byte[][] strElement = Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });


            char[] cCandidate = new char[3];
            int nBuffSize;
            string rawValue;
            Utility.FillArray2<byte>(strElement, 0, new int[] { 20, 2 });
            int j;

            dataMngr.InitIterator();
            rawValue = dataMngr.ExtractString();
            nBuffSize = strElement.Length * strElement[0].Length;

            // Each byte takes two hex digits, so an odd trailing character is ignored; non-hex
            // text makes Convert.ToByte throw.
            int strLength = rawValue.Length / 2;
            for (j = 0; j < strLength; ++j)
            {
                string hexByte = rawValue.Substring(j * 2, 2);
                // Hex pair j goes to entry j/2, byte j%2, so 80 digits fill all 20 two-byte
                // entries. For example, pair 7 goes to entry 3, byte 1. PostEditFeiertage encodes
                // in the same order.
                strElement[(j / 2) % 20][j % 2] = Convert.ToByte(hexByte, 16);
            }

            for (j = 0; j < CGlobals.MAX_DAYSOFF; j++)
            {
                // Byte 1 is passed as the month and byte 0 as the day. An all-zero entry gives day
                // 0, which the range check turns into VALUE_EMPTY.
                timeObject.m_daysOff[j] = GetDayOfYear(strElement[j][1], strElement[j][0]);
                if (timeObject.m_daysOff[j] < 1 || timeObject.m_daysOff[j] > 366)
                    timeObject.m_daysOff[j] = CGlobals.VALUE_EMPTY;
            }


            // Invalid entries are marked VALUE_EMPTY before PurgeDayOff and SortDayOff run. Any
            // value still outside 1..366 afterwards is written as 0.
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();

            for (j = 0; j < CGlobals.MAX_DAYSOFF; j++)
            {
                if (timeObject.m_daysOff[j] < 1 || timeObject.m_daysOff[j] > 366)
                {
                    timeObject.m_daysOff[j] = 0;
                }
                // One item is written per days-off slot, MAX_DAYSOFF in all, following the item
                // the hex string was read from.
                dataMngr.AddString(timeObject.m_daysOff[j], 2, 0);
            }
            dataMngr.InitIterator();
            dataMngr.AddString(rawValue, 0, 1);
            return true;
        }


        /// <summary>
        /// Decodes the holiday-range hex string from the first item into a begin and end day for
        /// each range, clears ranges outside the calendar, and lets UpdateFerien write them out. It
        /// then writes the hex string back.
        /// </summary>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            char[] cCandidate = new char[3];
            byte[][][] strElement = Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(strElement, 0, new int[] { 10, 2, 2 });

            string rawValue;

            dataMngr.InitIterator();
            rawValue = dataMngr.ExtractString();
            int nBuffSize = strElement.Length * strElement[0].Length * strElement[0][0].Length;
            int strLength = rawValue.Length / 2;

            for (int j = 0; j < strLength; ++j)
            {
                string hexByte = rawValue.Substring(j * 2, 2);
                // Four hex pairs form one range. Pair j goes to range j/4, date (j/2)%2 (0 is the
                // begin, 1 the end) and byte j%2. For example, pair 5 lands in range 1, begin
                // date, byte 1. PostEditFerien_130 encodes the same layout.
                strElement[(j / 4) % 10][(j / 2) % 2][j % 2] = Convert.ToByte(hexByte, 16);
            }
            CRange_170 calenderRange = new CRange_170(1, 366);

            for (int j = 0; j < CGlobals.MAX_HOL_RANGE; j++)
            {
                timeObject.m_range[j].m_begin = GetDayOfYear(strElement[j][0][1], strElement[j][0][0]);
                timeObject.m_range[j].m_end = GetDayOfYear(strElement[j][1][1], strElement[j][1][0]);
                // A range with no overlap with days 1..366 is replaced by (0, 0).
                CRange_170 interRange = calenderRange.IntersectRange(timeObject.m_range[j]);
                if (interRange.IsRangeEmpty())
                    timeObject.m_range[j] = new CRange_170(0, 0);
            }
            // dataMngr is still positioned after the hex string, so UpdateFerien adds its items
            // after it.
            UpdateFerien(ref dataMngr, timeObject);
            dataMngr.InitIterator();
            dataMngr.AddString(rawValue, 0, 1);
            return true;
        }


        /// <summary>
        /// For each holiday range it writes three items in order: the begin day, the end day and
        /// the text from GetRange. Before that, it replaces any range missing days 1..366 by (0,
        /// 0). It repeats the calendar check, so ranges passed in unchecked are cleared as well.
        /// Writing continues from dataMngr's current position, and the method returns true.
        /// </summary>
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            CRange_170 calenderRange = new CRange_170(1, 366);
            for (int j = 0; j < CGlobals.MAX_HOL_RANGE; j++)
            {
                CRange_170 interRange = calenderRange.IntersectRange(timeObject.m_range[j]);
                if (interRange.IsRangeEmpty())
                    timeObject.m_range[j] = new CRange_170(0, 0);
                dataMngr.AddString(timeObject.m_range[j].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[j].m_end, 2, 0);
                string strRange = string.Empty;
                timeObject.m_range[j].GetRange(ref strRange);
                dataMngr.AddString(strRange, 2, 0);
            }
            return true;
        }


        /// <summary>
        /// Concatenates the 28 items after the first into one string and writes it over the first
        /// item, whose old value is dropped. For example, "0A" and "1B" followed by 26 more items
        /// give "0A1B...", in item order.
        /// </summary>
        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string rawvalue = dataMngr.ExtractString(); //L49 value that does not matter
            rawvalue = string.Empty;

            for (int j = 0; j < 28; j++)
            {
                rawvalue += dataMngr.ExtractString();
            }


            dataMngr.InitIterator();
            dataMngr.AddString(rawvalue, 2, 0);

            return true;
        }


        /// <summary>
        /// Reads MAX_DAYSOFF day numbers, marks invalid ones, then purges and sorts them. It writes
        /// each back as an item, using 0 for empty slots. It then appends a hex string of 20
        /// two-byte date entries in the layout that PostEditFTArray decodes.
        /// </summary>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 reglerTemp = new CTimeHelper_170();
            string strOne, strParsed;
            int index;
            byte[][] strDummy = Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            Utility.FillArray2<byte>(strDummy, 0, new int[] { 20, 2 });

            dataMngr.InitIterator();
            for (int j = 0; j < CGlobals.MAX_DAYSOFF; j++)
            {
                reglerTemp.m_daysOff[j] = dataMngr.ExtractInt();
                if (reglerTemp.m_daysOff[j] < 1 || reglerTemp.m_daysOff[j] > 366)
                    reglerTemp.m_daysOff[j] = CGlobals.VALUE_EMPTY;
            }

            reglerTemp.PurgeDayOff();
            reglerTemp.SortDayOff();
            dataMngr.InitIterator();

            for (int j = 0; j < CGlobals.MAX_DAYSOFF; j++)
            {
                if (reglerTemp.m_daysOff[j] < 1 || reglerTemp.m_daysOff[j] > 366)
                {
                    reglerTemp.m_daysOff[j] = 0;
                }
                strParsed = string.Empty;
                int offDay = reglerTemp.m_daysOff[j];
                // Empty slots keep their zero bytes, which GetDayOfYear reads back as day 0.
                if (offDay != 0)
                {
                    // The date text is split at the first '.': the part before becomes byte 0 and
                    // the rest becomes byte 1. Text without '.' makes Substring throw, and a part
                    // above 255 makes Convert.ToByte throw.
                    reglerTemp.FormatDateTime(ref strParsed, offDay, true);
                    index = strParsed.IndexOf('.');
                    strDummy[j][0] = Convert.ToByte(strParsed.Substring(0, index));
                    strDummy[j][1] = Convert.ToByte(strParsed.Substring(index + 1, strParsed.Length - index - 1));
                }
                dataMngr.AddString(reglerTemp.m_daysOff[j], 2, 0);
            }


            strOne = string.Empty;

            int nBufferSize = strDummy.Length * strDummy[0].Length;
            for (int j = 0; j < nBufferSize; j++)
            {
                strParsed = string.Empty;
                // Each byte becomes two lowercase hex digits, in entry-major order, so the string
                // is 80 characters long; entry 3, byte 1 becomes pair 7.
                strParsed = string.Format("{0:x2}", strDummy[(j / 2) % 20][j % 2]);
                strOne += strParsed;
            }

            dataMngr.AddString(strOne, 2, 0);


            return true;
        }


        /// <summary>
        /// Parses "a:b" text back into a raw time count: a times (int)(1/FRAC), plus b divided by
        /// DEL. This inverts ConvertTimeToProcessed. Text without ':' gives IndexOf -1 and makes
        /// Substring throw.
        /// </summary>
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            string strValue = dataMngr.ExtractString();
            int nPos = strValue.IndexOf(':');
            int nTime = Convert.ToInt32(Convert.ToInt32(strValue.Substring(0, nPos)) * (int)(1.0 / CGlobals.FRAC) + Convert.ToInt32(strValue.Substring(nPos + 1)) / CGlobals.DEL);

            strValue = string.Format("{0}", nTime);
            return strValue;
        }


        /// <summary>
        /// Edits one holiday range and its membership byte. Five items are read in order: the
        /// combined begin:end text, the begin day, the end day, a hex string of membership bytes
        /// and an index into them. On OK, the first four are written back in the same order and the
        /// index item is left untouched. It returns false on cancel or when the chosen dates fail
        /// to convert.
        /// </summary>
        public static CSimpleEditActionResult EditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            byte[] nCurMember = new byte[10];
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            CSetFerienDlg_130 dlg = new CSetFerienDlg_130();
            dlg.m_iReglerID = 5575;


            dataMngr.InitIterator();
            string strData = dataMngr.ExtractString();
            string strBegin = dataMngr.ExtractString();
            string strEnd = dataMngr.ExtractString();
            string strMember = dataMngr.ExtractString();
            int index = dataMngr.ExtractInt();
            // An index outside 0..9 falls back to 0, which keeps it inside the 10-byte membership
            // array.
            if (index < 0 || index > 9)
                index = 0;

            int nBufferSize = nCurMember.Length;
            Utility.FillArray1<byte>(nCurMember, 0);
            int strLength = strMember.Length / 2;


            char[] cCandidate = new char[3];
            for (int j = 0; j < strLength; ++j)
            {
                string hexByte = strMember.Substring(j * 2, 2);
                // Hex pair j becomes membership byte j; bytes without a pair stay 0.
                nCurMember[j] = Convert.ToByte(hexByte, 16);
            }
            int nPosition;
            nPosition = strData.IndexOf(":");
            // The combined text takes precedence, so "32:45" gives days 32 and 45. The separate
            // begin and end items are used only when the text has no ':'.
            int nDay1 = nPosition >= 0 ? Convert.ToInt32(strData.Substring(0, nPosition)) : Convert.ToInt32(strBegin);
            int nDay2 = nPosition >= 0 ? Convert.ToInt32(strData.Substring(nPosition + 1)) : Convert.ToInt32(strEnd);

            if (nDay1 >= 1 && nDay1 <= 366)
                timeObject.SetDayOfCurrentYear(nDay1);
            dlg.m_day1 = timeObject.GetDay();
            dlg.m_month1 = timeObject.GetMonth() - 1;

            // The same helper is reused, so if nDay2 is outside 1..366 the second date shows
            // whatever the helper held after the first.
            if (nDay2 >= 1 && nDay2 <= 366)
                timeObject.SetDayOfCurrentYear(nDay2);
            dlg.m_day2 = timeObject.GetDay();
            dlg.m_month2 = timeObject.GetMonth() - 1;

            dlg.m_memByte = nCurMember[index];

            // An exception from the dialog is only shown in a message box; the DialogResult check
            // below decides the outcome.
            try
            {
                dlg.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + "\r\n" + e.StackTrace);
            }

            if (dlg.DialogResult != true)
                return false;
            else
            {
                nCurMember[index] = dlg.m_memByte;
                strMember = string.Empty;
                // All 10 bytes are re-encoded, not just the edited one, which gives a 20-character
                // lowercase hex string.
                for (int j = 0; j < nBufferSize; j++)
                {
                    string strParsed = string.Empty;
                    strParsed = string.Format("{0:x2}", nCurMember[j]);
                    strMember += strParsed;
                }
                try
                {
                    // Months return to one-based here. A conversion error shows the four dialog
                    // values and cancels the edit before anything is written.
                    timeObject.SetDayAndMonth(dlg.m_day1, dlg.m_month1 + 1);
                    strBegin = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                    timeObject.SetDayAndMonth(dlg.m_day2, dlg.m_month2 + 1);
                }
                catch(Exception e)
                {
                    MessageBox.Show(e.Message + "\r\n" + dlg.m_day1.ToString() + "\r\n" + dlg.m_month1.ToString() + "\r\n" + dlg.m_day2.ToString() + "\r\n" + dlg.m_month2.ToString());
                    return false;
                }
                strEnd = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                // The combined item is rebuilt from the new begin and end days, for example
                // "32:45".
                strData = strBegin + ":" + strEnd;

                dataMngr.InitIterator();
                dataMngr.AddString(strData, 2, 0);
                dataMngr.AddString(strBegin, 2, 0);
                dataMngr.AddString(strEnd, 2, 0);
                dataMngr.AddString(strMember, 2, 0);
                return true;
            }
        }

        /// <summary>
        /// Shows a raw time count as text in the time dialog, using the same arithmetic as
        /// ConvertTimeToProcessed. On OK, it parses the edited text back like ConvertTimeToRaw,
        /// with the division result cast to int. Text without ':' makes Substring throw.
        /// </summary>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CSetTimeDlg dlg = new CSetTimeDlg();
            dataMngr.InitIterator();
            string strData = dataMngr.ExtractString();
            dlg.m_strName = dataMngr.ExtractString();

            int strTime = Convert.ToInt32(strData);
            int nTimeS = Convert.ToInt32(strTime % (int)(1.0 / CGlobals.FRAC) * CGlobals.DEL);

            string temp = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref temp);
            dlg.m_strTime = string.Format(temp, (int)(strTime * CGlobals.FRAC), nTimeS);

            if (dlg.ShowDialog() != true)
                return false;
            else
            {
                dataMngr.InitIterator();
                int pos = dlg.m_strTime.IndexOf(':');
                strTime = Convert.ToInt32(dlg.m_strTime.Substring(0, pos)) * (int)(1.0 / CGlobals.FRAC) + (int)(Convert.ToInt32(dlg.m_strTime.Substring(pos + 1)) / CGlobals.DEL);
                strData = string.Format("{0}", strTime);
                dataMngr.AddString(strData, 2, 0);
                return true;
            }
        }

        /********************* Helper Functions *******************************/
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            // Adds the lengths of the months before nMonth in the current calendar year to nDay.
            // For example, month 3, day 5 gives 31 + 28 + 5 = 64, or 65 in a leap year. Month 0 or
            // 1 returns nDay alone, and 0/0 returns 0.
            int i = 1;
            int nYear = 0;
            DateTime temp = DateTime.Now;
            // For nMonth above 12, DaysInMonth throws at month 13. The empty catch keeps the sum
            // of all twelve months, so the result is the year's length plus nDay.
            try
            {
                while (i < nMonth)
                {
                    nYear += DateTime.DaysInMonth(temp.Year, i);
                    i++;
                }
            }
            catch (Exception)
            {
            }
            nYear += nDay;
            return nYear;
        }

        /// <summary>
        /// Returns the first input, the day number; the second is read but not used.
        /// </summary>
        public static string ConvertDayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            string strData = dataMngr.ExtractString();
            string strDefault = dataMngr.ExtractString();
            strData = string.Format("{0}", strData);
            return strData;
        }

        /// <summary>
        /// Of the three items read, only the second is used. A number in 1..366 is formatted as a
        /// date, and any other number gives the STR_EMPTY text. Non-numeric text is reported in a
        /// message box and returned unchanged.
        /// </summary>
        public static string ConvertDayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 reglerTemp = new CTimeHelper_170();
            string strData;
            dataMngr.InitIterator();
            string strDefault = dataMngr.ExtractString();
            string strValue = dataMngr.ExtractString();
            string strStartValue = dataMngr.ExtractString();

            strData = strValue;


            try
            {
                int nValue = Convert.ToInt32(strData);
                if (nValue >= 1 && nValue <= 366)
                {
                    reglerTemp.FormatDateTime(ref strData, nValue, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strData);
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message + " : value : " + strData + " " + e.StackTrace);
            }
            return strData;
        }


    }
}

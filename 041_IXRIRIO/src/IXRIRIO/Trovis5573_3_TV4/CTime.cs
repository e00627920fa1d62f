/*
 * Static handlers that read, convert and write back the time, holiday-range, day-off and register
 * values held in a list of tree items. Each handler wraps the items in a new CDataManager, reads
 * values in item order with InitIterator and the Extract calls, converts them, then rewinds or
 * moves the iterator and overwrites items with AddString. The conversions are day-of-year to day
 * and month and back, hex strings to byte arrays and back, and raw minute counts to formatted time
 * text and back. The holiday handlers share CTimeHelper_170 for ranges and days off, and
 * PostEditFerien_170 chains ExtractFerien_170, SortHoliday and UpdateFerien_170 on one data
 * manager. EditTime and EditFerien_170 show dialogs and write back only when the user confirms.
 */
using System;
using System.Text;
using System.Windows;
using System.Collections;
using System.Collections.Generic;
using IXRIRIO.Trovis5573_3_TV4;
using IXRIRIO.Trovis55xx;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    ///     This class contains all Time and Ferien functions to be called from DLLImports.<br></br>
    ///     Only functions names defined in the device's .kt file can be called in runtime.
    /// </summary>
    public class CTime
    {
        /// <summary>
        /// Private constructor so the class cannot be created from outside; every public handler is
        /// static and needs no instance.
        /// </summary>
        private CTime() { }

        /// <summary>
        /// Private helper function to convert the input string
        /// of hexadecimal letters to bits
        /// </summary>
        private bool SetBits(ref string strData, ref byte[] Buff)
        {
            int nDataLength = strData.Length;

            // An odd number of characters is rejected before anything is written, so Buff is left
            // untouched.
            if ((nDataLength % 2) != 0)
                return false;

            int nHalf = nDataLength / 2;

            for (int iCount = 0; iCount < nHalf; iCount++)
            {
                string strSubData = strData.Substring(iCount * 2, 2);
                // Each pair of characters is parsed as one hex byte, so "0A1F" gives Buff[0] =
                // 0x0A and Buff[1] = 0x1F; Buff must hold at least half the string length, and
                // non-hex characters make Convert.ToByte throw.
                Buff[iCount] = Convert.ToByte(strSubData, 16);
            }

            return true;
        }

        /// <summary>
        /// Extracts the TRaw from kernel
        /// </summary>
        public static bool ExtractFerien_170(CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            // check for respective ranges
            CRange_170 _year = new CRange_170(1, 366);

            // add the strings to the iterator
            for (int index = 0; index < CGlobals.MAX_HOL_RANGE; index++)
            {
                dataMngr.MoveIterator(1); // ignore the first two counters
                dataMngr.MoveIterator(1);

                // Each holiday range takes three items: the two skipped above and then the range
                // string, which CRange_170 parses here.
                string _tempStr = dataMngr.ExtractString();
                timeObject.m_range[index] = new CRange_170(_tempStr);

                // Only whether the intersection with days 1..366 is empty is used; a range that
                // overlaps the year keeps its own bounds, even if part of it lies outside.
                CRange_170 _ivRan = _year.IntersectRange(timeObject.m_range[index]);

                if (_ivRan.IsRangeEmpty() == true)
                {
                    timeObject.m_range[index] = new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
                }
            }

            // extract the membership array from the g_Dataset object 
            string _strTemp = dataMngr.ExtractString();

            // With no membership string the buffer keeps its current contents and the call still
            // succeeds.
            if (_strTemp == null) return true;

            int length = timeObject.m_MemberShipBuff.Length;
            // The buffer is cleared first, so bytes past the end of a short hex string read as
            // zero.
            Array.Clear(timeObject.m_MemberShipBuff, 0, length);
            // Integer division drops an odd trailing character; a string longer than twice the
            // buffer length would index past the buffer at the write below.
            int _half = _strTemp.Length / 2;

            for (int index = 0; index < _half; index++)
            {
                string strSubData = _strTemp.Substring(index * 2, 2);
                timeObject.m_MemberShipBuff[index] = Convert.ToByte(strSubData, 16);
            }

            return true;
        }

        /// <summary>
        /// Returns the day of the year on the basis of the month and day number
        /// </summary>
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            // Adds the lengths of all whole months before nMonth, then nDay. For month 3, day 5 in
            // a non-leap year: 31 + 28 + 5 = 64, and 65 in a leap year. Month 0 or 1 skips the
            // loop, so month 0 with day 0 gives 0, which callers treat as out of range.
            int doy = 1;
            int sum = 0;
            // The current year is used, so the same month and day give a result one higher after
            // February in leap years.
            DateTime dt = DateTime.Now;

            // For nMonth above 12, DaysInMonth throws once the counter reaches 13; the exception
            // is swallowed, and the sum stays at the full year length before nDay is added.
            try
            {
                while (doy < nMonth)
                {
                    sum = sum + DateTime.DaysInMonth(dt.Year, doy);
                    doy++;
                }
            }
            catch (Exception)
            {
            }

            sum = sum + nDay;
            return sum;
        }

        /// <summary>
        /// Updates the day range RAW
        /// </summary>
        public static bool UpdateFerien_170(ref CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            // check for respective ranges
            CRange_170 _year = new CRange_170(1, 366);

            // add the strings to the iterator
            for (int index = 0; index < CGlobals.MAX_HOL_RANGE; index++)
            {
                // set empty range

                CRange_170 _ivRan = _year.IntersectRange(timeObject.m_range[index]);

                // Ranges that miss days 1..366 are written to the device as 0, 0 rather than as
                // the empty marker used on extraction.
                if (_ivRan.IsRangeEmpty() == true)
                {
                    timeObject.m_range[index] = new CRange_170(0, 0);
                }

                // update the Day range to KTPacket
                dataMngr.AddString(timeObject.m_range[index].m_begin, 2, 0);
                // Begin, end and then the range string are written per range, the same three-item
                // layout ExtractFerien_170 reads.
                dataMngr.AddString(timeObject.m_range[index].m_end, 2, 0);

                string _tempStr = string.Empty;
                // GetRange fills the string form of the range, which is stored as the third item
                // of the group.
                timeObject.m_range[index].GetRange(ref _tempStr);
                dataMngr.AddString(_tempStr, 2, 0);
            }

            return true;
        }

        #region PostEditFerien

        /// <summary>
        /// Post processes the membership array
        /// </summary>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            int counter = 0;

            // Twenty rows of two bytes, one row per day off, hold the two numeric parts of its
            // date; the loops below index rows by day-off slot, so CGlobals.MAX_DAYSOFF must not
            // exceed 20.
            byte[][] _buffer = Utility.CreateJaggedArray<byte[][]>(new[] { 20, 2 });
            Utility.FillArray2<byte>(_buffer, 0, new[] { 20, 2 });
            dataMngr.InitIterator();

            for (counter = 0; counter < CGlobals.MAX_DAYSOFF; counter++)
            {
                // Values outside 1..366 are set to VALUE_EMPTY before the helper purges and sorts
                // the list.
                timeObject.m_daysOff[counter] = dataMngr.ExtractInt();
                if (timeObject.m_daysOff[counter] < 1 || timeObject.m_daysOff[counter] > 366)
                    timeObject.m_daysOff[counter] = CGlobals.VALUE_EMPTY;
            }

            // Purging is done before sorting, so sorting works on the list the purge leaves
            // behind.
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();


            // add the strings to the iterator
            dataMngr.InitIterator();

            // The iterator was rewound, so this pass overwrites the same day-off items that were
            // just read.
            for (counter = 0; counter < CGlobals.MAX_DAYSOFF; counter++)
            {
                // Anything still outside 1..366, such as VALUE_EMPTY, is written as 0; zero days
                // leave their buffer row at zero.
                if (timeObject.m_daysOff[counter] < 1 || timeObject.m_daysOff[counter] > 366)
                {
                    timeObject.m_daysOff[counter] = 0;
                }

                string _tempStr = string.Empty;
                int day = timeObject.m_daysOff[counter];
                if (day != 0)
                {
                    // FormatDateTime with true gives two numbers separated by '.'. The first goes
                    // to byte 0 and the second to byte 1, which is the order PostEditFTArray
                    // decodes as day, then month.
                    timeObject.FormatDateTime(ref _tempStr, day, true);
                    int index = _tempStr.IndexOf('.');

                    // Convert.ToByte parses decimal text here, not hex.
                    _buffer[counter][0] = Convert.ToByte(_tempStr.Substring(0, index));
                    _buffer[counter][1] = Convert.ToByte(_tempStr.Substring(index + 1, _tempStr.Length - (index + 1)));
                }

                // Every slot is written back, including zeros, so the item count stays fixed.
                dataMngr.AddString(timeObject.m_daysOff[counter], 2, 0);
            }

            string strTotal = string.Empty;
            // Twenty rows of two bytes give 40 bytes, which are emitted as 80 lowercase hex
            // characters.
            int TotBuffCnt = _buffer.Length * _buffer[0].Length;

            for (int cnt = 0; cnt < TotBuffCnt; cnt++)
            {
                string strMid = string.Empty;
                // cnt / 2 selects the row and cnt % 2 the byte, so cnt = 5 reads row 2, byte 1;
                // the bytes come out in row order.
                strMid = string.Format("{0:x2}", _buffer[cnt / 2 % 20][cnt % 2]);
                strTotal += strMid;
            }

            // The packed day and month string is written as the item after the last day off.
            dataMngr.AddString(strTotal, 2, 0);

            // The bool converts to CSimpleActionResult, so this handler always reports success.
            return true;
        }

        #endregion

        /// <summary>
        /// Edits the time and sets it in the data set.
        /// </summary>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            IXRIRIO.Trovis55xxGUIs.CSetTimeDlg dlgTime = new IXRIRIO.Trovis55xxGUIs.CSetTimeDlg();

            // extract the date from the iterator
            dataMngr.InitIterator();
            // The first item holds the raw time count as decimal text, and the second holds the
            // name shown in the dialog.
            string _strTemp = dataMngr.ExtractString();
            dlgTime.m_strName = dataMngr.ExtractString();
            int nMinutes = Convert.ToInt32(_strTemp);
            // The raw count splits into two fields: the first is nMinutes * FRAC truncated to int,
            // and the second is the remainder modulo (int)(1 / FRAC), scaled by DEL.
            int nSeconds = Convert.ToInt32(nMinutes % (int)(1 / CGlobals.FRAC) * CGlobals.DEL);

            // parse the string according to user interface
            string msg = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref msg);
            // The translated STR_FORMAT_TIME string receives the two fields as arguments 0 and 1.
            dlgTime.m_strTime = String.Format(msg, (int)(nMinutes * CGlobals.FRAC), nSeconds);

            // show the dialog
            if (dlgTime.ShowDialog() != true)
                return false;

            // set the time to the datalog
            dataMngr.InitIterator();
            // This is the reverse of the split above: the text before ':' is multiplied by (int)(1
            // / FRAC), and the text after ':' is divided by DEL and truncated. Text without ':'
            // makes Substring throw.
            int _idx = dlgTime.m_strTime.IndexOf(':');
            nMinutes = Convert.ToInt32(dlgTime.m_strTime.Substring(0, _idx)) * ((int)(1 / CGlobals.FRAC)) +
                    (int)(Convert.ToInt32(dlgTime.m_strTime.Substring(_idx + 1)) / CGlobals.DEL);
            _strTemp = string.Format("{0}", nMinutes);
            // Only the first item is overwritten with the new raw count; the name item is left as
            // it was.
            dataMngr.AddString(_strTemp, 2, 0);

            return true;
        }

        /// <summary>
        /// Converts the Time data to Raw data for datalog(for showing in the Datalog column of permanent values grid)
        /// </summary>
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // extract the date from the iterator
            dataMngr.InitIterator();
            string _strTemp = dataMngr.ExtractString();
            int _idx = _strTemp.IndexOf(':');
            // Parses "a:b" text with the same formula EditTime uses to write back, producing the
            // raw count as decimal text.
            int nMinutes = Convert.ToInt32(Convert.ToInt32(_strTemp.Substring(0, _idx)) * ((int)(1 / CGlobals.FRAC)) + Convert.ToInt32(_strTemp.Substring(_idx + 1)) / CGlobals.DEL);
            _strTemp = string.Format("{0}", nMinutes);

            return _strTemp;
        }

        /// <summary>
        /// Converts the Raw data to processed time data for showing in permanent value grid's data processed column
        /// </summary>
        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // extract the date from the iterator
            dataMngr.InitIterator();
            string _strTemp = dataMngr.ExtractString();

            int nMinutes = Convert.ToInt32(_strTemp);
            // Uses the same two-field split as EditTime, so the processed column matches what the
            // dialog shows.
            int nSeconds = Convert.ToInt32(nMinutes % (int)(1 / CGlobals.FRAC) * CGlobals.DEL);

            // parse the string according to user interface
            string _msg = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref _msg);
            _strTemp = string.Format(_msg, (int)(nMinutes * CGlobals.FRAC), nSeconds);

            return _strTemp;
        }

        /// <summary>
        /// Converts the Ferien/Date Block raw data parsed as ferien into processed for displaying in the data processed column
        /// of the permanent values grid.
        /// </summary>
        public static string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 _hlpTime = new CTimeHelper_170();

            // extract the date from the iterator
            dataMngr.InitIterator();
            // The three items are the range string "begin:end", the begin day and the end day.
            string _strTemp = dataMngr.ExtractString();
            string _strTemp1 = dataMngr.ExtractString();
            string _strTemp2 = dataMngr.ExtractString();
            int _idx = _strTemp.IndexOf(':');

            // A range string without ':' is treated as not used, and the whole value shows as the
            // translated empty text.
            if (_idx < 0) _strTemp = CGlobals.STR_PARAMETER_NOTUSED;

            if (_strTemp != CGlobals.STR_PARAMETER_NOTUSED)
            {
                int _begin = Convert.ToInt32(_strTemp1);
                int _end = Convert.ToInt32(_strTemp2);

                // Each bound is formatted as a date only when it lies in 1..366; otherwise the
                // translated STR_EMPTY text is shown in its place.
                if (_begin >= 1 && _begin <= 366)
                {
                    _hlpTime.FormatDateTime(ref _strTemp1, _begin, false);
                }
                else Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref _strTemp1);

                if (_end >= 1 && _end <= 366)
                {
                    _hlpTime.FormatDateTime(ref _strTemp2, _end, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref _strTemp2);
                }

                string _msg = string.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref _msg);

                // Begin and end texts fill arguments 0 and 1 of the translated holiday-block
                // format.
                _strTemp = string.Format(_msg, _strTemp1, _strTemp2);
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref _strTemp);
            }

            return _strTemp;
        }

        /// <summary>
        /// Converts the Ferien/Date Block data to hex data raw so that it can be unparsed
        /// </summary>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // extract the date from the iterator
            dataMngr.InitIterator();
            // The raw value is the range string itself; the two day items are read but not
            // included in the result.
            string _ex = dataMngr.ExtractString();
            string _day1 = dataMngr.ExtractString();
            string _day2 = dataMngr.ExtractString();

            return _ex;
        }

        /// <summary>
        /// Edits the ferien/date blocks feature. Shows the dialog and sets the data.
        /// </summary>
        public static CSimpleEditActionResult EditFerien_170(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // local variables
            byte[] _fe = new byte[10];
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 _hlpTime = new CTimeHelper_170();
            IXRIRIO.Trovis55xxGUIs.CSetFerienDlg_130 _dlgTime = new IXRIRIO.Trovis55xxGUIs.CSetFerienDlg_130();

            _dlgTime.m_iReglerID = 5579;

            // extract the memory byte from the g_Dataset object
            dataMngr.InitIterator();
            // The five items are the range string, begin day, end day, membership hex string and
            // the index of the byte to edit.
            string _strTemp = dataMngr.ExtractString();
            string _strBeg = dataMngr.ExtractString();
            string _strEnd = dataMngr.ExtractString();
            string _memByte = dataMngr.ExtractString();
            int memByteIndex = dataMngr.ExtractInt();
            // Indexes outside 0..9 fall back to 0, keeping access within the 10-byte _fe array.
            if (memByteIndex < 0 || memByteIndex > 9)
                memByteIndex = 0;

            // counter holds the 10 bytes that are re-encoded after the dialog closes.
            int counter = _fe.Length;
            Utility.FillArray1<byte>(_fe, 0);

            // Two hex characters per byte; a membership string longer than 20 characters would
            // index past _fe.
            int half = _memByte.Length / 2;

            for (int index = 0; index < half; index++)
            {
                string strSubData = _memByte.Substring(index * 2, 2);
                _fe[index] = Convert.ToByte(strSubData, 16);
            }

            int _idx = _strTemp.IndexOf(":");
            // The "begin:end" string takes priority, and the separate begin and end items are used
            // only when it has no ':'.
            int _begin = _idx >= 0 ? Convert.ToInt32(_strTemp.Substring(0, _idx)) : Convert.ToInt32(_strBeg);
            int _end = _idx >= 0 ? Convert.ToInt32(_strTemp.Substring(_idx + 1)) : Convert.ToInt32(_strEnd);

            // An out-of-range begin leaves the helper at its previous day, so the dialog shows the
            // helper's default date.
            if (_begin >= 1 && _begin <= 366)
                _hlpTime.SetDayOfCurrentYear(_begin);

            _dlgTime.m_day1 = _hlpTime.GetDay();
            // The dialog uses zero-based months, hence the -1 here and the +1 when reading back.
            _dlgTime.m_month1 = _hlpTime.GetMonth() - 1;

            // If end is out of range the helper still holds begin, so the dialog's end date equals
            // its begin date.
            if (_end >= 1 && _end <= 366)
                _hlpTime.SetDayOfCurrentYear(_end);

            // set the time to the Ferien class
            _dlgTime.m_day2 = _hlpTime.GetDay();
            _dlgTime.m_month2 = _hlpTime.GetMonth() - 1;

            _dlgTime.m_memByte = _fe[memByteIndex];

            try
            {
                // An exception from the dialog is shown in a message box, and the DialogResult
                // check below then decides whether to continue.
                _dlgTime.ShowDialog();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message + "\r\n" + exc.StackTrace);
            }
            if (_dlgTime.DialogResult != true)
                return false;

            // Clearing the block stores 0x0f at the edited index; otherwise the byte chosen in the
            // dialog is stored there.
            if (_dlgTime.m_empty)
                _fe[memByteIndex] = 0x0f;
            else
                _fe[memByteIndex] = _dlgTime.m_memByte;

            _memByte = string.Empty;
            // All 10 bytes are re-encoded as 20 lowercase hex characters, not just the edited one.
            for (int count = 0; count < counter; count++)
            {
                _strTemp = string.Empty;
                _strTemp = string.Format("{0:x2}", _fe[count]);
                _memByte += _strTemp;
            }

            if (_dlgTime.m_empty)
            {
                // An emptied block writes "0" for the range string and for both days.
                _strTemp = "0";
                _strBeg = "0";
                _strEnd = "0";
            }
            else
            {
                try
                {
                    // Day and month are turned back into a day of the current year; if that
                    // throws, the values are shown and nothing is written.
                    _hlpTime.SetDayAndMonth(_dlgTime.m_day1, _dlgTime.m_month1 + 1);
                    _strBeg = string.Format("{0}", _hlpTime.GetDayOfCurrentYear());

                    _hlpTime.SetDayAndMonth(_dlgTime.m_day2, _dlgTime.m_month2 + 1);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message + "\r\n" + _dlgTime.m_day1 + "\r\n" + _dlgTime.m_month1 + "\r\n" + _dlgTime.m_day2 + "\r\n" + _dlgTime.m_month2);
                    return false;
                }
                _strEnd = string.Format("{0}", _hlpTime.GetDayOfCurrentYear());
                // For example, begin 32 and end 45 give "32:45".
                _strTemp = _strBeg + ":" + _strEnd;
            }

            dataMngr.InitIterator();
            // The first four items are written in the order they were read; the index item is not
            // rewritten.
            dataMngr.AddString(_strTemp, 2, 0);
            dataMngr.AddString(_strBeg, 2, 0);
            dataMngr.AddString(_strEnd, 2, 0);
            dataMngr.AddString(_memByte, 2, 0);

            return true;
        }

        #region PostEditFerien

        /// <summary>
        /// Post processes the ferien day TRaw
        /// </summary>
        public static CSimpleActionResult PostEditFerien_170(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // add the strings to the iterator
            dataMngr.InitIterator();
            // The result of ExtractFerien_170 is not checked; it reads the ranges and the
            // membership string into timeObject.
            ExtractFerien_170(dataMngr, ref timeObject);

            // sort the holidays
            timeObject.SortHoliday();

            // add the strings to the iterator
            dataMngr.InitIterator();
            // Rewinding lets UpdateFerien_170 overwrite the same three-item groups per range that
            // extraction read.
            UpdateFerien_170(ref dataMngr, ref timeObject);

            // add the date block membership array
            string _strTemp;
            // The membership bytes are re-encoded as lowercase hex and written at the position
            // extraction read them from.
            int counter = timeObject.m_MemberShipBuff.Length;
            string _strTotal = string.Empty;
            for (int cnt = 0; cnt < counter; cnt++)
            {
                _strTemp = string.Empty;
                _strTemp = string.Format("{0:x2}", timeObject.m_MemberShipBuff[cnt]);
                _strTotal += _strTemp;
            }
            dataMngr.AddString(_strTotal, 2, 0);

            // Holiday Date Block RAW
            byte[][][] _buffer = Utility.CreateJaggedArray<byte[][][]>(new[] { 10, 2, 2 });
            Utility.FillArray3<byte>(_buffer, 0, new[] { 10, 2, 2 });

            CRange_170 _year = new CRange_170(1, 366);

            // add the strings to the iterator
            for (int index = 0; index < CGlobals.MAX_HOL_RANGE; index++)
            {
                string msg = string.Empty;
                int day;
                int loc;

                CRange_170 _ivRan = _year.IntersectRange(timeObject.m_range[index]);

                if (_ivRan.IsRangeEmpty() == true)
                {
                    timeObject.m_range[index] = new CRange_170(0, 0);
                }

                // A begin or end of 0 leaves its two bytes at zero.
                day = timeObject.m_range[index].m_begin;
                if (day != 0)
                {
                    // FormatDateTime with true gives two numbers split at '.', stored as byte 0
                    // and byte 1 in the same order PostEditFeiertage uses.
                    timeObject.FormatDateTime(ref msg, day, true);
                    loc = msg.IndexOf('.');

                    _buffer[index][0][0] = Convert.ToByte(msg.Substring(0, loc));
                    _buffer[index][0][1] = Convert.ToByte(msg.Substring(loc + 1, msg.Length - (loc + 1)));
                }

                msg = string.Empty;
                day = timeObject.m_range[index].m_end;
                if (day != 0)
                {
                    timeObject.FormatDateTime(ref msg, day, true);
                    loc = msg.IndexOf('.');

                    _buffer[index][1][0] = Convert.ToByte(msg.Substring(0, loc));
                    _buffer[index][1][1] = Convert.ToByte(msg.Substring(loc + 1, msg.Length - loc - 1));
                }
            }

            string strTotal = string.Empty;
            // 10 × 2 × 2 = 40 bytes, which become 80 hex characters.
            int TotBuffCnt = _buffer.Length * _buffer[0].Length * _buffer[0][0].Length;

            for (int cnt = 0; cnt < TotBuffCnt; cnt++)
            {
                string strMid = string.Empty;
                // cnt / 4 picks the range, cnt / 2 % 2 picks begin or end, and cnt % 2 picks the
                // byte; cnt = 6 reads range 1, end, byte 0.
                strMid = string.Format("{0:x2}", _buffer[cnt / 4 % 10][cnt / 2 % 2][cnt % 2]);
                strTotal += strMid;
            }

            // The packed date string follows the membership string as the next item.
            dataMngr.AddString(strTotal, 2, 0);

            return true;
        }

        /// <summary>
        /// Post processes the begin day TRaw
        /// </summary>
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // add the strings to the iterator
            dataMngr.InitIterator();
            // The first item is the new begin day, and the second is the range string it is merged
            // into.
            int _begin = dataMngr.ExtractInt();
            string _strTemp = dataMngr.ExtractString();

            CRange_170 _range = new CRange_170(_strTemp);
            _range.m_begin = _begin;
            // Only the begin bound changes; the end parsed from the existing string is kept.
            _range.GetRange(ref _strTemp);

            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            // Skipping one item makes the write replace the range string, not the begin value.
            dataMngr.AddString(_strTemp, 2, 0);

            return true;
        }

        /// <summary>
        /// Post processes the end day TRaw
        /// </summary>
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // add the strings to the iterator
            dataMngr.InitIterator();
            // Same steps as PostEditFerienA, but the first item replaces the end bound and the
            // begin bound is kept.
            int _end = dataMngr.ExtractInt();
            string _strTemp = dataMngr.ExtractString();

            CRange_170 _range = new CRange_170(_strTemp);
            _range.m_end = _end;
            _range.GetRange(ref _strTemp);

            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            // The updated range string overwrites the second item.
            dataMngr.AddString(_strTemp, 2, 0);

            return true;
        }

        /// <summary>
        /// Post processes the Ferien membership array.
        /// </summary>
        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // local variables
            string _strTemp;
            byte[][] _buffer = Utility.CreateJaggedArray<byte[][]>(new[] { 20, 2 });
            Utility.FillArray2<byte>(_buffer, 0, new[] { 20, 2 });

            dataMngr.InitIterator();
            // The first item holds day and month byte pairs as hex, in the layout
            // PostEditFeiertage writes.
            _strTemp = dataMngr.ExtractString();
            int half = _strTemp.Length / 2;

            for (int index = 0; index < half; index++)
            {
                string strSubData = _strTemp.Substring(index * 2, 2);
                // index / 2 selects the row and index % 2 the byte; after 80 characters the row
                // index wraps back to 0 and overwrites earlier rows.
                _buffer[index / 2 % 20][index % 2] = Convert.ToByte(strSubData, 16);
            }

            for (int count = 0; count < CGlobals.MAX_DAYSOFF; count++)
            {
                // Byte 1 is taken as the month and byte 0 as the day; an all-zero row gives
                // GetDayOfYear(0, 0) = 0, which is then marked empty.
                timeObject.m_daysOff[count] = Convert.ToInt32(GetDayOfYear(_buffer[count][1], _buffer[count][0]));
                if (timeObject.m_daysOff[count] < 1 || timeObject.m_daysOff[count] > 366)
                    timeObject.m_daysOff[count] = CGlobals.VALUE_EMPTY;
            }

            // Purging and then sorting follows the same order as in PostEditFeiertage.
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();


            // add the strings to the iterator
            for (int count = 0; count < CGlobals.MAX_DAYSOFF; count++)
            {
                if (timeObject.m_daysOff[count] < 1 || timeObject.m_daysOff[count] > 366)
                {
                    timeObject.m_daysOff[count] = 0;
                }

                dataMngr.AddString(timeObject.m_daysOff[count], 2, 0);
            }

            dataMngr.InitIterator();
            // The original hex string is written back to the first item with arguments 0, 1,
            // unlike the 2, 0 used elsewhere.
            dataMngr.AddString(_strTemp, 0, 1);

            return true;
        }

        /// <summary>
        /// Post processes the Ferien membership array.
        /// </summary>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // local variables
            string _strTemp;

            byte[][][] _buffer = Utility.CreateJaggedArray<byte[][][]>(new[] { 10, 2, 2 });
            Utility.FillArray3<byte>(_buffer, 0, new[] { 10, 2, 2 });


            dataMngr.InitIterator();
            _strTemp = dataMngr.ExtractString();
            int half = _strTemp.Length / 2;

            for (int index = 0; index < half; index++)
            {
                string strSubData = _strTemp.Substring(index * 2, 2);
                // Uses the same three-level index mapping as the encoder in PostEditFerien_170, so
                // each byte lands back in the range, bound and position it came from.
                _buffer[index / 4 % 10][index / 2 % 2][index % 2] = Convert.ToByte(strSubData, 16);
            }

            // check for respective ranges
            CRange_170 _year = new CRange_170(1, 366);

            for (int count = 0; count < CGlobals.MAX_HOL_RANGE; count++)
            {
                // Byte 1 is read as the month and byte 0 as the day; zero bytes give day 0, which
                // fails the year check below.
                timeObject.m_range[count].m_begin = GetDayOfYear(_buffer[count][0][1], _buffer[count][0][0]);
                timeObject.m_range[count].m_end = GetDayOfYear(_buffer[count][1][1], _buffer[count][1][0]);

                CRange_170 _ivRan = _year.IntersectRange(timeObject.m_range[count]);

                if (_ivRan.IsRangeEmpty() == true)
                {
                    timeObject.m_range[count] = new CRange_170(0, 0);
                }
            }

            // The three-item range groups are written after the hex string, since the iterator
            // still stands past it.
            UpdateFerien(ref dataMngr, timeObject);

            // add the strings to the iterator
            dataMngr.InitIterator();
            // The first item is rewritten with the original hex string, using the same 0, 1
            // arguments as PostEditFTArray.
            dataMngr.AddString(_strTemp, 0, 1);

            return true;
        }

        /// <summary>
        /// Updates the day range RAW
        /// </summary>
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            // check for respective ranges
            CRange_170 _year = new CRange_170(1, 366);

            // add the strings to the iterator
            for (int index = 0; index < CGlobals.MAX_HOL_RANGE; index++)
            {
                // set empty range

                CRange_170 _ivRan = _year.IntersectRange(timeObject.m_range[index]);

                // Uses the same three-item layout and the same 0, 0 reset as UpdateFerien_170.
                if (_ivRan.IsRangeEmpty() == true)
                {
                    timeObject.m_range[index] = new CRange_170(0, 0);
                }

                // update the Day range to KTPacket
                dataMngr.AddString(timeObject.m_range[index].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[index].m_end, 2, 0);

                string _tempStr = string.Empty;
                timeObject.m_range[index].GetRange(ref _tempStr);
                dataMngr.AddString(_tempStr, 2, 0);
            }

            return true;
        }

        #endregion

        #region PreWrite Functions

        /// <summary>
        /// Post processes the temp register1
        /// </summary>
        public static CSimpleActionResult PostEditTempRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            ushort[] array = new ushort[5];

            dataMngr.InitIterator();
            // The first item is read mainly to move past it; the online flag is then taken from
            // the remote-control object.
            bool onlineConnection = dataMngr.ExtractInt() != 0;

            // check the connectivity
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineConnection = remoteControl.isOnlineMode;

            for (int count = 0; count < array.Length; count++)
            {
                // Five values follow the flag; each is truncated to 16 bits.
                array[count] = (ushort)dataMngr.ExtractInt();
            }

            // Sorting into ascending order happens only offline; online, the order is left as it
            // was read.
            if (!onlineConnection)
                Array.Sort(array);

            // Stepping back five items makes the loop below overwrite the same five values, now
            // possibly sorted.
            dataMngr.MoveIterator(-5);

            string strTotal = string.Empty;
            string strSub = string.Empty;

            for (int count = 0; count < array.Length; count++)
            {
                dataMngr.AddString(array[count], 2, 0);

                // The two bytes are swapped before hex formatting, so 0x1234 becomes "3412"; five
                // values give 20 uppercase hex characters.
                ushort ustemp = (ushort)(((array[count] & 0x00FF) << 8) | ((array[count] & 0xFF00) >> 8));
                strSub = string.Format("{0:X4}", ustemp);
                strTotal += strSub;
            }

            // The packed string is written as the item after the five values.
            dataMngr.AddString(strTotal, 2, 0);

            return true;
        }

        /// <summary>
        /// Post processes the deci register1
        /// </summary>
        public static CSimpleActionResult PostEditDeciRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            ushort[] array = new ushort[5];

            dataMngr.InitIterator();
            bool onlineConnection = dataMngr.ExtractInt() != 0;

            // check the connectivity
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineConnection = remoteControl.isOnlineMode;

            for (int count = 0; count < array.Length; count++)
            {
                array[count] = (ushort)dataMngr.ExtractInt();
            }

            if (!onlineConnection)
                Array.Sort(array);

            dataMngr.MoveIterator(-5);

            string strTotal = string.Empty;
            string strSub = string.Empty;

            for (int count = 0; count < array.Length; count++)
            {
                dataMngr.AddString(array[count], 2, 0);

                ushort ustemp = (ushort)(((array[count] & 0x00FF) << 8) | ((array[count] & 0xFF00) >> 8));
                // Identical to PostEditTempRegister1 except that the hex digits are lowercase.
                strSub = string.Format("{0:x4}", ustemp);
                strTotal += strSub;
            }

            dataMngr.AddString(strTotal, 2, 0);

            return true;
        }

        /// <summary>
        /// Post processes the temp array1
        /// </summary>
        public static CSimpleActionResult PostEditTempArray1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            ushort[] array = new ushort[5];
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            string _strTemp = dataMngr.ExtractString();
            bool onlineConnection = dataMngr.ExtractInt() != 0;

            // check the connectivity
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineConnection = remoteControl.isOnlineMode;

            // Four hex characters per value. More than 20 characters would exceed the five-slot
            // array, and a trailing partial group is dropped.
            int half = _strTemp.Length / 4;

            for (int index = 0; index < half; index++)
            {
                string strSubData = _strTemp.Substring(index * 4, 4);
                array[index] = Convert.ToUInt16(strSubData, 16);

                // Swapping the two elements of the byte array reverses the byte order whatever the
                // platform endianness: "3412" parses to 0x3412 and becomes 0x1234 = 4660, undoing
                // the packing in PostEditTempRegister1.
                byte[] b = BitConverter.GetBytes(array[index]);
                byte bTemp = b[0];
                b[0] = b[1];
                b[1] = bTemp;
                array[index] = BitConverter.ToUInt16(b, 0);
            }

            for (int index = 0; index < half; index++)
            {
                // The values are written as decimal text into the items after the flag, one per
                // parsed group.
                dataMngr.AddString(array[index].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Post processes the deci array1
        /// </summary>
        public static CSimpleActionResult PostEditDeciArray1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            ushort[] array = new ushort[5];
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            string _strTemp = dataMngr.ExtractString();
            bool onlineConnection = dataMngr.ExtractInt() != 0;

            // check the connectivity
            IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineConnection = remoteControl.isOnlineMode;

            int half = _strTemp.Length / 4;

            for (int index = 0; index < half; index++)
            {
                string strSubData = _strTemp.Substring(index * 4, 4);
                // Same decoding as PostEditTempArray1; hex digits of either case parse.
                array[index] = Convert.ToUInt16(strSubData, 16);

                byte[] b = BitConverter.GetBytes(array[index]);
                byte bTemp = b[0];
                b[0] = b[1];
                b[1] = bTemp;
                array[index] = BitConverter.ToUInt16(b, 0);
            }

            for (int index = 0; index < half; index++)
            {
                dataMngr.AddString(array[index].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// PreWrite processing function to add the configurable heating program data
        /// </summary>
        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();

            // skip empty
            string _tempStr = dataMngr.ExtractString();

            // The first item's content is dropped, and that item receives the concatenated program
            // at the rewrite below.
            _tempStr = string.Empty;

            // total of 28 = 4 pumps (pump 4 not used) * 7 (days of week)
            for (int index = 0; index < 28; index++)
            {
                // get the data
                _tempStr += dataMngr.ExtractString();
            }

            // add up
            dataMngr.InitIterator();
            // The 28 day strings are joined into one value and written to the first item.
            dataMngr.AddString(_tempStr, 2, 0);

            return true;
        }

        /// <summary>
        /// PreWrite processing function to add the configurable heating program data for CO3
        /// </summary>
        public static CSimpleActionResult PreWriteCO3TProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();

            // skip empty
            string _tempStr = dataMngr.ExtractString();

            _tempStr = string.Empty;

            // total of 7 = 1 pump (Circuit Pump) * 7 (days of week)
            for (int index = 0; index < 7; index++)
            {
                // get the data
                _tempStr += dataMngr.ExtractString();
            }
            // add up
            dataMngr.InitIterator();
            // The seven day strings are joined and written to the first item, as in
            // PreWriteTProgArray.
            dataMngr.AddString(_tempStr, 2, 0);

            return true;
        }
        /// <summary>
        /// PreWrite processing function to add the configurable heating program data for TRIOVIS
        /// </summary>
        public static CSimpleActionResult PreWriteTUProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();

            // skip empty
            string _tempStr = dataMngr.ExtractString();

            _tempStr = string.Empty;

            // total of 7 = 1 pump (Circuit Pump) * 7 (days of week)
            for (int index = 0; index < 7; index++)
            {
                // get the data
                _tempStr += dataMngr.ExtractString();
            }
            // add up
            dataMngr.InitIterator();
            // Same as PreWriteCO3TProgArray: seven items are joined and written to the first item.
            dataMngr.AddString(_tempStr, 2, 0);

            return true;
        }
        #endregion
    }
}

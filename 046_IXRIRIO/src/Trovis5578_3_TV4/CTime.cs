/*
 * Converts calendar and time settings between the raw item values read through CDataManager and
 * the day/month, hour:minute and hex-string forms used by editing dialogs and device arrays. Each
 * public static handler wraps the item list in a new CDataManager and reads items in a fixed order
 * with InitIterator and Extract calls. It then rewinds or moves the iterator and writes results
 * back with AddString, so the item order each handler expects is part of its contract. Holiday
 * ranges and single days off are held in a CTimeHelper_170 as day-of-year numbers 1..366 and
 * stored as packed day/month bytes in hex. ExtractFerien_170 reads and UpdateFerien_170 writes the
 * three-items-per-range layout that PostEditFerien_170 rewrites in sorted order. Word arrays are
 * written as byte-swapped four-digit hex words and read back by reversing the swap.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;



namespace IXRIRIO.Trovis5578_3_TV4
{
    /// <summary>
    /// Holds static handlers plus one private helper and keeps no state between calls, so every
    /// handler rebuilds its working objects from the item list it receives.
    /// </summary>
    public class CTime
    {
        /// <summary>
        /// Private constructor, so no code outside the class can create instances.
        /// </summary>
        CTime()
        { }

        /// <summary>
        /// Parses strData as consecutive two-digit hex bytes into Buff, e.g. "0a1f" gives
        /// Buff[0]=0x0a and Buff[1]=0x1f. An odd length returns false before Buff is touched; Buff
        /// must hold at least Length/2 entries, and a non-hex pair makes Convert.ToByte throw.
        /// </summary>
        private bool SetBits(ref string strData, ref Byte[] Buff)
        {
            int len = strData.Length;

            if ((len % 2) != 0)
                return false;

            int iLen = len / 2;

            for (int i = 0; i < iLen; ++i)
            {
                string strRead = strData.Substring(i * 2, 2);
                Buff[i] = Convert.ToByte(strRead, 16);
            }

            return true;
        }


        #region 5578_3L specific

        /// <summary>
        /// Reads the layout written by UpdateFerien_170: three items per range, of which the first
        /// two are skipped and the third, the range text, is parsed into timeObject.m_range[i]. One
        /// more item, a hex string, then fills m_MemberShipBuff. The caller must position the
        /// iterator at the first range item.
        /// </summary>
        public static bool ExtractFerien_170(CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            int i;
            string strz;

            CRange_170 m_range = new CRange_170(1, 366);
            for (i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                // Skips the begin and end items; only the range text of each triple is used as
                // input.
                dataMngr.MoveIterator(1);
                dataMngr.MoveIterator(1);
                string strReadFeiertage = dataMngr.ExtractString();

                timeObject.m_range[i] = new CRange_170(strReadFeiertage);                  // Holidays or Off-Days

                // A range sharing no day with 1..366 gets VALUE_EMPTY in both bounds, so invalid
                // text does not survive as day numbers.
                if ((m_range.IntersectRange(timeObject.m_range[i]).IsRangeEmpty()))
                    timeObject.m_range[i] = new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
            }

            strz = dataMngr.ExtractString();
            // A null membership item leaves m_MemberShipBuff as it was and still reports success.
            if (strz == null)
            {
                return true;
            }

            int byr = timeObject.m_MemberShipBuff.Length;

            // Cleared first so bytes beyond the parsed string stay zero, e.g. a 4-character string
            // sets only the first two bytes.
            Array.Clear(timeObject.m_MemberShipBuff, 0, byr);

            // Integer division drops an odd trailing character; a string longer than twice the
            // buffer length makes the indexer throw.
            int iLenZ = strz.Length / 2;
            for (i = 0; i < iLenZ; ++i)
            {
                string strfeiertag = strz.Substring(i * 2, 2);
                timeObject.m_MemberShipBuff[i] = Convert.ToByte(strfeiertag, 16);
            }

            return true;
        }

        /// <summary>
        /// Converts a 1-based month and a day to a day-of-year number using the current year's
        /// month lengths, so the result depends on whether the current year is a leap year: month
        /// 3, day 5 gives 31+28+5 = 64, or 65 in a leap year. Months 0 and 1 skip the loop and
        /// return nDay unchanged. The day is not checked against the month length.
        /// </summary>
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            int i = 1;
            int retDayOfYear = 0;
            DateTime d = DateTime.Now;

            try
            {
                while (i < nMonth)
                {
                    // DaysInMonth throws for a month above 12, which happens only when nMonth
                    // exceeds 13; the catch then returns the partial sum without nDay, e.g. month
                    // 14 yields 365 or 366.
                    retDayOfYear += DateTime.DaysInMonth(d.Year, i);
                    i++;
                }

                retDayOfYear += nDay;
            }
            catch (Exception)
            { }

            return retDayOfYear;
        }


        /// <summary>
        /// Writes each range as three items at the current iterator position: begin, end, then the
        /// range text from GetRange. Ranges sharing no day with 1..366 are first replaced by (0,0)
        /// inside timeObject, so they are written as zeros and the caller sees the normalized
        /// ranges afterwards. ExtractFerien_170 reads this layout back.
        /// </summary>
        public static bool UpdateFerien_170(ref CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
          
            CRange_170 m_range = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                if (m_range.IntersectRange(timeObject.m_range[i]).IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);

                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);
                string strTemp = string.Empty;
                timeObject.m_range[i].GetRange(ref strTemp);
                dataMngr.AddString(strTemp, 2, 0);
            }

            return true;
        }

        #endregion


        #region 5578_3H specific

        /// <summary>
        /// Normalizes the single days off: reads MAX_DAYSOFF day-of-year items, marks values
        /// outside 1..366, purges and sorts them, and writes them back over the same items with 0
        /// for empty slots. It then writes one hex item holding a day byte and a month byte per
        /// slot, built from the sorted days.
        /// </summary>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // Twenty two-byte day/month slots; MAX_DAYSOFF must not exceed 20 or the second loop
            // indexes past the table. Slots for empty days stay 0/0.
            byte[][] dayOfYear = new byte[20][];

            for (int i = 0; i < 20; i++)
            {
                dayOfYear[i] = new byte[2];
            }

            dataMngr.InitIterator();

            for (int i = 0; i < CGlobals.MAX_DAYSOFF; ++i)
            {
                timeObject.m_daysOff[i] = dataMngr.ExtractInt();

                // Out-of-range days are marked VALUE_EMPTY before PurgeDayOff and SortDayOff run.
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }

            timeObject.PurgeDayOff();
            timeObject.SortDayOff();
            // Rewinds so the normalized days overwrite the items they were read from, in sorted
            // order; the hex item goes to the item after them.
            dataMngr.InitIterator();
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; ++i)
            {
                // Empty entries are written as 0 rather than VALUE_EMPTY.
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                    timeObject.m_daysOff[i] = 0;

                string dayMonth = string.Empty;
                int year_day = timeObject.m_daysOff[i];

                if (year_day != 0)
                {
                    // The code expects text of the form day.month and splits it at the first dot
                    // into a day byte and a month byte; text without a dot makes Substring throw.
                    timeObject.FormatDateTime(ref dayMonth, year_day, true);
                    int index = dayMonth.IndexOf('.');
                    dayOfYear[i][0] = Convert.ToByte(dayMonth.Substring(0, index));
                    dayOfYear[i][1] = Convert.ToByte(dayMonth.Substring(index + 1, dayMonth.Length - index - 1));
                }

                dataMngr.AddString(timeObject.m_daysOff[i], 2, 0);
            }

            string strFT = string.Empty;
            // Serializes slot by slot, day before month: nz = 0 gives slot 0 day, 1 slot 0 month,
            // 2 slot 1 day; 40 bytes give 80 lowercase hex characters.
            int len = dayOfYear.Length * dayOfYear[0].Length;

            for (int nz = 0; nz < len; ++nz)
            {
                string s = string.Empty;
                s = string.Format("{0:x2}", dayOfYear[(nz / 2) % 20][nz % 2]);
                strFT += s;
            }

            dataMngr.AddString(strFT, 2, 0);

            return true;
        }

        #endregion
        #region 555xN and 558xN  specific

        /// <summary>
        /// Eintrag:      
        ///    CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        /// </summary>
        /// <return>
        /// CSimpleEditActionResult
        /// </return>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            Trovis55xxGUIs.CSetTimeDlg dlg = new Trovis55xxGUIs.CSetTimeDlg();

            dataMngr.InitIterator();

            // The first item is the raw time value, the second the label shown in the dialog.
            string strData = dataMngr.ExtractString();
            dlg.m_strName = dataMngr.ExtractString();
            int iVal = Convert.ToInt32(strData);
            int irVal;
            // Splits the raw count into a whole part and a remainder: hours are iVal*FRAC
            // truncated, minutes are (iVal mod 1/FRAC) * DEL. 1/FRAC is truncated to int, so FRAC
            // is expected to be the reciprocal of a whole number.
            irVal = Convert.ToInt32((iVal % (int)(1d / CGlobals.FRAC)) * CGlobals.DEL);

            string strFormatTime = string.Empty;

            // The display pattern comes from the translation database and receives hours and
            // minutes as arguments 0 and 1.
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strFormatTime);

            dlg.m_strTime = string.Format(strFormatTime, (int)(iVal * (CGlobals.FRAC)), irVal);

            // ShowDialog returns a nullable bool; null or false cancels and nothing is written.
            if (dlg.ShowDialog() != true)
                return false;

            dataMngr.InitIterator();
            int idx = dlg.m_strTime.IndexOf(':');
            // Inverse of the split above: text h:m becomes h*(1/FRAC) + m/DEL with the quotient
            // truncated, so minutes that are not a multiple of DEL are rounded down. Text without
            // a colon makes IndexOf return -1 and Substring throw.
            iVal = Convert.ToInt32(dlg.m_strTime.Substring(0, idx)) * (int)(1d / CGlobals.FRAC) + (int)(Convert.ToInt32(dlg.m_strTime.Substring(idx + 1)) / CGlobals.DEL);
            strData = string.Format("{0}", iVal);

            // Overwrites the first item, the raw value, because the iterator was rewound.
            dataMngr.AddString(strData, 2, 0);

            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///  string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        /// <return>
        /// string
        /// </return>
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Parses display text h:m into the raw count with the same formula as EditTime and
            // returns the number as a decimal string; text without a colon makes Substring throw.
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();

            string strData = dataMngr.ExtractString();  //xx:yy

            int idx = strData.IndexOf(':');
            int iVal = Convert.ToInt32(Convert.ToInt32(strData.Substring(0, idx)) * (int)(1d / (CGlobals.FRAC)) + ((Convert.ToInt32(strData.Substring(idx + 1))) / CGlobals.DEL));

            strData = string.Format("{0}", iVal);

            return strData;
        }

        /// <summary>
        /// Eintrag:      
        ///   string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        /// <return>
        /// string
        /// </return>
        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Inverse of ConvertTimeToRaw: formats the raw count as hours and minutes with the
            // translated pattern.
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            int iVal = Convert.ToInt32(dataMngr.ExtractString());

            int irVal;

            irVal = Convert.ToInt32((iVal % (int)(1d / CGlobals.FRAC)) * CGlobals.DEL);

            string strFormatTime = string.Empty;

            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strFormatTime);

            return string.Format(strFormatTime, (int)(iVal * (CGlobals.FRAC)), irVal);
        }

        /// <summary>
        /// Eintrag:      
        ///   string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        /// <return> string</return>
        public static string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Builds the display text of one holiday block from three items: the combined switch
            // string, the start day and the end day. When the switch string contains a colon, the
            // start and end items must hold integers or Convert.ToInt32 throws.
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();

            string strTimeToSwitch = dataMngr.ExtractString();
            string strVonTag = dataMngr.ExtractString();
            string strBisTag = dataMngr.ExtractString();

            // A switch string without a colon counts as not used; this includes the "0" that
            // EditFerien_170 writes for an emptied block.
            if (strTimeToSwitch.IndexOf(':') < 0)
                strTimeToSwitch = CGlobals.STR_PARAMETER_NOTUSED;

            if (strTimeToSwitch != CGlobals.STR_PARAMETER_NOTUSED)
            {
                int nvon = Convert.ToInt32(strVonTag);
                int nbis = Convert.ToInt32(strBisTag);

                // Only days 1..366 are formatted as dates; any other value shows the translated
                // empty marker on that side alone.
                if ((nvon >= 1) && (nvon <= 366))
                    timeObject.FormatDateTime(ref strVonTag, nvon, false);
                else
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strVonTag);

                if ((nbis >= 1) && (nbis <= 366))
                    timeObject.FormatDateTime(ref strBisTag, nbis, false);
                else
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strBisTag);


                string strFormatTime = string.Empty;
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref strFormatTime);
                strTimeToSwitch = string.Format(strFormatTime, strVonTag, strBisTag);
            }
            else
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strTimeToSwitch);

            return strTimeToSwitch;
        }

        /// <summary>
        /// Eintrag:      
        ///   string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        /// </summary>
        /// <return> string</return>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Returns the combined switch string unchanged; the two following items are read only
            // to move the iterator past the block.
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();

            string strTimeToSwitch = dataMngr.ExtractString();
            dataMngr.ExtractString();
            dataMngr.ExtractString();

            return strTimeToSwitch;
        }


        /// <summary>
        /// Eintrag:      
        ///this.EditFerien_170
        /// </summary>
        /// <return>
        /// CSimpleEditActionResult
        /// </return>
        public static CSimpleEditActionResult EditFerien_170(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ten membership bytes, one per holiday block; nselholiday selects the byte the dialog
            // edits.
            byte[] flagBits = new byte[10];
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            Trovis55xxGUIs.CSetFerienDlg_130 dlg = new Trovis55xxGUIs.CSetFerienDlg_130();
            dlg.m_iReglerID = 5578;

            dataMngr.InitIterator();
            string strTimeToSwitch = dataMngr.ExtractString();
            string strVonTag = dataMngr.ExtractString();
            string strBisTag = dataMngr.ExtractString();
            string strSelectedHolidays = dataMngr.ExtractString();
            int nselholiday = dataMngr.ExtractInt();              // current selected holiday

            // Indexes outside the ten flag bytes fall back to block 0.
            if ((nselholiday < 0) || (nselholiday > 9))
                nselholiday = 0;

            int Blen = flagBits.Length;
            Utility.FillArray1<byte>(flagBits, 0);

            string strRead;
            // Two hex digits per byte; more than 20 characters would overflow flagBits.
            int iLen = strSelectedHolidays.Length / 2;
            for (int i = 0; i < iLen; ++i)
            {
                strRead = strSelectedHolidays.Substring(i * 2, 2);
                flagBits[i] = Convert.ToByte(strRead, 16);
            }

            int idx = strTimeToSwitch.IndexOf(":");
            // A combined string such as "10:20" supplies start 10 and end 20; without a colon the
            // separate start and end items are used.
            int year_day_start = (idx >= 0) ? Convert.ToInt32(strTimeToSwitch.Substring(0, idx)) : Convert.ToInt32(strVonTag);
            int year_day_end = (idx >= 0) ? Convert.ToInt32(strTimeToSwitch.Substring(idx + 1)) : Convert.ToInt32(strBisTag);

            // A start day outside 1..366 is not applied, so the dialog shows whatever date
            // timeObject already holds; an out-of-range end day likewise leaves the start date in
            // place for the end fields.
            if ((year_day_start >= 1) && (year_day_start <= 366))
                timeObject.SetDayOfCurrentYear(year_day_start);

            dlg.m_day1 = timeObject.GetDay();
            // The dialog takes zero-based months, hence the -1 here and the +1 when reading back.
            dlg.m_month1 = timeObject.GetMonth() - 1;

            if ((year_day_end >= 1) && (year_day_end <= 366))
                timeObject.SetDayOfCurrentYear(year_day_end);

            dlg.m_day2 = timeObject.GetDay();
            dlg.m_month2 = timeObject.GetMonth() - 1;

            dlg.m_memByte = flagBits[nselholiday];

            // An exception from the dialog is shown in a message box; DialogResult is still
            // checked afterwards.
            try
            { dlg.ShowDialog(); }
            catch (Exception ex)
            { System.Windows.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace); }

            // Cancel, or closing without a result, leaves all items unchanged.
            if ((dlg.DialogResult == null) || (dlg.DialogResult == false))
                return false;

            // An emptied block gets flag byte 0x0f and, below, all three day strings set to "0",
            // so ConvertFerienToProcessed later finds no colon and shows it as not used.
            if (dlg.m_empty)
                flagBits[nselholiday] = 0x0f;
            else
                flagBits[nselholiday] = dlg.m_memByte;

            strSelectedHolidays = string.Empty;
            // Re-serializes all ten bytes, so the output is always 20 lowercase hex characters
            // even when the input was shorter.
            for (int i = 0; i < Blen; ++i)
            {
                string hexByte = string.Empty;
                hexByte = string.Format("{0:x2}", flagBits[i]);
                strSelectedHolidays += hexByte;
            }
            if (dlg.m_empty)
            {
                strTimeToSwitch = "0";
                strVonTag = "0";
                strBisTag = "0";
            }
            else
            {
                // SetDayAndMonth may throw for an impossible date; the entered values are shown
                // and nothing is written.
                try
                {
                    timeObject.SetDayAndMonth(dlg.m_day1, dlg.m_month1 + 1);  // +1 !
                    strVonTag = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                    timeObject.SetDayAndMonth(dlg.m_day2, dlg.m_month2 + 1);  // +1 !
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message + "\r\n" + dlg.m_day1.ToString() + "\r\n" + dlg.m_month1.ToString() + "\r\n" + dlg.m_day2.ToString() + "\r\n" + dlg.m_month2.ToString());
                    return false;
                }
                strBisTag = string.Format("{0}", timeObject.GetDayOfCurrentYear());

                strTimeToSwitch = strVonTag + ":" + strBisTag;
            }

            // Rewrites the first four items; the selected-index item is left as read.
            dataMngr.InitIterator();
            dataMngr.AddString(strTimeToSwitch, 2, 0);
            dataMngr.AddString(strVonTag, 2, 0);
            dataMngr.AddString(strBisTag, 2, 0);
            dataMngr.AddString(strSelectedHolidays, 2, 0);

            return true;
        }

        #region new

        /// <summary>
        /// Eintrag:      
        ///
        /// Post verstecktem Edit der Ferien
        /// Plausibilisierung 1 <=  Tag <= 366
        /// </summary>
        /// <return> bool; immer true</return>

        public static CSimpleActionResult PostEditFerien_170(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            dataMngr.InitIterator();
            // Parses ranges and membership from the items; SortHoliday then reorders the ranges
            // held in timeObject.
            ExtractFerien_170(dataMngr, ref timeObject);
            timeObject.SortHoliday();
            // Rewinding makes UpdateFerien_170 overwrite the same triples ExtractFerien_170 read,
            // now sorted; the membership item and the packed day/month item follow them.
            dataMngr.InitIterator();

            UpdateFerien_170(ref dataMngr, ref timeObject);

            string strTemp;
            int itemps = timeObject.m_MemberShipBuff.Length;
            string strMembBuff = string.Empty;

            #region Create the MembershipArray x1  with each 8 bits

            // Writes each membership byte as two lowercase hex digits, e.g. 0x0f and 0x01 give
            // "0f01"; this lands on the item the membership was read from.
            for (int i = 0; i < itemps; ++i)
            {
                strTemp = string.Empty;
                strTemp = string.Format("{0:x2}", timeObject.m_MemberShipBuff[i]);
                strMembBuff += strTemp;
            }

            dataMngr.AddString(strMembBuff, 2, 0);

            #endregion

            #region Compute periods HolidayArray

            string strRange = string.Empty;
            // Ten blocks of begin/end day/month byte pairs; MAX_HOL_RANGE must not exceed 10.
            // Bounds equal to 0 keep zero bytes.
            byte[][][] dayRange = new byte[10][][];

            for (int i = 0; i < 10; i++)
            {
                dayRange[i] = new byte[2][];

                dayRange[i][0] = new byte[2];
                dayRange[i][1] = new byte[2];
            }

            CRange_170 m_range = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                string dayMonth = string.Empty;
                // Repeats the check from UpdateFerien_170, so ranges emptied there are already
                // (0,0) here.
                if (m_range.IntersectRange(timeObject.m_range[i]).IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0); //machmer raus

                int vonTag = timeObject.m_range[i].m_begin;
                if (vonTag != 0) // anfang
                {
                    timeObject.FormatDateTime(ref dayMonth, vonTag, true); // anfang ferien tag.monat
                    int index = dayMonth.IndexOf('.');
                    dayRange[i][0][0] = Convert.ToByte(dayMonth.Substring(0, index)); // day
                    dayRange[i][0][1] = Convert.ToByte(dayMonth.Substring(index + 1, dayMonth.Length - (index + 1))); // month
                }

                dayMonth = string.Empty;
                vonTag = timeObject.m_range[i].m_end;
                if (vonTag != 0) // ende
                {
                    timeObject.FormatDateTime(ref dayMonth, vonTag, true); // ende ferien tag.monat
                    int index = dayMonth.IndexOf('.');
                    dayRange[i][1][0] = Convert.ToByte(dayMonth.Substring(0, index)); // day
                    dayRange[i][1][1] = Convert.ToByte(dayMonth.Substring(index + 1, dayMonth.Length - index - 1));			// month
                }
            }

            string strFT = string.Empty;
            // Flattening order: i/4 picks the block, (i/2)%2 begin or end, i%2 day or month, e.g.
            // i = 5 gives block 1, begin, month. 40 bytes give 80 hex characters.
            itemps = dayRange.Length * dayRange[0].Length * dayRange[0][0].Length;
            for (int i = 0; i < itemps; ++i)//Serialize the data
            {
                strTemp = string.Empty;
                strTemp = string.Format("{0:x2}", dayRange[(i / 4) % 10][(i / 2) % 2][i % 2]);
                strFT += strTemp;
            }

            dataMngr.AddString(strFT, 2, 0);

            #endregion

            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///  this.PostEditFerienA
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();

            // Reads the new start day and the range text, replaces only the range's begin, and
            // writes the re-rendered text back.
            int ianf = dataMngr.ExtractInt();
            string strfts = dataMngr.ExtractString();

            CRange_170 range = new CRange_170(strfts);
            range.m_begin = ianf;
            range.GetRange(ref strfts);

            dataMngr.InitIterator(); //Change start = 1
            // Skips the first item, the start day, so AddString overwrites the range text in the
            // second item.
            dataMngr.MoveIterator(1);
            dataMngr.AddString(strfts, 2, 0);
            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///  this.PostEditFerienE
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();

            // Same as PostEditFerienA but replaces the range's end instead of its begin.
            int iend = dataMngr.ExtractInt();
            string strfts = dataMngr.ExtractString();

            CRange_170 range = new CRange_170(strfts);
            range.m_end = iend;
            range.GetRange(ref strfts);

            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            dataMngr.AddString(strfts, 2, 0); //Change      start = 1, end = 2
            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///  this.PostEditFTArray
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Inverse of PostEditFeiertage: decodes the packed day/month hex item into day-of-year
            // numbers, normalizes them, and writes them to the items following it.
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string strRead;

            byte[][] dayOfYear = new byte[20][];

            for (int i = 0; i < 20; i++)
            {
                dayOfYear[i] = new byte[2];
            }

            dataMngr.InitIterator();

            strRead = dataMngr.ExtractString();
            int iLen = strRead.Length / 2;

            // Two hex digits per byte, filled in the same day-then-month order used when packing;
            // (i/2)%20 wraps, so data beyond 80 characters overwrites earlier slots.
            for (int i = 0; i < iLen; ++i)
            {
                string strHol = strRead.Substring(i * 2, 2);
                dayOfYear[(i / 2) % 20][i % 2] = Convert.ToByte(strHol, 16);
            }

            for (int i = 0; i < CGlobals.MAX_DAYSOFF; ++i)
            {
                // Bytes are stored day first, so the month comes from index 1. An all-zero slot
                // yields 0 and is marked empty; a month of 0 with a nonzero day yields that day as
                // is.
                timeObject.m_daysOff[i] = GetDayOfYear(dayOfYear[i][1], dayOfYear[i][0]);

                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }

            timeObject.PurgeDayOff();
            timeObject.SortDayOff();

            for (int i = 0; i < CGlobals.MAX_DAYSOFF; ++i)
            {
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                    timeObject.m_daysOff[i] = 0;

                // The iterator stands after the hex item, so the days go to the items that follow
                // it.
                dataMngr.AddString(timeObject.m_daysOff[i], 2, 0);
            }

            dataMngr.InitIterator();
            dataMngr.AddString(strRead, 0, 1);

            return true;
        }



        /// <summary>
        /// Eintrag:      
        ///    this.PostEditFerienArray
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Inverse of the packed output of PostEditFerien_170: decodes day/month bytes per
            // block into day-of-year bounds and writes begin/end/range triples after the hex item.
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            byte[][][] dayRange = new byte[10][][];

            for (int i = 0; i < 10; i++)
            {
                dayRange[i] = new byte[2][];

                dayRange[i][0] = new byte[2];
                dayRange[i][1] = new byte[2];
            }

            dataMngr.InitIterator();

            string strRead = dataMngr.ExtractString();
            int iLen = strRead.Length / 2;

            for (int i = 0; i < iLen; ++i)
            {
                string strHol = strRead.Substring(i * 2, 2);
                // Same i/4, (i/2)%2, i%2 order as the packing loop in PostEditFerien_170.
                dayRange[(i / 4) % 10][(i / 2) % 2][i % 2] = Convert.ToByte(strHol, 16);
            }

            CRange_170 m_range = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                // Index 1 holds the month and index 0 the day; the bounds are assigned into the
                // entries of a fresh CTimeHelper_170, so its m_range entries must already exist.
                timeObject.m_range[i].m_begin = GetDayOfYear(dayRange[i][0][1], dayRange[i][0][0]);
                timeObject.m_range[i].m_end = GetDayOfYear(dayRange[i][1][1], dayRange[i][1][0]);
                // A range with no day in 1..366, including one decoded from all-zero bytes,
                // becomes (0,0).
                if ((m_range.IntersectRange(timeObject.m_range[i]).IsRangeEmpty()))
                    timeObject.m_range[i] = new CRange_170(0, 0);
            }

            UpdateFerien(ref dataMngr, timeObject);

            dataMngr.InitIterator();
            dataMngr.AddString(strRead, 0, 1);

            return true;
        }


        /// <summary>
        /// Same three-items-per-range writer as UpdateFerien_170, but takes timeObject without ref;
        /// PostEditFerienArray calls it.
        /// </summary>
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            CRange_170 m_range = new CRange_170(1, 366);

            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; ++i)
            {
                if ((m_range.IntersectRange(timeObject.m_range[i]).IsRangeEmpty()))
                    timeObject.m_range[i] = new CRange_170(0, 0);

                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);
                string strTemp = string.Empty;
                timeObject.m_range[i].GetRange(ref strTemp);
                dataMngr.AddString(strTemp, 2, 0);
            }

            return true;
        }

        #endregion

        #region PostEdit of Temp Registry 0/1 Queries

        /// <summary>
        /// Eintrag:      
        ///         this.PostEditTempRegister1
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditTempRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();

            // The first item is consumed so the following reads start at the five values; its
            // value is then replaced by the application's online flag.
            bool br = dataMngr.ExtractInt() != 0;

            // get the online mode of the main application over its remote control
            br = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            ushort[] tempArray = new ushort[5];
            for (int i = 0; i < tempArray.Length; ++i)
            {
                // Casting to ushort wraps values outside 0..65535, e.g. -1 becomes 65535.
                tempArray[i] = (ushort)dataMngr.ExtractInt();
            }

            // The five values are sorted ascending only when offline.
            if (br == false)
            {
                Array.Sort(tempArray);
            }

            // Steps back over the five values so they are rewritten in place; the hex string then
            // goes to the item after them.
            dataMngr.MoveIterator(-5);

            string strTemp = string.Empty;
            string hexWord = string.Empty;

            for (int i = 0; i < tempArray.Length; ++i)
            {
                dataMngr.AddString(tempArray[i], 2, 0);
                // Swaps the two bytes of each word, e.g. 0x012C becomes 0x2C01 and is written as
                // "2C01"; five words give 20 uppercase hex characters. PostEditTempArray1 reverses
                // this swap.
                ushort swappedValue = (ushort)(((tempArray[i] & 0x00ff) << 8) | ((tempArray[i] & 0xff00) >> 8));
                hexWord = string.Format("{0:X4}", swappedValue);
                strTemp += hexWord;
            }

            System.Diagnostics.Trace.WriteLine("------------>PostEditTempRegister1<------------ string :" + strTemp);

            dataMngr.AddString(strTemp, 2, 0);

            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///    this.PostEditDeciRegister1
        /// </summary>
        /// <return> bool; immer true</return>

        public static CSimpleActionResult PostEditDeciRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();

            // As in PostEditTempRegister1, the first item is consumed and its value replaced by
            // the online flag.
            bool br = dataMngr.ExtractInt() != 0;

            // get the online mode of the main application over its remote control
            br = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            ushort[] tempArray = new ushort[5];

            for (int i = 0; i < tempArray.Length; ++i)
            {
                tempArray[i] = (ushort)dataMngr.ExtractInt();
            }

            if (br == false)
            {
                Array.Sort(tempArray);
            }

            // Steps back over the five values so they are rewritten in place before the hex
            // string.
            dataMngr.MoveIterator(-5);

            string strTemp = string.Empty;
            string hexWord = string.Empty;

            for (int i = 0; i < tempArray.Length; ++i)
            {
                dataMngr.AddString(tempArray[i], 2, 0);
                ushort swappedValue = (ushort)(((tempArray[i] & 0x00ff) << 8) | ((tempArray[i] & 0xff00) >> 8));
                // Same byte swap as PostEditTempRegister1, but the digits are lowercase.
                hexWord = string.Format("{0:x4}", swappedValue);
                strTemp += hexWord;
            }

            dataMngr.AddString(strTemp, 2, 0);

            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///   this.PostEditTempArray1
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditTempArray1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads a hex string of four-digit words and a mode item, reverses the byte swap done
            // by PostEditTempRegister1, and writes each word as a decimal string to the items
            // after the mode item.
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string strTemp = dataMngr.ExtractString();
            int intMode = dataMngr.ExtractInt();

            // get the online mode of the main application over its remote control
            bool br = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            System.Diagnostics.Trace.WriteLine(String.Format(">>>> PostEditTempArray1 TempArray1={0} >>\n", strTemp));

            ushort[] baTempArray1 = new ushort[5];

            System.Diagnostics.Trace.WriteLine("------------>PostEditTempArray1<-----------------\n");

            // At most five words fit in baTempArray1, so strings longer than 20 characters make
            // the indexer throw; a trailing group under four characters is ignored.
            int done2 = strTemp.Length / 4;
            for (int i = 0; i < done2; ++i)
            {
                string strRead = strTemp.Substring(i * 4, 4);
                // send from CO Format as TempArray1[i] in raw Format
                baTempArray1[i] = Convert.ToUInt16(strRead, 16);
                // Exchanging the two bytes from BitConverter and converting back reverses the
                // word's byte order on either host endianness: "2C01" gives 0x2C01, then 0x012C =
                // 300.
                Byte[] arr1 = BitConverter.GetBytes(baTempArray1[i]);
                Byte tempA = arr1[0];
                arr1[0] = arr1[1];
                arr1[1] = tempA;

                baTempArray1[i] = BitConverter.ToUInt16(arr1, 0);
            }

            for (int i = 0; i < done2; ++i)
            {
                dataMngr.AddString(baTempArray1[i].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Eintrag:      
        ///   this.PostEditDeciArray1
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PostEditDeciArray1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Same decoding as PostEditTempArray1, for the words written by PostEditDeciRegister1.
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string strTemp = dataMngr.ExtractString();
            int intMode = dataMngr.ExtractInt();

            // get the online mode of the main application over its remote control
            bool br = ((TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

            System.Diagnostics.Trace.WriteLine(String.Format(">>>> PostEditDeciArray1 TempArray1={0} >>\n", strTemp));

            ushort[] baTempArray1 = new ushort[5];

            System.Diagnostics.Trace.WriteLine("------------>PostEditDeciArray1<-----------------\n");

            // At most five words fit; each four-character group is swapped back to its original
            // byte order.
            int done2 = strTemp.Length / 4;
            for (int i = 0; i < done2; ++i)
            {
                string strRead = strTemp.Substring(i * 4, 4);
                // send from CO Format as TempArray1[i] in raw Format
                baTempArray1[i] = Convert.ToUInt16(strRead, 16);
                Byte[] arr1 = BitConverter.GetBytes(baTempArray1[i]);
                Byte tempA = arr1[0];
                arr1[0] = arr1[1];
                arr1[1] = tempA;

                baTempArray1[i] = BitConverter.ToUInt16(arr1, 0);
            }

            for (int i = 0; i < done2; ++i)
            {
                dataMngr.AddString(baTempArray1[i].ToString(), 2, 0);
            }

            return true;
        }

        #endregion

        #region Progress-datatypes

        /// <summary>
        /// Eintrag:      
        ///     this.PreWriteTProgArray
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            // The first item's content is read only to move past it; that item receives the joined
            // text.
            string strTemp = dataMngr.ExtractString();
            strTemp = string.Empty;

            // Concatenates the next 28 items in order, e.g. "0a" and "1b" become "0a1b".
            for (int i = 0; i < 28; i++)
                strTemp += dataMngr.ExtractString();

            // Rewinds so the joined string overwrites the first item.
            dataMngr.InitIterator();
            dataMngr.AddString(strTemp, 2, 0);

            return true; ;
        }

       
        /// <summary>
        /// Eintrag:      
        ///     this.PreWriteCO3TProgArray
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PreWriteCO3TProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Same as PreWriteTProgArray but joins only the next 7 items into the first item.
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string strTemp = dataMngr.ExtractString();
            strTemp = string.Empty;

            for (int i = 0; i < 7; i++)
                strTemp += dataMngr.ExtractString();

            dataMngr.InitIterator();
            dataMngr.AddString(strTemp, 2, 0);

            return true; ;
        }

        /// <summary>
        /// Eintrag:      
        ///     this.PreWriteTUProgArray
        /// </summary>
        /// <return> bool; immer true</return>
        public static CSimpleActionResult PreWriteTUProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Same as PreWriteCO3TProgArray: the next 7 items are joined and written into the
            // first item.
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            string strTemp = dataMngr.ExtractString();
            strTemp = string.Empty;

            for (int i = 0; i < 7; i++)
                strTemp += dataMngr.ExtractString();

            dataMngr.InitIterator();
            dataMngr.AddString(strTemp, 2, 0);

            return true; ;
        }

        #endregion

        #endregion

    }
}

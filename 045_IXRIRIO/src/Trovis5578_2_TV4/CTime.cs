/*
 * Static handlers convert calendar and time values between the tree-item entries an editor shows
 * and the packed forms stored alongside them. Each handler wraps the item list in a CDataManager
 * and reads entries in a fixed order through its iterator. It then writes results back, so the
 * order of its Extract, InitIterator, MoveIterator and AddString calls defines the entry layout it
 * expects. Days off and holiday ranges are kept as day-of-year numbers from 1 to 366 and are also
 * packed as hex strings of day and month bytes, which the PostEdit...Array handlers decode back
 * into day numbers. Times are converted between a raw step count and formatted text using
 * CGlobals.FRAC and CGlobals.DEL. Register values are converted between plain numbers and hex
 * words with their two bytes reversed, and EditTime and EditFerien_170 return false without
 * writing when their dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;

using IXRIRIO.Trovis55xx;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TV4Interfaces;

using IXRIRIO.CoreObjects;


namespace IXRIRIO.Trovis5578_2_TV4
{
    /// <summary>
    /// Collects static handlers that each take the tree-item list of one parameter group; the
    /// private constructor prevents creating instances from outside the class.
    /// </summary>
    public class CTime
    {
        private CTime()
        { }

        /// <summary>
        /// Internal method for setting some bits
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="Buff"></param>
        /// <returns></returns>
        private bool SetBits(ref string strData, ref byte[] Buff)
        {
            // Decodes strData two hex digits at a time into Buff, e.g. "0A1F" gives 0x0A then
            // 0x1F; Buff must hold at least half the string's length, and an odd length returns
            // false with Buff untouched.
            int nStrLen = strData.Length;
            // Make sure the string len is even
            if ((nStrLen % 2) != 0)
                return false;

            int nBuffLen = (nStrLen / 2);
            for (int kLoop = 0; kLoop < nBuffLen; kLoop++)
            {
                string sSubStr = strData.Substring(kLoop * 2, 2);
                Buff[kLoop] = System.Convert.ToByte(sSubStr, 16);
            }
            return true;
        }

        /// <summary>
        /// Method for extracting the Feiertage range.
        /// </summary>
        /// <param name="dataMngr"></param>
        /// <param name="timeObject"></param>
        /// <returns></returns>
        public static bool ExtractFerien_170(CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            // Days of year run from 1 to 366, so a stored range whose intersection with this one
            // is empty is treated as unset.
            CRange_170 yearRange = new CRange_170(1, 366);

            // Extract the day 1 and 2 into the temporary buffer
            for (int nLoop = 0; nLoop < CGlobals.MAX_HOL_RANGE; nLoop++)
            {
                // Each holiday range occupies three entries: begin, end and a packed range string.
                // The two numeric entries are skipped and only the string is parsed, which is the
                // same triple layout UpdateFerien_170 writes.
                dataMngr.MoveIterator(1); // begin
                dataMngr.MoveIterator(1); // end

                string strTempo = dataMngr.ExtractString();
                
                // CRange_170 rebuilds begin and end from the range string alone, so the skipped
                // begin and end entries have no effect on the result.
                timeObject.m_range[nLoop] = new CRange_170(strTempo);
                CRange_170 newRange = yearRange.IntersectRange(timeObject.m_range[nLoop]);
                if (newRange.IsRangeEmpty())
                {
                    // Unset ranges are marked with CGlobals.VALUE_EMPTY here, while
                    // UpdateFerien_170 turns them into 0 and 0 before writing.
                    timeObject.m_range[nLoop] = new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
                }
            }

            // The entry after the last triple holds the membership bytes as hex; when it is null
            // the method returns with the membership buffer left exactly as it was.
            string xmlBuff = dataMngr.ExtractString();
            if (xmlBuff == null)
                return true;

            int nMembershipBuffLen = timeObject.m_MemberShipBuff.Length;
            // The buffer is cleared first so bytes past the end of a shorter hex string read as 0;
            // e.g. six hex digits fill three bytes and leave the rest zero. The string must not
            // hold more byte pairs than the buffer, and an odd trailing digit is dropped by the
            // integer division.
            Array.Clear(timeObject.m_MemberShipBuff, 0, nMembershipBuffLen);
            // In case there is same data, update the membership buffer
            int nMemberLen = xmlBuff.Length / 2;
            for (int k = 0; k < nMemberLen; k++)
            {
                string sSubStr = xmlBuff.Substring(k * 2, 2);
                timeObject.m_MemberShipBuff[k] = System.Convert.ToByte(sSubStr, 16);
            }
            return true;
        }

        /// <summary>
        /// Helper method for converting the month and day into day count of a year
        /// </summary>
        /// <param name="nMonth"></param>
        /// <param name="nDay"></param>
        /// <returns></returns>
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            // Sums the lengths of the whole months before nMonth in the current calendar year and
            // adds nDay, so the result depends on whether the running year is a leap year: month
            // 3, day 1 gives 31 + 28 + 1 = 60, or 61 in a leap year.
            int nCurrentMonth = 1;
            int nDays = 0;

            DateTime dtTempo = DateTime.Now;

            try
            {
                // A month of 1 or less skips the loop and returns nDay unchanged, so an all-zero
                // day and month pair yields 0, which every caller treats as out of range.
                while (nCurrentMonth < nMonth)
                {
                    // For a month above 12, DaysInMonth throws at month 13 and the catch keeps the
                    // twelve months already summed, so month 14, day 5 returns 370, or 371 in a
                    // leap year.
                    nDays += DateTime.DaysInMonth(dtTempo.Year, nCurrentMonth);
                    nCurrentMonth++;
                }
            }
            catch (Exception ex)
            {
            }
            nDays += nDay;

            return nDays;
        }


        /// <summary>
        /// Method for updaing the feiertage after editing
        /// </summary>
        /// <param name="dataMngr"></param>
        /// <param name="timeObject"></param>
        /// <returns></returns>
        public static bool UpdateFerien_170(ref CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            // Writes each holiday range back as the begin, end and range-string triple that
            // ExtractFerien_170 reads, first replacing any range whose intersection with days 1 to
            // 366 is empty with 0 and 0.
            CRange_170 yearRange = new CRange_170(1, 366);

            for (int nLoop = 0; nLoop < CGlobals.MAX_HOL_RANGE; nLoop++)
            {
                CRange_170 newRange = yearRange.IntersectRange(timeObject.m_range[nLoop]);
                if (newRange.IsRangeEmpty())
                {
                    timeObject.m_range[nLoop] = new CRange_170(0, 0);
                }

                // Begin and end are written as numbers and then again inside the range string from
                // GetRange, so both forms of each range leave this method in step.
                dataMngr.AddString(timeObject.m_range[nLoop].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[nLoop].m_end, 2, 0);
                string strTempo = String.Empty;
                timeObject.m_range[nLoop].GetRange(ref strTempo);
                dataMngr.AddString(strTempo, 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Public method for post editing the timer list editor
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();

            // Twenty rows of two bytes hold each day off; byte 0 is the part before the '.' and
            // byte 1 the part after, the order PostEditFTArray reads back as day and month.
            // MAX_DAYSOFF must not exceed 20 rows.
            byte[][] bDays = 
                Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            Utility.FillArray2<byte>(bDays, (byte)0, new int[] { 20, 2 });

            int cLoop, nLoop;
            string str;
            string strTot;
            int nNoB;

            // Insert the day off into the array and update then
            dataMngr.InitIterator();
            // The first pass reads every day-off entry and marks values outside 1 to 366 as
            // CGlobals.VALUE_EMPTY, before PurgeDayOff and SortDayOff run on the whole list.
            for (cLoop = 0; cLoop < CGlobals.MAX_DAYSOFF; cLoop++)
            {
                timeHelper.m_daysOff[cLoop] = dataMngr.ExtractInt();
                if ((timeHelper.m_daysOff[cLoop] < 1) ||
                    (timeHelper.m_daysOff[cLoop] > 366))
                    timeHelper.m_daysOff[cLoop] = CGlobals.VALUE_EMPTY;

            }
            timeHelper.PurgeDayOff();
            timeHelper.SortDayOff();


            // The second pass restarts the iterator so the reordered list is written back in the
            // order the entries were read, with any value still outside 1 to 366 stored as 0.
            dataMngr.InitIterator();
            for (cLoop = 0; cLoop < CGlobals.MAX_DAYSOFF; cLoop++)
            {
                if ((timeHelper.m_daysOff[cLoop] < 1) ||
                    (timeHelper.m_daysOff[cLoop] > 366))
                {
                    timeHelper.m_daysOff[cLoop] = 0;
                }
                str = String.Empty;

                int nTempo = timeHelper.m_daysOff[cLoop];

                // A zero day leaves its row of bDays at 0,0. Otherwise the text from
                // FormatDateTime(true) is expected to hold a '.' separating two decimal numbers,
                // which become the row's two bytes.
                if (nTempo != 0)
                {
                    timeHelper.FormatDateTime(ref str, nTempo, true);

                    nNoB = str.IndexOf('.');

                    bDays[cLoop][0] = System.Convert.ToByte(str.Substring(0, nNoB));
                    bDays[cLoop][1] = System.Convert.ToByte(str.Substring(nNoB + 1, str.Length - nNoB - 1));
                }

                dataMngr.AddString(timeHelper.m_daysOff[cLoop], 2, 0);
            }

            strTot = String.Empty;
            // Serialises all 40 bytes row by row as two lowercase hex digits each, so the result
            // is always 80 characters; index n maps to bDays[n / 2][n % 2], e.g. n = 5 is row 2,
            // byte 1.
            nNoB = bDays.Length * bDays[0].Length;
            for (nLoop = 0; nLoop < nNoB; nLoop++)
            {
                str = String.Empty;
                str = String.Format("{0:x2}", bDays[nLoop / 2 % 20][nLoop % 2]);
                strTot += str;
            }

            // The packed day and month string follows the day-off values in write order.
            dataMngr.AddString(strTot, 2, 0);

            return true;
        }

        /// <summary>
        /// Public method for editing the TIm value list
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CSetTimeDlg setTimeDlg = new CSetTimeDlg();

            dataMngr.InitIterator();
            // The first entry is the raw time count and the second the name shown in the dialog.
            string strInfo = dataMngr.ExtractString();
            setTimeDlg.m_strName = dataMngr.ExtractString();

            int nTime = System.Convert.ToInt32(strInfo);
            // (int)(1d / CGlobals.FRAC) is the number of raw steps per whole unit, truncated to an
            // integer. The count splits into a whole part nTime * FRAC and a remainder nTime %
            // steps, scaled by DEL; with k steps per unit, raw 5k + 2 shows as 5 and 2 * DEL.
            int nMinute = System.Convert.ToInt32((nTime % (int)(1d / CGlobals.FRAC) * CGlobals.DEL));

            string strTempo = String.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strTempo);
            // STR_FORMAT_TIME is a translated format string that receives the whole part and the
            // scaled remainder as its two arguments.
            setTimeDlg.m_strTime = String.Format(strTempo, (int)((float)nTime * CGlobals.FRAC), nMinute);

            // Cancelling returns false before anything is written, so the stored raw count stays
            // as it was.
            if (setTimeDlg.ShowDialog() != true)
                return false;

            dataMngr.InitIterator();

            // The edited text must contain ':', otherwise Substring throws. The left number is
            // multiplied back by the steps per unit and the right number divided by DEL, reversing
            // the split above; a right value that is not a multiple of DEL is cut down to whole
            // steps.
            int nPos = setTimeDlg.m_strTime.IndexOf(':');
            nTime = (System.Convert.ToInt32(setTimeDlg.m_strTime.Substring(0, nPos)) * (int)(1d / CGlobals.FRAC)) +
                        (int)(System.Convert.ToInt32(setTimeDlg.m_strTime.Substring(nPos + 1)) / CGlobals.DEL);

            // Only the new raw count is written, starting again at the first entry.
            strInfo = String.Format("{0}", nTime);
            dataMngr.AddString(strInfo, 2, 0);

            return true;
        }

        /// <summary>
        /// Separate func for generate the raw value only
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            // Parses the stored "left:right" text into a raw count the same way EditTime does
            // after its dialog; text without ':' makes Substring throw.
            string strInfo = dataMngr.ExtractString();

            int nPos = strInfo.IndexOf(':');
            int nTime = System.Convert.ToInt32((System.Convert.ToInt32(strInfo.Substring(0, nPos)) *
                        (int)(1d / CGlobals.FRAC)) + (System.Convert.ToInt32(strInfo.Substring(nPos + 1)) /
                        CGlobals.DEL));

            // The count is returned as decimal text and nothing is written back to the entries.
            strInfo = String.Format("{0}", nTime);

            return strInfo;
        }

        /// <summary>
        /// Separate func for generate the processed value only
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            string strInfo = dataMngr.ExtractString();

            // Uses the same split and translated format as EditTime applies before showing its
            // dialog, but only returns the text.
            int nTime = System.Convert.ToInt32(strInfo);
            int nMinute = System.Convert.ToInt32((nTime % (int)(1d / CGlobals.FRAC) * CGlobals.DEL));

            string strTempo = String.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strTempo);
            strInfo = String.Format(strTempo, (int)((float)nTime * CGlobals.FRAC), nMinute);

            return strInfo;
        }

        /// <summary>
        /// Separate func for converting the feietage into processed
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();

            dataMngr.InitIterator();
            // Reads the range text and the two day-of-year entries; range text without ':' counts
            // as unused and yields the translated STR_EMPTY text.
            string outStr = dataMngr.ExtractString();
            string strDay1 = dataMngr.ExtractString();
            string strDay2 = dataMngr.ExtractString();

            int nTempo = outStr.IndexOf(':');
            if (nTempo < 0) outStr = CGlobals.STR_PARAMETER_NOTUSED;

            if (outStr != CGlobals.STR_PARAMETER_NOTUSED)
            {
                int nDay1 = System.Convert.ToInt32(strDay1);
                int nDay2 = System.Convert.ToInt32(strDay2);

                // The dates shown come from the two day entries, while the range text only decides
                // whether the block is in use. A day in 1 to 366 is formatted with
                // FormatDateTime(false), and any other day, including 0, shows as STR_EMPTY inside
                // STR_FORMAT_HOLIDAY_BLOCK.
                if ((nDay1 >= 1) && !(nDay1 > 366))
                {
                    timeHelper.FormatDateTime(ref strDay1, nDay1, false);
                }
                else
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strDay1);

                if ((nDay2 >= 1) && !(nDay2 > 366))
                {
                    timeHelper.FormatDateTime(ref strDay2, nDay2, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strDay2);
                }
                string strTempo = String.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref strTempo);
                outStr = String.Format(strTempo, strDay1, strDay2);
            }
            else
            {
                Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref outStr);
            }

            return outStr;
        }

        /// <summary>
        /// Separate func for converting the feiertage into raw
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();

            dataMngr.InitIterator();
            // Returns the first entry exactly as stored; the two day entries that follow are read
            // but do not affect the result.
            string outStr = dataMngr.ExtractString();
            string strDay1 = dataMngr.ExtractString();
            string strDay2 = dataMngr.ExtractString();

            return outStr;
        }

        /// <summary>
        /// Public method for editing the Feiertage
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleEditActionResult EditFerien_170(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Holds ten membership bytes, one of which is chosen by the index entry; all ten are
            // serialised back as 20 hex digits whatever the input length was.
            byte[] memBuff = new byte[10];

            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();

            CSetFerienDlg_130 setFerienDlg1 = new CSetFerienDlg_130();
            setFerienDlg1.m_iReglerID = 5579;

            // Organize the member
            dataMngr.InitIterator();
            // Entries are read in this layout: range text "begin:end", begin day, end day,
            // membership hex and membership index. Only the first four are written back at the
            // end.
            string strMemData = dataMngr.ExtractString();
            string strDay1 = dataMngr.ExtractString();
            string strDay2 = dataMngr.ExtractString();

            string strTempData = dataMngr.ExtractString();
            int nTempo = dataMngr.ExtractInt();
            // An index outside 0 to 9 falls back to 0, so memBuff[nTempo] stays inside the
            // ten-byte buffer.
            if ((nTempo < 0) || (nTempo > 9)) nTempo = 0;

            // Member ship data
            int nLen = memBuff.Length;
            // Bytes not covered by the hex string stay 0, and the string must not hold more than
            // ten byte pairs.
            Utility.FillArray1<byte>(memBuff, (byte)0);

            // Convert the Membership string to byte[]
            int nMemDataLen = strTempData.Length / 2;
            char[] temp = new char[3];

            for (int kLoop = 0; kLoop < nMemDataLen; kLoop++)
            {
                string hexByte = strTempData.Substring(kLoop * 2, 2);
                memBuff[kLoop] = System.Convert.ToByte(hexByte, 16);
            }

            int nPos = strMemData.IndexOf(":");
            // When the range text contains ':' its two numbers take priority over the separate day
            // entries, e.g. "32:60" with day entries 1 and 2 edits days 32 and 60.
            int nDay1 = (nPos >= 0) ? System.Convert.ToInt32(strMemData.Substring(0, nPos)) : System.Convert.ToInt32(strDay1);
            int nDay2 = (nPos >= 0) ? System.Convert.ToInt32(strMemData.Substring(nPos + 1)) : System.Convert.ToInt32(strDay2);

            // A day outside 1 to 366 skips SetDayOfCurrentYear, so the dialog shows whatever date
            // timeHelper already holds; for the end day, that is the begin date when the begin day
            // was valid.
            if ((nDay1 >= 1) && !(nDay1 > 366)) timeHelper.SetDayOfCurrentYear(nDay1);
            setFerienDlg1.m_day1 = timeHelper.GetDay();
            setFerienDlg1.m_month1 = timeHelper.GetMonth() - 1; // because the actual count from 0

            if ((nDay2 >= 1) && !(nDay2 > 366)) timeHelper.SetDayOfCurrentYear(nDay2);
            setFerienDlg1.m_day2 = timeHelper.GetDay();
            setFerienDlg1.m_month2 = timeHelper.GetMonth() - 1; // because the actual count from 0

            setFerienDlg1.m_memByte = memBuff[nTempo];

            try
            {
                // Exceptions from the dialog are shown in a message box and not rethrown, so the
                // DialogResult check below still decides the outcome.
                setFerienDlg1.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
            }

            if (setFerienDlg1.DialogResult != true)
                return false;

            // Clearing the entry stores 15 in the selected membership byte and later "0" in all
            // three date entries; otherwise the byte chosen in the dialog replaces the old one.
            if (setFerienDlg1.m_empty == true)
                memBuff[nTempo] = 15;
            else
                memBuff[nTempo] = setFerienDlg1.m_memByte;

            // Format the string
            strTempData = String.Empty;
            for (int kLoop = 0; kLoop < nLen; kLoop++)
            {
                string strTempo1 = String.Empty;
                strTempo1 = String.Format("{0:x2}", memBuff[kLoop]);
                strTempData += strTempo1;
            }

            if (setFerienDlg1.m_empty == true)
            {
                strMemData = "0";
                strDay1 = "0";
                strDay2 = "0";
            }
            else
            {
                try
                {
                    // Day and month from the dialog are turned back into a day of the current
                    // year, first for the begin date and then for the end date.
                    timeHelper.SetDayAndMonth(setFerienDlg1.m_day1, setFerienDlg1.m_month1 + 1); // because the actual count from 0
                    strDay1 = String.Format("{0}", timeHelper.GetDayOfCurrentYear());
                    timeHelper.SetDayAndMonth(setFerienDlg1.m_day2, setFerienDlg1.m_month2 + 1); // because the actual count from 0
                }
                catch (Exception ex)
                {
                    // An invalid day or month shows the four dialog values and returns false
                    // before any entry is written.
                    MessageBox.Show(ex.Message + "\r\n" + setFerienDlg1.m_day1.ToString() + "\r\n" + setFerienDlg1.m_month1.ToString() + "\r\n" + setFerienDlg1.m_day2.ToString() + "\r\n" + setFerienDlg1.m_month2.ToString());
                    return false;
                }
                strDay2 = String.Format("{0}", timeHelper.GetDayOfCurrentYear());
                // The range text is rebuilt as "begin:end", e.g. "32:60", so it matches the two
                // day entries written next to it.
                strMemData = strDay1 + ":" + strDay2;

            }
            // Add the string back
            dataMngr.InitIterator();
            // Writing restarts from the first entry in the order the entries were read, ending
            // with the membership hex; the index entry is not written.
            dataMngr.AddString(strMemData, 2, 0);
            dataMngr.AddString(strDay1, 2, 0);
            dataMngr.AddString(strDay2, 2, 0);
            dataMngr.AddString(strTempData, 2, 0);
            return true;
        }

        /// <summary>
        /// Public method for editing the Feiertage after edit
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFerien_170(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the Ferien value changes
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();
            string strTemp;
            int nCoL;
            int nLoop, nTemp;
            byte[][][] bDays;

            // Reads all ranges and the membership string, lets SortHoliday reorder the ranges,
            // then restarts the iterator so the triples are written back in their new order.
            dataMngr.InitIterator();
            ExtractFerien_170(dataMngr, ref timeHelper);
            timeHelper.SortHoliday();

            // Update the digit to its original buffer
            dataMngr.InitIterator();
            UpdateFerien_170(ref dataMngr, ref timeHelper);

            string str = String.Empty;
            // The membership buffer follows the triples as lowercase hex, two digits per byte.
            nCoL = timeHelper.m_MemberShipBuff.Length;
            for (nLoop = 0; nLoop < nCoL; nLoop++)
            {
                strTemp = String.Empty;
                strTemp = String.Format("{0:x2}", timeHelper.m_MemberShipBuff[nLoop]);
                str += strTemp;
            }

            dataMngr.AddString(str, 2, 0);

            // Mostly for Day/Month, so update it into buffered format
            bDays = 
                Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            // Ten ranges of two dates of two bytes are indexed as [range][0 = begin, 1 = end][0 =
            // part before '.', 1 = part after]. PostEditFerienArray decodes this layout with byte
            // 1 as month and byte 0 as day, and MAX_HOL_RANGE must not exceed 10.
            Utility.FillArray3<byte>(bDays, (byte)0, new int[] { 10, 2, 2 });

            CRange_170 yearRange = new CRange_170(1, 366);

            for (nLoop = 0; nLoop < CGlobals.MAX_HOL_RANGE; nLoop++)
            {
                strTemp = String.Empty;
                CRange_170 newRange = yearRange.IntersectRange(timeHelper.m_range[nLoop]);
                if (newRange.IsRangeEmpty())
                {
                    timeHelper.m_range[nLoop] = new CRange_170(0, 0);
                }

                // UpdateFerien_170 has already zeroed ranges with an empty intersection, so a
                // begin or end of 0 leaves its two bytes at 0.
                nTemp = timeHelper.m_range[nLoop].m_begin;
                if (nTemp != 0)
                {
                    timeHelper.FormatDateTime(ref strTemp, nTemp, true);
                    int nLen = strTemp.IndexOf('.');
                    bDays[nLoop][0][0] = System.Convert.ToByte(strTemp.Substring(0, nLen));
                    bDays[nLoop][0][1] = System.Convert.ToByte(strTemp.Substring(nLen + 1, strTemp.Length - 1 - nLen));


                }

                strTemp = String.Empty;
                nTemp = timeHelper.m_range[nLoop].m_end;
                if (nTemp != 0)
                {
                    timeHelper.FormatDateTime(ref strTemp, nTemp, true);
                    int nLen = strTemp.IndexOf('.');
                    bDays[nLoop][1][0] = System.Convert.ToByte(strTemp.Substring(0, nLen));
                    bDays[nLoop][1][1] = System.Convert.ToByte(strTemp.Substring(nLen + 1, strTemp.Length - nLen - 1));
                }
            }

            str = String.Empty;
            // Flattens the 40 bytes into 80 hex digits; index n maps to [n / 4][(n / 2) % 2][n %
            // 2], e.g. n = 6 is range 1, end date, byte 0.
            nCoL = bDays.Length * bDays[0].Length * bDays[0][0].Length;
            for (nLoop = 0; nLoop < nCoL; nLoop++)
            {
                strTemp = String.Empty;
                strTemp = String.Format("{0:x2}", bDays[(nLoop / 4) % 10][(nLoop / 2) % 2]
                    [nLoop % 2]);
                str += strTemp;
            }

            // This packed date string follows the membership string in write order.
            dataMngr.AddString(str, 2, 0);

            return true;
        }


        /// <summary>
        /// Public method for editing the Ferien begin
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            // The first entry holds the new begin day and the second the range text; only the
            // range text is rewritten, with its begin replaced and its end kept.
            int nStartVal = dataMngr.ExtractInt();
            string buffinfo = dataMngr.ExtractString();

            // Extract the buffers, using CRange to handle it
            CRange_170 tempRange = new CRange_170(buffinfo);

            // Update the begin value, that's the purpose of this method
            tempRange.m_begin = nStartVal;

            // Combine the array
            tempRange.GetRange(ref buffinfo);

            // Add it back
            dataMngr.InitIterator();
            // Skipping one entry leaves the begin value untouched and overwrites the second entry
            // with the rebuilt range text.
            dataMngr.MoveIterator(1);
            dataMngr.AddString(buffinfo, 2, 0);

            return true;
        }

        /// <summary>
        /// Public method for editing the Ferien end
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            // Mirrors PostEditFerienA: the first entry holds the new end day, and the rebuilt
            // range text keeps its begin and takes this end.
            int nEndVal = dataMngr.ExtractInt();
            string buffinfo = dataMngr.ExtractString();

            // Extract the buffers, using CRange to handle it
            CRange_170 tempRange = new CRange_170(buffinfo);

            // Update the end value, that's the purpose of this method
            tempRange.m_end = nEndVal;

            // Combine the array
            tempRange.GetRange(ref buffinfo);

            // Add it back
            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            dataMngr.AddString(buffinfo, 2, 0);
            return true;
        }

        /// <summary>
        /// Separate array for converting the TProg array
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();

            string strBulks;
            int nLoop;
            char[] temp = new char[3];

            byte[][] bDays = 
                Utility.CreateJaggedArray<byte[][]>(new int[] { 20, 2 });
            Utility.FillArray2<byte>(bDays, (byte)0, new int[] { 20, 2 });

            // First organize the buffer
            dataMngr.InitIterator();
            // The first entry is the packed day-off string in the layout PostEditFeiertage writes,
            // as pairs of hex bytes for day then month; e.g. "0f03" is day 15 of month 3.
            strBulks = dataMngr.ExtractString();

            int nLen = bDays.Length * bDays[0].Length;
            int nBulkLen = strBulks.Length / 2;

            // Index n goes to bDays[(n / 2) % 20][n % 2], so pairs beyond the first 40 bytes wrap
            // back to row 0 and overwrite it.
            for (nLoop = 0; nLoop < nBulkLen; nLoop++)
            {
                string hexByte = strBulks.Substring(nLoop * 2, 2);
                bDays[(nLoop / 2) % 20][nLoop % 2] = System.Convert.ToByte(hexByte, 16);
            }

            // Calculate the status
            for (nLoop = 0; nLoop < CGlobals.MAX_DAYSOFF; nLoop++)
            {
                // Turns each day and month into a day of the current year; e.g. day 15, month 3
                // gives 31 + 28 + 15 = 74, or 75 in a leap year. An all-zero pair gives 0, which
                // is marked empty.
                timeHelper.m_daysOff[nLoop] = GetDayOfYear(bDays[nLoop][1], bDays[nLoop][0]);

                if ((timeHelper.m_daysOff[nLoop] < 1) ||
                    (timeHelper.m_daysOff[nLoop] > 366))
                    timeHelper.m_daysOff[nLoop] = CGlobals.VALUE_EMPTY;
            }
            timeHelper.PurgeDayOff();
            timeHelper.SortDayOff();

            // After PurgeDayOff and SortDayOff, the day numbers are written after the packed
            // string, with any value still outside 1 to 366 stored as 0.
            for (nLoop = 0; nLoop < CGlobals.MAX_DAYSOFF; nLoop++)
            {
                if ((timeHelper.m_daysOff[nLoop] < 1) ||
                    (timeHelper.m_daysOff[nLoop] > 366))
                {
                    timeHelper.m_daysOff[nLoop] = 0;
                }

                dataMngr.AddString(timeHelper.m_daysOff[nLoop], 2, 0);
            }

            // The iterator restarts so the packed string is written back unchanged into the first
            // entry.
            dataMngr.InitIterator();
            dataMngr.AddString(strBulks, 0, 1);

            return true;
        }

        /// <summary>
        /// Separate array for converting the feiertage array
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeHelper = new CTimeHelper_170();
            int nLoop;
            char[] temp = new char[3];
            string strBulks;

            byte[][][] bScheme = 
                Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(bScheme, (byte)0, new int[] { 10, 2, 2 });

            // First organize the buffer
            dataMngr.InitIterator();
            // The first entry is the packed holiday string in the layout PostEditFerien_170
            // writes: four bytes per range, for begin day, begin month, end day and end month.
            strBulks = dataMngr.ExtractString();

            int nLen = bScheme.Length * bScheme[0].Length * bScheme[0][0].Length;
            int nBulkLen = strBulks.Length / 2;

            for (nLoop = 0; nLoop < nBulkLen; nLoop++)
            {
                string hexByte = strBulks.Substring(nLoop * 2, 2);
                bScheme[(nLoop / 4) % 10][(nLoop / 2) % 2][nLoop % 2] = System.Convert.ToByte(hexByte, 16);
            }

            // Convert the table into buffer
            CRange_170 yearRange = new CRange_170(1, 366);

            for (nLoop = 0; nLoop < CGlobals.MAX_HOL_RANGE; nLoop++)
            {
                // Byte 1 is passed as the month and byte 0 as the day; a range whose intersection
                // with days 1 to 366 is empty, such as one decoded from all-zero bytes, is reset
                // to 0 and 0.
                timeHelper.m_range[nLoop].m_begin = GetDayOfYear(bScheme[nLoop][0][1], bScheme[nLoop][0][0]);
                timeHelper.m_range[nLoop].m_end = GetDayOfYear(bScheme[nLoop][1][1], bScheme[nLoop][1][0]);

                CRange_170 newRange = yearRange.IntersectRange(timeHelper.m_range[nLoop]);
                if (newRange.IsRangeEmpty())
                {
                    timeHelper.m_range[nLoop] = new CRange_170(0, 0);
                }
            }

            // Update the digit to its original buffer
            UpdateFerien(ref dataMngr, timeHelper);


            // UpdateFerien has written the range triples from the position after the packed
            // string; restarting the iterator then writes the packed string back into the first
            // entry.
            dataMngr.InitIterator();
            // - It has done the conversion then I just need to assign the buffer
            dataMngr.AddString(strBulks, 0, 1);

            return true;
        }


        /// <summary>
        /// Public method for edit the feiertage
        /// </summary>
        /// <param name="dataMngr"></param>
        /// <param name="timeObject"></param>
        /// <returns></returns>
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            // Does the same write-back as UpdateFerien_170 but takes the helper without ref: each
            // range becomes begin, end and range-string entries, and ranges with an empty
            // intersection with days 1 to 366 are zeroed first.
            CRange_170 yearRange = new CRange_170(1, 366);

            for (int nLoop = 0; nLoop < CGlobals.MAX_HOL_RANGE; nLoop++)
            {
                CRange_170 newRange = yearRange.IntersectRange(timeObject.m_range[nLoop]);
                if (newRange.IsRangeEmpty())
                {
                    timeObject.m_range[nLoop] = new CRange_170(0, 0);
                }

                dataMngr.AddString(timeObject.m_range[nLoop].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[nLoop].m_end, 2, 0);
                string strTempo = String.Empty;
                timeObject.m_range[nLoop].GetRange(ref strTempo);
                dataMngr.AddString(strTempo, 2, 0);
            }

            return true;
        }



        /// <summary>
        /// P-post editing the register value
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditTempRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            int nLoop;
            ushort[] temp = new ushort[5];

            dataMngr.InitIterator();
            // The flag entry is read and then replaced by the application's online mode, so the
            // five values are sorted only when offline; reading it still moves the iterator past
            // it.
            bool bResort = dataMngr.ExtractInt() == 0 ? false : true;

            IApplicationRemoteControl appCtrl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bResort = appCtrl.isOnlineMode;

            // Each of the next five entries is cut to 16 bits by the ushort cast, e.g. 70000
            // becomes 4464.
            for (nLoop = 0; nLoop < temp.Length; nLoop++)
            {
                temp[nLoop] = (ushort)dataMngr.ExtractInt();
            }

            // Resort the value
            if (!bResort)
                Array.Sort(temp);

            // Stepping back five entries makes the writes below overwrite the same five values, in
            // ascending order when offline.
            dataMngr.MoveIterator(-5);

            // Update back to bytes
            string strBulks = String.Empty;
            string strTempo = String.Empty;

            for (nLoop = 0; nLoop < temp.Length; nLoop++)
            {
                // Each value is written back as a number and also appended to strBulks with its
                // two bytes swapped, e.g. 300 = 0x012C becomes "2C01"; five values give 20
                // uppercase hex digits.
                dataMngr.AddString(temp[nLoop], 2, 0);

                // Convert back into Raw data for EE
                ushort tempUShort = (ushort)(((temp[nLoop] & 0x00FF) << 8) |
                    ((temp[nLoop] & 0xFF00) >> 8));

                strTempo = String.Format("{0:X4}", tempUShort);
                strBulks += strTempo;
            }

            // The swapped hex string is written to the entry after the five values.
            dataMngr.AddString(strBulks, 2, 0);

            return true;
        }

        /// <summary>
        /// P-post editing the register value
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditDeciRegister1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);
            int nLoop;
            ushort[] temp = new ushort[5];

            dataMngr.InitIterator();
            // Follows the same steps as PostEditTempRegister1, except that the hex is lowercase,
            // so 300 becomes "2c01".
            bool bResort = dataMngr.ExtractInt() == 0 ? false : true;

            IApplicationRemoteControl appCtrl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bResort = appCtrl.isOnlineMode;

            for (nLoop = 0; nLoop < temp.Length; nLoop++)
            {
                temp[nLoop] = (ushort)dataMngr.ExtractInt();
            }

            // Resort the value
            if (!bResort)
                Array.Sort(temp);

            dataMngr.MoveIterator(-5);

            // Update back to bytes
            string strBulks = String.Empty;
            string strTempo = String.Empty;

            for (nLoop = 0; nLoop < temp.Length; nLoop++)
            {
                dataMngr.AddString(temp[nLoop], 2, 0);

                // Convert back into Raw data for EE
                ushort tempUShort = (ushort)(((temp[nLoop] & 0x00FF) << 8) |
                    ((temp[nLoop] & 0xFF00) >> 8));

                strTempo = String.Format("{0:x4}", tempUShort);
                strBulks += strTempo;
            }

            dataMngr.AddString(strBulks, 2, 0);

            return true;
        }

        /// <summary>
        /// ost editing the temp array 
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditTempArray1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            int nLoop;
            ushort[] tempu = new ushort[5];
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            // The first entry is a hex string of 16-bit words in swapped byte order; the flag
            // entry after it is read so the iterator moves past it.
            string strBulks = dataMngr.ExtractString();
            bool bResort = dataMngr.ExtractInt() == 0 ? false : true;

            IApplicationRemoteControl appCtrl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bResort = appCtrl.isOnlineMode;

            int nLen = tempu.Length;
            // Each group of four hex digits forms one word; at most five words fit in tempu, and
            // one to three trailing digits are ignored.
            int nBulkLen = strBulks.Length / 4;
            for (nLoop = 0; nLoop < nBulkLen; nLoop++)
            {
                string hexWord = strBulks.Substring(nLoop * 4, 4);
                tempu[nLoop] = System.Convert.ToUInt16(hexWord, 16);
                // Swapping the two bytes from BitConverter reverses the byte order whatever the
                // machine's own order, undoing the swap made by the register handlers: "2C01"
                // becomes 300.
                byte[] bytes = BitConverter.GetBytes(tempu[nLoop]);

                // Convert back into Raw data for EE

                Byte tempByte = bytes[0];
                bytes[0] = bytes[1];
                bytes[1] = tempByte;

                tempu[nLoop] = BitConverter.ToUInt16(bytes, 0);
            }

            // The decoded words are written as decimal text after the flag entry, one entry per
            // word.
            for (nLoop = 0; nLoop < nBulkLen; nLoop++)
            {
                dataMngr.AddString(tempu[nLoop].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Post editing the deci array
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PostEditDeciArray1(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            int nLoop;
            ushort[] tempu = new ushort[5];
            CDataManager dataMngr = new CDataManager(a_data);

            dataMngr.InitIterator();
            // Uses the same decoding as PostEditTempArray1; upper- and lowercase hex both parse,
            // so strings from either register handler are read alike.
            string strBulks = dataMngr.ExtractString();
            bool bResort = dataMngr.ExtractInt() == 0 ? false : true;

            IApplicationRemoteControl appCtrl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bResort = appCtrl.isOnlineMode;

            int nLen = tempu.Length;
            int nBulkLen = strBulks.Length / 4;
            for (nLoop = 0; nLoop < nBulkLen; nLoop++)
            {
                string hexWord = strBulks.Substring(nLoop * 4, 4);
                tempu[nLoop] = System.Convert.ToUInt16(hexWord, 16);
                byte[] bytes = BitConverter.GetBytes(tempu[nLoop]);

                // Convert back into Raw data for EE

                Byte tempByte = bytes[0];
                bytes[0] = bytes[1];
                bytes[1] = tempByte;

                tempu[nLoop] = BitConverter.ToUInt16(bytes, 0);
            }

            for (nLoop = 0; nLoop < nBulkLen; nLoop++)
            {
                dataMngr.AddString(tempu[nLoop].ToString(), 2, 0);
            }

            return true;
        }

        /// <summary>
        /// Public method for doing the pre- write of the tprog array
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);

            // Organise the array back
            dataMngr.InitIterator();
            // The first entry's current value is discarded; the next 28 entries are joined
            // unchanged, and the result is written into the first entry.
            string str = dataMngr.ExtractString();

            str = String.Empty;
            for (int tLoop = 0; tLoop < 28; tLoop++)
            {
                str += dataMngr.ExtractString();
            }

            dataMngr.InitIterator();
            dataMngr.AddString(str, 2, 0);

            return true;
        }

        /// <summary>
        /// Works like PreWriteTProgArray but joins only the seven entries after the first entry and
        /// writes the result into the first entry.
        /// </summary>
        public static CSimpleActionResult PreWriteCO3TProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);

            // Organise the array back
            dataMngr.InitIterator();
            string str = dataMngr.ExtractString();

            str = String.Empty;
            for (int tLoop = 0; tLoop < 7; tLoop++)
            {
                str += dataMngr.ExtractString();
            }

            dataMngr.InitIterator();
            dataMngr.AddString(str, 2, 0);

            return true;
        }


        /// <summary>
        /// Public method for doing the pre- write of the tprog array
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <param name="a_delayedOperation"></param>
        /// <returns></returns>
        public static CSimpleActionResult PreWriteTUProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Update the TProg value changes
            CDataManager dataMngr = new CDataManager(a_data);

            // Organise the array back
            dataMngr.InitIterator();
            // Joins the seven entries after the first entry and writes the result into the first
            // entry, the same steps as PreWriteCO3TProgArray.
            string str = dataMngr.ExtractString();

            str = String.Empty;
            for (int tLoop = 0; tLoop < 7; tLoop++)
            {
                str += dataMngr.ExtractString();
            }

            dataMngr.InitIterator();
            dataMngr.AddString(str, 2, 0);

            return true;
        }
    }
}

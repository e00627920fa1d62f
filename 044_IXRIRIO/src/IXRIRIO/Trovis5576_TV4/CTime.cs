/*
 * Converts parameter values held as items in a CDataManager between the raw form stored in the
 * items and the text shown or edited in dialogs, and tidies them after edits. Every public method
 * wraps its item list in a new CDataManager and reads items in order with InitIterator and the
 * Extract calls. It then rewinds or moves the iterator and writes results back with AddString, so
 * each method relies on a fixed item order. Holiday ranges are stored as triples of begin day, end
 * day and range text, followed by a membership hex string and, after PostEditFerien_170, a hex
 * string of day and month bytes that PostEditFerienArray decodes again. Days off, time values and
 * five-value register groups follow the same read, convert and rewrite pattern, with two or four
 * hex digits per value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis5576_TV4
{
    /// <summary>
    /// This class includes Methods that helps reading and editing values.
    /// </summary>
    public class CTime
    {
        /// <summary>
        /// The private constructor prevents instances, so only the static methods are reachable
        /// from outside.
        /// </summary>
        private CTime()
        {
        } 
        //==========================================================================
        private bool SetBits(ref string strData, ref byte[] Buff)
        {
            // Parses strData as hex digit pairs into Buff, one byte per pair: "0A1F" gives {0x0A,
            // 0x1F}. Odd-length text is rejected with false before Buff is touched, and Buff must
            // have at least Length/2 bytes.
            int nLength = strData.Length;
            if (nLength % 2 != 0)
                return false;

            int iNew = (nLength / 2);
            for (int i = 0; i < iNew; i++)
            {
                string strLabel = strData.Substring(i * 2, 2);
                Buff[i] = Convert.ToByte(strLabel, 16);
           }
            return true;
        }
        //==========================================================================
        public static bool ExtractFerien_170(CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            // Reads MAX_HOL_RANGE holiday ranges and then the membership bytes from the iterator's
            // current position, which the caller must set first (PostEditFerien_170 calls
            // InitIterator). Every accepted range must overlap the window 1..366.
            CRange_170 l_totalRange = new CRange_170(1, 366);

            string strLabel;

            int iBuffLength;
            int iMemberFlags;

            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                // Each range occupies three items, as UpdateFerien_170 writes them: begin, end and
                // range text. The two moves skip begin and end so only the text is parsed.
                dataMngr.MoveIterator(1);
                dataMngr.MoveIterator(1);

                string strData = dataMngr.ExtractString();
                timeObject.m_range[i] = new CRange_170(strData);

                // A range with no day inside 1..366 is replaced by a range with VALUE_EMPTY at
                // both ends, so later steps treat it as unset.
                CRange_170 testRange = l_totalRange.IntersectRange(timeObject.m_range[i]);

                if (testRange.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(CGlobals.VALUE_EMPTY,
                                                        CGlobals.VALUE_EMPTY);
            }

            // The item after the last range carries the membership flags as hex text. When it is
            // null, the buffer is left as it was and the ranges alone count as success.
            strLabel = dataMngr.ExtractString();
            if (strLabel == null)
                return true;

            iBuffLength = timeObject.m_MemberShipBuff.Length;
            // Clearing first means bytes beyond the parsed text stay zero; six hex digits fill
            // three bytes and the rest read 0.
            Array.Clear(timeObject.m_MemberShipBuff, 0, iBuffLength);

            // Pairs are counted by Length/2, so an odd trailing digit is ignored, and text longer
            // than twice the buffer length would index past it.
            iMemberFlags = strLabel.Length / 2;
            for (int i = 0; i < iMemberFlags; i++)
            {
                string substr = strLabel.Substring(i * 2, 2);
                timeObject.m_MemberShipBuff[i] = Convert.ToByte(substr, 16);
            }
            return true;
        }
        //==========================================================================
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            // Adds the lengths of all months before nMonth in the current calendar year, then adds
            // nDay, so the result depends on whether this year is a leap year. Month 3, day 5
            // gives 31+28+5 = 64, or 65 in a leap year. Month 0 or 1 returns nDay unchanged, and
            // nDay is never checked against the month.
            int i = 1;
            int doy = 0;
            DateTime DayOfYear = DateTime.Now;

            // For a month above 13, DaysInMonth throws once i reaches 13. The exception is
            // swallowed and the full-year total is kept, so month 14, day 2 yields 367 (368 in a
            // leap year).
            try
            {
                while (i < nMonth)
                {
                    doy = doy + (DateTime.DaysInMonth(DayOfYear.Year, i));
                    i = i + 1;
                }
            }
            catch (Exception)
            {
            }
            doy = doy + nDay;
            return doy;
        }
        //==========================================================================
        public static bool UpdateFerien_170(ref CDataManager dataMngr, ref CTimeHelper_170 timeObject)
        {
            // Writes each holiday range back as three items from the iterator's current position:
            // begin day, end day, then the range text from GetRange. This is the layout
            // ExtractFerien_170 reads.
            CRange_170 l_totalRange = new CRange_170(1, 366);

            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                CRange_170 testRange = l_totalRange.IntersectRange(timeObject.m_range[i]);

                // Ranges lying wholly outside 1..366 are stored as 0..0, so their written begin
                // and end are 0.
                if (testRange.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);

                // The replaced entry stays in timeObject.m_range, so the caller sees the
                // normalised ranges after this call.
                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);

                string result = String.Empty;
                timeObject.m_range[i].GetRange(ref result);
                dataMngr.AddString(result, 2, 0);
            }
            return true;
        }
        //==========================================================================
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {
            // Creating interface object
            CDataManager l_updatedManager = new CDataManager(a_data);
            // The helper collects the day-off numbers so that PurgeDayOff and SortDayOff can
            // reorder them before they are written back.
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            string strData, strLabel;
            int iLength;
            // dayArray holds 20 zero-filled pairs of bytes. Each pair holds the numbers before and
            // after the '.' of a formatted date, and PostEditFTArray later decodes [0] as the day
            // and [1] as the month.
            byte[][] dayArray = Utility.CreateJaggedArray<byte[][]>(20, 2);
            Utility.FillArray2<byte>(dayArray, 0, 20, 2);

            l_updatedManager.InitIterator();
            // The first pass reads one integer per slot. Anything outside 1..366 becomes
            // VALUE_EMPTY so that purge and sort can recognise unused slots.
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                timeObject.m_daysOff[i] = l_updatedManager.ExtractInt();
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }

            // Purge runs before sort, and the written order of the days comes from these two
            // calls.
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();

            // Rewinds so the second pass overwrites the same items the first pass read.
            l_updatedManager.InitIterator();
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                // Slots still outside 1..366 after sorting are written as 0, and 0 also skips the
                // date formatting below.
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                {
                    timeObject.m_daysOff[i] = 0;
                }
               
                string result = String.Empty;

                if (timeObject.m_daysOff[i] != 0)
                {
                    // FormatDateTime is called with true, and its text must contain a '.': "24.12"
                    // gives bytes 24 and 12. Text without a '.' makes IndexOf return -1 and
                    // Substring throw.
                    timeObject.FormatDateTime(ref result, timeObject.m_daysOff[i], true);
                    int dez = result.IndexOf('.');
                    dayArray[i][0] = Convert.ToByte(result.Substring(0, dez));
                    dayArray[i][1] = Convert.ToByte(result.Substring(dez + 1, result.Length - (dez + 1)));
                }
                l_updatedManager.AddString(timeObject.m_daysOff[i], 2, 0);
            }

            Byte bDummy;
            strLabel = String.Empty;
            // iFlags is 20 * 2 = 40 bytes, giving an 80-digit hex string.
            int iFlags = dayArray.Length * dayArray[0].Length;
            for (int i = 0; i < iFlags; i++)
            {
                bDummy = 0;
                strData = String.Empty;
                // i / 2 picks the pair and i % 2 the byte, so the bytes go out as pair0[0],
                // pair0[1], pair1[0] and so on. The % 20 never changes the index because i stays
                // below 40.
                bDummy = dayArray[i / 2 % 20][i % 2];
                // Each byte becomes two lowercase hex digits, so bytes 24 and 12 give "180c".
                strData = String.Format("{0:x2}", bDummy);
                strLabel = strLabel + strData;
            }
            // The hex string is written after the day-off values.
            l_updatedManager.AddString(strLabel, 2, 0);
            // The bool converts implicitly to CSimpleActionResult.
            return true;
        }
        //############################
        //edit methods
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data,
                                        IApplicationInfo a_applicationInfo,
                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Opens a dialog for one time value: the first item holds the raw number, the second
            // the name shown in the dialog.
            CDataManager l_updatedManager = new CDataManager(a_data);
            CSetTimeDlg SetTimeDlg = new CSetTimeDlg();

            l_updatedManager.InitIterator();
            string strData = l_updatedManager.ExtractString();
            SetTimeDlg.m_strName = l_updatedManager.ExtractString();

            // Converts raw to text. The leading part is (int)(raw * FRAC), and the trailing part
            // is (raw mod (int)(1/FRAC)) * DEL, because % and * bind left to right. Both parts go
            // into the translated STR_FORMAT_TIME pattern.
            int iValue = Convert.ToInt32(strData);
            int iMinute = Convert.ToInt32(iValue % (int)(1.0 / CGlobals.FRAC) * CGlobals.DEL);
            string strInfo=string.Empty;
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strInfo);
            SetTimeDlg.m_strTime=string.Format(strInfo,(int)(iValue * CGlobals.FRAC), iMinute);

            // Any dialog result other than true, whether false or null, leaves the items
            // unchanged.
            if (SetTimeDlg.ShowDialog() != true)
                return false;

            l_updatedManager.InitIterator();
            int iDecimal;
            string strLabel;

            // Converts text back to raw: the part before ':' times (int)(1/FRAC), plus the part
            // after ':' divided by DEL and truncated. A text without ':' makes IndexOf return -1
            // and Substring throw.
            iDecimal = SetTimeDlg.m_strTime.IndexOf(':');
            iValue = (Convert.ToInt32(SetTimeDlg.m_strTime.Substring(0, iDecimal))) * (int)(1.0 / CGlobals.FRAC) + 
                (int)(Convert.ToInt32(SetTimeDlg.m_strTime.Substring(iDecimal + 1)) / CGlobals.DEL);
            strLabel = string.Format("{0}", iValue);
            // Only the raw value in the first item is rewritten; the name item stays as it was.
            l_updatedManager.AddString(strLabel, 2, 0);
            return true;
        }
        // get the raw value of time string 
        public static string ConvertTimeToRaw(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo)
        {
            // Applies the same text-to-raw formula as the end of EditTime to the first item, and
            // returns the result instead of writing it back.
            CDataManager l_updatedManager = new CDataManager(a_data);
            l_updatedManager.InitIterator();

            string strData = l_updatedManager.ExtractString();
            int iDecimal = strData.IndexOf(':');
            // When the division leaves a fraction, the outer Convert.ToInt32 rounds the sum to
            // nearest, whereas the (int) cast in EditTime truncates the trailing part.
            int iValue = Convert.ToInt32((Convert.ToInt32(strData.Substring(0, iDecimal)) * (int)(1.0 / CGlobals.FRAC)) + 
                (Convert.ToInt32(strData.Substring(iDecimal + 1)) / 
                CGlobals.DEL)); 
            strData = string.Format("{0}", iValue);
            return strData;
        }
        // convert backward
        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo)
        {
            // Applies the same raw-to-text formula as the start of EditTime. The first item must
            // hold a decimal integer, or Convert.ToInt32 throws.
            CDataManager l_updatedManager = new CDataManager(a_data);
            l_updatedManager.InitIterator();

            string strData = l_updatedManager.ExtractString();

            int iValue = Convert.ToInt32(strData);
            int iMinute = Convert.ToInt32(iValue % (int)(1.0 / CGlobals.FRAC) * CGlobals.DEL);
            string strInfo = string.Empty;
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref strInfo);
            strData = string.Format(strInfo, (int)(iValue * CGlobals.FRAC), iMinute);
            return strData;
        }
        //==========================================================================
        public static TConvertInResult ConvertFerienToProcessed(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo)
        {
            // Builds display text for one holiday range from three items: the range label, the
            // begin day and the end day.
            CDataManager l_updatedManager = new CDataManager(a_data);
            TConvertInResult MyResults = default(TConvertInResult);
            // The icon is copied from the second item, so the list needs at least two entries.
            MyResults.iconIndex = a_data[1].iconIndex;

            CTimeHelper_170 timeObject = new CTimeHelper_170();

            l_updatedManager.InitIterator();
            string l_string1 = l_updatedManager.ExtractString();
            string l_string2 = l_updatedManager.ExtractString();
            string l_string3 = l_updatedManager.ExtractString();

            // A label with no ':' counts as an unused range and is shown as the translated
            // STR_EMPTY text. A label already equal to STR_PARAMETER_NOTUSED is shown the same
            // way.
            int pos = l_string1.IndexOf(':');
            if (pos < 0)
                l_string1 = CGlobals.STR_PARAMETER_NOTUSED;
            if ((l_string1 != CGlobals.STR_PARAMETER_NOTUSED))
            {
                
                // Begin and end are formatted independently. A day in 1..366 becomes a date via
                // FormatDateTime(false), and anything else becomes the STR_EMPTY text, so begin 32
                // with end 0 shows a date followed by the empty text.
                int iValue1 = Convert.ToInt32(l_string2);
                int iValue2 = Convert.ToInt32(l_string3);
                if ((iValue1 >= 1) && (iValue1 <= 366))
                {
                    timeObject.FormatDateTime(ref l_string2, iValue1, false);                  
                }
                else
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref l_string2);
                if ((iValue2 >= 1) && (iValue2 <= 366))
                {
                    timeObject.FormatDateTime(ref l_string3, iValue2, false);
                }
                else
                {
                    Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref l_string3);
                }
                string strInfo = string.Empty;
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref strInfo);
                // STR_FORMAT_HOLIDAY_BLOCK receives the begin text and the end text as its first
                // and second arguments.
                l_string1 = string.Format(strInfo, l_string2, l_string3);
            }
            else
            {
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref l_string1);
            }
            MyResults.Value = l_string1;
            return MyResults;
        }
        //==========================================================================
        //get Raw Value
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo)
        {
            // The raw value is the range label in the first item, returned as read. The two
            // further extractions and the helper do not affect the result.
            CDataManager l_updatedManager = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            l_updatedManager.InitIterator();
            string l_string1 = l_updatedManager.ExtractString();
            string l_string2 = l_updatedManager.ExtractString();
            string l_string3 = l_updatedManager.ExtractString();

            return l_string1;

        }
        //==========================================================================
        public static CSimpleEditActionResult EditFerien_170(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {
            // memFlags holds ten membership bytes, matching the 0..9 range allowed for iIndex.
            byte[] memFlags = new byte[10];
            CDataManager l_updatedManager = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            CSetFerienDlg_130 SetFerienDlg = new CSetFerienDlg_130();

            SetFerienDlg.m_iReglerID = 5575;

            l_updatedManager.InitIterator();
            // Items are read in order: range label, begin day, end day, membership hex string, and
            // the index of the membership byte this range uses.
            string strLabel = l_updatedManager.ExtractString();
            string strEmptyday = l_updatedManager.ExtractString();
            string strEnddate = l_updatedManager.ExtractString();
			string memFlagStr = l_updatedManager.ExtractString();
			int iIndex = l_updatedManager.ExtractInt();

            // An index outside 0..9 falls back to 0 instead of failing.
            if ((iIndex < 0) || (iIndex > 9))
                iIndex = 0;

            int iNew = memFlags.Length;
            Array.Clear(memFlags, 0, iNew);

            // Hex pairs fill memFlags from the start, and more than 20 digits would overrun the
            // ten bytes.
            int iFlags = memFlagStr.Length / 2;
            char[] delimiters = new char[3];
            for (int i = 0; i < iFlags; i++)
            {
                string substr = memFlagStr.Substring(i * 2, 2);
                memFlags[i] = Convert.ToByte(substr, 16);
            }

            //==================================================================
            int iPos, iValue, iValue2;
            string strData;
            iPos = strLabel.IndexOf(":");

            // Begin and end come from the "begin:end" label when it contains ':', and otherwise
            // from the separate begin and end items. For example, "32:40" gives 32 and 40.
            if (iPos >= 0)
                iValue = Convert.ToInt32(strLabel.Substring(0, iPos));
            else
                iValue = Convert.ToInt32(strEmptyday);
            if (iPos >= 0)
                iValue2 = Convert.ToInt32(strLabel.Substring(iPos + 1));
            else
                iValue2 = Convert.ToInt32(strEnddate);

            // Only a day in 1..366 sets the helper's date. Otherwise the dialog starts from the
            // date the helper already holds, so an invalid end reuses the begin date.
            if ((iValue >= 1) && (iValue <= 366))
                timeObject.SetDayOfCurrentYear(iValue);
            SetFerienDlg.m_day1 = timeObject.GetDay();
            // The dialog uses zero-based months, hence GetMonth() - 1 here and + 1 when reading
            // the result back.
            SetFerienDlg.m_month1 = (timeObject.GetMonth() - 1);

            if ((iValue2 >= 1) && (iValue2 <= 366))
                timeObject.SetDayOfCurrentYear(iValue2);
            SetFerienDlg.m_day2 = timeObject.GetDay();
            SetFerienDlg.m_month2 = (timeObject.GetMonth() - 1);

            // The dialog edits only the membership byte at iIndex.
            SetFerienDlg.m_memByte = memFlags[iIndex];
            
            // An exception while showing the dialog is reported in a message box, and DialogResult
            // then decides whether anything is saved.
            try
            {
                SetFerienDlg.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace);
            }

            if (SetFerienDlg.DialogResult != true)
                return false;

            // Clearing the range stores 0x0F as its membership byte.
            if (SetFerienDlg.m_empty)
                memFlags[iIndex] = 0x0F;
            else
                memFlags[iIndex] = SetFerienDlg.m_memByte;

            memFlagStr = String.Empty;
            // All ten bytes are re-encoded as two lowercase hex digits each, always 20 characters,
            // whatever the length of the input string.
            for (int i = 0; i < iNew; i++)
            {
                strData = String.Empty;
                strData = String.Format("{0:x2}", memFlags[i]);
                memFlagStr += strData;
            }

            if (SetFerienDlg.m_empty)
            {
                // A cleared range is stored as the label "0" with begin and end "0".
                strLabel = "0";
                strEmptyday = "0";
                strEnddate = "0";
            }
            else
            {
                try
                {
                    // SetDayAndMonth and GetDayOfCurrentYear turn the chosen day and month back
                    // into a day number. A date they reject ends in a message box and false, and
                    // the items stay unchanged.
                    timeObject.SetDayAndMonth(SetFerienDlg.m_day1, (SetFerienDlg.m_month1 + 1));
                    strEmptyday = String.Format("{0}", timeObject.GetDayOfCurrentYear());
                    timeObject.SetDayAndMonth(SetFerienDlg.m_day2, (SetFerienDlg.m_month2 + 1));                    
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message + "\r\n" + SetFerienDlg.m_day1 + "\r\n" + 
                                SetFerienDlg.m_month1 + "\r\n" + 
                                SetFerienDlg.m_day2 + "\r\n" + 
                                SetFerienDlg.m_month2);
                    return false;
                }

                strEnddate = String.Format("{0}", timeObject.GetDayOfCurrentYear());
                // The label is rebuilt as "begin:end", the form the parsing above reads.
                strLabel = strEmptyday + ":" + strEnddate;
            }
            // Writes the label, begin, end and membership string back into the first four items;
            // the index item is not rewritten.
            l_updatedManager.InitIterator();
            l_updatedManager.AddString(strLabel, 2, 0);
            l_updatedManager.AddString(strEmptyday, 2, 0);
            l_updatedManager.AddString(strEnddate, 2, 0);
            l_updatedManager.AddString(memFlagStr, 2, 0);

            return true;
        }
        // end of method edit
        //==========================================================================
        public static CSimpleActionResult PostEditFerien_170(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {
            // Normalises all holiday ranges after an edit. It reads the ranges and membership
            // bytes, sorts the ranges, rewrites every triple, then appends the membership hex
            // string and a day/month hex string.
            CDataManager l_updatedManager = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string strLabel;
            int iNew;

            l_updatedManager.InitIterator();
            // ExtractFerien_170 consumes three items per range plus the membership item.
            // SortHoliday then orders the ranges before they are written back from the first item.
            ExtractFerien_170(l_updatedManager, ref timeObject);

            timeObject.SortHoliday();
            l_updatedManager.InitIterator();

            UpdateFerien_170(ref l_updatedManager, ref timeObject);
            //===================================================
            // MemberShipDays
            string strData = string.Empty;

            // Membership is written as two lowercase hex digits per byte of m_MemberShipBuff,
            // after the last range triple. If ExtractFerien_170 found no membership item, this is
            // the buffer as the helper was constructed.
            iNew = timeObject.m_MemberShipBuff.Length;

            for (int i = 0; i < iNew; i++)
            {
                strLabel = string.Empty;
                strLabel = string.Format("{0:x2}", timeObject.m_MemberShipBuff[i]);

                strData += strLabel;
            }

            l_updatedManager.AddString(strData, 2, 0);

            //===================================================
            // Update Holiday-Ranges

            byte[][][] dayArray = Utility.CreateJaggedArray<byte[][][]>(10, 2, 2);
            // dayArray is 10 ranges x 2 ends (begin, end) x 2 bytes (the numbers before and after
            // the '.' of the formatted date). It is zero-filled, so unset ends stay 00.
            Utility.FillArray3<byte>(dayArray, 0, 10, 2, 2);
            string strlabel;

            CRange_170 testRange = new CRange_170(1, 366);

            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                strlabel = string.Empty;
                // Ranges outside 1..366 are set to 0..0 again, and their zero begin and end skip
                // the formatting below.
                CRange_170 l_totalRange = testRange.IntersectRange(timeObject.m_range[i]);
                if (l_totalRange.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);

                int iValue = timeObject.m_range[i].m_begin;
                if (iValue != 0)
                {
                    // As in PostEditFeiertage, the formatted date must contain a '.'. The number
                    // before it goes to [0] and the number after it to [1], the order
                    // PostEditFerienArray decodes as day then month.
                    timeObject.FormatDateTime(ref strlabel, iValue, true);
                    int iDative = strlabel.IndexOf('.');
                    dayArray[i][0][0] = Convert.ToByte(strlabel.Substring(0, iDative));

                    dayArray[i][0][1] = Convert.ToByte(strlabel.Substring(iDative + 1,
                                            strlabel.Length - (iDative + 1)));
                }

                strlabel = string.Empty;
                iValue = timeObject.m_range[i].m_end;
                if (iValue != 0)
                {
                    timeObject.FormatDateTime(ref strlabel, iValue, true);
                    int iDative = strlabel.IndexOf('.');
                    dayArray[i][1][0] = Convert.ToByte(strlabel.Substring(0, iDative));
                    dayArray[i][1][1] = Convert.ToByte(strlabel.Substring(iDative + 1,
                                            strlabel.Length - iDative - 1));
                }
            }

            strData = string.Empty;
            // iNew is 10 * 2 * 2 = 40 bytes, or 80 hex digits.
            iNew = dayArray.Length * dayArray[0].Length * dayArray[0][0].Length;

            for (int i = 0; i < iNew; i++)
            {
                strLabel = string.Empty;
                // i / 4 selects the range, i / 2 % 2 the end and i % 2 the byte. For example, i =
                // 6 gives range 1, end 1, byte 0.
                strLabel = string.Format("{0:x2}",
                    dayArray[i / 4 % 10][i / 2 % 2][i % 2]);

                strData += strLabel;
            }

            // The day/month hex string follows the membership string.
            l_updatedManager.AddString(strData, 2, 0);
            return true;
        }
        //==========================================================================
        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data,
                                        IApplicationInfo a_applicationInfo,
                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Applies an edited begin day. It reads the new day and the range text, replaces the
            // begin, and writes the re-rendered range text into the second item, where it was read
            // from.
            CDataManager l_updatedManager = new CDataManager(a_data);

            l_updatedManager.InitIterator();
            int iValue = l_updatedManager.ExtractInt();
            string strLabel = l_updatedManager.ExtractString();

            CRange_170 tmpRange = new CRange_170(strLabel);
            tmpRange.m_begin = iValue;
            tmpRange.GetRange(ref strLabel);

            l_updatedManager.InitIterator();
            // Skipping one item keeps the day value in the first item as entered.
            l_updatedManager.MoveIterator(1);
            l_updatedManager.AddString(strLabel, 2, 0);
            return true;
        }
        //==========================================================================
        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data,
                                        IApplicationInfo a_applicationInfo,
                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Works like PostEditFerienA but replaces the end of the range instead of the begin.
            CDataManager l_updatedManager = new CDataManager(a_data);

            l_updatedManager.InitIterator();
            int iValue = l_updatedManager.ExtractInt();

            string strData = l_updatedManager.ExtractString();

            CRange_170 tmpRange = new CRange_170(strData);
            tmpRange.m_end = iValue;
            tmpRange.GetRange(ref strData);

            l_updatedManager.InitIterator();
            l_updatedManager.MoveIterator(1);
            l_updatedManager.AddString(strData, 2, 0);
            return true;
        }
        //==========================================================================
		public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data,
                                                 IApplicationInfo a_applicationInfo,
                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Rebuilds the day-off numbers from a hex string of 20 day/month byte pairs, the form
            // PostEditFeiertage writes, and writes them back sorted.
            CDataManager l_updatedManager = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            string strLabel;

            byte[][] dayArray = Utility.CreateJaggedArray<byte[][]>(20, 2);
            char[] delimiters = new char[3];
            Utility.FillArray2<byte>(dayArray, 0, 20, 2);

            l_updatedManager.InitIterator();
            strLabel = l_updatedManager.ExtractString();
            int koi = dayArray.Length * dayArray[0].Length;
            int imsp = (strLabel.Length / 2);
            // Each two hex digits form a byte, with i / 2 picking the pair and i % 2 the byte, so
            // "180c" fills pair 0 with 24 and 12. More than 80 digits wrap round via % 20 and
            // overwrite earlier pairs.
            for (int i = 0; i < imsp; i++)
            {
                string substr = strLabel.Substring(i * 2, 2);
                dayArray[i / 2 % 20][i % 2] = Convert.ToByte(substr, 16);
            }
            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                // Byte [1] is passed as the month and [0] as the day, using this year's month
                // lengths, so 24 and 12 give 358, or 359 in a leap year. An all-zero pair gives 0,
                // which lies outside 1..366 and is marked VALUE_EMPTY.
                timeObject.m_daysOff[i] = GetDayOfYear(dayArray[i][1], dayArray[i][0]);
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                    timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }

            // Purge then sort, as in PostEditFeiertage.
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();

            for (int i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                {
                    timeObject.m_daysOff[i] = 0;
                }

                // The day numbers, with unused slots as 0, go into the items after the hex string,
                // because the iterator was not rewound after reading it.
                l_updatedManager.AddString(timeObject.m_daysOff[i], 2, 0);
            }
            
            // The hex string is written back to the first item with the arguments 0, 1, not the 2,
            // 0 used for the day values.
            l_updatedManager.InitIterator();
			l_updatedManager.AddString(strLabel,0,1);
            return true;
        }
		//==========================================================================
		public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data,
                                                 IApplicationInfo a_applicationInfo,
                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Rebuilds holiday ranges from the 80-digit day/month hex string that
            // PostEditFerien_170 writes, then rewrites the range triples after it.
            CDataManager l_updatedManager = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            char[] delimiters = new char[3];
            string l_string1;

            byte[][][] dayArray = Utility.CreateJaggedArray<byte[][][]>(10, 2, 2);
            Utility.FillArray3<byte>(dayArray, 0, 10, 2, 2);

            //==================================================
            l_updatedManager.InitIterator();
            l_string1 = l_updatedManager.ExtractString();

            int koi = dayArray.Length *
                dayArray[0].Length * dayArray[0][0].Length;
            int imsp = (l_string1.Length / 2);
            for (int i = 0; i < imsp; i++)
            {
                string substr = l_string1.Substring(i * 2, 2);
                // i / 4 % 10 picks the range, i / 2 % 2 the end and i % 2 the byte, mirroring the
                // encoding loop in PostEditFerien_170.
                dayArray[i / 4 % 10][i / 2 % 2][i % 2] =
                    Convert.ToByte(substr, 16);
            }

            //==================================================

            CRange_170 testRange = new CRange_170(1, 366);

            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                // Byte [1] of each end is taken as the month and [0] as the day, with this year's
                // month lengths. The fields of the helper's existing range entries are set
                // directly.
                timeObject.m_range[i].m_begin = GetDayOfYear(
                    dayArray[i][0][1], dayArray[i][0][0]);
                timeObject.m_range[i].m_end = GetDayOfYear(
                    dayArray[i][1][1], dayArray[i][1][0]);

                CRange_170 l_totalRange = testRange.IntersectRange(timeObject.m_range[i]);

                // A range with no day in 1..366, such as an all-zero one, becomes 0..0.
                if (l_totalRange.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);
            }
            // UpdateFerien writes begin, end and range text for every range, starting at the item
            // after the hex string.
            UpdateFerien(ref l_updatedManager, timeObject);

            l_updatedManager.InitIterator();
            // The hex string is then written back to the first item.
            l_updatedManager.AddString(l_string1, 0, 1);

            return true;
        }
        //==========================================================================
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            // Same steps as UpdateFerien_170 but takes the helper without ref; the normalised
            // ranges are still stored into its m_range.
            CRange_170 l_totalRange = new CRange_170(1, 366);

            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                CRange_170 testRange = l_totalRange.IntersectRange(timeObject.m_range[i]);

                if (testRange.IsRangeEmpty())
                    timeObject.m_range[i] = new CRange_170(0, 0);

                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);

                string result = String.Empty;
                timeObject.m_range[i].GetRange(ref result);
                dataMngr.AddString(result, 2, 0);
            }
            return true;
        }
		//==========================================================================
        public static CSimpleActionResult PostEditTempRegister1(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            // Normalises five register values after an edit and also stores them as one hex string
            // of byte-swapped 16-bit words.
            CDataManager l_updatedManager = new CDataManager(a_data);
            int item;
            ushort[] registerValues = new ushort[5];
            l_updatedManager.InitIterator();
            // The first item is read only to move past it. The online flag that is used comes from
            // the ApplicationRemoteControl value of the application info.
            bool onlineMode = l_updatedManager.ExtractInt() != 0 ? true : false;
            var remoteControl = (TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineMode = remoteControl.isOnlineMode;
            for (item = 0; item < registerValues.Length; ++item)
            {
                // Each value is cut to its low 16 bits by the ushort cast, so 65537 becomes 1.
                registerValues[item] = (ushort)l_updatedManager.ExtractInt();
            }
            // Offline, the five values are sorted ascending before being written back; online,
            // they keep their order.
            if(!onlineMode) Array.Sort(registerValues);
            // Moving back five items returns to the first value, so the same items are
            // overwritten.
            l_updatedManager.MoveIterator(-5);
            string str1 = String.Empty;
            string str2 = String.Empty;
            for (item = 0; item < registerValues.Length; ++item)
            {
                l_updatedManager.AddString(registerValues[item], 2, 0);
                // Swaps the two bytes: 300 (0x012C) becomes 0x2C01, written as "2C01" in four
                // uppercase hex digits. The five words make a 20-digit string.
                ushort swappedValue = (ushort)(((registerValues[item] & 0x00ff) << 8) | ((registerValues[item] & 0xff00) >> 8));
                str2 = String.Format("{0:X4}", swappedValue);
                str1 += str2;
            }
            // The hex string goes into the item after the fifth value.
            l_updatedManager.AddString(str1, 2, 0);

            return true;
        }
        //==========================================================================
        public static CSimpleActionResult PostEditDeciRegister1(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            // Identical to PostEditTempRegister1 except that the hex string uses lowercase digits,
            // so 300 gives "2c01".
            CDataManager l_updatedManager = new CDataManager(a_data);
            int item;
            ushort[] registerValues = new ushort[5];
            l_updatedManager.InitIterator();
            bool onlineMode = l_updatedManager.ExtractInt() != 0 ? true : false;
            var remoteControl = (TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineMode = remoteControl.isOnlineMode;
            for (item = 0; item < registerValues.Length; ++item)
            {
                registerValues[item] = (ushort)l_updatedManager.ExtractInt();
            }
            if (!onlineMode) Array.Sort(registerValues);
            l_updatedManager.MoveIterator(-5);
            string str1 = String.Empty;
            string str2 = String.Empty;
            for (item = 0; item < registerValues.Length; ++item)
            {
                l_updatedManager.AddString(registerValues[item], 2, 0);
                ushort swappedValue = (ushort)(((registerValues[item] & 0x00ff) << 8) | ((registerValues[item] & 0xff00) >> 8));
                str2 = String.Format("{0:x4}", swappedValue);
                str1 += str2;
            }
            l_updatedManager.AddString(str1, 2, 0);
            return true;
        }
        //==========================================================================
        public static CSimpleActionResult PostEditTempArray1(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Reverses the register hex string. Each group of four hex digits is read,
            // byte-swapped back and written as a decimal string, so "2C01" yields "300".
            CDataManager l_updatedManager = new CDataManager(a_data);

            int item;
            ushort[] registerValues = new ushort[5];

            l_updatedManager.InitIterator();
            string str = l_updatedManager.ExtractString();
            // The flag item is read so that the decimal values are written after it.
            bool onlineMode = l_updatedManager.ExtractInt() != 0 ? true : false;
            var remoteControl = (TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineMode = remoteControl.isOnlineMode;
            int length = registerValues.Length;
            // Up to five groups fit registerValues. Digits beyond a multiple of four are ignored,
            // and a sixth group would index past the array.
            int iNew = (str.Length / 4);

            for (item = 0; item < iNew; ++item)
            {
                string substr = str.Substring(item * 4, 4);
                registerValues[item] = Convert.ToUInt16(substr, 16);
                // Swapping the two bytes from GetBytes and converting back reverses the byte order
                // whatever the machine's endianness, since both calls use the same order.
                byte[] valBytes = BitConverter.GetBytes(registerValues[item]);
                byte tmp = valBytes[0];
                valBytes[0] = valBytes[1];
                valBytes[1] = tmp;
                registerValues[item] = BitConverter.ToUInt16(valBytes, 0);
            }

            // Only as many values as groups were parsed are written, starting at the item after
            // the flag.
            for (item = 0; item < iNew; ++item)
            {
                l_updatedManager.AddString(registerValues[item].ToString(), 2, 0);

            }
            return true;
        }
        //==========================================================================
        public static CSimpleActionResult PostEditDeciArray1(IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
            // Identical to PostEditTempArray1. Convert.ToUInt16 with base 16 accepts either letter
            // case, so strings from both register methods decode the same way.
            CDataManager l_updatedManager = new CDataManager(a_data);

            int item;
            ushort[] registerValues = new ushort[5];

            l_updatedManager.InitIterator();
            string str = l_updatedManager.ExtractString();
            bool onlineMode = l_updatedManager.ExtractInt() != 0 ? true : false;
            var remoteControl = (TV4Interfaces.IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            onlineMode = remoteControl.isOnlineMode;
            int length = registerValues.Length;
            int iNew = (str.Length / 4);

            for (item = 0; item < iNew; ++item)
            {
                string substr = str.Substring(item * 4, 4);
                registerValues[item] = Convert.ToUInt16(substr, 16);
                byte[] valBytes = BitConverter.GetBytes(registerValues[item]);
                byte tmp = valBytes[0];
                valBytes[0] = valBytes[1];
                valBytes[1] = tmp;
                registerValues[item] = BitConverter.ToUInt16(valBytes, 0);
            }

            for (item = 0; item < iNew; ++item)
            {
                l_updatedManager.AddString(registerValues[item].ToString(), 2, 0);

            }
            return true;
        }
		//==========================================================================
        static public CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {
            // Concatenates the 28 consecutive items that start with the second item into one
            // string and stores it in the first item.
            CDataManager l_updatedManager = new CDataManager(a_data);
            l_updatedManager.InitIterator();
            //==================================================
            string str=l_updatedManager.ExtractString();
            // The first item's content is discarded; reading it only moves the iterator on to the
            // second item.
            str = string.Empty;
            for (int i = 0; i < 28; i++)
            {
                str = str + l_updatedManager.ExtractString();
            }            
            l_updatedManager.InitIterator();
            l_updatedManager.AddString(str, 2, 0);            
            return true;
        }
        //==========================================================================
        static public CSimpleActionResult PreWriteCO3TProgArray(IList<ITreeItem> a_data,
                                                IApplicationInfo a_applicationInfo,
                                                IList<IDelayedOperation> a_delayedOperation)
		{
            // Same as PreWriteTProgArray but joins 28 / 4 = 7 items.
            CDataManager l_updatedManager = new CDataManager(a_data);
            l_updatedManager.InitIterator();
            //==================================================
            string str=l_updatedManager.ExtractString();
            str = string.Empty;
            for (int i = 0; i < (28/4); i++)
            {
                str = str + l_updatedManager.ExtractString();
            }            
            l_updatedManager.InitIterator();
            l_updatedManager.AddString(str, 2, 0);            
            return true;
        }
        //==========================================================================
		static public CSimpleActionResult PreWriteTUProgArray(IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
        {
            // Same as PreWriteTProgArray but joins 28 / 4 = 7 items.
            CDataManager l_updatedManager = new CDataManager(a_data);
            l_updatedManager.InitIterator();
            //==================================================
            string str=l_updatedManager.ExtractString();
            str = string.Empty;
            for (int i = 0; i < (28/4); i++)
            {
                str = str + l_updatedManager.ExtractString();
            }            
            l_updatedManager.InitIterator();
            l_updatedManager.AddString(str, 2, 0);            
            return true;
        }
    }
}

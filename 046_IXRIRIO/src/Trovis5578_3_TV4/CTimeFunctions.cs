/*
 * Converts controller time data between stored raw values and display or dialog forms: time-of-day
 * step counts, day-of-year numbers, holiday ranges and day tables packed as hex strings of
 * day/month byte pairs. Each method wraps the item list in CDataManager and resets the iterator.
 * It then reads items strictly in order, resets again and writes results with AddString, so the
 * item order is the contract between these methods and their data. CTimeHelper_170 holds the day
 * lists and ranges; invalid days become VALUE_EMPTY before purging and sorting and 0 before
 * writing. GetDayOfYear turns stored day/month bytes into day-of-year numbers.
 */
using System;
using System.Collections.Generic;

using IXRIRIO;
using IXRIRIO.GalvaVio;
using IXRIRIO.CoreObjects;
using Trovis55xxGUIs = IXRIRIO.Trovis55xxGUIs;

namespace IXRIRIO.Trovis5578_3_TV4;

using static IXRIRIO.Trovis5575_TV4.CGlobals;
using static IXRIRIO.Trovis5578_2_TV4.Utility;

public static class CTimeFunctions
{
    /// <summary>
    /// Items are read as range text, first day, second day. Range text without a colon counts as
    /// unused and yields the translated empty string. Otherwise each day in 1..366 is formatted as
    /// a date and any other value becomes the empty string. Both results fill the translated
    /// holiday-block format as its first and second arguments.
    /// </summary>
    public static string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        cDataManager.InitIterator();
        string strInActive = cDataManager.ExtractString();
        string strVictoria1st = cDataManager.ExtractString();
        string strVictoria2nd = cDataManager.ExtractString();
        if (strInActive.IndexOf(':') < 0) { strInActive = STR_PARAMETER_NOTUSED; }

        if (strInActive != STR_PARAMETER_NOTUSED) {
            int firstDay = Convert.ToInt32(value: strVictoria1st);
            int secondDay = Convert.ToInt32(value: strVictoria2nd);
            if (firstDay >= 1 && firstDay <= 366) { timeHelper.FormatDateTime(ref strVictoria1st, firstDay, false); }
            else { Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strVictoria1st); }

            if (secondDay >= 1 && secondDay <= 366) { timeHelper.FormatDateTime(ref strVictoria2nd, secondDay, false); }
            else { Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strVictoria2nd); }

            string value = string.Empty;
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref value);
            strInActive = string.Format(value, strVictoria1st, strVictoria2nd);
        }
        else { Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strInActive); }

        return strInActive;
    }

    /// <summary>
    /// Returns the first item unchanged; the two further reads only advance the iterator.
    /// </summary>
    public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
        CDataManager cDataManager = new CDataManager(a_data);
        _ = new CTimeHelper_170();
        cDataManager.InitIterator();
        string result = cDataManager.ExtractString();
        cDataManager.ExtractString();
        cDataManager.ExtractString();
        return result;
    }

    /// <summary>
    /// Items are the raw day-of-year and the dialog caption. The dialog uses zero-based months, so
    /// one is subtracted going in and added coming out. Cancelling returns false without writing.
    /// Choosing empty writes "0"; otherwise the chosen day and month are turned back into a
    /// day-of-year.
    /// </summary>
    public static CSimpleEditActionResult EditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        Trovis55xxGUIs.CSetDayDlg cSetDayDlg = new Trovis55xxGUIs.CSetDayDlg();
        cDataManager.InitIterator();
        string value = cDataManager.ExtractString();
        cSetDayDlg.m_strName = cDataManager.ExtractString();
        int dayOfYear = Convert.ToInt32(value: value);
        if (dayOfYear >= 1 && dayOfYear <= 366) { timeHelper.SetDayOfCurrentYear(dayOfYear); }

        cSetDayDlg.m_day = timeHelper.GetDay();
        cSetDayDlg.m_month = timeHelper.GetMonth() - 1;
        // A minimum value of zero on the first item is what lets the dialog offer an empty choice.
        if (a_data[0].minValue == 0.0) { cSetDayDlg.EmptyWaehlbar(); }

        if (cSetDayDlg.ShowDialog() != true) { return false; }

        if (cSetDayDlg.m_empty) { value = "0"; }
        else {
            timeHelper.SetDayAndMonth(cSetDayDlg.m_day, cSetDayDlg.m_month + 1);
            value = $"{timeHelper.GetDayOfCurrentYear()}";
        }

        cDataManager.InitIterator();
        cDataManager.AddString(value, 2, 0);
        return true;
    }

    public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
        CDataManager cDataManager = new CDataManager(a_data);
        cDataManager.InitIterator();
        int rawTime = Convert.ToInt32(cDataManager.ExtractString());
        // The raw time counts steps of FRAC hours. rawTime * FRAC gives the hour. The remainder of
        // steps within the hour, times DEL, gives the minutes.
        int val = Convert.ToInt32(rawTime % (int)(1.0 / FRAC) * DEL);
        string value = string.Empty;
        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref value);
        return string.Format(value, (int)((double)rawTime * FRAC), val);
    }

    /// <summary>
    /// Replaces the begin of the "begin:end" text in the second item with the int from the first
    /// item. Example: 100 and "50:200" give "100:200"; text without a colon parses as 0:0, so 100
    /// and "x" give "100:0".
    /// </summary>
    public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) {
        CDataManager cDataManager = new CDataManager(a_data);
        cDataManager.InitIterator();
        int val = cDataManager.ExtractInt();
        string strRange = cDataManager.ExtractString();
        new CRange_170(strRange) { m_begin = val }.GetRange(ref strRange);
        // Resetting and moving one step puts the write on the range text item rather than on the
        // int.
        cDataManager.InitIterator();
        cDataManager.MoveIterator(1);
        cDataManager.AddString(strRange, 2, 0);
        return true;
    }

    /// <summary>
    /// Same as PostEditFerienA, but it replaces the end: 250 and "50:200" give "50:250".
    /// </summary>
    public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) {
        CDataManager cDataManager = new CDataManager(a_data);
        cDataManager.InitIterator();
        int val = cDataManager.ExtractInt();
        string strRange = cDataManager.ExtractString();
        new CRange_170(strRange) { m_end = val }.GetRange(ref strRange);
        cDataManager.InitIterator();
        cDataManager.MoveIterator(1);
        cDataManager.AddString(strRange, 2, 0);
        return true;
    }

    /// <summary>
    /// The first item is a hex string. Each two characters form one byte, and byte i goes to
    /// array[i / 2 % 20][i % 2], so column 1 is passed as the month and column 0 as the day.
    /// Example: "0503" gives GetDayOfYear(3, 5), which is 64 in a non-leap year.
    /// </summary>
    public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        byte[][] array = CreateJaggedArray<byte[][]>(new int[2] { 20, 2 });
        FillArray2<byte>(array, 0, new int[2] { 20, 2 });
        cDataManager.InitIterator();
        string text = cDataManager.ExtractString();
        int byteCount = text.Length / 2;
        for (int i = 0; i < byteCount; i++) {
            string value = text.Substring(i * 2, 2);
            array[i / 2 % 20][i % 2] = Convert.ToByte(value, 16);
        }

        // Out-of-range days become VALUE_EMPTY before PurgeDayOff and SortDayOff and turn into 0
        // only afterwards. Each day is then written to the items following the hex string.
        for (int j = 0; j < MAX_DAYSOFF; j++) {
            timeHelper.m_daysOff[j] = GetDayOfYear(Convert.ToInt32(array[j][1]), Convert.ToInt32(array[j][0]));
            if (timeHelper.m_daysOff[j] < 1 || timeHelper.m_daysOff[j] > 366) { timeHelper.m_daysOff[j] = VALUE_EMPTY; }
        }

        timeHelper.PurgeDayOff();
        timeHelper.SortDayOff();
        for (int k = 0; k < MAX_DAYSOFF; k++)
        {
            if (timeHelper.m_daysOff[k] < 1 || timeHelper.m_daysOff[k] > 366) { timeHelper.m_daysOff[k] = 0; }
            cDataManager.AddString(timeHelper.m_daysOff[k], 2, 0);
        }

        // The hex string is written back to the first item last, after the iterator is reset.
        cDataManager.InitIterator();
        cDataManager.AddString(text, 0, 1);
        return true;
    }

    /// <summary>
    /// Each range takes four bytes: byte i goes to array[i / 4 % 10][i / 2 % 2][i % 2], giving
    /// begin day, begin month, end day and end month. Example: "01010a01" gives begin
    /// GetDayOfYear(1, 1) = 1 and end GetDayOfYear(1, 10) = 10, so the range is 1..10.
    /// </summary>
    public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        byte[][][] array = CreateJaggedArray<byte[][][]>(new int[3] { 10, 2, 2 });
        FillArray3<byte>(array, 0, new int[3] { 10, 2, 2 });
        cDataManager.InitIterator();
        string text = cDataManager.ExtractString();
        int byteCount = text.Length / 2;
        for (int i = 0; i < byteCount; i++)
        {
            string value = text.Substring(i * 2, 2);
            array[i / 4 % 10][i / 2 % 2][i % 2] = Convert.ToByte(value, 16);
        }

        CRange_170 range = new CRange_170(1, 366);
        for (int j = 0; j < MAX_HOL_RANGE; j++)
        {
            timeHelper.m_range[j].m_begin = GetDayOfYear(Convert.ToInt32(array[j][0][1]), Convert.ToInt32(array[j][0][0]));
            timeHelper.m_range[j].m_end = GetDayOfYear(Convert.ToInt32(array[j][1][1]), Convert.ToInt32(array[j][1][0]));
            // A range not overlapping 1..366 is reset to 0..0. An example is zero bytes, where
            // GetDayOfYear(0, 0) gives 0 for both ends.
            if (range.IntersectRange(timeHelper.m_range[j]).IsRangeEmpty()) { timeHelper.m_range[j] = new CRange_170(0, 0); }
        }

        UpdateFerien(ref cDataManager, timeHelper);
        cDataManager.InitIterator();
        cDataManager.AddString(text, 0, 1);
        return true;
    }

    /// <summary>
    /// After any range outside 1..366 is cleared to 0..0, three items are written per range: begin,
    /// end, then the "begin:end" text. Writes start wherever the caller left the iterator.
    /// </summary>
    public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject) 
    {
        CRange_170 range = new CRange_170(1, 366);
        for (int i = 0; i < MAX_HOL_RANGE; i++)
        {
            if (range.IntersectRange(timeObject.m_range[i]).IsRangeEmpty()) { timeObject.m_range[i] = new CRange_170(0, 0); }
            dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
            dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);
            string strRange = string.Empty;
            timeObject.m_range[i].GetRange(ref strRange);
            dataMngr.AddString(strRange, 2, 0);
        }

        return true;
    }

    /// <summary>
    /// The first item is read only to move past it. The next 28 items are concatenated and the
    /// result overwrites the first item.
    /// </summary>
    public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) {
        CDataManager cDataManager = new CDataManager(a_data);
        cDataManager.InitIterator();
        string value = cDataManager.ExtractString();
        value = string.Empty;
        for (int i = 0; i < 28; i++) { value += cDataManager.ExtractString(); }

        cDataManager.InitIterator();
        cDataManager.AddString(value, 2, 0);
        return true;
    }

    /// <summary>
    /// Reads the day-of-year items, normalises, purges and sorts them, and writes them back in
    /// order. It then packs each non-zero day into a byte pair and appends the 40-byte table as a
    /// lowercase hex string after the day items.
    /// </summary>
    public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        byte[][] array = CreateJaggedArray<byte[][]>(new int[2] { 20, 2 });
        FillArray2<byte>(array, 0, new int[2] { 20, 2 });
        cDataManager.InitIterator();
        for (int i = 0; i < MAX_DAYSOFF; i++)
        {
            timeHelper.m_daysOff[i] = cDataManager.ExtractInt();
            if (timeHelper.m_daysOff[i] < 1 || timeHelper.m_daysOff[i] > 366) { timeHelper.m_daysOff[i] = VALUE_EMPTY; }
        }

        timeHelper.PurgeDayOff();
        timeHelper.SortDayOff();
        cDataManager.InitIterator();
        for (int j = 0; j < MAX_DAYSOFF; j++)
        {
            if (timeHelper.m_daysOff[j] < 1 || timeHelper.m_daysOff[j] > 366) { timeHelper.m_daysOff[j] = 0; }
            string value = string.Empty;
            int dayOfYear = timeHelper.m_daysOff[j];
            if (dayOfYear != 0)
            {
                // The text before the first dot goes to byte 0 and the rest to byte 1, the layout
                // PostEditFTArray reads back. Text without a dot makes Substring throw.
                timeHelper.FormatDateTime(ref value, dayOfYear, true);
                int dotIndex = value.IndexOf('.');
                array[j][0] = Convert.ToByte(value.Substring(0, dotIndex));
                array[j][1] = Convert.ToByte(value.Substring(dotIndex + 1, value.Length - dotIndex - 1));
            }

            cDataManager.AddString(timeHelper.m_daysOff[j], 2, 0);
        }

        string text = string.Empty;
        int arrayLength = array.Length * array[0].Length;
        string hexByte;
        int k;
        // Bytes are emitted in the order PostEditFTArray reads them: row k / 2 % 20, column k % 2.
        // Bytes 5 and 3 in row 0 become "0503".
        for (k = 0; k < arrayLength; k++)
        {
            hexByte = string.Empty;
            hexByte = $"{array[k / 2 % 20][k % 2]:x2}";
            text += hexByte;
        }

        cDataManager.AddString(text, 2, 0);
        return true;
    }

    /// <summary>
    /// Parses "h:m" text back into a step count: hours times the steps per hour, plus minutes
    /// divided by DEL. Text without a colon makes Substring throw.
    /// </summary>
    public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
        CDataManager cDataManager = new CDataManager(a_data);
        cDataManager.InitIterator();
        string value = cDataManager.ExtractString();
        int colonIndex = value.IndexOf(':');
        int val = Convert.ToInt32(Convert.ToInt32(value.Substring(0, colonIndex)) * (int)(1.0 / FRAC) + Convert.ToInt32(value.Substring(colonIndex + 1)) / DEL);
        value = $"{val}";
        return value;
    }

    /// <summary>
    /// Items are range text, begin day, end day, a hex string of membership bytes and an index,
    /// which falls back to 0 outside 0..9. A range text with a colon supplies both days; otherwise
    /// the separate begin and end items are used. Only the byte at the index is edited, but all ten
    /// bytes are re-encoded as lowercase hex. On success the four text items are rewritten in their
    /// original order.
    /// </summary>
    public static CSimpleEditActionResult EditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation) {
        byte[] array = new byte[10];
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        Trovis55xxGUIs.CSetFerienDlg_130 ferienDlg = new Trovis55xxGUIs.CSetFerienDlg_130();
        ferienDlg.m_iReglerID = 5575;
        cDataManager.InitIterator();
        string strRange = cDataManager.ExtractString();
        string strBegin = cDataManager.ExtractString();
        string strEnd = cDataManager.ExtractString();
        string strMemBytes = cDataManager.ExtractString();
        int index = cDataManager.ExtractInt();
        if (index < 0 || index > 9) { index = 0; }

        FillArray1<byte>(array, 0);
        int byteCount = strMemBytes.Length / 2;
        for (int i = 0; i < byteCount; i++)
        {
            string hexByte = strMemBytes.Substring(i * 2, 2);
            array[i] = Convert.ToByte(hexByte, 16);
        }

        int colonIndex = strRange.IndexOf(":");
        int beginDay = ((colonIndex >= 0) ? Convert.ToInt32(strRange.Substring(0, colonIndex)) : Convert.ToInt32(strBegin));
        int endDay = ((colonIndex >= 0) ? Convert.ToInt32(strRange.Substring(colonIndex + 1)) : Convert.ToInt32(strEnd));
        if (beginDay >= 1 && beginDay <= 366) { timeHelper.SetDayOfCurrentYear(beginDay); }

        ferienDlg.m_day1 = timeHelper.GetDay();
        ferienDlg.m_month1 = timeHelper.GetMonth() - 1;
        // An end day outside 1..366 leaves the helper on the begin date, so the dialog's second
        // date starts there.
        if (endDay >= 1 && endDay <= 366) { timeHelper.SetDayOfCurrentYear(endDay); }

        ferienDlg.m_day2 = timeHelper.GetDay();
        ferienDlg.m_month2 = timeHelper.GetMonth() - 1;
        ferienDlg.m_memByte = array[index];
        // An exception from the dialog is shown but not rethrown; DialogResult then decides
        // whether anything is written.
        try { ferienDlg.ShowDialog(); }
        catch (Exception ex) { System.Windows.MessageBox.Show(ex.Message + "\r\n" + ex.StackTrace); }

        if (ferienDlg.DialogResult != true) { return false; }

        array[index] = ferienDlg.m_memByte;
        strMemBytes = string.Empty;
        for (int j = 0; j < array.Length; j++)
        {
            string hexByte = string.Empty;
            hexByte = $"{array[j]:x2}";
            strMemBytes += hexByte;
        }

        try
        {
            // If setting either date throws, a message box shows the dialog values and nothing
            // is written back.
            timeHelper.SetDayAndMonth(ferienDlg.m_day1, ferienDlg.m_month1 + 1);
            strBegin = $"{timeHelper.GetDayOfCurrentYear()}";
            timeHelper.SetDayAndMonth(ferienDlg.m_day2, ferienDlg.m_month2 + 1);
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message + "\r\n" + ferienDlg.m_day1.ToString() + "\r\n" + ferienDlg.m_month1.ToString() + "\r\n" + ferienDlg.m_day2.ToString() + "\r\n" + ferienDlg.m_month2.ToString());
            return false;
        }

        strEnd = $"{timeHelper.GetDayOfCurrentYear()}";
        strRange = strBegin + ":" + strEnd;
        cDataManager.InitIterator();
        cDataManager.AddString(strRange, 2, 0);
        cDataManager.AddString(strBegin, 2, 0);
        cDataManager.AddString(strEnd, 2, 0);
        cDataManager.AddString(strMemBytes, 2, 0);
        return true;
    }

    /// <summary>
    /// Items are the raw step count and the caption. The count is shown as time as in
    /// ConvertTimeToProcessed. The edited text is parsed back as in ConvertTimeToRaw, except that
    /// the (int) cast here truncates the minute share.
    /// </summary>
    public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager cDataManager = new CDataManager(a_data);
        Trovis55xxGUIs.CSetTimeDlg cSetTimeDlg = new Trovis55xxGUIs.CSetTimeDlg();
        cDataManager.InitIterator();
        string value = cDataManager.ExtractString();
        cSetTimeDlg.m_strName = cDataManager.ExtractString();
        int rawTime = Convert.ToInt32(value);
        int val = Convert.ToInt32(rawTime % (int)(1.0 / FRAC) * DEL);
        string format = string.Empty;
        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref format);
        cSetTimeDlg.m_strTime = string.Format(format, (int)((double)rawTime * FRAC), val);
        if (cSetTimeDlg.ShowDialog() != true) { return false; }

        cDataManager.InitIterator();
        int colonIndex = cSetTimeDlg.m_strTime.IndexOf(':');
        rawTime = Convert.ToInt32(cSetTimeDlg.m_strTime.Substring(0, colonIndex)) * (int)(1.0 / FRAC) + (int)((double)Convert.ToInt32(cSetTimeDlg.m_strTime.Substring(colonIndex + 1)) / DEL);
        value = $"{rawTime}";
        cDataManager.AddString(value, 2, 0);
        return true;
    }

    /// <summary>
    /// Sums the lengths of the months before nMonth in the current year, then adds nDay. Example:
    /// GetDayOfYear(3, 5) is 31 + 28 + 5 = 64, or 65 in a leap year. An nMonth of 1 or less adds no
    /// months, so 0 and 0 give 0, which callers treat as out of range. Above 13, DaysInMonth throws
    /// at month 13 and the catch keeps the twelve months already summed.
    /// </summary>
    public static int GetDayOfYear(int nMonth, int nDay) {
        int month = 1;
        int dayOfYear = 0;
        DateTime now = DateTime.Now;
        try
        {
            while (month < nMonth)
            {
                dayOfYear += DateTime.DaysInMonth(now.Year, month);
                month++;
            }
        }
        catch (Exception)
        {
        }

        dayOfYear += nDay;
        return dayOfYear;
    }

    public static string ConvertDayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        cDataManager.InitIterator();
        string value = cDataManager.ExtractString();
        // The second read only advances the iterator.
        cDataManager.ExtractString();
        // The result is the extracted value.
        return value;
    }

    /// <summary>
    /// Three items are read but only the second is used, as a day-of-year. A value in 1..366 is
    /// formatted as a date and others become the translated empty string, so "0" gives the empty
    /// text. Parse errors appear in a message box, and the raw text is returned.
    /// </summary>
    public static string ConvertDayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo) {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        cDataManager.InitIterator();
        string value = cDataManager.ExtractString();
        string rawDay = cDataManager.ExtractString();
        cDataManager.ExtractString();
        value = rawDay;
        try
        {
            int dayOfYear = Convert.ToInt32(value);
            if (dayOfYear >= 1 && dayOfYear <= 366) { timeHelper.FormatDateTime(ref value, dayOfYear, false); }
            else { Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref value); }
        }
        catch (Exception ex) { System.Windows.MessageBox.Show(ex.Message + " : value : " + value + " " + ex.StackTrace); }

        return value;
    }
}

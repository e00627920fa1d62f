/*
 * Re-sorts the holiday ranges of an edited block and writes them back in three forms: the range
 * items, the membership bytes as lowercase hex, and a 40-byte hex table of day/month pairs.
 * CTime.ExtractFerien_170 fills the helper after the first iterator reset. UpdateFerien_170 writes
 * it back after a second reset, so both hex strings land on the items that follow what it wrote.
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

public static class CTimeFunctions_130
{
    public static CSimpleActionResult PostEditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager cDataManager = new CDataManager(a_data);
        CTimeHelper_170 timeHelper = new CTimeHelper_170();
        cDataManager.InitIterator();
        CTime.ExtractFerien_170(cDataManager, ref timeHelper);
        timeHelper.SortHoliday();
        cDataManager.InitIterator();
        CTime.UpdateFerien_170(ref cDataManager, ref timeHelper);
        string text = string.Empty;
        int bufferLength = timeHelper.m_MemberShipBuff.Length;
        for (int i = 0; i < bufferLength; i++)
        {
            string hexByte = string.Empty;
            hexByte = $"{timeHelper.m_MemberShipBuff[i]:x2}";
            text += hexByte;
        }

        cDataManager.AddString(text, 2, 0);
        // Each range fills four bytes from the two dot-separated parts of FormatDateTime's text
        // for its begin and end, in the layout PostEditFerienArray reads. Ranges not overlapping
        // 1..366 become 0..0 and leave their four bytes zero.
        byte[][][] array = CreateJaggedArray<byte[][][]>(new int[3] { 10, 2, 2 });
        FillArray3<byte>(array, 0, new int[3] { 10, 2, 2 });
        CRange_170 range = new CRange_170(1, 366);
        for (int j = 0; j < MAX_HOL_RANGE; j++)
        {
            string strDate = string.Empty;
            if (range.IntersectRange(timeHelper.m_range[j]).IsRangeEmpty()) { timeHelper.m_range[j] = new CRange_170(0, 0); }
            int dayOfYear = timeHelper.m_range[j].m_begin;
            if (dayOfYear != 0)
            {
                timeHelper.FormatDateTime(ref strDate, dayOfYear, true);
                int dotIndex = strDate.IndexOf('.');
                array[j][0][0] = Convert.ToByte(strDate.Substring(0, dotIndex));
                array[j][0][1] = Convert.ToByte(strDate.Substring(dotIndex + 1, strDate.Length - (dotIndex + 1)));
            }

            strDate = string.Empty;
            dayOfYear = timeHelper.m_range[j].m_end;
            if (dayOfYear != 0)
            {
                timeHelper.FormatDateTime(ref strDate, dayOfYear, true);
                int dotIndex = strDate.IndexOf('.');
                array[j][1][0] = Convert.ToByte(strDate.Substring(0, dotIndex));
                array[j][1][1] = Convert.ToByte(strDate.Substring(dotIndex + 1, strDate.Length - dotIndex - 1));
            }
        }

        string strHolidays = string.Empty;
        int arrayLength = array.Length * array[0].Length * array[0][0].Length;
        // Row k / 4 % 10, half k / 2 % 2, byte k % 2: the same indexing used when the table is
        // read, so 40 bytes give 80 hex characters.
        for (int k = 0; k < arrayLength; k++)
        {
            string hexByte = string.Empty;
            hexByte = $"{array[k / 4 % 10][k / 2 % 2][k % 2]:x2}";
            strHolidays += hexByte;
        }

        cDataManager.AddString(strHolidays, 2, 0);
        return true;
    }
}

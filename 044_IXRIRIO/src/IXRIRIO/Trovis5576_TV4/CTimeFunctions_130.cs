/*
 * Reorders the date ranges of one parameter after an edit and adds two packed hex copies of them.
 * CTime reads the ranges into a CTimeHelper_170, they are sorted and written back, and then the
 * membership bytes and a day/month byte table of the ranges are inserted. InitIterator runs before
 * each CTime call, so both calls start at the first value.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.GalvaVio;

namespace IXRIRIO.Trovis5576_TV4
{
    public static class CTimeFunctions_130
    {
        public static CSimpleActionResult PostEditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            dataMngr.InitIterator();
            CTime.ExtractFerien_170(dataMngr, ref timeObject);
            timeObject.SortHoliday();
            dataMngr.InitIterator();
            CTime.UpdateFerien_170(ref dataMngr, ref timeObject);

            string str;
            int nMaxIndex;
            string strOut = string.Empty;
            nMaxIndex = timeObject.m_MemberShipBuff.Length;
            for (int i = 0; i < nMaxIndex; i++) // set memberships
            {
                str = string.Empty;
                str = string.Format("{0:x2}", timeObject.m_MemberShipBuff[i]);
                strOut += str;
            }
            dataMngr.AddString(strOut, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);

            // Each range takes four bytes: begin day, begin month, end day, end month.
            // PostEditFerienArray decodes this same layout, and unused entries stay zero.
            // FormatDateTime with true gives text split at '.', and the part before the '.' goes
            // to byte 0.
            var buff = Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(buff, 0, new int[] { 10, 2, 2 });

            CRange_170 wholeYear = new CRange_170(CGlobals.MIN_DAYYEAR, CGlobals.MAX_DAYYEAR);
            for (var i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                string res = string.Empty;

                CRange_170 range = wholeYear.IntersectRange(timeObject.m_range[i]);
                // A range that does not touch the year is stored as (0, 0), so its zero begin and
                // end skip formatting and its bytes stay 0.
                if (range.IsRangeEmpty()) timeObject.m_range[i] = new CRange_170(0, 0);
                int j = timeObject.m_range[i].m_begin;
                if (j != 0)
                {
                    timeObject.FormatDateTime(ref res, j, true);
                    int pos = res.IndexOf('.');
                    buff[i][0][0] = Convert.ToByte(res.Substring(0, pos));
                    buff[i][0][1] = Convert.ToByte(res.Substring(pos + 1, res.Length - (pos + 1)));
                }

                res = string.Empty;

                j = timeObject.m_range[i].m_end;
                if (j != 0)
                {
                    timeObject.FormatDateTime(ref res, j, true);
                    int pos = res.IndexOf('.');
                    buff[i][1][0] = Convert.ToByte(res.Substring(0, pos));
                    buff[i][1][1] = Convert.ToByte(res.Substring(pos + 1, res.Length - (pos + 1)));
                }
            }


            // merge buff data          
            strOut = string.Empty;
            nMaxIndex = buff.Length * buff[0].Length * buff[0][0].Length;
            for (int i = 0; i < nMaxIndex; i++)
            {
                str = string.Empty;
                // Byte i of the 40 comes from buff[i / 4 % 10][i / 2 % 2][i % 2]. For example, i =
                // 5 is range 1, begin, second byte. Each byte is written as two lowercase hex
                // digits, 80 characters in all.
                str = string.Format("{0:x2}", buff[i / (4) % (10)][i / (2) % (2)][i % (2)]);
                strOut += str;
            }
            dataMngr.AddString(strOut, CGlobals.RAW_DATASIZE, CGlobals.ADDSTRINGFLAGS.INSERT);

            return true;
        }

    }
}

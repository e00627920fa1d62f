/*
 * Normalises a controller's holiday ranges after an edit and stores them back in three forms. The
 * ranges are read through CTime.ExtractFerien_170 into one CTimeHelper_170, sorted, and written
 * back from the start of the list with CTime.UpdateFerien_170. The helper's membership buffer is
 * then appended as a lowercase hex string. Finally, a date-byte encoding of every range is
 * appended.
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
    public static class CTimeFunctions_130
    {
        public static CSimpleActionResult PostEditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            dataMngr.InitIterator();
            CTime.ExtractFerien_170(dataMngr, ref timeObject);

            // Sorting runs before UpdateFerien_170, so the items written back are in sorted order.
            timeObject.SortHoliday();

            dataMngr.InitIterator();
            CTime.UpdateFerien_170(ref dataMngr, ref timeObject);


            string strOne;
            int i,nBufferSize;

            string strBuf;

            strBuf = string.Empty;
            nBufferSize = timeObject.m_MemberShipBuff.Length;
            // Each membership byte becomes two lowercase hex digits, in buffer order.
            for (int j = 0; j < nBufferSize; j++)
            {
                strOne = string.Empty;
                strOne = string.Format("{0:x2}", timeObject.m_MemberShipBuff[j]);
                strBuf += strOne;
            }
            dataMngr.AddString(strBuf, 2, 0);

            string strParsed;

            byte[][][] strElement = Utility.CreateJaggedArray<byte[][][]>(new int[] { 10, 2, 2 });
            Utility.FillArray3<byte>(strElement, 0, new int[] { 10, 2, 2 });
            CRange_170 calenderRange = new CRange_170(1, 366);

            for (int j = 0; j < CGlobals.MAX_HOL_RANGE; j++)
            {
                strParsed = string.Empty;
                CRange_170 interRange = calenderRange.IntersectRange(timeObject.m_range[j]);
                // Ranges that miss days 1..366 are cleared to (0, 0), and their entries keep zero
                // bytes.
                if (interRange.IsRangeEmpty())
                    timeObject.m_range[j] = new CRange_170(0, 0);
                int nDay = timeObject.m_range[j].m_begin;
                if (nDay != 0)
                {
                    // The date text is split at the first '.': the part before goes to byte 0 and
                    // the rest to byte 1. PostEditFerienArray reads them back through
                    // GetDayOfYear(byte 1, byte 0).
                    timeObject.FormatDateTime(ref strParsed, nDay, true);
                    i = strParsed.IndexOf('.');
                    strElement[j][0][0] = Convert.ToByte(strParsed.Substring(0, i));
                    strElement[j][0][1] = Convert.ToByte(strParsed.Substring(i + 1, strParsed.Length - i - 1));
                }

                strParsed = string.Empty;

                nDay = timeObject.m_range[j].m_end;
                if (nDay != 0)
                {
                    timeObject.FormatDateTime(ref strParsed, nDay, true);
                    i = strParsed.IndexOf('.');
                    strElement[j][1][0] = Convert.ToByte(strParsed.Substring(0, i));
                    strElement[j][1][1] = Convert.ToByte(strParsed.Substring(i + 1, strParsed.Length - i - 1));
                }
            }

            strOne = string.Empty;
            nBufferSize = strElement.Length * strElement[0].Length * strElement[0][0].Length;
            // Bytes are ordered by range, then by begin or end date, then by byte, so 10 ranges
            // give 80 hex digits. For example, j = 5 reads range 1, begin date, byte 1.
            for (int j = 0; j < nBufferSize; j++)
            {
                strParsed = string.Empty;
                strParsed = string.Format("{0:x2}", strElement[(j / 4) % 10][(j / 2) % 2][j % 2]);
                strOne += strParsed;
            }
            dataMngr.AddString(strOne, 2, 0);

            return true;
        }



    }
}

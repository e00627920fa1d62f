/*
 * Prepares holiday data for sending after an edit. The holiday ranges are read from the controller
 * data into a time helper, sorted, and written back through CTime. Two hex strings are then added
 * through the data manager: first the membership bytes, then the begin and end of each range as
 * byte pairs. The iterator is reset before the extract step and again before the update step, so
 * each step starts at the first data item.
 */
using System;
using System.Collections.Generic;


using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;

using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// Static class (kapselt alle Zeitfunktionen, die im Projekt benötigt werden)
    /// </summary>
    public static class CTimeFunctions_130
    {
        /// <summary>
        /// Sortiert die Ferienbereiche und stellt Mitgliedschafts- und Ferienrohdaten zum Senden bereit
        /// </summary>
        /// <param name="a_data">Daten zum Regler</param>
        /// <param name="a_applicationInfo">Anwendungsinformationen</param>
        /// <param name="a_delayedOperation">Verzögerte Operationen</param>
        /// <returns>Ergebnis der Aktion</returns>
        public static CSimpleActionResult PostEditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            dataMngr.InitIterator();
            CTime.ExtractFerien_170(dataMngr, ref timeObject);
            timeObject.SortHoliday();

            dataMngr.InitIterator();
            CTime.UpdateFerien_170(ref dataMngr, ref timeObject);

            // Temporäre Variablen bereitstellen
            string strEvtAndFerien;     // String mit allen zu sendenden Memberdaten
            string strBuff;             // String mit Memberinhalt
            int iSize;
            strEvtAndFerien = string.Empty;
            iSize = timeObject.m_MemberShipBuff.Length;
            for (int i = 0; i < iSize; i++)
            {
                strBuff = string.Empty;
                // Each membership byte becomes two lowercase hex digits, so a byte of 10 adds "0a"
                // and the string is twice as long as the buffer.
                strBuff = string.Format("{0:x2}", timeObject.m_MemberShipBuff[i]);
                strEvtAndFerien += strBuff;
            }
            dataMngr.AddString(strEvtAndFerien, 2, 0);

            // Holds ten ranges, each with a begin and an end of two bytes. Every entry starts at
            // 0, and 0 remains the encoding of a range that is not set.
            byte[][][] buffFerien = new byte[10][][];
            buffFerien = Utility.CreateJaggedArray<byte[][][]>(10, 2, 2);
            for (int z = 0; z < 10; z++)
            {
                for (int y = 0; y < 2; y++)
                {

                    for (int x = 0; x < 2; x++)
                    {
                        buffFerien[z][y][x] = 0;
                    }
                }
            }

            CRange_170 totalRange = new CRange_170(1, 366);
            for (int i = 0; i < (CGlobals.MAX_HOL_RANGE); i++)
            {
                strBuff = string.Empty;

                // Schnittmenge ermitteln, um unzulaessige Ranges zu eliminieren
                CRange_170 intRange = totalRange.IntersectRange(timeObject.m_range[i]);
                // Intersecting with days 1 to 366 catches ranges lying wholly outside the year.
                // Such a range is replaced by 0:0, so neither its begin nor its end is encoded
                // below.
                if (intRange.IsRangeEmpty()) timeObject.m_range[i] = new CRange_170(0, 0);

                int iBegin = timeObject.m_range[i].m_begin;
                if (iBegin != 0)
                {
                    timeObject.FormatDateTime(ref strBuff, iBegin, true);
                    // The part before the first '.' of the formatted date goes to index 0 and the
                    // part after it to index 1. PostEditFerienArray reads index 0 as the day and
                    // index 1 as the month.
                    int iDivide = strBuff.IndexOf('.');
                    buffFerien[i][0][0] = Convert.ToByte(strBuff.Substring(0, iDivide));
                    buffFerien[i][0][1] = Convert.ToByte(strBuff.Substring(iDivide + 1, strBuff.Length - (iDivide + 1)));
                }

                strBuff = string.Empty;
                int iEnd = timeObject.m_range[i].m_end;
                if (iEnd != 0)
                {
                    timeObject.FormatDateTime(ref strBuff, iEnd, true);
                    int iDivide = strBuff.IndexOf('.');
                    buffFerien[i][1][0] = Convert.ToByte(strBuff.Substring(0, iDivide)); ;
                    buffFerien[i][1][1] = Convert.ToByte(strBuff.Substring(iDivide + 1, strBuff.Length - iDivide - 1));
                }
            }
            strEvtAndFerien = string.Empty;
            // 10 × 2 × 2 gives 40 bytes and an 80-character hex string. Byte i maps to range i/4,
            // begin or end (i/2)%2 and part i%2, so i = 6 is index 0 of the end of range 1.
            iSize = buffFerien.Length * buffFerien[0].Length * buffFerien[0][0].Length;

            for (int i = 0; i < iSize; i++)
            {
                strBuff = string.Empty;
                strBuff = string.Format("{0:x2}", buffFerien[(i / 4) % 10][(i / 2) % 2][i % 2]);
                strEvtAndFerien += strBuff;
            }

            dataMngr.AddString(strEvtAndFerien, 2, 0);

            return true;
        }
    }
}

/*
 * Converts and edits the controller's time values: holiday ranges, single holidays, single days
 * and times. Dates are kept as a day of the year from 1 to 366; the time helper or GetDayOfYear
 * turns them into day and month, using the lengths of the months of the current year. The Convert
 * methods turn transferred items into a display or raw string, the Edit methods show a dialog and
 * write the result back, and the PostEdit methods parse, check, sort and re-encode holiday data.
 * Items are read and written in order through a CDataManager, so where its iterator stands decides
 * which item a value replaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;

using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.Trovis55xx;

namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// Bereich (Anfang und Ende als Tag im Jahr) für Ferien oder Feiertage
    /// </summary>
    public class CRange_170
    {
        #region Attributes

        /// <summary>
        /// First and last day of the range as days of the year. The methods here use 0:0 for a
        /// range that is not set, while the default constructor uses 400.
        /// </summary>
        public int m_begin;
        public int m_end;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// Konstruktor setzt die Member auf 400 (kein Speicherplatz vorhanden)
        /// </summary>
        public CRange_170(int begin = 400, int end = 400)
        {
            m_begin = begin;
            m_end = end;
        }

        /// <summary>
        /// Konstruktor parst aus einem String den Ferien oder Feiertagsbereich
        /// </summary>
        /// <param name="strRange">String mit Bereich im Format "Anfang:Ende"</param>
        public CRange_170(string strRange)
        {
            int nIndex = strRange.IndexOf(':');
            // Without a ':' both ends become 0, so an empty or unformatted string yields the range
            // 0:0. Text that is not a number on either side makes Convert.ToInt32 throw.
            m_begin = nIndex < 0 ? 0 : Convert.ToInt32(strRange.Substring(0, nIndex));
            m_end = nIndex < 0 ? 0 : Convert.ToInt32(strRange.Substring(nIndex + 1));
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public CRange_170(ref CRange_170 rangeSrc)
        {
            // Copy takes over both integer values, so later changes to rangeSrc do not reach this
            // object.
            Copy(rangeSrc);
        }

        #endregion Constructor

        #region Class functions

        /// <summary>
        /// Prüft ob der Bereich mit default Werten initialisiert ist
        /// </summary>
        /// <returns>bool</returns>
        public bool IsRangeEmpty()
        {
            // Both ends must equal VALUE_EMPTY. IntersectRange returns exactly that pair when the
            // two ranges do not overlap, which is how callers detect a range outside 1 to 366.
            return ((m_begin == CGlobals.VALUE_EMPTY) && (m_end == CGlobals.VALUE_EMPTY));
        }

        /// <summary>
        /// Berechung den Schnitt zwischen den Bereichen
        /// </summary>
        /// <param name="r">CRange</param>
        /// <returns>Schnittbereich als CRange</returns>
        public CRange_170 IntersectRange(CRange_170 r)
        {
            // Disjoint ranges give the empty pair. With this = 1:366 and r = 0:0, the second test
            // holds because 0 < 1, so the result is empty.
            if (m_end < r.m_begin) return new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
            if (r.m_end < m_begin) return new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);

            // If one range contains the other, the inner one is the result; 1:366 intersected with
            // 10:20 gives 10:20.
            if ((m_begin <= r.m_begin) && (!(m_end < r.m_end))) return new CRange_170(r.m_begin, r.m_end);
            if ((r.m_begin <= m_begin) && (!(r.m_end < m_end))) return new CRange_170(m_begin, m_end);

            // Only partial overlaps reach this point: 1:366 with 300:400 fails both containment
            // tests and gives 300:366.
            if (m_begin <= r.m_begin) return new CRange_170(r.m_begin, m_end);
            if (!(r.m_end < m_begin)) return new CRange_170(m_begin, r.m_end);

            return new CRange_170(CGlobals.VALUE_EMPTY, CGlobals.VALUE_EMPTY);
        }

        /// <summary>
        /// Berechung den Summenbereich zwischen den Bereichen
        /// </summary>
        /// <param name="r">CRange</param>
        /// <returns>Summenbereich als CRange</returns>
        public CRange_170 UnionRange(CRange_170 r)
        {
            CRange_170 rResult = new CRange_170();
            // Takes the smallest begin and the largest end, so a gap between the ranges is
            // included: 1:5 and 10:20 give 1:20.
            rResult.m_begin = Math.Min(m_begin, r.m_begin);
            rResult.m_end = Math.Max(m_end, r.m_end);

            return rResult;
        }

        /// <summary>
        /// Kopiert einen CRange Objekt in das aktuelle Objekt
        /// </summary>
        /// <param name="r">CRange Objekt</param>
        /// <returns>aktuelles Objekt</returns>
        public CRange_170 Copy(CRange_170 r)
        {
            m_begin = r.m_begin;
            m_end = r.m_end;

            return this;
        }

        /// <summary>
        /// Prüft ob ein Wert innerhalb der Range liegt
        /// </summary>
        /// <param name="value">Wert</param>
        /// <returns>bool</returns>
        public bool IsInRange(int value)
        {
            // Both bounds are inclusive; for 10:20, both 10 and 20 count as in range.
            if (m_begin > value) return false;
            if (m_end < value) return false;

            return true;
        }

        /// <summary>
        /// Liefert einen String mit dem Ferien- oder Feiertagsbereich
        /// </summary>
        /// <param name="strRange">String im Format Anfang:Ende</param>
        /// <returns>bool</returns>
        public bool GetRange(ref string strRange)
        {
            // Uses the same "begin:end" layout the string constructor parses, so the output reads
            // back into an equal range.
            strRange = string.Format("{0}:{1}", m_begin, m_end);

            return true;
        }

        #endregion Class functions
    }

    /// <summary>
    /// Static class (kapselt alle Zeitfunktionen, die im Projekt benötigt werden)
    /// </summary>
    public static class CTimeFunctions
    {
        /// <summary>
        /// Wandelt einen Ferienbereich in eine darstellbare Zeichenfolge um
        /// </summary>
        /// <param name="a_data">Daten aus der Übertragung</param>
        /// <param name="a_applicationInfo">Anwendungsinformationen</param>
        /// <returns>Die umgewandelten Daten als Zeichenfolge</returns>
        public static string ConvertFerienToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            // Three items are read in order: the range string "begin:end", then begin and end as
            // separate day-of-year strings.
            var retValue = dataMngr.ExtractString();
            string strBegin = dataMngr.ExtractString();
            string strEnd = dataMngr.ExtractString();

            // Null-Werte innerhalb der SD gefunden?
            int nIndex = retValue.IndexOf(':');
            // A range string without ':' is treated like STR_PARAMETER_NOTUSED, so it ends up as
            // the translated STR_EMPTY text, just like the marker itself.
            if (nIndex < 0) retValue = CGlobals.STR_PARAMETER_NOTUSED;
            if (retValue != CGlobals.STR_PARAMETER_NOTUSED)
            {
                // The displayed days come from the separate begin and end items, not from the
                // range string; a non-numeric item makes Convert.ToInt32 throw.
                int iBegin = Convert.ToInt32(strBegin);
                int iEnd = Convert.ToInt32(strEnd);

                // Tage innerhalb des erlaubten Bereichs?
                if ((iBegin >= 1) && (iBegin <= 366))
                {
                    // Days outside 1 to 366, such as 0 for a range that is not set, are shown as
                    // STR_EMPTY instead of a date.
                    timeObject.FormatDateTime(ref strBegin, iBegin, false);
                }
                else Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strBegin);

                // Tage innerhalb des erlaubten Bereichs?
                if ((iEnd >= 1) && (iEnd <= 366))
                {
                    timeObject.FormatDateTime(ref strEnd, iEnd, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref strEnd);
                }
                var format = string.Empty;
                Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_HOLIDAY_BLOCK", ref format);
                // The translated STR_FORMAT_HOLIDAY_BLOCK text serves as the format, with begin as
                // the first argument and end as the second.
                retValue = string.Format(format, strBegin, strEnd);
            }
            else
            {
                // Der Wert ist NOT USED
                Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref retValue);
            }

            return retValue;
        }

        /// <summary>
        /// Liefert den Ferienbereich unverändert als Rohdaten
        /// </summary>
        /// <param name="a_data">Daten aus der Übertragung</param>
        /// <param name="a_applicationInfo">Anwendungsinformationen</param>
        /// <returns>Der Ferienbereich als Zeichenfolge</returns>
        public static string ConvertFerienToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            // Returns the first item, the range string, exactly as transferred.
            var retValue = dataMngr.ExtractString();
            string strBegin = dataMngr.ExtractString();
            string strEnd = dataMngr.ExtractString();

            return retValue;
        }

        /// <summary>
        /// Edits a single day of the year. The first item holds the day number and the second the
        /// name shown in the dialog; the chosen date is written back into the first item.
        /// </summary>
        public static CSimpleEditActionResult EditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            CSetDayDlg dlgGetDay = new CSetDayDlg();

            dataMngr.InitIterator();
            var strDay = dataMngr.ExtractString();
            dlgGetDay.m_strName = dataMngr.ExtractString();

            int iDay = Convert.ToInt32(strDay);
            // A day outside 1 to 366 is not set, so the dialog opens on whatever date the helper
            // already holds.
            if ((iDay >= 1) && (iDay <= 366)) timeObject.SetDayOfCurrentYear(iDay);

            dlgGetDay.m_day = timeObject.GetDay();
            // The dialog counts months from 0 and the helper from 1, hence -1 here and +1 when
            // reading the dialog back.
            dlgGetDay.m_month = timeObject.GetMonth() - 1;
            // A minValue of 0 on the first item lets the user choose an empty day in the dialog.
            if (a_data[0].minValue == 0)
            {
                dlgGetDay.EmptyWaehlbar();
            }
            // If the dialog is cancelled, nothing is written and the method returns false.
            if (dlgGetDay.ShowDialog() != true) return false;

            if (dlgGetDay.m_empty)
            {
                // An empty choice is stored as day 0, which the display methods show as STR_EMPTY.
                strDay = "0";
            }
            else
            {
                timeObject.SetDayAndMonth(dlgGetDay.m_day, dlgGetDay.m_month + 1);
                // Converts the chosen day and month back to a day of the year; 1 February gives
                // 32.
                strDay = string.Format("{0}", timeObject.GetDayOfCurrentYear());
            }

            dataMngr.InitIterator();
            dataMngr.AddString(strDay, 2, 0);

            return true;
        }


        public static string ConvertTimeToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            var value = dataMngr.ExtractString();

            int time = Convert.ToInt32(value);
            // The raw value is split into a whole part of time divided by (int)(1 / FRAC) steps,
            // shown first, and the remainder scaled by DEL, shown second. ConvertTimeToRaw and
            // EditTime perform the reverse.
            int minute = Convert.ToInt32((time % ((int)(1 / CGlobals.FRAC))) * CGlobals.DEL);

            var format = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref format);

            value = string.Format(format, (int)(time * CGlobals.FRAC), minute);
            return value;
        }

        public static CSimpleActionResult PostEditFerienA(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            // The first item is the new begin as a day of the year; the second is the range string
            // "begin:end" that receives it.
            int iBeginDOY = dataMngr.ExtractInt();
            string strRange = dataMngr.ExtractString();
            CRange_170 dayOffRange = new CRange_170(strRange);
            // Only the begin is replaced: 45 with "10:60" gives "45:60". A string without ':'
            // starts as 0:0, so the result is "45:0".
            dayOffRange.m_begin = iBeginDOY;
            dayOffRange.GetRange(ref strRange);

            dataMngr.InitIterator();
            // Skips the first item, so the rebuilt range string overwrites the second one.
            dataMngr.MoveIterator(1);
            dataMngr.AddString(strRange, 2, 0);

            return true;
        }

        public static CSimpleActionResult PostEditFerienE(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            int iEndDOY = dataMngr.ExtractInt();
            string strRange = dataMngr.ExtractString();
            CRange_170 dayOffRange = new CRange_170(strRange);
            // Same as PostEditFerienA except that the end is replaced: 80 with "10:60" gives
            // "10:80".
            dayOffRange.m_end = iEndDOY;
            dayOffRange.GetRange(ref strRange);

            dataMngr.InitIterator();
            dataMngr.MoveIterator(1);
            dataMngr.AddString(strRange, 2, 0);
return true;
        }

        public static CSimpleActionResult PostEditFTArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            string strDaysOff;          // String mit allen zu sendenden Feiertagen
            int i;
            byte[][] buffDayOff = new byte[20][];
            // Holds 20 holidays of two bytes each. Zero-filling means holidays missing from the
            // input stay 00 00.
            buffDayOff = Utility.CreateJaggedArray<byte[][]>(20, 2);
            char[] axis = new char[3];


            for (int y = 0; y < 20; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    buffDayOff[y][x] = 0;
                }
            }
            dataMngr.InitIterator();
            strDaysOff = dataMngr.ExtractString();
            int iSize = buffDayOff.Length * buffDayOff[0].Length;
            // Two hex digits make one byte, so an 80-character string fills all 40 bytes. Byte i
            // goes to holiday (i/2)%20, part i%2; the modulo wraps any bytes beyond 40 back to the
            // start.
            int iTotalLength = strDaysOff.Length / 2;
            //Code to Parse for DayOff --11.05.2016--

            for (i = 0; i < iTotalLength; i++)
            {
                var j = strDaysOff.Substring(i * 2, 2);
                buffDayOff[(i / 2) % 20][i % 2] = Convert.ToByte(j, 16);
            }

            //Code End

            for (i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                // Index 1 is passed as the month and index 0 as the day. Bytes 00 00 give day 0,
                // which fails the 1 to 366 check and becomes VALUE_EMPTY before PurgeDayOff and
                // SortDayOff run.
                timeObject.m_daysOff[i] = GetDayOfYear((buffDayOff[i][1]), (buffDayOff[i][0]));
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366)) timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();

            for (i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                // After sorting, empty and invalid slots go out as 0.
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                {
                    timeObject.m_daysOff[i] = 0;
                }
                // These values are added without resetting the iterator; the raw string below is
                // added only after InitIterator, with different arguments.
                dataMngr.AddString(timeObject.m_daysOff[i], 2, 0);
            }
            // Raw-Daten zum Senden bereitstellen
            dataMngr.InitIterator();
            // The raw hex string is added back unchanged.
            dataMngr.AddString(strDaysOff, 0, 1);

            return true;
        }

        /// <summary>
        /// Wertet die Ferienbereiche aus den Reglerdaten aus
        /// </summary>
        /// <param name="a_data">Daten vom Regler</param>
        /// <param name="a_applicationInfo">Anwendungsinformationen</param>
        /// <param name="a_delayedOperation">Verzögerte Operationen</param>
        /// <returns>Ergebnis der Aktion</returns>
        public static CSimpleActionResult PostEditFerienArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            int i;
            char[] axis = new char[3];
            string strFerien;          // String mit allen zu sendenden Ferienbereichen
            byte[][][] buffFerien = new byte[10][][];

            // Holds 10 ranges × begin/end × two bytes = 40 bytes, all starting at 0.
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
            dataMngr.InitIterator();
            strFerien = dataMngr.ExtractString();
            int iSize = buffFerien.Length * buffFerien[0].Length * buffFerien[0][0].Length;
            int iTotalLength = strFerien.Length / 2;

            //Code to Parse for EnterBoundary --11.05.2016--
            for (i = 0; i < iTotalLength; i++)
            {
                var j = strFerien.Substring(i * 2, 2);
                // Byte i goes to range i/4, begin or end (i/2)%2 and part i%2. Bytes 4 and 5
                // therefore are the begin day and begin month of range 1.
                buffFerien[(i / 4) % 10][(i / 2) % 2][i % 2] = Convert.ToByte(j, 16);
            }
            //Code End

            CRange_170 totalRange = new CRange_170(1, 366);
            for (i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                // Index 1 is the month and index 0 the day. GetDayOfYear uses the current year, so
                // 1 March becomes 60, or 61 in a leap year.
                timeObject.m_range[i].m_begin = GetDayOfYear((buffFerien[i][0][1]), (buffFerien[i][0][0]));
                timeObject.m_range[i].m_end = GetDayOfYear((buffFerien[i][1][1]), (buffFerien[i][1][0]));

                CRange_170 intRange = totalRange.IntersectRange(timeObject.m_range[i]);
                // Ranges lying wholly outside days 1 to 366 become 0:0. A range such as 0:20
                // overlaps and is kept as it is.
                if (intRange.IsRangeEmpty()) timeObject.m_range[i] = new CRange_170(0, 0);
            }
            // UpdateFerien adds three items per range before the iterator is reset and the raw
            // string is added back.
            UpdateFerien(ref dataMngr, timeObject);

            // Raw-Daten zum Senden bereitstellen
            dataMngr.InitIterator();
            dataMngr.AddString(strFerien, 0, 1);

            return true;
        }

        /// <summary>
        /// For each of the MAX_HOL_RANGE ranges, adds three items in order: begin day, end day and
        /// "begin:end". A range lying wholly outside days 1 to 366 is set to 0:0 first, and that
        /// change also stays in timeObject.
        /// </summary>
        public static bool UpdateFerien(ref CDataManager dataMngr, CTimeHelper_170 timeObject)
        {
            CRange_170 totalRange = new CRange_170(1, 366);
            for (int i = 0; i < CGlobals.MAX_HOL_RANGE; i++)
            {
                CRange_170 intRange = totalRange.IntersectRange(timeObject.m_range[i]);
                if (intRange.IsRangeEmpty()) timeObject.m_range[i] = new CRange_170(0, 0);

                dataMngr.AddString(timeObject.m_range[i].m_begin, 2, 0);
                dataMngr.AddString(timeObject.m_range[i].m_end, 2, 0);
                string strRange = string.Empty;
                timeObject.m_range[i].GetRange(ref strRange);
                dataMngr.AddString(strRange, 2, 0);
            }
            return true;
        }

        public static CSimpleActionResult PreWriteTProgArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            // The first item is read and then discarded. The next 28 items are concatenated and
            // written into the first item, so "01" followed by "02" gives "0102…".
            var periodNo = dataMngr.ExtractString();

            // Gesamtdaten erstellen
            periodNo = string.Empty;
            for (int i = 0; i < 28; i++)
            {
                periodNo += dataMngr.ExtractString();
            }

            // Daten hinein schreiben...
            dataMngr.InitIterator();
            dataMngr.AddString(periodNo, 2, 0);

            return true;
        }

        /// <summary>
        /// Sortiert die Feiertage und stellt die Rohdaten zum Senden bereit
        /// </summary>
        /// <param name="a_data">Daten vom Regler</param>
        /// <param name="a_applicationInfo">Anwendungsinformationen</param>
        /// <param name="a_delayedOperation">Verzögerte Operationen</param>
        /// <returns>Ergebnis der Aktion</returns>
        public static CSimpleActionResult PostEditFeiertage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // Temporäre Variablen bereitstellen
            string strBuff;             // String mit Memberinhalt
            string strDaysOff;          // String mit allen zu sendenden Feiertagen
            int i, iBuff, iDivide;
            byte[][] buffDayOff = new byte[20][];
            buffDayOff = Utility.CreateJaggedArray<byte[][]>(20, 2);
            for (int y = 0; y < 20; y++)
            {
                for (int x = 0; x < 2; x++)
                {
                    buffDayOff[y][x] = 0;
                }
            }

            dataMngr.InitIterator();
            for (i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                // Reads MAX_DAYSOFF day numbers in order. Values outside 1 to 366 are marked
                // VALUE_EMPTY so that PurgeDayOff and SortDayOff treat them as empty.
                timeObject.m_daysOff[i] = dataMngr.ExtractInt();
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366)) timeObject.m_daysOff[i] = CGlobals.VALUE_EMPTY;
            }
            timeObject.PurgeDayOff();
            timeObject.SortDayOff();

            // Resetting the iterator lets the sorted values overwrite the items read above.
            dataMngr.InitIterator();
            for (i = 0; i < CGlobals.MAX_DAYSOFF; i++)
            {
                if ((timeObject.m_daysOff[i] < 1) || (timeObject.m_daysOff[i] > 366))
                {
                    timeObject.m_daysOff[i] = 0;
                }
                strBuff = string.Empty;
                iBuff = timeObject.m_daysOff[i];
                if (iBuff != 0)
                {
                    // The formatted date is split at its first '.': the part before goes to index
                    // 0 and the part after to index 1. This is the layout PostEditFTArray reads as
                    // day and month.
                    timeObject.FormatDateTime(ref strBuff, iBuff, true);
                    iDivide = strBuff.IndexOf('.');
                    buffDayOff[i][0] = Convert.ToByte(strBuff.Substring(0, iDivide));
                    buffDayOff[i][1] = Convert.ToByte(strBuff.Substring(iDivide + 1, strBuff.Length - iDivide - 1));
                }
                // Each value is written in sorted order, with 0 for an empty slot.
                dataMngr.AddString(timeObject.m_daysOff[i], 2, 0);
            }

            // Raw-Daten zum Senden bereitstellen
            strDaysOff = string.Empty;
            int iSize = buffDayOff.Length * buffDayOff[0].Length;
            // 20 × 2 bytes give an 80-character hex string. Byte i comes from holiday (i/2)%20,
            // part i%2, so i = 3 is index 1 of holiday 1.
            for (i = 0; i < iSize; i++)
            {
                strBuff = string.Empty;
                strBuff = string.Format("{0:x2}", buffDayOff[(i / 2) % 20][i % 2]);
                strDaysOff += strBuff;
            }
            // The raw string is added after the MAX_DAYSOFF day items.
            dataMngr.AddString(strDaysOff, 2, 0);

            return true;
        }

        public static string ConvertTimeToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            dataMngr.InitIterator();
            var value = dataMngr.ExtractString();
            int index = value.IndexOf(':');
            // Reverses ConvertTimeToProcessed: the part before ':' is multiplied by (int)(1 /
            // FRAC), and the part after it, divided by DEL, is added. A value without ':' makes
            // Substring throw.
            int time = Convert.ToInt32((Convert.ToInt32(value.Substring(0, index)) * ((int)(1 / CGlobals.FRAC))) + (Convert.ToInt32(value.Substring(index + 1)) / CGlobals.DEL));
            value = string.Format("{0}", time);
            return value;
        }
        public static CSimpleEditActionResult EditFerien_130(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            byte[] memberBuffer = new byte[10];
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();
            CSetFerienDlg_130 dlgFerEd = new CSetFerienDlg_130();

            dlgFerEd.m_iReglerID = 5575;
            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            // Reads five items in order: range string, begin day, end day, membership hex string
            // and the index of the membership byte to edit.
            string range = dataMngr.ExtractString();
            string strBegin = dataMngr.ExtractString();
            string strEnd = dataMngr.ExtractString();
            string strBuff = dataMngr.ExtractString();
            int commandIndex = dataMngr.ExtractInt();

            // An index outside 0 to 9 falls back to 0, so it always addresses one of the 10
            // membership bytes.
            if (commandIndex < 0 || commandIndex > 9) commandIndex = 0;
            int length = memberBuffer.Length;
            Utility.FillArray1<byte>(memberBuffer, 0);
            int barLength = strBuff.Length / 2;
            char[] axis = new char[3];
            for (int i = 0; i < barLength; i++)
            {
                var j = strBuff.Substring(i * 2, 2);
                // Every two hex digits form one byte: "0aff" gives 10 and 255. Bytes not covered
                // by the string stay 0.
                memberBuffer[i] = Convert.ToByte(j, 16);
            }

            int divIndex = range.IndexOf(":");
            // The range string takes precedence; only when it has no ':' are the separate begin
            // and end items used.
            int iBed = (divIndex >= 0) ? Convert.ToInt32(range.Substring(0, divIndex)) : Convert.ToInt32(strBegin);
            int iEnd = (divIndex >= 0) ? Convert.ToInt32(range.Substring(divIndex + 1)) : Convert.ToInt32(strEnd);

            // An invalid day is not set, so the dialog shows the helper's current date. For an
            // invalid end, that is the begin date just set.
            if ((iBed >= 1) && (iBed <= 366)) timeObject.SetDayOfCurrentYear(iBed);
            dlgFerEd.m_day1 = timeObject.GetDay();
            dlgFerEd.m_month1 = timeObject.GetMonth() - 1;

            if ((iEnd >= 1) && (iEnd <= 366)) timeObject.SetDayOfCurrentYear(iEnd);
            dlgFerEd.m_day2 = timeObject.GetDay();
            dlgFerEd.m_month2 = timeObject.GetMonth() - 1;
            // Only the membership byte at commandIndex is edited; the other nine are written back
            // as read.
            dlgFerEd.m_memByte = memberBuffer[commandIndex];
            //Exceptionhandling,if any
            try
            {
                // An exception from the dialog is shown in a message box, and DialogResult then
                // decides whether to continue.
                dlgFerEd.ShowDialog();
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message + "\r\n" + exc.StackTrace);
            }
            // A cancelled or closed dialog writes nothing and returns false.
            if ((dlgFerEd.DialogResult == false) || (dlgFerEd.DialogResult == null)) return false;

            memberBuffer[commandIndex] = dlgFerEd.m_memByte;
            strBuff = string.Empty;
            // All 10 bytes are re-encoded, giving a 20-character hex string.
            for (int i = 0; i < length; i++)
            {
                var strBuf = string.Empty;
                strBuf = string.Format("{0:x2}", memberBuffer[i]);
                strBuff += strBuf;
            }
            try
            {
                // Dialog months start at 0, hence +1. If SetDayAndMonth throws, the values are
                // shown and nothing is written.
                timeObject.SetDayAndMonth(dlgFerEd.m_day1, dlgFerEd.m_month1 + 1);
                strBegin = string.Format("{0}", timeObject.GetDayOfCurrentYear());
                timeObject.SetDayAndMonth(dlgFerEd.m_day2, dlgFerEd.m_month2 + 1);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message + "\r\n" + dlgFerEd.m_day1.ToString() + "\r\n" + dlgFerEd.m_month1.ToString() + "\r\n" + dlgFerEd.m_day2.ToString() + "\r\n" + dlgFerEd.m_month2.ToString());
                return false;
            }
            strEnd = string.Format("{0}", timeObject.GetDayOfCurrentYear());
            // The range is rebuilt from both days: 32 and 59 give "32:59".
            range = strBegin + ":" + strEnd;

            dataMngr.InitIterator();
            // The first four items are written back in the order they were read.
            dataMngr.AddString(range, 2, 0);
            dataMngr.AddString(strBegin, 2, 0);
            dataMngr.AddString(strEnd, 2, 0);
            dataMngr.AddString(strBuff, 2, 0);

            return true;
        }

        /// <summary>
        /// Bearbeitet einen Zeitwert über den Zeitdialog
        /// </summary>
        /// <param name="a_data">Daten vom Regler</param>
        /// <param name="a_applicationInfo">Anwendungsinformationen</param>
        /// <param name="a_delayedOperation">Verzögerte Operationen</param>
        /// <returns>false, wenn der Dialog abgebrochen wurde</returns>
        public static CSimpleEditActionResult EditTime(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CSetTimeDlg dlgSetTime = new CSetTimeDlg();

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            var time = dataMngr.ExtractString();
            dlgSetTime.m_strName = dataMngr.ExtractString();

            int nTime = Convert.ToInt32(time);
            // Uses the same split as ConvertTimeToProcessed, so the dialog starts from the
            // displayed time.
            int nMinutes = Convert.ToInt32((nTime % ((int)(1 / CGlobals.FRAC))) * CGlobals.DEL);

            var format = string.Empty;
            Globals.g_DBase.XMLGetTranslatedString("STR_FORMAT_TIME", ref format);

            dlgSetTime.m_strTime = string.Format(format, (int)(nTime * CGlobals.FRAC), nMinutes);
            // If the dialog is cancelled, the item stays unchanged and the method returns false.
            if (dlgSetTime.ShowDialog() != true) return false;

            dataMngr.InitIterator();
            int index = dlgSetTime.m_strTime.IndexOf(':');
            // Reverses the split: the part before ':' times (int)(1 / FRAC) plus the part after it
            // divided by DEL, cast to int.
            nTime = Convert.ToInt32(dlgSetTime.m_strTime.Substring(0, index)) * ((int)(1 / CGlobals.FRAC)) + (int)(Convert.ToInt32(dlgSetTime.m_strTime.Substring(index + 1)) / CGlobals.DEL);
            time = string.Format("{0}", nTime);
            dataMngr.AddString(time, 2, 0);

            return true;
        }
        /// <summary>
        /// Adds the days of every month before nMonth in the current year to nDay. 3 and 1 give 31
        /// + 28 + 1 = 60, or 61 in a leap year; 0 and 0 give 0, which callers reject as outside 1
        /// to 366.
        /// </summary>
        public static int GetDayOfYear(int nMonth, int nDay)
        {
            int nCounter = 1;
            int nDayOfYear = 0;
            DateTime dtNow = DateTime.Now;

            // DaysInMonth throws for a month above 12, and the empty catch ends the loop there.
            // Any nMonth above 12 therefore adds the whole year's days.
            try
            {
                while (nCounter < nMonth)
                {
                    nDayOfYear += DateTime.DaysInMonth(dtNow.Year, nCounter);
                    nCounter++;
                }
            }
            catch (Exception)
            { }

            nDayOfYear += nDay;
            return nDayOfYear;
        }
        public static string ConvertDayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

            // Temporäre Variablen bereitstellen
            dataMngr.InitIterator();
            // Returns the first item as a string, unchanged.
            var value = dataMngr.ExtractString();
            var strName = dataMngr.ExtractString();

            // The result is the extracted value.
            value = string.Format("{0}", value);
            return value;
        }
        public static string ConvertDayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager dataMngr = new CDataManager(a_data);
            CTimeHelper_170 timeObject = new CTimeHelper_170();

                        // Temporäre Variablen bereitstellen
                        dataMngr.InitIterator();
                        var time = dataMngr.ExtractString();
                        var strName = dataMngr.ExtractString();
                        var value = dataMngr.ExtractString();
                        // The day shown is taken from the second item, not from the first or the
                        // third.
                        value = strName;

            try
            {
                // Leere Parameter innerhalb der SD gefunden?
                int nDays = Convert.ToInt32(value);
                // Days 1 to 366 are formatted as a date; any other number is shown as STR_EMPTY.
                if ((nDays >= 1) && (nDays <= 366))
                {
                    timeObject.FormatDateTime(ref value, nDays, false);
                }
                else
                {
                    Globals.g_DBase.XMLGetTranslatedString("STR_EMPTY", ref value);
                }
            }
            catch (Exception exp)
            {
                // A non-numeric item makes Convert.ToInt32 throw. The message is shown, and the
                // item's text is returned unchanged.
                MessageBox.Show(exp.Message + " : value : " + value + " " + exp.StackTrace);
            }
            return value;
        }

    }
}

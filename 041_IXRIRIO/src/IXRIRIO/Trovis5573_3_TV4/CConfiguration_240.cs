using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Runtime.Serialization;

using IXRIRIO.CoreObjects;
using IXRIRIO.RENVOTIXAnbindung_240;
using static IXRIRIO.RENVOTIXAnbindung_240.RENVOTIXAnbindung;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using TrovisDllGemeinsameKlassen;



namespace IXRIRIO.Trovis5573_3_TV4
{
    /// <summary>
    /// All members are static, so every field below is shared by all handlers and lasts as long as
    /// the process; state set by one handler is seen by the next one.
    /// </summary>
    public static class CConfiguration_240
    {
        #region Membervariablen
        public static short[] CONummern = { 1, 2, 3, 4, 5, 6, 7, 8, 9 };

        // Datenbank vom Schleppzeiger (zu Resolven mit den Single Port Parametern (SPP's))
        public static string m_strDataBase = "KTSPP5573_3.xml";
        /// <summary>
        /// Same name as the last step of the XPath that SPPDictionaryErzeugen selects; that method
        /// uses its own string literal rather than this field.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_3_240";

        // ein Feld mit den short's-Nummern der FbNrSegment
        public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

        // Merker für PreReadDirectoryOnline-Funktion
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;

        // zum unterdrücken unnötiger Verriegelungsberechnung
        public static bool m_bVerriegelungenBerechnen = true;
        // zum Verhindern der mehrfachen Konvertierung online gelesener Abbilder
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Set once per session by the version prompt in PreReadDirectoryOnline;
        /// m_bConversionOnlineEntscheidung stops the prompt from showing again, and nothing in this
        /// class sets it back to false.
        /// </summary>
        public static bool m_bConversionOnline = false;

        // Dictionary für Schleppzeiger
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps an image position to every SPP id stored at that position, so several ids can share
        /// one address; filled together with m_dbSPPTabelle.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;

        // Speicher für Konvertierungsbytes
        public static Dictionary<int, byte> m_dKonvertierungen = null;

        // Speicher für die Defaultwerte der Parameter
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// GetDefaultValue takes these values in place of the cold-start values for the same ids,
        /// so they win even when the image supplies something else.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string> {
            // Festwerte die nicht aus der Datenbank kommen können
            { 10018, "10" },      
            { 10020, "50" },       
            { 10021, "10" },      
            { 10023, "50" },       
            { 10024, "10" },      
            { 10026, "50" }
        };
        #endregion
        /// <summary>
        /// Toggled by the LoadFile branch of UpdateAfterUpload_200: the first call sets it and
        /// skips the interlock pass, the second call clears it and does the work.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        #region Auslesen Abbild

        /// <summary>
        /// Result code of DatenabbildVonDateiAuslesen; only AllesOK comes with a filled image.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK,
            /// <summary>
            /// Set when the exchange file exists but its write time is 70 seconds old or more.
            /// </summary>
            ZeitstempelFehlerhaft,
            /// <summary>
            /// Set when the file is missing or ByteArrayLesen rejects its content.
            /// </summary>
            SonstigerFehler
        }

        /// <summary>
        /// Chosen from the first byte of the exchange file: 0, 1 and 2 map in declaration order,
        /// and any other byte keeps Direktverbindung.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein,
            SpeichermodulGross,
            Direktverbindung
        }

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen. anSpeicherabbild is null unless the status is AllesOK.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            /// <summary>
            /// Decides in UpdateAfterUpload_200 which ranges of the read image are replaced with
            /// cold-start bytes.
            /// </summary>
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        #endregion
        #region Funktion Set_Anlage_200
        /// <summary>
        /// Rebuilds all derived plant data after an edit of the plant number and writes it back
        /// into the tree in a fixed order, mirroring two blocks into their second copies on the
        /// way.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Any exception from the reads and writes below is caught and discarded, and the
            // handler returns true whether or not all blocks were written.
            try
            {
                string strInitVal = String.Format("{0:d}", CGlobals.g_iUserLevel);

                // Each Extract call moves the cursor one item forward, so the Extract and Update
                // calls below must follow the tree layout item by item.
                CDataManager dm = new CDataManager(a_data);

                CObject5573_3_210 co = new CObject5573_3_210();
                co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                
                // Fills co.conf from the leading items, including the current and the previous
                // plant number compared next.
                co.ExtractCommonData(ref dm);

                // Plant defaults are applied only when the number has changed, so redrawing the
                // same plant keeps the values the user has set.
                if (co.conf.anlagen_nummer_intern != co.conf.anlagen_nummer_vorherige)
                {
                    // für die eingestellte Anlagennummer die entsprechenden
                    // Parameter (Funktionsbeschränkungen für die
                    // speziellen Anlagen) einstellen (aber nicht bei
                    // jedem Neuzeichnen des Bildschirms).
                    switch (co.conf.anlagen_nummer_intern)
                    {
                        // Plant numbers without a case, such as 14, get no defaults but still pass
                        // through SetzeAnlagenFunktionsweise below.
                        case 10:  co.anlagen_vorgabe_10(); break;
                        case 11:  co.anlagen_vorgabe_11(); break;
                        case 12:  co.anlagen_vorgabe_12(); break;
                        case 13:  co.anlagen_vorgabe_13(); break;
                        case 15:  co.anlagen_vorgabe_15(); break;
                        case 16:  co.anlagen_vorgabe_16(); break;
                        case 19:  co.anlagen_vorgabe_19(); break;
                        case 20:  co.anlagen_vorgabe_20(); break;
                        case 21:  co.anlagen_vorgabe_21(); break;
                        case 22:  co.anlagen_vorgabe_22(); break;
                        case 23:  co.anlagen_vorgabe_23(); break;
                        case 30:  co.anlagen_vorgabe_30(); break;
                        case 31:  co.anlagen_vorgabe_31(); break;
                        case 32:  co.anlagen_vorgabe_32(); break;
                        case 33:  co.anlagen_vorgabe_33(); break;
                        case 35:  co.anlagen_vorgabe_35(); break;
                        case 40:  co.anlagen_vorgabe_40(); break;
                        case 41:  co.anlagen_vorgabe_41(); break;
                        case 45:  co.anlagen_vorgabe_45(); break;
                        case 100: co.anlagen_vorgabe_100(); break;
                        case 101: co.anlagen_vorgabe_101(); break;
                        case 110: co.anlagen_vorgabe_110(); break;
                        case 111: co.anlagen_vorgabe_111(); break;
                        case 112: co.anlagen_vorgabe_112(); break;
                        case 116: co.anlagen_vorgabe_116(); break;
                        case 119: co.anlagen_vorgabe_119(); break;
                    }
                }
                // Runs for every plant number, after any defaults, so the function setup always
                // reflects the final configuration.
                co.SetzeAnlagenFunktionsweise();

                // Both setup calls derive data from co.conf and must run before the Update calls
                // that write that data out.
                co.setup_co_daten();
                co.setup_pa_daten();

                // Writes the common block back, leaving the cursor at the first item of the block
                // that the loop below copies.
                co.UpdateCommonData(ref dm);
                // Each pass reads item k, moves 0xA5 (165) more to item k+166, writes the text
                // there and goes back 0xA6 (166) to k+1; this assumes ExtractString and AddString
                // each advance one item. Example: k=0 copies item 0 to item 166 and leaves the
                // cursor on item 1.
                for (int i = 0; i < 0xA6; i++)
                {
                    String _temp = dm.ExtractString();
                    dm.MoveIterator(0xA5);
                    dm.AddString( _temp, 0, 2);
                    dm.MoveIterator(-0xA6);
                } // for

                // After the conf data the same copy runs with 0x5A (90) items: item k is copied to
                // item k+90 and the cursor returns to k+1.
                co.UpdateConfData(ref dm);
                for (int i = 0; i < 0x5A; i++)
                {
                    String _temp = dm.ExtractString();
                    dm.MoveIterator(0x59);
                    dm.AddString(_temp, 0, 2);
                    dm.MoveIterator(-0x5A);
                } // for

                // The parameter blocks are written in this order and must match the order of their
                // items in the tree.
                co.UpdatePA1Data(ref dm);
                co.UpdatePA2Data(ref dm);
                co.UpdatePA4Data(ref dm);
                co.UpdatePA5Data(ref dm);

                // Sensor data comes after the parameter blocks; it is written before the
                // user-level item is read.
                co.UpdateFuehlerData(ref dm);

                // The user level stored in the tree replaces the database level set earlier, and
                // UpdateTreeItems works with this value.
                co.m_iUserLevel = dm.ExtractInt();

                // Last step; it relies on the cursor standing just after the user-level item.
                co.UpdateTreeItems(ref dm);

            }
            catch (Exception) { }
 
            // true is converted to CSimpleActionResult implicitly, as in every handler here.
            return true;
        }
        #endregion
        #region Funktion PostReadAnlage_200
        /// <summary>
        /// Same refresh as Set_Anlage_200 but without the two mirror loops and without a catch, so
        /// any exception reaches the caller.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            string strInitVal = String.Format("{0}", CGlobals.g_iUserLevel);

            CDataManager dm = new CDataManager(a_data);

            CObject5573_3_210 co = new CObject5573_3_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            // Reads the same leading block as Set_Anlage_200; the plant-number check below works
            // on its result.
            co.ExtractCommonData(ref dm);


            // Same rule as in Set_Anlage_200: defaults only when the plant number differs from the
            // previous one.
            if (co.conf.anlagen_nummer_intern != co.conf.anlagen_nummer_vorherige)
            {
                // für die eingestellte Anlagennummer die entsprechenden
                // Parameter (Funktionsbeschränkungen für die
                // speziellen Anlagen) einstellen (aber nicht bei
                // jedem Neuzeichnen des Bildschirms).
                switch (co.conf.anlagen_nummer_intern)
                {
                    case 10: co.anlagen_vorgabe_10(); break;
                    case 11: co.anlagen_vorgabe_11(); break;
                    case 12: co.anlagen_vorgabe_12(); break;
                    case 13: co.anlagen_vorgabe_13(); break;
                    case 15: co.anlagen_vorgabe_15(); break;
                    case 16: co.anlagen_vorgabe_16(); break;
                    case 19: co.anlagen_vorgabe_19(); break;
                    case 20: co.anlagen_vorgabe_20(); break;
                    case 21: co.anlagen_vorgabe_21(); break;
                    case 22: co.anlagen_vorgabe_22(); break;
                    case 23: co.anlagen_vorgabe_23(); break;
                    case 30: co.anlagen_vorgabe_30(); break;
                    case 31: co.anlagen_vorgabe_31(); break;
                    case 32: co.anlagen_vorgabe_32(); break;
                    case 33: co.anlagen_vorgabe_33(); break;
                    case 35: co.anlagen_vorgabe_35(); break;
                    case 40: co.anlagen_vorgabe_40(); break;
                    case 41: co.anlagen_vorgabe_41(); break;
                    case 45: co.anlagen_vorgabe_45(); break;
                    case 100: co.anlagen_vorgabe_100(); break;
                    case 101: co.anlagen_vorgabe_101(); break;
                    case 110: co.anlagen_vorgabe_110(); break;
                    case 111: co.anlagen_vorgabe_111(); break;
                    case 112: co.anlagen_vorgabe_112(); break;
                    case 116: co.anlagen_vorgabe_116(); break;
                    case 119: co.anlagen_vorgabe_119(); break;
                }
            }

            // Derived data must be rebuilt before the Update calls below write it.
            co.setup_co_daten();
            co.setup_pa_daten();

            // Conf data follows the common data directly here, because no mirror block sits
            // between them in this flow.
            co.UpdateCommonData(ref dm);
            co.UpdateConfData(ref dm);
            co.UpdatePA1Data(ref dm);
            co.UpdatePA2Data(ref dm);
            co.UpdatePA4Data(ref dm);
            co.UpdatePA5Data(ref dm);

            co.UpdateFuehlerData(ref dm);

            // The extraction moves the cursor past the user-level item; its value is then replaced
            // by the database user level.
            co.m_iUserLevel = dm.ExtractInt();

            co.m_iUserLevel = co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            // Runs with the database user level, not the value stored in the tree.
            co.UpdateTreeItems(ref dm);

            return true;
        }
        #endregion
        #region Funktion CheckBeforeDownload_xxx
        /// <summary>
        /// Asks for confirmation before a download and, if confirmed, packs the configuration bytes
        /// into hex strings and rearranges several value blocks into the positions the download
        /// expects.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String str = ""; 
            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref str);
            int answer;
            // Only Yes continues; No or closing the box sets answer to 1 and the handler returns
            // false, which cancels the download.
            if (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.@get(a_applicationInfo).Show(str, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Asterisk, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes)
                answer = 0;
            else
                answer = 1;
            if (answer == 1) return false;

            bool bWWmitMischer = true;
            int loop;
            float[] ar_wmz1rw = new float[128];
            // The cursor starts at the first item; ExtractCommonData below moves it past the
            // common block.
            CDataManager dm = new CDataManager(a_data);
            CObject5573_3_210 co = new CObject5573_3_210();
            co.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            

            co.ExtractCommonData(ref dm);
            // co.conf.info is filled here; the hex packing below reads three bytes per CO from it.
            co.setup_co_daten();

            string buf;
            // Eight rows of three bytes, one row per CO in the order given by index_co.
            byte[][] ar_date = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // Row order of the packed string: CO1, CO2, CO4 to CO8, then CO3. PostEditFBArray_210
            // unpacks with the same array, so both must change together.
            int[] index_co = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

            for (loop = 0; loop < 8; loop++)
            {
                // Hier loop abhängig von den COx die man haben will
                // 0 ist CO1, 1 ist CO2 etc...
                Array.Copy(co.conf.info[index_co[loop]], ar_date[loop], 3);
            }
            buf = String.Empty;
            // 24 bytes give 48 hex characters; loop/3 picks the row and loop%3 the byte. Example:
            // loop 7 gives row 2 (CO4), byte 1.
            for (loop = 0; loop < 24; loop++)
            {
                string ab = String.Empty;
                // {0:X2} gives two uppercase digits with a leading zero, so 5 becomes "05" and
                // every byte takes exactly two characters.
                ab = String.Format("{0:X2}", ar_date[loop / 3][loop % 3]);
                buf += ab;
            }
            // The packed string goes three items before the point where the common-data read
            // stopped.
            dm.MoveIterator(-3);
            dm.AddString(buf, 2, 0);

            buf = String.Empty;
            // Jetzt noch CO9
            Array.Copy(co.conf.info[CGlobals.CO9], ar_date[0], 3);

            // With loop below 3, loop/3 is always 0, so only row 0 is packed: six hex characters
            // for CO9.
            for (loop = 0; loop < 3; loop++)
            {
                string ab = String.Empty;
                ab = String.Format("{0:X2}", ar_date[loop / 3][loop % 3]);
                buf += ab;
            }

            // Written right after the first string, into the next item.
            dm.AddString(buf, 2, 0);

            // Skips one item and writes the constant 1 into the one after it.
            dm.MoveIterator(+1);
            dm.AddString(1, 2, 0);
            // With a mixer the block holds 18 parameters, without it 9, which decides how far the
            // source values lie from the target.
            bWWmitMischer = co.WWmitMischer();
            // 18 Parameter, ohne Mischer 9 Parameter
            int _add_index = 0;
            // Moves to the source group: item 18 with a mixer, item 9 without.
            if (bWWmitMischer)
            {
                dm.MoveIterator(18);
                _add_index = 18;
            }
            else
            {
                dm.MoveIterator(9);
                _add_index = 9;
            }
            // Reads the nine source floats; the jump back by _add_index+9 then lands on the block
            // start.
            for (loop = 0; loop < 9; loop++)
            {
                ar_wmz1rw[loop] = (float)dm.ExtractFloat();
            }
            // Example with a mixer: items 18 to 26 were read, and moving back 27 puts the cursor
            // on item 0, so the nine values are copied onto items 0 to 8.
            dm.MoveIterator(-_add_index - 9);
            for (loop = 0; loop < 9; loop++)
            {
                dm.AddString(ar_wmz1rw[loop], 2, 0);
            }
            // After writing nine items, moving 18 more reaches the start of the limit-value block.
            dm.MoveIterator(18);
            // Jetzt noch VGrenz und Werte setzen:
            bool bVL3H = false;
            bool bVL4H = false;
            bool bHKH = false;
            bool bHK3H = false;
            bool bHK4H = false;

            // Three CO5 bits and two CO6 bits choose which groups of four floats supply the limit
            // values.
            bVL3H = co.GetInfo(CGlobals.CO5, 10);
            bVL4H = co.GetInfo(CGlobals.CO5, 11);
            bHKH = co.GetInfo(CGlobals.CO5, 13);
            bHK3H = co.GetInfo(CGlobals.CO6, 11);
            bHK4H = co.GetInfo(CGlobals.CO6, 12);

            // In the limit block, groups of four start at offsets 0, 4, 8, 12 and 16, and targets
            // at 20 and 24; every read moves back to offset 0 afterwards. bVL3H takes group 0 for
            // the first half, otherwise bHK4H takes group 16.
            if (bVL3H)
            {
                for (loop = 0; loop < 4; loop++)
                    ar_wmz1rw[loop] = (float)dm.ExtractFloat();
                dm.MoveIterator(-4);
            }
            else if (bHK4H)
            {
                // Jump 16, read 4, then back 20, which returns to offset 0.
                dm.MoveIterator(16);
                for (loop = 0; loop < 4; loop++)
                    ar_wmz1rw[loop] = (float)dm.ExtractFloat();
                dm.MoveIterator(-20);
            }
            // bVL4H fills the second half from group 4; with bHKH also set, the first half is then
            // replaced by group 8, whatever VL3H or HK4H chose. Without bVL4H, bHK3H fills the
            // second half from group 12.
            if (bVL4H)
            {
                dm.MoveIterator(4);
                for (loop = 0; loop < 4; loop++)
                    ar_wmz1rw[loop + 4] = (float)dm.ExtractFloat();
                dm.MoveIterator(-8);
                // Nested under bVL4H, so bHKH on its own never takes this branch; it still counts
                // for the write below.
                if (bHKH)
                {
                    dm.MoveIterator(8);
                    for (loop = 0; loop < 4; loop++)
                        ar_wmz1rw[loop] = (float)dm.ExtractFloat();
                    dm.MoveIterator(-12);
                }
            }
            else if (bHK3H)
            {
                // Jump 12, read 4, back 16 to offset 0.
                dm.MoveIterator(12);
                for (loop = 0; loop < 4; loop++)
                    ar_wmz1rw[loop + 4] = (float)dm.ExtractFloat();
                dm.MoveIterator(-16);
            }
            // The first half is written to group 20 when any of VL3H, HK4H or HKH is set, and the
            // cursor goes back to offset 0.
            if (bVL3H | bHK4H | bHKH)
            {
                dm.MoveIterator(20);
                for (loop = 0; loop < 4; loop++)
                {
                    dm.AddString(ar_wmz1rw[loop], 2, 0);
                }
                dm.MoveIterator(-24);
            }
            // The second half is written to group 24 when VL4H or HK3H is set.
            if (bVL4H | bHK3H)
            {
                dm.MoveIterator(24);
                for (loop = 0; loop < 4; loop++)
                {
                    dm.AddString(ar_wmz1rw[loop + 4], 2, 0);
                }
                dm.MoveIterator(-28);
            }
            // Skips the 28 items of the limit block to reach the three text items.
            dm.MoveIterator(28);
            // Each text is uppercased and every 'P' becomes ',', then written back in place:
            // extracting moves one item, moving back one and writing overwrites it. Example: "1p5"
            // becomes "1,5".
            for (loop = 0; loop < 3; loop++)
            {
                buf = dm.ExtractString();
                buf = buf.ToUpper();
                buf = buf.Replace('P', ',');
                dm.MoveIterator(-1);
                dm.AddString(buf, 2, 0);
            }
            // jetzt zu Sonderflags 1 und 2
            int nSonderFlags = dm.ExtractInt();
            int nSonderFlags_2 = dm.ExtractInt();

            // The cast keeps the low eight bits. Example: 0x1A5 becomes 0xA5 (165).
            byte bSonderFlags = (byte)nSonderFlags;

            // Back two items to the first flag word, which is replaced by its low byte.
            dm.MoveIterator(-2);
            dm.AddString((int)bSonderFlags, 2, 0);

            return true;
        }
        #endregion
        #region Funktion PostReadVersion_150
        /// <summary>
        /// Keeps the stored version visible and, when it lies outside the allowed range, replaces
        /// the first item with its default value.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            int nVersionAlt = dm.ExtractInt();
            int nCrcAlt = dm.ExtractInt();
            int nMinVers = dm.ExtractInt();
            int nMaxVers = dm.ExtractInt();
            int nCrcNeu = dm.ExtractInt();

            // After the five reads the cursor is reset; the old version is then written into item
            // 1.
            dm.InitIterator();
            dm.MoveIterator(1);
            dm.AddString(nVersionAlt, 2, 0);
            // Inclusive bounds: with minimum 200 and maximum 249, a stored 190 or 250 falls back
            // to the default.
            if (nVersionAlt < nMinVers || nVersionAlt > nMaxVers)
            {
                // If the default text is not a number, TryParse sets the value to 0 and 0 is
                // written.
                Int32.TryParse(a_data[0].defaultValue, out nVersionAlt);
                dm.InitIterator();
                dm.AddString(nVersionAlt, 2, 0);
                return true;
            }
            return true;
        }
        #endregion
        #region Funktion PostEditFBArrayEx_210
        /// <summary>
        /// Unpacks the CO9 configuration from a hex string, recomputes the function states and
        /// writes each function flag of the listed COs with its lock state; conf data is written
        /// back only in online mode.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
         // um die alle CO-Parameter entsprechend den BE-Parametern
         // zu reduzieren
	    int loop;	// Schleifenzähler
	    byte[][] ar_date = Utility.CreateJaggedArray<byte[][]>(5,3);
	    char [] ch = new char[ 3 ];	
        CDataManager dm = new CDataManager(a_data);
	    CObject5573_3_210 co = new CObject5573_3_210();

	    co.ExtractCommonData(ref dm);


	    // The hex string sits at item 334, counted from the first item, independent of where the
	    // common read ended.
	    dm.InitIterator();
	    dm.MoveIterator(334);
	    // Werte von HMI holen (als Hex-String)

        string buf = dm.ExtractString();
        // The tree flag is read to move past that item; the remote-control state below decides
        // online mode.
        bool bOnlineMode = (dm.ExtractInt() != 0);
		
	// The cast needs the additional value to exist and to implement IApplicationRemoteControl.
	IApplicationRemoteControl remoteControl = 
            (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
	bOnlineMode
            = remoteControl.isOnlineMode;
	int nBytes = (ar_date.Length) * (ar_date[0].Length);

	    // All 15 bytes are cleared first, so bytes the string does not cover end up as 0.
	    Utility.FillArray2<byte>( ar_date,  0, 5, 3 );

	    // A string of odd length loses its last character; more than 30 characters (five rows)
	    // would index past the array.
	    int iLen = (buf.Length / 2);

	    for(loop = 0; loop < iLen; loop++)
	    {
		    string cByte = buf.Substring(loop * 2, 2);
		    // Example: "0A1F03" fills row 0 with 0x0A, 0x1F, 0x03.
		    ar_date[loop / 3][loop % 3] = Convert.ToByte(cByte, 16);
	    }

	    // Only row 0 is used: it replaces the CO9 bytes, while CO1 to CO8 keep what
	    // ExtractCommonData read.
	    Array.Copy(ar_date[0], co.conf.info[CGlobals.CO9],       3);

	    // States are rebuilt with the new CO9 bytes before the loops below query them.
	    co.setup_co_daten();

		// reinkommende Werte original (außer  Sensoren) auf dem HMI anzeigen
	    dm.InitIterator();

	// For each function number the lock is set to the negated GetState result and then its
	// GetInfoInt value is written; the loops run per CO in this order, and their ranges must match
	// the tree.
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F20 ) break;
	    // The lock setting is changed before each write, so every item written gets the setting
	    // for its own function.
	    dm.EnableLock(!co.GetState(CGlobals.CO1, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO1, loop),
		   2, 0 );

	    loop++;
	}
	// CO2 covers F01 to F17.
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F17 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO2, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO2, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F21 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO4, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO4, loop),
		   2, 0 );

	    loop++;
	}
	// CO5 starts at F00, unlike the other COs.
	loop = CGlobals.F00;
	for( ; ; )
	{
	    if( loop > CGlobals.F23 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO5, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO5, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F12 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO6, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO6, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F22 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO7, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO7, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F22 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO9, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO9, loop),
		   2, 0 );

	    loop++;
	}

	// Skips five items between the function flags and the sensor data.
	dm.MoveIterator(5);
	co.UpdateFuehlerData(ref dm);
	// Conf data is written only when the remote control reports online mode.
	if( bOnlineMode )
	{
	    co.UpdateConfData(ref dm);
	}
        
        return true;
	}
    #endregion
    #region Funktion PostEditFBArray_210
        /// <summary>
        /// Unpacks the full CO1 to CO8 configuration from the hex string made by
        /// CheckBeforeDownload_190, rebuilds the states and writes the function flags with locks,
        /// as PostEditFBArrayEx_210 does for CO9.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
         // um die alle CO-Parameter entsprechend den BE-Parametern
         // zu reduzieren
	int loop;
	byte[][] ar_date = Utility.CreateJaggedArray<byte[][]>(8,3);
	char [] ch = new char[ 3 ];
        CDataManager dm = new CDataManager(a_data);
		CObject5573_3_210 co = new CObject5573_3_210();

		co.ExtractCommonData(ref dm);

		// Werte von HMI holen (als Hex-String)
		dm.InitIterator();
	    // Same item 334 for the hex string as in the Ex variant.
	    dm.MoveIterator(334);

        string buf = dm.ExtractString();
        // Unlike the Ex variant, the online flag is taken from this tree item and not from the
        // remote control.
        bool bOnlineMode = (dm.ExtractInt() != 0);

        // als Hex-String ausgelesen und dann in 3 Byte Format gepackt

	int nBytes = (ar_date.Length) * (ar_date[0].Length);

	// All 24 bytes are cleared, so a short string leaves the later COs at 0.
	Utility.FillArray2<byte>(ar_date, 0, 8, 3);

        int iLen = (buf.Length / 2);

        // Up to 48 hex characters fit; loop/3 picks the row and loop%3 the byte within it.
        for (loop = 0; loop < iLen; loop++)
		{
		    string cByte = buf.Substring(loop * 2, 2);
		    ar_date[loop / 3][loop % 3] = Convert.ToByte(cByte, 16);
        }

        // Must stay in the same order as index_co in CheckBeforeDownload_190, or bytes would land
        // on the wrong CO.
        int [] index_co = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, 
			                CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

	    // Each row replaces the three info bytes of its CO.
	    for (loop = 0; loop < 8; loop++)
	    {
		    // Hier loop abhängig von den COx die man haben will
		    // 0 ist CO1, 1 ist CO2 etc...
		    Array.Copy(ar_date[loop], co.conf.info[index_co[loop]], 3);

        }

	    // Rebuilds states from all eight unpacked COs before they are shown.
	    co.setup_co_daten();

		// reinkommende Werte original (außer  Sensoren) auf dem HMI anzeigen
	    dm.InitIterator();
	// Same output order and ranges as in PostEditFBArrayEx_210.
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F20 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO1, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO1, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F17 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO2, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO2, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F21 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO4, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO4, loop),
		   2, 0 );

	    loop++;
	}
	// CO5 again starts at F00.
	loop = CGlobals.F00;
	for( ; ; )
	{
	    if( loop > CGlobals.F23 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO5, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO5, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F12 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO6, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO6, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F22 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO7, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO7, loop),
		   2, 0 );

	    loop++;
	}
	loop = CGlobals.F01;
	for( ; ; )
	{
	    if( loop > CGlobals.F22 ) break;
	    dm.EnableLock(!co.GetState(CGlobals.CO9, loop));
	    dm.AddString(
		   co.GetInfoInt(CGlobals.CO9, loop),
		   2, 0 );

	    loop++;
	}

	// Skips five items before the sensor data, as in the Ex variant.
	dm.MoveIterator(5);
	co.UpdateFuehlerData(ref dm);
	// Conf data is written only when the flag read from the tree was nonzero.
	if( bOnlineMode )
	{
	    co.UpdateConfData(ref dm);
	}

        return true;
	}
        #endregion
    #region Funktion PostEditAnaBin
        /// <summary>
        /// Combines a selection value with a flag word and stores the result both in the tree and
        /// in g_intSonderFlags_200.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            dm.InitIterator();
            int nRadix = dm.ExtractInt();
			int nValue = dm.ExtractInt();

            // With a selection of 0, bit 5 (value 32) is cleared if set; ORing nRadix, which is 0,
            // leaves an unset word unchanged. Example: 0x25 becomes 0x05.
            if (nRadix == 0)
            {
                nValue = (nValue & 32) == 0
                    ? nValue | nRadix
                    : nValue & ~32;
            }
            else
            {
                // Any other selection is ORed in. Example: selection 0x20 and flags 0x05 give
                // 0x25.
                nValue |= nRadix;
            }

            string s = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nRadix, nValue);

            // The second extraction left the cursor after the flag item; one step back overwrites
            // it.
            dm.MoveIterator(-1);
            dm.AddString(nValue, 2, 0);
            // Also stored globally for other handlers of this model.
            CGlobals.g_intSonderFlags_200 = nValue;

            return true;
        }
        #endregion

    #region Funktion PostEditBEArray_xxx
        /// <summary>
        /// Splits one raw flag word into separate 0/1 items, one per lock, using the bit numbers in
        /// ar_factor.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        { 
		// Entry n is a shift count; only entries 9, 10 and 16 are read below, giving bits 9, 10
		// and 14.
		int[] ar_factor=
		// zur Umrechnung zwischen spec_funct_reg und Bit-Adressen für BE-Einstellung
		{
			0,	// 0x01,
			1,  // 0x02,
			2,  // 0x04
			3,  //0x08,
			4,  //0x010,
			5,  //0x020
			15, //0x040
			6,  //0x080
			7,  //0x0100,
			8,  //0x0200,
			9,  //0x0400,
			10, //0x0800,
			11, //0x1000
			-1, //0x2000
			12, //0x4000
			13,  //0x8000,
            14  //0x0000
		};
        CDataManager dm = new CDataManager(a_data);
	    dm.InitIterator();

	    int nRawData = dm.ExtractInt();
	    string sDebugString = "";
	    sDebugString = String.Format("{0:X2}", nRawData);
        // Example: raw 0x0600 has bits 9 and 10 set, so the first three items get 1, 0, 1.
        dm.AddString(((nRawData & (1 << ar_factor[9 ])) == 0 ? 0 : 1 /* SO_LOCK_3WMV*/), 2, 0);
	    // Entry 16 is 14, so this tests 0x4000.
	    dm.AddString(((nRawData & (1 << ar_factor[16])) == 0 ? 0 : 1 /* SO_LOCK_KU*/), 2, 0);
	    dm.AddString(((nRawData & (1 << ar_factor[10])) == 0 ? 0 : 1 /* SO_LOCK_3WMRK*/), 2, 0);
	    // Skips one item that keeps its own value.
	    dm.MoveIterator( 1 );
	    // Same bit as the first item, written again into a second item.
	    dm.AddString(((nRawData & (1 << ar_factor[ 9 ])) == 0 ? 0 : 1 /* SO_LOCK_3WMV*/), 2, 0);
	    // Bits 12 and 13 are tested directly as 4096 and 8192.
	    dm.AddString(((nRawData & 4096) == 0 ? 0 : 1 /* SO_LOCK_HS*/), 2, 0);
	    dm.AddString(((nRawData & 8192) == 0 ? 0 : 1 /* SO_LOCK_FWT*/), 2, 0);

        return true;
        }
        
       /// <summary>
       /// Shows a selection dialog for a value and, from version 200 on, a second dialog for one
       /// bit in a flag word, then writes value, flag word and the second flag set back.
       /// </summary>
       public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dm = new CDataManager(a_data);

        dm.InitIterator();

        string sCount = String.Format("{0}", dm.GetCount());

        CComboEditDlg comboDlg = new CComboEditDlg();

        // Layout read in order: value, version, name, bit number, flag word, bit size, second flag
        // set, then pairs of value and text.
        string value = dm.ExtractString();
        string version = dm.ExtractString();

        // The version item is read only to move past it; the database version decides.
        version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            
        string buildname = dm.ExtractString();
        // def is used as a bit number in flags, so it should lie between 0 and 31.
        int def         = dm.ExtractInt();
        int flags       = dm.ExtractInt();
        int bitsize     = dm.ExtractInt();
            
        string _test = String.Format("{0:X2}",CGlobals.g_intSonderFlags2_200);
        // The second flag set is taken from the tree into the global before the dialogs change bit
        // 0.
        CGlobals.g_intSonderFlags2_200 = 
            dm.ExtractInt();
            
        _test = String.Format("{0:X2}",CGlobals.g_intSonderFlags2_200);

        int loop = 0;
        bool bFind = false;
        // Below 200 four more items are skipped before the pairs; int.Parse throws if the version
        // text is not a whole number.
        if (int.Parse(version) < 200)
        {
            dm.MoveIterator(4);
            loop = 4;
            // Starting at 4 and subtracting 2 per pass reads exactly two pairs.
            while (loop != 0)
            {
                string buildValue = dm.ExtractString();
                string buildText  = dm.ExtractString();
                try
                {
                    // A repeated value key makes Add throw ArgumentException, which is ignored
                    // here, so the first text for that key stays.
                    comboDlg.m_dataMap.Add(buildValue, buildText);
                    if (String.Compare(buildText, value) == 0)
                    {
                        bFind = true;
                    }
                }
                catch (ArgumentException)
                {
                }
                loop -= 2;
            }
            if (!bFind)
            {
                int defInt = int.Parse(value);
            }

            // The dialog starts with the current value preselected and shows the name as its
            // caption text.
            comboDlg.m_strChoice = String.Format("{0}", value);
            comboDlg.m_strText = String.Format("{0}", buildname);

            // Only an explicit true from ShowDialog takes over the choice; cancel keeps the old
            // value.
            bool? result = comboDlg.ShowDialog();
            if (result == true)
            {
                value = String.Format("{0}", comboDlg.m_strChoice);
            }
        }
        else
        {
            // From 200 on the pairs follow the flag set directly, two pairs again.
            loop = 4;
            while (loop != 0)
            {
                string buildValue = dm.ExtractString();
                string buildText  = dm.ExtractString();
                try
                {
                    // Here a repeated key is reported in a message box instead of being ignored.
                    comboDlg.m_dataMap.Add(buildValue, buildText);
                    if (String.Compare(buildText, value) == 0)
                    {
                        bFind = true;
                    }
                }
                catch (ArgumentException ex)
                {
                    System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                }
                loop -= 2;
            }

            comboDlg.m_strChoice = String.Format("{0}", value);
            comboDlg.m_strText = String.Format("{0}", buildname);

            // Same dialog as the older path, but the result also drives the flag logic below.
            bool? result = comboDlg.ShowDialog();
            if (result == true)
            {
                value = String.Format("{0}", comboDlg.m_strChoice);
                // A nonzero choice clears bit 0 of the second flag set; a zero choice sets it and
                // opens the second dialog.
                if (int.Parse(value) != 0)
                {
                    CGlobals.g_intSonderFlags2_200 &= ~1;
                }
                else
                {
                    CGlobals.g_intSonderFlags2_200 |= 1;

                    // zweite Auswahl für das Bit im Flag-Parameter
                    string sBitWert = String.Format("{0}", (flags & (1 << def)) == 0 ? 0 : 1);

                    loop = 4;
                    bFind = false;
                    // A new dialog is needed because the first one still holds its own pairs.
                    comboDlg = new CComboEditDlg();
                    comboDlg.m_dataMap.Clear();
                    // The next two pairs are read from where the first pair loop stopped.
                    while (loop != 0)
                    {
                        string buildValue = dm.ExtractString();
                        string buildText  = dm.ExtractString();
                        try
                        {
                            comboDlg.m_dataMap.Add(buildValue, buildText);
                            if (String.Compare(buildText, sBitWert) == 0)
                            {
                                bFind = true;
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            System.Windows.MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                        }
                        loop -= 2;
                    }

                    comboDlg.m_strChoice = String.Format("{0}", sBitWert);
                    comboDlg.m_strText = String.Format("{0}", buildname);

                    // Cancelling leaves the flag word unchanged, while bit 0 of the flag set stays
                    // set.
                    result = comboDlg.ShowDialog();
                    if (result == true)
                    {
                        sBitWert = String.Format("{0}", comboDlg.m_strChoice);
                        // Example: def 3, flags 0x0C and choice 0 give 0x04.
                        flags = (int.Parse(sBitWert) == 0)
                            ? flags & ~(1 << def)
                            : flags | (1 << def);

                        // The flag word sits at item 4.
                        dm.InitIterator();
                        dm.MoveIterator(4);
                        dm.AddString(flags, 2, 0);
                    }
                }
            }
        }

        // The chosen value always goes to item 0, including when the dialog was cancelled.
        dm.InitIterator();
       	dm.AddString(value, 2, 0);
        // Speichere die Sonderflags2
        dm.MoveIterator(5);
        // After the write at item 0 the cursor stood on item 1, so moving 5 returns to item 6,
        // where the flag set was read.
        dm.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);

        _test = String.Format("{0:X2}",CGlobals.g_intSonderFlags2_200);

        return true;
    }

       /// <summary>
       /// Turns a stored value into its display form by scanning two pairs and matching the second
       /// string of each pair against the value.
       /// </summary>
       public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        CDataManager dm = new CDataManager(a_data);

        dm.InitIterator();

        string value = dm.ExtractString();

        string version = dm.ExtractString();

        // Only the database version counts; the tree version item is just skipped.
        version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();


        string t = String.Format("Value To Convert({0}", value);

        int loop = dm.GetCount();
        dm.MoveIterator(1);
        // Der Wert muss mit einbezogen werden
        if (int.Parse(version) < 200)
        {
            // Below 200 four more items are skipped before the pairs.
            dm.MoveIterator(4);
            loop = 4;
        } // if
        else
        {
        loop = 4;
        }
        string sKey = "";
        string sItem = "";
        bool bFind = false;
        // Two passes at most; the first match stops the scan, so sKey holds the matching pair's
        // first string.
        while (loop != 0)
        {
            sKey = dm.ExtractString();
            sItem = dm.ExtractString();
            string sTemp1 = sItem;
            // CompareTo is culture-sensitive, so the texts must match exactly as this culture
            // compares them.
            if (0 == sTemp1.CompareTo(value))
            {
                bFind = true;
                break;
            }
            loop -= 2;
        }
        // Without a match the value is returned unchanged.
        if (bFind)
        {
            t = String.Format("Value({0})   {1} --> {2}", value, sKey, sItem);
            value = sKey;
        }
       // iconIndex -1 leaves the item without an icon.
       return new TConvertInResult { iconIndex = -1, Value = value };
        }

       /// <summary>
       /// Reverse of ConvertSchleichMengBegrToProcessed: matches the first string of each pair and
       /// returns the second.
       /// </summary>
       public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        CDataManager dm = new CDataManager(a_data);

        dm.InitIterator();

        string value = dm.ExtractString();

        string version = dm.ExtractString();

        version = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();


        string t = String.Format("Value To Convert({0}", value);

        int loop = dm.GetCount();
        dm.MoveIterator(1);
        // Der Wert muss mit einbezogen werden
        if( int.Parse( version ) < 200 )
        {
            dm.MoveIterator(4);
            loop = 4;
        }
        else
        {
            loop = 4;
        }
        string sKey = "";
        string sItem = "";
        bool bFind = false;
        // Same two-pair scan and the same item positions as the processed direction.
        while (loop != 0)
        {
            sKey = dm.ExtractString();
            sItem = dm.ExtractString();
            string sTemp1 = sKey;
            // Here the first string of the pair is compared.
            if (0 == sTemp1.CompareTo(value))
            {
                bFind = true;
                break;
            }
            loop -= 2;
        }
        t = String.Format(" Reverse Value({0})  {1} --> {2}", value, sKey, sItem);
        // Without a match the value is returned as given.
        if (bFind) value = sItem;
        return value;
    }
    #endregion

    #region Funktion PostEditWahlBA_xxx
        /// <summary>
        /// Sets or clears bit 1 of the special-function flags from a mode selection, stores it
        /// globally and writes the common data and flags back.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // verarbeitet die Sonderfunktionen abhängig von der Betriebsart

	    CDataManager drm = new CDataManager(a_data);
	    CObject5573_3_210 plain = new CObject5573_3_210();
	    plain.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

	    // The cursor ends on the selection item, which is read next.
	    plain.ExtractCommonData(ref drm);

	    // Selection and flag word follow the common block directly.
	    int nWahl =  drm.ExtractInt();

	    int nBits =  drm.ExtractInt();

	    // A nonzero selection clears bit 1 (value 2); zero sets it. Example: selection 0 with 0x05
	    // gives 0x07.
	    if (nWahl != 0)
	    {
		    nBits = (nBits & 2) == 0
		            ? nBits
		            : (nBits & ~2);
	    }
	    else
	    {
		    // Setting an already set bit changes nothing.
		    nBits |= 2;
	    }

	    // Stored globally before the common data is rewritten.
	    CGlobals.g_intSonderFlags_200 = nBits;

	    // Rebuilds the derived data so the common block written next is up to date.
	    plain.setup_co_daten();
	    plain.UpdateCommonData(ref drm);
        // The offsets assume UpdateCommonData writes as many items as ExtractCommonData read, so
        // the cursor is back on the selection item and one step reaches the flag item.
        drm.MoveIterator(1);
        drm.AddString(nBits, 2, 0);

        return true;
        }
    #endregion
 
    #region Funktion PostEditSchleichMengBegr
        /// <summary>
        /// Keeps a value, its copies and one bit of a flag word in step after an edit; from version
        /// 200 on the bit is the source and the value follows it.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
	// Anpassung Parameter SS von Listenauswahl auf Textauswahl

        CDataManager dm = new CDataManager(a_data);

	    dm.InitIterator();

	    float version = (float)dm.ExtractFloat();
	    // The float from the tree only moves the cursor; the database version decides.
	    version = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

	    int value = dm.ExtractInt();

	    // From 200 on, a value of 0 ends the handler without any change.
	    if (value == 0 && version >= 200)
	    {
		    return true;
	    }

	    // Items: version 0, value 1, bit item 2, bit number 3, flag word 4, size 5, copy count 6,
	    // then the copies.
	    dm.MoveIterator(1);

	    // nIndex is a shift count; C# uses only its low five bits, so 33 would address bit 1.
	    int nIndex   = dm.ExtractInt();
	    int nFlags   = dm.ExtractInt();
	    int nSize    = dm.ExtractInt();
	    int nCount   = dm.ExtractInt();

	    // From 200 on the value is replaced by the current bit. Example: nIndex 2 and flags 0x05
	    // give 1.
	    if (version >= 200)
	    {
		    value = (nFlags & (1 << nIndex)) == 0 ? 0 : 1;
	    }

	    // Writes the value into the next nCount items; a count of 0 or less writes nothing.
	    while(nCount-- > 0)
	    {
		    dm.AddString(value, 2, 0);
	    }

	    // Makes the bit match the value, which matters below version 200, where the value came
	    // from the tree.
	    nFlags = (value == 0)
	                ? nFlags & ~(1 << nIndex)
	                : nFlags | (1 << nIndex);

        // Item 2 gets the bit as 0 or 1.
        dm.InitIterator();
        dm.MoveIterator(2);
        dm.AddString((nFlags & (1 << nIndex)) == 0 ? 0 : 1, 2, 0);
        // After the write the cursor is on item 3; one step reaches the flag word at item 4.
        dm.MoveIterator(1);
        dm.AddString(nFlags, 2, 0);
        dm.MoveIterator(2);

	    string sDebugString = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nFlags, value);
        return true;
        }
    #endregion
    #region PostEditSpetialFunktions
        /// <summary>
        /// Passes bit 5 of a flag word on to its own item and, for user levels 1 and 3, ORs 1 into
        /// the flag word.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
        CDataManager dm = new CDataManager(a_data);

        dm.InitIterator();

  	    int nFlags = dm.ExtractInt();
	    int nRawData =  dm.ExtractInt();
		
        int nLevel = a_applicationInfo.getDatabase().userLevel;

	    // Keeps bit 5 at its own value: 32 when set, else 0.
	    int bit_5 = (nFlags & 32) == 0 ? 0 : 32;  /* SO_EXT_KURZ_ZEIT_ADAPT*/
	    int bit_15 = 0;
        // Only user levels 1 and 3 give 1; every other level gives 0.
        switch (nLevel)
	    {
	    case 1:
        case 3:
		    bit_15 = 1;
		    break;
	    default:
		    bit_15 = 0;
		    break;
	    }

	    // Stored globally so other handlers can read the result.
	    CGlobals.g_intExtKurzAdap_200 = bit_15;

	    // With 1 stored, bit 0 of the flag word is set. Example: level 3 and flags 0x20 give 0x21.
	    if (CGlobals.g_intExtKurzAdap_200 != 0)
	    {
		    nFlags |= CGlobals.g_intExtKurzAdap_200;
	    }

	    // After two extractions the cursor is on item 2, which receives the bit-5 value.
	    dm.AddString(bit_5, 2, 0);
        dm.InitIterator();
	    // The changed flag word replaces item 0.
	    dm.AddString(nFlags, 2, 0);

        return true;
        }
    #endregion


    #region Funktion PostWriteTarifUmSchaltung
        /// <summary>
        /// Keeps the tariff switch value globally and folds 129 and 130 into 128, and 1 and 2 into
        /// 0, in the tree.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
	    CDataManager dm = new CDataManager(a_data);

	    dm.InitIterator();

	    int nDay = dm.ExtractInt();

	    CGlobals.g_intTarifUmSchaltung_200 = nDay; // Wird im Programm gebraucht

	    // Example: 130 is stored as 128; values such as 5 or 128 stay as they are, both in the
	    // global and in the tree.
	    if ( (CGlobals.g_intTarifUmSchaltung_200 == 129)
	         || (CGlobals.g_intTarifUmSchaltung_200 == 130))
	    {
		    CGlobals.g_intTarifUmSchaltung_200 = 128;
		    // The extraction moved past the item, so one step back overwrites it; this call uses
		    // flags 0 and 1, unlike the 2,0 used elsewhere.
		    dm.MoveIterator(-1);		// ins Grundprogramm schreiben
		    dm.AddString(
                CGlobals.g_intTarifUmSchaltung_200,
			    0, 1);
	    }
	    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
	    {
		    CGlobals.g_intTarifUmSchaltung_200 = 0;
		    dm.MoveIterator(-1);		// ins Grundprogramm schreiben
		    dm.AddString(
			    CGlobals.g_intTarifUmSchaltung_200,
			    0, 1);
	    }

        return true;

	}
    #endregion
    #region PostEditExFerienArray_200
        /// <summary>
        /// Only reads the first item; nothing is written back.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditExFerienArray_200( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation )
    {
        CDataManager dm = new CDataManager(a_data);
        dm.InitIterator();

        string test  = dm.ExtractString();

        return true;
    }
    #endregion
    #region PostEditSpecialFunctions2
        /// <summary>
        /// Stores the whole second flag set globally and shows its bit 0 in the next item.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
        CDataManager dm = new CDataManager(a_data);
	    dm.InitIterator();
	    // The global takes the full word, not just bit 0.
	    CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();

	    // Example: 0x07 writes 1 into item 1.
	    dm.AddString((CGlobals.g_intSonderFlags2_200 & 1),
			    2, 0);

        return true;
        }
    #endregion

    #region PostEditLegioStartStop
        /// <summary>
        /// Stores the start and stop values globally and sets the lock when they differ.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLegioStartStop_200( IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation )
    {
	    // Legionellenfunktion Start/Stop
	    CDataManager dm = new CDataManager(a_data);

	    dm.InitIterator();

	    CGlobals.g_intStartZeit_200 = dm.ExtractInt();
        CGlobals.g_intStopZeit_200 = dm.ExtractInt();
	    // Example: start 0 and stop 0 leave the lock off; start 2 and stop 5 turn it on.
	    dm.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);

        return true;
    }
    #endregion
    #region PostEditGrenzWert_200
        /// <summary>
        /// Stores a limit value in one of two globals, chosen by the first item.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
			CDataManager dm= new CDataManager(a_data);
			dm.InitIterator();
			int nPri = dm.ExtractInt();
			double pValue = dm.ExtractFloat();

			// Nonzero picks the flow limit, zero the power limit; the cast truncates, so 12.7
			// becomes 12.
			if (nPri != 0)
				CGlobals.g_intDurchflussGrenzWertHk_200 = (int)pValue;
			else
				CGlobals.g_intLeistungGrenzWertHk_200 = (int)pValue;

			return (IXRIRIO.CoreObjects.CSimpleActionResult)true;
        }

    #endregion
    #region PostReadSchleichMengBegr_150
        /// <summary>
        /// After a read, keeps value, copies and one bit of the flag word in step, like
        /// PostEditSchleichMengBegr but with the early return for the opposite value.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
        CDataManager dm = new CDataManager(a_data);
        int nIndex;
        int nSize;
        int nFlags;
        int nCount;
        int value;
        float version;
        
        dm.InitIterator();
        // Here the version comes from the tree itself, not from the database.
        version         = (float)dm.ExtractFloat();
        
        value           = dm.ExtractInt();
        
        // From 200 on, a nonzero value ends the handler; the edit variant ends on zero instead.
        if(0 != value && version >= 200) 
        {
            return true;
        }
        

        // Same item layout as in PostEditSchleichMengBegr: bit item 2, bit number 3, flag word 4,
        // size 5, count 6.
        dm.MoveIterator(1);
        nIndex          = dm.ExtractInt();
        nFlags          = dm.ExtractInt();
        nSize           = dm.ExtractInt();
        nCount          = dm.ExtractInt();
        
        
        
        // From 200 on the value is replaced by bit nIndex of the flag word.
        if(version >= 200) 
        {
            value = (nFlags & (1 << nIndex)) == 0 ? 0 : 1;
        }

        // Writes the value into the nCount items that follow the count.
        while(0 < nCount--) 
        {
            dm.AddString(
                value,
                2, 0);
        }

        // The bit is made to match the value before the write-back.
        nFlags = (value == 0)
            ? nFlags & ~(1 << nIndex)
            :  nFlags | (1 << nIndex);
            
        dm.InitIterator();
        
        
        
        // Item 2 gets the bit.
        dm.MoveIterator(2);
        dm.AddString(
            (nFlags & (1 << nIndex)) == 0 ? 0 : 1, 2, 0 );

        dm.MoveIterator(1);
        // Flag word and size are written back in their original order at items 4 and 5.
        dm.AddString(nFlags, 2, 0 );
        dm.AddString(nSize, 2, 0 );

        return true;
    }
    #endregion
    #region PostEditWMZ1ReadingMode_210
        /// <summary>
        /// Keeps the low four bits of the reading-mode flags and locks the meter settings unless
        /// the mode allows them.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
			try 
			{
			// für Modus=Zeitfolgezähler, sollen WMZ1 Einstellungen angezeigt werden;
			CDataManager dm= new CDataManager(a_data);			
            CObject5573_3_210 co = new CObject5573_3_210();
		    // The reads after UpdateCommonData rely on it leaving the cursor where
		    // ExtractCommonData stopped.
		    co.ExtractCommonData(ref dm);
            co.setup_co_daten();
		
            // Writes the common block back so later reads start right after it.
            co.UpdateCommonData(ref dm);

			// die Einstellungen für den Meßumformer werden durch Auslesen von 
			// "WMZ1 ReadingMode" entschieden.
		    int index = dm.ExtractInt();
		    // The flag item follows the index item.
		    int nFlags = dm.ExtractInt();

            // Example: 0x31 becomes 0x01.
            nFlags &= 0x0F;

			// One step back overwrites the flag item; flags 0 and 0x4004 are passed to AddString.
			dm.MoveIterator(-1);
		    dm.AddString( nFlags, 0, 0x4004);

		    // The lock stays off only when index is 2, the masked flags are 1 and CO6 F10 is set.
		    dm.EnableLock(
			    index != 2 ||  nFlags != 1 || !co.GetInfo(CGlobals.CO6,CGlobals.F10)
			    );

            return true;
			}
			catch(Exception ex)
			{
				// Any exception is shown and the handler returns false.
				string s = "PostEditWMZ1ReadingMode_190: ";
				s += ex.Message;
                System.Windows.MessageBox.Show(s);
                return false;
			}
		}
	#endregion
	#region PostEditWMZ1TarUmSchaltung_210
            /// <summary>
            /// Combines or normalises the tariff switch value depending on whether the first item
            /// is set.
            /// </summary>
            public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
            {
				try 
				{
				CDataManager dm= new CDataManager(a_data);
			
				// Items: switch flag, reading mode, tariff value.
				dm.InitIterator();

				// Nonzero means the reading mode is merged into the tariff value.
				bool  bBTUE = ( dm.ExtractInt() != 0);
				int nReadingMode =  dm.ExtractInt();
                int nTar =  dm.ExtractInt();

				// Stored globally before any change.
				CGlobals.g_intTarifUmSchaltung_200 = nTar;
				
				// Example: mode 0x80 and tariff 0x02 give 0x82 in the tariff item.
				if (bBTUE)
				{
					// Both casts keep only the low eight bits before ORing.
					nTar = (byte)nReadingMode | (byte)CGlobals.g_intTarifUmSchaltung_200;

					dm.MoveIterator(-1);
					dm.AddString(nTar, 2, 0);
				}
				else
				{
					// Without the switch flag the same folding as in
					// PostWriteWMZ1TarUmSchaltung_200 applies: 129 and 130 become 128.
					if ( (CGlobals.g_intTarifUmSchaltung_200 == 129)
                        || (CGlobals.g_intTarifUmSchaltung_200 == 130))
					{
						CGlobals.g_intTarifUmSchaltung_200 = 128;
						// ins Grundprogramm schreiben
                        dm.MoveIterator(-1);		
                        dm.AddString(
                            CGlobals.g_intTarifUmSchaltung_200,
                            0,
                            1);
					}
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 || CGlobals.g_intTarifUmSchaltung_200 == 2)
					{
						// 1 and 2 become 0; both the global and the tree item are updated.
						CGlobals.g_intTarifUmSchaltung_200 = 0;
						// ins Grundprogramm schreiben
                        dm.MoveIterator(-1);		
                        dm.AddString(
                            CGlobals.g_intTarifUmSchaltung_200,
			                    0, 1);                    
                    }
				}

                return true;

				}
				catch(Exception ex)
			{
				string s = "PostEditWMZ1TarUmSchaltung_190: " + ex.Message;
                System.Windows.MessageBox.Show(s);
                return false;
			}
		}
		#endregion
		#region PostEditFlowRate_210
		/// <summary>
		/// Copies eight limit values from the target groups back into the source groups chosen by
		/// the CO5 and CO6 bits, and updates the power and flow limits.
		/// </summary>
		public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
            bool bVl3h = false;
            bool bVl4h = false;
            bool bHkh  = false;
            bool bhk3h = false;
            bool bhk4h = false;
			bool tt    = false;
			bool ff2   = false;
            int loop;
            double[] ar_wmz1rw = new double[8];
        CDataManager dm = new CDataManager(a_data);
	    CObject5573_3_210 obj = new CObject5573_3_210();
	    obj.m_iUserLevel = obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

	    obj.ExtractCommonData(ref dm);
	    obj.setup_co_daten();

	    // Same bits as in CheckBeforeDownload_190, which moves the values the other way.
	    bVl3h = obj.GetInfo(CGlobals.CO5, 10);
	    bVl4h = obj.GetInfo(CGlobals.CO5, 11);
	    bHkh  = obj.GetInfo(CGlobals.CO5, 13);
	    bhk3h = obj.GetInfo(CGlobals.CO6, 11);
	    bhk4h = obj.GetInfo(CGlobals.CO6, 12);

	    // The tree item is only passed; the remote control decides below.
	    tt = (dm.ExtractInt() != 0);
		
	    IApplicationRemoteControl remoteControl = 
            (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
	    tt 
            = remoteControl.isOnlineMode;
		
	    // ff2 is the second item after the common block.
	    ff2 = (dm.ExtractInt() != 0);

	// Wenn offline gehen wir immer ins WMZ1, wenn online nur bei Editierung
	    tt |= !ff2;
		
	    // Runs when online or when ff2 is 0; offline with ff2 set, nothing changes.
	    if (tt)
	    {
		    // The eight values start 20 items after the ff2 item, the target groups at 20 and 24
		    // in the CheckBeforeDownload_190 layout.
		    dm.MoveIterator(20);
		    for (loop = 0; loop < 8; loop++)
		    {
			    ar_wmz1rw[loop] = (float)dm.ExtractFloat();
		    }

            // Element 1 of the first group and element 1 of the second group give the limits,
            // truncated. Example: 150.9 becomes 150.
            CGlobals.g_intLeistungGrenzWertHk_200 = (int)ar_wmz1rw[1];
            CGlobals.g_intDurchflussGrenzWertHk_200 = (int)ar_wmz1rw[5];

		    // Back by 20 plus the eight read items to offset 0 of the block.
		    dm.MoveIterator(-20 - 8);

		    // First half goes to group 0 when VL3H is set.
		    if (bVl3h)
		    {
			    for (loop = 0; loop < 4; loop++)
				    dm.AddString(ar_wmz1rw[loop], 2, 0);
			    dm.MoveIterator(-4);
		    }

		    // Second half to group 4 when VL4H is set; with HKH also set, the first half then also
		    // goes to group 8.
		    if (bVl4h)
		    {
			    dm.MoveIterator(4);
			    for (loop = 0; loop < 4; loop++)
				    dm.AddString(ar_wmz1rw[loop + 4], 2, 0);
			    dm.MoveIterator(-8);
			    // Nested under bVl4h, mirroring the read side in CheckBeforeDownload_190.
			    if (bHkh)
			    {
				    dm.MoveIterator(8);
				    for (loop = 0; loop < 4; loop++)
					    dm.AddString(ar_wmz1rw[loop], 2, 0);
				    dm.MoveIterator(-12);
			    }
		    }

		    else if (bhk3h)
		    {
			    // Without VL4H, HK3H sends the second half to group 12.
			    dm.MoveIterator(12);
			    for (loop = 0; loop < 4; loop++)
				    dm.AddString(ar_wmz1rw[loop + 4], 2, 0);
			    dm.MoveIterator(-16);
		    }

		return true;
	    }
	    else
		    return true;
        }
		#endregion
    #region PostEditWMZ1ModelCode_210
        /// <summary>
        /// Takes the model code as index when the index is outside 2 to 5, and locks the meter
        /// settings unless index, reading mode and CO6 F10 allow them.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
			try 
			{
			CDataManager dm= new CDataManager(a_data);
			
            CObject5573_3_210 co = new CObject5573_3_210();
		    co.ExtractCommonData(ref dm);
            co.setup_co_daten();

            // Index and model code follow the common block.
            co.UpdateCommonData(ref dm);
		    int index = dm.ExtractInt();
		    int nModlCod =  dm.ExtractInt();

            // Example: index 0 and code 2 write 2 into item 142 and continue with index 2.
            if (index < 2 || index > 5)
            {
                // Item 142 is addressed from the first item, not from the cursor.
                dm.InitIterator();
                dm.MoveIterator(142);
                dm.AddString(nModlCod, 2, 1);
                index = nModlCod;
            }

            // The reading mode is item 145 (143 plus 2).
            dm.InitIterator();
            dm.MoveIterator(143);
            dm.MoveIterator(2);
            // Only reading mode 1 keeps the lock off.
            int wmz1rm = dm.ExtractInt();
            
		    // The lock stays off only for index 2, reading mode 1 and CO6 F10 set.
		    dm.EnableLock(index != 2 ||  
				    wmz1rm != 1 ||
                    !co.GetInfo( CGlobals.CO6, CGlobals.F10)
			    );
        
            return true;
			}
			catch(Exception ex)
			{
				string s = "PostEditWMZ1ModelCode_190: ";
				s += ex.Message;
                System.Windows.MessageBox.Show(s);
                return false;
			}
		}
	#endregion
    #region PostEditM2Param_190
        /// <summary>
        /// Copies nine parameters between the leading group and the mixer-dependent group, in one
        /// direction or the other depending on the online-edit flag.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

	    CObject5573_3_210 pConfM2 = new CObject5573_3_210();
	    pConfM2.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
	
	    pConfM2.ExtractCommonData(ref dm);
	    pConfM2.setup_co_daten();
	
	    bool b3R4E  = pConfM2.GetInfo(CGlobals.CO9, CGlobals.F08);
	    bool bMischer = pConfM2.WWmitMischer();

	    IApplicationRemoteControl remoteControl = 
            (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
	    bool bOnline
            = remoteControl.isOnlineMode;
	    // Only this tree flag picks the direction below.
	    bool bOnlineEdit = (dm.ExtractInt() != 0);

        float [] ar_wmz1rw = new float[9];
    
	    int iOffset = 0;
	    int loop;
	    // Online edit copies from the group at 18 (mixer) or 9 into items 0 to 8, as
	    // CheckBeforeDownload_190 does.
	    if (bOnlineEdit) 
	    {
		    // WWmitMischer decides the offset: 18 with a mixer, 9 without.
		    if (bMischer) 
            {
			    dm.MoveIterator(18);
			    iOffset = 18;
		    } 
            else 
            {
			    dm.MoveIterator(9);
			    iOffset = 9;
		    }

		    // Reads the nine values from the offset group.
		    for (loop = 0; loop < 9; loop++) 
            {
			    ar_wmz1rw[loop] = (float)dm.ExtractFloat();
		    }
		
		    // Back to item 0 for the write.
		    dm.MoveIterator(-iOffset - 9);

		    for (loop = 0; loop < 9; loop++) 
            {
			    dm.AddString(
                    ar_wmz1rw[loop],
                    2,
                    0
                );
		    }
	    } 
        else 
        {
		    // Otherwise the values from items 0 to 8 are copied outward.
		    for (loop = 0; loop < 9; loop++) 
            {
			    ar_wmz1rw[loop] = (float)dm.ExtractFloat();
		    }

		    // With a mixer the cursor, already at 9, moves 9 more to 18; without, it stays at 9.
		    // Example: mixer copies 0..8 to 18..26.
		    if (bMischer) 
            {
			    dm.MoveIterator(9);
		    } 
            else 
            {
			    dm.MoveIterator(0);
		    }

		    // Writes the nine values into the target group.
		    for (loop = 0; loop < 9; loop++) 
            {
			    dm.AddString(
                    ar_wmz1rw[loop],
                    2,
                    0
                    );
		    }
		
	    } // else

        return true;
    }
    #endregion
    #region PostEditAnaBin_200
        /// <summary>
        /// Does nothing and returns true.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            return true;
        }
    #endregion
    #region Funktion EditVorrang
        /// <summary>
        /// Offers only those priority combinations that the interlock mask allows, then writes the
        /// chosen number back into item 0.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Keys are bit masks: 1 for RK1, 2 for RK2, 4 for RK3, 8 for TWW; each text lists the
            // set bits.
            var conversionVorr = new Dictionary<string, string> {
	{"1",  "RK1"},
	{"2",  "RK2"},
	{"3",  "RK1 + RK2"},
	{"4",  "RK3"},
	{"5",  "RK1 + RK3"},
	{"6",  "RK2 + RK3"},
	{"7",  "RK1 + RK2 + RK3"},
	{"8",  "TWW"},
	{"9",  "RK1 + TWW"},
	{"10", "RK2 + TWW"},
	{"11", "RK1 + RK2 + TWW"},
	{"12", "RK3 + TWW"},
	{"13", "RK1 + RK3 + TWW"},
	{"14", "RK2 + RK3 + TWW"},
	{"15", "RK1 + RK2 + RK3 + TWW"}
	};
        
        CDataManager dm = new CDataManager(a_data);

	    dm.InitIterator();

	    string value = dm.ExtractString();

	    int verriegelung = 0;

	    // The image is built from the whole tree with the shared SPP table, which must already be
	    // loaded.
	    Reglerabbild a_rab = new Reglerabbild(1);
	    ReglerAbbildGenerieren(a_data, a_rab, m_dbSPPTabelle);	
	    // Fills verriegelung with the mask of circuits that may be chosen.
	    RENVOTIX_240.RENVOTIXRangeVorrangRegelkreisBestimmen(ref a_rab, ref verriegelung);

	    // nur die unverriegelten Einträge anbieten
        CComboEditDlg vorrDlg = new CComboEditDlg();

	    // i runs from 0 up to the mask; 0 is skipped because (i & mask) must be nonzero.
	    for (int i = 0; i <= verriegelung; i++)
	    {
		    // Keeps only nonzero subsets of the mask. Example: mask 5 offers 1, 4 and 5.
		    if ((i & verriegelung) > 0 && (i & ~verriegelung) == 0)
		    {
			    // The text is the key and the number the value; a mask above 15 makes the lookup
			    // throw, since only 1 to 15 exist.
			    vorrDlg.m_dataMap.Add(conversionVorr[i.ToString()], i.ToString());
		    }
	    }

	    vorrDlg.m_strChoice = String.Format("{0}", value);
	    vorrDlg.m_strText = String.Format("{0}", a_data[0].name);

	    bool? c_cdrt = vorrDlg.ShowDialog();

	    if (c_cdrt == true)
	    {
		    value = String.Format("{0}", vorrDlg.m_strChoice);
	    }

	    // Extracting moved one item, so one step back overwrites item 0.
	    dm.MoveIterator(-1);
	    dm.AddString(value, 2, 0);

        return (IXRIRIO.CoreObjects.CSimpleEditActionResult)true;
    }

    #endregion
    #region Funktion ConvertVorrangToProcessed
        /// <summary>
        /// Turns a stored priority number into its text by scanning the pairs after item 1; without
        /// a match it shows "Rk1".
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
        CDataManager dm = new CDataManager(a_data);
        TConvertInResult cintr = new TConvertInResult();
        // The icon is taken from item 1.
        cintr.iconIndex = a_data[1].iconIndex;
        try
        {
            dm.InitIterator();

            string value = dm.ExtractString();
            string sKey = dm.ExtractString();
            string sItem = value + ", " + sKey;

            // Pairs fill the count minus two; the loop reads as long as two items remain.
            int nCount = dm.GetCount();
            sItem = sItem + nCount.ToString() + ", ";
            // hintereinanderliegenden Abbildungen
	        nCount -= 2;

	        string bItem=String.Empty;
	        string bKey = String.Empty;
	        string um = String.Empty;

            bool bFind = false;
	        // Each pair is text then number; the number is compared with the value.
	        while (nCount >= 2)
	        {
		        bItem = dm.ExtractString();
		        bKey  = dm.ExtractString();
                sItem = sItem + "(" + bItem + ", " + bKey + "), ";

		        um = bKey;
		        if (String.Compare(um, value) == 0)
		        {
			        bFind = true;
			        break;
		        }
		        nCount -= 2;
	        }

            // A match returns the text of that pair.
            if (bFind)
            {
		        cintr.Value = bItem;
            }
            else
            {
                // Unmatched values, including an empty list, show "Rk1".
                cintr.Value = String.Format("{0}", "Rk1");
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
        }

        return cintr;
    }

    /// <summary>
    /// Turns a priority text into its number by scanning the pairs after item 0.
    /// </summary>
    public static String ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        CDataManager dm = new CDataManager(a_data);

        dm.InitIterator();

        string value = dm.ExtractString();

        // The scan counts from the item count minus one in steps of two and stops at the first
        // match.
        int nCount = dm.GetCount();
	    
        nCount--;
        string sKey=String.Empty;
        string sItem=String.Empty;
        string um=String.Empty;

        bool bFind = false;
        // The first string of each pair is compared with the value and the second returned.
        while(nCount != 0) 
        {
            sKey = dm.ExtractString();
            sItem = dm.ExtractString();

            um = sKey;
            if (String.Compare(um, value) == 0)
            {
                bFind = true;
                break;
            }
            nCount -= 2;
        }
        if (bFind)
        {
            value = sItem;
        }
        return value;
    }

    /// <summary>
    /// Writes item 0, read as an integer, into item 1.
    /// </summary>
    public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dm = new CDataManager(a_data);

	    int newValue;
	    
        dm.InitIterator();
        newValue =  dm.ExtractInt();
        // The extraction left the cursor on item 1, so this write lands there.
        dm.AddString(newValue, 2, 0);

        return true;

    }

    /// <summary>
    /// Finds the segment and block number of the edited parameter, then lets the RENVOTIX_240 block
    /// change rework the image and writes it back to the tree.
    /// </summary>
    public static IXRIRIO.CoreObjects.CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
	    int nFBtypeNeu = 0;
	    int nFBsegNeu;
	    int nBlah=0;
	    int nFb=0;
        int nFBpos = 0;
	    // ACHTUNG: NICHT um einen Fb springen lassen.
	    ITreeItem billy = a_data[0];

	    // The edited parameter is removed from the caller's list, so it stays shorter after the
	    // call, even on the early return.
	    a_data.RemoveAt( 0 );
	    IBaseParameter arg_data=(IBaseParameter)billy;
	    // Searches past the item named STARTREGLERABBILD; the list must contain it, or indexing
	    // runs off the end.
	    while (true)
	    {
		    if (a_data[nBlah++].name == "STARTREGLERABBILD") break;
	    }
	    nFb = nBlah; // incl. Listenparameter
	    // Looks for the first non-directory item with the same id; items that are not parameters
	    // throw on the cast and are skipped.
	    for (nFb=nBlah; nFb < a_data.Count; nFb++)
	    {
		    // The type check is a case-insensitive text match on the type name.
		    if (!a_data[nFb].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
		    {
			    try
			    {
	                if (arg_data.id == ((IBaseParameter)a_data[nFb]).id) break;
				}
				catch (Exception)
				{
					// nicht jeder Eintrag ist ein Parameter
				}
		    }
	    }
	    // Alle Parameter
	    if (nFb == a_data.Count) return true;
    	
	    // Die nFbNr ermitteln

	    nFBpos = nFb;
	    // Walks back to the nearest directory table and counts the FBPARAMETERANFANG markers
	    // passed, including the one that opens the edited block.
	    while(true)
	    {
		    nFb--;
		    if (a_data[nFb].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) break;

		    // Example: directory table at 40 and markers at 42, 60 and 100 with the parameter at
		    // 103 give a count of 3.
		    if (0 == string.Compare(a_data[nFb].name, "FBPARAMETERANFANG"))
        	    nFBtypeNeu++;
        		
	    }
	    // The item right after the directory table must carry the segment number as its name;
	    // Convert.ToInt32 throws if it is not a number.
	    nFBsegNeu = Convert.ToInt32(a_data[nFb + 1].name);
	    // A fresh image is filled from the tree before the block change.
	    Reglerabbild rab = new Reglerabbild(1);
	    ReglerAbbildGenerieren(a_data, rab, m_dbSPPTabelle);
	    // Block change on the image for this segment and block count.
	    RENVOTIX_240.QCAFBAendern(ref rab, nFBsegNeu, nFBtypeNeu);
	    ReglerdatenImportieren(a_data, rab, m_dbSPPTabelle);
	    // Tells the next handler to skip its interlock pass, because the image was just written
	    // back.
	    m_bVerriegelungenBerechnen = false;

	    return true;
    }

    /// <summary>
    /// Resets the image to cold start, overlays the tree, applies the plant change and writes the
    /// result back to the tree.
    /// </summary>
    public static IXRIRIO.CoreObjects.CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        Reglerabbild rab = new Reglerabbild(1);
	
        // The cold start comes first, so the image begins from the cold-start state before the
        // tree values are written over it.
        RENVOTIX_240.RENVOTIXReglerKaltstart(ref rab);
        // Tree values are written over the cold-start image.
        ReglerAbbildGenerieren(a_data, rab, m_dbSPPTabelle);
        // The plant change is applied to the combined image.
        RENVOTIX_240.RENVOTIXAnlageAendern(ref rab);
        ReglerdatenImportieren(a_data, rab, m_dbSPPTabelle);
        // The next handler skips its interlock pass.
        m_bVerriegelungenBerechnen = false;

        return true;
    }

    /// <summary>
    /// Finds the segment, block and position of the edited function-block parameter and lets
    /// RENVOTIX_240 apply the single-parameter change.
    /// </summary>
    public static IXRIRIO.CoreObjects.CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
	    int nFBtypeNeu = 0;
	    int nFBsegNeu;
	    int nBlah=0;
	    int nFb=0;
        int nFBpos = 0;
        int nParameterNummerInFB = 0;
	    // ACHTUNG: NICHT um einen Fb springen lassen.
	    ITreeItem billy = a_data[0];

	    // The edited item moves from the front to the end of the list; the list stays changed
	    // after the call.
	    a_data.RemoveAt( 0 );
	    // With the item at the end, the id search below always finds a match, at worst the
	    // appended item itself.
	    a_data.Add(billy);

	    IBaseParameter arg_data=(IBaseParameter)billy;
	    // The list must contain STARTREGLERABBILD; nBlah ends one past it.
	    while (true)
	    {
		    if (a_data[nBlah++].name == "STARTREGLERABBILD") break;
	    }
	    nFb = nBlah; // incl. Listenparameter
	    for (nFb=nBlah; nFb < a_data.Count; nFb++)
	    {
		    if (!a_data[nFb].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
		    {
			    try
			    {
	                if (arg_data.id == ((IBaseParameter)a_data[nFb]).id) break;
				}
				catch (Exception)
				{
					// nicht jeder Eintrag ist ein Parameter
				}
		    }
	    }
        // Position des Parameters innerhalb des FB ermitteln
        nParameterNummerInFB = nFb;
        // Counts the items between the parameter and its FBPARAMETERANFANG marker. Example: marker
        // at 100, parameter at 103 gives 2.
        while (true)
        {
            nParameterNummerInFB--;
            // A parameter list without this marker before it makes the index run below zero.
            if (a_data[nParameterNummerInFB].name == "FBPARAMETERANFANG")
                    break;
            nFBpos++;
        }
    	
	    // Die nFbNr ermitteln

	    nFb = nFb - nFBpos - 2;
	    // Starts two below the block start and moves first, so the own marker is not counted.
	    // Example: markers at 42, 60 and 100 with the parameter at 103 give 2, where FB_Aendern
	    // gives 3.
	    while(true)
	    {
		    nFb--;
		    if (a_data[nFb].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE")) break;

		    if (0 == string.Compare(a_data[nFb].name, "FBPARAMETERANFANG"))
        	    nFBtypeNeu++;
        		
	    }

	    // The segment number comes from the name of the item after the directory table.
	    nFBsegNeu = Convert.ToInt32(a_data[nFb + 1].name);
	    Reglerabbild rab = new Reglerabbild(1);
	    ReglerAbbildGenerieren(a_data, rab, m_dbSPPTabelle);
        // The edited value is put into the image before the block routine sees it.
        EinzelnenParameterWertInReglerabbildKopieren(billy, rab, m_dbSPPTabelle);
	    // The image gets the segment, the block count and the position inside the block.
	    RENVOTIX_240.QCAFBParameterAendern(ref rab, nFBsegNeu, nFBtypeNeu, nFBpos);
	    ReglerdatenImportieren(a_data, rab, m_dbSPPTabelle);
	    m_bVerriegelungenBerechnen = false;
	
        return true;
    }

    /// <summary>
    /// Takes a single edited value into the image, recomputes interlocks, writes the image back and
    /// then pulls limited values into their allowed range.
    /// </summary>
    public static IXRIRIO.CoreObjects.CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        // Der geänderte Parameter steht an erster Stelle; sein neuer Wert wird
        // in das Reglerabbild übernommen und die Verriegelungen neu berechnet.

        ITreeItem theTreeItem = a_data[0];
		// The value is saved before the item leaves the list.
		string val = a_data[0].Value;
        // The edited item is removed so the image is built from the other items only.
        a_data.RemoveAt(0);
        Reglerabbild rab = new Reglerabbild(1);
        // The image is filled from the remaining items.
        ReglerAbbildGenerieren(a_data, rab, m_dbSPPTabelle);
		theTreeItem.Value = val; // Neuer wert aus Dialogeingabe übernehmen
        // Then only this value is copied into the image.
        EinzelnenParameterWertInReglerabbildKopieren(theTreeItem, rab, m_dbSPPTabelle);
        // Interlocks are recomputed with the new value before the write-back.
        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref rab);
        ReglerdatenImportieren(a_data, rab, m_dbSPPTabelle);
        // The next handler skips its interlock pass.
        m_bVerriegelungenBerechnen = false;

        // Falls ein Wert außerhalb des zulässigen Bereichs liegt, wird er hier
        // auf das Minimum bzw. Maximum korrigiert.
        IEnumerable<ITreeItem> ParaListe = a_data.Where(c => c is IBaseParameter && ((c.parameterFlags & (TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit)) != 0) && ((c.parameterFlags & TParameterFlags.FlagDisabled) == 0));
        bool bTurboHack;
    
        // Covers parameters with a lower or upper limit flag that are not disabled.
        foreach(ITreeItem p in ParaListe)
        {
            bTurboHack = false;
            // Example: minimum 5, maximum 90 and a value of 95 give 90; a value of 3 gives 5.
            if (p.doubleValue > p.maxValue)
            {
                p.doubleValue = p.maxValue;
                bTurboHack = true;
            }
            else if (p.doubleValue < p.minValue)
            {
                p.doubleValue = p.minValue;
                bTurboHack = true;
            }
        }

        return true;
    }
    #endregion

    #region Funktion DefaultValue
    /// <summary>
    /// Returns the default value of the parameter in item 0, from a cache that is built once from
    /// the cold-start image.
    /// </summary>
    public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        // The id must come from an IBaseParameter in item 0; the cast throws otherwise.
        int nParamNr = ((IBaseParameter)a_data[0]).id;

        // The cache is built only on the first call; later calls use it, even with a different
        // list.
        if (m_dDefaults == null)
        {
		    m_dDefaults = new Dictionary<int, string>();

            // The SPP table is loaded here when no other handler has done so yet.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            }

            // A fresh cold-start image is the source of the defaults.
            Reglerabbild rab = new Reglerabbild(1);
            RENVOTIX_240.RENVOTIXReglerKaltstart(ref rab);
            // Writes the image values into the items of a_data, which the loop below reads.
            ParameterWerteAuslesen(a_data, rab, m_dbSPPTabelle);

            // Starts at 1, so item 0 itself is not cached.
            for (int loop = 1; loop < a_data.Count; loop++)
            {
                if (a_data[loop] is IBaseParameter)
                {
                    int id = ((IBaseParameter)a_data[loop]).id;
                    string value = a_data[loop].Value;
                    
                    // Fixed values replace what the image gave for the same id.
                    if (m_dFixDefaults.ContainsKey(id))
                    {
                        value = m_dFixDefaults[id];
                    }

                    // Null values are skipped, and for repeated ids the first value wins.
                    if (value != null && !m_dDefaults.ContainsKey(id))
                    {
                        m_dDefaults.Add(id, value);
                    }
                }
            }
        }

        // Missing ids and empty strings both give "0".
        if (m_dDefaults.ContainsKey(nParamNr))
        {
            string _value = m_dDefaults[nParamNr];
            // Example: a cached "" returns "0"; "12" returns "12".
            return _value == "" ? "0" : _value;
        }
        else return "0";
    }
    #endregion
    #region Funktion PreReadDirectoryOnline
        /// <summary>
        /// In online mode it reads a few parameters from the device at most once a minute; in every
        /// mode it then checks the exchange image for a needed version conversion and recomputes
        /// interlocks.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        IApplicationRemoteControl remoteControl = 
            (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        bool bOnlineMode
            = remoteControl.isOnlineMode;

        // The device read only happens online; the image check runs in both modes.
        if (bOnlineMode)
        {
		    // 60 seconds must have passed since the last device read; the time starts at MinValue,
		    // so the first call always reads.
		    if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
		    {	// eine Minute vergangen seit letztem Pre-Read
			    IEasyCommunicationAdapter comAdapter
				    = (IEasyCommunicationAdapter)
				    a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
			    IClientDeviceCommunication devCom= comAdapter.getClientDeviceCommunication();
                List<CReadWriteParameter> lSppList = new List<CReadWriteParameter>();
                List<ITreeItem> lDuplikatTreeItemList = new List<ITreeItem>();
                // Maps each communication item to the first tree item using it; later items with
                // the same one go to the duplicate list.
                Dictionary<string, ITreeItem> dGeleseneReadIds = new Dictionary<string, ITreeItem>();
                // Only parameters with a communication item take part.
                foreach(ITreeItem treeItem in a_data)       // Sammle alle gültigen Parameter zusammen
                {
                    if((treeItem is IBaseParameter) && (treeItem.communicationItem != null))
                    {
                        ITreeItem dummy;
                        // A repeated communication item is noted as a duplicate and not requested
                        // twice.
                        if (!dGeleseneReadIds.TryGetValue(treeItem.communicationItem, out dummy))
                        {
                            dGeleseneReadIds.Add(treeItem.communicationItem, treeItem);
                        }            // Wenn schon gelesen
                        else
                        {
                            // Only duplicates seen before the loop stops get their values copied
                            // later.
                            lDuplikatTreeItemList.Add(treeItem);
                            continue;
                        }
                        CReadWriteParameter lTemp = new CReadWriteParameter
                                                        {
                                                            id = treeItem.communicationItem,
                                                            data = "0"
                                                        };
                        try
                        {
                            lSppList.Add(lTemp);        // Parameter Register Adresse
                        }
                        catch (Exception) { }
                        // Stops after the third request, so at most three parameters are read.
                        if (lSppList.Count > 2)
                        {
                            break;
                        }
                    }
                }
                // All calls below use the same group name.
                const string GroupName = "PreReadOnlineGroup";
                try
                {
                    bool bDoIt = false;
                    // Starts the asynchronous read of the group.
                    devCom.readGroupAsync(GroupName, lSppList);     // asynchrones Lesen starten

                    // Read-Status abfragen..
                    byte byPercentage = 0;
                    RWParameterErrorEnum error 
                        = RWParameterErrorEnum.OK;
                    // Polls every 100 ms until the percentage reaches 100, without checking the
                    // error value.
                    while (byPercentage < 100)
                    {
                        devCom.getAsyncGroupState(GroupName, out error, out byPercentage);
                        System.Threading.Thread.Sleep(100);
                        bDoIt = true;
                    }
                    if (bDoIt)
                    {
                        // The group is cleared after the poll and before its results are copied.
                        devCom.clearGroup(GroupName);
                        // Results are copied into the first item for each communication item.
                        foreach (CReadWriteParameter param in lSppList)
                        {
                            ITreeItem dummy;
                            if (dGeleseneReadIds.TryGetValue(param.id, out dummy))
                            {
                                // The value read goes into the first item with this communication
                                // item.
                                dummy.Value = param.data;
                                // Doubletten eintragen
                                IEnumerable<ITreeItem> ersetzeNochWerte
                                    = lDuplikatTreeItemList.Where(item =>
                                        item.communicationItem == dummy.communicationItem);
                                // Duplicates get the same value and are converted with
                                // getProcessed.
                                foreach(ITreeItem treeitem in ersetzeNochWerte)
                                {
                                    treeitem.Value = dummy.Value;
                                    ((IBaseParameter)treeitem).getProcessed();
                                }
                            }
                        }
                    }
                }
                catch (Exception)     // hier: falls mit CReadWriteParameter ein Fehler gemeldet wurde!
                {
                }
                // The adapter is disposed after every pre-read.
                comAdapter.Dispose();
                // The time is stored even when the read failed.
                m_dtLetztesAuslesen = DateTime.Now;
		    }
        }
        // From here on the steps run in every mode, online or offline.
        Reglerabbild rab = new Reglerabbild(1);
        // Reads the exchange file; anSpeicherabbild is null unless the status is AllesOK.
        SpeicherabbildRegler sab = DatenabbildVonDateiAuslesen();
        rab.aDatentraegerabbild = sab.anSpeicherabbild;

        if (sab.enStatus == StatusAbbildAuslesen.AllesOK)
        {
            // rab2 gets the same array reference as rab before the conversion is applied.
            Reglerabbild rab2 = new Reglerabbild(1);
            // The comparison below works only if RENVOTIXVersionskonvertierung places its result
            // in rab2.
            rab2.aDatentraegerabbild = rab.aDatentraegerabbild;
            RENVOTIX_240.RENVOTIXVersionskonvertierung(ref rab2);
            // Differences outside the excluded positions mean a conversion took place.
            if(!AbbilderVergleichen(rab.aDatentraegerabbild, rab2.aDatentraegerabbild))
            {
                // The prompt is shown only once per session.
                if (!m_bConversionOnlineEntscheidung)
                {
                    // Parameter 2 holds the module version times 100.
                    ITreeItem tDeviceVersion = a_data[0].database.currentParameterTable.parameters[2];
                    string tModulVersionString = tDeviceVersion.defaultValue;
                    // Example: "241" becomes "2.41"; en-US keeps the dot.
                    tModulVersionString = String.Format(new CultureInfo("en-US"), "{0:F2}", Int32.Parse(tModulVersionString) / 100.0);
                    string tHeaderString = "";
                    string tMasseageString = "";
                    string tOkButtonString = "";
                    string tCancelButonString = "";

                    CWPFLanguageResourceManager lrm =
                            new CWPFLanguageResourceManager("TrovisView4Language.xml");
                    tHeaderString = lrm.getString("strVersionConversionCompatible");
                    tMasseageString = lrm.getString("strVersionConversionCompatibleDesc");
                    tOkButtonString = lrm.getString("strVersionConvertButton");
                    tCancelButonString = lrm.getString("strCancelButton");

                    // Bytes 1578 and 1579 of the image give the device version times 100, read in
                    // machine byte order.
                    string tDeviceVersionVal = String.Format(new CultureInfo("en-US"), "{0:F2}", (BitConverter.ToUInt16(rab.aDatentraegerabbild, 1578) / 100.0));

		            // When CMain.SameDecade is false for the two versions, the user decides; the
		            // first button converts.
		            if (!CMain.SameDecade(BitConverter.ToUInt16(rab.aDatentraegerabbild, 1578), Int32.Parse(tDeviceVersion.defaultValue)))
                    {
			              if (IXRIRIO.CommonWPFControls.CMessageBox.Show(tHeaderString, tMasseageString.Replace("$DEVICEVERSION$", tDeviceVersionVal).Replace("$MODULVERSION$", tModulVersionString),
			                  a_applicationInfo.applicationTitle, new [] { tOkButtonString, tCancelButonString }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
		                  {
				              m_bConversionOnline = false;
                          }
                          else 
                          {
                              m_bConversionOnline = true;
                          }
                    }
                    else
                    {
                        // Otherwise the conversion is taken whenever the two versions are not
                        // exactly equal.
                        m_bConversionOnline = !(BitConverter.ToUInt16(rab.aDatentraegerabbild, 1578)==Int32.Parse(tDeviceVersion.defaultValue));
                    }

                    // The decision is stored and reused on later calls.
                    m_bConversionOnlineEntscheidung = true;
                 }
                // If converting, the converted image gets interlocks and is written into the tree.
                if(m_bConversionOnline)
                {
                    rab.aDatentraegerabbild = rab2.aDatentraegerabbild;
                    RENVOTIX_240.RENVOTIXGetVerriegelungen(ref rab);
                    ReglerdatenImportieren(a_data, rab, m_dbSPPTabelle);
                }
            }
        }
        else // Abbild konnte nicht ausgelesen werden
        {
            // No image could be read, so a fresh image is used for the steps below.
            rab = new Reglerabbild(1);
            CWPFLanguageResourceManager lrm =
                        new CWPFLanguageResourceManager("TrovisView4Language.xml");
            String tHeaderString = "";
            String tOkButtonString = lrm.getString("strVersionConvertButton");
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref tHeaderString);
		        
            IXRIRIO.CommonWPFControls.CMessageBox.Show(tHeaderString, tOkButtonString, MessageBoxButtons.OK);
         
            // No conversion without an image.
            m_bConversionOnline = false;
        
        }
    
        // The tree is written over whatever rab holds now, and interlocks are recomputed and
        // written back.
        ReglerAbbildGenerieren(a_data, rab, m_dbSPPTabelle);
        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref rab);
        ReglerdatenImportieren(a_data, rab, m_dbSPPTabelle);
        
        // Parameters with a range error are reset to their defaults.
        SanityCheckGeraetAusgelesen(a_data);
        return true;
    }
    #endregion
    #region Funktion OnlineKorrekturDoppelteEintraege
        /// <summary>
        /// In online mode, resets item 0 to its default unless it is disabled.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        IApplicationRemoteControl remoteControl = 
            (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        bool bOnlineMode
            = remoteControl.isOnlineMode;

        if (bOnlineMode)
        {
            // Disabled items keep their value.
            if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
            {
                a_data[0].Value = a_data[0].defaultValue;
            }
        }
        return true;
    }
    #endregion

    #region Funktion EditLogValue_200
        /// <summary>
        /// Shows a selection dialog for an alarm code and writes the choice into item 0; in online
        /// mode it returns without a dialog.
        /// </summary>
        public static  IXRIRIO.CoreObjects.CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        // Parameter-IDs über 2360 sind Log-Parameter, darunter Bit-Parameter (Coils)
        bool bLogParam = ((a_data[0] as IBaseParameter).id > 2360);
 
        // Items: value, version, online flag, offline version, name, then pairs of key and text.
        CDataManager dm = new CDataManager(a_data);
		CLogParamDlg logValueDlg = new CLogParamDlg();
		logValueDlg.m_bCoil = bLogParam;

		dm.InitIterator();

		string value = dm.ExtractString();
		string version = dm.ExtractString();

        // The flag item is read only to move past it; the remote control decides.
        bool bOnlineMode = (dm.ExtractInt() != 0);
		IApplicationRemoteControl remoteControl = 
            (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
		bOnlineMode
            = remoteControl.isOnlineMode;
		
		int offlineVersion =  dm.ExtractInt();

        string buildName = dm.ExtractString();

        // No dialog in online mode.
        if (bOnlineMode)
        {
		    return true;
        }

		// The pairs fill the count minus the five header items; the loop ends only at zero, so
		// this number must be even.
		int nCount = dm.GetCount();
		    nCount -= 5;
        string sKey;
        string sItem;
		    bool bFind = false;
		    // A repeated key is removed first, so the last text for a key wins.
		    while (nCount != 0)
		    {
			    sKey = dm.ExtractString();
			    sItem = dm.ExtractString();
			    try
			    {
                       // doppelte Schlüssel werden ersetzt
                       if (logValueDlg.m_dataMap.ContainsKey(sKey)) logValueDlg.m_dataMap.Remove(sKey);
				       logValueDlg.m_dataMap.Add( sKey, sItem);
                       if ( String.Compare( sItem, value) == 0)
				       {
					       bFind = true;
				       }
			    }
			    catch (ArgumentException )
			    {
                
			    }
			    nCount -= 2;
		    }
            // Without a matching text, the value is treated as a number.
            if (!bFind)
            {
                int LogCbusIdInt = Convert.ToInt32(value);
                // Codes 1 to 9999 of non-log parameters get 40000 added. Example: 123 becomes
                // 40123; log parameters stay 123.
                if (LogCbusIdInt > 0 && LogCbusIdInt < 10000 && !bLogParam)
                {
                    LogCbusIdInt += 40000;
                    value = String.Format("{0}", LogCbusIdInt);
                }
            }
            logValueDlg.m_strChoice = String.Format("{0}", value);
		    logValueDlg.m_strText =   String.Format("{0}", buildName);
            bool? result = logValueDlg.ShowDialog();
            if (result == true)
            {
                value = String.Format("{0}", logValueDlg.m_strChoice);
		    }
            // The value goes back into item 0 even when the dialog was cancelled.
            dm.InitIterator();
            dm.AddString(value, 2, 0);
		
		    return true;
    }	
	#endregion	
    #region Funktion ConvertLogValue_200ToProcessed
        /// <summary>
        /// Turns an alarm code into its text, or into the code with 40000 added when no pair
        /// matches.
        /// </summary>
        public static IXRIRIO.CoreObjects.TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        // Here the id is taken from item 1, not item 0.
        bool bLogParam = ((a_data[1] as IBaseParameter).id > 2360);
        CDataManager dm = new CDataManager(a_data);
        TConvertInResult t1nret;
        t1nret = new TConvertInResult();
        // The icon also comes from item 1.
        t1nret.iconIndex = a_data[1].iconIndex;
        try
        {
            dm.InitIterator();

            string value = dm.ExtractString();

            IXRIRIO.CoreObjects.ITreeItem o = dm.GetItem();
        
            string sTemp = value + ", ";
            // Pairs are read from item 1 while at least two of the counted items remain.
            int nCount = dm.GetCount();
            sTemp = sTemp + nCount.ToString() + ", ";
        // hintereinanderliegenden Abbildungen
	        nCount -= 2;

	        string bKey=String.Empty;
	        string bItem=String.Empty;
	        string sTemp1 = String.Empty;

            bool bFind = false;
	        while (nCount >= 2)
	        {
		        bKey = dm.ExtractString();
		        bItem  = dm.ExtractString();
                sTemp = sTemp + "(" + bKey + ", " + bItem + "), ";
		        sTemp1 = bItem;
		        if (String.Compare(sTemp1,value) == 0)
		        {
			        bFind = true;
			        break;
		        }
		        nCount -= 2;
	        }
	        // A match on the text returns the key of the pair.
	        if (bFind)
	        {
                t1nret.Value = bKey;
   	        }//if (bFind)
	        else
	        {
                // Non-numbers throw; the catch shows a message and Value stays unset.
                int LogCbusIdInt = Convert.ToInt32(value);
                if (LogCbusIdInt > 0 && LogCbusIdInt < 10000 && !bLogParam)
                {
                    LogCbusIdInt += 40000;
                    t1nret.Value = String.Format("{0}", LogCbusIdInt);
                }
                else
                {
                    t1nret.Value = String.Format("{0}", LogCbusIdInt);
                }
            }
        }
        catch (Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message + " " + ex.StackTrace);
        }
        return t1nret;
    }	
    #endregion
	#region Funktion ConvertLogValue_200ToRaw
            /// <summary>
            /// Turns a shown code back into its stored form by matching the first string of each
            /// pair.
            /// </summary>
            public static String ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        CDataManager dm = new CDataManager(a_data);

        dm.InitIterator();

        string value = dm.ExtractString();
        
        int nCount = dm.GetCount();
	    
        // Counts from the item count minus one in steps of two; the loop ends only at zero or on a
        // match.
        nCount--;
        string sKey=String.Empty;
        string sItem=String.Empty;
        string sTemp1=String.Empty;

        bool bFind = false;
        while(nCount != 0) 
        {
            sKey = dm.ExtractString();
            sItem = dm.ExtractString();

            sTemp1 = sKey;
            if (String.Compare(sTemp1, value) == 0)
            {
                bFind = true;
                break;
            }
            nCount -= 2;
        }
        // Without a match the value is returned unchanged.
        if (bFind)
        {
            value = sItem;
        }
        return value;
    }	
	#endregion
    #region Funktion PostEditLogValue_200
            /// <summary>
            /// Sorts the ten alarm codes ascending, writes them back and adds a hex string of all
            /// codes with swapped bytes.
            /// </summary>
            public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
	// Model 200 speichert 10 alarm_ctrl Parameter in einem Eintrag.
	// Die Werte werden sortiert zurückgeschrieben und zusätzlich
	// als Hex-String (byte-vertauscht) übertragen.
	    CDataManager dm = new CDataManager(a_data);
        int loop, ix_swapped;
        // Values above 65535 are truncated by the cast.
        ushort [] alarm_ctrl = new ushort[10];
		dm.InitIterator();
		for( loop = 0; loop < alarm_ctrl.Length; loop++ )
		{
			alarm_ctrl[loop] = (ushort)dm.ExtractInt();
		}

		// Zeros come first after sorting.
		Array.Sort(alarm_ctrl);
		// Back ten items to the first code.
		dm.MoveIterator(-10);

	// den String hex-konform generieren, und zum HMI übertragen
        string tDebugString = String.Empty;
        string tDebugStringAccumulator = String.Empty;

        for(loop = 0; loop < alarm_ctrl.Length; loop++)
		{
            ix_swapped = alarm_ctrl[loop];
            // Swaps the two bytes. Example: 0x1234 becomes 0x3412.
            ix_swapped = ((ix_swapped & 0xFF) << 8) | ((ix_swapped & 0xFF00) >> 8);
			// The tree gets the unswapped sorted value.
			dm.AddString((int)alarm_ctrl[loop],
				2,
                0
                );
            tDebugString = String.Format("{0:X4}", ix_swapped);
            tDebugStringAccumulator += tDebugString;
		
		}
        // The 40-character hex string goes into the item after the ten codes.
        dm.AddString(tDebugStringAccumulator, 2, 0 );

        return true;
    }	
	#endregion
    #region Funktion PostEditLogArray_200
            /// <summary>
            /// Splits the hex string of alarm codes into 16-bit values, low byte first, and writes
            /// them after item 0.
            /// </summary>
            public static IXRIRIO.CoreObjects.CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
	// Model 200 speichert 10 alarm_ctrl Parameter in einem Eintrag.
	// Die Daten kommen als Hex-String hier an, und werden auseinander
	// dividiert und zum CDataManager übertragen.
	    int loop;
	    // Room for ten codes of two bytes; more than 40 hex characters would run past the array.
	    byte [] date = new byte[10 * 2];
	    char [] ch = new char[ 3 ];
		CDataManager dm = new CDataManager(a_data);
        dm.InitIterator();
	    // Werte von HMI holen (Als hex-String), und auf 2 Byte format stopfen
	    string buf = dm.ExtractString();
        int MAXCODES = date.Length;
	    // Bytes not covered by the string are 255.
	    Utility.FillArray1<byte>(date, 255);
        // A string of odd length loses its last character.
        int len = (buf.Length / 2);

        // Each two characters give one byte. Example: "3412" gives 0x34, 0x12.
        for (loop = 0; loop < len; loop++)
        {
		    string cByte = buf.Substring(loop * 2, 2);
		    date[loop] = Convert.ToByte(cByte, 16);
        }
        // Only complete pairs are written; an odd last byte is dropped.
        for (loop = 0; loop < len / 2; loop++ )
        {
            // Low byte first, which undoes the swap in PostEditLogValue_200. Example: 0x34, 0x12
            // gives 0x1234.
            dm.AddString((int)Convert.ToUInt16((date[loop * 2] | (date[loop * 2 + 1] << 8))),
                2,
                0 );
        }
	
	    // The string itself is written back into item 0 with flags 0 and 1.
	    dm.InitIterator();
	    dm.AddString(buf, 0,
            1
		    );

        return true;
    	
    }	
	#endregion
    #region Funktion PostReadID
            /// <summary>
            /// Checks the device id read against the one expected for the active protocol and, on a
            /// mismatch, lets the user continue or cancel.
            /// </summary>
            public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        // Prüft die ausgelesene Geräte-ID gegen die erwartete ID
        // (5578 über CANopen, 5579 über Speichermodul).

            string p, p_twofiftynine;
            p = p_twofiftynine = string.Empty;
            int card_id;
            int real_card_id;
	    CDataManager dm = new CDataManager(a_data);

	    dm.InitIterator();

	    // The id is item 0, the response text item 1.
	    card_id = dm.ExtractInt();
            string cResponseText = dm.ExtractString();
	    // Ids below 200 are read as hex digits and taken as a decimal number plus 5500.
	    if (card_id < 200)
	    {
                string p_b = card_id.ToString("X");
                // Example: 0x78 (120) gives "78", so 5578; a digit A to F makes int.Parse throw.
                card_id = int.Parse(p_b) + 5500;

	    }
            IOperatingMode eMode  = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action action = eMode.getAction();
            // Bit 2048 of the action code marks an offline read.
            bool offlineRead = ((int)action & 2048) != 0;

            IApplicationRemoteControl remoteControl =
                (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool onlineRead
                = remoteControl.isOnlineMode;

            int iDataPort = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
			var db_protocolm_main_table = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iDataPort];
			// Any protocol name other than "Speichermodul" counts as the direct protocol.
			bool isProtoCanopen = (db_protocolm_main_table.protocolName != "Speichermodul");
            // Direct protocol expects 5578, the other one 5579.
            if (isProtoCanopen) real_card_id = 5578; else real_card_id = 5579;


            // A matching id is accepted without asking.
            if (real_card_id == card_id)
                return true;
            else if (offlineRead && (isProtoCanopen) && !onlineRead)
            {
                try
                {
                    IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager lrm = new IXRIRIO.CommonWPFControls.CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    lrm.setLanguage(a_applicationInfo.language);

                    // Bestätigung durch den Anwender
                    IXRIRIO.CommonWPFControls.MessageBoxResultEx resultNew = IXRIRIO.CommonWPFControls.CMessageBox.Show(lrm.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                        lrm.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"), a_applicationInfo.applicationTitle,
                        new [] { lrm.getString("strContinueButton"), lrm.getString("strCancelButton") }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2, null);

                    // Only the first button continues; the other or an exception gives false.
                    int nAuswahl = (resultNew == MessageBoxResultEx.Button1) ? 0 : 1;

                    bool isAccepted = nAuswahl == 0;

                    if (isAccepted)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }        
                }
                catch (Exception)
                {
                    return false;
                }

            }
            else
            {
                // The formatted message gets the response text, the id read and the id expected.
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref p);

                p_twofiftynine = String.Format(p, cResponseText,
                    card_id, real_card_id);

                // The Yes/No answer is not used; the handler returns false either way.
                IXRIRIO.StandardTrovisCommonTools3.CMessageBox.@get(a_applicationInfo).Show(p_twofiftynine,
                    "",
                    a_applicationInfo.applicationTitle,
                    ProviderMessageBoxButtons.YesNo,
                    ProviderMessageBoxIcon.Asterisk,
                    ProviderMessageBoxDefaultButton.Button2);

                // The read is rejected.
                return false;
            }
    }	
    #endregion
    #region Funktion Vorladen
        /// <summary>
        /// For value type 216, keeps only the text after ".." in the first item.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
			int v_typ;
            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            v_typ = dm.ExtractInt();

            string value = dm.ExtractString();
            // Other types are left as they are.
            if (v_typ == 216) // Das ist leider das vdi_sa_2167 
            {
                // Example: "20..90" becomes "90".
                int nIndex = value.IndexOf("..");
                if (nIndex != -1)
                {
                    string temp = value.Substring(nIndex + 2);
                    dm.InitIterator();
                    // Written back to item 0 with flags 0 and 0x4005.
                    dm.AddString(temp, 0, 0x4005);
                }
            }
            return true;
        }
    #endregion

        #region Hilfsroutinen Online-/Datenabbild/HMI-Abgleich/SPP-Verarbeitung
        /// <summary>
        /// Loads the SPP table from the XML file one folder above the given path and rebuilds both
        /// maps.
        /// </summary>
        private static void SPPDictionaryErzeugen(string sPath)
        {
            // The database file is one level above the module folder.
            string sPath2 = sPath + "/../";

            // DTDs are ignored and no resolver is set, so external references are not loaded.
            XmlReaderSettings settings = new XmlReaderSettings
                                             {
                                                 DtdProcessing = DtdProcessing.Ignore,
                                                 XmlResolver = null
                                             };
            XPathDocument doc;
            using (XmlReader reader = XmlReader.Create(sPath2 + m_strDataBase, settings))
            {
                doc = new XPathDocument(reader);
            }
            XPathNavigator nav = doc.CreateNavigator();

            // Fixed path; nodes under any other root are not read.
            const string nodeSelection = @"/_KTSPP5579/SSP_SPP_5573_3_240";
            XPathNodeIterator nodeIterator = nav.Select(nodeSelection);

            // Both maps are replaced on every call, not merged.
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            // Each node gives one entry.
            while (nodeIterator.MoveNext() && nodeIterator.Current != null)
            {
                DB_ENTRY myEntry = new DB_ENTRY();
                XPathNodeIterator childIterator = nodeIterator.Current.SelectChildren(XPathNodeType.Element);

                // Known child names fill the fields; others are ignored.
                while (childIterator.MoveNext() && childIterator.Current != null)
                {
                    if ( String.Compare(childIterator.Current.Name, "Position") == 0 )
                    {
                        myEntry.nPos = Convert.ToInt32(childIterator.Current.Value);
                    }
                    else if (String.Compare(childIterator.Current.Name, "Typ_SPP") == 0)
                    {
                        myEntry.strType = childIterator.Current.Value;
                    }
                    else if (String.Compare(childIterator.Current.Name, "Online-Read") == 0)
                    {
                        myEntry.bOnlineRead = Convert.ToBoolean(childIterator.Current.Value);
                    }
                    else if (String.Compare(childIterator.Current.Name, "Offline-Read") == 0)
                    {
                        myEntry.bOfflineRead = Convert.ToBoolean(childIterator.Current.Value);
                    }
                    else if (String.Compare(childIterator.Current.Name, "Online-Write") == 0)
                    {
                        myEntry.bOnlineWrite = Convert.ToBoolean(childIterator.Current.Value);
                    }
                    else if (String.Compare(childIterator.Current.Name, "Offline-Write") == 0)
                    {
                        myEntry.bOfflineWrite = Convert.ToBoolean(childIterator.Current.Value);
                    }
                    else if (String.Compare(childIterator.Current.Name, "Online-Reset") == 0)
                    {
                        myEntry.bOnlineReset = Convert.ToBoolean(childIterator.Current.Value);
                    }
                    else if (String.Compare(childIterator.Current.Name, "SPP_ID") == 0) 
                    {
                        myEntry.strSPP_ID = childIterator.Current.Value;
                    }
                    else if (String.Compare(childIterator.Current.Name, "ID") == 0)
                    {
                        myEntry.strID = childIterator.Current.Value;
                    }
                }
                // "Typ:Sub" splits into type and subtype. Example: "INT:BIT" gives "INT" and
                // "BIT"; without a colon the subtype is "".
                int nIndex = myEntry.strType.IndexOf(':');
                if (-1 == nIndex)
                {
                    myEntry.strSubType = "";
                }
                else
                {
                    myEntry.strSubType = myEntry.strType.Substring(nIndex+1);
                    myEntry.strType = myEntry.strType.Substring(0, nIndex);
                }
                // A repeated SPP_ID makes Add throw.
                m_dbSPPTabelle.Add( Convert.ToInt32(myEntry.strSPP_ID), myEntry);
                // Several ids at one position share a list.
                if (m_dbEEAdrSPPIds.ContainsKey(myEntry.nPos))
                {
                    m_dbEEAdrSPPIds[myEntry.nPos].Add(int.Parse(myEntry.strSPP_ID));
                }
                else
                {
                    List<int> NeueSPPListe = new List<int>();
                    NeueSPPListe.Add(int.Parse(myEntry.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(myEntry.nPos, NeueSPPListe);
                }
            }
        }

        /// <summary>
        /// Reloads the language file when the database language changes; the sender must be
        /// IBaseDatabase.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(), db.language);
        }
          
        #endregion

        #region Online Handling

        /// <summary>
        /// Builds the full image with interlocks, writes it to the tree and stores it, compressed
        /// with a version header, in parameter 9999.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            Reglerabbild oReglerAbbild = new Reglerabbild(1);

            // The image is built from the tree.
            ReglerAbbildGenerieren(a_data, oReglerAbbild, m_dbSPPTabelle);
        
            // Interlocks are computed on it.
            RENVOTIX_240.RENVOTIXGetVerriegelungen(ref oReglerAbbild);

            // The result goes back into the tree before it is compressed.
            ReglerdatenImportieren(a_data, oReglerAbbild, m_dbSPPTabelle);
        
            // The header gets type 5578, the firmware version from parameter 2 and the serial
            // number from parameter 3.
            AppDatenaustausch.CompleteAbbildHeader oVersionsdaten = new AppDatenaustausch.CompleteAbbildHeader();
            oVersionsdaten.type = 5578;
            // The cast keeps the low 16 bits.
            oVersionsdaten.fwVersion = (ushort)((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
            oVersionsdaten.hwVersion = 0;
            // Only the low part of the serial number is set; the high part is 0.
            oVersionsdaten.serialLo  = (ushort)((ITreeItem)a_data[0].database.currentParameterTable.parameters[3]).intValue;
            oVersionsdaten.serialHi  = 0;
        
            ((ITreeItem)a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(oReglerAbbild.aDatentraegerabbild, oVersionsdaten);
        }

        /// <summary>
        /// Brings the tree in line with the device, file or image after an action, choosing the
        /// steps by the action code, and always ends by regenerating parameter 9999.
        /// </summary>
        public static IXRIRIO.CoreObjects.CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The modified state before the call is kept so the end can undo a change caused only
            // by this refresh.
            bool bOldTouchedStatus = ((IApplicationRemoteControl)
                a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();
        
            // The folder for loaded binaries is created if needed.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action action;
            bool bInternalReading = false;
            // The SPP table is loaded once if no other handler has done so.
            if (m_dbSPPTabelle == null) SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            
            try
            {
                IOperatingMode om
                    = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int userLevel = om.getUserLevel();
                action = om.getAction();

                IApplicationRemoteControl remoteControl =
                    (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
                bool bOnlineMode
                    = remoteControl.isOnlineMode;

                int idex = 0;
                // The list must contain ONLINEINDIKATOR, or the index runs past the end.
                while (a_data[idex].name != "ONLINEINDIKATOR")
                    idex++;
                // 1 in online mode, 0 otherwise.
                if (bOnlineMode)
                {
                    if (a_data[idex].intValue == 0)
                    {
                    }
                    a_data[idex].intValue = 1;
                }
                else
                {
                    a_data[idex].intValue = 0;
                }

                // A new database clears the conversions and saves a cold-start image.
                if (action == TTV4Action.TV4_ACTION_NEW ) // Reset
                {
                    // KonvertierungenDurchfuehrenOnlineModus needs this map again before it runs.
                    m_dKonvertierungen = null;
                    Reglerabbild ReglerKaltstart = new Reglerabbild(1);
                    RENVOTIX_240.RENVOTIXReglerKaltstart(ref ReglerKaltstart);
                    // The cold-start image is saved for later exchange.
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(ReglerKaltstart.aDatentraegerabbild);
                }
                // On start the event handlers are added, and offline the tree gets cold-start
                // values.
                if (action == TTV4Action.Start) // Datenbank öffnen Offline
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += LoadFile.StartLoadFileEvent;
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += CMain.OnReadParams;
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += CMain.OnWriteParams;
                    // Only offline; online values come from the device.
                    if (!bOnlineMode)
                    {
                        bInternalReading = true;
                        Reglerabbild ReglerKaltstart = new Reglerabbild(1);
                        RENVOTIX_240.RENVOTIXReglerKaltstart(ref ReglerKaltstart);
                        // The cold-start values go directly into the tree.
                        ReglerdatenImportieren(a_data, ReglerKaltstart, m_dbSPPTabelle);
                    }
                }
                else if ((action == TTV4Action.Read ||
                         action == TTV4Action.All) &&
                        CMain.m_readWholeDeviceCommand)
                {    
                    // A whole-device read is handled once, then the command flag is cleared.
                    CMain.m_readWholeDeviceCommand = false;
                    Reglerabbild ReglerKaltstart = new Reglerabbild(1);
                    // The image must be less than 70 seconds old to be used.
                    SpeicherabbildRegler d = DatenabbildVonDateiAuslesen();

					int idex_5579 = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[2]).intValue;
					// When parameter 2 is 255 or below 132, image byte 1578 is overwritten with
					// 0x83 before the conversion check, when the image was read.
					if (d.enStatus == StatusAbbildAuslesen.AllesOK && (idex_5579 == 255 || (idex_5579  < 132)))
						    d.anSpeicherabbild[1578] = 0x83;

                    // Null when the status is not AllesOK.
                    ReglerKaltstart.aDatentraegerabbild = d.anSpeicherabbild;

                    // Only a valid image is merged and checked for conversion.
                    if(d.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
				        Reglerabbild ReglerAusgelesen = new Reglerabbild(1);
                        // A direct-connection image is used as read.
                        if (d.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        {
                        
                        }
                        else
                        {
                            // The cold-start image supplies the bytes that the read image
                            // replaces.
                            Reglerabbild tmpRegKaltstart = new Reglerabbild(1);
                            RENVOTIX_240.RENVOTIXReglerKaltstart(ref tmpRegKaltstart);
                            // Diese Positionen bleiben aus dem ausgelesenen Abbild erhalten
                            List<int> Offset = new List<int>() 
                            {
	                            513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525,
	                            528, 529, 530, 531, 572, 573, 574, 578, 579, 580
                            };
                        
                            // Positions 512 to 749 take cold-start bytes unless listed, the same
                            // range AbbilderVergleichen skips.
                            for (int i = 0; i < 238; i++)
                        	{
		                        int offset = 512;
                                // Listed positions keep the bytes that were read.
                                if (!Offset.Contains(i + offset))
                                {
			                        ReglerKaltstart.aDatentraegerabbild[i + offset] = tmpRegKaltstart.aDatentraegerabbild[i + offset];
                                }
                            }
                        

                            if (d.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
                        	{
			                 // Es wird das ganze Abbild behalten.
                            }
                            // A small module also gets cold start for 2048 to 2199 (152 bytes).
                            if (d.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                           	{
                                // Copies 152 cold-start bytes at 2048.
                                System.Buffer.BlockCopy(tmpRegKaltstart.aDatentraegerabbild, 2048,
                                    ReglerKaltstart.aDatentraegerabbild, 2048, 
                                    152);
                            }
                            // 0x768 (1896) bytes from 2200 reach the end of the 4096-byte image.
                            System.Buffer.BlockCopy(tmpRegKaltstart.aDatentraegerabbild, 2200,
                                    ReglerKaltstart.aDatentraegerabbild, 2200,
                                    0x768);
                            // The merged image goes into the tree before the conversion check.
                            ReglerdatenImportieren(a_data, ReglerKaltstart, m_dbSPPTabelle);
                        }
                        ReglerAusgelesen.aDatentraegerabbild = ReglerKaltstart.aDatentraegerabbild;
                        // The converted copy shares the source array reference before conversion.
                        // The comparison below therefore relies on RENVOTIXVersionskonvertierung
                        // delivering its result in the aDatentraegerabbild of the copy.
                        RENVOTIX_240.RENVOTIXVersionskonvertierung(ref ReglerAusgelesen);
                        // Differences mean a conversion took place; the user decides as in
                        // PreReadDirectoryOnline.
                        if(!AbbilderVergleichen(ReglerKaltstart.aDatentraegerabbild, ReglerAusgelesen.aDatentraegerabbild))
                        {// Konvertierung wurde durchgeführt
                            ITreeItem tDebugItem = a_data[0].database.currentParameterTable.parameters[2];
                            string tDebugString = tDebugItem.defaultValue;
                                    tDebugString = String.Format(new CultureInfo("en-US"), "{0:F2}", Int32.Parse(tDebugString) / 100.0);
                            string tHeaderString = "";
                            string tMasseageString = "";
                            string tOkButtonString = "";
                            string tCancelButonString = "";

                            CWPFLanguageResourceManager lrm =
                                    new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            tHeaderString = lrm.getString("strVersionConversionCompatible");
                            tMasseageString = lrm.getString("strVersionConversionCompatibleDesc");
                            tOkButtonString = lrm.getString("strVersionConvertButton");
                            tCancelButonString = lrm.getString("strCancelButton");

                            string tDeviceVersionString = String.Format(new CultureInfo("en-US"), "{0:F2}", (BitConverter.ToUInt16(ReglerKaltstart.aDatentraegerabbild, 1578) / 100.0));
                            bool bKonvertieren = false;
			                // When CMain.SameDecade is false the user chooses; otherwise a version
			                // that is not exactly equal converts.
			                if (!CMain.SameDecade(BitConverter.ToUInt16(ReglerKaltstart.aDatentraegerabbild, 1578), Int32.Parse(tDebugItem.defaultValue)))
			                {
                                bKonvertieren = true;
				                if (IXRIRIO.CommonWPFControls.CMessageBox.Show(tHeaderString,tMasseageString.Replace("$DEVICEVERSION$",tDeviceVersionString).Replace("$MODULVERSION$",tDebugString),
				                    a_applicationInfo.applicationTitle,
				                    new [] { tOkButtonString, tCancelButonString }, 
				                    MessageBoxIcon.Warning,
				                    MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
				                {
					                bKonvertieren = false;
				                }
			                }
			                else
                            {
				                // Exactly the same version converts nothing.
				                bKonvertieren = BitConverter.ToUInt16(ReglerKaltstart.aDatentraegerabbild, 1578) != Int32.Parse(tDebugItem.defaultValue);
                            }
			                // The converted image gets interlocks, goes into the tree, and the
			                // final pass is skipped.
			                if (bKonvertieren)
			                {
                                ReglerKaltstart.aDatentraegerabbild = ReglerAusgelesen.aDatentraegerabbild;
                                RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ReglerKaltstart);
                                ReglerdatenImportieren(a_data, ReglerKaltstart, m_dbSPPTabelle);
                                // The check below then skips its pass and sets the flag back.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // No valid image, so a fresh image is used and interlocks are recomputed
                        // from the tree below.
                        ReglerKaltstart = new Reglerabbild(1);
                        CWPFLanguageResourceManager lrm =
                                    new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        String tHeaderString = "";
                        string tOkButtonString = lrm.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref tHeaderString);
		        
                        IXRIRIO.CommonWPFControls.CMessageBox.Show(tHeaderString, tOkButtonString, MessageBoxButtons.OK);
         
                        // No conversion when no image was read.
                        m_bConversionOnline = false;
        
                    }
                    // Jetzt die Verriegelung usw. abgleichen:
                    if(m_bVerriegelungenBerechnen)
                    {
		                // Runs unless a step above has just written interlocks; a skip is used up
		                // once.
		                ReglerAbbildGenerieren(a_data, ReglerKaltstart, m_dbSPPTabelle);
				        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ReglerKaltstart);
                        ReglerdatenImportieren(a_data, ReglerKaltstart, m_dbSPPTabelle);
                    }
                    else
                    {
                        // The skip counts for one pass only.
                        m_bVerriegelungenBerechnen = true;
                    }
                    // Range-error parameters are reset after the read.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.ReadMemoryModule)
                {
                    // Memory-module read: items with these communication items change from "0" to
                    // "2".
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
	                        if (item is IBaseParameter)
		                    {
		                        // Both groups get the same rule.
		                        if ((item.communicationItem == "178") ||
                                            (item.communicationItem == "181") ||
                                            (item.communicationItem == "184"))
			                    {
                                    if (item.Value == "0")
                                        item.Value = "2";
		                        }
            	                if ((item.communicationItem == "361") ||
                                    (item.communicationItem == "364") ||
                                    (item.communicationItem == "367"))
			                    {
			                        if (item.Value == "0")
			                            item.Value = "2";
			                    }
		                    }
                        }
                        catch(Exception) {}
                    }
                    // Range errors are reset here too.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (action == TTV4Action.LoadFile) // LoadFileDocument
                {
                    // LoadFile arrives twice: the first call only notes it and skips interlocks.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        // The second call finds the flag set.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // The second call processes the file and sets the flag back.
                        m_bVerriegelungenBerechnen = true;
                        m_bEventVorLadenAbgeschlossen = false;
		                // The loaded file is examined to see which ids it holds.
		                ProcessedLoadedFile loadedFile = LoadFile.LoadProcessedFile();
		                List<string> IdListOfLoadedFile = LoadFile.GetIdListOfLoadedFile(loadedFile);
		                // A file with only id 9999 holds a compressed full image.
		                if ((IdListOfLoadedFile[0] == "9999") && (IdListOfLoadedFile.Count == 1))
		                {
			                // Verriegelungen einlesen:
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(0x270F))
                            {
                                // 0x270F is 9999, the id filled by
                                // ErzeugeKomplettesAbbildFuerID9999.
                                string tDataAbbildId = ((ITreeItem)a_data[0].database.currentParameterTable.parameters[0x270F]).Value;

                                byte[] arrayAbbildNeu = AppDatenaustausch.GetAbbildFromCompressedString(tDataAbbildId);
				                Reglerabbild ReglerGeladenAbbild = new Reglerabbild(1);
                                // The unpacked length must not exceed the image size, or BlockCopy
                                // throws.
                                System.Buffer.BlockCopy(arrayAbbildNeu, 0, ReglerGeladenAbbild.aDatentraegerabbild, 0, arrayAbbildNeu.Length);
			                    RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ReglerGeladenAbbild);
			                    ReglerdatenImportieren(a_data, ReglerGeladenAbbild, m_dbSPPTabelle);
			                    // The generic pass below is skipped, since interlocks came from
			                    // the image.
			                    m_bVerriegelungenBerechnen = false;
                            }
                        }
		                // Other files are taken from the tree and given interlocks.
		                if(m_bVerriegelungenBerechnen)
		                {
                            Reglerabbild ReglerGeladenAbbild = new Reglerabbild(1);
					        ReglerAbbildGenerieren(a_data, ReglerGeladenAbbild, m_dbSPPTabelle);
					        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ReglerGeladenAbbild);
                            ReglerdatenImportieren(a_data, ReglerGeladenAbbild, m_dbSPPTabelle);
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else // Offline/Online Kaltstart
                {
                    // Other actions recompute interlocks only offline, unless a handler asked for
                    // a skip.
                    if (!bOnlineMode)
                    {
                        if(m_bVerriegelungenBerechnen)
		                {
                            Reglerabbild ReglerGeladenAbbild = new Reglerabbild(1);
					        ReglerAbbildGenerieren(a_data, ReglerGeladenAbbild, m_dbSPPTabelle);
					        RENVOTIX_240.RENVOTIXGetVerriegelungen(ref ReglerGeladenAbbild);
                            ReglerdatenImportieren(a_data, ReglerGeladenAbbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            // A skip is used up.
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }

                // Id 9999 muss immer generiert werden
                ErzeugeKomplettesAbbildFuerID9999(a_data);

                // The language file is set once, while no language code is known.
                if (Trovis55xx.Globals.g_strLangCode == String.Empty)
                {
                    IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        // Adds the handler that reloads the language file on a change.
                        a_applicationInfo.getDatabase().languageChangedEvent += languageChangedEventHandler;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                // Marks that an upload refresh has run.
                CGlobals.g_bUpdatingAfterUploading = true;

            }
            catch (Exception e)
            {
                throw e;
            }
            // A change made only by this refresh is cleared, so the document does not count as
            // modified.
            if (!bOldTouchedStatus && ((IApplicationRemoteControl)
                a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)
                    a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            return true;
        }

        /// <summary>
        /// Resets every parameter flagged with a range error to its default and clears its limit
        /// and range-error flags.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            // Both limit flags are cleared together with the error flag.
            TParameterFlags flags = TParameterFlags.FlagLowerLimit | TParameterFlags.FlagUpperLimit;
            
            IEnumerable<ITreeItem> ParaListe = a_data.Where(c => c is IBaseParameter );
            foreach(ITreeItem p in ParaListe)
            {
                // Only parameters with the range-error flag are touched.
                if ((p.parameterFlags & TParameterFlags.FlagRangeError) == TParameterFlags.FlagRangeError)
                {
                    p.parameterFlags &= ~flags;
		            p.parameterFlags &= ~TParameterFlags.FlagRangeError;
                    // The default replaces the value that was out of range.
                    p.Value = p.defaultValue;
                }
            }

        }
        #endregion

        #region Datenabbild und Konvertierungen
        /// <summary>
        /// Returns a memory image read from the exchange file. If the file does not exist, the
        /// result keeps type Direktverbindung, the status is SonstigerFehler, and anSpeicherabbild
        /// stays null.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The file lies in the user's local application data folder.
            string sDatei = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler sab = new SpeicherabbildRegler();
            // Direktverbindung and AllesOK are the starting values; failures below change the
            // status.
            sab.nAbbildTyp = TypDatenabbild.Direktverbindung;
            sab.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] aDaten = null;
            sab.anSpeicherabbild = aDaten;

            // A missing file gives SonstigerFehler.
            if (File.Exists(sDatei))
            {
                FileInfo fiDatei = new FileInfo(sDatei);
                // Abbild nur verwenden, wenn es gerade erst geschrieben wurde
                if ((DateTime.Now - fiDatei.LastWriteTime).TotalSeconds < 70)
                {
                    // A file opened here is closed in finally.
                    FileStream fs = new FileStream(sDatei, FileMode.Open);
                    try
                    {
                        // Format errors become SerializationException and set SonstigerFehler.
                        aDaten = ByteArrayLesen(fs);
                        // erstes Byte: Typ des Abbilds
                        switch (aDaten[0])
                        {
                            case 0:
                                sab.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                sab.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                sab.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }
                        // The image is always 4096 bytes; more than 4097 file bytes make BlockCopy
                        // throw, which is not caught here.
                        sab.anSpeicherabbild = new byte[4096];
                        // The first byte is the type and the rest the image. An empty payload
                        // makes aDaten[0] throw first.
                        Buffer.BlockCopy(aDaten, 1, sab.anSpeicherabbild, 0, aDaten.Length - 1);
                    }
                    catch (SerializationException)
                    {
                        // Only format errors are caught; other exceptions reach the caller.
                        sab.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    // A file that is too old is not read.
                    sab.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                sab.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return sab;
        }

        // Liest ein im .NET-Binärformat abgelegtes Byte-Array, ohne beliebige Typen zu deserialisieren
        private static byte[] ByteArrayLesen(Stream stream)
        {
            // The reader is not disposed here; the caller closes the stream.
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                // Kopfsatz
                if (reader.ReadByte() != 0)
                    throw new SerializationException("Unerwarteter Kopfsatz im Abbild.");
                // Four header integers are skipped after the first byte, which must be 0.
                reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();
                reader.ReadInt32();

                // Feld mit primitiven Elementen
                if (reader.ReadByte() != 15)
                    throw new SerializationException("Abbild enthält kein Byte-Feld.");
                // After byte 15 comes an integer that is skipped, then the length.
                reader.ReadInt32();
                // A negative length or a type byte other than 2 is rejected.
                int nLaenge = reader.ReadInt32();
                if (nLaenge < 0 || reader.ReadByte() != 2)
                    throw new SerializationException("Abbild enthält kein Byte-Feld.");

                // Fewer bytes than the length is an error.
                byte[] aDaten = reader.ReadBytes(nLaenge);
                if (aDaten.Length != nLaenge)
                    throw new SerializationException("Abbild ist unvollständig.");
                return aDaten;
            }
            catch (EndOfStreamException ex)
            {
                // End-of-file errors are turned into SerializationException so the caller needs
                // one catch.
                throw new SerializationException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Marker string at the start of the conversion file; KonvertierungenLaden checks it.
        /// </summary>
        private const string KonvertierungenKennung = "Konvertierungen";

        /// <summary>
        /// Writes the conversion map: marker, count or -1 for no map, then position and byte pairs.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool bOk = true;
            string sPfad = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!Directory.Exists(sPfad)) Directory.CreateDirectory(sPfad);
            // The file is overwritten on every save.
            sPfad = Path.Combine(sPfad, "Konvertierungen.bin");

            // I/O errors give false; the file is closed in finally.
            FileStream fs = new FileStream(sPfad, FileMode.Create);
            try
            {
                BinaryWriter writer = new BinaryWriter(fs);
                writer.Write(KonvertierungenKennung);
                if (m_dKonvertierungen == null)
                {
                    // -1 marks a null map, which KonvertierungenLaden reads back as null.
                    writer.Write(-1);
                }
                else
                {
                    // Each entry is a four-byte position and one byte.
                    writer.Write(m_dKonvertierungen.Count);
                    foreach (KeyValuePair<int, byte> konvertierung in m_dKonvertierungen)
                    {
                        writer.Write(konvertierung.Key);
                        writer.Write(konvertierung.Value);
                    }
                }
                writer.Flush();
            }
            catch (IOException)
            {
                // Only IOException is caught.
                bOk = false;
            }
            finally
            {
                fs.Close();
            }
            return bOk;
        }

        /// <summary>
        /// Reads the conversion map; a missing file leaves an empty map and returns true.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            bool bOk = true;
            // Starts empty, so a missing file gives an empty map, not null.
            m_dKonvertierungen = new Dictionary<int, byte>();
            string sDatei = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";

            // Only an existing file changes the map.
            if (File.Exists(sDatei))
            {
                FileStream fs = new FileStream(sDatei, FileMode.Open);
                try
                {
                    BinaryReader reader = new BinaryReader(fs);
                    // A wrong marker gives null and false.
                    if (reader.ReadString() != KonvertierungenKennung)
                    {
                        m_dKonvertierungen = null;
                        bOk = false;
                    }
                    else
                    {
                        int nAnzahl = reader.ReadInt32();
                        // -1 gives a null map but true.
                        if (nAnzahl < 0)
                        {
                            m_dKonvertierungen = null;
                        }
                        else
                        {
                            for (int i = 0; i < nAnzahl; i++)
                            {
                                int nPosition = reader.ReadInt32();
                                // For a repeated position the later byte wins.
                                m_dKonvertierungen[nPosition] = reader.ReadByte();
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    // A truncated file gives null and false.
                    m_dKonvertierungen = null;
                    bOk = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return bOk;
        }

        /// <summary>
        /// Records every byte that differs outside the excluded positions, saves that map and
        /// returns true if none differ.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool bGleich = true;
            // The map is emptied first, so it only holds this comparison.
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            // The converted image must be at least as long as the old one.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                // Bereich 512..749 wird nicht verglichen
                if (i < 512 || i > 749)
                {
                    if (AltesAbbild[i] != KonvertiertesAbbild[i])
                    {
                        // diese Positionen zählen nicht als Konvertierung
                        bool bRelevant = i != 608 && i != 1578 && i != 355 && i != 356 && i != 357 && i != 358;
                        if (bRelevant)
                        {
                            bGleich = false;
                            // Example: byte 100 changing from 0x01 to 0x02 adds {100: 0x02} and
                            // gives false; a change at 1578 alone gives true.
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                        }
                    }
                }
            }
            // Saved every time; the save result is not used.
            KonvertierungenSichern();
            return bGleich;
        }

        /// <summary>
        /// Applies the stored conversion bytes to an image built from the list and writes the
        /// values back to it.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            Reglerabbild rab = new Reglerabbild(1);
            // The image is built from the list with the shared SPP table.
            ReglerAbbildGenerieren(lDirectoryListe, rab, m_dbSPPTabelle);

            // The map must not be null; AbbilderVergleichen or KonvertierungenLaden fill it, and
            // UpdateAfterUpload_200 sets it to null on a new database.
            foreach (KeyValuePair<int, byte> konvertierung in m_dKonvertierungen)
            {
                rab.aDatentraegerabbild[konvertierung.Key] = konvertierung.Value;
            }

            // The changed values go back into the list.
            ParameterWerteAuslesen(lDirectoryListe, rab, m_dbSPPTabelle);
        }
        #endregion
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using System.Windows;
using System.Runtime.Serialization;
using IXRIRIO.SdcMemoryModuleKT;
using TrovisDllGemeinsameKlassen;
using RENVOTIXAnbindung = IXRIRIO.RENVOTIXAnbindung_220.RENVOTIXAnbindung;

namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// Every member is static, so the tables, caches and flags below are shared by all calls in the
    /// process. The handlers treat each Extract and AddString call as a step of one item, and the
    /// MoveIterator offsets in this file are only correct on that basis.
    /// </summary>
    public static class CConfiguration_220
    {
        // -------------------------------------- Dictionary der SPP-DB-Tabelle erzeugen -------------------------------- START
        private static void SPPDictionaryErzeugen(String sPath)
        {
            // The database file is looked up relative to sPath through "/../", so sPath is
            // expected to be a folder one level below the XML file. Both dictionaries are replaced
            // rather than merged, so calling this again rebuilds them from scratch.
            XPathDocument XmlDoc = new XPathDocument(sPath + "/../" + m_strDataBase);
            // Each element selected here is one table row; its child elements are the columns.
            XPathNodeIterator SPPTabelleNodeIter = XmlDoc.CreateNavigator().Select("/_KTSPP5573_1/" + m_strTable);
            m_dbSPPTabelle = new Dictionary<int, DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            // Each row becomes one DB_ENTRY. Rows are handled in document order, and that order
            // decides the order of the SPP ids stored per position further below.
            while (SPPTabelleNodeIter.MoveNext())
            {
                // Columns missing from a row leave the entry's field unset. A row without Typ_SPP
                // would reach the IndexOf split with no type string, so every row is expected to
                // carry that column.
                DB_ENTRY de = new DB_ENTRY();
                XPathNodeIterator children = SPPTabelleNodeIter.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    // Column names are matched case-sensitively and exactly; unknown columns are
                    // ignored, and a repeated column overwrites the earlier value. The
                    // Convert.ToBoolean calls accept only the texts True or False in any casing
                    // and throw FormatException on anything else.
                    if (string.Compare(children.Current.Name, "Position") == 0)
                        de.nPos = Convert.ToInt32(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Typ_SPP") == 0)
                        de.strType = children.Current.Value;
                    else if (string.Compare(children.Current.Name, "Online-Read") == 0)
                        de.bOnlineRead = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Offline-Read") == 0)
                        de.bOfflineRead = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Online-Write") == 0)
                        de.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Offline-Write") == 0)
                        de.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Online-Reset") == 0)
                        de.bOnlineReset = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "SPP_ID") == 0)
                        de.strSPP_ID = children.Current.Value;
                    else if (string.Compare(children.Current.Name, "ID") == 0)
                        de.strID = children.Current.Value;
                }
                // A type of the form "A:B" is split at the first colon into strType "A" and
                // strSubType "B"; a type with no colon keeps its full text and gets an empty
                // subtype.
                int nSep = de.strType.IndexOf(':');
                if (nSep == -1)
                {
                    de.strSubType = "";
                }
                else
                {
                    de.strSubType = de.strType.Substring(nSep + 1);
                    de.strType = de.strType.Substring(0, nSep);
                }
                // SPP_ID must be an integer that is unique across the table; a duplicate makes
                // Dictionary.Add throw ArgumentException and ends the load with a half-filled
                // table.
                m_dbSPPTabelle.Add(Convert.ToInt32(de.strSPP_ID), de);
                // The second index groups SPP ids by their Position value. Example: rows with
                // Position 100 and SPP_IDs 5 and then 6 give the entry 100 -> [5, 6].
                if (m_dbEEAdrSPPIds.ContainsKey(de.nPos))
                    m_dbEEAdrSPPIds[de.nPos].Add(int.Parse(de.strSPP_ID));
                else
                {
                    List<int> lIds = new List<int>();
                    lIds.Add(int.Parse(de.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(de.nPos, lIds);
                }
            }
        }

        private static Dictionary<string, DB_ENTRY> AltesSPPDictionaryErzeugen(String sPath)
        {
            // Parses the old-format SPP table with the same row rules as SPPDictionaryErzeugen,
            // but sPath is used as given and names the file itself. The result is returned, not
            // stored in the static fields, so the current table stays untouched.
            XPathDocument XmlDoc = new XPathDocument(sPath);
            // The root and table element names are fixed here, unlike the current table, whose
            // name comes from m_strTable.
            XPathNodeIterator SPPTabelleNodeIter = XmlDoc.CreateNavigator().Select("/_KTSPP5573/SSP_SPP_5573_220");
            Dictionary<string, DB_ENTRY> dict = new Dictionary<string, DB_ENTRY>();
            while (SPPTabelleNodeIter.MoveNext())
            {
                DB_ENTRY de = new DB_ENTRY();
                XPathNodeIterator children = SPPTabelleNodeIter.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (string.Compare(children.Current.Name, "Position") == 0)
                        de.nPos = Convert.ToInt32(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Typ_SPP") == 0)
                        de.strType = children.Current.Value;
                    else if (string.Compare(children.Current.Name, "Online-Read") == 0)
                        de.bOnlineRead = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Offline-Read") == 0)
                        de.bOfflineRead = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Online-Write") == 0)
                        de.bOnlineWrite = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Offline-Write") == 0)
                        de.bOfflineWrite = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "Online-Reset") == 0)
                        de.bOnlineReset = Convert.ToBoolean(children.Current.Value);
                    else if (string.Compare(children.Current.Name, "SPP_ID") == 0)
                        de.strSPP_ID = children.Current.Value;
                    else if (string.Compare(children.Current.Name, "ID") == 0)
                        de.strID = children.Current.Value;
                }
                int nSep = de.strType.IndexOf(':');
                if (nSep == -1)
                {
                    de.strSubType = "";
                }
                else
                {
                    de.strSubType = de.strType.Substring(nSep + 1);
                    de.strType = de.strType.Substring(0, nSep);
                }
                // Entries are keyed by the raw SPP_ID text, so "07" and "7" would be two separate
                // keys, and a repeated id throws.
                dict.Add(de.strSPP_ID, de);
            }
            return dict;
        }
        // -------------------------------------- Dictionary der SPP-DB-Tabelle erzeugen -------------------------------- ENDE

        // -------------------------------------- Anlage einstellen  ---------------------------------------------------- START
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Reads the configuration from the items, applies the preset for a new plant number,
            // derives the function settings and writes everything back to the items in one pass.
            // Any exception is only traced, and the method reports success in every case.
            try
            {
                // The calls that follow must match the order of the items in a_data exactly,
                // because each Extract or Add call consumes the next item.
                CDataManager ctlData = new CDataManager(a_data);
                int nData;
                int j;
                CObject5573_1_210 obj = new CObject5573_1_210();
                // The database user level is set first, but it is replaced further down by the
                // level stored in the items themselves.
                obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                // ExtractCommonData fills obj.conf, which includes the current and the previous
                // internal plant number compared next.
                obj.ExtractCommonData(ref ctlData);
                // A preset is applied only when the plant number has changed, so running again
                // with the same number keeps the user's edits.
                if (obj.conf.anlagen_nummer_intern != obj.conf.anlagen_nummer_vorherige)
                {
                    // Each case value is an internal plant number that has its own preset method;
                    // numbers without a case fall through to the trace and get no preset.
                    switch (obj.conf.anlagen_nummer_intern)
                    {
                        case 10:
                             obj.anlagen_vorgabe_10();
                            break;
                        case 11: 
                             obj.anlagen_vorgabe_11();
                            break;
                        case 12: 
                             obj.anlagen_vorgabe_12();
                            break;
                        case 13: 
                             obj.anlagen_vorgabe_13();
                            break;
                        case 15: 
                             obj.anlagen_vorgabe_15();
                             break;
                        case 16: 
                             obj.anlagen_vorgabe_16();
                             break;
                        case 19: 
                             obj.anlagen_vorgabe_19();
                             break;
                        case 20: 
                              obj.anlagen_vorgabe_20();
                             break;
                        case 21 :
                            
                              obj.anlagen_vorgabe_21();
                             break;
                        case 22 :
                            
                              obj.anlagen_vorgabe_22();
                             break;
                        case 23 :
                            
                              obj.anlagen_vorgabe_23();
                             break;
                        case 30 :
                            
                              obj.anlagen_vorgabe_30();
                             break;
                        case 31 :
                            
                              obj.anlagen_vorgabe_31();
                             break;
                        case 32 :
                            
                              obj.anlagen_vorgabe_32();
                             break;
                        case 33 :
                            
                              obj.anlagen_vorgabe_33();
                             break;
                        case 35 :
                            
                              obj.anlagen_vorgabe_35();
                             break;
                        case 40 :
                            
                              obj.anlagen_vorgabe_40();
                             break;
                        case 41 :
                            
                              obj.anlagen_vorgabe_41();
                             break;
                        case 45 :
                            
                              obj.anlagen_vorgabe_45();
                             break;
                        case 100 :
                            
                             obj.anlagen_vorgabe_100();
                             break;
                        case 101 :
                             obj.anlagen_vorgabe_101();
                             break;
                        case 110 :
                            
                              obj.anlagen_vorgabe_110();
                             break;
                        case 111 :
                            
                             obj.anlagen_vorgabe_111();
                             break;
                        case 112 :
                            
                             obj.anlagen_vorgabe_112();
                             break;
                        case 116 :
                            
                              obj.anlagen_vorgabe_116();
                             break;
                        case 119 :
                            
                              obj.anlagen_vorgabe_119();
                             break;
                        default :
                            // The number is divided by 10 and printed with format F, so an unknown
                            // value 17 prints as 1.70 (the decimal separator depends on the
                            // current culture); processing continues without a preset.
                            Trace.WriteLine(string.Format("unbekannte Anlage({0:F})", obj.conf.anlagen_nummer_intern / 10.0)); 
                            break;
                    }
                }
                // The function settings and the CO and PA data are derived before any Update call,
                // so the items receive values that already reflect the preset.
                obj.SetzeAnlagenFunktionsweise();
                obj.setup_co_daten();
                obj.setup_pa_daten();
                obj.UpdateCommonData(ref ctlData);
                // Each pass reads the text at position p, jumps to p+166, writes it there and
                // returns to p+1. The 166 passes therefore copy one block of 166 texts onto the
                // 166 items that follow it and leave the iterator at the start of that second
                // block.
                for (j = 0; j < 166; j++) // alle variablen Texte löschen
                {
                    string sText = ctlData.ExtractString();
                    ctlData.MoveIterator(+165);
                    ctlData.AddString(sText,0, 2);
                    ctlData.MoveIterator(-166);
                }
                // UpdateConfData starts where the copy loop left the iterator.
                obj.UpdateConfData(ref ctlData);
                // This uses the same copy pattern with 90: each text at p goes to p+90, and the
                // iterator ends at the start of the target block.
                for (j = 0; j < 90; j++) // alle variablen Texte löschen
                {
                    string sText = ctlData.ExtractString();
                    ctlData.MoveIterator(+89);
                    ctlData.AddString(sText,0, 2);
                    ctlData.MoveIterator(-90);
                }
                // The PA groups and the sensor data are written in this fixed order because each
                // call continues where the previous one stopped.
                obj.UpdatePA1Data(ref ctlData);
                obj.UpdatePA2Data(ref ctlData);
                obj.UpdatePA4Data(ref ctlData);
                obj.UpdatePA5Data(ref ctlData);
                 obj.UpdateFuehlerData(ref ctlData);

                // The user level stored in the item list replaces the database level set at the
                // start, before the tree items are updated.
                nData = ctlData.ExtractInt();
                obj.m_iUserLevel = nData;

                obj.UpdateTreeItems(ref ctlData);
            }
            catch (Exception e)
            {
                // Items written before the failure keep their new values; nothing is rolled back.
                Trace.WriteLine(e.Message);
            }
            return true;
        }
        // -------------------------------------- Anlage einstellen  ---------------------------------------------------- ENDE

    
        // -------------------------------------- Language Changed Event -------------------------------------------------- START
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            // The sender must be an IBaseDatabase, otherwise the cast throws. The language file is
            // reloaded from the module directory with the database's current language.
            // UpdateAfterUpload_200 subscribes this handler.
            IBaseDatabase database = (IBaseDatabase)sender;
            CMain.setLanguageFile((database.getAdditionalValue("ModuleDirectory")).ToString(), database.language);
        }
        // -------------------------------------- Language Changed Event -------------------------------------------------- ENDE

        // -------------------------------------- Selector-Abbild generieren -----------------------------------------------START
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            // Builds an image from the current items, lets RENVOTIX_220 compute the interlocks and
            // imports them, then stores the whole image as a compressed string in parameter 9999.
            // The LoadFile branch of UpdateAfterUpload_200 can rebuild an image from that string.
            // m_dbSPPTabelle must already be loaded.
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);

            // The header records the device type 5573, the firmware version from parameter 2 and
            // the low serial word from parameter 3.
            AppDatenaustausch.CompleteAbbildHeader abbildHeader = new AppDatenaustausch.CompleteAbbildHeader();
            abbildHeader.type = 5573;
            // Both branches give 0 when parameter 2 is 0. Otherwise the value is cut to 16 bits,
            // so for example 70000 would become 4464.
            if (Convert.ToBoolean(a_data[0].database.currentParameterTable.parameters[2].intValue))
            {
                abbildHeader.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            }
            else
            {
                abbildHeader.fwVersion = 0;
            }
            abbildHeader.hwVersion = 0;
            // Only the low 16 bits of parameter 3 are kept and serialHi is always 0.
            abbildHeader.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            abbildHeader.serialHi = 0;

            // Parameter 9999 must exist in the current table; the indexer is used directly,
            // without a ContainsKey check.
            a_data[0].database.currentParameterTable.parameters[9999].Value = 
                AppDatenaustausch.GetCompressedStringForAbbild(reglerAbbild.aDatentraegerabbild, abbildHeader);
        }
        // -------------------------------------- Selector-Abbild generieren ------------------------------------------------ ENDE

       
        // -------------------------------------- PostUpLoad Event  ------------------------------------------------------- START
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The modified state is recorded before any work. At the end the modified mark is
            // cleared only if this method set it, so earlier edits by the user stay marked.
            bool bReglerDatenGeaendert = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            // The folder for loaded binary files is created on demand, so later file loads can
            // write there.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            // The SPP table is loaded the first time one of these handlers needs it and then kept
            // for the rest of the process.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());

            try
            {
                Trace.WriteLine(string.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));
                // The branches below depend on the host's current action; only one of the else-if
                // branches runs. The NEW block before them is a separate if, so a NEW action can
                // also reach the offline branch at the end.
                IOperatingMode om = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int nUserLevel = om.getUserLevel();
                TTV4Action nAction = om.getAction();
                Trace.WriteLine(string.Format("ccccc {0}", nAction));
                bool bOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;

                // A new document drops the stored conversions and saves a cold-start image, which
                // is then available to the module data exchange.
                if (nAction == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    RENVOTIXAnbindung.Reglerabbild reglerAbbildKS = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_220.RENVOTIXReglerKaltstart(ref reglerAbbildKS);
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(reglerAbbildKS.aDatentraegerabbild);
                }

                // On Start the file-load handler and the parameter read and write handlers are
                // added to the remote control events. Nothing in this file removes them, so each
                // Start action adds another subscription.
                if (nAction == TTV4Action.Start)
                {
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))
                        .startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(
                            TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent); //mit StartLoadFileEvent-Event-Handler registrieren
                    ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))
                        .readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl) a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"))
                        .writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

                    try
                    {
                        // The read serves only as a probe: if the first item cannot be reached, or
                        // its communicationItem throws, the method returns at once. That return
                        // skips the image for parameter 9999, the language setup and the clearing
                        // of the modified mark.
                        var xxx = a_data[0].communicationItem; // Wofür? lediglich um Exception zu erzeugen.
                    }
                    catch (Exception)
                    {
                        return true;
                    }
                    
                    // Offline, the items are filled from a cold-start image, and the shadow plant
                    // numbers are derived from parameters 9, 2, 8, 6 and 5.
                    if (!bOnlineMode)
                    {
                        RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_220.RENVOTIXReglerKaltstart(ref reglerAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        IBaseParameter vlgTemp = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9]; //VerrieglungstempStatus.parameters[9]
                        int nAnlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                        int nSchattenAnlage1 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                        int nSchattenAnlage2 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                        int nSchattenAnlage3 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                        Utility.SetShadowAnlage(vlgTemp, nAnlage, nSchattenAnlage1, nSchattenAnlage2, nSchattenAnlage3);
                    }
                }
                else if ((nAction == TTV4Action.Read || nAction == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
                {
                    CMain.m_readWholeDeviceCommand = false;
                    RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    // If the database version in parameter 2 is below 132, byte 1578 of the image
                    // is forced to 131 before anything else. Only the low byte of the
                    // little-endian version word at 1578 changes.
                    SpeicherabbildRegler speicherAbbild = DatenabbildVonDateiAuslesen();
                    
                    // Datenbank auf Version 131 nachrücken, wenn sie dieses Device-Abbild auslesen
                    if (speicherAbbild.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                        speicherAbbild.anSpeicherabbild[1578] = 131;
                    
                    // From here reglerAbbild and speicherAbbild share one byte array.
                    reglerAbbild.aDatentraegerabbild = speicherAbbild.anSpeicherabbild;
                    // AllesOK comes only from a file that exists, is less than 70 seconds old and
                    // could be deserialized.
                    if (speicherAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        RENVOTIXAnbindung.Reglerabbild reglerAbbildNeu = new RENVOTIXAnbindung.Reglerabbild(1);
                        // An image from a memory module is patched with cold-start bytes before
                        // import; an image from a direct connection is used as read.
                        if (speicherAbbild.nAbbildTyp != TypDatenabbild.Direktverbindung)
                        {
                            RENVOTIXAnbindung.Reglerabbild reglerAbbildKS = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_220.RENVOTIXReglerKaltstart(ref reglerAbbildKS);
                            // Offsets in this list keep the value read from the module; every
                            // other offset from 0x200 to 0x2ED takes the cold-start value.
                            List<int> lKeineVerriegelungVorhanden = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580, };
                            // 0xEE passes starting at offset 0x200 cover bytes 512 to 749, which
                            // is the same range AbbilderVergleichen leaves out.
                            for (int i = 0; i < 0xee; i++)
                            {
                                int nOffset = 0x200;
                                if (!lKeineVerriegelungVorhanden.Contains(i + nOffset))
                                {
                                    reglerAbbild.aDatentraegerabbild[i + nOffset] = reglerAbbildKS.aDatentraegerabbild[i + nOffset];
                                }
                            }
                            // A small module also takes the 152 cold-start bytes from 2048 to
                            // 2199.
                            if (speicherAbbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                Buffer.BlockCopy(reglerAbbildKS.aDatentraegerabbild, 2048, reglerAbbild.aDatentraegerabbild, 2048, 152);
                            }
                            // Every module image takes bytes 2200 to 4095 from the cold start,
                            // since 2200 + 1896 = 4096.
                            Buffer.BlockCopy(reglerAbbildKS.aDatentraegerabbild, 2200, reglerAbbild.aDatentraegerabbild, 2200, 1896);

                            // The patched image is imported, so the items reflect it before the
                            // version conversion is tried.
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        }
                        // Both images start with the same array; RENVOTIXVersionskonvertierung
                        // then works on reglerAbbildNeu, and the comparison checks its array
                        // against reglerAbbild's.
                        reglerAbbildNeu.aDatentraegerabbild = reglerAbbild.aDatentraegerabbild;
                        RENVOTIX_220.RENVOTIXVersionskonvertierung(ref reglerAbbildNeu);

                        // Besides the result, AbbilderVergleichen rebuilds m_dKonvertierungen with
                        // every differing byte and saves it to disk.
                        bool bAbbilderGleich = AbbilderVergleichen(reglerAbbild.aDatentraegerabbild, reglerAbbildNeu.aDatentraegerabbild);
                        if (!bAbbilderGleich)
                        {
                            // The version comes from parameter 2's default, which holds the
                            // module's own version, and the device version comes from word 1578 of
                            // the image.
                            ITreeItem version = a_data[0].database.currentParameterTable.parameters[2];

                            string strVersionsnummerModul = CMain.GetVersionString(int.Parse(version.defaultValue));
                            string strVersConvCompatible = "";      // !Nur Info, dass Version nicht gleich aber kompatibel ist; Konvertiert wird trotzdem!!!
                            string strVersConvCompatibleDesc = "";
                            string strVersConvButton = "";
                            string strCancelButton = "";

                            var languageResourceManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            strVersConvCompatible = languageResourceManager.getString("strVersionConversionCompatible");
                            strVersConvCompatibleDesc = languageResourceManager.getString(
                                "strVersionConversionCompatibleDesc");
                            strVersConvButton = languageResourceManager.getString("strVersionConvertButton");
                            strCancelButton = languageResourceManager.getString("strCancelButton");

                            string strVersionsnummerDevice = CMain.GetVersionString(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578));
                            bool bConvert = false;
                            // The user is asked only when CMain.SameDecade finds the two versions
                            // in different decades. If they are in the same decade, bConvert stays
                            // false and the image is not replaced here.
                            if (!CMain.SameDecade(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578), int.Parse(version.defaultValue)))
                            {
                                bConvert = true;
                                if (CMessageBox.Show(strVersConvCompatible, strVersConvCompatibleDesc.Replace("$DEVICEVERSION$", strVersionsnummerDevice).Replace("$MODULVERSION$", strVersionsnummerModul), a_applicationInfo.applicationTitle, new string[] { strVersConvButton, strCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                    bConvert = false;
                            }
                            // Converting means taking the converted image, recomputing the
                            // interlocks on it and importing it into the items.
                            if (bConvert)
                            {
                                reglerAbbild.aDatentraegerabbild = reglerAbbildNeu.aDatentraegerabbild;
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                // The interlocks are already up to date, so the generic
                                // recomputation below is skipped once.
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // When no usable image file exists, an empty image is used, the user is
                        // told that no consistency check is possible, and online conversion is
                        // turned off.
                        reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        var languageManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        var msgString = "";
                        var caption = languageManager.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref msgString);
                        CMessageBox.Show(msgString, caption, MessageBoxButtons.OK);
                        // m_bConversionOnline is also what PreReadDirectoryOnline uses to decide
                        // whether to apply conversions.
                        m_bConversionOnline = false;
                    }
                    // If nothing above cleared the flag, the image is rebuilt from the items and
                    // the interlocks are recomputed. If it was cleared, it is only set again for
                    // the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    // After any whole-device read, parameters with flag bit 0 go back to their
                    // defaults.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (nAction == TTV4Action.ReadMemoryModule)
                {
                    // After a memory module read, a value of "0" in the six listed communication
                    // items is replaced by "2". Errors on a single item are ignored so the loop
                    // can finish.
                    foreach (ITreeItem item in a_data)
                    {
                        try
                        {
                            if (item is IBaseParameter)
                            {
                                var communicationItem = item.communicationItem;
                                if ((communicationItem == "178") ||
                                    (communicationItem == "181") ||
                                    (communicationItem == "184") ||
                                    (communicationItem == "361") ||
                                    (communicationItem == "364") ||
                                    (communicationItem == "367"))
                                {
                                    if (item.Value == "0")
                                        item.Value = "2";
                                }
                            }
                        }
                        catch (Exception) { }
                    }

                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (nAction == TTV4Action.LoadFile)
                {
                    // Loading a file takes two calls, and m_bEventVorLadenAbgeschlossen flips on
                    // each call. The first call runs before the file is applied; the second
                    // processes the applied file.
                    if (m_bEventVorLadenAbgeschlossen == false)
                    {
                        // The indicator is set to "10" before the load. If it still reads "10" in
                        // the second call, the loaded file did not set it.
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem item in a_data)
                        {
                            if (item.name == "NEUEVERSION432INDIKATOR")
                            {
                                item.Value = "10";
                                break;
                            }
                        }
                        // Clearing m_bVerriegelungenBerechnen here makes the offline branch of the
                        // next generic call skip one recomputation.
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        // The second call sets both flags back and works on the loaded file.
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        // The ids of the loaded file decide which path follows: a full image in
                        // parameter 9999, an old-format file, or a normal file.
                        ProcessedLoadedFile processedLoadedFile = LoadFile.LoadProcessedFile();
                        List<String> lIdsOfLoadedFile = LoadFile.GetIdListOfLoadedFile(processedLoadedFile);
                        // A file whose first and only id is 9999 carries a full image, so that
                        // image is restored in place of the single values.
                        if (lIdsOfLoadedFile[0] == "9999" && lIdsOfLoadedFile.Count == 1) // weitere Ids könnten InfoParameter sein
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                // The compressed string is the one written by
                                // ErzeugeKomplettesAbbildFuerID9999. Its bytes are copied to the
                                // front of a fresh image, which must be at least as long.
                                byte[] abAbbild = AppDatenaustausch.GetAbbildFromCompressedString(a_data[0].database.currentParameterTable.parameters[9999].Value);
                                RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // After the restore, the interlocks are computed and imported, and
                                // the shadow plant numbers are set from parameters 9, 2, 8, 6 and
                                // 5.
                                Buffer.BlockCopy(abAbbild, 0, reglerAbbild.aDatentraegerabbild, 0, abAbbild.Length);
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                                
                                IBaseParameter vlgTemp = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9]; //VerrieglungstempStatus.parameters[9]
                                int nAnlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                                int nSchattenAnlage1 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                                int nSchattenAnlage2 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                                int nSchattenAnlage3 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                                Utility.SetShadowAnlage(vlgTemp, nAnlage, nSchattenAnlage1, nSchattenAnlage2, nSchattenAnlage3);
                            }
                        }
                        else
                        {
                            // The indicator is checked and then reset to its default in the same
                            // pass, so it is ready for the next load.
                            foreach (ITreeItem item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (item.Value == "10")
                                    {
                                        // The file left the "10" from the first call in place, so
                                        // it is treated as the old 4.22 format.
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }
                            // The old format is converted: edited ids are collected, consistency
                            // variables are updated, and an image is built from the old tree
                            // layout.
                            if (m_bGeladeneDateiFormat422)
                            {
                                // Konvertieren von Format 4.22
                                List<string> lgeaenderteIDs = new List<string>();
                                // The first row of lilisParameterItems is the header. The columns
                                // named StateEx and Item are located there; a missing column
                                // leaves its index at 0.
                                int nColumnID = 0;
                                int nColumnState = 0;
                                for (int i = 0; i < processedLoadedFile.lilisParameterItems[0].Count; i++)
                                {
                                    if (processedLoadedFile.lilisParameterItems[0][i] == "StateEx")
                                        nColumnState = i;
                                    else if (processedLoadedFile.lilisParameterItems[0][i] == "Item")
                                        nColumnID = i;
                                }
                                // Ids are collected from every row whose StateEx is "edit". The
                                // header row is walked too, but its StateEx cell holds the column
                                // name, so it never matches.
                                foreach (List<string> lprocessedParameterItem in processedLoadedFile.lilisParameterItems)
                                {
                                    if (lprocessedParameterItem[nColumnState] == "edit")
                                        lgeaenderteIDs.Add(lprocessedParameterItem[nColumnID]);
                                }

                                RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                // The old SPP table and the old tree list are read from two files
                                // in the module directory.
                                Dictionary<string, DB_ENTRY> dictAltesSPP = AltesSPPDictionaryErzeugen(
                                    (a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString() +
                                    "\\OldKTSPP422.xml");
                                // The tree list holds the old parameters in tree order, limited to
                                // readable or writable entries that have a communication item.
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> lAltenAbbild_TreeList = GetTreeListeParameterEntries(
                                    (a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString() +
                                    "\\Old422.xml");
                                List<string> lInkonsistenzVariablenNamen = new List<string>();
                                Dictionary<string, List<int>> dInkonsistenzVariablenIndex =
                                    new Dictionary<string, List<int>>();
                                // Old entries whose communication item contains "&" are grouped by
                                // that item without the "&". Example: entries 4 and 9 with "&123"
                                // both go to the key "123" with the indices [4, 9].
                                for (int i = 0; i < lAltenAbbild_TreeList.Count; i++)
                                {
                                    if (lAltenAbbild_TreeList[i].communicationItem.Contains("&"))
                                    {
                                        string sNameVariable =
                                            lAltenAbbild_TreeList[i].communicationItem.Replace("&", "");

                                        if (!lInkonsistenzVariablenNamen.Contains(sNameVariable))
                                        {
                                            List<int> lnKonsistenzVariablenIndex = new List<int>();
                                            lnKonsistenzVariablenIndex.Add(i);
                                            lInkonsistenzVariablenNamen.Add(sNameVariable);
                                            dInkonsistenzVariablenIndex.Add(sNameVariable,
                                                lnKonsistenzVariablenIndex);
                                        }
                                        else
                                            dInkonsistenzVariablenIndex[sNameVariable].Add(i);
                                    }
                                }

                                // Each group is the set of old parameters that together form one
                                // variable, and the key is the id of that variable.
                                foreach (KeyValuePair<string, List<int>> kvpInkonsistentVar in
                                    dInkonsistenzVariablenIndex)
                                {
                                    // Variables named in either of RENVOTIXAnbindung's two flag
                                    // lists are skipped.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(kvpInkonsistentVar.Key)
                                    && !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(kvpInkonsistentVar.Key))
                                    {
                                        // Groups where any member was edited in the file are left
                                        // unchanged.
                                        bool bGeaendert = false;
                                        for (int i = 0; i < kvpInkonsistentVar.Value.Count; i++)
                                        {
                                            if (lgeaenderteIDs.Contains(lAltenAbbild_TreeList[kvpInkonsistentVar.Value[i]].Id))
                                            {
                                                bGeaendert = true;
                                                break;
                                            }
                                        }
                                        if (!bGeaendert)
                                        {
                                            // For the other groups, every member must have the
                                            // same current value.
                                            bool bKonsistent = true;
                                            for (int i = 0; i < kvpInkonsistentVar.Value.Count - 1; i++)
                                            {
                                                if ((a_data[0].database.currentParameterTable.parameters[int.Parse(lAltenAbbild_TreeList[kvpInkonsistentVar.Value[i]].Id)].Value != a_data[0].database.currentParameterTable.parameters[int.Parse(lAltenAbbild_TreeList[kvpInkonsistentVar.Value[i + 1]].Id)].Value))
                                                {
                                                    bKonsistent = false;
                                                    break;
                                                }
                                            }
                                        
                                            // If the members agree, the target parameter takes
                                            // their value. Example: members with ids 30 and 31
                                            // both hold "5", and parameter 123 holds "7", so 123
                                            // becomes "5". Any disagreement leaves the target as
                                            // it is.
                                            if (bKonsistent && a_data[0].database.currentParameterTable.parameters[int.Parse(kvpInkonsistentVar.Key)].Value != a_data[0].database.currentParameterTable.parameters[int.Parse(lAltenAbbild_TreeList[kvpInkonsistentVar.Value[0]].Id)].Value)
                                            {
                                                a_data[0].database.currentParameterTable.parameters[int.Parse(kvpInkonsistentVar.Key)].Value = a_data[0].database.currentParameterTable.parameters[int.Parse(lAltenAbbild_TreeList[kvpInkonsistentVar.Value[0]].Id)].Value;
                                            }
                                        }
                                    }
                                }
                                // The old image is built from the items with the old layout and
                                // the edited ids, then the interlocks are computed and the result
                                // is imported with the current table.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, lAltenAbbild_TreeList, lgeaenderteIDs, reglerAbbild, dictAltesSPP);
                                RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }

                        // For normal files the interlocks are recomputed from the loaded items;
                        // the 9999 and 4.22 paths cleared the flag and skip this.
                        if (m_bVerriegelungenBerechnen)
                        {
                            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);                                        
                        
                            //JE Version nachrücken
                            #region JEVersion
                            if (!lIdsOfLoadedFile.Contains("8"))
                            {
                                // Files without id 8 have the version word taken from the TroFile
                                // parameter "6": the low byte goes to parameter 6 and the high
                                // byte to parameter 8. Example: 0x0A05 gives 5 and 10. Then
                                // postRead is called on parameter 9.
                                ushort jeVersion = Convert.ToUInt16((AppDomain.CurrentDomain.GetData("TroFile") as TroFileManager.CTroFile)
                                    .parameterData.getByTroItem("6").Value);
                                // These two values are written to parameters 6 and 8 below.
                                ushort versionTemp = (ushort)(jeVersion & 0x00FF);
                                ushort versionDT = (ushort)((jeVersion & 0xFF00) >> 8);


                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue = versionTemp ;
                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue = versionDT ;


                                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);


                            }
                            
                            #endregion

                            #region Schattenparameter
                            // The shadow plant numbers are read before parameters 5 and 6 are
                            // synchronized below, so they use the values as loaded. Parameter 4
                            // becomes 1 when the plant number in parameter 2 is at least 304.
                            IBaseParameter vlgTemp = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9]; //VerrieglungstempStatus.parameters[9]
                            int nAnlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2].intValue;
                            int nSchattenAnlage1 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8].intValue;
                            int nSchattenAnlage2 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6].intValue;
                            int nSchattenAnlage3 = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5].intValue;
                            ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4].intValue = (nAnlage >= 304) ? 1 : 0;
                            // The shadow plant numbers go into parameter 9 from parameter 2 and
                            // the three shadow values.
                            Utility.SetShadowAnlage(vlgTemp, nAnlage, nSchattenAnlage1, nSchattenAnlage2, nSchattenAnlage3);

                            // Parameters 5 and 6 are synchronized: when the file has no id 8, or
                            // parameter 5 holds 0 or 65535, parameter 5 takes 6's value. Otherwise
                            // parameter 6 takes 5's value.
                            IBaseParameter abw = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5];
                            IBaseParameter schatten = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6];
                            if (!lIdsOfLoadedFile.Contains("8") || abw.Value == "0" || abw.Value == "65535")
                            {
                                abw.Value = schatten.Value;
                            }
                            else
                            {
                                schatten.Value = abw.Value;
                            }
                            #endregion
                        }
                        // The flag-bit-0 reset runs only on the second call of a load.
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else if (nAction == TTV4Action.TV4_ACTION_AUTO_DEFAULT)
                {
                    // After an automatic default, only the flag-bit-0 reset runs. The early return
                    // skips the 9999 image, the language setup and the clearing of the modified
                    // mark.
                    SanityCheckGeraetAusgelesen(a_data);
                    return true;
                }
                else if (!bOnlineMode)
                {
                    // Any other action in offline mode, including a Read without the whole-device
                    // request, recomputes the interlocks unless an edit handler has just done so.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                    }
                    else
                    {
                        // The skip lasts for one call only; the next call recomputes again.
                        m_bVerriegelungenBerechnen = true;
                    }
                }

                // Every path that reaches this point stores a fresh compressed image in parameter
                // 9999.
                ErzeugeKomplettesAbbildFuerID9999(a_data);
                // The language is set up only once. An empty language code means it has not been
                // set up yet, so the language file is loaded and the change handler is subscribed.
                if (Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString(), a_applicationInfo.language);
                    try
                    {
                        // The handler reloads the language file each time the database reports a
                        // change of language.
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                // The global flag tells other code that an update after an upload has run.
                CGlobals.g_bUpdatingAfterUploading = true;
            }

            catch (Exception e)
            {
                throw e;
            }
            
            // The modified mark is cleared only when it was off on entry and this method turned it
            // on, so changes made by this method alone do not leave the document marked.
            if (bReglerDatenGeaendert == false && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified() == true)
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            return true;
        }

        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            // Every parameter item with bit 0 set in its parameterFlags is reset to its default
            // value; items that are not parameters are skipped.
            foreach(ITreeItem item in a_data)
            {
                if(item is IBaseParameter)
                {
                    if(((int)item.parameterFlags & 1) == 1)
                    {
                        item.Value = item.defaultValue;
                    }
                }
            }
        }
        // -------------------------------------- PostUpLoad Event  ------------------------------------------------------- ENDE


        // -------------------------------------- PreDownLoad Event  ------------------------------------------------------ START
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The user is asked to confirm the download. Any answer except Yes, including closing
            // the box, stops the download, and the default button is No.
            string strTemp = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strTemp);
            ProviderMessageBoxResultEx result = StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(strTemp, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2);
            if (result != ProviderMessageBoxResultEx.Yes)
            {
                return false;
            }
            // In the three texts handled at the end, every 'P' is replaced by ','.
            char cWst = 'P';
            char cDecPoint = ',';
            bool bCo4Active = true;
            int iIdx;
            // fPa is reused as a scratch buffer; only the first eight slots hold meaningful values
            // later.
            float[] fPa = new float[128];
            CDataManager ctlData = new CDataManager(a_data);
            //------------------------------------------ CO’s ------------------------------------------ START
            CObject5573_1_210 obj = new CObject5573_1_210();
            obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            obj.ExtractCommonData(ref ctlData);
            obj.setup_co_daten();
            String Info;

            // The CO function bytes are packed into one hex string: eight COs of three bytes each,
            // taken in the order of CO_Index.
            byte[][] byInfo = Utility.CreateJaggedArray<byte[][]>(8, 3);
            // The order is CO1, CO2, CO4 to CO8 and then CO3, so the string does not follow CO
            // numbers. The function block handlers decode it in the same order.
            int[] CO_Index = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };

            for (iIdx = 0; iIdx < 8; iIdx++)
            {
                Array.Copy(obj.conf.info[CO_Index[iIdx]], byInfo[iIdx], 3);
            }
            Info = string.Empty;
            // 24 bytes give 48 hex characters. Byte k comes from row k/3, column k%3; for example
            // k = 7 reads row 2, column 1, and the value 0x0A is written as "0A".
            for (iIdx = 0; iIdx < 24; iIdx++)
            {
                string strTemp1 = string.Empty;
                strTemp1 = string.Format("{0:X2}", byInfo[iIdx / 3][iIdx % 3]);
                Info += strTemp1;
            }
            // The string is written three items before the position ExtractCommonData reached.
            ctlData.MoveIterator(-3);
            ctlData.AddString(Info, 2, 0);
            Info = string.Empty;
            // CO9 is packed separately: its three bytes reuse row 0 and give a six-character
            // string.
            Array.Copy(obj.conf.info[CGlobals.CO9], byInfo[0], 3);
            for (iIdx = 0; iIdx < 3; iIdx++)
            {
                string strTemp1 = string.Empty;
                strTemp1 = string.Format("{0:X2}", byInfo[iIdx / 3][iIdx % 3]);
                Info += strTemp1;
            }

            // After the checksum string, one item is skipped, and the value 1 is written to the
            // next item.
            ctlData.AddString (Info,2,0);                                                     // COKeyCheckSum
            ctlData.MoveIterator(+1);                                                     // Overwrite Handling
            ctlData.AddString (1,2,0);                                                        // COsOverWriteAllowed

            //------------------------------------------ CO’s ------------------------------------------ END

            //------------------------------------------ PA’s ------------------------------------------ START

            bCo4Active = obj.WWmitMischer();
            System.Diagnostics.Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bCo4Active.ToString());
            // The nine hot water values are copied from the mixer slot or the plain slot into the
            // first group. Starting at q, the iterator skips 18 or 9 items, reads nine values,
            // goes back nCount+9 to q and writes them to q..q+8.
            int nCount=0;
            if (bCo4Active == true)
            {
                ctlData.MoveIterator(+18);
                nCount = 18;
            }
            else
            {
                ctlData.MoveIterator(+9);
                nCount = 9;
            }
            for (iIdx = 0; iIdx < 9; iIdx++)                                            // WW-Gruppe
            {
                fPa[iIdx] = (float)ctlData.ExtractFloat();
            }
            // For nCount 18: reading ends at q+27, and 27 steps back lands on q; for nCount 9 it
            // ends at q+18, and 18 steps back also lands on q.
            ctlData.MoveIterator(-nCount-9);
            for (iIdx = 0; iIdx < 9; iIdx++)                                            // WW-Gruppe
            {
                ctlData.AddString (fPa[iIdx],2,0);
            }
            // The iterator moves on to q+27 in both cases; call that position r.
            ctlData.MoveIterator(+18);
            bool bPA17Vorgabe = false;
            bool bPA24Vorgabe = false;
            bool bPA25Vorgabe = false;
            bool bPA60Vorgabe = false;
            bool bPA72Vorgabe = false;
            // CO5 bits 10, 11 and 13 and CO6 bits 11 and 12 decide which PA slots feed the two
            // four-value download groups.
            bPA17Vorgabe = obj.GetInfo(CGlobals.CO5, 10);
            bPA24Vorgabe = obj.GetInfo(CGlobals.CO5, 11);
            bPA25Vorgabe = obj.GetInfo(CGlobals.CO5, 13);
            bPA60Vorgabe = obj.GetInfo(CGlobals.CO6, 11);
            bPA72Vorgabe = obj.GetInfo(CGlobals.CO6, 12);
            // Slot layout from r: PA17 at r..r+3, PA24 at r+4, PA25 at r+8, PA60 at r+12, PA72 at
            // r+16; fPa[0..3] is the first group and fPa[4..7] the second. Each read returns the
            // iterator to r.
            if (bPA17Vorgabe == true)
            {
                for (iIdx = 0; iIdx < 4; iIdx++)								// PA17 Sprungmarken
                {
                    fPa[iIdx] = (float)ctlData.ExtractFloat();
                }
                ctlData.MoveIterator(-4);
            }
            else if (bPA72Vorgabe == true)
            {
                // PA72 is read only when PA17 is not set, from r+16 to r+19.
                ctlData.MoveIterator(+16);
                for (iIdx = 0; iIdx < 4; iIdx++)
                {
                    fPa[iIdx] = (float)ctlData.ExtractFloat();
                }
                ctlData.MoveIterator(-20);
            }
            // PA24 fills the second group from r+4; with PA25 also set, the first group is then
            // reloaded from r+8, replacing any PA17 or PA72 values.
            if (bPA24Vorgabe == true)
            {
                ctlData.MoveIterator(+4);
                for (iIdx = 0; iIdx < 4; iIdx++)
                {
                    fPa[iIdx + 4] = (float)ctlData.ExtractFloat();
                }
                ctlData.MoveIterator(-8);
                if (bPA25Vorgabe == true)
                {
                    ctlData.MoveIterator(+8);
                    for (iIdx = 0; iIdx < 4; iIdx++)
                    {
                        fPa[iIdx] = (float)ctlData.ExtractFloat();
                    }
                    ctlData.MoveIterator(-12);
                }
            }
            else if (bPA60Vorgabe == true)
            {
                // PA60 fills the second group from r+12, but only when PA24 is not set.
                ctlData.MoveIterator(+12);
                for (iIdx = 0; iIdx < 4; iIdx++)
                {
                    fPa[iIdx+4] = (float)ctlData.ExtractFloat();
                }
                ctlData.MoveIterator(-16);
            }
            // The first group is written to r+20..r+23, which PostEditFlowRate_200 reads back as
            // its first four values.
            if (bPA17Vorgabe | bPA72Vorgabe | bPA25Vorgabe)
            {
                ctlData.MoveIterator(+20);
                for (iIdx = 0; iIdx < 4; iIdx++)
                {
                    ctlData.AddString(fPa[iIdx], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", iIdx, fPa[iIdx]));
                }
                ctlData.MoveIterator(-24);
            }
            // The second group is written to r+24..r+27, where PostEditFlowRate_200 expects values
            // 5 to 8.
            if (bPA24Vorgabe | bPA60Vorgabe)
            {
                ctlData.MoveIterator(+24);
                for (iIdx = 0; iIdx < 4; iIdx++)
                {
                    ctlData.AddString(fPa[iIdx + 4], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", iIdx, fPa[iIdx + 4]));
                }
                ctlData.MoveIterator(-28);
            }

            // The three texts start at r+28. Each is upper-cased, its 'P' characters become ',',
            // and it is written back in place. Example: "12p5" becomes "12,5".
            ctlData.MoveIterator(+28);
            for (iIdx = 0; iIdx < 3; iIdx++)
            {
                string str = ctlData.ExtractString();
                str = str.ToUpper();
                str = str.Replace(cWst, cDecPoint);
                ctlData.MoveIterator(-1);
                ctlData.AddString(str,2,0);
                System.Diagnostics.Trace.WriteLine(string.Format("PostEditNumber  {0}", str));
            }
            // The baud value is read, the following item is skipped, and the iterator goes back to
            // the baud item to overwrite it.
            int lBaudValue = ctlData.ExtractInt();
            ctlData.ExtractInt();
            // Only the low byte survives. Example: 450 (0x1C2) becomes 194 (0xC2).
            byte bdValue = (byte)lBaudValue;
            ctlData.MoveIterator(-2);
            ctlData.AddString((int)bdValue, 2, 0);
            return true;
        }
        // -------------------------------------- PreDownLoad Event  ------------------------------------------------------- ENDE


        // -------------------------------------- PostReadVersion Event ---------------------------------------------------- START
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The first item holds the version as a number and the second as text.
            CDataManager ctlData = new CDataManager(a_data);
            int nVersion = ctlData.ExtractInt();
            string sVersion = ctlData.ExtractString();
            IOperatingMode om = a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode;
            TTV4Action nAction = om.getAction();
            Trace.WriteLine("PostReadVersion: action "+nAction.ToString());
            
            // For a Read action, parameter 4 is set to 1 for versions 304 and above and to 0
            // below, the same rule UpdateAfterUpload_200 applies to the plant number.
            IBaseParameter wmzParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4];
            if (nAction == TTV4Action.Read)
                wmzParameter.intValue = (nVersion >= 304) ? 1 : 0;
            
            // Versionsnummerntausch (Modulversion eingelesen; Versionsnummer des Reglerabbildes angezeigt)
            if (nVersion < 300)
            {
                // Versions below 300 show the plain number. Example: 216 is shown as "216" instead
                // of the text read from the device.
                sVersion = nVersion.ToString();
            }
            // These reads only move the iterator; the InitIterator that follows makes the position
            // irrelevant.
            int nDummy = ctlData.ExtractInt();
            nDummy = ctlData.ExtractInt();
            nDummy = ctlData.ExtractInt();
            // The version text shown to the user is written into the second item.
            ctlData.InitIterator();
            ctlData.MoveIterator(+1);
            ctlData.AddString(sVersion,2,0);
            return true;
        }
        // -------------------------------------- PostReadVersion Event ---------------------------------------------------- ENDE

     
        // ------------------------------------- Divide Array coded Function Block Access to Single Variables --------- START
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Only the CO9 bytes are decoded here, and the other COs keep what ExtractCommonData
            // loaded. The conf data is refreshed only in online mode.
            int i;
            byte[][] byArr = Utility.CreateJaggedArray<byte[][]>(5, 3);
            CDataManager ctlData = new CDataManager(a_data);
            CObject5573_1_210 obj = new CObject5573_1_210();
            obj.ExtractCommonData(ref ctlData);
            ctlData.InitIterator();
            // The CO9 hex string is item 334 from the start, and the item after it is skipped.
            ctlData.MoveIterator(334);
            string BitArry = ctlData.ExtractString();
            ctlData.ExtractInt();
            // Online mode decides at the end whether UpdateConfData runs.
            bool bIsOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", BitArry));
            Utility.FillArray2<byte>(byArr, 0, 5, 3);
            // Two hex characters make one byte, and a trailing odd character is ignored. At most
            // 15 bytes fit the 5 by 3 array, so a longer string makes the indexing throw.
            int nLength = BitArry.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));
            for (i = 0; i < nLength; i++)
            {
                string str = BitArry.Substring(i * 2, 2);
                // Example: "0A1B" gives byArr[0][0] = 0x0A and byArr[0][1] = 0x1B.
                byArr[(i / 3)][(i % 3)] = Convert.ToByte(str, 16);
            }
            // Only the first three bytes become CO9's function bytes; the rest are decoded but not
            // used.
            Array.Copy(byArr[0], obj.conf.info[CGlobals.CO9], 3);
            obj.setup_co_daten();
            ctlData.InitIterator();
            // From the first item, each function block value is written per CO in a fixed order:
            // CO1, CO2, CO4, CO5, CO6, CO7 and CO9. Before each write, EnableLock is turned on
            // when GetState reports the block as not active.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO1, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO2, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO4, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO5, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO6, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, obj.GetInfoInt(CGlobals.CO7, i)));
                ctlData.EnableLock(!obj.GetState(CGlobals.CO7, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, obj.GetInfoInt(CGlobals.CO9, i)));
                ctlData.EnableLock(!obj.GetState(CGlobals.CO9, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            // Five items after the last function block the sensor data begins.
            ctlData.MoveIterator(+5);
            obj.UpdateFuehlerData(ref ctlData);

            // In offline mode the conf data is not rewritten here.
            if (bIsOnlineMode)
            {
                obj.UpdateConfData(ref ctlData);
            }
            return true;
        }

        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // This variant decodes the function bytes of all eight COs and uses the trailing flag
            // instead of online mode to decide on UpdateConfData.
            int i;
            // Eight rows of three bytes take the 48-character string built by
            // CheckBeforeDownload_190.
            byte[][] byArr = Utility.CreateJaggedArray<byte[][]>(8, 3);
            CDataManager ctlData = new CDataManager(a_data);
            CObject5573_1_210 obj = new CObject5573_1_210();
            obj.ExtractCommonData(ref ctlData);
            ctlData.InitIterator();
            // As in the Ex variant, the hex string is item 334.
            ctlData.MoveIterator(334);
            string BitArry = ctlData.ExtractString();
            // Any nonzero value in the item after the string counts as set.
            bool NewLogger = ctlData.ExtractInt() != 0;
            System.Diagnostics.Trace.WriteLine(string.Format(">>>> PostEditFBArray BitArry={0} >>", BitArry));
            Utility.FillArray2<byte>(byArr, 0, 8, 3);
            int nLength = BitArry.Length / 2;
            Trace.WriteLine(string.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));
            // Pairs of hex characters fill the rows in order; a string longer than 48 characters
            // would overflow the array.
            for (i = 0; i < nLength; i++)
            {
                string str = BitArry.Substring(i * 2, 2);
                byArr[(i / 3)][(i % 3)] = Convert.ToByte(str, 16);
            }
            // Row i goes to CO_Index[i], the same CO order CheckBeforeDownload_190 used to pack
            // the bytes.
            int[] CO_Index = new int[] { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; i++)
            {
                Array.Copy(byArr[i], obj.conf.info[CO_Index[i]], 3);
            }
            obj.setup_co_daten();
            ctlData.InitIterator();
            // The write order and the lock rule are the same as in PostEditFBArrayEx_210.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO1, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO2, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO4, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO5, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                ctlData.EnableLock(!obj.GetState(CGlobals.CO6, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, obj.GetInfoInt(CGlobals.CO7, i)));
                ctlData.EnableLock(!obj.GetState(CGlobals.CO7, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, obj.GetInfoInt(CGlobals.CO9, i)));
                ctlData.EnableLock(!obj.GetState(CGlobals.CO9, i));
                ctlData.AddString(obj.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            // The sensor data starts five items after the last function block.
            ctlData.MoveIterator(+5);
            obj.UpdateFuehlerData(ref ctlData);
            // UpdateConfData runs only when the flag read from the item list is set.
            if (NewLogger)
            {
                obj.UpdateConfData(ref ctlData);
            }
            return true;
        }
        // ------------------------------------- Divide Array coded Function Block Access to Single Variables --------- ENDE

        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The first item selects the mode and the second holds the flags, which are written
            // back and copied to g_intSonderFlags_200.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();

            int nWahl = ctlData.ExtractInt();
            int nData = ctlData.ExtractInt();
            // With a selection of 0, bit 5 (32) is cleared when set, and the flags stay as they
            // are otherwise. Example: flags 0x23 become 0x03.
            if (0 == nWahl)
            {
                if ((nData & 32) == 0)
                {
                    nData |= nWahl;
                }
                else
                {
                    nData &= (~32);
                }
            }

            else
            {
                // A nonzero selection is ORed in. Example: selection 32 and flags 3 give 35.
                nData |= nWahl;
            }

            // The iterator steps back one item, so the result replaces the flags it was read from.
            ctlData.MoveIterator(-1);
            ctlData.AddString(nData, 2, 0);
            CGlobals.g_intSonderFlags_200 = nData;
            return true;
        }

        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // nBitPos maps a list index to a bit number; index 9 gives bit 8, index 10 bit 9 and
            // index 16 bit 14. The -1 entry is never used here.
            int[] nBitPos = new int[] { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            int nData = ctlData.ExtractInt();
            // Items 1 to 3 get bits 8, 14 and 9 of the value in item 0 as 1 or 0. Example: 0x0100
            // writes 1, 0, 0.
            ctlData.AddString((nData & (1 << nBitPos[9])) != 0 ? 1 : 0, 2, 0);
            ctlData.AddString((nData & (1 << nBitPos[16])) != 0 ? 1 : 0, 2, 0);
            ctlData.AddString((nData & (1 << nBitPos[10])) != 0 ? 1 : 0, 2, 0);
            // Item 4 is skipped. Items 5 to 7 get bit 8 again and bits 12 and 13.
            ctlData.MoveIterator(+1);
            ctlData.AddString((nData & (1 << nBitPos[9])) != 0 ? 1 : 0, 2, 0);
            ctlData.AddString((nData & 0x1000) != 0 ? 1 : 0, 2, 0);
            ctlData.AddString((nData & 0x2000) != 0 ? 1 : 0, 2, 0);
            return true;
        }

        // ------------------------------------- Schleichmengenbegrenzung --------- START
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Layout: item 0 value, item 2 text, item 3 bit index, item 4 flags, item 6 second
            // flag word, followed by pairs of item text and name.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            CComboEditDlg comboDialog = new CComboEditDlg();
            // Item 1 is skipped after the value.
            string sValue = ctlData.ExtractString();
            ctlData.ExtractString();
            string sVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string sText = ctlData.ExtractString();
            int nBit = ctlData.ExtractInt();
            int nFlags = ctlData.ExtractInt();
            ctlData.ExtractInt();
            // The second flag word is stored globally at once and written back to item 6 at the
            // end.
            CGlobals.g_intSonderFlags2_200 = ctlData.ExtractInt();
            int nCount = 0;
            string sItem, sName;
            bool bOk = false;
            // Below version 200 there is one dialog. Its two pairs start four items later, and
            // duplicate keys are ignored silently.
            if (int.Parse(sVersion) < 200)
            {
                ctlData.MoveIterator(+4);
                // The counter runs 4, 2, 0, so exactly two pairs are read.
                for (nCount = 4; nCount != 0; nCount -= 2)
                {
                    sItem = ctlData.ExtractString();
                    sName = ctlData.ExtractString();
                    try
                    {
                        comboDialog.m_dataMap.Add(sItem, sName);
                        if (string.Compare(sName, sValue) == 0)
                        {
                            bOk = true;
                        }
                    }
                    catch (System.ArgumentException) { }
                }
                if (!bOk)
                {
                    int.Parse(sValue);
                }
                // The dialog preselects the current value; the value changes only when the dialog
                // returns true.
                comboDialog.m_strChoice = string.Format("{0}", sValue);
                comboDialog.m_strText = string.Format("{0}", sText);
                comboDialog.ShowDialog();
                if (comboDialog.DialogResult == true)
                {
                    sValue = string.Format("{0}", comboDialog.m_strChoice);
                }
            }
            else
            {
                // From version 200 on, the two pairs follow at once, and a duplicate key shows the
                // error.
                for (nCount = 4; nCount != 0; nCount -= 2)
                {
                    sItem = ctlData.ExtractString();
                    sName = ctlData.ExtractString();
                    try
                    {
                        comboDialog.m_dataMap.Add(sItem, sName);
                        if (string.Compare(sName, sValue) == 0)
                        {
                            bOk = true;
                        }
                    }
                    catch (System.ArgumentException ex)
                    {
                        MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                    }
                }
                comboDialog.m_strChoice = string.Format("{0}", sValue);
                comboDialog.m_strText = string.Format("{0}", sText);
                comboDialog.ShowDialog();
                if (comboDialog.DialogResult == true)
                {
                    sValue = string.Format("{0}", comboDialog.m_strChoice);
                    // A nonzero choice clears bit 0 of the second flag word and ends the edit.
                    if (int.Parse(sValue) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= ~1;
                    }
                    else
                    {
                        // A choice of 0 sets bit 0 and opens a second dialog for the single bit
                        // nBit of the flags, using the next two pairs.
                        CGlobals.g_intSonderFlags2_200 |= 1;
                        // The bit is preselected as "1" or "0". Example: nBit 3 and flags 0x08
                        // give "1".
                        string sBit = string.Format("{0}", (nFlags & (1 << nBit)) != 0 ? 1 : 0);
                        bOk = false;
                        comboDialog = new CComboEditDlg();
                        comboDialog.m_dataMap.Clear();
                        for (nCount = 4; nCount != 0; nCount -= 2)
                        {
                            sItem = ctlData.ExtractString();
                            sName = ctlData.ExtractString();
                            try
                            {
                                comboDialog.m_dataMap.Add(sItem, sName);
                                if (string.Compare(sName, sBit) == 0)
                                {
                                    bOk = true;
                                }
                            }
                            catch (System.ArgumentException ex)
                            {
                                MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                            }
                        }
                        comboDialog.m_strChoice = string.Format("{0}", sBit);
                        comboDialog.m_strText = string.Format("{0}", sText);
                        comboDialog.ShowDialog();
                        if (comboDialog.DialogResult == true)
                        {
                            sBit = string.Format("{0}", comboDialog.m_strChoice);
                            // The chosen bit is set or cleared in the flags, which are written
                            // back to item 4.
                            if (int.Parse(sBit) == 0)
                            {
                                nFlags &= ~(1 << nBit);
                            }
                            else
                            {
                                nFlags |= 1 << nBit;
                            }
                            ctlData.InitIterator();
                            ctlData.MoveIterator(+4);
                            ctlData.AddString(nFlags, 2, 0);
                        }
                    }
                }
            }
            // The final value goes to item 0 and the second flag word to item 6.
            ctlData.InitIterator();
            ctlData.AddString(sValue, 2, 0);
            ctlData.MoveIterator(+5);
            ctlData.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            return true;
        }

        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Turns the raw value into its display name: the value is compared with the second
            // string of each pair, and the first string of the matching pair is returned. Example:
            // for the pair (A, B), the value B gives A.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            string sValue = ctlData.ExtractString();
            ctlData.ExtractString();
            string sVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            // The count is overwritten below, since exactly two pairs are always compared.
            int nCount = ctlData.GetCount();
            // Pairs start at item 3 from version 200 on and at item 7 below it.
            ctlData.MoveIterator(+1);
            if (int.Parse(sVersion) < 200)
            {
                ctlData.MoveIterator(+4);
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }
            string sItem = "";
            string sName = "";
            bool bOk = false;
            for (; nCount != 0; nCount -= 2)
            {
                sItem = ctlData.ExtractString();
                sName = ctlData.ExtractString();
                if (sName.CompareTo(sValue) == 0)
                {
                    bOk = true;
                    break;
                }
            }
            // Without a match the raw value is returned unchanged.
            if (bOk)
            {
                sValue = sItem;
            }
            // An iconIndex of -1 means no icon is shown.
            return new TConvertInResult() { iconIndex = -1, Value = sValue };
        }

        public static string ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Works the other way round from ConvertSchleichMengBegrToProcessed: the first string
            // of each pair is compared with the value, and the second one is returned. The layout
            // and the version rule are the same.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            string sValue = ctlData.ExtractString();
            ctlData.ExtractString();
            string sVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            int nCount = ctlData.GetCount();
            ctlData.MoveIterator(+1);
            if (int.Parse(sVersion) < 200)
            {
                ctlData.MoveIterator(+4);
                nCount = 4;
            }
            else
            {
                nCount = 4;
            }
            string sItem = "";
            string sName = "";
            bool bOk = false;
            for (; nCount != 0; nCount -= 2)
            {
                sItem = ctlData.ExtractString();
                sName = ctlData.ExtractString();
                if (sItem.CompareTo(sValue) == 0)
                {
                    bOk = true;
                    break;
                }
            }
            if (bOk)
            {
                sValue = sName;
            }
            // A value that matches no pair is returned as it is.
            return sValue;
        }

        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The selection and the flags follow the common data. A nonzero selection clears bit 1
            // (value 2), and 0 sets it. Example: selection 0 and flags 4 give 6.
            CDataManager ctlData = new CDataManager(a_data);
            CObject5573_1_210 obj = new CObject5573_1_210();
            obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            obj.ExtractCommonData(ref ctlData);
            int nWahl = ctlData.ExtractInt();
            int nData = ctlData.ExtractInt();
            // Bit 1 is cleared only when it is set, which has the same result as clearing it in
            // every case.
            if (nWahl != 0)
            {
                if ((nData & 2) != 0)
                {
                    nData &= ~2;
                }
            }
            else
            {
                nData |= 2;
            }
            // The global copy is updated before the CO data is derived, so the CO setup sees the
            // new flags.
            CGlobals.g_intSonderFlags_200 = nData;
            // UpdateCommonData writes the derived common data, and the flags go one item after the
            // point where it stops.
            obj.setup_co_daten();
            obj.UpdateCommonData(ref ctlData);
            ctlData.MoveIterator(+1);
            ctlData.AddString(nData, 2, 0);
            return true;
        }

        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Layout: item 1 value, item 3 bit index, item 4 flags, item 6 count, and from item 7
            // on as many target items as the count says.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            ctlData.ExtractFloat();
            float fVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int nValue = ctlData.ExtractInt();
            // From version 200 on, a value of 0 leaves everything unchanged.
            if (nValue == 0 && fVersion >= 200f)
            {
                return true;
            }
            // Item 2 is skipped and item 5 is read but ignored.
            ctlData.MoveIterator(+1);
            int nBit = ctlData.ExtractInt();
            int nFlags = ctlData.ExtractInt();
            ctlData.ExtractInt();
            int nAnzahl = ctlData.ExtractInt();
            // From version 200 on, the value copied to the targets is the state of bit nBit in the
            // flags, not the raw value. Below 200 the raw value is used, and any nonzero value
            // sets the bit.
            if (fVersion >= 200f)
            {
                nValue = (nFlags & (1 << nBit)) != 0 ? 1 : 0;
            }
            // A count of 0 or less writes no targets.
            for (int i = 0; i < nAnzahl; i++)
            {
                ctlData.AddString(nValue, 2, 0);
            }
            // The bit follows the value. Example: nBit 2, value 1 and flags 0 give flags 4.
            if (nValue == 0)
            {
                nFlags &= ~(1 << nBit);
            }
            else
            {
                nFlags |= 1 << nBit;
            }
            // Item 2 gets the bit as 1 or 0 and item 4 the whole flags; the last move has no
            // effect on the items.
            ctlData.InitIterator();
            ctlData.MoveIterator(+2);
            ctlData.AddString((nFlags & (1 << nBit)) != 0 ? 1 : 0, 2, 0);
            ctlData.MoveIterator(+1);
            ctlData.AddString(nFlags, 2, 0);
            ctlData.MoveIterator(+2);
            return true;
        }
        // ------------------------------------- Schleichmengenbegrenzung --------- ENDE

        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 holds the special flags and item 1 is skipped. Item 2 receives only bit 5 (32
            // or 0).
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            int nData = ctlData.ExtractInt();
            ctlData.ExtractInt();
            int nUserLevel = a_applicationInfo.getDatabase().userLevel;
            // nBit5 is 32 when bit 5 of the flags is set and 0 otherwise.
            int nBit5 = (nData & 32) != 0 ? 32 : 0;
            // User levels 1 and 3 set g_intExtKurzAdap_200 to 1, which also sets bit 0 of the
            // flags; other levels leave bit 0 as it is.
            CGlobals.g_intExtKurzAdap_200 = (nUserLevel == 1 || nUserLevel == 3) ? 1 : 0;
            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                nData |= CGlobals.g_intExtKurzAdap_200;
            }
            // Example: flags 0x20 at level 3 put 32 into item 2 and 0x21 into item 0.
            ctlData.AddString(nBit5, 2, 0);
            ctlData.InitIterator();
            ctlData.AddString(nData, 2, 0);
            return true;
        }

        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // After a write, the tariff switch value is normalized: 0x81 and 0x82 become 0x80,
            // 0x01 and 0x02 become 0x00, and other values stay, though they are still stored
            // globally.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            CGlobals.g_intTarifUmSchaltung_200 = ctlData.ExtractInt();
            // Only the low two bits are dropped, and only for these exact values, so bit 7
            // survives.
            if ((CGlobals.g_intTarifUmSchaltung_200 == 0x81) || (CGlobals.g_intTarifUmSchaltung_200 == 0x82))
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                ctlData.MoveIterator(-1);
                ctlData.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if ((CGlobals.g_intTarifUmSchaltung_200 == 0x01) || (CGlobals.g_intTarifUmSchaltung_200 == 0x02))
            {
                // The normalized value replaces the item it was read from.
                CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                ctlData.MoveIterator(-1);
                ctlData.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            return true;
        }

        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Only the first item is read; no item is changed.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            ctlData.ExtractString();
            return true;
        }

        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 is stored as the second special flag word, and bit 0 of it is written to item
            // 1.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            CGlobals.g_intSonderFlags2_200 = ctlData.ExtractInt();
            // Example: 0x05 writes 1 into item 1.
            ctlData.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);
            return true;
        }

        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Items 0 and 1 hold start and stop, which are also stored globally.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            CGlobals.g_intStartZeit_200 = ctlData.ExtractInt();
            CGlobals.g_intStopZeit_200 = ctlData.ExtractInt();
            // The lock is enabled at the item after start and stop only when the two differ.
            ctlData.EnableLock(CGlobals.g_intStartZeit_200 != CGlobals.g_intStopZeit_200);
            return true;
        }

        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 chooses the limit and item 1 holds the value, which is truncated toward zero.
            // Example: 12.9 is stored as 12.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            int nWahl = ctlData.ExtractInt();
            double fWert = ctlData.ExtractFloat();
            // Nonzero selects the flow limit and 0 the power limit; PostEditFlowRate_200 also
            // fills both from the PA values.
            if (nWahl != 0)
            {
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fWert;
            }
            else
            {
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fWert;
            }
            return true;
        }

        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Same layout as PostEditSchleichMengBegr, but the version comes from item 0 instead
            // of the database, and item 5 is kept and written back.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            float fVersion = (float)ctlData.ExtractFloat();
            int nValue = ctlData.ExtractInt();
            // From version 200 on, a nonzero value leaves everything unchanged, the opposite of
            // the edit handler, which stops on 0.
            if (nValue != 0 && fVersion >= 200f)
            {
                return true;
            }
            // Item 2 is skipped; then the bit index, the flags, the second flag word and the count
            // follow.
            ctlData.MoveIterator(+1);
            int nBit = ctlData.ExtractInt();
            int nFlags = ctlData.ExtractInt();
            // This value is written back unchanged to item 5 after the flags.
            int nFlags2 = ctlData.ExtractInt();
            int nAnzahl = ctlData.ExtractInt();
            if (fVersion >= 200f)
            {
                nValue = (nFlags & (1 << nBit)) != 0 ? 1 : 0;
            }
            for (int i = 0; i < nAnzahl; i++)
            {
                ctlData.AddString(nValue, 2, 0);
            }
            if (nValue == 0)
            {
                nFlags &= ~(1 << nBit);
            }
            else
            {
                nFlags |= 1 << nBit;
            }
            ctlData.InitIterator();
            ctlData.MoveIterator(+2);
            ctlData.AddString((nFlags & (1 << nBit)) != 0 ? 1 : 0, 2, 0);
            ctlData.MoveIterator(+1);
            ctlData.AddString(nFlags, 2, 0);
            // The iterator stands at item 5 after the flags, so the second flag word goes back to
            // where it was read.
            ctlData.AddString(nFlags2, 2, 0);
            return true;
        }

        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Any exception is shown in a message box, and the edit is reported as failed.
            try
            {
                Trace.WriteLine(string.Format(">>> PostEditWMZ1ReadingMode_190 >>>"));
                CDataManager ctlData = new CDataManager(a_data);
                CObject5573_1_210 obj = new CObject5573_1_210();
                obj.ExtractCommonData(ref ctlData);
                obj.setup_co_daten();
                obj.UpdateCommonData(ref ctlData);
                // The two values follow the point where UpdateCommonData stops. The version item
                // keeps only its low four bits, so for example 0x31 becomes 1.
                int nWMZ = ctlData.ExtractInt();
                int nWMZVersion = ctlData.ExtractInt();
                // The masked version replaces the item it was read from.
                nWMZVersion &= 0x0F;
                ctlData.MoveIterator(-1);
                ctlData.AddString(nWMZVersion, 0, 0x4004);
                // The next item is locked unless the model is 2, the version nibble is 1 and CO6
                // F10 is set.
                ctlData.EnableLock(!((nWMZ == 2) && (nWMZVersion == 1) && obj.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("PostEditWMZ1ReadingMode_190: " + ex.Message);
                return false;
            }
        }

        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Items 0 to 2 hold the high flag, the mode and the current value; the current value
            // is also stored globally.
            try
            {
                CDataManager ctlData = new CDataManager(a_data);
                ctlData.InitIterator();
                bool bHIGH = ctlData.ExtractInt() != 0;
                int nMod = ctlData.ExtractInt();
                int nInMod = ctlData.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nInMod;
                // With the high flag set, the low bytes of mode and value are ORed into item 2.
                // Example: 0x80 and 0x02 give 0x82.
                if (bHIGH)
                {
                    // Only the low byte of each operand counts, so the result is never above 255.
                    nInMod = ((byte)nMod | (byte)CGlobals.g_intTarifUmSchaltung_200);

                    ctlData.MoveIterator(-1);
                    ctlData.AddString(nInMod, 2, 0);
                }
                else if ((CGlobals.g_intTarifUmSchaltung_200 == 0x81) || (CGlobals.g_intTarifUmSchaltung_200 == 0x82))
                {
                    // Without the high flag, the same normalization as
                    // PostWriteWMZ1TarUmSchaltung_200 applies.
                    CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                    ctlData.MoveIterator(-1);
                    ctlData.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                else if ((CGlobals.g_intTarifUmSchaltung_200 == 0x01) || (CGlobals.g_intTarifUmSchaltung_200 == 0x02))
                {
                    CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                    ctlData.MoveIterator(-1);
                    ctlData.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("PostEditWMZ1TarUmSchaltung_190: " + ex.Message);
                return false;
            }
        }


        // ------------------------------------- Divide Array coded PA-Parameter to Single Variables --------- START
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Spreads the eight download values back into the PA slots. It is the counterpart of
            // the block in CheckBeforeDownload_190 that gathers them at r+20..r+27.
            bool bPA17Vorgabe = false;
            bool bPA24Vorgabe = false;
            bool bPA25Vorgabe = false;
            bool bPA60Vorgabe = false;
            bool bPA72Vorgabe = false;
            int i;
            double[] fPa = new double[8];
            CDataManager ctlData = new CDataManager(a_data);
            CObject5573_1_210 obj = new CObject5573_1_210();
            obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            obj.ExtractCommonData(ref ctlData);
            obj.setup_co_daten();
            // The same CO5 and CO6 bits as in the download decide which slots are filled.
            bPA17Vorgabe = obj.GetInfo(CGlobals.CO5, 10);
            bPA24Vorgabe = obj.GetInfo(CGlobals.CO5, 11);
            bPA25Vorgabe = obj.GetInfo(CGlobals.CO5, 13);
            bPA60Vorgabe = obj.GetInfo(CGlobals.CO6, 11);
            bPA72Vorgabe = obj.GetInfo(CGlobals.CO6, 12);
            // This read only advances the iterator past the item after the common data.
            int nArrayLength = ctlData.ExtractInt();


            bool bIsOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            // Any nonzero value in the next item counts as set.
            bool bLogger = ctlData.ExtractInt() != 0;
            // The values are spread in online mode, or when that item is 0. Otherwise only a trace
            // is written.
            if (bIsOnlineMode || !bLogger)
            {
                // Call the position after the flag p. The eight values are read from p+20..p+27;
                // they are read as float, so a double value loses precision.
                ctlData.MoveIterator(+20);
                for (i = 0; i < 8; i++)
                {
                    fPa[i] = (float)ctlData.ExtractFloat();
                    System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, fPa[i]));
                }
                // The second and sixth values also set the power and flow limits, truncated to
                // int.
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)fPa[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)fPa[5];
                // Reading ends at p+28, so 28 steps back return to p.
                ctlData.MoveIterator(-28);
                // PA17 gets values 1 to 4 at p..p+3, and the iterator returns to p.
                if (bPA17Vorgabe == true)
                {
                    for (i = 0; i < 4; i++)
                    {
                        ctlData.AddString(fPa[i], 2, 0);
                    }
                    ctlData.MoveIterator(-4);
                }
                // PA24 gets values 5 to 8 at p+4..p+7, and with PA25 also set, values 1 to 4 go to
                // p+8..p+11.
                if (bPA24Vorgabe == true)
                {
                    ctlData.MoveIterator(+4);
                    for (i = 0; i < 4; i++)
                    {
                        ctlData.AddString(fPa[i + 4], 2, 0);
                    }
                    ctlData.MoveIterator(-8);
                    if (bPA25Vorgabe == true)
                    {
                        ctlData.MoveIterator(+8);
                        for (i = 0; i < 4; i++)
                        {
                            ctlData.AddString(fPa[i], 2, 0);
                        }
                        ctlData.MoveIterator(-12);
                    }
                }
                else if (bPA60Vorgabe == true)
                {
                    // PA60 gets values 5 to 8 at p+12..p+15 only when PA24 is not set. This
                    // handler never writes the PA72 slot.
                    ctlData.MoveIterator(+12);
                    for (i = 0; i < 4; i++)
                    {
                        ctlData.AddString(fPa[i + 4], 2, 0);
                    }
                    ctlData.MoveIterator(-16);
                }
                return true;
            }
            // The trace is the only action in this case; the items are left unchanged.
            System.Diagnostics.Trace.WriteLine(string.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", bPA17Vorgabe, bPA24Vorgabe, bPA60Vorgabe, bPA72Vorgabe, bLogger));
            return true;
        }
        // ------------------------------------- Divide Array coded PA-Parameter to Single Variables --------- END

        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Any exception is shown in a message box, and the edit is reported as failed.
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager ctlData = new CDataManager(a_data);
                CObject5573_1_210 obj = new CObject5573_1_210();
                obj.ExtractCommonData(ref ctlData);
                obj.setup_co_daten();
                obj.UpdateCommonData(ref ctlData);
                // The new and the previous model code follow the common data.
                int nModel = ctlData.ExtractInt();
                int nModelAlt = ctlData.ExtractInt();
                // A model outside 2 to 5 is rejected, and the previous model is written into item
                // 142. Example: 7 with previous 3 puts 3 back.
                if (nModel < 2 || nModel > 5)
                {
                    ctlData.InitIterator();
                    ctlData.MoveIterator(142);
                    ctlData.AddString(nModelAlt, 2, 1);
                    nModel = nModelAlt;
                }
                // The version is read from item 145, since 143 + 2 = 145.
                ctlData.InitIterator();
                ctlData.MoveIterator(143);
                ctlData.MoveIterator(+2);
                int nWMZVersion = ctlData.ExtractInt();
                // The item after the version is locked unless the model is 2, the version is 1 and
                // CO6 F10 is set.
                ctlData.EnableLock(!((nModel == 2) && (nWMZVersion == 1) && obj.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("PostEditWMZ1ModelCode_190: " + ex.Message);
                return false;
            }
        }

        // ------------------------------------- Divide Array coded M2Param Variable to Single Variables  --------- START
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Shuffles the nine hot water values between the first group and the mixer or plain
            // slot. The direction depends on the logger flag that follows the common data.
            bool bCo4Active = true;
            int i;
            float[] fPa = new float[9];
            CDataManager ctlData = new CDataManager(a_data);
            CObject5573_1_210 obj = new CObject5573_1_210();
            obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            obj.ExtractCommonData(ref ctlData);
            obj.setup_co_daten();
            bool bPA66Vorgabe = obj.GetInfo(CGlobals.CO9, CGlobals.F08);
            // WWmitMischer decides whether the second slot starts 9 or 18 items after the first
            // group.
            bCo4Active = obj.WWmitMischer();
            bool bIsOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            // Any nonzero value counts as set. Call the position after this flag s.
            bool bLogger = ctlData.ExtractInt() != 0;
            System.Diagnostics.Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bCo4Active.ToString());
            int nCount = 0;
            // When the flag is set, the nine values at s+18 (mixer) or s+9 (plain) are copied to
            // s..s+8, the same move CheckBeforeDownload_190 makes.
            if (bLogger)                                                                                // M2-Parameter übernehmen
            {
                if (bCo4Active == true)
                {
                    ctlData.MoveIterator(+18);                                           // WW-Gruppe mit Mischer
                    nCount = 18;
                }
                else
                {
                    ctlData.MoveIterator(+9);                                           // Nur WW-Gruppe ohne Mischer
                    nCount = 9;
                }
                for (i = 0; i < 9; i++)                                                 // WW-Gruppe lesen
                {
                    fPa[i] = (float)ctlData.ExtractFloat();
                }
                // Reading ends at s+nCount+9, so this step goes back to s.
                ctlData.MoveIterator(-nCount - 9);
                for (i = 0; i < 9; i++)                                                 // WW-Gruppe schreiben
                {
                    ctlData.AddString(fPa[i], 2, 0);
                }
            }
            else                                                                        // M2-Parameter aneinanderreihen
            {
                // When the flag is clear, the values at s..s+8 are copied out: to s+18..s+26 with
                // a mixer, or to s+9..s+17 without one.
                for (i = 0; i < 9; i++)                                                 // WW-Gruppe lesen
                {
                    fPa[i] = (float)ctlData.ExtractFloat();
                }
                // Reading left the iterator at s+9, so a further 9 reaches the mixer slot and 0
                // reaches the plain slot.
                if (bCo4Active == true)
                {
                    ctlData.MoveIterator(+9);                                          // WW-Gruppe von einem Mischer
                }
                else
                {
                    ctlData.MoveIterator(+0);                                           // WW-Gruppe ohne Mischer
                }
                for (i = 0; i < 9; i++)                                                 // WW-Gruppe schreiben
                {
                    ctlData.AddString(fPa[i], 2, 0);
                }
            }           
            return true;
        }
        // ------------------------------------- Divide Array coded M2Param Variable to Single Variables  --------- ENDE



        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Returns success without touching any item.
            return true;
        }

        // ------------------------------------- Divide Array coded Vorrangregelkreis to Single Variables  --------- START
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Keys are bit masks: 1 = RK1, 2 = RK2, 4 = RK3 and 8 = TWW. Every combination from 1
            // to 15 has its label.
            Dictionary<string, string> dict = new Dictionary<string, string> { { "1", "RK1" }, { "2", "RK2" }, { "3", "RK1 + RK2" }, { "4", "RK3" }, { "5", "RK1 + RK3" }, { "6", "RK2 + RK3" }, { "7", "RK1 + RK2 + RK3" }, { "8", "TWW" }, { "9", "RK1 + TWW" }, { "10", "RK2 + TWW" }, { "11", "RK1 + RK2 + TWW" }, { "12", "RK3 + TWW" }, { "13", "RK1 + RK3 + TWW" }, { "14", "RK2 + RK3 + TWW" }, { "15", "RK1 + RK2 + RK3 + TWW" } };
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            string sVorang = ctlData.ExtractString();

            int nLimit = 0;
            // The image is built from the current items, and RENVOTIX_220 returns in nLimit the
            // mask of circuits allowed as priority.
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXRangeVorrangRegelkreisBestimmen(ref reglerAbbild, ref nLimit);
            CComboEditDlg comboDialog = new CComboEditDlg();
            // Only non-empty subsets of nLimit are offered. Example: nLimit 5 offers 1 "RK1", 4
            // "RK3" and 5 "RK1 + RK3", and nLimit 0 offers nothing.
            for (int i = 0; i <= nLimit; i++)
            {
                // The dialog map takes the label as key and the number as value, the reverse of
                // the pairs in EditSchleichMengBegr. A nLimit above 15 would ask for a key the
                // dictionary does not hold.
                if ((i & nLimit) > 0 && (i&~nLimit) == 0)
                    comboDialog.m_dataMap.Add(dict[i.ToString()], i.ToString());
            }
            // The dialog preselects the stored value and shows the first item's name as its text.
            comboDialog.m_strChoice = string.Format("{0}", sVorang);
            comboDialog.m_strText = string.Format("{0}", a_data[0].name);
            if (comboDialog.ShowDialog() == true)
            {
                sVorang = string.Format("{0}", comboDialog.m_strChoice);
            }
            // The value stays unchanged unless the dialog returns true, and it replaces item 0.
            ctlData.MoveIterator(-1);
            ctlData.AddString(sVorang, 2, 0);
            return true;
        }

        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Display conversion: item 0 holds the raw value, item 1 its item text, and pairs of
            // display text and raw value follow from item 2.
            CDataManager ctlData = new CDataManager(a_data);
            TConvertInResult stGroupInd = new TConvertInResult();
            // The icon is taken from the second item and kept even when the conversion fails.
            stGroupInd.iconIndex = a_data[1].iconIndex;
            try
            {
                string sItem = "";
                string sValueTemp, sValue;
                int nCount;
                bool bOk;
                ctlData.InitIterator();
                // strTemp only collects the values read; it does not change the result.
                sValueTemp = ctlData.ExtractString();
                sValue = ctlData.ExtractString();           // Itemstring
                string strTemp = sValueTemp + ", " + sValue;

                // The count covers every item, so after subtracting 2 only the pairs are left; a
                // trailing odd item is ignored.
                nCount = ctlData.GetCount();                // Anzahl der Parameter
                strTemp += nCount.ToString() + ", ";
                nCount -= 2;

                string strA = string.Empty;
                string strB = string.Empty;
                bOk = false;
                // The first pair whose second string equals the raw value wins, and its first
                // string is shown.
                while (nCount >= 2)
                {
                    strA = ctlData.ExtractString();          // einzelner Parameterstring
                    strB = ctlData.ExtractString();          // einzelner Itemstring
                    strTemp += "(" + strA + ", " + strB + "), ";
                    if (string.Compare(strB, sValueTemp) == 0)
                    {
                        bOk = true;
                        break;
                    }
                    nCount -= 2;
                }
                if (bOk)
                {
                    sItem = strA;
                }
                else
                {
                    // Without a match "Rk1" is shown, whatever the raw value was.
                    sItem = string.Format("{0}", "Rk1");
                }
                stGroupInd.Value = sItem;
            }
            catch (Exception eex)
            {
                // On an exception a message box is shown, and Value stays unset.
                MessageBox.Show(eex.Message + " " + eex.StackTrace);
            }
            return stGroupInd;
        }

        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Reverse conversion: item 0 holds the display text, and each following pair holds the
            // display text and the raw value.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            string sValue = ctlData.ExtractString();
            // After subtracting 1 for item 0, the remaining count must be even for the loop to
            // reach zero.
            int nCount = ctlData.GetCount();
            nCount--;

            string sItem, sValueTemp;
            sItem = sValueTemp = string.Empty;
            bool bOk = false;
            // The first pair whose first string matches wins.
            while (nCount != 0)										
            {
                sItem = ctlData.ExtractString();
                sValueTemp = ctlData.ExtractString();			
                if (string.Compare(sItem, sValue) == 0)
                {
                    bOk = true;
                    break;
                }
                nCount -= 2;
            }
            // A text without a match is returned unchanged.
            if (bOk)
            {
                sValue = sValueTemp;
            }
            return sValue;
        }

        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 is copied into item 1.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            int nData = ctlData.ExtractInt();
            ctlData.AddString(nData, 2, 0);
            return true;
        }

        // ------------------------------------- Divide Array coded Vorrangregelkreis to Single Variables  --------- ENDE


        // ------------------------------------- WW-Funktionsblock Aendern --------- START
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Finds the function block and the position of the changed parameter, then lets
            // RENVOTIX_220 apply the block change to an image built from the items and imports the
            // result.
            RENVOTIXAnbindung.Reglerabbild reglerAbbild;
            int i = 0;
            int nParameterNummer = 0;
            int nOldFBNummer = 0;

            // The changed parameter arrives as the first item and is removed from the caller's
            // list. The list must contain an item named STARTREGLERABBILD, because the search that
            // follows stops only at that marker.
            ITreeItem geaenderterParameter = a_data[0];
            a_data.RemoveAt(0);

            IBaseParameter geaenderteBaseParameter = (IBaseParameter)(geaenderterParameter);

            // Suche FB-Block Nummer und FB-Parameterposition
            while (a_data[i++].name != "STARTREGLERABBILD") ;
            // After the marker, the search looks for the item with the same id, skipping directory
            // table items and items whose cast to IBaseParameter fails.
            for (; i < a_data.Count; i++) // bis zum letzten Parameter suchen
            {
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    try
                    {
                        if (geaenderteBaseParameter.id == ((IBaseParameter)(a_data[i])).id)
                            break;
                    }
                    catch (Exception) { }
                }
            }
            // When no match exists, nothing is changed.
            if (i == a_data.Count)
                return true;
            nParameterNummer = 0;
            // The search walks back to the nearest directory item and counts the FBPARAMETERANFANG
            // markers on the way. Example: directory at 40, markers at 42 and 50, parameter at 55
            // give a count of 2.
            for (i = i - 1; i >= 0; i--)
            {
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                else if (a_data[i].name == "FBPARAMETERANFANG")
                    nParameterNummer++;
            }
            // The item right after the directory holds the block number as its name and must be
            // numeric; in the example it is item 41.
            nOldFBNummer = Convert.ToInt32(a_data[i + 1].name);
            reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // The image is built from the list without the removed item, so the block change works
            // on the stored values.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_220.QCAFBAendern(ref reglerAbbild, nOldFBNummer, nParameterNummer);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // The interlocks are already current, so the next post-upload pass skips them once.
            m_bVerriegelungenBerechnen = false;

            return true;
        }
        // ------------------------------------- WW-Funktionsblock Aendern --------- ENDE

        // ------------------------------------- Anlage Aendern --------- START
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The items are laid over a cold-start image, so bytes that no item covers keep their
            // cold-start values before the plant change.
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIX_220.RENVOTIXReglerKaltstart(ref reglerAbbild);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXAnlageAendern(ref reglerAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // The next post-upload pass skips one recomputation of the interlocks, since the
            // import has just brought the items up to date.
            m_bVerriegelungenBerechnen = false;

            return true;
        }
        // ------------------------------------- Anlage Aendern --------- ENDE

        // ------------------------------------- WW-Funktionsblock Parameter Aendern --------- START
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Like FB_Aendern, but it handles a single parameter of a block and passes three
            // numbers to RENVOTIX_220: block number, block parameter position and offset within
            // it.
            int i = 0;
            int nParameterNummer = 0;
            int nOldFBNummer = 0;
            int nOldParNummer = 0;

            // The changed parameter is moved from the front to the end of the list, so the search
            // after the marker always finds at least this copy.
            ITreeItem geaenderterParameter = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(geaenderterParameter);
            IBaseParameter geaenderteBaseParameter = (IBaseParameter)(geaenderterParameter);
            // A parameter whose only tree node lies under the hidden version directory is ignored.
            IList<IBaseTreeNode> lTreeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(geaenderteBaseParameter);
            // The prefix is matched with Contains on the node's full name.
            if ((lTreeNodes.Count == 1) && ((lTreeNodes[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO.")))
                return true;
            // Suche FB-Block Nummer und FB-Parameterposition
            while (a_data[i++].name != "STARTREGLERABBILD") ;
            // The search is the same as in FB_Aendern: from the STARTREGLERABBILD marker to the
            // first item with the same id.
            for (; i < a_data.Count; i++) // bis zum letzten Parameter suchen
            {
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE") == false)
                {
                    try
                    {
                        if (geaenderteBaseParameter.id == ((IBaseParameter)(a_data[i])).id)
                            break;
                    }
                    catch (Exception) { }
                }
            }
            // nParameterNummer counts the items between the parameter and its FBPARAMETERANFANG
            // marker. Example: marker at 60 and parameter at 63 give 2.
            while (a_data[i - nParameterNummer - 1].name != "FBPARAMETERANFANG")
                nParameterNummer++;

            // An offset above 20 is taken as outside a function block and ignored.
            if (nParameterNummer > 20)
                return true;
            // In the example, i becomes 59, one before the marker, and the loop starts at 58.
            i = i - nParameterNummer - 2;
            for (i = i - 1; i >= 0; i--)
            {
                if (a_data[i].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;
                else if (a_data[i].name == "FBPARAMETERANFANG")
                    nOldParNummer++;
            }
            // The loop has counted the markers before this block back to the directory, and the
            // item after the directory holds the block number.
            nOldFBNummer = Convert.ToInt32(a_data[i + 1].name);
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // Da nicht der gesamte FB, sondern nur sein Parameter geändert wird,
            // muss nur für diesen Parameter der Wert ins Abbild kopiert werden
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(geaenderterParameter, reglerAbbild, m_dbSPPTabelle);
            // Only the changed value was copied into the image, and RENVOTIX_220 applies the
            // parameter change to it.
            RENVOTIX_220.QCAFBParameterAendern(ref reglerAbbild, nOldFBNummer, nOldParNummer, nParameterNummer);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // The next post-upload pass skips one recomputation of the interlocks.
            m_bVerriegelungenBerechnen = false;

            return true;
        }
        // ------------------------------------- WW-Funktionsblock Parameter Aendern --------- ENDE

        // ------------------------------------- PA-Gruppe Parameter Aendern --------- START
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The edited item and its value are kept before the item leaves the list, so the
            // edited value is what goes into the image after it is built.
            ITreeItem geaenderterParameter = a_data[0];

            string geaendert = a_data[0].Value;

            // The image is built from the remaining items only; the edited item is not part of
            // a_data afterwards.
            a_data.RemoveAt(0);
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            // Whatever the image generation did to the item, the edited value is put back before
            // it is copied.
            geaenderterParameter.Value = geaendert;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(geaenderterParameter, reglerAbbild, m_dbSPPTabelle);
            // The interlocks are computed on the image and imported into the remaining items.
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            
            //incase out off range
            foreach (var item in a_data.Where(c => c is IBaseParameter && ((int)c.parameterFlags & (0x4 | 0x4000)) != 0 && ((int)c.parameterFlags & 8) == 0))
            {
                // Parameters with flag 0x4 or 0x4000 set and flag 8 clear are clamped to their
                // range. Example: maximum 90 and value 95 give 90, and a trace line is written.
                bool grenzwertUeberschritten = false;
                if (item.doubleValue > item.maxValue)
                {
                    item.doubleValue = item.maxValue;
                    grenzwertUeberschritten = true;
                }
                else if (item.doubleValue < item.minValue)
                {
                    item.doubleValue = item.minValue;
                    grenzwertUeberschritten = true;
                }

                if (grenzwertUeberschritten)
                {
                    Trace.WriteLine("Parameter " + item.name + " : wurde begrenzt ###############################################");
                }
            }

            return true;
        }

        // Default-Werte für neue Parameter
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Für den Parameter liegt noch kein Defaultwert vor, dann alle Parameter in einem Rutsch auslesen.
                int Id = ((IBaseParameter)(a_data[0])).id;
                // The defaults are built once for all items of this first call and then cached;
                // later calls only look up ids.
                if (m_dDefaults == null)
                {
                    m_dDefaults = new Dictionary<int, string>();
                    // The SPP table is loaded on demand, as in UpdateAfterUpload_200.
                    if (m_dbSPPTabelle == null)
                        SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());
                    RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    // Defaults come first from a full cold-start image read through
                    // DefaultWerteAuslesen.
                    RENVOTIX_220.RENVOTIXReglerKaltstart(ref reglerAbbild); //komplettes KS-Abbild erzeugen
                    RENVOTIXAnbindung.DefaultWerteAuslesen(a_data, reglerAbbild, m_dbSPPTabelle, m_dDefaults);
                    // Item 0 is skipped. The other parameter items add their current value only
                    // when DefaultWerteAuslesen did not already supply their id.
                    for (int i = 1; i < a_data.Count; i++)
                    {
                        if (a_data[i] is IBaseParameter)
                        {
                            int nId = ((IBaseParameter)a_data[i]).id;
                            string sDefault = a_data[i].Value;
                            // A fixed default replaces the item's own value. Example: id 10020
                            // without an entry from the image gets "50".
                            if (m_dFixDefaults.ContainsKey(nId))
                                sDefault = m_dFixDefaults[nId];
                            // Null values are not added, so those ids fall back to "0" below.
                            if (sDefault != null && !m_dDefaults.ContainsKey(nId))
                                m_dDefaults.Add(nId, sDefault);
                        }
                    }
                }
                // An unknown id returns "0", and so does a stored empty string.
                if (m_dDefaults.ContainsKey(Id))
                {
                    string val = m_dDefaults[Id];
                    if (val != "")
                        return val;
                    else
                        return "0";
                }
                else
                    return "0";
        }
        // ------------------------------------- PA-Gruppe Parameter Aendern --------- ENDE

        // ------------------------------------- CPreReadDirectoryOnline ------------ START
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The device is read only in online mode and at most once per 60 seconds;
            // m_dtLetztesAuslesen starts at MinValue, so the first call always reads.
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)
            {
                if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60.0)
                {
                    // The adapter is disposed after the read, whether the read succeeded or not.
                    IEasyCommunicationAdapter ea = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    BaseInterfacesAndTypes.IClientDeviceCommunication clientDeviceComm = ea.getClientDeviceCommunication();

                    List<BaseInterfacesAndTypes.CReadWriteParameter> lrwParameters = new List<BaseInterfacesAndTypes.CReadWriteParameter>();
                    List<ITreeItem> liTreeItemBackup = new List<ITreeItem>();
                    Dictionary<string, ITreeItem> dictIContainerData = new Dictionary<string, ITreeItem>();

                    // The first parameter for each communication item goes into the read list.
                    // Later items with the same id go to the backup list and get the read value
                    // afterwards.
                    foreach (ITreeItem item in a_data)
                    {
                        if ((item is IBaseParameter) && item.communicationItem != null)
                        {
                            ITreeItem iteratorItem;
                            if (!dictIContainerData.TryGetValue(item.communicationItem, out iteratorItem))
                                dictIContainerData.Add(item.communicationItem, item);
                            else
                            {
                                liTreeItemBackup.Add(item);
                                continue;
                            }

                            BaseInterfacesAndTypes.CReadWriteParameter newRWParameter = new BaseInterfacesAndTypes.CReadWriteParameter() { id = item.communicationItem, data = "0" };
                            try
                            {
                                lrwParameters.Add(newRWParameter);
                            }
                            catch (Exception)
                            {
                            }
                            #region    Auslesen von nur drei Parametern zur Konvertierungsermittlung
                            // The loop stops after the third unique item, so only three values are
                            // read; items with a repeated id met before that point are still kept
                            // for the copy.
                            if (lrwParameters.Count > 2)
                                break;
                            #endregion
                        }
                    }
                    try
                    {
                        bool t = false;
                        // The read runs asynchronously; its state is polled every 100 ms until the
                        // load value reaches 100.
                        clientDeviceComm.readGroupAsync("PreReadOnlineGroup", lrwParameters);
                      
                        byte nLoadValue = 0;
                        BaseInterfacesAndTypes.RWParameterErrorEnum LastError = 0;

                        // nLoadValue starts at 0, so the loop body runs at least once and t is
                        // always true after it.
                        while (nLoadValue < 100)
                        {
                            clientDeviceComm.getAsyncGroupState("PreReadOnlineGroup", out LastError, out nLoadValue);
                            System.Threading.Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + nLoadValue.ToString());
                            t = true;
                        }
                        // The group is cleared, and each read value goes to its container item and
                        // then to every backup item with the same id.
                        if (t)
                        {
                            clientDeviceComm.clearGroup("PreReadOnlineGroup");
                            foreach (var item in lrwParameters)
                            {
                                ITreeItem readItem;

                                if (dictIContainerData.TryGetValue(item.id, out readItem)) //Container für Item-Id
                                {
                                    readItem.Value = item.data;
                                
                                
                                    // Copies also call getProcessed so the duplicates refresh
                                    // their display values.
                                    foreach (var ti in liTreeItemBackup.Where(dditem => dditem.communicationItem == readItem.communicationItem)) //Items mit identischer Item-Id
                                    {
                                        ti.Value = readItem.Value;
                                        ((IBaseParameter)ti).getProcessed();
                                    }

                                }
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    ((IDisposable)ea).Dispose();


                    // The timestamp is updated even when the read threw, so the next attempt waits
                    // 60 seconds.
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }

            // The rest runs in every mode: the device image is taken from the file written by the
            // read.
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            SpeicherabbildRegler speicherAbbild = DatenabbildVonDateiAuslesen();
            reglerAbbild.aDatentraegerabbild = speicherAbbild.anSpeicherabbild;

            // A stale or missing file skips the conversion and uses an empty image.
            if (speicherAbbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                RENVOTIXAnbindung.Reglerabbild reglerAbbildNeu = new RENVOTIXAnbindung.Reglerabbild(1);
                // The converted image starts from the same array and is compared with the
                // original, as in UpdateAfterUpload_200.
                reglerAbbildNeu.aDatentraegerabbild = reglerAbbild.aDatentraegerabbild;
                RENVOTIX_220.RENVOTIXVersionskonvertierung(ref reglerAbbildNeu);

                // The comparison also refreshes and saves the stored conversion table.
                bool bAbbilderGleich = AbbilderVergleichen(reglerAbbild.aDatentraegerabbild, reglerAbbildNeu.aDatentraegerabbild);
                if (bAbbilderGleich == false)
                {
                    // The user is asked at most once per process; m_bConversionOnlineEntscheidung
                    // records that the decision has been made.
                    if (m_bConversionOnlineEntscheidung == false)
                    {
                        ITreeItem version = a_data[0].database.currentParameterTable.parameters[2];

                        string strVersionsnummerModul = CMain.GetVersionString(int.Parse(version.defaultValue));
                        string strVersConvCompatible = ""; // !Nur Info, dass Version nicht gleich aber kompatibel ist; Konvertiert wird trotzdem!!!
                        string strVersConvCompatibleDesc = "";
                        string strVersConvButton = "";
                        string strCancelButton = "";

                        var languageResourceManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        strVersConvCompatible = languageResourceManager.getString("strVersionConversionCompatible");
                        strVersConvCompatibleDesc = languageResourceManager.getString("strVersionConversionCompatibleDesc");
                        strVersConvButton = languageResourceManager.getString("strVersionConvertButton");
                        strCancelButton = languageResourceManager.getString("strCancelButton");

                        string strVersionsnummerDevice = CMain.GetVersionString(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578));
                        // The prompt appears only for versions in different decades. Within one
                        // decade the decision is made without a prompt, and the current
                        // m_bConversionOnline, true at start, stays in force.
                        if (
                            CMain.SameDecade(BitConverter.ToUInt16(reglerAbbild.aDatentraegerabbild, 1578),int.Parse(version.defaultValue)) == false)
                        {
                            if (CMessageBox.Show(strVersConvCompatible,
                                    strVersConvCompatibleDesc.Replace("$DEVICEVERSION$", strVersionsnummerDevice).Replace("$MODULVERSION$", strVersionsnummerModul),
                                    a_applicationInfo.applicationTitle, new string[] { strVersConvButton, strCancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) !=
                                MessageBoxResultEx.Button1)
                                m_bConversionOnline = false;
                            else
                                m_bConversionOnline = true;
                        }
                        // After this, every later call reuses the stored decision.
                        m_bConversionOnlineEntscheidung = true;
                    }
                    // Accepted conversions go into the items together with freshly computed
                    // interlocks.
                    if (m_bConversionOnline)
                    {
                        reglerAbbild.aDatentraegerabbild = reglerAbbildNeu.aDatentraegerabbild;
                        RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                // Without a usable file an empty image is used, the user is told, and conversion
                // is turned off for the rest of the process.
                reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                var languageManager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                var msgString = "";
                var caption = languageManager.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref msgString);
                CMessageBox.Show(msgString, caption, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }

            // The image is always rebuilt from the items, whatever happened above, and the
            // interlocks are recomputed; then the flag-bit-0 parameters are reset.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reglerAbbild, m_dbSPPTabelle);
            RENVOTIX_220.RENVOTIXGetVerriegelungen(ref reglerAbbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reglerAbbild, m_dbSPPTabelle);
            SanityCheckGeraetAusgelesen(a_data);

            return true;
        }



        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // In online mode the first item is reset to its default unless flag 8 is set; offline
            // nothing changes.
            if (((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode)
            {
                if (((int)a_data[0].parameterFlags & 8) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return true;
        }
        // ------------------------------------- CPreReadOnlineDirectory ------------ ENDE


        // ------------------------------------- Divide Array coded LOGIK VARIABLES to Single Variables  --------- START

        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ids above 2360 count as coils, which are exempt from the 40000 offset below.
            bool bCoilId = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager ctlData = new CDataManager(a_data);
            CLogParamDlg wnd = new CLogParamDlg();
            wnd.m_bCoil = bCoilId;
            ctlData.InitIterator();
            string sItemEdit = ctlData.ExtractString();
            string sNameEdit = ctlData.ExtractString();
            // Items 2 to 4 hold mode, address and help text; only the help text is used, as the
            // dialog text.
            int nMode = ctlData.ExtractInt();
            bool bIsOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            int nEEAdr = ctlData.ExtractInt();
            string strHilfe = ctlData.ExtractString();
            // In online mode the dialog is not shown and nothing is written.
            if (bIsOnlineMode)
            {
                return true;
            }
            // After the five header items the rest must be pairs; an odd remainder would never let
            // the counter reach zero.
            int nCount = ctlData.GetCount();
            nCount -= 5;
          
            string sItem;
            string sName;
            bool bOk = false;
            while (nCount != 0)
            {
                sItem = ctlData.ExtractString();
                sName = ctlData.ExtractString();
                try
                {
                    // Erstmal die Einträge aus der DB überschreiben, evtl. ist die Datenbank nicht ganz aktuell
                    if (wnd.m_dataMap.ContainsKey(sItem))
                        wnd.m_dataMap.Remove(sItem);
                    // A later pair with the same item text replaces an earlier one, so the last
                    // entry wins.
                    wnd.m_dataMap.Add(sItem, sName);
                    if (string.Compare(sName, sItemEdit) == 0)
                    {
                        bOk = true;
                    }
                }
                catch (System.ArgumentException ) { }
                nCount -= 2;
            }
            // A value that matches no name must be numeric. Non-coil values from 1 to 9999 get
            // 40000 added, for example 123 becomes 40123.
            if (!bOk)
            {
                int nLOGIKWert = Convert.ToInt32(sItemEdit);
                if (nLOGIKWert > 0 && nLOGIKWert < 10000 && !bCoilId)
                {
                    nLOGIKWert += 40000;
                    sItemEdit = string.Format("{0}", nLOGIKWert);
                }
            }
            // The dialog shows the value and the help text; only a true result changes the value.
            wnd.m_strChoice = string.Format("{0}", sItemEdit);
            wnd.m_strText = string.Format("{0}", strHilfe);
            if (wnd.ShowDialog() == true)
            {
                sItemEdit = string.Format("{0}", wnd.m_strChoice);
            }

            // The result replaces item 0.
            ctlData.InitIterator();
            ctlData.AddString(sItemEdit,2,0);
            return true;
        }

        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // The coil test uses the second item's id here, while EditLogValue_200 uses the first
            // item's id.
            bool bCoilId = (a_data[1] as IBaseParameter).id > 2360;
            CDataManager ctlData = new CDataManager(a_data);
            TConvertInResult stGroupInd = new TConvertInResult();
            // The icon comes from the second item and is kept when the conversion fails.
            stGroupInd.iconIndex = a_data[1].iconIndex;
            try
            {
                ctlData.InitIterator();
                // The raw value is item 0, and GetItem reads the item text, which is not used.
                string sValueTemp = ctlData.ExtractString();
                ctlData.GetItem();		// Itemstring
                string strTemp = sValueTemp+", ";

                // The count minus 2 leaves the pairs. Each pair holds a display text and a raw
                // value, and the first match wins.
                int nCount = ctlData.GetCount();	// Anzahl der Parameter
               strTemp += nCount.ToString()+", ";
                nCount -= 2;

                string strA = string.Empty;
                string strB = string.Empty;
                bool bOk = false;
                while (nCount >= 2)				
                {
                    strA = ctlData.ExtractString();	// einzelner Parameterstring
                    strB = ctlData.ExtractString();	// einzelner Itemstring
                    strTemp += "("+strA+", "+strB+"), ";
                    if (string.Compare(strB, sValueTemp) == 0)
                    {
                        bOk = true;
                        break;
                    }
                    nCount -= 2;
                }
                // A matching pair gives its display text.
                if (bOk)
                {
                    stGroupInd.Value = strA;
                }
                else
                {
                    // Without a match the raw value is shown as a number, with 40000 added for
                    // non-coil values from 1 to 9999. Example: "17" becomes "40017", and a
                    // non-numeric value goes to the message box.
                    int nLOGIKWert = Convert.ToInt32(sValueTemp);
                    if (nLOGIKWert > 0 && nLOGIKWert < 10000 && !bCoilId)
                    {
                        nLOGIKWert += 40000;
                        stGroupInd.Value = string.Format("{0}", nLOGIKWert);
                    }
                    else
                    {
                        stGroupInd.Value = string.Format("{0}", nLOGIKWert);
                    }
                }
            }
            catch (Exception eex) { MessageBox.Show(eex.Message+" "+eex.StackTrace); }
            return stGroupInd;  
        }

        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            // Same rules as ConvertVorrangToRaw: the pair whose first string matches gives its
            // second string, and the number of items after the first must be even.
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            string sValue = ctlData.ExtractString();
            int nCount = ctlData.GetCount();
            nCount--;

            string sItem, sValueTemp;
            sItem = sValueTemp = string.Empty;
            bool bOk = false;
            while (nCount != 0)
            {
                sItem = ctlData.ExtractString();
                sValueTemp = ctlData.ExtractString();
                if (string.Compare(sItem, sValue) == 0)
                {
                    bOk = true;
                    break;
                }
                nCount -= 2;
            }
            if (bOk)
            {
                sValue = sValueTemp;
            }
            return sValue;
        }

        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The ten indices are sorted, written back in ascending order and packed into one hex
            // string with swapped bytes, which goes into the eleventh item.
            CDataManager ctlData = new CDataManager(a_data);
            ushort[] nidx = new ushort[10];
            int i;
            uint nSrcIdx,nDestIdx;
            ctlData.InitIterator();
             for (i = 0; i < nidx.Length; i++)
             {
                 // Each value is cut to 16 bits.
                 nidx[i] = (ushort)ctlData.ExtractInt();
             }
            // Array.Sort on ushort values sorts them by number, not as text.
            Array.Sort(nidx);       // nummerischem Wert sortieren
            // Ten reads from the start leave the iterator at 10, so ten steps back reach item 0.
            ctlData.MoveIterator(-1 * 10);
            // Values auffuellen
            string strValue = string.Empty;
            string strTemp = string.Empty;
            for (i = 0; i < nidx.Length; i++)
            {
                nSrcIdx = nidx[i];
                // The two bytes of each index are swapped. Example: 40001 (0x9C41) becomes 0x419C,
                // which is written as "419C".
                nDestIdx = ((nSrcIdx & 0xFF) << 8) | ((nSrcIdx & 0xFF00) >> 8);
                ctlData.AddString((int)nidx[i], 2, 0);
                strTemp = string.Format("{0:X4}", nDestIdx);
                strValue += strTemp;                                                   // sortierte Indizes Muessen auf Geraet	
            }
            System.Diagnostics.Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count - 1].name + ">>: " + strValue);
            // Ten indices give 40 hex characters.
            ctlData.AddString(strValue,2,0);

            return true;
        }

        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Decodes the 40-character string written by PostEditLogValue_200 back into up to ten
            // indices, in items 1 onward.
            int i;
            byte[] byArr =new byte[20];
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            string BitArry = ctlData.ExtractString();
            // Bytes the string does not cover stay 0xFF.
            Utility.FillArray1<byte>(byArr, 0xFF);
            // A string longer than 40 characters would overflow the 20-byte array.
            int nLength = BitArry.Length / 2;
            for (i = 0; i < nLength; i++)
            {
                string str = BitArry.Substring(i * 2, 2);
                byArr[(i)] = Convert.ToByte(str,16);
            }
            // Two bytes make one index, and an odd last byte is dropped.
            nLength = nLength / 2;
            for (i = 0; i < nLength; i++)
            {
                // The low byte comes first. Example: "419C" gives 0x41 and 0x9C, and so 0x9C41 =
                // 40001, which reverses the swap in PostEditLogValue_200.
                ctlData.AddString((int)Convert.ToUInt16(byArr[i * 2] | (byArr[i * 2 + 1] << 8)), 2, 0);
            }
            ctlData.InitIterator();
            // The original string is written back to item 0.
            ctlData.AddString(BitArry,0,1);
            return true;
        }
        


        // ------------------------------------- Divide Array coded LOGIK VARIABLES to Single Variables  --------- END
        // ------------------------------------- ID-Nummer  --------- START

        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 holds the device id and item 1 its version text.
            string str = string.Empty;
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            int nID = ctlData.ExtractInt();
            string sVersion = ctlData.ExtractString();
            // Ids below 200 have their hex digits read as decimal and get 5500 added. Example:
            // 0x73 gives "73", and so 5573.
            if (nID < 200)		// convert the id
            {
                nID = int.Parse(nID.ToString("X")) + 5500;
            }
            IOperatingMode om = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
            TTV4Action nAction = om.getAction();
            System.Diagnostics.Trace.WriteLine(string.Format("PostReadID action {0}", nAction));
            // nImportExport is nonzero when the action shares a bit with ImportExport.
            int nImportExport = ((int)TTV4Action.ImportExport) & (int)nAction;
            bool bIsOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            int nProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // bCoDTSecond is false only when the current protocol is named "Speichermodul".
            bool bCoDTSecond = !(a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocolIndex].protocolName == "Speichermodul");
            // A matching id is accepted before any message is shown.
            if(nID == 5573)
                return true;
            // A memory module, or an import or export that is not over a memory module in offline
            // mode, gets a warning with Continue or Cancel, and Cancel is the default.
            if (((nImportExport != 0 && bCoDTSecond && bIsOnlineMode == false) || (bCoDTSecond == false)))	// Abweichungen zu den unterstüzten Protocolltypen der Mutterklasse		      
                {
                CWPFLanguageResourceManager languageManager;
                   try{
                    languageManager = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    languageManager.setLanguage(a_applicationInfo.language);
                    MessageBoxResultEx result = CMessageBox.Show(languageManager.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"),
                                                   languageManager.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                                   a_applicationInfo.applicationTitle,
                                                   new string[] { languageManager.getString("strContinueButton"),
                                                   languageManager.getString("strCancelButton") },
                                                   MessageBoxIcon.Warning,
                                                   MessageBoxDefaultButton.Button2,
                                                   null);
                    // Continue accepts the device, and Cancel or closing the box rejects it.
                    if (result == MessageBoxResultEx.Button1)
                                  return true;
                    else
                             return false;
                    }
                   catch (System.Exception ex)
                      {
                        Trace.WriteLine(ex.Message);
                        return false;
                    }
            }
            else
                {
                // In all other cases the mismatch is only reported, with version, read id and
                // 5573, and the device is rejected.
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref str);
                CMessageBox.Show(string.Format(str,sVersion,nID, 5573), "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return false;
            }
        }
        // ------------------------------------- ID-Nummer ---------- ENDE



        // ------------------------------------- Variablenzahl  --------- START

        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Item 0 holds the version and item 1 a range text.
            int nVersion;
            CDataManager ctlData = new CDataManager(a_data);
            ctlData.InitIterator();
            nVersion = ctlData.ExtractInt();
            string text = ctlData.ExtractString();
            // Only version 216 is changed. The text after the first ".." replaces item 0; for
            // example "10..90" becomes "90", and text without ".." is left as is.
            if (nVersion == 216)
            {
                int nSep = text.IndexOf("..");
                if (nSep != -1)
                {
                    string strText = text.Substring(nSep + 2);
                    ctlData.InitIterator();
                    ctlData.AddString(strText,0, 0x4005);
                }
            }
            return true;
        }
        // ------------------------------------- Variablenzahl ---------- ENDE
        
       
        // ------------------------------------- AbbildVonDatei Auslesen ---------- START
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            // The image file sits in a fixed folder under the local application data directory.
            string sPath;
            sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\MibeTor\Abbild.bin";
            SpeicherabbildRegler speicherAbbild;
            // The defaults are a direct connection, status OK and a zeroed 4096-byte image; the
            // status is changed only when something fails.
            speicherAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
            speicherAbbild.enStatus = StatusAbbildAuslesen.AllesOK;
            speicherAbbild.anSpeicherabbild = new byte[4096];
            // A missing file gives SonstigerFehler, with the zeroed image.
            if (File.Exists(sPath))
            {
                FileInfo file = new FileInfo(sPath);
                // A file written 70 seconds ago or earlier counts as stale and gives
                // ZeitstempelFehlerhaft.
                if ((DateTime.Now - file.LastWriteTime).TotalSeconds < 70.0)
                {
                    // The file holds one type byte followed by the image, so its buffer is one
                    // byte longer than an image.
                    byte[] anSpeicherabbild = new byte[4096 + 1];
                    FileStream fs = new FileStream(sPath, FileMode.Open);
                    try
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        anSpeicherabbild = (byte[])formatter.Deserialize(fs, anSpeicherabbild.GetType());
                        // Byte 0 selects the image type: 0 small module, 1 large module, 2 direct
                        // connection; any other value keeps the default, direct connection.
                        switch (anSpeicherabbild[0])
                        {
                            case 0:
                                speicherAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                speicherAbbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                speicherAbbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }
                        speicherAbbild.anSpeicherabbild = new byte[4096];
                        // Everything after the type byte is copied to offset 0. Shorter data
                        // leaves trailing zeros, and more than 4096 bytes makes BlockCopy throw,
                        // which is not caught here.
                        Buffer.BlockCopy(anSpeicherabbild, 1, speicherAbbild.anSpeicherabbild, 0, anSpeicherabbild.Length - 1);
                        // The version word at 1578 is read as a signed 16-bit value.
                        short version = BitConverter.ToInt16(speicherAbbild.anSpeicherabbild, 1578);
                        // Versions from 301 to 9999 are scaled by 100 to the long form. Example:
                        // 327 becomes 32700, and only the low two bytes of the result are stored.
                        if (version > 300 && version / 10000 == 0)
                        {
                            Buffer.BlockCopy(BitConverter.GetBytes(version * 100), 0, speicherAbbild.anSpeicherabbild, 1578, 2);
                        }
                    }
                    catch (SerializationException eSE)
                    {
                        // Only a SerializationException is caught; it gives SonstigerFehler with
                        // the zeroed image.
                        Trace.WriteLine("Failed to deserialize. Reason: " + eSE.Message);
                        speicherAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                {
                    // The image stays zeroed, so the caller can rely on the status and never sees
                    // partial data.
                    speicherAbbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                speicherAbbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return speicherAbbild;
        }
        // ------------------------------------- AbbildVonDatei Auslesen ---------- ENDE

        // ------------------------------------- Konvertierungstabelle sichern ---------- START
        public static bool KonvertierungenSichern()
        {
            // Saves m_dKonvertierungen to a fixed file under local application data and overwrites
            // any earlier file.
            bool bGeladen = true;
            string sPath;
            sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\";
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }
            sPath = Path.Combine(sPath, "Konvertierungen.bin");
            // The stream is opened before the try, so an error while opening is passed to the
            // caller.
            FileStream fs = new FileStream(sPath, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                // Only a SerializationException is caught, and it makes the method return false.
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                bGeladen = false;
            }
            finally
            {
                fs.Close();
            }
            return bGeladen;
        }
        // ------------------------------------- Konvertierungstabelle sichern ---------- ENDE

        // ------------------------------------- Konvertierungstabelle laden ---------- START
        public static bool KonvertierungenLaden()
        {
            // Replaces m_dKonvertierungen with the table from the file.
            bool bGeladen = true;
            // Without a file, the table stays empty and the method still returns true.
            m_dKonvertierungen = new Dictionary<int, byte>();
            string sPath;
            sPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\KT-Elektronik\TV4\Konvertierungen.bin";
            if (File.Exists(sPath))
            {
                FileStream fs = new FileStream(sPath, FileMode.Open);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs, m_dKonvertierungen.GetType());
                }
                catch (SerializationException e)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    // A file that cannot be deserialized leaves the table null and returns false.
                    m_dKonvertierungen = null;
                    bGeladen = false;
                }
                finally
                {
                    fs.Close();
                }
            }
            return bGeladen;
        }
        // ------------------------------------- Konvertierungstabelle laden ---------- ENDE

        // ------------------------------------- Abbilder Vergleichen und Konvertierung Erzeugen ---------- START
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            // Records every byte that the conversion changed as offset -> new value, saves the
            // table to disk and returns whether no byte changed.
            bool bGleiche = true;
            // The table is reused if it exists and is emptied in every case, so it never mixes
            // results from two comparisons.
            if (m_dKonvertierungen == null)
            {
                m_dKonvertierungen = new Dictionary<int, byte>();
            }
            else
            {
                m_dKonvertierungen.Clear();
            }
            // KonvertiertesAbbild must be at least as long as AltesAbbild, since it is indexed
            // with the same offsets.
            for (int i = 0; i < AltesAbbild.Length; i++)
            {
                // Offsets 0x200 to 0x2ED are skipped; that is the range UpdateAfterUpload_200
                // rebuilds from the cold start.
                if (i < 0x200 || i > 0x2ed)
                {
                    // Offsets 355 to 358, 608 and 1578 are also left out; 1578 is the low byte of
                    // the version word read elsewhere in this file. Example: offset 100 changing
                    // from 3 to 5 adds 100 -> 5 and makes the result false.
                    if (AltesAbbild[i] != KonvertiertesAbbild[i] && i != 608 && i != 1578 && i != 355 && i != 356 && i != 357 && i != 358)
                    {
                        bGleiche = false;
                        m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                    }
                }
            }
            // The table is saved even when it is empty.
            KonvertierungenSichern();
            return bGleiche;
        }
        // ------------------------------------- Abbilder Vergleichen und Konvertierung Erzeugen ---------- ENDE

        // ------------------------------------- Tabelle für Konvertierungen bearbeiten (Online-Modus) ---------- START
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            // Applies the stored conversions to the image built from lDirectoryListe and reads the
            // changed values back into the items. m_dKonvertierungen must not be null here.
            RENVOTIXAnbindung.Reglerabbild reglerAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, reglerAbbild, m_dbSPPTabelle);
            // Each recorded offset receives its converted byte and overwrites what the items
            // produced.
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> item = m_dKonvertierungen.ElementAt(i);
                reglerAbbild.aDatentraegerabbild[item.Key] = item.Value;
            }
            // The values are read back from the patched image into the items.
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, reglerAbbild, m_dbSPPTabelle);
        }
        // ------------------------------------- Tabelle für Konvertierungen bearbeiten (Online-Modus) ---------- ENDE

        // ------------------------------------- Alten Abbild TreeListe laden ---------- START
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            // Reads the old tree layout from one XML file: first all parameter rows by id, then
            // all tree rows. Parameters are collected by walking the tree from id "0" through the
            // Next ID links.
            List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> listeParameter = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> treeParameterDict = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();
            // The same file is parsed twice, once per table.
            XPathDocument alterTreeParameter = new XPathDocument(sPath);
            // Parameter rows are found under any root element.
            XPathNodeIterator paraNode = alterTreeParameter.CreateNavigator().Select("/*/_PARAMETER");
            while (paraNode.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry prmEntry = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator children = paraNode.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    if (string.Compare(children.Current.Name, "_SDC_KTSPP_220") == 0)
                        prmEntry.communicationItem = children.Current.Value;
                    else if (string.Compare(children.Current.Name, "NameD") == 0)
                        prmEntry.name = children.Current.Value;
                    else if (string.Compare(children.Current.Name, "ID") == 0)
                        prmEntry.Id = children.Current.Value;
                }
                // Each parameter id must be unique, or Add throws.
                treeParameterDict.Add(prmEntry.Id, prmEntry);
            }

            List<CMain.TreeItemStruct> treeAlterList = new List<CMain.TreeItemStruct>();
            XPathDocument alterTreeItems = new XPathDocument(sPath);
            // Tree rows go into a list in file order; GetTreeItem searches that list.
            paraNode = alterTreeItems.CreateNavigator().Select("/*/_TREE220");
            while (paraNode.MoveNext())
            {
                CMain.TreeItemStruct tispp = new CMain.TreeItemStruct();
                XPathNodeIterator children = paraNode.Current.SelectChildren(XPathNodeType.Element);
                while (children.MoveNext())
                {
                    // The _x0020_ in these element names is the XML encoding of a space.
                    if (string.Compare(children.Current.Name, "ID") == 0)
                        tispp.sId = children.Current.Value;
                    if (string.Compare(children.Current.Name, "Item_x0020_ID") == 0)
                        tispp.sItemId = children.Current.Value;
                    if (string.Compare(children.Current.Name, "Next_x0020_ID") == 0)
                        tispp.sNextId = children.Current.Value;
                    if (string.Compare(children.Current.Name, "From_x0020_Table") == 0)
                        tispp.sFromTable = children.Current.Value;
                    if (string.Compare(children.Current.Name, "READ") == 0)
                        tispp.sRead = children.Current.Value;
                    if (string.Compare(children.Current.Name, "WRITE") == 0)
                        tispp.sWrite = children.Current.Value;
                }
                treeAlterList.Add(tispp);
            }
            // A missing root leaves an empty item with a null Next ID, and the walk ends at once.
            CMain.TreeItemStruct item;
            GetTreeItem("0", treeAlterList, out item);
            // The walk stops at the first row without a Next ID. That row is not checked itself,
            // and a Next ID that matches no row ends the walk too.
            while (item.sNextId != null)
            {
                if (item.sFromTable == "_PARAMETER")
                {
                    // A missing READ or WRITE element is null, not "", so such a row passes this
                    // test.
                    if (item.sRead != "" || item.sWrite != "")
                    {
                        // The row's item id must exist among the parameters, otherwise the lookup
                        // throws; parameters without a communication item are skipped.
                        if (treeParameterDict[item.sItemId].communicationItem != "" && treeParameterDict[item.sItemId].communicationItem != null)
                        {
                            listeParameter.Add(treeParameterDict[item.sItemId]);
                        }
                    }
                }
                // The result keeps the order of the tree walk.
                GetTreeItem(item.sNextId, treeAlterList, out item);
            }
            return listeParameter;
        }

        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            // Linear search that returns the first row with the given id.
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }

            // Without a match an empty row is returned, which the caller treats as the end of the
            // walk.
            var stTest = new CMain.TreeItemStruct();
            stFoundItem = stTest;
            return false;
        }
        // ------------------------------------- Alten Abbild TreeListe laden ---------- ENDE

        public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        /// <summary>
        /// Ten entries, indexed from 0.
        /// </summary>
        public static short[] anFBNrSegment = new short[] { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };
        /// <summary>
        /// File name of the SPP table, looked up one folder above the module path that is passed
        /// in.
        /// </summary>
        public static string m_strDataBase = "KTSPP5573_1.xml";
        /// <summary>
        /// Name of the table element selected under the root when the SPP table is loaded.
        /// </summary>
        public static string m_strTable = "SSP_SPP_5573_1_220";
        /// <summary>
        /// MinValue means the first online pre-read runs at once, with no 60-second wait.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
        /// <summary>
        /// True means the next post-upload pass recomputes interlocks. Handlers that have just
        /// imported interlocks set it to false, and UpdateAfterUpload_200 turns it back on after
        /// skipping once.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;
        /// <summary>
        /// Set once the user has been asked about online conversion, so the question comes up only
        /// once per process.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Whether PreReadDirectoryOnline applies the converted image; it is turned off when no
        /// usable image file exists.
        /// </summary>
        public static bool m_bConversionOnline = true;
        /// <summary>
        /// SPP table by SPP_ID; null until SPPDictionaryErzeugen runs.
        /// </summary>
        public static Dictionary<int, DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// SPP ids grouped by position, filled together with m_dbSPPTabelle.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
        /// <summary>
        /// Offset -&gt; converted byte from the last comparison; null until compared or loaded, and
        /// reset to null for a new document.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;
        /// <summary>
        /// Default value cache by parameter id, built on the first GetDefaultValue call and kept.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;
        /// <summary>
        /// Fixed defaults for six ids; they replace the item values when the cache is built.
        /// </summary>
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string> { { 10018, "10" }, { 10020, "50" }, { 10021, "10" }, { 10023, "50" }, { 10024, "10" }, { 10026, "50" } };
        /// <summary>
        /// Toggles on each LoadFile call, marking whether the next call is the one after the file
        /// has been applied.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second load call when the indicator still reads "10", which selects the 4.22
        /// conversion.
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;
        public static bool m_bFileToLoad = false;

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen: image type, 4096-byte image and read status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// AllesOK means the file was read; the other two values mean a stale file or any other
        /// failure, and the image is then zeroed.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft = 1,
            SonstigerFehler = 2,
        }

        /// <summary>
        /// The values match the type byte at the start of the image file: 0, 1 or 2.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2,
        }
    }
}

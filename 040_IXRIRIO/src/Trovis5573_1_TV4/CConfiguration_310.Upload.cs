/*
 * Refreshes the tree items after an upload, choosing its work from the operating mode's current
 * action: new, start, device read, memory-module read, file load, import/export, or any other
 * action. Most branches follow the same chain: build a controller image (Reglerabbild) from the
 * tree items or from a file, let RENVOTIX_310 compute interlocks or convert versions, then import
 * the image back into the tree items. Afterwards ErzeugeKomplettesAbbildFuerID9999 stores a
 * compressed copy of the whole image in parameter 9999. The branches share static state defined in
 * the other partial files. m_dbSPPTabelle must be loaded first. m_bVerriegelungenBerechnen
 * suppresses one recalculation, m_bEventVorLadenAbgeschlossen splits file loading into two
 * successive calls, and m_anAAInputList receives the AA input list. SanityCheckGeraetAusgelesen
 * resets parameters whose flag bit 0 is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;  // for BackgroundWorker	
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_310;
using TrovisDllGemeinsameKlassen;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TroFileManager;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.Trovis5573_1_TV4
{
    public static partial class CConfiguration_310
    {
        /// <summary>
        /// Setzt bei einem Sprachwechsel die Sprachdatei neu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            // The sender must be the database whose language changed. Any other sender makes the
            // cast throw InvalidCastException.
            IBaseDatabase db = (IBaseDatabase)sender;
            // Reloads the language file from the module directory stored in the database, using
            // the database's new language.
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(), db.language);
        }


        /// <summary>
        /// Builds the image from the current tree items, adds interlocks, writes them back into the
        /// items, then packs the image with a small header into parameter 9999. It runs at the end
        /// of UpdateAfterUpload_200, so parameter 9999 follows the latest values.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data)
        {
            RENVOTIXAnbindung.Reglerabbild TempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
            // Fills the image from the tree items through the SPP table. m_dbSPPTabelle must
            // already be loaded.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, TempAbbild, m_dbSPPTabelle);
            // The image is passed by ref, so the interlock calculation can update it in place
            // before ReglerdatenImportieren copies the interlock parameters back into the items.
            RENVOTIX_310.RENVOTIXGetVerriegelungen(ref TempAbbild);
            // Verriegelungsparameter im Array des Treeitem setzen
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, TempAbbild, m_dbSPPTabelle);

            // The header carries a fixed device type, the value of parameter 2 as firmware version
            // and the value of parameter 3 as the low part of the serial number. The hardware
            // version and the high serial part are left at 0.
            AppDatenaustausch.CompleteAbbildHeader tmpHeader = new AppDatenaustausch.CompleteAbbildHeader();
            tmpHeader.type = 5573;
            // The casts to ushort keep only the low 16 bits. For example, an intValue of 65537
            // would be stored as 1.
            tmpHeader.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            tmpHeader.hwVersion = 0;
            tmpHeader.serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue;
            tmpHeader.serialHi = 0;

            // The compressed text replaces any previous value of parameter 9999. This is the value
            // that the load-file branch later decodes with GetAbbildFromCompressedString.
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(TempAbbild.aDatentraegerabbild, tmpHeader);
        }

        /// <summary>
        /// Aktualisierung der Treeitems nach dem Upload
        /// </summary>
        /// <param name="a_data"></param>
        /// <param name="a_applicationInfo"></param>
        /// <returns></returns>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // The modified state is recorded before anything changes. At the end it is cleared
            // only if it was clean here, so changes made by this method do not mark the document
            // as modified, while earlier user edits stay marked.
            bool bUnvollstaendigerDingens = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified();
            // Ensures the directory for loaded binary files exists before any branch may use it.
            if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
            }
            // Loads the SPP table on first use. Every image routine below needs it.
            if (m_dbSPPTabelle == null)
            {
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
            }
            try
            {
                Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));
                // The operating mode supplies the current action, which selects the branch below.
                IOperatingMode operatingMode = a_applicationInfo.getAdditionalValue("OperatingMode") as IOperatingMode;

                int nBenutzerlevel = operatingMode.getUserLevel();
                TTV4Action eventCurrentAction = operatingMode.getAction();
                Trace.WriteLine(String.Format("ccccc {0}", eventCurrentAction));
                bool bOnlineMode = (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isOnlineMode;
                // A new document discards the stored byte conversions and saves a fresh cold-start
                // image. This test stands on its own, so the NEW action also passes through the
                // else chain below and, offline, through the final recalculation branch.
                if (eventCurrentAction == TTV4Action.TV4_ACTION_NEW)
                {
                    m_dKonvertierungen = null;
                    var abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_310.RENVOTIXReglerKaltstart(ref abbild);
                    IXRIRIO.GalvaVio.ModulDatenaustausch.KaltstartabbildAustausch.Speichern(abbild.aDatentraegerabbild);
                }

                // Start hooks file loading and parameter read/write events, then, offline,
                // initialises interlocks and min/max values from a cold-start image.
                if (eventCurrentAction == TTV4Action.Start)
                {
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).startLoadingFileEvent += LoadFile.StartLoadFileEvent;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).readParametersEvent += CMain.OnReadParams;
                    (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).writeParametersEvent += CMain.OnWriteParams;

                    // Probes the first item. Any exception, for example from an empty list, ends
                    // the method early with success, skipping parameter 9999, the language setup
                    // and the modified-flag handling.
                    try
                    {
                        string communicationItem = a_data[0].communicationItem;
                    }
                    catch (Exception)
                    {
                        return true;
                    }



                    // Online, the device supplies the values, so only the offline case builds the
                    // values from a cold start.
                    if (!bOnlineMode)
                    {
                        // The cold-start image must exist before ReglerdatenImportieren can set
                        // interlocks and min/max limits on the tree items.
                        var abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_310.RENVOTIXReglerKaltstart(ref abbild);

                        //Einmal Regler-Abbild generieren, um Verriegelungen und Min-/Max-Werte zu setzen
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        // The AA input list is kept in m_anAAInputList for GetAAFunctionRange. The
                        // target holds 17 bytes, and CopyTo throws if the source is longer.
                        abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                        // Parameters 9, 2, 8, 6 and 5 are read in this fixed order and passed to
                        // SetShadowAnlage. The same sequence is repeated in the load-file branch.
                        IBaseParameter param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                        int iLastAnlagenNummer = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2] as ITreeItem).intValue;
                        int flowstart = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8] as ITreeItem).intValue;
                        int flowstop = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6] as ITreeItem).intValue;
                        int tempstop = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5] as ITreeItem).intValue;
                        Utility.SetShadowAnlage(param, iLastAnlagenNummer, flowstart, flowstop, tempstop);
                    }
                }

                else
                {       //Aktualisierung nach Behandlung von Kommunikationsfehler. und nach Geraetelesen
                    // A device read (Read or All) is handled here only while
                    // CMain.m_readWholeDeviceCommand is set. The flag is cleared at once, so each
                    // whole-device read passes through this branch only once.
                    if (((eventCurrentAction == TTV4Action.Read) || (eventCurrentAction == TTV4Action.All)) && CMain.m_readWholeDeviceCommand)
                    {
                        //Im Fall des Kommunikationsfehlers wird das Menue unter Umstaenden nicht neu geladen, deswegen das Flag zurücksetzen. Falls Gerät korrekt 
                        //wurde die Menuestruktur neu geladen
                        CMain.m_readWholeDeviceCommand = false;

                        var abbild = new RENVOTIXAnbindung.Reglerabbild(1);

                        // Reads the image file that the device read left behind. A file older than
                        // 70 seconds, or one that is missing, yields a status other than AllesOK.
                        SpeicherabbildRegler abbildOld = DatenabbildVonDateiAuslesen();

                        // When parameter 2 is below 132, the byte at offset 1578 is forced to 131.
                        // Only the low byte of the 16-bit value at 1578–1579, which is read below
                        // as the device version, is touched.
                        if (abbildOld.anSpeicherabbild != null && a_data[0].database.currentParameterTable.parameters[2].intValue < 132)
                            abbildOld.anSpeicherabbild[1578] = 131;

                        // From here on the file image is the working image. If the file could not
                        // be read, this is null, and the else branch below replaces it with a
                        // fresh image.
                        abbild.aDatentraegerabbild = abbildOld.anSpeicherabbild;


                        //Falls das heruntergeladene Abbild milder als 401 ist sichere es ab, da es sonst überschrieben wird 
                        if ((int)abbildOld.enStatus == (int)StatusAbbildAuslesen.AllesOK)
                        {
                            RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            // Images from a memory module are replaced by cold-start data, except
                            // the addresses that describe the plant. Images from a direct
                            // connection are used unchanged.
                            if (abbildOld.nAbbildTyp != TypDatenabbild.Direktverbindung)
                            {
                                RENVOTIXAnbindung.Reglerabbild tempAbbildKaltstart = new RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIX_310.RENVOTIXReglerKaltstart(ref tempAbbildKaltstart);
                                // Addresses listed here keep their read values. Every other
                                // address from 512 to 749 is reset below.
                                List<int> liAllowlist = new List<int> { 513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525, 528, 529, 530, 531, 572, 573, 574, 578, 579, 580 };
                                // i runs from 0 to 237. With the offset of 512 this covers
                                // addresses 512 to 749, the same range AbbilderVergleichen leaves
                                // out of its comparison.
                                for (int i = 0; i < 238; i++)
                                {
                                    const int intOffset = 512;
                                    // Diese Adressen charakterisieren die Anlage
                                    if (!liAllowlist.Contains(i + intOffset))
                                    {
                                        abbild.aDatentraegerabbild[i + intOffset] = tempAbbildKaltstart.aDatentraegerabbild[i + intOffset];
                                    }
                                }

                                if (abbildOld.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                                {
                                    // BlockCopy counts bytes, so 512 * 4 is byte 2048. The small
                                    // memory module also resets bytes 2048 to 2199.
                                    Buffer.BlockCopy(tempAbbildKaltstart.aDatentraegerabbild, 512 * 4, abbild.aDatentraegerabbild, 512 * 4, 152);
                                }
                                // Every memory-module image resets bytes 2200 to 4095 (2200 + 1896
                                // = 4096) to cold-start values, which ends exactly at the
                                // 4096-byte image size.
                                Buffer.BlockCopy(tempAbbildKaltstart.aDatentraegerabbild, 512 * 4 + 152, abbild.aDatentraegerabbild, 512 * 4 + 152, 1896);
                                //Einmal Regler-Abbild generieren, um Verriegelungen und Min-/Max-Werte zu setzen
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                            }

                            // The version conversion runs on a second Reglerabbild.
                            // AbbilderVergleichen then records each byte where the two arrays
                            // differ in m_dKonvertierungen and saves the result to file.
                            tempAbbild.aDatentraegerabbild = abbild.aDatentraegerabbild;
                            RENVOTIX_310.RENVOTIXVersionskonvertierung(ref tempAbbild);

                            if (!AbbilderVergleichen(abbild.aDatentraegerabbild, tempAbbild.aDatentraegerabbild))
                            {
                                ITreeItem versionTreeItem = a_data[0].database.currentParameterTable.parameters[2];
                                // The module's own version comes from the default value of
                                // parameter 2. A non-numeric default makes int.Parse throw.
                                string MsgVersion = CMain.GetVersionString(int.Parse(versionTreeItem.defaultValue));
                                string strCaption = "";
                                string strText = "";
                                string strConv = "";
                                string strSonst = "";
                                CWPFLanguageResourceManager mResources = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                                strCaption = mResources.getString("strVersionConversionCompatible");
                                strText = mResources.getString("strVersionConversionCompatibleDesc");
                                strConv = mResources.getString("strVersionConvertButton");
                                strSonst = mResources.getString("strCancelButton");

                                // The device version is the 16-bit value at byte offset 1578 of
                                // the image.
                                string DeviceVersion = CMain.GetVersionString(System.BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578));
                                bool conv = false;
                                // The user is asked only when the device and module versions are
                                // not in the same decade (as decided by CMain.SameDecade). In the
                                // same decade conv stays false, so no conversion is applied.
                                if (!CMain.SameDecade(System.BitConverter.ToUInt16(abbild.aDatentraegerabbild, 1578), int.Parse(versionTreeItem.defaultValue)))
                                {
                                    conv = true;
                                    if (CMessageBox.Show(strCaption, strText.Replace("$DEVICEVERSION$", DeviceVersion).Replace("$MODULVERSION$", MsgVersion),
                                        a_applicationInfo.applicationTitle, new string[] { strConv, strSonst }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                    {
                                        conv = false;
                                    }
                                }
                                // Only after the user picks the convert button (Button1) does the
                                // converted image replace the working image.
                                if (conv)
                                {
                                    abbild.aDatentraegerabbild = tempAbbild.aDatentraegerabbild;
                                    RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);
                                    //Regler-Abbild generieren, um Verriegelungen und Min-/Max-Werte zu setzen
                                    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                                    //Falls das geladene Abbild neuer als der aktuelle Regler ist, werden die Neuberechnungen
                                    //(Verriegelungen und Min-/Max-Werte) nicht ausgefuehrt
                                    m_bVerriegelungenBerechnen = false;
                                }
                            }
                        }
                        else
                        {
                            // The file image was missing, stale or unreadable. A fresh image is
                            // used, the user is told that no consistency check is possible, and
                            // online conversion is switched off.
                            abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                            CWPFLanguageResourceManager mResources = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            string strText = "";
                            string strConv = mResources.getString("strVersionConvertButton");
                            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strText);
                            CMessageBox.Show(strText, strConv, MessageBoxButtons.OK);
                            m_bConversionOnline = false;
                        }

                        // m_bVerriegelungenBerechnen acts as a one-shot switch. When it is true,
                        // interlocks are recomputed from the tree items; when it is false, the
                        // recomputation is skipped once and the switch is set back to true.
                        if (m_bVerriegelungenBerechnen)
                        {
                            //Regler-Abbild generieren, um Verriegelungen und Min-/Max-Werte zu setzen
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
                            RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true; //für den normalen Online-Betrieb (z.B. Funktionsblock-Änderung) müssen die Verriegelungen immer aufs neue  berechnet werden
                        }
                        // Resets every parameter whose flag bit 0 is set to its default value
                        // after the device values have been imported.
                        SanityCheckGeraetAusgelesen(a_data);

                    } //if((eventCurrentAction==ApplyCommError) || (eventCurrentAction==ReadDevice))
                    else if (eventCurrentAction == TTV4Action.ReadMemoryModule)
                    {
                        // After a memory-module read, the value "0" of the parameters with
                        // communication items 178, 181, 184, 361, 364 and 367 is replaced by "2".
                        // Any exception for a single item is ignored and the loop moves on.
                        foreach (ITreeItem tItem in a_data)
                        {
                            try
                            {
                                if (tItem is IBaseParameter)
                                {
                                    if (tItem.communicationItem == "178" ||
                                        tItem.communicationItem == "181" ||
                                        tItem.communicationItem == "184" ||
                                        tItem.communicationItem == "361" ||
                                        tItem.communicationItem == "364" ||
                                        tItem.communicationItem == "367")
                                    {
                                        if (tItem.Value == "0")
                                        {
                                            tItem.Value = "2";
                                        }
                                    }
                                }
                            }
                            catch (System.Exception)
                            {

                            }
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }

                    else if (eventCurrentAction == TTV4Action.LoadFile)
                    {
                        // File loading calls this method twice. The first call marks the indicator
                        // item and only sets the phase flag; the second call evaluates the loaded
                        // data.
                        if (!m_bEventVorLadenAbgeschlossen)
                        {
                            //erste Phase: Indikator für das neue Dateiformat setzen
                            m_bGeladeneDateiFormat422 = false;
                            // The indicator item NEUEVERSION432INDIKATOR is set to "10" before
                            // loading. If the value is still "10" in the second phase, the loaded
                            // file did not change it, and the file is treated as the older format.
                            // If no item has this name, the older-format flag stays false.
                            foreach (ITreeItem tItem in a_data)
                            {
                                if (tItem.name == "NEUEVERSION432INDIKATOR")
                                {
                                    tItem.Value = "10";
                                    break;
                                }
                            }

                            m_bEventVorLadenAbgeschlossen = true;
                            // Suppresses the recalculation of the other branch while the file is
                            // still being loaded.
                            m_bVerriegelungenBerechnen = false;
                        }

                        else //m_bEventVorLadenAbgeschlossen = true: zweite Phase = Funktionsblockeigenschaften (z.B. Min-Max) in GUI einlesen
                        {
                            // Resets the phase flag, so the next LoadFile action starts again with
                            // the first phase.
                            m_bEventVorLadenAbgeschlossen = false;
                            m_bVerriegelungenBerechnen = true;
                            ProcessedLoadedFile stLoadedFileProcessed = LoadFile.LoadProcessedFile();

                            List<string> liIdListOfLoadedFile = LoadFile.GetIdListOfLoadedFile(stLoadedFileProcessed);
                            // Element 0 is read before the count, so an empty id list throws here.
                            // A file holding only id 9999 carries the whole packed image, which is
                            // decoded directly instead of being rebuilt from single parameters.
                            if (liIdListOfLoadedFile[0] == "9999" && liIdListOfLoadedFile.Count == 1)
                            {
                                if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                                {
                                    byte[] anAbbild = AppDatenaustausch.GetAbbildFromCompressedString(a_data[0].database.currentParameterTable.parameters[9999].Value);
                                    RENVOTIXAnbindung.Reglerabbild tempAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                    // The decoded bytes are copied over the start of a new image.
                                    // A decoded array longer than the image makes BlockCopy throw.
                                    Buffer.BlockCopy(anAbbild, 0, tempAbbild.aDatentraegerabbild, 0, anAbbild.Length);
                                    RENVOTIX_310.RENVOTIXGetVerriegelungen(ref tempAbbild);
                                    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, tempAbbild, m_dbSPPTabelle);
                                    // The interlocks were computed from the packed image, so the
                                    // generic recalculation below is skipped.
                                    m_bVerriegelungenBerechnen = false;
                                    IBaseParameter param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                                    int iLastAnlagenNummer = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2] as ITreeItem).intValue;
                                    int flowstart = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8] as ITreeItem).intValue;
                                    int flowstop = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6] as ITreeItem).intValue;
                                    int tempstop = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5] as ITreeItem).intValue;
                                    Utility.SetShadowAnlage(param, iLastAnlagenNummer, flowstart, flowstop, tempstop);
                                }
                            }
                            else
                            {
                                // Reads the indicator that the first phase set and restores its
                                // default value, so it does not stay at "10".
                                foreach (ITreeItem tItem in a_data)
                                {
                                    if (tItem.name == "NEUEVERSION432INDIKATOR")
                                    {
                                        if (tItem.Value == "10")
                                        {
                                            m_bGeladeneDateiFormat422 = true;
                                        }
                                        tItem.Value = tItem.defaultValue;
                                        break;
                                    }
                                }

                                // Files in the older format are first converted through old SPP
                                // and tree definitions before their interlocks are computed.
                                if (m_bGeladeneDateiFormat422)
                                {
                                    List<string> liEditParameterIDs = new List<string>();
                                    int iComColumn = 0;
                                    int iStateExColumn = 0;
                                    // Row 0 of the processed file is the header. The positions of
                                    // the "StateEx" and "Item" columns are looked up there, and a
                                    // missing column leaves its index at 0.
                                    for (int i = 0; i < stLoadedFileProcessed.lilisParameterItems[0].Count; i++)
                                    {
                                        if (stLoadedFileProcessed.lilisParameterItems[0][i] == "StateEx")
                                        {
                                            iStateExColumn = i;
                                        }
                                        else if (stLoadedFileProcessed.lilisParameterItems[0][i] == "Item")
                                        {
                                            iComColumn = i;
                                        }
                                    }
                                    // The header row is visited too, but its StateEx cell holds
                                    // "StateEx" and not "edit", so only data rows whose state is
                                    // "edit" add their Item id.
                                    foreach (List<string> item in stLoadedFileProcessed.lilisParameterItems)
                                    {
                                        if (item[iStateExColumn] == "edit")
                                        {
                                            liEditParameterIDs.Add(item[iComColumn]);
                                        }
                                    }

                                    RENVOTIXAnbindung.Reglerabbild altesAbbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                    // The old SPP table and the old tree are read from fixed file
                                    // names in the module directory on every older-format load.
                                    Dictionary<string, DB_ENTRY> dbSPPTabelle422 = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> liEntriesOldTree = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");


                                    List<string> liRelevanteEintraeOldEntries = new List<string>();
                                    Dictionary<string, List<int>> altDisjunct = new Dictionary<string, List<int>>();
                                    // Old entries whose communication item contains '&' are
                                    // grouped under the item with every '&' removed. For example,
                                    // "&120" and "120&" both land under key "120" with their two
                                    // list indexes.
                                    for (int i = 0; i < liEntriesOldTree.Count; i++)
                                    {
                                        if (liEntriesOldTree[i].communicationItem.Contains('&'))
                                        {
                                            string key = liEntriesOldTree[i].communicationItem.Replace("&", "");
                                            if (!liRelevanteEintraeOldEntries.Contains(key))
                                            {
                                                List<int> liTempTreeItems = new List<int>();
                                                liTempTreeItems.Add(i);
                                                liRelevanteEintraeOldEntries.Add(key);
                                                altDisjunct.Add(key, liTempTreeItems);
                                            }
                                            else
                                            {
                                                altDisjunct[key].Add(i);
                                            }
                                        }
                                    }
                                    foreach (KeyValuePair<string, List<int>> item in altDisjunct)
                                    {
                                        // Keys listed in either flag list of RENVOTIXAnbindung are
                                        // left alone. For every other group, the separate old
                                        // flags are merged into the single parameter whose id is
                                        // the key.
                                        if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(item.Key) && !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(item.Key))
                                        {
                                            //Altes Format hat separate Parameter für Flags
                                            //Die disjunkten Flags der einzelnen Kontrolle sollen auf den Wert der einheitlichen Kontrolle gesetzt
                                            //werden.
                                            bool bInitFlagIstInListe = false;
                                            // If any entry of the group was edited in the file,
                                            // the merged parameter keeps its value.
                                            for (int i = 0; i < item.Value.Count; i++)
                                            {
                                                if (liEditParameterIDs.Contains(liEntriesOldTree[item.Value[i]].Id))
                                                {
                                                    bInitFlagIstInListe = true;
                                                    break;
                                                }
                                            }
                                            if (!bInitFlagIstInListe)
                                            {
                                                //Es sind alle disjunkten Flags gleich
                                                bool bFlagsSindAlleGleich = true;
                                                // For a group with one entry this loop does not run,
                                                // so the flags count as equal and the single value
                                                // is copied.
                                                for (int i = 0; i < item.Value.Count - 1; i++)
                                                {
                                                    if (a_data[0].database.currentParameterTable.parameters[int.Parse(liEntriesOldTree[item.Value[i]].Id)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(liEntriesOldTree[item.Value[i + 1]].Id)].Value)
                                                    {
                                                        bFlagsSindAlleGleich = false;
                                                        break;
                                                    }
                                                }
                                                //Wenn das Flag gleich ist wird der Init Wert neu berechnet
                                                if (bFlagsSindAlleGleich && a_data[0].database.currentParameterTable.parameters[int.Parse(item.Key)].Value !=
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(liEntriesOldTree[item.Value[0]].Id)].Value)
                                                {
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(item.Key)].Value =
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(liEntriesOldTree[item.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    } //foreach (KeyValuePair<string, List<int>> item in altDisjunct)
                                    // Builds the image from the old-format values with the old SPP
                                    // table, while the import below uses the current table.
                                    RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, liEntriesOldTree, liEditParameterIDs, altesAbbild, dbSPPTabelle422);

                                    RENVOTIX_310.RENVOTIXGetVerriegelungen(ref altesAbbild);

                                    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, altesAbbild, m_dbSPPTabelle);
                                    m_bVerriegelungenBerechnen = false;//Das VerriegelungenArray wurde mit Hilfe von den Werten aus dem Format NACH 432 berechnet => Neuberechnung ist nicht nötig
                                }
                            }



                            // Plain files with current data get the normal recalculation: image
                            // from the items, interlocks, import, and the AA input list for
                            // GetAAFunctionRange.
                            if (m_bVerriegelungenBerechnen)
                            {
                                var abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);

                                RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);

                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);

                                abbild.stGlobals.anAAInputList.CopyTo(m_anAAInputList, 0);

                                // When the loaded file has no id "8", the value of item "6" from
                                // the file stored in AppDomain data under "TroFile" is split into
                                // bytes. For example, 0x0203 puts 3 into parameter 6 and 2 into
                                // parameter 8; postRead on parameter 9 then follows.
                                if (!liIdListOfLoadedFile.Contains("8"))
                                {
                                    ushort nAnlagennummern = Convert.ToUInt16((AppDomain.CurrentDomain.GetData("TroFile") as CTroFile).parameterData.getByTroItem("6").Value);
                                    ushort value1 = (ushort)(nAnlagennummern & 0xFF);
                                    ushort value4 = (ushort)((nAnlagennummern & 0xFF00) >> 8);
                                    (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6].intValue = value1;//Neue Anlagennummer
                                    (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8].intValue = value4;//Neue Anlagennummer
                                    (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9].postRead(a_delayedOperation);
                                }
                                IBaseParameter param = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[9];
                                int iLastAnlagenNummer = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[2] as ITreeItem).intValue;
                                int flowstart = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[8] as ITreeItem).intValue;
                                int flowstop = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6] as ITreeItem).intValue;
                                int tempstop = ((a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5] as ITreeItem).intValue;
                                (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[4].intValue = iLastAnlagenNummer >= 304 ? 1 : 0;
                                Utility.SetShadowAnlage(param, iLastAnlagenNummer, flowstart, flowstop, tempstop);
                                IBaseParameter p1 = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[5];
                                IBaseParameter p2 = (a_applicationInfo.getDatabase() as CBaseDatabase).currentParameterTable.parameters[6];

                                //Anlagennummer == 65535 (unbelegt): Anlage = onlineValue
                                if (!liIdListOfLoadedFile.Contains("8") || p1.Value == "0" || p1.Value == "65535")
                                {
                                    p1.Value = p2.Value;
                                }
                                else
                                {
                                    p2.Value = p1.Value;
                                }
                            }
                            SanityCheckGeraetAusgelesen(a_data);
                        }
                    }
                    else if (eventCurrentAction == TTV4Action.ImportExport)
                    {
                        // Import/export only resets the flagged parameters and returns early,
                        // skipping parameter 9999, the language setup, the global update flag and
                        // the modified-flag handling.
                        SanityCheckGeraetAusgelesen(a_data);
                        return true;
                    }
                    else
                    {
                        // Any other action recomputes interlocks and min/max only offline, with
                        // the same one-shot switch as the device-read branch.
                        if (!bOnlineMode)
                        {
                            //Verriegelungen und MinMax neu einlesen
                            if (m_bVerriegelungenBerechnen)
                            {
                                RENVOTIXAnbindung.Reglerabbild abbild = new RENVOTIXAnbindung.Reglerabbild(1);
                                RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, abbild, m_dbSPPTabelle);
                                RENVOTIX_310.RENVOTIXGetVerriegelungen(ref abbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, abbild, m_dbSPPTabelle);
                            }
                            else
                            {
                                m_bVerriegelungenBerechnen = true; //für den normalen Online-Betrieb (z.B. Funktionsblock-Änderung) müssen die Verriegelungen immer aufs neue  berechnet werden
                            }
                        } // if(!bOnlineMode)
                    }
                }

                // Runs after every branch that did not return early, so parameter 9999 always
                // reflects the final tree values.
                ErzeugeKomplettesAbbildFuerID9999(a_data);



                // The language setup runs only while the global language code is still empty, so
                // it happens on the first pass that reaches this point.
                if (IXRIRIO.Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    IXRIRIO.Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);

                    try
                    {
                        // Subscribing to the database's language change keeps the language file in
                        // step with later language switches. A failure is shown to the user and
                        // does not stop the method.
                        a_applicationInfo.getDatabase().languageChangedEvent += CConfiguration_310.languageChangedEventHandler;
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                // Signals through CGlobals that an update after upload has run.
                CGlobals.g_bUpdatingAfterUploading = true;
            } // End of try
            catch (Exception ex)
            {
                throw ex;
            }
            // Clears the modified flag only if it was clean on entry and is set now.
            if (!bUnvollstaendigerDingens &&
                (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).isModified())
            {
                (a_applicationInfo.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl).clearModified();
            }
            return true;
        }
        /// <summary>
        /// Setzt alle Parameter mit vordefiniertem Bearbeitungsstatus auf ihren Default-Wert zurück
        /// </summary>
        /// <param name="a_data"></param>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            // Only items that are IBaseParameter and have bit 0 (value 1) of their parameter flags
            // set are reset to their default value. All other items keep their values.
            foreach (ITreeItem tItem in a_data)
            {
                if ((tItem is IBaseParameter) && (((int)tItem.parameterFlags & 1) == 1))
                {
                    tItem.Value = tItem.defaultValue;
                }
            }
        }
    }
}

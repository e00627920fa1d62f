/*
 * Implements the static edit, convert, post-read and post-edit hooks for one controller's
 * parameter tree. Each hook receives an ordered IList<ITreeItem>, which a CDataManager walks by
 * fixed item offsets. Most consistency work follows one path: ReglerAbbildGenerieren packs tree
 * values into a Reglerabbild byte image through the SPP table loaded from XML, a RENVOTIX_200
 * routine recalculates interlocks or conversions for the variant given by CMain.Ist5575_8, and
 * ReglerdatenImportieren copies the result back into the tree. UpdateAfterUpload_200 dispatches on
 * the operating action and ends by storing a compressed image in parameter 9999. Static flags
 * carry decisions from one call to the next, so the order in which the hooks run matters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using BinaryFormatter = System.Runtime.Serialization.Formatters.Binary.BinaryFormatter;
using System.Threading;
using System.Windows;
using System.Xml.XPath;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.RENVOTIXAnbindung_200;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Reglerabbild = IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild;

namespace IXRIRIO.Trovis5575_TV4
{
    public static class CConfiguration_200
    {
        /// <summary>
        /// Builds the two lookup tables that every pack and import call here depends on.
        /// m_dbSPPTabelle maps the numeric SPP_ID to its entry, and m_dbEEAdrSPPIds maps each
        /// Position to all SPP_IDs stored there. Both tables are replaced on every call. A repeated
        /// SPP_ID makes Dictionary.Add throw, and a non-numeric SPP_ID or Position makes the
        /// conversions throw, so the XML must hold unique numeric IDs for the load to finish.
        /// </summary>
        private static void SPPDictionaryErzeugen( string sPath)
        {
            // The XML is read from the parent of the passed directory: for a module directory D,
            // the file is D\..\ followed by m_strDataBase.
            string spath = sPath + "\\..\\";
            XPathDocument doc = new XPathDocument(spath +  m_strDataBase);
            XPathNavigator nav = doc.CreateNavigator();

            // Each SSP_SPP_5575_200 element under the _KTSPP5575 root becomes one entry. Child
            // elements are matched by exact, case-sensitive name, and any other child element is
            // ignored.
            XPathNodeIterator nodeIterator = nav.Select("/_KTSPP5575/SSP_SPP_5575_200");

            // Both tables are created anew before parsing, so an exception part-way through leaves
            // them partly filled rather than holding the previous content.
            m_dbSPPTabelle = new Dictionary<int, SdcMemoryModuleKT.DB_ENTRY>();
            m_dbEEAdrSPPIds = new Dictionary<int, List<int>>();

            while (nodeIterator.MoveNext())
            {
                // A new entry is created per element, so a field whose child element is missing
                // keeps the entry's default value.
                SdcMemoryModuleKT.DB_ENTRY item = new SdcMemoryModuleKT.DB_ENTRY();
                XPathNodeIterator child = nodeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (String.Compare(child.Current.Name, "Position") == 0)
                    {
                        item.nPos = Convert.ToInt32(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Typ_SPP") == 0)
                    {
                        item.strType = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "Online-Read") == 0)
                    {
                        // Convert.ToBoolean on a string accepts only "True" or "False" (in any
                        // letter case, surrounding spaces allowed); a value such as "1" throws
                        // FormatException and stops the whole load.
                        item.bOnlineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Read") == 0)
                    {
                        item.bOfflineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Write") == 0)
                    {
                        item.bOnlineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Write") == 0)
                    {
                        item.bOfflineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Reset") == 0)
                    {
                        item.bOnlineReset = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "SPP_ID") == 0)
                    {
                        item.strSPP_ID = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "ID") == 0)
                    {
                        item.strID = child.Current.Value;
                    }
                }
                // Typ_SPP may carry a subtype after the first colon. "A:B" becomes strType "A" and
                // strSubType "B", "A:B:C" gives the subtype "B:C", and a type without a colon gets
                // an empty subtype.
                int nIndex = item.strType.IndexOf(':');
                if (nIndex == -1)
                {
                    item.strSubType = "";
                }
                else
                {
                    item.strSubType = item.strType.Substring(nIndex + 1);
                    item.strType = item.strType.Substring(0, nIndex);
                }
                // The entry is keyed by the numeric SPP_ID. The same ID is also appended to the
                // list for its Position below, so one address can map to several SPP entries.
                m_dbSPPTabelle.Add(Convert.ToInt32(item.strSPP_ID), item);

                // neuer Eintrag fuer eintraegigen Lookup der Spp-Ids per adresse
                if(m_dbEEAdrSPPIds.ContainsKey(item.nPos))
                {
                    // Position already seen: the SPP_ID joins the existing list, which therefore
                    // keeps the order of the XML elements.
                    m_dbEEAdrSPPIds[item.nPos].Add(int.Parse(item.strSPP_ID));
                }
                else
                {
                    List<int> newlist = new List<int>();
                    newlist.Add(int.Parse(item.strSPP_ID));
                    m_dbEEAdrSPPIds.Add(item.nPos, newlist);
                }
            }
        }

        /// <summary>
        /// Reads a table with the same XML layout from an explicit file path, but keys it by the
        /// SPP_ID text instead of its number and builds no position index. The table is returned,
        /// not stored, so m_dbSPPTabelle and m_dbEEAdrSPPIds stay as they are. The load-file branch
        /// of UpdateAfterUpload_200 uses it for files in the older layout.
        /// </summary>
        private static Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();

            XPathNodeIterator nodeIterator = nav.Select("/_KTSPP5575/SSP_SPP_5575_200");

            Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> dbTableLocal = new Dictionary<string, SdcMemoryModuleKT.DB_ENTRY>();

            while (nodeIterator.MoveNext())
            {
                SdcMemoryModuleKT.DB_ENTRY item = new SdcMemoryModuleKT.DB_ENTRY();
                XPathNodeIterator child = nodeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (String.Compare(child.Current.Name, "Position") == 0)
                    {
                        item.nPos = Convert.ToInt32(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Typ_SPP") == 0)
                    {
                        item.strType = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "Online-Read") == 0)
                    {
                        item.bOnlineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Read") == 0)
                    {
                        item.bOfflineRead = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Write") == 0)
                    {
                        item.bOnlineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Offline-Write") == 0)
                    {
                        item.bOfflineWrite = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "Online-Reset") == 0)
                    {
                        item.bOnlineReset = Convert.ToBoolean(child.Current.Value);
                    }
                    else if (String.Compare(child.Current.Name, "SPP_ID") == 0)
                    {
                        item.strSPP_ID = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "ID") == 0)
                    {
                        item.strID = child.Current.Value;
                    }
                }
                // The same colon split as in SPPDictionaryErzeugen turns "A:B" into type "A" and
                // subtype "B".
                int nIndex = item.strType.IndexOf(':');
                if (nIndex == -1)
                {
                    item.strSubType = "";
                }
                else
                {
                    item.strSubType = item.strType.Substring(nIndex + 1);
                    item.strType = item.strType.Substring(0, nIndex);
                }
                // A repeated SPP_ID string throws ArgumentException. Keys compare as text, so "07"
                // and "7" become two separate entries here.
                dbTableLocal.Add(item.strSPP_ID, item);
            }
            return dbTableLocal;
        }

        /// <summary>
        /// Applies a plant preset and rewrites the common, configuration, PA and sensor data
        /// through one CObject5579_210. All Update calls and both copy loops work on the same
        /// CDataManager passed by ref, so each step starts where the previous one stopped, and
        /// reordering them shifts every later read and write. Any exception is only traced, and the
        /// method returns success either way.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                String sAdditional = String.Format("{0:d}", CGlobals.g_iUserLevel);

                // The CDataManager wraps the item list and keeps the current item position. All
                // extract, move and add calls below act relative to that position.
                CDataManager pData = new CDataManager( a_data );

                CObject5579_210 pObject = new CObject5579_210();

                pObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
                pObject.ExtractCommonData(ref pData);
                // Presets run only when the internal plant number differs from the previously
                // stored one; an unchanged number leaves the extracted data as it was read.
                if (pObject.conf.anlagen_nummer_intern != pObject.conf.anlagen_nummer_vorherige)
                {
                    // Only the listed plant numbers have a preset. Any other number is only
                    // traced, divided by 10 and formatted with F (two decimals in the current
                    // culture), so 25 appears as 2.50, or 2,50 under a culture that uses a comma.
                    switch (pObject.conf.anlagen_nummer_intern)
                    {
                        case 10:
                            pObject.anlagen_vorgabe_10();
                            break;
                        case 11:
                            pObject.anlagen_vorgabe_11();
                            break;
                        case 12:
                            pObject.anlagen_vorgabe_12();
                            break;
                        case 13:
                            pObject.anlagen_vorgabe_13();
                            break;
                        case 15:
                            pObject.anlagen_vorgabe_15();
                            break;
                        case 16:
                            pObject.anlagen_vorgabe_16();
                            break;
                        case 19:
                            pObject.anlagen_vorgabe_19();
                            break;
                        case 20:
                            pObject.anlagen_vorgabe_20();
                            break;
                        case 21:
                            pObject.anlagen_vorgabe_21();
                            break;
                        case 22:
                            pObject.anlagen_vorgabe_22();
                            break;
                        case 23:
                            pObject.anlagen_vorgabe_23();
                            break;
                        case 30:
                            pObject.anlagen_vorgabe_30();
                            break;
                        case 31:
                            pObject.anlagen_vorgabe_31();
                            break;
                        case 32:
                            pObject.anlagen_vorgabe_32();
                            break;
                        case 33:
                            pObject.anlagen_vorgabe_33();
                            break;
                        case 35:
                            pObject.anlagen_vorgabe_35();
                            break;
                        case 40:
                            pObject.anlagen_vorgabe_40();
                            break;
                        case 41:
                            pObject.anlagen_vorgabe_41();
                            break;
                        case 45:
                            pObject.anlagen_vorgabe_45();
                            break;
                        case 100:
                            pObject.anlagen_vorgabe_100();
                            break;
                        case 101:
                            pObject.anlagen_vorgabe_101();
                            break;
                        case 110:
                            pObject.anlagen_vorgabe_110();
                            break;
                        case 111:
                            pObject.anlagen_vorgabe_111();
                            break;
                        case 112:
                            pObject.anlagen_vorgabe_112();
                            break;
                        case 116:
                            pObject.anlagen_vorgabe_116();
                            break;
                        case 119:
                            pObject.anlagen_vorgabe_119();
                            break;
                        default:
                            Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", pObject.conf.anlagen_nummer_intern / 10.0));
                            break;
                    }
                }
                // nun die Funktionsweise setzen
                pObject.SetzeAnlagenFunktionsweise();

                // Both setup calls run after the preset and function-mode step and before any
                // Update call, so the values written back already include their effect.
                pObject.setup_co_daten();
                pObject.setup_pa_daten();

                pObject.UpdateCommonData(ref pData);

                //EE Flags löschen
                for (int i = 0; i < 166; ++i)
                {
                    // The offsets balance only if ExtractString and AddString each advance one
                    // item. In that case, iteration i reads item i, moves 165 ahead to item i+166,
                    // writes the copy there and steps back 166 to item i+1, which copies a
                    // 166-item block onto the block that follows it.
                    String str = pData.ExtractString();
                    pData.MoveIterator(166 - 1);
                    pData.AddString(str, 0, (2));
                    pData.MoveIterator(-166);
                }

                pObject.UpdateConfData(ref pData);

                //EE Config löschen
                for (int i = 0; i < 90; ++i)
                {
                    // Same copy scheme for a 90-item block: item i is copied to item i+90 before
                    // UpdatePA1Data continues.
                    String str = pData.ExtractString();
                    pData.MoveIterator(90 - 1);
                    pData.AddString(str, 0, (2));
                    pData.MoveIterator(-90);
                }

                // PA1, PA2, PA4 and PA5 follow each other on the shared iterator, then the sensor
                // data, one user-level item and the tree items; inserting or removing a call
                // shifts every later position.
                pObject.UpdatePA1Data(ref pData);
                pObject.UpdatePA2Data(ref pData);
                pObject.UpdatePA4Data(ref pData);
                pObject.UpdatePA5Data(ref pData);
                pObject.UpdateFuehlerData(ref pData);
                // The user-level item in the data replaces the database level set at the start and
                // is the value that UpdateTreeItems sees.
                pObject.m_iUserLevel = pData.ExtractInt();
                pObject.UpdateTreeItems(ref pData);


            }
            catch( Exception ex )
            {
                // Failures are only traced; the caller still receives a successful result.
                Trace.WriteLine( ex.Message );
            }

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Same preset handling as Set_Anlage_200, but without the two copy loops.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String sAdditional = String.Format("{0}", CGlobals.g_iUserLevel);

            CDataManager pData = new CDataManager( a_data );
            CObject5579_210 pObject = new CObject5579_210();

            pObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pObject.ExtractCommonData(ref pData);

            // Presets run only on a changed plant number, as in Set_Anlage_200.
            // SetzeAnlagenFunktionsweise is not called in this variant.
            if (pObject.conf.anlagen_nummer_intern != pObject.conf.anlagen_nummer_vorherige)
            {
                switch (pObject.conf.anlagen_nummer_intern)
                {
                    case 10:
                        pObject.anlagen_vorgabe_10();
                        break;
                    case 11:
                        pObject.anlagen_vorgabe_11();
                        break;
                    case 12:
                        pObject.anlagen_vorgabe_12();
                        break;
                    case 13:
                        pObject.anlagen_vorgabe_13();
                        break;
                    case 15:
                        pObject.anlagen_vorgabe_15();
                        break;
                    case 16:
                        pObject.anlagen_vorgabe_16();
                        break;
                    case 19:
                        pObject.anlagen_vorgabe_19();
                        break;
                    case 20:
                        pObject.anlagen_vorgabe_20();
                        break;
                    case 21:
                        pObject.anlagen_vorgabe_21();
                        break;
                    case 22:
                        pObject.anlagen_vorgabe_22();
                        break;
                    case 23:
                        pObject.anlagen_vorgabe_23();
                        break;
                    case 30:
                        pObject.anlagen_vorgabe_30();
                        break;
                    case 31:
                        pObject.anlagen_vorgabe_31();
                        break;
                    case 32:
                        pObject.anlagen_vorgabe_32();
                        break;
                    case 33:
                        pObject.anlagen_vorgabe_33();
                        break;
                    case 35:
                        pObject.anlagen_vorgabe_35();
                        break;
                    case 40:
                        pObject.anlagen_vorgabe_40();
                        break;
                    case 41:
                        pObject.anlagen_vorgabe_41();
                        break;
                    case 45:
                        pObject.anlagen_vorgabe_45();
                        break;
                    case 100:
                        pObject.anlagen_vorgabe_100();
                        break;
                    case 101:
                        pObject.anlagen_vorgabe_101();
                        break;
                    case 110:
                        pObject.anlagen_vorgabe_110();
                        break;
                    case 111:
                        pObject.anlagen_vorgabe_111();
                        break;
                    case 112:
                        pObject.anlagen_vorgabe_112();
                        break;
                    case 116:
                        pObject.anlagen_vorgabe_116();
                        break;
                    case 119:
                        pObject.anlagen_vorgabe_119();
                        break;
                    default:
                        Trace.WriteLine(String.Format("unbekannte Anlage({0:F})", pObject.conf.anlagen_nummer_intern / 10.0));
                        break;
                }
            }
            pObject.setup_co_daten();
            pObject.setup_pa_daten();

            pObject.UpdateCommonData(ref pData);
            pObject.UpdateConfData(ref pData);
            pObject.UpdatePA1Data(ref pData);
            pObject.UpdatePA2Data(ref pData);
            pObject.UpdatePA4Data(ref pData);
            pObject.UpdatePA5Data(ref pData);
            pObject.UpdateFuehlerData(ref pData);
            // The user-level item is consumed so that the iterator stays in step. Its value is
            // then replaced by the database user level before UpdateTreeItems runs.
            pObject.m_iUserLevel = pData.ExtractInt();
            pObject.m_iUserLevel = pObject.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            pObject.UpdateTreeItems(ref pData);

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Subscribed to the database's languageChangedEvent in UpdateAfterUpload_200. The sender
        /// must be the IBaseDatabase; its ModuleDirectory value and its new language select the
        /// language file, and any other sender type makes the cast throw.
        /// </summary>
        public static void languageChangedEventHandler(object sender, EventArgs e)
        {
            IBaseDatabase db = (IBaseDatabase)sender;
            CMain.setLanguageFile(db.getAdditionalValue("ModuleDirectory").ToString(), db.language);
        }

        /// <summary>
        /// Packs the current tree into a fresh image, recalculates its interlocks for the given
        /// variant and writes the results back into the tree. It then stores the whole image,
        /// compressed, as the string value of parameter 9999. m_dbSPPTabelle must already be
        /// loaded. A file that contains only ID 9999 is restored from this string in the load-file
        /// branch of UpdateAfterUpload_200.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999(IList<ITreeItem> a_data, int Ist5575_8)
        {
            Reglerabbild reg = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, Ist5575_8);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);

            // The firmware version and serial come from parameters 2 and 3. The casts to ushort
            // keep only the low 16 bits, so a serial of 70000 is stored as 4464. The hardware
            // version and the high serial word are fixed at 0.
            var header = new AppDatenaustausch.CompleteAbbildHeader()
            {
                type = 5575,
                fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue,
                hwVersion = 0,
                serialLo = (ushort)a_data[0].database.currentParameterTable.parameters[3].intValue,
                serialHi = 0
            };
            // The compressed image is written as the Value of parameter 9999, so it travels with
            // the parameter set wherever that value is saved.
            a_data[0].database.currentParameterTable.parameters[9999].Value = AppDatenaustausch.GetCompressedStringForAbbild(reg.aDatentraegerabbild, header);
        }

        /// <summary>
        /// Central hook that runs after the host has finished an action on the whole list. It
        /// dispatches on the operating action (a cold-start code of 512, download start,
        /// whole-device read, memory-module read, file load and everything else), and each branch
        /// decides whether interlocks still need recalculating. Unless it returns early or throws,
        /// every path ends by refreshing parameter 9999 and the language setup. A modified state
        /// that this call raises is cleared again, so only edits made before the call count as
        /// pending.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Snapshot of the modified state, taken before anything here writes values; it is
            // compared with the state at the end of the method.
            bool bModified = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified();

            if(!Directory.Exists(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory))
            {
                Directory.CreateDirectory(TrovisDllGemeinsameKlassen.LoadFile.m_sPathLoadedFileBinaryDirectory);
            }

            TTV4Action theAction;
            bool bCompleteLoaded = false;

            // The SPP table is loaded here on first use. Later calls reuse it as it is.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());

            try
            {
                Trace.WriteLine(String.Format(">>>>>> UpdateAfterUpload_200 <<<<<<\n"));

                IOperatingMode operatingmode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
                int ul = operatingmode.getUserLevel();
                theAction = operatingmode.getAction();
                Trace.WriteLine(String.Format("ccccc {0}", theAction));
                IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

                bool bOnlineMode = theTV4.isOnlineMode;

                // Parameter 6 is looked for only while the first list item carries FlagLowerLimit.
                // The flag is tested on a_data[0], not on the parameter that is found.
                for (int i = 0; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        if (((IBaseParameter)a_data[i]).id == 6)
                        {
                            if ((a_data[0].parameterFlags & (TParameterFlags.FlagLowerLimit)) == (TParameterFlags.FlagLowerLimit))
                            {
                                // A value listed in CMain.Anlagen5575_8 only sets parameter 8 to
                                // 1. Any other value is reset to "10", and the plant change is
                                // recalculated through Anlage_Aendern. In both cases the scan
                                // stops at the first flagged match.
                                if (CMain.Anlagen5575_8.Contains(a_data[i].intValue))
                                {
                                    ITreeItem uebergabe = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];
                                    uebergabe.intValue = 1;
                                }
                                else
                                {
                                    a_data[i].Value = "10";
                                    Anlage_Aendern(a_data, a_applicationInfo, a_delayedOperation);
                                }
                                break;
                            }
                        }
                    }
                }

                // Action code 512 is compared numerically. It discards the recorded conversions
                // and saves a fresh cold-start image for the exchange module, independent of which
                // branch follows.
                if ((int)theAction == 512)
                {
                    m_dKonvertierungen = null;
                    IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild regnew = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                    RENVOTIX_200.RENVOTIXReglerKaltstart(ref regnew, CMain.Ist5575_8(a_applicationInfo));
                    ModulDatenaustausch.KaltstartabbildAustausch.Speichern(regnew.aDatentraegerabbild);
                }

                // download 
                if (theAction == TTV4Action.Start)
                {

                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).startLoadingFileEvent += TrovisDllGemeinsameKlassen.LoadFile.StartLoadFileEvent;
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).readParametersEvent += CMain.OnReadParams;
                    ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).writeParametersEvent += CMain.OnWriteParams;

                    //Uebertragung aus der Datei
                    bool bTransferFromTreeView = false;
                    // Reading communicationItem of the first item serves as a probe. If the read
                    // throws, the transfer is taken to come from the tree view and the method
                    // returns at once, which skips the 9999 refresh, the language setup and the
                    // modified-state handling.
                    try
                    {
                        if (a_data[0].communicationItem != null)
                        {
                            // Uebertragung aus Datei
                            bTransferFromTreeView = false;
                        }
                    }
                    catch (Exception)
                    {
                        // Uebertragung aus TreeView
                        bTransferFromTreeView = true;
                        return new CSimpleActionResult(true);
                    }

                    // Offline, a download starts from a cold-start image that is imported into the
                    // tree, so items covered by the SPP table receive the cold-start content for
                    // this variant.
                    if( !bOnlineMode )
                    {
                        bCompleteLoaded = true;
                        IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                        RENVOTIX_200.RENVOTIXReglerKaltstart(ref reg, CMain.Ist5575_8(a_applicationInfo));
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                    }
                }
                else if ( (theAction == TTV4Action.Read || theAction == TTV4Action.All)&& CMain.m_readWholeDeviceCommand)
                { // Upload
                    // The one-shot read command is consumed first, so a later Read without a new
                    // command falls through to the generic branch at the end.
                    CMain.m_readWholeDeviceCommand = false;
                    IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                    SpeicherabbildRegler speicherabbild = DatenabbildVonDateiAuslesen();
                    int fversion = a_data[0].database.currentParameterTable.parameters[2].intValue;
                    // For firmware below 132, byte 1578 is forced to 131. Only the low byte of the
                    // 16-bit version word read later at offset 1578 changes, so a stored word of
                    // 125 becomes 131 when its high byte is 0.
                    if (speicherabbild.enStatus == StatusAbbildAuslesen.AllesOK && fversion < 132)
                    {
                        speicherabbild.anSpeicherabbild[1578] = 131;
                    }
                    // reg takes over the array from the file, or null when reading failed; the
                    // failure branch below replaces it with a new image.
                    reg.aDatentraegerabbild = speicherabbild.anSpeicherabbild;
                    if (speicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
                    {
                        IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild KonvierterterAbbild = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);

                        if (speicherabbild.nAbbildTyp == TypDatenabbild.Direktverbindung)
                        { 
                            // Aktuell nichts weiter zu tun 
                        }
                        else
                        {
                            IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg2 = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIX_200.RENVOTIXReglerKaltstart(ref reg2, CMain.Ist5575_8(a_applicationInfo));
                            // These offsets in 0x200..0x2ED keep the bytes read from the device.
                            // Every other byte in that range is taken from the cold-start image
                            // reg2.
                            List<int> lRENVOTIXErzeugteAbbildStellen = new List<int>{0x201, 0x202, 0x203, 0x205, 0x206, 0x207, 0x209, 0x20A, 0x20B, 0x20C, 0x20D, 0x210, 0x211, 0x212, 0x213,
                                                                                0x23C, 0x23D, 0x23E, 0x242, 0x243, 0x244};

                            // 0x200 plus 0 to 0xED covers offsets 0x200 to 0x2ED, the same range
                            // that AbbilderVergleichen skips. For example, 0x204 is replaced by
                            // the cold-start byte, while 0x205 keeps the device value.
                            for (int i = 0; i < 0xEE; i++) // ausgelesenes Abbild
                            {
                                int nOffset = 0x200 * 1;
                                if (lRENVOTIXErzeugteAbbildStellen.Contains(i + nOffset))
                                    continue;
                                reg.aDatentraegerabbild[i + nOffset] = reg2.aDatentraegerabbild[i + nOffset];
                            }
                            // For a small memory-module image, the 0x98 bytes from 0x800 to 0x897
                            // are also taken from the cold start.
                            if (speicherabbild.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
                            {
                                // Parameter des Kleine-Speichermoduls kopieren (0x800 - 0x898)
                                Buffer.BlockCopy(reg2.aDatentraegerabbild, 0x800, reg.aDatentraegerabbild, 0x800, 0x98);
                            }
                            // 0x898 + 0x768 = 0x1000, so everything from 0x898 to the end of the
                            // 4096-byte image is replaced by cold-start content for every image
                            // type except a direct connection.
                            Buffer.BlockCopy(reg2.aDatentraegerabbild, 0x898, reg.aDatentraegerabbild, 0x898, 0x768);

                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                        }
                        // The candidate is given the same byte array as reg.
                        // RENVOTIXVersionskonvertierung receives it by ref, and its resulting
                        // array is compared with reg's bytes.
                        KonvierterterAbbild.aDatentraegerabbild = reg.aDatentraegerabbild;
                        // Hier werden Kompatibilitaetspruefungen fuer online gelesene Regler gemacht
                        RENVOTIX_200.RENVOTIXVersionskonvertierung(ref KonvierterterAbbild, CMain.Ist5575_8(a_applicationInfo));

                        // Besides returning whether the images match, AbbilderVergleichen records
                        // every differing byte in m_dKonvertierungen and writes them to disk.
                        // Equal images need no dialog.
                        if( AbbilderVergleichen(reg.aDatentraegerabbild, KonvierterterAbbild.aDatentraegerabbild))
                        {
                            // Aktuell ist nichts weiter zu tun
                        }
                        else
                        {
                            var version = a_data[0].database.currentParameterTable.parameters[2];
                            var modulversionstring = version.defaultValue;
                            // The module version comes from the default of parameter 2 and is
                            // shown with two decimals in en-US, so "132" becomes "1.32". A
                            // non-numeric default makes int.Parse throw.
                            modulversionstring = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(modulversionstring) / 100.0);

                            var title = "";
                            var convertButton = "";
                            var cancelButton = "";
                            var text = "";

                            CWPFLanguageResourceManager manager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            title = manager.getString("strVersionConversionCompatible");
                            text = manager.getString("strVersionConversionCompatibleDesc");
                            convertButton = manager.getString("strVersionConvertButton");
                            cancelButton = manager.getString("strCancelButton");

                            // The device version is the 16-bit word at offset 1578 (0x62A),
                            // formatted the same way. On little-endian hardware, the bytes 0x83
                            // and 0x00 give 131 and the text "1.31".
                            var fileversionstring = string.Format(new CultureInfo("en-US"), "{0:F2}", System.BitConverter.ToUInt16(reg.aDatentraegerabbild, 1578) / 100.0);

                            bool convert = false;
                            // When CMain.SameDecade reports false for the two versions, the user
                            // chooses between converting and cancelling. Otherwise the conversion
                            // runs without asking whenever the two numbers are not exactly equal,
                            // for example 131 against 132.
                            if (!CMain.SameDecade((System.BitConverter.ToUInt16(reg.aDatentraegerabbild, 1578)), int.Parse(version.defaultValue)))
                            {
                                // RENVOTIX-Konvertierung ist nötig
                                convert = true;
                                if (CMessageBox.Show(title, text.Replace("$DEVICEVERSION$", fileversionstring).Replace("$MODULVERSION$", modulversionstring), a_applicationInfo.applicationTitle, new string[] { convertButton, cancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.OK)
                                {
                                    convert = false;
                                }
                            }
                            else
                            {
                                // RENVOTIX-Konvertierung ist nicht nötig
                                convert = !(System.BitConverter.ToUInt16(reg.aDatentraegerabbild, 1578) == int.Parse(version.defaultValue));
                            }
                            // On conversion, the converted bytes replace the image, interlocks are
                            // recalculated and imported, and clearing the flag makes the shared
                            // recalculation below skip once.
                            if (convert)
                            {
                                reg.aDatentraegerabbild = KonvierterterAbbild.aDatentraegerabbild;
                                RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        // Without a usable image file, reg is replaced by a new image and the user
                        // is told that the consistency check cannot run. Online conversion is
                        // switched off for PreReadDirectoryOnline.
                        reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                        CWPFLanguageResourceManager manager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        String msg = "";
                        String msg2 = manager.getString("strVersionConvertButton");
                        Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref msg);
                        CMessageBox.Show(msg, msg2, MessageBoxButtons.OK);
                        m_bConversionOnline = false;
                    }
                    // m_bVerriegelungenBerechnen works as a one-shot skip. A branch that has
                    // already imported recalculated data clears it, and the next pass through here
                    // sets it back to true instead of recalculating.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
                        RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    // After each read branch, parameters flagged FlagLowerLimit are reset to their
                    // defaults.
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (theAction == TTV4Action.ReadMemoryModule)
                {
                    foreach (ITreeItem Item in a_data)
                    {

                        try
                        {
                            if (Item is IBaseParameter)
                            {
                                // For items with these six communication ids, a read value of "0"
                                // is replaced by "2". An exception on a single item is swallowed,
                                // so the rest of the list is still processed.
                                if (Item.communicationItem == "178" || Item.communicationItem == "181" || Item.communicationItem == "184" || Item.communicationItem == "361" || Item.communicationItem == "364" || Item.communicationItem == "367")
                                {
                                    if (Item.Value == "0") Item.Value = "2";
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    SanityCheckGeraetAusgelesen(a_data);
                }
                else if (theAction == TTV4Action.LoadFile)
                { //load file
                    // File loading arrives here twice. On the first call (flag false), the
                    // NEUEVERSION432INDIKATOR item is marked with "10" and recalculation is
                    // suppressed. On the next call (flag true), the flag is reset and the loaded
                    // file is processed.
                    if (!m_bEventVorLadenAbgeschlossen)
                    {
                        m_bGeladeneDateiFormat422 = false;
                        foreach (ITreeItem listitem in a_data)
                        {
                            if (listitem.name == "NEUEVERSION432INDIKATOR")
                            {
                                listitem.Value = "10";
                                break;
                            }
                        }
                        m_bEventVorLadenAbgeschlossen = true;
                        m_bVerriegelungenBerechnen = false;
                    }
                    else
                    {
                        m_bEventVorLadenAbgeschlossen = false;
                        m_bVerriegelungenBerechnen = true;
                        // The loaded file is fetched again through the shared LoadFile class. Its
                        // ID list decides between restoring a stored complete image and rebuilding
                        // the image from the edited values.
                        TrovisDllGemeinsameKlassen.ProcessedLoadedFile pdf = TrovisDllGemeinsameKlassen.LoadFile.LoadProcessedFile();
                        List<string> ListeDerIDsOfLoadedFile = TrovisDllGemeinsameKlassen.LoadFile.GetIdListOfLoadedFile(pdf);

                        // A file that contains only ID 9999 carries a complete image. The image is
                        // decompressed, copied into a fresh image, recalculated and imported,
                        // replacing the tree values it covers.
                        if (ListeDerIDsOfLoadedFile[0] == "9999" && ListeDerIDsOfLoadedFile.Count == 1)
                        {
                            if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
                            {
                                string s = a_data[0].database.currentParameterTable.parameters[9999].Value;
                                byte[] nTempAbbildAusStringVektor = AppDatenaustausch.GetAbbildFromCompressedString(s);
                                IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                                Buffer.BlockCopy(nTempAbbildAusStringVektor, 0, reg.aDatentraegerabbild, 0, nTempAbbildAusStringVektor.Length);
                                RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        else
                        {
                            // The marker written on the first call still reads "10" only if
                            // nothing replaced it between the two calls; that case is recorded as
                            // format 422. The found marker is reset to its default in either case.
                            foreach (ITreeItem listitem in a_data)
                            {
                                if (listitem.name == "NEUEVERSION432INDIKATOR")
                                {
                                    if (listitem.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }
                                    listitem.Value = listitem.defaultValue;
                                    break;
                                }
                            }

                            if (m_bGeladeneDateiFormat422)
                            {
                                // Items edited in the file are collected so that the variable sync
                                // below and the image packing can tell file edits from template
                                // values.
                                List<string> ListeDerEditiertenItems = TrovisDllGemeinsameKlassen.LoadFile.GetListOfEditedItems(pdf);
                                // Dieses Abbild ist nach dem Editieren (von der Datei einlesen), aber vor der Konsistenzprüfung
                                IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);

                                Dictionary<string, SdcMemoryModuleKT.DB_ENTRY> TempSPPTabelle = null;
                                List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> ListeMitRelevantenParametereintraegen = null;
                                // Files at or above
                                // CGlobals.ModulversionToBeEditedConsistentlyFromNow use
                                // OldKTSPP422.xml and Old422.xml from the module directory. Older
                                // files have their SPP table and parameter list derived from the
                                // file itself.
                                if ( int.Parse(pdf.version) >= CGlobals.ModulversionToBeEditedConsistentlyFromNow )
                                {
                                    TempSPPTabelle = AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\OldKTSPP422.xml");
                                    ListeMitRelevantenParametereintraegen = GetTreeListeParameterEntries(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString() + "\\Old422.xml");
                                }
                                else
                                {
                                    TempSPPTabelle = TrovisDllGemeinsameKlassen.CommonFunctions.AltesSPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), pdf.database, pdf.version);
                                    ListeMitRelevantenParametereintraegen = TrovisDllGemeinsameKlassen.LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, pdf);
                                }                                
                                // Prüfe, ob manuell im TreeTable geänderte Werte noch zu ändern sind
                                List<string> ZuPruefendeIDs = new List<string>();
                                // List positions are grouped by variable. An entry whose
                                // communicationItem contains "&" belongs to the variable named by
                                // that text without "&", so entries "&120" at positions 3 and 7
                                // give the key "120" with positions [3, 7].
                                Dictionary<string, List<int>> VarbundListMapVektorPosition = new Dictionary<string, List<int>>();
                                for (int i = 0; i < ListeMitRelevantenParametereintraegen.Count; i++)
                                {
                                    if (ListeMitRelevantenParametereintraegen[i].communicationItem.Contains("&")) // Dies ist ein in einer Variable definierter Wert
                                    {  
                                        string entfernterinhalt = ListeMitRelevantenParametereintraegen[i].communicationItem.Replace("&", "");
                                        if (!ZuPruefendeIDs.Contains(entfernterinhalt))
                                        {
                                            List<int> ListeDerMapPositionen = new List<int>();
                                            ListeDerMapPositionen.Add(i);
                                            ZuPruefendeIDs.Add(entfernterinhalt);
                                            VarbundListMapVektorPosition.Add(entfernterinhalt, ListeDerMapPositionen);
                                        }
                                        else
                                        {
                                            VarbundListMapVektorPosition[entfernterinhalt].Add(i);
                                        }
                                    }
                                }
                                // Prüfe aber nur die Variablen, in denen Parameter sind, die aus der Datei editiert sind
                                foreach (KeyValuePair<string, List<int>> kvp in VarbundListMapVektorPosition)
                                {
                                    // Variables that appear in either consistency list of
                                    // RENVOTIXAnbindung are left alone; only the remaining
                                    // variables are synchronised below.
                                    if (!RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(kvp.Key) && // Ausgabefelder werden von diesem Treeviewitem eh nicht beeinflusst
                                        !RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(kvp.Key)) // Die in die Datei einzulesenden Items sind vom Pruefwert innerhalb der Vorlage von diesem Treeviewitem abhaengig
                                    {
                                        bool EnthaeltEditierteItems = false;
                                        // Prüfung, ob einer der Parameter in der Variable eine Datei eingefügt wurde
                                        for (int z = 0; z < kvp.Value.Count; z++)
                                        {
                                            // One edited member is enough: the loop stops, and the
                                            // variable is left as the file set it.
                                            if (ListeDerEditiertenItems.Contains(ListeMitRelevantenParametereintraegen[kvp.Value[z]].Id))
                                            {
                                                EnthaeltEditierteItems = true;
                                                break;
                                            }
                                        }
                                        if(!EnthaeltEditierteItems)
                                        {
                                            //prüfen, ob alle Parameter den gleichen Wert in der Datei haben
                                            bool derselbe = true;
                                            // Neighbouring members are compared pairwise. A
                                            // variable with a single member counts as consistent.
                                            for (int i = 0; i < kvp.Value.Count - 1; i++)
                                            {
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(ListeMitRelevantenParametereintraegen[kvp.Value[i]].Id)].Value !=
                                                        a_data[0].database.currentParameterTable.parameters[int.Parse(ListeMitRelevantenParametereintraegen[kvp.Value[i + 1]].Id)].Value)
                                                {
                                                    derselbe = false;
                                                    break;
                                                }
                                            }
                                            // When all members agree, the parameter whose id is
                                            // the variable name takes their common value. For
                                            // example, members at "5" and parameter 120 at "4" set
                                            // parameter 120 to "5".
                                            if (derselbe) // alle Parameter, die diese Variable ausmachen sind gleich im Dokument ausgelegt und es ist kein Datei-Edit vorhanden
                                            {
                                                //Prüfen, ob der Treeviewparameter auch denselben Wert hat
                                                if (a_data[0].database.currentParameterTable.parameters[int.Parse(kvp.Key)].Value !=
                                                            a_data[0].database.currentParameterTable.parameters[int.Parse(ListeMitRelevantenParametereintraegen[kvp.Value[0]].Id)].Value)
                                                {
                                                    // Auf diesen Wert muss gesetzt werden
                                                    a_data[0].database.currentParameterTable.parameters[int.Parse(kvp.Key)].Value =
                                                        a_data[0].database.currentParameterTable.parameters[int.Parse(ListeMitRelevantenParametereintraegen[kvp.Value[0]].Id)].Value;
                                                }
                                            }
                                        }
                                    }
                                }

                                // The image is packed with TempSPPTabelle and the older entry
                                // list; the import below maps it back through m_dbSPPTabelle.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, ListeMitRelevantenParametereintraegen, ListeDerEditiertenItems, reg, TempSPPTabelle);  // Steckt schon die Parameter aus der Datei drin

                                // Only files below the threshold get the firmware version copied
                                // in and a version conversion applied before the interlocks are
                                // recalculated.
                                if (int.Parse(pdf.version) < CGlobals.ModulversionToBeEditedConsistentlyFromNow)
                                { 
                                    TrovisDllGemeinsameKlassen.CommonFunctions.CopyFWVersionManuallyIntoReglerabbild(ref reg, pdf);
                                    RENVOTIX_200.RENVOTIXVersionskonvertierung(ref reg, CMain.Ist5575_8(a_applicationInfo));
                                }
                                RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                                RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                        // berechnet alles nochmal neu (Rangeinschraenkungen etc.)
                        if (m_bVerriegelungenBerechnen)
                        {
                            // This runs when neither the 9999 restore nor the format 422 path has
                            // recalculated: the tree is packed, recalculated and imported once
                            // more.
                            IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
                            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                        }
                        SanityCheckGeraetAusgelesen(a_data);
                    }
                }
                else
                { 
                    // For all other actions, nothing is recalculated here while online. Offline,
                    // the same one-shot flag as above decides.
                    if (!bOnlineMode)
                    {
                        // Nur im Offlinemodus ist an dieser Stelle alles berechnet

                        if (m_bVerriegelungenBerechnen)
                        {
                            IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild reg = new IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.Reglerabbild(1);
                            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
                            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                        }
                        else
                        {
                            m_bVerriegelungenBerechnen = true;
                        }
                    }
                }
                //---------------- Erzeuge ReglerAbbild und backup in der Variable 9999
                ErzeugeKomplettesAbbildFuerID9999(a_data, CMain.Ist5575_8(a_applicationInfo));
                
                // The language setup runs while the global language code is still empty. It also
                // subscribes languageChangedEventHandler, so later language changes load the
                // matching file.
                if (Trovis55xx.Globals.g_strLangCode == string.Empty)
                {
                    // enable StringTable from Database
                    Trovis55xx.Globals.g_applicationInfo = a_applicationInfo;
                    CMain.setLanguageFile(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString(), a_applicationInfo.language);
                    try
                    {
                        a_applicationInfo.getDatabase().languageChangedEvent += new EventHandler(languageChangedEventHandler);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
                }
                // Set on every pass that reaches this point; nothing in this class clears it.
                CGlobals.g_bUpdatingAfterUploading = true;

            }
            catch (Exception theEx)
            { throw theEx; }
            // Modifiziert darf nur dann gelöscht werden, wenn sie vorher nicht gesetzt war. So kann ein angehender Download erkannt werden.
            if(!bModified && ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isModified())
                ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).clearModified();
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Resets every parameter that carries FlagLowerLimit to its defaultValue; items that are
        /// not IBaseParameter are skipped. It runs after each read and load path, so such items end
        /// up at their defaults instead of the values taken from the device or file.
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            foreach (ITreeItem pitem in a_data)
            {
                if (pitem is IBaseParameter)
                {
                    if ((pitem.parameterFlags & (TParameterFlags.FlagLowerLimit)) == (TParameterFlags.FlagLowerLimit))
                    {
                        pitem.Value = pitem.defaultValue;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation and, on Yes, normalises the download data in place. It writes the
        /// function-block configuration as hex strings, copies M2 and flow-rate values between
        /// slots, turns "P" into commas in three number strings and keeps only the low byte of a
        /// flag item. Answering No returns false before anything is written.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String msg = "";
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref msg);
            // Button2 (No) is the default. Any answer other than Yes sets erg to 1 and ends the
            // method here.
            int erg = (IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show(msg, "", a_applicationInfo.applicationTitle, ProviderMessageBoxButtons.YesNo, ProviderMessageBoxIcon.Question, ProviderMessageBoxDefaultButton.Button2) == ProviderMessageBoxResultEx.Yes) ? 0 : 1;
             if (erg == 1)
                 return new CSimpleActionResult(false);
            bool bDummy1 = true;
            float[] anFlowrate = new float[128];
            CDataManager Iterator = new CDataManager(a_data);
            CObject5579_210 o5575 = new CObject5579_210();
            o5575.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            o5575.ExtractCommonData(ref Iterator);
            o5575.setup_co_daten();
            String s;
            // Eight rows of three bytes, one per CO in the order CO1, CO2, CO4, CO5, CO6, CO7,
            // CO8, CO3. PostEditFBArray_210 decodes a string back into the COs in the same order.
            byte[][] abzw = Utility.CreateJaggedArray<byte[][]>(8, 3);
            int[] anInfo = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (int j = 0; j < 8; ++j)
            {
                Array.Copy(o5575.conf.info[anInfo[j]], abzw[j], 3);
            }
            // Fill the buffer     (Header)
            s = "";
            // The 24 bytes become 48 uppercase hex characters, row by row. A first row of {0x01,
            // 0x00, 0xFF} makes the string start with "0100FF".
            for (int j = 0; j < 24; ++j)
            {
                String hilf = "";
                hilf = string.Format("{0:X2}", abzw[j / 3][j % 3]);
                s = s + hilf;
            }

            // The header string is written three items before the position that ExtractCommonData
            // left. The CO9 string follows in the next item.
            Iterator.MoveIterator(-3);
            Iterator.AddString( s, 2, 0 );

            s = "";
            // Only CO9's three bytes are encoded here, giving six hex characters; j / 3 is always
            // 0 in this loop.
            Array.Copy(o5575.conf.info[CGlobals.CO9], abzw[0], 3);
            for (int j = 0; j < 3; ++j)
            {
                String hilf = "";
                hilf = string.Format("{0:X2}", abzw[j / 3][j % 3]);
                s = s + hilf;
            }
            Iterator.AddString(s, 2, 0);

            //Randbedingung setzen

            Iterator.MoveIterator(1);
            // After one item is skipped, the constant 1 is written to the next item, whose end is
            // position Q for the M2 step.
            Iterator.AddString(1, 2, 0);
            bDummy1 = o5575.WWmitMischer();
            Trace.WriteLine("PostEditM2Param Called with bCo4Active ={0}", bDummy1.ToString());
            int nInt = 0;
            // The nine M2 values are taken 18 items past Q when WWmitMischer is true and 9 items
            // past Q otherwise, then written to the nine items from Q onward. Both cases end at Q
            // + 27, which is the base P of the flow-rate slots.
            if (bDummy1)
            {
                Iterator.MoveIterator(18);
                nInt = 18;
            }
            else
            {
                Iterator.MoveIterator(9);
                nInt = 9;
            }
            for (int ii = 0; ii < 9; ++ii)
            {
                anFlowrate[ii] = (float)(Iterator.ExtractFloat());
            }
            Iterator.MoveIterator(-nInt - 9);
            for (int ii = 0; ii < 9; ++ii)
            {
                Iterator.AddString((double)anFlowrate[ii], 2, 0);
            }
            Iterator.MoveIterator(18);

            bool b5A = false;
            bool b5B = false;
            bool b5D = false;
            bool b6B = false;
            bool b6C = false;

            // Five function-block flags of CO5 and CO6 decide which groups of four flow values are
            // copied. Taking P as the current position, the read slots are P..P+3 (CO5 index 10),
            // P+4..P+7 (CO5 index 11), P+8..P+11 (CO5 index 13), P+12..P+15 (CO6 index 11) and
            // P+16..P+19 (CO6 index 12). Each block moves the iterator back to P.
            b5A = o5575.GetInfo(CGlobals.CO5, 10);
            b5B = o5575.GetInfo(CGlobals.CO5, 11);
            b5D = o5575.GetInfo(CGlobals.CO5, 13);

            b6B = o5575.GetInfo(CGlobals.CO6, 11);
            b6C = o5575.GetInfo(CGlobals.CO6, 12);

            // CO5 index 10 takes precedence over CO6 index 12 as the source of the first group.
            // CO5 index 13 replaces that first group when CO5 index 11 is also set.
            if (b5A)
            {
                for (int ii = 0; ii < 4; ++ii)
                    anFlowrate[ii] = (float)Iterator.ExtractFloat();
                Iterator.MoveIterator(-4);
            }
            else if (b6C)
            {
                Iterator.MoveIterator(16);

                for (int ii = 0; ii < 4; ++ii)
                    anFlowrate[ii] = (float)Iterator.ExtractFloat();
                Iterator.MoveIterator(-20);
            }
            if (b5B)
            {
                Iterator.MoveIterator(4);
                for (int ii = 0; ii < 4; ++ii)
                    anFlowrate[ii + 4] = (float)(Iterator.ExtractFloat());
                Iterator.MoveIterator(-8);
                if (b5D)
                {
                    Iterator.MoveIterator(8);
                    for (int ii = 0; ii < 4; ++ii)
                        anFlowrate[ii] = (float)(Iterator.ExtractFloat());
                    Iterator.MoveIterator(-12);
                }
            }
            else if (b6B)
            {
                Iterator.MoveIterator(12);
                for (int ii = 0; ii < 4; ++ii)
                    anFlowrate[ii + 4] = (float)(Iterator.ExtractFloat());
                Iterator.MoveIterator(-16);
            }

            // The first group is written to P+20..P+23 and the second to P+24..P+27. With neither
            // flag of a group set, its slots keep their values.
            if (b5A || b6C || b5D)
            {
                Iterator.MoveIterator(20);
                for (int ii = 0; ii < 4; ++ii)
                {
                    Iterator.AddString((double)anFlowrate[ii], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB10 || CGlobals.CO6FB12 Pa{0}={1}", ii, anFlowrate[ii]));
                }
                Iterator.MoveIterator(-24);
            }

            if (b5B || b6B)
            {
                Iterator.MoveIterator(24);
                for (int ii = 0; ii < 4; ++ii)
                {
                    Iterator.AddString((double)anFlowrate[ii + 4], 2, 0);
                    Trace.WriteLine(string.Format("PostEditFlowRate CGlobals.CO5FB11 || CGlobals.CO6FB11 Pa{0}={1}", ii, anFlowrate[ii + 4]));
                }
                Iterator.MoveIterator(-28);
            }
            // Werte auslesen und übergeben
            Iterator.MoveIterator(28);
            // Starting at P+28, three number strings are uppercased and each "P" is replaced by a
            // comma before being written back in place, so "12p5" becomes "12,5".
            for (int ii = 0; ii < 3; ++ii )
            {
                s = Iterator.ExtractString();
                s = s.ToUpper();
                s = s.Replace('P', ',');
                Iterator.MoveIterator(-1);
                Iterator.AddString(s, 2, 0);
                Trace.WriteLine(string.Format("PostEditNumber  {0}", s));
            }
            int nSf, nSf2, nSfo;
            nSfo = Iterator.ExtractInt();
            nSf = Iterator.ExtractInt();
            // Only the low byte of the first flag item is kept. 0x1234 becomes 0x34 and is written
            // two items back, over that same first item.
            nSf2 = (byte)nSfo;

            Iterator.MoveIterator(-2);
            Iterator.AddString(nSf2, 2, 0);   // SonderFlags

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Reads five integers and writes the first back to item 1. If that version lies outside
        /// the module's range in items 3 and 4, item 0 is reset to its defaultValue; with min 100
        /// and max 199, a version of 250 is replaced. Both paths return success.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            int nVersion = Iterator.ExtractInt();
            int nActualVersion = Iterator.ExtractInt();


            int nVersion_200 = Iterator.ExtractInt();
            int nVersionModuleMin = Iterator.ExtractInt();
            int nVersionModuleMax = Iterator.ExtractInt();
            Iterator.InitIterator();
            Iterator.MoveIterator(1);
            Iterator.AddString(nVersion, 2, 0);
            if (nVersion < nVersionModuleMin || nVersion > nVersionModuleMax)
            {
                // If the default is not a number, TryParse leaves nVersion at 0, and 0 is written.
                int.TryParse(a_data[0].defaultValue, out nVersion);
                Iterator.InitIterator();
                Iterator.AddString(nVersion, 2, 0);
                return new CSimpleActionResult(true);
            }
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Decodes the hex button string at the fixed item 334 into CO9's configuration bytes. It
        /// then rewrites every function-block item of all COs with its value and lock state. Only
        /// the first three bytes (six hex characters) reach the configuration, although the string
        /// fills a 5×3 buffer row by row. The sensor data is always written next; the configuration
        /// data is written only when the device is online, because the stored flag is replaced by
        /// isOnlineMode.
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;
            
            byte[][] abButtons = Utility.CreateJaggedArray<byte[][]>(5, 3);


            char[] ss = new char[3];

            CDataManager Iterator = new CDataManager(a_data);
            CObject5579_210 o5575 = new CObject5579_210();
            o5575.ExtractCommonData(ref Iterator);

            Iterator.InitIterator();
            Iterator.MoveIterator(334);  // Fixer Anfangswert

            string sButtons = Iterator.ExtractString();

            bool bOld_sg = Iterator.ExtractInt() != 0;

            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

            // The flag read from the item is overwritten, so only the online state decides whether
            // UpdateConfData runs at the end.
            bOld_sg = theTV4.isOnlineMode;
            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", sButtons));
            int nArraySize = abButtons.Length * abButtons[0].Length;

            Utility.FillArray2(abButtons, (byte)0, 5, 3);

            int nLength = sButtons.Length / 2;

            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------\n", nLength));

            // Each pair of hex characters becomes one byte, placed row by row. Pair 4 goes to row
            // 1, column 1, because 4 / 3 = 1 and 4 % 3 = 1.
            for (i = 0; i < nLength; i++)
            {
                string subsbuffer = sButtons.Substring(i * 2, 2);
                abButtons[i / 3][i % 3] = System.Convert.ToByte(subsbuffer, 16);
            }
            Array.Copy(abButtons[0], o5575.conf.info[CGlobals.CO9], 3);
            o5575.setup_co_daten();

            // da sich die FBClasse geändert hat, müssen wir jetzt die Reihenfolge der CO beachten!

            Iterator.InitIterator();
            // Writing restarts at item 0 and runs CO by CO in the order CO1, CO2, CO4, CO5, CO6,
            // CO7, CO9, each over its own function-block range; changing any range shifts all
            // later items. EnableLock receives true for blocks whose GetState is false.
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO1, i));  // sollte ein Vorteil gegenüber Buttons sein   
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            // CO2-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO2, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            // CO4-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO4, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            // CO5-Inhalt
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO5, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            // CO6-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO6, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            // CO7-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0} = {1}", i, o5575.GetInfoInt(CGlobals.CO7, i)));
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO7, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            // CO9-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO9->FB{0} = {1}", i, o5575.GetInfoInt(CGlobals.CO9, i)));
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO9, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            // The sensor data starts five items after the last function-block item.
            Iterator.MoveIterator(5);
            o5575.UpdateFuehlerData(ref Iterator);
            if (bOld_sg)
            {
                o5575.UpdateConfData(ref Iterator);
            }

            return new CSimpleActionResult(true);
        }
        /// <summary>
        /// Same rewrite as PostEditFBArrayEx_210, with two differences. The hex string fills all
        /// eight rows, and each row goes to its CO in the order CheckBeforeDownload_190 writes
        /// them. The configuration data is written when the flag item after the string is non-zero,
        /// not when the device is online.
        /// </summary>
        public static CSimpleActionResult PostEditFBArray_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;

            byte[][] abButtons = Utility.CreateJaggedArray<byte[][]>(8, 3);


            char[] ss = new char[3];

            CDataManager Iterator = new CDataManager(a_data);
            CObject5579_210 o5575 = new CObject5579_210();
            o5575.ExtractCommonData(ref Iterator);

            Iterator.InitIterator();
            Iterator.MoveIterator(334);  // Fixer Anfangswert

            string sButtons = Iterator.ExtractString();

            bool bOld_sg = Iterator.ExtractInt() != 0;
            Trace.WriteLine(String.Format(">>>> PostEditFBArray BitArry={0} >>", sButtons));
            int nArraySize = abButtons.Length * abButtons[0].Length;

            Utility.FillArray2(abButtons, (byte)0, 8, 3);

            int nLength = sButtons.Length / 2;

            Trace.WriteLine(String.Format("------------>PostEditFBArray_200 nLength ({0})<-----------------", nLength));

            for (i = 0; i < nLength; i++)
            {
                string subsbuffer = sButtons.Substring(i * 2, 2);
                // Decoding runs row by row: a 48-character string fills all 8×3 bytes, and a start
                // of "0A0000" gives CO1 the bytes 0x0A, 0x00, 0x00.
                abButtons[i / 3][i % 3] = System.Convert.ToByte(subsbuffer, 16);
            }
            // This CO order must match the encoding in CheckBeforeDownload_190, or bytes land in
            // the wrong CO.
            int[] anCO = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (i = 0; i < 8; ++i )
            {
                Array.Copy(abButtons[i], o5575.conf.info[anCO[i]], 3);
            }
            o5575.setup_co_daten();

            Iterator.InitIterator();
            // CO1-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO1, i));  // sollte ein Vorteil gegenüber Buttons sein   
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO1, i), 2, 0);
            }
            // CO2-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO2, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO2, i), 2, 0);
            }
            // CO4-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO4, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO4, i), 2, 0);
            }
            // CO5-Inhalt
            for (i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO5, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO5, i), 2, 0);
            }
            // CO6-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO6, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO6, i), 2, 0);
            }
            // CO7-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CGlobals.CO7->FB{0}  = {1}  \n", i, o5575.GetInfoInt(CGlobals.CO7, i)));
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO7, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO7, i), 2, 0);
            }
            // CO9-Inhalt
            for (i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                Trace.WriteLine(string.Format("CO9->FB{0} = {1} \n", i, o5575.GetInfoInt(CGlobals.CO9, i)));
                Iterator.EnableLock(!o5575.GetState(CGlobals.CO9, i));  // sollte ein Vorteil gegenüber Buttons sein
                Iterator.AddString(o5575.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }
            Iterator.MoveIterator(5);
            o5575.UpdateFuehlerData(ref Iterator);
            if (bOld_sg)
            {
                o5575.UpdateConfData(ref Iterator);
            }

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Merges the choice in item 0 into the special flags in item 1 and also keeps them in
        /// CGlobals.g_intSonderFlags_200. A non-zero choice is ORed in, so choice 0x20 on flags
        /// 0x05 gives 0x25. Choice 0 clears bit 0x20 if it is set (0x25 becomes 0x05) and otherwise
        /// leaves the flags unchanged.
        /// </summary>
        public static CSimpleActionResult PostEditAnaBin(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            int nChoice = Iterator.ExtractInt();
            int nSonderFlags = Iterator.ExtractInt();
            if (nChoice == 0)
            {
                nSonderFlags = (nSonderFlags & 0x20) == 0 ? nSonderFlags | nChoice : nSonderFlags & ~0x20;
            }
            else
            {
                nSonderFlags |= nChoice;
            }
            String sText = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nChoice, nSonderFlags) ;
            // After two extracts the iterator stands on item 2, so one step back writes over the
            // flag item 1.
            Iterator.MoveIterator(-1);
            Iterator.AddString(nSonderFlags, 2, 0);   // SonderFlags
            CGlobals.g_intSonderFlags_200 = nSonderFlags;
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Splits a bit word from item 0 into single 0/1 items. Through anFlagToNumber, indices 9,
        /// 16 and 10 map to bits 8, 14 and 9, which are written to items 1 to 3. Item 4 is skipped,
        /// then items 5 to 7 receive bit 8 again and bits 12 and 13 (4096 and 8192). Because
        /// &lt;&lt; binds tighter than &amp;, each test reads as nBits &amp; (1 &lt;&lt; n). A word
        /// of 0x0100 sets items 1 and 5 to 1 and the others to 0.
        /// </summary>
        public static CSimpleActionResult PostEditBEArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int[] anFlagToNumber = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };

            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            int nBits = Iterator.ExtractInt();
            string sBits = "";


            sBits = string.Format("{0:X2}", nBits);
            Iterator.AddString((nBits & 1 << anFlagToNumber[9]) == 0 ? 0 : 1, 2, 0);
            Iterator.AddString((nBits & 1 << anFlagToNumber[16]) == 0 ? 0 : 1, 2, 0);
            Iterator.AddString((nBits & 1 << anFlagToNumber[10]) == 0 ? 0 : 1, 2, 0);

            Iterator.MoveIterator(1);

            Iterator.AddString((nBits & 1 << anFlagToNumber[9]) == 0 ? 0 : 1, 2, 0);
            Iterator.AddString((nBits & 4096) == 0 ? 0 : 1, 2, 0);
            Iterator.AddString((nBits & 8192) == 0 ? 0 : 1, 2, 0);
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Shows the combo dialog for the choice in item 0. Items 1 to 6 hold the version (replaced
        /// by the database's current version number), the caption text, a bit index nMin, a bit
        /// word nMax, a default and the second special-flag word. The flag word is loaded into
        /// CGlobals.g_intSonderFlags2_200. The choice is written back to item 0 and the flag word
        /// to item 6.
        /// </summary>
        public static CSimpleEditActionResult EditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            string s = String.Format("{0}", Iterator.GetCount());


            CComboEditDlg SchleichMengBegr = new CComboEditDlg();
            string strChoice = Iterator.ExtractString();
            string strChoice2 = Iterator.ExtractString();
            strChoice2 = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            string strshow = Iterator.ExtractString();

            int nMin = Iterator.ExtractInt();
            int nMax = Iterator.ExtractInt();
            int nDefault = Iterator.ExtractInt();


            string hilf = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            CGlobals.g_intSonderFlags2_200 = Iterator.ExtractInt();
            hilf = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);
            int iCount = 0;
            string strKey, strDummy;
            bool b_FoundDefault = false;
            int the_not_found_value;

            // Below version 200, four items are skipped before the key/value pairs; from 200 on,
            // the pairs follow directly. The count of 4 drops by 2 per pair, so exactly two pairs
            // are read.
            if (int.Parse(strChoice2) < 200)
            {
                Iterator.MoveIterator(4);
                iCount = 4;
                while (iCount != 0)
                {
                    strKey = Iterator.ExtractString();
                    strDummy = Iterator.ExtractString();

                    try
                    {
                        // A repeated key makes the map throw ArgumentException, which is ignored
                        // here, so the first entry for a key stays.
                        SchleichMengBegr.m_dataMap.Add(strKey, strDummy);
                        if (String.Compare(strDummy, strChoice) == 0)
                        {
                            b_FoundDefault = true;
                            strDummy = strKey;
                        }
                    }
                    catch (ArgumentException)
                    {
                    }
                    iCount -= 2;
                }
                if (!b_FoundDefault)
                {
                    the_not_found_value = Int32.Parse(strChoice);
                }

                SchleichMengBegr.m_strChoice = String.Format("{0}", strChoice);
                SchleichMengBegr.m_strText = String.Format("{0}", strshow);
                SchleichMengBegr.ShowDialog();
                if (SchleichMengBegr.DialogResult == true)
                {
                    // Only a confirmed dialog changes the choice; cancelling writes the old choice
                    // back.
                    strChoice = String.Format("{0}", SchleichMengBegr.m_strChoice);
                }
            }
            else
            {
                iCount = 4;
                while (iCount != 0)
                {
                    strKey = Iterator.ExtractString();
                    strDummy = Iterator.ExtractString();

                    try
                    {
                        SchleichMengBegr.m_dataMap.Add(strKey, strDummy);
                        if (String.Compare(strDummy, strChoice) == 0)
                        {
                            b_FoundDefault = true;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                    }
                    iCount -= 2;
                }
                SchleichMengBegr.m_strChoice = String.Format("{0}", strChoice);
                SchleichMengBegr.m_strText = String.Format("{0}", strshow);
                SchleichMengBegr.ShowDialog();
                if (SchleichMengBegr.DialogResult == true)
                {
                    strChoice = String.Format("{0}", SchleichMengBegr.m_strChoice);
                    // A non-zero choice clears bit 0 of the flag word. Choice 0 sets it and opens
                    // a second dialog for bit nMin inside nMax.
                    if (Int32.Parse(strChoice) != 0)
                    {
                        CGlobals.g_intSonderFlags2_200 &= (~1);
                    }
                    else
                    {
                        CGlobals.g_intSonderFlags2_200 |= 1;
                        string sMsg2 = "{0}";
                        int normale_antwort;
                        // The preselected answer is that bit: nMin 3 with nMax 0x0008 gives 1.
                        if ((nMax & 1 << nMin) == 0) normale_antwort = 0; else normale_antwort = 1;

                        string msg2 = string.Format(sMsg2, normale_antwort);
                        string sBuffer = string.Format("{0}  {1:X4}", msg2, nMax);

                        iCount = 4;
                        b_FoundDefault = false;
                        SchleichMengBegr = new CComboEditDlg();
                        SchleichMengBegr.m_dataMap.Clear();
                        // The second dialog reads the next two pairs, continuing from where the
                        // first pair loop stopped.
                        while (iCount != 0)
                        {
                            strKey = Iterator.ExtractString();
                            strDummy = Iterator.ExtractString();
                            try
                            {
                                SchleichMengBegr.m_dataMap.Add(strKey, strDummy);
                                if (String.Compare(strDummy, msg2) == 0)
                                {
                                    b_FoundDefault = true;
                                }
                            }
                            catch (ArgumentException ex)
                            {
                                MessageBox.Show(ex.Message + ": " + ex.StackTrace);
                            }

                            iCount -= 2;
                        }

                        SchleichMengBegr.m_strChoice = String.Format("{0}", msg2);
                        SchleichMengBegr.m_strText = String.Format("{0}", strshow);
                        SchleichMengBegr.ShowDialog();
                        if (SchleichMengBegr.DialogResult == true)
                        {
                            msg2 = String.Format("{0}", SchleichMengBegr.m_strChoice);
                            sBuffer = String.Format("user choice={0}", msg2);
                            int nValue = Int32.Parse(msg2);
                            // Answer 0 clears bit nMin of nMax and any other answer sets it. The
                            // new word is written to item 4.
                            if (nValue == 0)
                            {
                                nMax &= ~(1 << nMin);
                            }
                            else
                            {
                                nMax |= 1 << nMin;
                            }
                            Iterator.InitIterator();
                            Iterator.MoveIterator(4);
                            Iterator.AddString(nMax, 2, 0);
                        }
                    }
                }
            }

            Iterator.InitIterator();

            Iterator.AddString(strChoice, 2, 0);

            // After item 0 is written, the iterator stands on item 1, so a move of 5 reaches item
            // 6, the flag word.
            Iterator.MoveIterator(5);
            Iterator.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);
            hilf = string.Format("{0:X2}", CGlobals.g_intSonderFlags2_200);

            return new CSimpleEditActionResult(true);
        }

        /// <summary>
        /// Maps the raw value in item 0 to its display key. The two pairs after the header are
        /// searched for a value equal to the raw text, and that pair's key is returned. Item 1 is
        /// consumed and item 2 skipped, and below version 200 four more items are skipped. Without
        /// a match, the raw text is returned unchanged, with icon index -1.
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();

            String strValue = Iterator.ExtractString();
            string strChoice = Iterator.ExtractString();
            strChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String strLog = String.Format("Value To Convert({0}", strValue);

            int iCount = Iterator.GetCount();
            Iterator.MoveIterator(1);

            if (int.Parse(strChoice) <200)
            {
                Iterator.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }
            String s = "";
            String strParaValue = "";
            String dummy;
            bool found = false;
            while (iCount != 0)
            {
                s = Iterator.ExtractString();
                strParaValue = Iterator.ExtractString();
                dummy = strParaValue;
                if (dummy.CompareTo(strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }

            if (found)
            {
                strLog = String.Format("Value({0})   {1} --> {2}", strValue, s, strParaValue);
                strValue = s;
            }
            return new TConvertInResult
            {
                iconIndex = -1,
                Value = strValue

            };
        }

        /// <summary>
        /// Inverse of ConvertSchleichMengBegrToProcessed over the same pairs: a displayed key is
        /// turned back into its value. A pair ("Off", "0") maps "Off" to "0", and text that matches
        /// no key is returned as given.
        /// </summary>
        public static String ConvertSchleichMengBegrToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {

            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            String strValue = Iterator.ExtractString();
            string strChoice = Iterator.ExtractString();
            strChoice = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            String strLog = String.Format("Value To Convert({0}", strValue);

            int iCount = Iterator.GetCount();
            Iterator.MoveIterator(1);
            if (int.Parse(strChoice) < 200)
            {
                Iterator.MoveIterator(4);
                iCount = 4;
            }
            else
            {
                iCount = 4;
            }
            String s = "";
            String strParaValue = "";
            String dummy;
            bool found = false;
            while (iCount != 0)
            {
                s = Iterator.ExtractString();
                strParaValue = Iterator.ExtractString();
                dummy = s;
                if (dummy.CompareTo(strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            strLog = String.Format(" Reverse Value({0})  {1} --> {2}", strValue, s, strParaValue);

            if (found)
            {
                strValue = strParaValue;
            }
            return strValue;
        }

        /// <summary>
        /// Folds the selection into bit 1 (value 2) of the special flags. Selection 0 sets the bit
        /// and any other selection clears it, so flags 0x03 with selection 1 become 0x01. The
        /// result is kept in CGlobals.g_intSonderFlags_200 and, after UpdateCommonData has
        /// rewritten the common block and one item is skipped, written to the next item.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            CObject5579_210 o5575 = new CObject5579_210();
            o5575.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            o5575.ExtractCommonData(ref Iterator);

            int nMin = Iterator.ExtractInt();
            int nSonderFlags = Iterator.ExtractInt();

            if (nMin != 0)
            {
                nSonderFlags = (nSonderFlags & 2) == 0 ? nSonderFlags | 0 : nSonderFlags & ~2;
            }
            else
            {
                nSonderFlags |= 2;
            }

            CGlobals.g_intSonderFlags_200 = nSonderFlags;
            o5575.setup_co_daten();
            o5575.UpdateCommonData(ref Iterator);
            Iterator.MoveIterator(1);

            Iterator.AddString(nSonderFlags, 2, 0);   // SonderFlags 1.1 !!


            return new CSimpleActionResult(true);
        }
        /// <summary>
        /// Keeps a group of items and one bit of the special flags in step. Item 0 is the version
        /// (replaced by the database version), item 1 the value nMin, item 2 a bit mirror, item 3
        /// the bit index nMax, item 4 the flags, item 5 a default and item 6 the number of items
        /// that follow. From version 200 on, a value of 0 returns at once, and a non-zero value is
        /// replaced by the current flag bit.
        /// </summary>
        public static CSimpleActionResult PostEditSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            float fSubVersion = (float)Iterator.ExtractFloat();
            fSubVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int nMin = Iterator.ExtractInt();


            if ((nMin == 0) && fSubVersion >= 200)
            {
                return new CSimpleActionResult(true);
            }
            Iterator.MoveIterator(1);

            int nMax = Iterator.ExtractInt();
            int nSonderFlags = Iterator.ExtractInt();
            int nDefault = Iterator.ExtractInt();
            int nCount = Iterator.ExtractInt();
            if (fSubVersion >= 200)
            {
                nMin = ((nSonderFlags & (1 << nMax)) == 0) ? 0 : 1;
            }
            String s;
            if (nCount != 0)
            {
                s = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nMin);
            }
            // The value is copied into each of the nCount items after item 6.
            for (int i = 0; i < nCount; i++)
            {
                Iterator.AddString(nMin, 2, 0);
            }


            // Bit nMax of the flags then follows the value: nMax 3, value 1 and flags 0x00 give
            // 0x08, and item 2 becomes 1.
            if (nMin == 0)
            {
                nSonderFlags = (nSonderFlags & ~(1 << nMax));
            }
            else
            {
                nSonderFlags = (nSonderFlags | (1 << nMax));
            }
            Iterator.InitIterator();
            Iterator.MoveIterator(2);
            // Item 2 receives the bit; item 3 is skipped, and item 4 receives the whole flag word.
            Iterator.AddString(((nSonderFlags & (1 << nMax)) == 0) ? 0 : 1, 2, 0);
            Iterator.MoveIterator(1);
            Iterator.AddString(nSonderFlags, 2, 0);   // SonderFlags
            Iterator.MoveIterator(2);
            s = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nSonderFlags, nMin);

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Item 1 is ignored; the database user level is used instead. Levels 1 and 3 set
        /// CGlobals.g_intExtKurzAdap_200 to 1, which is ORed into bit 0 of the flags. Item 2
        /// receives 32 when flag bit 0x20 is set and 0 otherwise, then item 0 receives the flags.
        /// For example, flags 0x20 at user level 3 give 32 and 0x21.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            int nFlags = Iterator.ExtractInt();
            int nErzdauerZaehlung = Iterator.ExtractInt();
            nErzdauerZaehlung = a_applicationInfo.getDatabase().userLevel;
            int nSchritte = (nFlags & 32) != 0 ? 32 : 0;
            CGlobals.g_intExtKurzAdap_200 = ((nErzdauerZaehlung == 1 ||
                                              nErzdauerZaehlung == 3) ? 1 : 0);

            if (CGlobals.g_intExtKurzAdap_200 != 0)
            {
                nFlags |= CGlobals.g_intExtKurzAdap_200;
            }
            Iterator.AddString(nSchritte, 2, 0);   // HKSchritte
            Iterator.InitIterator();
            Iterator.AddString(nFlags, 2, 0);

            return new CSimpleActionResult(true);
        }
        /// <summary>
        /// Normalises the tariff switch value in item 0 after a write: 129 and 130 become 128, 1
        /// and 2 become 0, and other values stay. The result is kept in
        /// CGlobals.g_intTarifUmSchaltung_200 and written back to item 0 only when it changed.
        /// </summary>
        public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            int nValue = Iterator.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = nValue;
            if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                CGlobals.g_intTarifUmSchaltung_200 == 130)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 128;
                Iterator.MoveIterator(-1);
                Iterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }
            else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                     CGlobals.g_intTarifUmSchaltung_200 == 2)
            {
                CGlobals.g_intTarifUmSchaltung_200 = 0;
                Iterator.MoveIterator(-1);
                Iterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
            }

            return new CSimpleActionResult(true);
        }

        public static CSimpleActionResult PostEditExFerienArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String buffer;
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            buffer = Iterator.ExtractString();
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Stores item 0 as the second special-flag word and mirrors its bit 0 into item 1, so 0x05
        /// gives 1 and 0x04 gives 0.
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            CGlobals.g_intSonderFlags2_200 = Iterator.ExtractInt();
            Iterator.AddString(CGlobals.g_intSonderFlags2_200 & 1, 2, 0);   // SonderFlags
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Stores the start and stop times from items 0 and 1 globally and calls EnableLock with
        /// true when the two differ.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            CGlobals.g_intStartZeit_200 = Iterator.ExtractInt();
            CGlobals.g_intStopZeit_200 = Iterator.ExtractInt();

            Iterator.EnableLock(!(CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200));
            return new CSimpleActionResult(true);
        }

        /*
         *  Änderung ist vorgenommen worden, weil man ohne Online-Upload die Reglerabbilddateien manuell nacheditieren können will
         *  Insofern wird hier einfach der gelesene Parameter aus dem Treeview in die Variable geschrieben
         */
        public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            int nDreher = Iterator.ExtractInt();
            double dGrenzWert = Iterator.ExtractFloat();
            // A non-zero selector routes the limit to the flow limit and zero routes it to the
            // power limit. The cast truncates, so 12.9 is stored as 12.
            if (nDreher != 0)
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)dGrenzWert;
            else
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)dGrenzWert;
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr with the same item layout. The version
        /// comes from item 0 itself, and the early return is inverted: from version 200 on, a
        /// non-zero value returns at once, while 0 is replaced by flag bit nMax. After the flags,
        /// it also writes the default back to item 5.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            float fSubVersion = (float)Iterator.ExtractFloat();
            int nMin = Iterator.ExtractInt();

            if ((nMin != 0) && fSubVersion >= 200)
            {
                return new CSimpleActionResult(true);
            }
            Iterator.MoveIterator(1);

            int nMax = Iterator.ExtractInt();
            int nSonderFlags = Iterator.ExtractInt();
            int nDefault = Iterator.ExtractInt();
            int nCount = Iterator.ExtractInt();
            if (fSubVersion >= 200)
            {
                nMin = ((nSonderFlags & (1 << nMax)) == 0) ? 0 : 1;
            }
            if (nCount != 0)
            {
                String s = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count(), nMin);
            }
            for (int i = 0; i < nCount; i++)
            {
                Iterator.AddString(nMin, 2, 0);
            }


            if (nMin == 0)
            {
                nSonderFlags = (nSonderFlags & ~(1 << nMax));
            }
            else
            {
                nSonderFlags = (nSonderFlags | (1 << nMax));
            }
            Iterator.InitIterator();
            Iterator.MoveIterator(2);
            Iterator.AddString(((nSonderFlags & (1 << nMax)) == 0) ? 0 : 1, 2, 0);
            Iterator.MoveIterator(1);
            Iterator.AddString(nSonderFlags, 2, 0);   // SonderFlags
            Iterator.AddString(nDefault, 2, 0);   // Default SchleichMengBegr

            String s2 = String.Format("1 PostEditSchleichMengBegr {0:X4} -- value {1}", nSonderFlags, nMin);
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// After the common block is rewritten, reads the plant number and the mode item, keeps the
        /// mode's low four bits (0x21 becomes 1) and writes the mode back with
        /// CGlobals.NormalReadOnlyFlags. EnableLock receives false only for plant 2 with mode 1
        /// while CO6 F10 is active. Any exception is shown in a message box and returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ReadingMode_190 >>>");
                CDataManager Iterator = new CDataManager(a_data);
                CObject5579_210 o5575 = new CObject5579_210();
                o5575.ExtractCommonData(ref Iterator);
                o5575.setup_co_daten();
                o5575.UpdateCommonData(ref Iterator);
                int nAnlagenNr = Iterator.ExtractInt();
                int nDefault = Iterator.ExtractInt();
                nDefault &= 0xF;
                Iterator.MoveIterator(-1);
                Iterator.AddString(nDefault, 0, CGlobals.NormalReadOnlyFlags);
                Iterator.EnableLock(!((nAnlagenNr == 2 && nDefault == 1) && o5575.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return new CSimpleActionResult(true);
            }
            catch (Exception e)
            {
                String s = "PostEditWMZ1ReadingMode_190: ";
                s += e.Message;
                MessageBox.Show(s);
                return new CSimpleActionResult(false);
            }
        }

        /// <summary>
        /// When the flag in item 0 is set, the low bytes of items 1 and 2 are ORed and written to
        /// item 2, so 0x80 and 0x01 give 0x81. Otherwise, the value is normalised in the same way
        /// as in PostWriteWMZ1TarUmSchaltung_200. Exceptions are shown in a message box and return
        /// false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager Iterator = new CDataManager(a_data);
                Iterator.InitIterator();
                bool bOld_sg = Iterator.ExtractInt() != 0;

                int nMin = Iterator.ExtractInt();
                int nValue = Iterator.ExtractInt();
                CGlobals.g_intTarifUmSchaltung_200 = nValue;
                if (bOld_sg)
                {
                    nValue = (byte)nMin | (byte)CGlobals.g_intTarifUmSchaltung_200;
                    Iterator.MoveIterator(-1);
                    Iterator.AddString(nValue, 2, 0);
                }
                else
                {
                    if (CGlobals.g_intTarifUmSchaltung_200 == 129 ||
                    CGlobals.g_intTarifUmSchaltung_200 == 130)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 128;
                        Iterator.MoveIterator(-1);
                        Iterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                    else if (CGlobals.g_intTarifUmSchaltung_200 == 1 ||
                             CGlobals.g_intTarifUmSchaltung_200 == 2)
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0;
                        Iterator.MoveIterator(-1);
                        Iterator.AddString(CGlobals.g_intTarifUmSchaltung_200, 0, 1);
                    }
                }
                return new CSimpleActionResult(true);
            }
            catch (Exception e)
            {
                String s = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show(s);
                return new CSimpleActionResult(false);
            }
        }

        /// <summary>
        /// Spreads eight flow values back into the per-function slots, the counterpart of the
        /// gathering in CheckBeforeDownload_190. It acts when the device is online or the download
        /// item is 0, so an offline download leaves the slots as they are.
        /// </summary>
        public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool b5A = false;
            bool b5B = false;
            bool b5D = false;
            bool b6B = false;
            bool b6C = false;
            int i;
            double[] anFlowrate = new double[8];

            CDataManager Iterator = new CDataManager(a_data);
            CObject5579_210 o5575 = new CObject5579_210();
            o5575.m_iUserLevel = o5575.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            o5575.ExtractCommonData(ref Iterator);
            o5575.setup_co_daten();
            b5A = o5575.GetInfo(CGlobals.CO5, 10);
            b5B = o5575.GetInfo(CGlobals.CO5, 11);
            b5D = o5575.GetInfo(CGlobals.CO5, 13);

            b6B = o5575.GetInfo(CGlobals.CO6, 11);
            b6C = o5575.GetInfo(CGlobals.CO6, 12);

            bool bOld_sg = Iterator.ExtractInt() != 0;
            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

            bOld_sg = theTV4.isOnlineMode;
            bool bDownload = Iterator.ExtractInt() != 0;
            bOld_sg = bOld_sg || !bDownload;
            if (bOld_sg)
            {

                // With P as the position after the two flag items, the values are read from
                // P+20..P+27. Values 1 and 5 set the global power and flow limits, truncated, so
                // 35.7 becomes 35.
                Iterator.MoveIterator(20);
                for (i = 0; i < 8; i++)
                {
                    anFlowrate[i] = (float)Iterator.ExtractFloat();
                    Trace.WriteLine(string.Format("PostEditFlowRate Reading Data Pa{0}={1:F6}\n", i, anFlowrate[i]));

                }
                CGlobals.g_intLeistungGrenzWertHk_200 = (int)anFlowrate[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = (int)anFlowrate[5];
                Iterator.MoveIterator(-28);

                // Back at P, CO5 index 10 writes values 0..3 to P..P+3. CO5 index 11 writes values
                // 4..7 to P+4..P+7 and, together with index 13, values 0..3 to P+8..P+11. Without
                // index 11, CO6 index 11 writes values 4..7 to P+12..P+15.
                if (b5A)
                {
                    for (i = 0; i < 4; i++)
                        Iterator.AddString(anFlowrate[i], 2, 0);
                    Iterator.MoveIterator(-4);
                }

                if (b5B)
                {
                    Iterator.MoveIterator(4);
                    for (i = 0; i < 4; i++)
                        Iterator.AddString(anFlowrate[i + 4], 2, 0);
                    Iterator.MoveIterator(-8);
                    if (b5D)
                    {
                        Iterator.MoveIterator(8);
                        for (i = 0; i < 4; i++)
                            Iterator.AddString(anFlowrate[i], 2, 0);
                        Iterator.MoveIterator(-12);
                    }
                }
                else if (b6B)
                {
                    Iterator.MoveIterator(12);
                    for (i = 0; i < 4; i++)
                        Iterator.AddString(anFlowrate[i + 4], 2, 0);
                    Iterator.MoveIterator(-16);
                }
                return new CSimpleActionResult(true);
            }
            Trace.WriteLine(String.Format("PostEditFlowRate Called with CGlobals.CO5FB10={0} CGlobals.CO5FB11={1} CGlobals.CO6FB11={2} CGlobals.CO6FB12 ={3}  DownLoad={4}  \n", b5A, b5B, b6B, b6C, bDownload));

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Plant numbers outside 2..5 are replaced by the default, which is written to the absolute
        /// item 142. The absolute item 145 is read as a read-only indicator. EnableLock receives
        /// false only for plant 2 with that indicator at 1 and CO6 F10 active. Errors are shown in
        /// a message box and return false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                Trace.WriteLine(">>> PostEditWMZ1ModelCode_190 >>>");
                CDataManager Iterator = new CDataManager(a_data);
                CObject5579_210 o5575 = new CObject5579_210();
                o5575.ExtractCommonData(ref Iterator);
                o5575.setup_co_daten();
                o5575.UpdateCommonData(ref Iterator);
                int nAnlagenNr = Iterator.ExtractInt();
                int nDefault = Iterator.ExtractInt();
                if (nAnlagenNr < 2 || nAnlagenNr > 5)
                {
                    Iterator.InitIterator();
                    Iterator.MoveIterator(142);
                    Iterator.AddString(nDefault, 2, 1);
                    nAnlagenNr = nDefault;
                }
                Iterator.InitIterator();
                Iterator.MoveIterator(143);
                Iterator.MoveIterator(2);
                int nReadonly = Iterator.ExtractInt();
                Iterator.EnableLock(!((nAnlagenNr == 2 && nReadonly == 1) &&
                                o5575.GetInfo(CGlobals.CO6, CGlobals.F10)));
                return new CSimpleActionResult(true);
            }
            catch (Exception e)
            {
                String s = "PostEditWMZ1ModelCode_190: ";
                s += e.Message;
                MessageBox.Show(s);
                return new CSimpleActionResult(false);
            }
        }

        /// <summary>
        /// Copies nine M2 values between the nine items after the flag and a second group further
        /// on: 18 items further when WWmitMischer is true, 9 otherwise. With the flag in item 0
        /// set, the distant group is copied to the front, as in CheckBeforeDownload_190; otherwise
        /// the front group is copied to the distant slots.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bDummy1 = true;
            bool bDownload = false;
            int i;
            float[] anFlowrate = new float[9];
            CDataManager Iterator = new CDataManager(a_data);
            CObject5579_210 o5575 = new CObject5579_210();
            o5575.m_iUserLevel = o5575.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            o5575.ExtractCommonData(ref Iterator);
            o5575.setup_co_daten();
            bool b9D = o5575.GetInfo(CGlobals.CO9, CGlobals.F08);  // WOffset vorhanden ?
            bDummy1 = o5575.WWmitMischer();
            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bDownload = theTV4.isOnlineMode;
            bool bOld_sg = Iterator.ExtractInt() == 0 ? false : true;
            Trace.WriteLine("PostEditM2Param_190 Called with bCo4Active ={0} -(Onlin)", bDummy1.ToString());
            int nInt = 0;
            if (bOld_sg)
            {
                if (bDummy1) // 2fach
                {
                    Iterator.MoveIterator(18);
                    nInt = 18;
                }
                else
                {
                    Iterator.MoveIterator(9);
                    nInt = 9;
                }

                for (i = 0; i < 9; ++i)
                {
                    anFlowrate[i] = (float)(Iterator.ExtractFloat());
                }
                Iterator.MoveIterator(-nInt - 9);
                for (i = 0; i < 9; ++i)
                {
                    Iterator.AddString((double)anFlowrate[i], 2, 0);
                }
            }
            else
            {
                // Reading nine values leaves the iterator at Q+9, so the writes land at Q+18..Q+26
                // with a mixer and at Q+9..Q+17 without one.
                for (i = 0; i < 9; ++i)
                {
                    anFlowrate[i] = (float)(Iterator.ExtractFloat());
                }

                if (bDummy1)  //2fach
                {
                    Iterator.MoveIterator(9);
                }
                else
                {
                    Iterator.MoveIterator(0);
                }
                for (i = 0; i < 9; ++i)
                {
                    Iterator.AddString((double)anFlowrate[i], 2, 0);
                }
            }
            

            return new CSimpleActionResult(true);
        }

        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)

        {
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Offers only the priority combinations that the current configuration allows. The tree is
        /// packed into an image, and RENVOTIXRangeVorrangRegelkreisBestimmen returns an allowed bit
        /// mask whose bits the table labels as 1 RK1, 2 RK2, 4 RK3 and 8 TWW. The dialog map is
        /// filled with each label as key and its number as value.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<string, string> ombasedict = new Dictionary<string, string>{
                {"1", "RK1"},
                 {"2", "RK2"},
                 {"3", "RK1 + RK2"},
                 {"4", "RK3"},
                 {"5", "RK1 + RK3"},
                 {"6", "RK2 + RK3"},
                 {"7", "RK1 + RK2 + RK3"},
                 {"8", "TWW"},
                 {"9", "RK1 + TWW"},
                 {"10", "RK2 + TWW"},
                 {"11", "RK1 + RK2 + TWW"},
                 {"12", "RK3 + TWW"},
                 {"13", "RK1 + RK3 + TWW"},
                 {"14", "RK2 + RK3 + TWW"},
                 {"15", "RK1 + RK2 + RK3 + TWW"},
                 };

            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            string strChoice = Iterator.ExtractString();
            int nVorgaben = 0;
            Reglerabbild reg = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXRangeVorrangRegelkreisBestimmen(ref reg, ref nVorgaben, CMain.Ist5575_8(a_applicationInfo));

            CComboEditDlg Vorrang = new CComboEditDlg();
            for (int i = 0; i <= nVorgaben; i++)
            {
                // i is offered when it is non-zero and all its bits lie inside the mask, so mask 5
                // offers 1, 4 and 5. The table covers masks 1 to 15.
                if ((i& nVorgaben) >0 && (i & ~nVorgaben) == 0)
                {
                    Vorrang.m_dataMap.Add(ombasedict[i.ToString()], i.ToString());
                }
            }
            Vorrang.m_strChoice = String.Format("{0}", strChoice);
            Vorrang.m_strText = String.Format("{0}", a_data[0].name);
            if (Vorrang.ShowDialog() == true)
            {
                strChoice = String.Format("{0}", Vorrang.m_strChoice);
            }
            // After item 0 is read, the iterator stands on item 1; one step back writes the choice
            // over item 0.
            Iterator.MoveIterator(-1);
            Iterator.AddString(strChoice, 2, 0);
            return new CSimpleEditActionResult(true);
        }

        /// <summary>
        /// Finds the label for the raw number in item 0 by scanning pairs from item 2 on, (count -
        /// 2) / 2 pairs in all. Without a match the text "Rk1" is shown. An exception is shown in a
        /// message box and leaves Value at its default. The icon is taken from item 1.
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager Iterator = new CDataManager(a_data);
            TConvertInResult cret = default(TConvertInResult);
            cret.iconIndex = a_data[1].iconIndex;

            try
            {
                Iterator.InitIterator();
                String strValue = Iterator.ExtractString();
                String strValue2 = Iterator.ExtractString();

                String strLog = strValue + ", " + strValue2;

                int iCount = Iterator.GetCount();
                strLog += iCount.ToString() + ", ";
                iCount -= 2;

                String strRValue = string.Empty;
                String strRValue_Raw = strRValue;
                String strParaValue = strRValue;
                String dummy = strRValue;
                bool found = false;
                while (iCount >= 2)
                {
                    strRValue = Iterator.ExtractString();
                    strParaValue = Iterator.ExtractString();
                    strLog += "(" + strRValue + ", " + strParaValue + "), ";

                    dummy = strParaValue;
                    if (string.Compare(dummy, strValue) == 0)
                    {
                        found = true;
                        break;
                    }
                    iCount -= 2;
                }
                if (found)
                {
                    cret.Value = strRValue;
                }
                else
                {
                    cret.Value = String.Format("{0}", "Rk1");
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return cret;
        }

        /// <summary>
        /// Reverse lookup over pairs that start at item 1: a label equal to the text yields its
        /// number, and unknown text is returned unchanged.
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            string strValue = Iterator.ExtractString();

            int iCount = Iterator.GetCount();
            iCount--; // immer Zahl
            String strParaValue = "";
            String dummy;
            String strRValue = strValue;
            bool found = false;
            while (iCount != 0)
            {
                strRValue = Iterator.ExtractString();
                strParaValue = Iterator.ExtractString();
                dummy = strRValue;
                if (string.Compare(dummy, strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            if (found)
            {
                strValue = strParaValue;
            }
            return strValue;
        }

        /// <summary>
        /// Copies the integer in item 0 into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            int nvorrang = Iterator.ExtractInt();
            Iterator.AddString(nvorrang, 2, 0);
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Reacts to a changed function-block switch. The edited parameter arrives as item 0 and is
        /// removed, then located again after the STARTREGLERABBILD marker. The walk back to the
        /// enclosing directory-table item counts FBPARAMETERANFANG markers on the way, and the item
        /// right after the directory entry names the change type as a number. These values drive
        /// QCAFBAendern on a freshly packed image, whose result is imported.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int fbumbau = 0;
            int nCount = 0;
            int nCount2 = 0;
            int nCount3 = 0;


            ITreeItem TreeItem = a_data[0];
            a_data.RemoveAt(0);

            IBaseParameter item = (IBaseParameter)TreeItem;

            while (true)
            {
                if (a_data[nCount++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            nCount2 = nCount;

            // Forwärts
            for (; nCount2 < a_data.Count; ++nCount2)  // Finde den Treeitem
            {
                // Directory-table items are recognised by type name and skipped. Items that are
                // not IBaseParameter throw on the cast, and the empty catch skips them.
                if (!a_data[nCount2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        if (item.id == ((IBaseParameter)a_data[nCount2]).id)
                        {
                            break;  // TreeItem gefunden, der pointer steht im Reglerabbild hinter dem Item
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // ab hier: Rückwärts
            if (nCount2 == a_data.Count)  // am Ende angekommen
            {
                return new CSimpleActionResult(true);
            }

            nCount = nCount2;

            while (true)
            {
                nCount2--;
                if (a_data[nCount2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                // Each FBPARAMETERANFANG passed on the way back counts one earlier block, so two
                // markers passed give nCount3 = 2.
                if (a_data[nCount2].name == "FBPARAMETERANFANG")
                {
                    nCount3++;
                }
                // Blocks below ANFANGWMZCONVERSION are left unchanged.
                if( a_data[nCount2].name == "ANFANGWMZCONVERSION")
                {
                    return new CSimpleActionResult(true);
                }
            }

            // Art der Änderung ermitteln
            fbumbau = Convert.ToInt32(a_data[nCount2 + 1].name);
            // The name of the item after the directory entry must parse as an integer, so "3"
            // gives change type 3; any other name makes Convert.ToInt32 throw.
            Reglerabbild reg = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
            RENVOTIX_200.QCAFBAendern(ref reg, fbumbau, nCount3, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
            // Clearing the flag makes the next generic pass in UpdateAfterUpload_200 skip its
            // recalculation once.
            m_bVerriegelungenBerechnen = false;
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Recalculates after a plant change. The image is first filled by a cold start, then
        /// overwritten with the values from the tree, and RENVOTIXAnlageAendern applies the plant
        /// rules before the import. Clearing the flag makes the next UpdateAfterUpload_200 pass
        /// skip its own recalculation once.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            Reglerabbild reg = new Reglerabbild(1);
            // Hier wird also immer vom Default ausgegangen, d.h. die Fb-Parameter aus dem Abbildspeicher werden nicht uebernommen
            RENVOTIX_200.RENVOTIXReglerKaltstart(ref reg, CMain.Ist5575_8(a_applicationInfo));  
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);         
            RENVOTIX_200.RENVOTIXAnlageAendern(ref reg, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Like FB_Aendern, but for a parameter inside a function block. The edited item is moved
        /// to the end of the list instead of dropped, and its offset behind the block's
        /// FBPARAMETERANFANG marker is counted as well. A parameter whose only tree node lies in
        /// the hidden version directory is ignored.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int fbumbau = 0;
            int nCount = 0;
            int nCount2 = 0;
            int nCount3 = 0;
            int nCount4 = 0;


            ITreeItem TreeItem = a_data[0];
            a_data.RemoveAt(0);
            a_data.Add(TreeItem);

            IBaseParameter item = (IBaseParameter)TreeItem;
            IList <IBaseTreeNode>  HilfsVektor = a_data[0].database.currentTreeTable.getParameterTreeNodes(item);
            if (HilfsVektor.Count == 1 && (HilfsVektor[0] as CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return new CSimpleActionResult(true);
            }

            while (true)
            {
                if (a_data[nCount++].name == "STARTREGLERABBILD")
                {
                    break;
                }
            }

            nCount2 = nCount;

            // Forwärts
            for (; nCount2 < a_data.Count; ++nCount2)  // Finde den Treeitem
            {
                if (!a_data[nCount2].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    try
                    {
                        
                        if (item.id == ((IBaseParameter)a_data[nCount2]).id )
                        {
                            break;  // TreeItem gefunden, der pointer steht im Reglerabbild hinter dem Item
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // ab hier: Rückwärts
            if (nCount2 == a_data.Count)  // am Ende angekommen
            {
                return new CSimpleActionResult(true);
            }
            
            nCount = nCount2;
            while (true)
            {
                // nCount4 counts the items between the found item and the nearest
                // FBPARAMETERANFANG before it: an item at 50 with the marker at 47 gives 2.
                if (a_data[nCount - nCount4 - 1].name == "FBPARAMETERANFANG")
                {
                    break;
                }
                else
                {
                    nCount4 += 1;
                }
            }
            // Offsets above 20 end the method without any change.
            if(nCount4 > 20)
            {
                return new CSimpleActionResult(true);
            }

            // The backward directory search starts two items before the marker, so with the marker
            // at 47 the first item checked is 45.
            nCount = nCount - nCount4 - 2;
            while (true)
            {
                nCount--;
                if (a_data[nCount].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                {
                    break;
                }
                if (a_data[nCount].name == "FBPARAMETERANFANG")
                {
                    nCount3++;
                }
            }

            // Art der Änderung ermitteln
            fbumbau = Convert.ToInt32(a_data[nCount + 1].name);
            Reglerabbild reg = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
            // The edited item's value is copied into the image once more after packing, before
            // QCAFBParameterAendern receives the block number and the offset.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(TreeItem, reg, m_dbSPPTabelle);  
            RENVOTIX_200.QCAFBParameterAendern(ref reg, fbumbau, nCount3, nCount4, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Recalculates after a PA parameter edit. The edited item is removed, the rest of the list
        /// is packed, and the saved value is restored and copied in separately. After the import,
        /// every enabled parameter that has any of CGlobals.NormalReadOnlyFlags is clamped into its
        /// min/max range, so max 90 with a value of 95 gives 90.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            ITreeItem TreeItem = a_data[0];
            var buffer = a_data[0].Value;
            a_data.RemoveAt(0);
            Reglerabbild reg = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
            TreeItem.Value = buffer;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(TreeItem, reg, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
            m_bVerriegelungenBerechnen = false;

            // The query is evaluated lazily, during the foreach loop, so the flags are read after
            // the import.
            var parameters = from ct in a_data
                             where ct is IBaseParameter && ((int)ct.parameterFlags & CGlobals.NormalReadOnlyFlags) != 0 && ((int)ct.parameterFlags & (int)TParameterFlags.FlagDisabled) == 0
                             select ct;

            foreach(ITreeItem k in parameters)
            {
                bool limitreached = false;
                if (k.doubleValue > k.maxValue)
                {
                    k.doubleValue = k.maxValue;
                    limitreached = true;
                }else if (k.doubleValue < k.minValue)
                {
                    k.doubleValue = k.minValue;
                    limitreached = true;
                }
                if(limitreached)
                {
                    Trace.WriteLine("Parameter " + k.name + " : wurde begrenzt ###############################################");
                }
            }

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Returns the cold-start default for the parameter in item 0, as text. On the first call,
        /// a cache is built for all parameters from item 1 on: a cold-start image is unpacked into
        /// the list, m_dFixDefaults entries override, null values are skipped and the first value
        /// per id wins. An id without an entry, or with an empty value, yields "0".
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int id = ((IBaseParameter)a_data[0]).id;
            if( m_dDefaults == null )
            {
                m_dDefaults = new Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen(a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString());
                }

                Reglerabbild reg = new Reglerabbild(1);
                RENVOTIX_200.RENVOTIXReglerKaltstart(ref reg, CMain.Ist5575_8(a_applicationInfo));
                // The loop below takes each item's Value after this call as the cold-start
                // default.
                IXRIRIO.RENVOTIXAnbindung_200.RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, reg, m_dbSPPTabelle);

                for (int i = 1; i < a_data.Count; i++)
                {
                    if (a_data[i] is IBaseParameter)
                    {
                        int key = ((IBaseParameter)a_data[i]).id;

                        // der Eingabewert, der zum Beispiel in der defaultValue einer Combobox steht. 
                        string s = a_data[i].Value;
                        // Fixed defaults take precedence over the unpacked value, so parameter
                        // 10018 always yields "10".
                        if( m_dFixDefaults.ContainsKey(key) )
                        {
                            s = m_dFixDefaults[key];
                        }
                        // Der Hash mit den Standard-Parametern wird dabei befüllt
                        if (s != null && !m_dDefaults.ContainsKey(key))
                        {
                            m_dDefaults.Add(key, s);
                        }
                    }
                }
            }
            if (m_dDefaults.ContainsKey(id))
            {
                string retvalue = m_dDefaults[id];
                return retvalue == "" ? "0" : retvalue;
            }
            return "0";
        }

        /// <summary>
        /// Before a directory is read online, polls up to three parameters directly, then
        /// reconciles the tree with the exchange image file in the same way as the read branch of
        /// UpdateAfterUpload_200. The conversion dialog appears only once:
        /// m_bConversionOnlineEntscheidung keeps the first answer in m_bConversionOnline for later
        /// calls. Every path ends with a full pack, interlock and import pass and the
        /// FlagLowerLimit reset.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnlineMode = theTV4.isOnlineMode;

            /*
             * Die onlinegelesenen Parameter werden in einem Polling-Mechanismus im sendAndReceive und get (DCTKTCOmm.dll) handverlesen.
             * Scheinbar ist da ein Fehler drin, der dazu führt, dass Werte nicht gelesen worden sind. 
             * Daher wird die datenmäßige Uebertragung hier nochmals nachvollzogen und die zu bearbeitenden Parameter ggf. nochmal aus dem Geraet gelesen
             * (gestaffelt Parameter fuer Parameter).
             * 
             * Hier ist ein Aequivalent des Polling-Mechanismus reinkopiert, aber ohne irgendeine Anbindung an das TreeView-Control.
             * 
             * (Die Rede ist von requestTest und die Probleme mit der Uebergabe der Werte an den communicationItem des Treeview)
             */

            if (bOnlineMode)
            {
                // The poll runs at most once per 60 seconds. m_dtLetztesAuslesen starts at
                // DateTime.MinValue, so the first online call always polls.
                if( (DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60 ) // programmstartigeAusreisser minimieren
                {
                    IEasyCommunicationAdapter theCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                    IClientDeviceCommunication theDeviceCommunication = theCommunicationAdapter.getClientDeviceCommunication();
                    List<CReadWriteParameter> pollingList = new List<CReadWriteParameter>();

                    List<ITreeItem> dummyItemsWithSameCommunicationName = new List<ITreeItem>();

                    Dictionary<string, ITreeItem> readParms = new Dictionary<string, ITreeItem>();

                    // Zunaechst nur einmal uberprufen, ob es Parameter gibt, die das Problem haben, ob uebermaessig viele Parameter fehlen
                    foreach (ITreeItem item in a_data)
                    {
                        if (item is IBaseParameter && item.communicationItem != null)
                        {
                            ITreeItem dummyItem;
                            // The first item per communication name is polled. Later items with
                            // the same name are collected and receive its value afterwards.
                            if (!readParms.TryGetValue(item.communicationItem, out dummyItem))
                            {
                                readParms.Add(item.communicationItem, item);
                            }
                            else
                            {
                                dummyItemsWithSameCommunicationName.Add(item);
                                continue;
                            }
                            CReadWriteParameter newItem = new CReadWriteParameter()
                            {
                                id = item.communicationItem,
                                data = "0"
                            };
                            try
                            { 
                                pollingList.Add(newItem);
                            }catch(Exception)
                            {
                                
                            }
                            // The list stops once it has three entries, because the count is
                            // checked after each addition.
                            if (pollingList.Count > 2) // mehr als 1 Polling ist auch egal
                            {
                                break;
                            }
                        }
                    }
                    try
                    {
                        bool abgeschlossen = false;
                        theDeviceCommunication.readGroupAsync("PreReadOnlineGroup", pollingList);
                        
                        byte nPercent = 0;
                        RWParameterErrorEnum eErrorType =  RWParameterErrorEnum.OK;
                        // The group state is polled every 100 ms until it reports 100 percent. Any
                        // exception from the read is swallowed, and the image reconciliation still
                        // runs.
                        while (nPercent < 100)
                        {
                            theDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out eErrorType, out nPercent);
                            Thread.Sleep(100);
                            Trace.WriteLine("PreReadOnlineGroup " + nPercent);
                            abgeschlossen = true;
                        }
                        if (abgeschlossen)
                        {
                            theDeviceCommunication.clearGroup("PreReadOnlineGroup");
                            foreach (CReadWriteParameter item in pollingList)
                            {
                                ITreeItem readItem;
                                if (readParms.TryGetValue(item.id, out readItem))
                                {
                                    readItem.Value = item.data;
                                    // Items that share the communication name receive the same
                                    // value and then have getProcessed called on them.
                                    var itemlist = from item1 in dummyItemsWithSameCommunicationName where item1.communicationItem == readItem.communicationItem select item1;
                                    foreach(ITreeItem Crossreference in itemlist)
                                    {
                                        Crossreference.Value = readItem.Value;
                                        ((IBaseParameter)Crossreference).getProcessed();
                                    }
                                    
                                }
                            }
                        }
                        
                    }
                    catch (Exception)
                    {
                    }
                    // The adapter is disposed and the timestamp set even when the read failed.
                    theCommunicationAdapter.Dispose();
                    m_dtLetztesAuslesen = DateTime.Now;
                }
            }
            Reglerabbild reg = new Reglerabbild(1);
            CConfiguration_200.SpeicherabbildRegler speicherabbild = DatenabbildVonDateiAuslesen();
            reg.aDatentraegerabbild = speicherabbild.anSpeicherabbild;
            if (speicherabbild.enStatus == StatusAbbildAuslesen.AllesOK)
            {
                Reglerabbild KonvierterterAbbild = new Reglerabbild(1);
                KonvierterterAbbild.aDatentraegerabbild = reg.aDatentraegerabbild;

                RENVOTIX_200.RENVOTIXVersionskonvertierung(ref KonvierterterAbbild, CMain.Ist5575_8(a_applicationInfo));
                if (AbbilderVergleichen(reg.aDatentraegerabbild, KonvierterterAbbild.aDatentraegerabbild))
                {
                    // Aktuell ist nichts weiter zu tun
                }
                else
                {
                    // The version dialog appears only while no decision has been recorded; later
                    // calls reuse m_bConversionOnline.
                    if (!m_bConversionOnlineEntscheidung)
                    {
                        var version = a_data[0].database.currentParameterTable.parameters[2];
                        var modulversionstring = version.defaultValue;
                        modulversionstring = string.Format(new CultureInfo("en-US"), "{0:F2}", int.Parse(modulversionstring) / 100.0);

                        var title = "";
                        var convertButton = "";
                        var cancelButton = "";
                        var text = "";

                        CWPFLanguageResourceManager manager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                        title = manager.getString("strVersionConversionCompatible");
                        text = manager.getString("strVersionConversionCompatibleDesc");
                        convertButton = manager.getString("strVersionConvertButton");
                        cancelButton = manager.getString("strCancelButton");

                        var fileversionstring = string.Format(new CultureInfo("en-US"), "{0:F2}", System.BitConverter.ToUInt16(reg.aDatentraegerabbild, 1578) / 100.0);

                        if (!CMain.SameDecade((System.BitConverter.ToUInt16(reg.aDatentraegerabbild, 1578)), int.Parse(version.defaultValue)))
                        {
                            // RENVOTIX-Konvertierung ist nötig
                            if (CMessageBox.Show(title, text.Replace("$DEVICEVERSION$", fileversionstring).Replace("$MODULVERSION$", modulversionstring), a_applicationInfo.applicationTitle, new string[] { convertButton, cancelButton }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != MessageBoxResultEx.OK)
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
                            m_bConversionOnline = !(System.BitConverter.ToUInt16(reg.aDatentraegerabbild, 1578) == int.Parse(version.defaultValue));
                        }
                        m_bConversionOnlineEntscheidung = true;
                    }
                    if (m_bConversionOnline)
                    {
                        reg.aDatentraegerabbild = KonvierterterAbbild.aDatentraegerabbild;
                        RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
                reg = new Reglerabbild(1);
                CWPFLanguageResourceManager manager = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                String msg = "";
                String msg2 = manager.getString("strVersionConvertButton");
                Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref msg);
                CMessageBox.Show(msg, msg2, MessageBoxButtons.OK);
                m_bConversionOnline = false;
            }
            // The final pass packs the tree again, so values imported from a converted image go
            // through one more interlock calculation.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, reg, m_dbSPPTabelle);
            RENVOTIX_200.RENVOTIXGetVerriegelungen(ref reg, CMain.Ist5575_8(a_applicationInfo));
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, reg, m_dbSPPTabelle);
            SanityCheckGeraetAusgelesen(a_data);
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Online, resets item 0 to its defaultValue unless it is disabled. Offline, the item is
        /// left as it is.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            // Ziel dieser Methode ist, dass MBus-Request sowohl Ausgabe als auch Eingabe eines Textes sind, fuer letzteres kann dieser aber per online-einlesen kopiert werden kann und soll ...
            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnlineMode = theTV4.isOnlineMode;

            if (bOnlineMode) // Im Onlinemodus ist das das Argument
            {
                if ((a_data[0].parameterFlags & TParameterFlags.FlagDisabled) == 0)
                {
                    a_data[0].Value = a_data[0].defaultValue;
                }
            }
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Dialog for a log entry. Item 0 is the choice, item 1 is skipped, item 2 is a flag
        /// replaced by isOnlineMode, item 3 holds flags and item 4 the caption, followed by
        /// key/value pairs. Online, no dialog is shown. Ids above 2360 are treated as coils.
        /// </summary>
        public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIsCoil = (a_data[0] as IBaseParameter).id > 2360;
            CDataManager Iterator = new CDataManager(a_data);
            CLogParamDlg LogParamDlg = new CLogParamDlg();

            LogParamDlg.m_bCoil = bIsCoil;

            Iterator.InitIterator();
            String strChoice = Iterator.ExtractString();
            string strChoice2 = Iterator.ExtractString();
            bool bOld_sg = Iterator.ExtractInt() == 0 ? false : true;
            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");

            bOld_sg = theTV4.isOnlineMode;

            int nFlags = Iterator.ExtractInt();
            String strshow = Iterator.ExtractString();

            if (bOld_sg)
            { // per online gelesenem Parameter geht das hier nicht 
                return new CSimpleEditActionResult(true);
            }

            // Five header items come before the pairs, so (count - 5) / 2 pairs are read.
            int iCount = Iterator.GetCount();
            // das neue Format fuer den Wert von der Datei ist "0 (Speicherschreibfehler)"
            iCount -= 5;
            String strKey, strDummy;
            bool b_FoundDefault = false;
            while (iCount != 0)
            {
                strKey = Iterator.ExtractString();
                strDummy = Iterator.ExtractString();

                try
                {
                    
                    if( LogParamDlg.m_dataMap.ContainsKey(strKey))
                        LogParamDlg.m_dataMap.Remove(strKey); // Letztes gewinnt
                    LogParamDlg.m_dataMap.Add(strKey, strDummy);
                    if (String.Compare(strDummy, strChoice) == 0)
                    {
                        b_FoundDefault = true;
                    }
                }
                catch (ArgumentException)
                {
                }
                iCount -= 2;
            }
            // A choice that is not among the pair values is treated as a register number: values
            // 1..9999 get 40000 added unless the item is a coil, so "8" becomes "40008".
            if (!b_FoundDefault)
            {
                string s2 = "{0}";
                int nEnteredValue = System.Convert.ToInt32(strChoice);
                if( nEnteredValue > 0 && nEnteredValue < 10000 && !bIsCoil)
                {
                    nEnteredValue += 40000;
                    strChoice = String.Format(s2, nEnteredValue);
                }
            }
            LogParamDlg.m_strChoice = String.Format("{0}", strChoice);
            LogParamDlg.m_strText = String.Format("{0}", strshow);
            Boolean? res = LogParamDlg.ShowDialog();
            if (res == true)
            {
                // LogParamDlg.m_strChoice enthaelt etwas wie "8 (KK-HK.1 Vorlauftemperatur)"
                strChoice = String.Format("{0}", LogParamDlg.m_strChoice);
            }
            Iterator.InitIterator();
            Iterator.AddString(strChoice, 2, 0);

            return new CSimpleEditActionResult(true);
        }

        /// <summary>
        /// Maps the raw number in item 0 to its label from the pairs that follow. Unmatched numbers
        /// 1..9999 of non-coil items get 40000 added; other unmatched numbers are shown as the
        /// number itself. The coil test and the icon use item 1. Exceptions, such as unmatched text
        /// that is not a number, are shown in a message box and leave Value at its default.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            bool bIsCoil = (a_data[1] as IBaseParameter).id > 2360;
            CDataManager Iterator = new CDataManager(a_data);
            TConvertInResult cret = default(TConvertInResult);
            cret.iconIndex = a_data[1].iconIndex;

            try
            {
                Iterator.InitIterator();
                String strValue = Iterator.ExtractString();
                ITreeItem id= Iterator.GetItem();

                String strLog = strValue + ", ";

                int iCount = Iterator.GetCount();
                strLog += iCount.ToString() + ", ";
                iCount -= 2;

                String strRValue = string.Empty;
                String strRValue_Raw = strRValue;
                String strParaValue = strRValue;
                String dummy = strRValue;
                bool found = false;
                while (iCount >= 2)
                {
                    strRValue = Iterator.ExtractString();
                    strParaValue = Iterator.ExtractString();
                    strLog += "(" + strRValue + ", " + strParaValue + "), ";

                    dummy = strParaValue;
                    if (string.Compare(dummy, strValue) == 0)
                    {
                        found = true;
                        break;
                    }
                    iCount -= 2;
                }
                if (found)
                {
                    cret.Value = strRValue;
                }
                else
                { 
                    int nActualValue = System.Convert.ToInt32(strValue);
                    if (nActualValue > 0 && nActualValue < 10000 && !bIsCoil)
                    {
                        nActualValue += 40000;
                        cret.Value = String.Format("{0}", nActualValue);
                    }
                    else
                    {
                        cret.Value = String.Format("{0}", nActualValue); // Nach Umstellung des Logtypes wuerde ansonsten ein Fehler auftreten, wenn kein Wert mehr gefunden werden konnte. 
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }

            return cret;
        }

        /// <summary>
        /// Reverse lookup like ConvertVorrangToRaw: a label equal to the text yields its number;
        /// otherwise the text is returned unchanged.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            string strValue = Iterator.ExtractString();

            int iCount = Iterator.GetCount();
            iCount--; // immer Zahl
            String strParaValue = "";
            String dummy;
            String strRValue = strValue;
            bool found = false;
            while (iCount != 0)
            {
                strRValue = Iterator.ExtractString();
                strParaValue = Iterator.ExtractString();
                dummy = strRValue;
                if (string.Compare(dummy, strValue) == 0)
                {
                    found = true;
                    break;
                }
                iCount -= 2;
            }
            if (found)
            {
                strValue = strParaValue;
            }
            return strValue;
        }

        /// <summary>
        /// Sorts the ten log entries in ascending order and writes them back to items 0..9. It then
        /// stores them in item 10 as one 40-character hex string with each word byte-swapped, so
        /// 0x1234 is written as "3412". Zeros sort first, which moves empty entries to the front.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();

            ushort[] array = new ushort[10];

            for (int j = 0; j < array.Length; j++)
            {
                array[j] = (ushort)Iterator.ExtractInt();
            }

            System.Array.Sort(array);
            Iterator.MoveIterator(-array.Length);


            string ss = string.Empty;
            string newvalue = string.Empty;
            for (int j = 0; j < array.Length; j++ )
            {
                int k = array[j];
                // Swaps the two bytes: (0x1234 & 0xFF) << 8 is 0x3400 and (0x1234 & 0xFF00) >> 8
                // is 0x12, which together give 0x3412.
                k = ((k & 0xff) << 8) | ((k & 0xff00) >> 8);

                Iterator.AddString((int)array[j], 2, 0);
                newvalue = string.Format("{0:X4}", k);
                ss += newvalue;
            }
            Trace.WriteLine("PostEditLogValue_200 : " + a_data[a_data.Count -1].name + ">>: " + ss);
            Iterator.AddString(ss, 2, 0);


            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Decodes the hex string in item 0, as built by PostEditLogValue_200, into 16-bit words
        /// written to items 1 onward. Each byte pair is read little-endian, so "3412" gives 0x1234
        /// (4660). Up to 20 bytes, ten words, fit, and unused buffer bytes stay 0xFF. The string
        /// itself is then written back to item 0.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int i;

            byte[] abButtons = new byte[20];

            char[] ss = new char[3];

            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();

            string sButtons = Iterator.ExtractString();

            int nArraySize = abButtons.Length;

            Utility.FillArray1<byte>(abButtons, byte.MaxValue);

            int nLength = sButtons.Length / 2;

            for (i = 0; i < nLength; i++)
            {
                string subsbuffer = sButtons.Substring(i * 2, 2);
                abButtons[i] = System.Convert.ToByte(subsbuffer, 16);
            }

            for (i = 0; i < nLength / 2; i++)
            {
                Iterator.AddString((int)System.Convert.ToUInt16(abButtons[i * 2] + (abButtons[i * 2 + 1] << 8)), 2, 0);
            }
            Iterator.InitIterator();
            Iterator.AddString(sButtons, 0, 1);   // encoded

            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Checks the device id read in item 0 against 5575. Ids below 200 are printed as hex and
        /// the digits read as decimal, plus 5500, so 0x75 (117) becomes "75" and then 5575. A match
        /// returns true. During an import/export action over a protocol other than "Speichermodul"
        /// while offline, a continue/cancel warning decides the result. Otherwise an error message
        /// with the text from item 1 is shown and false is returned.
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            String msg = string.Empty;
            String msg2 = msg;

            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();

            int nId = Iterator.ExtractInt();
            String s = Iterator.ExtractString();

            if (nId < 200)
            {
                string buffer = nId.ToString("X");
                nId = int.Parse(buffer) + 5500;
            }

            IOperatingMode oparamode = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");

            TTV4Action action = oparamode.getAction();

            Trace.WriteLine(String.Format("PostReadID action {0}", action));

            // ImportExport is tested as a bit of the action value, so combined actions that
            // include it also count.
            bool IDReading = ((int)TTV4Action.ImportExport & (int)action) != 0;

            IApplicationRemoteControl theTV4 = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
            bool bOnlineMode = theTV4.isOnlineMode;

            int nProtocollIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool IsNichtSpeichermodulProtokoll = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocollIndex].protocolName != "Speichermodul";

            if (5575 == nId) // Per Einzelparameterabfrage eingelesen
            {
                return new CSimpleActionResult(true);
            }

            if (IDReading && IsNichtSpeichermodulProtokoll && !bOnlineMode)
            {
                try
                {
                    CWPFLanguageResourceManager an = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    an.setLanguage(a_applicationInfo.language);

                    MessageBoxResultEx nIndexResult = CMessageBox.Show(an.getString("strDeviceDiffID").Replace("\\r\\n", "\r\n"), an.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                         a_applicationInfo.applicationTitle, new String[] { an.getString("strContinueButton"), an.getString("strCancelButton") }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);

                    bool bState = nIndexResult == MessageBoxResultEx.OK;
                    if (true == bState)
                        return new CSimpleActionResult(true);
                    else
                        return new CSimpleActionResult(false);
                }
                catch (Exception e)
                {
                    Trace.WriteLine(e.Message);
                    return new CSimpleActionResult(false);
                }
            }
            Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref msg);
            msg2 = string.Format(msg, s, nId, 5575);
            CMessageBox.Show(msg2, "", a_applicationInfo.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return new CSimpleActionResult(false);
        }

        //  prueft nur, ob es was im Text gibt und verschiebt den Text
        public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int degree;

            CDataManager Iterator = new CDataManager(a_data);
            Iterator.InitIterator();
            degree = Iterator.ExtractInt();
            String msg = Iterator.ExtractString();
            // The text is cut after the first ".." only for the value 216: "20..90" becomes "90",
            // written to item 0 with the flags 1 + 16384. Text without ".." is left unchanged.
            if (degree == 216)
            {
                // es wird nur ein String rechts bis rechtsbuendig verschoben
                int iGELocation = msg.IndexOf("..");
                if (iGELocation != -1)
                {
                    String sbuffer = msg.Substring(iGELocation + 2);
                    Iterator.InitIterator();
                    Iterator.AddString(sbuffer, 0, (1 + 16384)); // ReadOnly | NonPersistent
                }
            }
            return new CSimpleActionResult(true);
        }

        /// <summary>
        /// Reads the exchanged image file. The first byte gives the image type and the rest is the
        /// image. A file older than 70 seconds is reported as a timestamp error. A missing file
        /// returns SonstigerFehler with a null image.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string sFilename = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler ret;
            ret.nAbbildTyp = TypDatenabbild.Direktverbindung;
            ret.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] nTempAbbildAusSpeichermodul = null;
            ret.anSpeicherabbild = nTempAbbildAusSpeichermodul;

            if (File.Exists(sFilename))
            {

                FileInfo fi = new FileInfo(sFilename);

                // The age is measured from the file's last write time, so a file written 80
                // seconds ago yields ZeitstempelFehlerhaft and a null image.
                if ((DateTime.Now - fi.LastWriteTime).TotalSeconds < 70)
                {
                    nTempAbbildAusSpeichermodul = new byte[0x1001];              // muss nun mal immer die 12.2 sein, deren binary image soll gelesen werden !
                    FileStream fs = new FileStream(sFilename, FileMode.Open);
                    try
                    {
                        // The binder is built with an empty type list, so it rejects with
                        // SerializationException any type it is asked to resolve.
                        BinaryFormatter binaryFormatter = new BinaryFormatter();
                        // Ein Byte-Array braucht keine Typauflösung, alle anderen Typen werden abgewiesen
                        binaryFormatter.Binder = new ErlaubteTypenBinder();

                        nTempAbbildAusSpeichermodul = (byte[])binaryFormatter.Deserialize(fs);

                        // A first byte other than 0, 1 or 2 keeps the Direktverbindung default.
                        switch (nTempAbbildAusSpeichermodul[0])
                        {
                            case 0:
                                ret.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
                                break;
                            case 1:
                                ret.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
                                break;
                            case 2:
                                ret.nAbbildTyp = TypDatenabbild.Direktverbindung;
                                break;
                        }


                        // The image is always 0x1000 bytes. The stored data minus its type byte is
                        // copied in, so a shorter payload leaves the remaining bytes at zero.
                        ret.anSpeicherabbild = new byte[0x1000];
                        Buffer.BlockCopy(nTempAbbildAusSpeichermodul, 1, ret.anSpeicherabbild, 0, nTempAbbildAusSpeichermodul.Length - 1);
                    }
                    catch (SerializationException e)
                    {
                        // Only SerializationException is caught. The status becomes
                        // SonstigerFehler, and the image stays null; the stream is closed in every
                        // case.
                        System.Diagnostics.Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                        ret.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        fs.Close();
                    }
                }
                else
                { // Zeitstempel der Datei falsch
                    ret.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                ret.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return ret;
        }

        /// <summary>
        /// Saves m_dKonvertierungen with BinaryFormatter to Konvertierungen.bin under local
        /// application data. The folder is created if needed, and any old file is replaced. The
        /// method returns false only on SerializationException, and the stream is closed either
        /// way.
        /// </summary>
        public static bool KonvertierungenSichern()
        {
            bool gesichert = true;
            String sFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\";
            if (!Directory.Exists(sFilename)) Directory.CreateDirectory(sFilename);
            sFilename = Path.Combine(sFilename, "Konvertierungen.bin");
            FileStream fs = new FileStream(sFilename, FileMode.Create);
            BinaryFormatter formatter = new BinaryFormatter();
            try
            {
                formatter.Serialize(fs, m_dKonvertierungen);
            }
            catch (SerializationException e)
            {
                Trace.WriteLine("Failed to serialize. Reason: " + e.Message);
                gesichert = false;
            }
            finally
            {
                fs.Close();
            }
            return gesichert;
        }

        /// <summary>
        /// Reloads the conversions saved by KonvertierungenSichern. The field is first reset to an
        /// empty dictionary, so a missing file returns true with no conversions. A
        /// SerializationException, including one for a type outside the four listed, leaves the
        /// field null and returns false.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
            // init
            bool geladen = true;
            m_dKonvertierungen = new Dictionary<int, byte>();

            String sFilename = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\LandeBex\\TV4\\Konvertierungen.bin";
            if (File.Exists(sFilename))
            {

                FileStream fs = new FileStream(sFilename, FileMode.Open);
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // Nur die Typen des gespeicherten Dictionary zulassen
                    formatter.Binder = new ErlaubteTypenBinder(typeof(Dictionary<int, byte>),
                                                               typeof(KeyValuePair<int, byte>),
                                                               typeof(KeyValuePair<int, byte>[]),
                                                               EqualityComparer<int>.Default.GetType());

                    // Deserialize the hashtable from the file and 
                    // assign the reference to the local variable.
                    m_dKonvertierungen = (Dictionary<int, byte>)formatter.Deserialize(fs);
                }
                catch (SerializationException e)
                {
                    Trace.WriteLine("Failed to deserialize. Reason: " + e.Message);
                    m_dKonvertierungen = null;
                    geladen = false;
                }
                finally
                {
                    fs.Close();
                }
            }

            return geladen;
        }

        /// <summary>
        /// Compares two images byte by byte. Each differing offset is recorded with the converted
        /// byte in m_dKonvertierungen, which is cleared first, and the records are saved to disk on
        /// every call. Offsets 0x200..0x2ED and the six listed offsets are ignored. Returns true
        /// when no other byte differs. The converted image must be at least as long as the old one.
        /// </summary>
        public static bool AbbilderVergleichen(byte[] AltesAbbild, byte[] KonvertiertesAbbild)
        {
            bool AbbildeSindGleich = true;
            if (m_dKonvertierungen == null)
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            for (int i=0; i< AltesAbbild.Length; i++)
            {
                // This is the range that UpdateAfterUpload_200 refills from a cold-start image, so
                // differences here are not recorded.
                if (i >= 0x200 && i <= 0x2ed)
                    continue;
                if (AltesAbbild[i]!=KonvertiertesAbbild[i])
                {
                    switch (i)
                    {
                        case 0x260: // Objektnummer
                        case 0x62A: // SW-Version 
                        case 0x163: // SPP 0 - Pos 355
                        case 0x164: // SPP 0 - Pos 356
                        case 0x165: // SPP 0 - Pos 357
                        case 0x166: // SPP 0 - Pos 358
                            break;
                        default:
                            AbbildeSindGleich = false;
                            m_dKonvertierungen.Add(i, KonvertiertesAbbild[i]);
                            break;
                    }
                }
            }
            KonvertierungenSichern();
            return AbbildeSindGleich; 
        }

        /// <summary>
        /// Applies the recorded byte changes to an image packed from the given list and unpacks the
        /// result back into the list. m_dKonvertierungen must not be null, for example after
        /// AbbilderVergleichen or a successful KonvertierungenLaden.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus(IList<ITreeItem> lDirectoryListe)
        {
            Reglerabbild reg = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(lDirectoryListe, reg, m_dbSPPTabelle);
            for (int i = 0; i < m_dKonvertierungen.Count; i++)
            {
                KeyValuePair<int, byte> kp = m_dKonvertierungen.ElementAt(i);
                reg.aDatentraegerabbild[kp.Key] = kp.Value;
            }
            RENVOTIXAnbindung.ParameterWerteAuslesen(lDirectoryListe, reg, m_dbSPPTabelle);
        }

        /// <summary>
        /// Reads an older parameter-description XML and returns its readable or writable parameters
        /// that have a communication item, in tree order. The first pass indexes the _PARAMETER
        /// entries by ID. The second pass collects the _TREE200 rows, which are then walked from
        /// the row with ID "0" along Next ID.
        /// </summary>
        public static List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            var lReturnList = new List<TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            var dTempListeDerParameterId = new Dictionary<string, TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry>();

            XPathDocument docTemp = new XPathDocument(sPath);
            XPathNavigator nav = docTemp.CreateNavigator();

            XPathNodeIterator nodeIterator = nav.Select("/*/_PARAMETER");
            while (nodeIterator.MoveNext())
            {
                TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry item = new TrovisDllGemeinsameKlassen.CommonFunctions.ParameterEntry();
                XPathNodeIterator child = nodeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (String.Compare(child.Current.Name, "_SDC_KTSPP_200") == 0)
                    {
                        item.communicationItem = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "NameD") == 0)
                    {
                        item.name = child.Current.Value;
                    }
                    else if (String.Compare(child.Current.Name, "ID") == 0)
                    {
                        item.Id = child.Current.Value;
                    }
                }
                // A repeated parameter ID throws ArgumentException.
                dTempListeDerParameterId.Add(item.Id, item);
            }

            var lTreeList = new List<CMain.TreeItemStruct>();

            docTemp = new XPathDocument(sPath);
            nav = docTemp.CreateNavigator();

            nodeIterator = nav.Select("/*/_TREE200");
            while (nodeIterator.MoveNext())
            {
                CMain.TreeItemStruct item = new CMain.TreeItemStruct();
                XPathNodeIterator child = nodeIterator.Current.SelectChildren(XPathNodeType.Element);
                while (child.MoveNext())
                {
                    if (String.Compare(child.Current.Name, "ID") == 0)
                    {
                        item.sId = child.Current.Value;
                    }
                    if (String.Compare(child.Current.Name, "Item_x0020_ID") == 0)
                    {
                        item.sItemId = child.Current.Value;
                    }
                    if (String.Compare(child.Current.Name, "Next_x0020_ID") == 0)
                    {
                        item.sNextId = child.Current.Value;
                    }
                    if (String.Compare(child.Current.Name, "From_x0020_Table") == 0)
                    {
                        item.sFromTable = child.Current.Value;
                    }
                    if (String.Compare(child.Current.Name, "READ") == 0)
                    {
                        item.sRead = child.Current.Value;
                    }
                    if (String.Compare(child.Current.Name, "WRITE") == 0)
                    {
                        item.sWrite = child.Current.Value;
                    }
                }
                lTreeList.Add(item);
            }

            CMain.TreeItemStruct treeitem = new CMain.TreeItemStruct();
            GetTreeItem("0", lTreeList, out treeitem);
            // The walk ends at the first row without a Next ID, including the empty struct that
            // GetTreeItem returns for an unknown ID. That last row is not examined.
            while (treeitem.sNextId != null)
            {
                if (treeitem.sFromTable == "_PARAMETER")
                {
                    if (treeitem.sRead != "" || treeitem.sWrite != "")
                    {
                        // A tree row that points to an Item ID missing from the parameters makes
                        // the dictionary lookup throw KeyNotFoundException.
                        if ( dTempListeDerParameterId[treeitem.sItemId].communicationItem != "" && dTempListeDerParameterId[treeitem.sItemId].communicationItem != null )
                        {
                            lReturnList.Add(dTempListeDerParameterId[treeitem.sItemId]);
                        }
                    }
                }
                GetTreeItem(treeitem.sNextId, lTreeList, out treeitem);
            }
            return lReturnList;
        }

        /// <summary>
        /// Linear search for the first row with the given ID. On a miss, it outputs an empty struct
        /// and returns false.
        /// </summary>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct item in listTreeItems)
            {
                if (item.sId == sID)
                {
                    stFoundItem = item;
                    return true;
                }
            }
            var dummy = new CMain.TreeItemStruct();
            stFoundItem = dummy;
            return false;
        }

        /// <summary>
        /// Limits BinaryFormatter to an explicit list of types. BindToType resolves the serialized
        /// type name together with its assembly and throws SerializationException for any type that
        /// cannot be resolved or is not in the list.
        /// </summary>
        private sealed class ErlaubteTypenBinder : SerializationBinder
        {
            private readonly Type[] m_aErlaubteTypen;

            public ErlaubteTypenBinder(params Type[] aErlaubteTypen)
            {
                m_aErlaubteTypen = aErlaubteTypen;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typ = Type.GetType(typeName + ", " + assemblyName);
                if (typ == null || Array.IndexOf(m_aErlaubteTypen, typ) < 0)
                {
                    throw new SerializationException("Typ nicht erlaubt: " + typeName);
                }
                return typ;
            }
        }

        public static Int16[] CONummern = new Int16[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        public static Int16[] anFBNrSegment = new Int16[] { 0x0, 0x0, 0x18, 0xA8, 0x30, 0x48, 0x60, 0x78, 0x90, 0xC0 };

        /// <summary>
        /// Name of the XML file that SPPDictionaryErzeugen reads from the parent of the module
        /// directory.
        /// </summary>
        public static String m_strDataBase = "KTSPP5575.xml";
        public static String m_strTable   = "SSP_SPP_5575_200";

        /// <summary>
        /// Time of the last direct poll in PreReadDirectoryOnline. MinValue lets the first
        /// 60-second check pass.
        /// </summary>
        public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;

        /// <summary>
        /// One-shot skip flag. Handlers that have already imported recalculated interlocks set it
        /// to false, and the next generic recalculation in UpdateAfterUpload_200 sets it back to
        /// true instead of recalculating.
        /// </summary>
        public static bool m_bVerriegelungenBerechnen = true;

        /// <summary>
        /// Records whether PreReadDirectoryOnline has already stored a conversion answer. Only that
        /// method sets it.
        /// </summary>
        public static bool m_bConversionOnlineEntscheidung = false;
        /// <summary>
        /// Conversion answer used by PreReadDirectoryOnline. It is also set to false when no image
        /// file is usable.
        /// </summary>
        public static bool m_bConversionOnline = true;

        /// <summary>
        /// SPP entries by numeric SPP_ID, used by every pack and import call. It stays null until
        /// UpdateAfterUpload_200 or GetDefaultValue loads it.
        /// </summary>
        public static Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
        /// <summary>
        /// Maps each position to all SPP_IDs at that position; it is filled together with
        /// m_dbSPPTabelle.
        /// </summary>
        public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;

        /// <summary>
        /// Maps an image offset to its converted byte. It is filled by AbbilderVergleichen, saved
        /// and loaded through the two file methods, and set to null by the cold-start action.
        /// </summary>
        public static Dictionary<int, byte> m_dKonvertierungen = null;

        /// <summary>
        /// Cache of defaults by parameter id, built on the first call of GetDefaultValue.
        /// </summary>
        public static Dictionary<int, string> m_dDefaults = null;

        // Werte, an denen die Geräte-Defaults, die per XML-Datei vorgegeben sind, vorbei müssen. Meistens sind dies skalierte Parameter (beispielsweise Integrator)
        public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string> { { 10018, "10" }, // HK1-KF
                                                                                             { 10020, "50" }, // HK1-0/100%-Temp
                                                                                             { 10021, "10" }, // RK1-KF
                                                                                             { 10023, "50" }, //HK2
                                                                                             { 10024, "10" }, // EH1
                                                                                             { 10026, "50" } }; // EH2

        /// <summary>
        /// Result of DatenabbildVonDateiAuslesen: the image type, the 0x1000-byte image (null
        /// unless reading succeeded) and the read status.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft,
            SonstigerFehler
        }

        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross,
            Direktverbindung
        }

        /// <summary>
        /// Switches between the two LoadFile calls in UpdateAfterUpload_200. It is true between the
        /// first call and the second.
        /// </summary>
        public static bool m_bEventVorLadenAbgeschlossen = false;
        /// <summary>
        /// Set in the second LoadFile call when the NEUEVERSION432INDIKATOR marker still reads
        /// "10".
        /// </summary>
        public static bool m_bGeladeneDateiFormat422 = false;

        public static bool m_bFileToLoad = false;
    }
}

/*
 * Static action handlers that a host calls with a list of tree items and application info, to keep
 * device parameters, a controller image and several files consistent. Most handlers wrap the list
 * in CDataManager, read values in list order with Extract calls, move the iterator by fixed
 * offsets and write back with AddString, so each handler depends on the exact item layout its
 * caller passes. Image work follows one order: ReglerAbbildGenerieren turns the items into a
 * Reglerabbild, a RENVOTIX_230 routine changes it, and ReglerdatenImportieren writes it back,
 * using the SPP table loaded from XML once. Static fields carry state between calls, among them
 * the lookup tables, the default cache, the conversion decision and m_bVerriegelungenBerechnen,
 * which a handler clears so the next update pass skips one recalculation. A dump file, a
 * conversions file and XML parameter files are read or written through the helpers near the end.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Xml.XPath;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using static IXRIRIO.GalvaVio.ModulDatenaustausch;
using IXRIRIO.RENVOTIXAnbindung_230;
using IXRIRIO.SdcMemoryModuleKT;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using TrovisDllGemeinsameKlassen;
using Reglerabbild = IXRIRIO.RENVOTIXAnbindung_230.RENVOTIXAnbindung.Reglerabbild;

namespace IXRIRIO.Trovis5576_TV4
{
    public static class CConfiguration_230
    {
		public static short[] CONummern = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 };
		/// <summary>
		/// Ten entries read by index; entries 0 and 1 are 0 and the others are multiples of 24,
		/// with 192 placed last after 144, so the table is not in ascending order.
		/// </summary>
		public static short[] anFBNrSegment = { 0, 0, 24, 168, 48, 72, 96, 120, 144, 192 };

		/// <summary>
		/// File name of the SPP table; SPPDictionaryErzeugen appends it to the parent of the module
		/// directory it is given.
		/// </summary>
		public static string m_strDataBase	= "KTSPP5576.xml";
		/// <summary>
		/// SPPDictionaryErzeugen and AltesSPPDictionaryErzeugen select elements with a literal
		/// XPath of the same name, so editing this field alone does not change which elements are
		/// read.
		/// </summary>
		public static string m_strTable	= "SSP_SPP_5576_230";
		/// <summary>
		/// Time of the last online pre-read in PreReadDirectoryOnline; DateTime.MinValue makes the
		/// first comparison exceed the 60-second gap, so the first online call always reads.
		/// </summary>
		public static DateTime m_dtLetztesAuslesen = DateTime.MinValue;
		/// <summary>
		/// One-shot switch shared by the handlers: a handler that has already computed and imported
		/// the interlocks sets it to false, and the next UpdateAfterUpload_200 pass, or its offline
		/// default branch, then skips the recalculation once and sets it back to true.
		/// </summary>
		public static bool m_bVerriegelungenBerechnen = true;
		/// <summary>
		/// Set to true once PreReadDirectoryOnline has decided whether to adopt a version
		/// conversion, so the prompt is shown at most once; no method of this class sets it back to
		/// false.
		/// </summary>
		public static bool m_bConversionOnlineEntscheidung = false;
		/// <summary>
		/// Outcome of that decision, applied by PreReadDirectoryOnline on every later call;
		/// UpdateAfterUpload_200 and PreReadDirectoryOnline set it to false when the dump file
		/// cannot be used.
		/// </summary>
		public static bool m_bConversionOnline = true;
		/// <summary>
		/// SPP entries keyed by the integer SPP_ID; null until SPPDictionaryErzeugen runs.
		/// UpdateAfterUpload_200 and GetDefaultValue load it on demand, while the other handlers
		/// pass it to the RENVOTIXAnbindung calls as it stands, null included.
		/// </summary>
		public static Dictionary<int, SdcMemoryModuleKT.DB_ENTRY> m_dbSPPTabelle = null;
		/// <summary>
		/// Maps each Position value to the SPP IDs that share it, in document order.
		/// </summary>
		public static Dictionary<int, List<int>> m_dbEEAdrSPPIds = null;
		/// <summary>
		/// Image offset to converted byte, filled by AbbilderVergleichen and written to disk by
		/// KonvertierungenSichern; null is stored as a count of -1 and read back as null by
		/// KonvertierungenLaden.
		/// </summary>
		public static Dictionary<int, byte> m_dKonvertierungen = null;
		/// <summary>
		/// Cache built on the first GetDefaultValue call and kept from then on; a null field
		/// triggers the build.
		/// </summary>
		public static Dictionary<int, string> m_dDefaults = null;
		/// <summary>
		/// Six parameter IDs whose default comes from this table instead of from the cold-start
		/// values in GetDefaultValue.
		/// </summary>
		public static Dictionary<int, string> m_dFixDefaults = new Dictionary<int, string>()
		{
			{ 10018, "10" },
			{ 10020, "50" },
			{ 10021, "10" },
			{ 10023, "50" },
			{ 10024, "10" },
			{ 10026, "50" }
		};
		/// <summary>
		/// Tracks the two LoadFile passes of UpdateAfterUpload_200: false means the next LoadFile
		/// call is the first pass, true means it is the second.
		/// </summary>
		public static bool m_bEventVorLadenAbgeschlossen = false;
		/// <summary>
		/// True when the second LoadFile pass finds the marker item still at "10"; it then selects
		/// the conversion through the old SPP table.
		/// </summary>
		public static bool m_bGeladeneDateiFormat422 = false;

		public static bool m_bFileToLoad = false;

		/// <summary>
		/// Parses the SPP XML into m_dbSPPTabelle and m_dbEEAdrSPPIds, replacing both with new
		/// dictionaries on every call. Each matching element becomes one DB_ENTRY filled from its
		/// child elements by exact, case-sensitive name; unknown children are ignored and missing
		/// ones leave the field at its default.
		/// </summary>
		static void SPPDictionaryErzeugen( string sPath )
		{
			// sPath is expected without a trailing separator: a module directory D becomes
			// "D\..\", its parent folder, where the XML file is looked up.
			string strPath		= sPath + @"\..\";
			XPathDocument doc	= new XPathDocument(strPath + m_strDataBase);
			XPathNavigator nav	= doc.CreateNavigator();
			XPathNodeIterator iter = nav.Select("/_KTSPP5576/SSP_SPP_5576_230");

			m_dbSPPTabelle			= new Dictionary<int,DB_ENTRY>();
			m_dbEEAdrSPPIds			= new Dictionary<int,List<int>>();
			while (iter.MoveNext())
			{
				DB_ENTRY mydata = new DB_ENTRY();
				// Only element children are visited; text and attributes on the row element itself
				// are ignored.
				XPathNodeIterator iter2 = iter.Current.SelectChildren(XPathNodeType.Element);
				while (iter2.MoveNext())
				{
					if (string.Compare(iter2.Current.Name, "Position") == 0)
					{
						mydata.nPos = Convert.ToInt32(iter2.Current.Value);
					}
					else if (string.Compare(iter2.Current.Name, "Typ_SPP") == 0)
					{
						mydata.strType = iter2.Current.Value;
					}
					else if (string.Compare(iter2.Current.Name, "Online-Read") == 0)
					{
						mydata.bOnlineRead = Convert.ToBoolean(iter2.Current.Value);
					}
					else if (string.Compare(iter2.Current.Name, "Offline-Read") == 0)
					{
						mydata.bOfflineRead = Convert.ToBoolean(iter2.Current.Value);
					}
					else if (string.Compare(iter2.Current.Name, "Online-Write") == 0)
					{
						mydata.bOnlineWrite = Convert.ToBoolean(iter2.Current.Value);
					}
					else if (string.Compare(iter2.Current.Name, "Offline-Write") == 0)
					{
						mydata.bOfflineWrite = Convert.ToBoolean(iter2.Current.Value);
					}
					else if (string.Compare(iter2.Current.Name, "Online-Reset") == 0)
					{
						mydata.bOnlineReset = Convert.ToBoolean(iter2.Current.Value);
					}
					else if (string.Compare(iter2.Current.Name, "SPP_ID") == 0)
					{
						mydata.strSPP_ID = iter2.Current.Value;
					}
					else if (string.Compare(iter2.Current.Name, "ID") == 0)
					{
						mydata.strID = iter2.Current.Value;
					}
				}
				// Typ_SPP is split at its first colon: "A:B" gives strType "A" and strSubType "B";
				// without a colon the subtype is empty and strType stays whole.
				int nColPos = mydata.strType.IndexOf(':');
				if (nColPos == -1)
				{
					mydata.strSubType = "";
				}
				else
				{
					mydata.strSubType	= mydata.strType.Substring(nColPos + 1);
					mydata.strType		= mydata.strType.Substring(0, nColPos);
				}
				// Convert.ToInt32 throws FormatException for a non-numeric SPP_ID and Add throws
				// ArgumentException for a repeated one, leaving both new dictionaries partly
				// filled.
				m_dbSPPTabelle.Add(Convert.ToInt32(mydata.strSPP_ID), mydata);
				// Entries sharing a Position are collected in one list, so a position can name
				// several SPP IDs.
				if (m_dbEEAdrSPPIds.ContainsKey(mydata.nPos))
				{
					m_dbEEAdrSPPIds[mydata.nPos].Add(Int32.Parse(mydata.strSPP_ID));
				}
				else
				{
					List<int> myList = new List<int>();
					myList.Add(Int32.Parse(mydata.strSPP_ID));
					m_dbEEAdrSPPIds.Add(mydata.nPos, myList);
				}
			}
		}

        /// <summary>
        /// Same row parsing as SPPDictionaryErzeugen, but from a full file path, keyed by the
        /// SPP_ID string, and returned to the caller without touching the static tables or building
        /// a position index. UpdateAfterUpload_200 uses it for loaded files of version 200 and
        /// above.
        /// </summary>
        static Dictionary<string,DB_ENTRY> AltesSPPDictionaryErzeugen(string sPath)
        {
            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator iter = nav.Select("/_KTSPP5576/SSP_SPP_5576_230");

            Dictionary<string,DB_ENTRY> dbSPPTabelle = new Dictionary<string,DB_ENTRY>();
            while (iter.MoveNext())
            {
                DB_ENTRY mydata = new DB_ENTRY();
                XPathNodeIterator iter2 = iter.Current.SelectChildren(XPathNodeType.Element);
                while (iter2.MoveNext())
                {
                    if (string.Compare(iter2.Current.Name, "Position") == 0)
                    {
                        mydata.nPos = Convert.ToInt32(iter2.Current.Value);
                    }
                    else if (string.Compare(iter2.Current.Name, "Typ_SPP") == 0)
                    {
                        mydata.strType = iter2.Current.Value;
                    }
                    else if (string.Compare(iter2.Current.Name, "Online-Read") == 0)
                    {
                        mydata.bOnlineRead = Convert.ToBoolean(iter2.Current.Value);
                    }
                    else if (string.Compare(iter2.Current.Name, "Offline-Read") == 0)
                    {
                        mydata.bOfflineRead = Convert.ToBoolean(iter2.Current.Value);
                    }
                    else if (string.Compare(iter2.Current.Name, "Online-Write") == 0)
                    {
                        mydata.bOnlineWrite = Convert.ToBoolean(iter2.Current.Value);
                    }
                    else if (string.Compare(iter2.Current.Name, "Offline-Write") == 0)
                    {
                        mydata.bOfflineWrite = Convert.ToBoolean(iter2.Current.Value);
                    }
                    else if (string.Compare(iter2.Current.Name, "Online-Reset") == 0)
                    {
                        mydata.bOnlineReset = Convert.ToBoolean(iter2.Current.Value);
                    }
                    else if (string.Compare(iter2.Current.Name, "SPP_ID") == 0)
                    {
                        mydata.strSPP_ID = iter2.Current.Value;
                    }
                    else if (string.Compare(iter2.Current.Name, "ID") == 0)
                    {
                        mydata.strID = iter2.Current.Value;
                    }
                }
                int nColPos = mydata.strType.IndexOf(':');
                if (nColPos == -1)
                {
                    mydata.strSubType = "";
                }
                else
                {
                    mydata.strSubType = mydata.strType.Substring(nColPos + 1);
                    mydata.strType = mydata.strType.Substring(0, nColPos);
                }
                // A repeated SPP_ID string throws ArgumentException from Add; keys are compared as
                // text, so "07" and "7" are distinct entries.
                dbSPPTabelle.Add(mydata.strSPP_ID, mydata);
            }
            return dbSPPTabelle;
        }

        /// <summary>
        /// Recomputes the plant configuration after the plant number item changes.
        /// ExtractCommonData and the Update calls walk the item list in a fixed order, so the calls
        /// must stay in this sequence. Any exception inside is swallowed and the handler still
        /// returns true.
        /// </summary>
        public static CSimpleActionResult Set_Anlage_200( IList<ITreeItem> a_data,
															  IApplicationInfo a_applicationInfo,
															  IList<IDelayedOperation> a_delayedOperation )
		{
			try
			{
				string sUserLevel	= String.Format("{0:d}", CGlobals.g_iUserLevel);
				CDataManager dm		= new CDataManager(a_data);
				CObject5579_210 obj = new CObject5579_210();

				obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

				obj.ExtractCommonData(ref dm);
				// A preset is applied only when the internal plant number differs from the
				// previous one; numbers without a case here get no preset but still run the
				// recalculation below.
				if (obj.conf.anlagen_nummer_intern != obj.conf.anlagen_nummer_vorherige)
				{
					switch (obj.conf.anlagen_nummer_intern)
					{
						case 10:
							{
								obj.anlagen_vorgabe_10();
							}
							break;
						case 11:
							{
								obj.anlagen_vorgabe_11();
							}
							break;
						case 12:
							{
								obj.anlagen_vorgabe_12();
							}
							break;
						case 13:
							{
								obj.anlagen_vorgabe_13();
							}
							break;
						case 15:
							{
								obj.anlagen_vorgabe_15();
							}
							break;
						case 16:
							{
								obj.anlagen_vorgabe_16();
							}
							break;
						case 19:
							{
								obj.anlagen_vorgabe_19();
							}
							break;
						case 20:
							{
								obj.anlagen_vorgabe_20();
							}
							break;
						case 21:
							{
								obj.anlagen_vorgabe_21();
							}
							break;
						case 22:
							{
								obj.anlagen_vorgabe_22();
							}
							break;
						case 23:
							{
								obj.anlagen_vorgabe_23();
							}
							break;
						case 30:
							{
								obj.anlagen_vorgabe_30();
							}
							break;
						case 31:
							{
								obj.anlagen_vorgabe_31();
							}
							break;
						case 32:
							{
								obj.anlagen_vorgabe_32();
							}
							break;
						case 33:
							{
								obj.anlagen_vorgabe_33();
							}
							break;
						case 35:
							{
								obj.anlagen_vorgabe_35();
							}
							break;
						case 40:
							{
								obj.anlagen_vorgabe_40();
							}
							break;
						case 41:
							{
								obj.anlagen_vorgabe_41();
							}
							break;
						case 45:
							{
								obj.anlagen_vorgabe_45();
							}
							break;
						case 100:
							{
								obj.anlagen_vorgabe_100();
							}
							break;
						case 101:
							{
								obj.anlagen_vorgabe_101();
							}
							break;
						case 110:
							{
								obj.anlagen_vorgabe_110();
							}
							break;
						case 111:
							{
								obj.anlagen_vorgabe_111();
							}
							break;
						case 112:
							{
								obj.anlagen_vorgabe_112();
							}
							break;
						case 116:
							{
								obj.anlagen_vorgabe_116();
							}
							break;
						case 119:
							{
								obj.anlagen_vorgabe_119();
							}
							break;
					}
 				}
			// SetzeAnlagenFunktionsweise runs only in this handler, not in PostReadAnlage_200, and
			// it runs before the CO and PA data are derived.
			obj.SetzeAnlagenFunktionsweise();
			obj.setup_co_daten();
			obj.setup_pa_daten();
			obj.UpdateCommonData(ref dm);
			// Mirrors the 166 items just written into the 166 items after them. With each
			// ExtractString and AddString stepping one item, reading item k leaves the iterator at
			// k+1, the move of 165 reaches k+166, the write lands there and leaves k+167, and the
			// move of -166 returns to k+1 for the next round.
			for (int i = 0; i < 166; i++)
			{
				string strTemp = dm.ExtractString();
				dm.MoveIterator(165);
				dm.AddString(strTemp, 0, 2);
				dm.MoveIterator(-166);
				}
			obj.UpdateConfData(ref dm);
			// Same mirroring for the 90 configuration items: item k is copied to item k+90, and
			// the iterator ends on the item after the last source item.
			for (int i = 0; i < 90; i++)
			{
				string strTemp = dm.ExtractString();
				dm.MoveIterator(89);
				dm.AddString(strTemp, 0, 2);
				dm.MoveIterator(-90);
				}
			obj.UpdatePA1Data(ref dm);
			obj.UpdatePA2Data(ref dm);
			obj.UpdatePA4Data(ref dm);
			obj.UpdatePA5Data(ref dm);
			obj.UpdateFuehlerData(ref dm);
			// The user level is read from the item list after the PA and sensor data, and
			// UpdateTreeItems then continues from the item after it.
			obj.m_iUserLevel = dm.ExtractInt();
			obj.UpdateTreeItems(ref dm);
            }
			catch (Exception)
			{
			}
			// The result is true whether or not the try block completed.
			return (CSimpleActionResult)true;
        }

        /// <summary>
        /// The read-side version of Set_Anlage_200, without the mirroring loops.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage_200(	IList<ITreeItem> a_data,
														 		IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation )
		{
			string sUserLevel		= String.Format("{0}", CGlobals.g_iUserLevel);
			CDataManager dm		= new CDataManager(a_data);
			CObject5579_210 obj = new CObject5579_210();
			obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			obj.ExtractCommonData(ref dm);
			if (obj.conf.anlagen_nummer_intern != obj.conf.anlagen_nummer_vorherige)
			{
				switch (obj.conf.anlagen_nummer_intern)
				{
					case 10:
						{
							obj.anlagen_vorgabe_10();
						}
						break;
					case 11:
						{
							obj.anlagen_vorgabe_11();
						}
						break;
					case 12:
						{
							obj.anlagen_vorgabe_12();
						}
						break;
					case 13:
						{
							obj.anlagen_vorgabe_13();
						}
						break;
					case 15:
						{
							obj.anlagen_vorgabe_15();
						}
						break;
					case 16:
						{
							obj.anlagen_vorgabe_16();
						}
						break;
					case 19:
						{
							obj.anlagen_vorgabe_19();
						}
						break;
					case 20:
						{
							obj.anlagen_vorgabe_20();
						}
						break;
					case 21:
						{
							obj.anlagen_vorgabe_21();
						}
						break;
					case 22:
						{
							obj.anlagen_vorgabe_22();
						}
						break;
					case 23:
						{
							obj.anlagen_vorgabe_23();
						}
						break;
					case 30:
						{
							obj.anlagen_vorgabe_30();
						}
						break;
					case 31:
						{
							obj.anlagen_vorgabe_31();
						}
						break;
					case 32:
						{
							obj.anlagen_vorgabe_32();
						}
						break;
					case 33:
						{
							obj.anlagen_vorgabe_33();
						}
						break;
					case 35:
						{
							obj.anlagen_vorgabe_35();
						}
						break;
					case 40:
						{
							obj.anlagen_vorgabe_40();
						}
						break;
					case 41:
						{
							obj.anlagen_vorgabe_41();
						}
						break;
					case 45:
						{
							obj.anlagen_vorgabe_45();
						}
						break;
					case 100:
						{
							obj.anlagen_vorgabe_100();
						}
						break;
					case 101:
						{
							obj.anlagen_vorgabe_101();
						}
						break;
					case 110:
						{
							obj.anlagen_vorgabe_110();
						}
						break;
					case 111:
						{
							obj.anlagen_vorgabe_111();
						}
						break;
					case 112:
						{
							obj.anlagen_vorgabe_112();
						}
						break;
					case 116:
						{
							obj.anlagen_vorgabe_116();
						}
						break;
					case 119:
						{
							obj.anlagen_vorgabe_119();
						}
						break;
				}
			}
			// Unlike Set_Anlage_200 there is no SetzeAnlagenFunktionsweise call, no mirroring and
			// no exception handler, so a failure in any of these steps reaches the caller.
			obj.setup_co_daten();
			obj.setup_pa_daten();
			obj.UpdateCommonData(ref dm);
			obj.UpdateConfData(ref dm);
			obj.UpdatePA1Data(ref dm);
			obj.UpdatePA2Data(ref dm);
			obj.UpdatePA4Data(ref dm);
			obj.UpdatePA5Data(ref dm);
			obj.UpdateFuehlerData(ref dm);
			// ExtractInt still consumes the user-level item so UpdateTreeItems starts at the right
			// place; the value itself is replaced by the database user level on the next line.
			obj.m_iUserLevel = dm.ExtractInt();
			obj.m_iUserLevel = obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
			obj.UpdateTreeItems(ref dm);

			CSimpleActionResult smpRetval;
			smpRetval = (CSimpleActionResult)true;
			return (smpRetval);
        }

        #region Utilities

        /// <summary>
        /// Event handler added by UpdateAfterUpload_200; the sender must be an IBaseDatabase, and
        /// the language file is reloaded from its ModuleDirectory value for the database's current
        /// language.
        /// </summary>
        public static void languageChangedEventHandler( object sender, System.EventArgs e )
        {
            IBaseDatabase database = (IBaseDatabase)sender;
            string strModulePath = (database.getAdditionalValue( "ModuleDirectory" )).ToString();

            CMain.setLanguageFile( strModulePath, database.language );
        }

        /// <summary>
        /// Builds the full controller image from the items, recalculates the interlocks, writes
        /// them back into the items, and then stores the image compressed, with a small header, in
        /// parameter 9999. UpdateAfterUpload_200 calls it on every pass that gets past its early
        /// return, so parameter 9999 follows the item values.
        /// </summary>
        public static void ErzeugeKomplettesAbbildFuerID9999( IList<ITreeItem> a_data )
        {
            //Abbild 9999 erstellen
            Reglerabbild rdReglerabbild = new Reglerabbild( 1 );
            // Items go into the image, RENVOTIX_230 derives the interlocks from it, and the result
            // goes back into the items; the three calls depend on this order.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);

			AppDatenaustausch.CompleteAbbildHeader stHeader = new AppDatenaustausch.CompleteAbbildHeader();
            stHeader.type = (ushort)5576;
            // Header fields are 16-bit, so the value from parameter 2 and the serial value from
            // parameter 3 are cut to 16 bits by the ushort cast; hwVersion and serialHi are fixed
            // at zero.
            stHeader.fwVersion = (ushort)a_data[0].database.currentParameterTable.parameters[2].intValue;
            stHeader.hwVersion = 0;
            stHeader.serialLo = (ushort)(a_data[0].database.currentParameterTable.parameters[3]).intValue;
            stHeader.serialHi = 0;
            (a_data[0].database.currentParameterTable.parameters[9999]).Value = AppDatenaustausch.GetCompressedStringForAbbild(
                                                                                                    rdReglerabbild.aDatentraegerabbild, stHeader);
		}

        /// <summary>
        /// Runs after each upload or file action and brings the items and the controller image into
        /// line, choosing the path by the current TTV4Action: new device, start, whole-device read,
        /// memory-module read, file load or any other action. Most paths end by importing a
        /// RENVOTIX image into the items; every path past the early return then regenerates
        /// parameter 9999, sets up the language once, and restores the unmodified state.
        /// </summary>
        public static CSimpleActionResult UpdateAfterUpload_200(    IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation)
        {
			// Captured before any change so the last step can tell whether this handler alone made
			// the document modified.
			bool bIsModified = ((IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ) )).isModified();

			// Creates the loaded-file binary directory when it is absent; CreateDirectory also
			// creates any absent parent folders.
			if (!Directory.Exists(LoadFile.m_sPathLoadedFileBinaryDirectory))
			{
				Directory.CreateDirectory(LoadFile.m_sPathLoadedFileBinaryDirectory);
			}

			TTV4Action enAktuelleAktion;
            bool bIstNeueAnlage = false;

            // The SPP table is loaded on the first call and then shared by every handler in this
            // class.
            if (m_dbSPPTabelle == null)
                SPPDictionaryErzeugen( (a_applicationInfo.getAdditionalValue( "ModuleDirectory" )).ToString() );

            try
            {
                IOperatingMode aIOperatingMode = (IOperatingMode)(a_applicationInfo.getAdditionalValue( "OperatingMode" ));
                int nUserLevel = aIOperatingMode.getUserLevel();

                enAktuelleAktion = aIOperatingMode.getAction();

                IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ));
                bool bOnline = aIApplicationRemoteControl.isOnlineMode;

                // For a new device the recorded conversions are dropped and a cold-start image is
                // handed to KaltstartabbildAustausch.Speichern; the items themselves are not
                // changed in this branch.
                if ( enAktuelleAktion == TTV4Action.TV4_ACTION_NEW )
                {
	                m_dKonvertierungen = null;
	                Reglerabbild rdReglerabbild = new Reglerabbild( 1 );
	                RENVOTIX_230.RENVOTIXReglerKaltstart(ref rdReglerabbild);
	                KaltstartabbildAustausch.Speichern( rdReglerabbild.aDatentraegerabbild );
                }

                // Neue Anlage laden, also Nach Datei laden die Reglerparameter konsistent machen
                if ( enAktuelleAktion == TTV4Action.Start )
                {
	                ((IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ) )).startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(LoadFile.StartLoadFileEvent);
	                ((IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ) )).readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnReadParams);
                    ((IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ) )).writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(CMain.OnWriteParams);

	                // When reading a_data[0].communicationItem throws, for example on an empty
	                // list, the catch returns true at once, so the cold-start import, parameter
	                // 9999, the language setup and the modified-flag restore are all skipped.
	                bool isTreeEmpty = false;
	                try
	                {
		                if(a_data[0].communicationItem != null)
		                {
			                isTreeEmpty = false;
		                }
	                }
	                catch(Exception)
	                {
		                isTreeEmpty = true;

		                return (CSimpleActionResult) true;
	                }


                    // Offline start: the items are filled from a fresh cold-start image, so a new
                    // plant begins from cold-start values.
                    if (!bOnline)
                    {
                        bIstNeueAnlage = true;

                        Reglerabbild rdReglerabbild = new Reglerabbild(1);
                        RENVOTIX_230.RENVOTIXReglerKaltstart(ref rdReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren( a_data, rdReglerabbild, m_dbSPPTabelle );
                    }
                }
                else if ((enAktuelleAktion == TTV4Action.Read || enAktuelleAktion == TTV4Action.All) && CMain.m_readWholeDeviceCommand)
				{
					// The flag is cleared first so one whole-device read command leads to exactly
					// one pass through this branch.
					CMain.m_readWholeDeviceCommand = false;

					Reglerabbild rdReglerabbild = new Reglerabbild(1);

					// The image comes from the dump file read by DatenabbildVonDateiAuslesen; its
					// status decides between the consistency path and the error message below.
					SpeicherabbildRegler struktReglerData = DatenabbildVonDateiAuslesen();

					// Parameter 2 holds the value also used as fwVersion in the 9999 header; below
					// 132, or at 255, byte 1578 of a valid image is set to 131 before any use.
					// Example: version 120 leaves 131 in the low byte of the 16-bit word later
					// read at offset 1578 on a little-endian machine.
					int nVersion = a_data[0].database.currentParameterTable.parameters[2].intValue;
					if (struktReglerData.enStatus == StatusAbbildAuslesen.AllesOK && (nVersion < 132 || nVersion == 255))
					{
						struktReglerData.anSpeicherabbild[1578] = 131;
					}
					// When the status is not AllesOK the array may be null; the error branch below
					// then replaces it with a fresh image before any use.
					rdReglerabbild.aDatentraegerabbild = struktReglerData.anSpeicherabbild;

					if (struktReglerData.enStatus == StatusAbbildAuslesen.AllesOK)
					{
						Reglerabbild rdReglerabbildKonvertiert = new Reglerabbild(1);

						// A direct-connection dump is used as it stands; only memory-module dumps
						// are merged with cold-start data.
						if (struktReglerData.nAbbildTyp == TypDatenabbild.Direktverbindung)
						{

						}
						else
						{
							// The cold-start image supplies the bytes that a memory-module dump
							// takes over from it below.
							Reglerabbild rdTemporaryReglerabbild = new Reglerabbild(1);
							RENVOTIX_230.RENVOTIXReglerKaltstart(ref rdTemporaryReglerabbild);

							// These offsets, all inside 512 to 749, keep the values from the dump;
							// every other byte in that range is taken from the cold-start image.
							List<int> lOnlineAttributeFlags = new List<int>(){513, 514, 515, 517, 518, 519, 521, 522, 523, 524, 525,
                                                                            528, 529, 530, 531, 572, 573, 574, 578, 579, 580};

							// i from 0 to 237 covers offsets 512 to 749 (0x200 to 0x2ED), the same
							// range AbbilderVergleichen skips when comparing images.
							for (int i = 0; i < 238; i++)
							{
								int nOffset = 512;

								if (!lOnlineAttributeFlags.Contains(i + nOffset))
								{
									rdReglerabbild.aDatentraegerabbild[i + nOffset] = rdTemporaryReglerabbild.aDatentraegerabbild[i + nOffset];
								}
							}

							if (struktReglerData.nAbbildTyp == TypDatenabbild.SpeichermodulGross)
							{
							}

							// For the small module type, 0x98 (152) bytes starting at offset 2048,
							// that is offsets 2048 to 2199, come from the cold-start image; the
							// large type keeps them from the dump.
							if (struktReglerData.nAbbildTyp == TypDatenabbild.SpeichermodulKlein)
							{
                                Buffer.BlockCopy( rdTemporaryReglerabbild.aDatentraegerabbild, 2048, rdReglerabbild.aDatentraegerabbild, 2048, 0x98 );
							}

							// Both module types take offsets 2200 to 4095 from the cold-start
							// image: 2200 + 1896 = 4096, the end of the dump image.
							Buffer.BlockCopy( rdTemporaryReglerabbild.aDatentraegerabbild, 2200, rdReglerabbild.aDatentraegerabbild, 2200, 1896 );

							RENVOTIXAnbindung.ReglerdatenImportieren( a_data, rdReglerabbild, m_dbSPPTabelle );
						}

						// This shares the array rather than copying it. If
						// RENVOTIXVersionskonvertierung changes it in place, the comparison below may
						// see no difference.
						rdReglerabbildKonvertiert.aDatentraegerabbild = rdReglerabbild.aDatentraegerabbild;
						RENVOTIX_230.RENVOTIXVersionskonvertierung( ref rdReglerabbildKonvertiert );

                        // AbbilderVergleichen also rebuilds m_dKonvertierungen and writes it to
                        // disk; true means no difference outside the ignored offsets, so nothing
                        // more happens here and the interlocks are recalculated below.
                        if (AbbilderVergleichen(rdReglerabbild.aDatentraegerabbild, rdReglerabbildKonvertiert.aDatentraegerabbild) == true)
						{
                        }
                        else
						{
                            // The module's own version is the default value of parameter 2, shown
                            // with two decimals in en-US format: "231" becomes "2.31". Int32.Parse
                            // throws FormatException if that default is not a whole number.
                            var st = a_data[0].database.currentParameterTable.parameters[2];                // get the parameter from the current ParameterTable 
                            var ind = st.defaultValue;                                                      // and the version information
                            ind = String.Format(new CultureInfo("en-US"), "{0:F2}", (Int32.Parse(ind) / 100d));

                            string messageBoxCaption = "";
                            string messageBoxContent = "";
                            string buttonLeftText = "";
                            string buttonRightText = "";
                            CWPFLanguageResourceManager lrmSDCGui;
                            lrmSDCGui = new CWPFLanguageResourceManager("TrovisView4Language.xml");
                            messageBoxCaption = lrmSDCGui.getString("strVersionConversionCompatible");
                            messageBoxContent = lrmSDCGui.getString("strVersionConversionCompatibleDesc");
                            buttonLeftText = lrmSDCGui.getString("strVersionConvertButton");                                            // convert button caption
                            buttonRightText = lrmSDCGui.getString("strCancelButton");                                                   // cancel button

                            // The device version is the 16-bit word at offset 1578 divided by 100,
                            // for example 230 shown as "2.30", so both versions appear with a dot
                            // in the prompt.
                            string strInd = String.Format(new CultureInfo("en-US"), "{0:F2}", ((BitConverter.ToUInt16(rdReglerabbild.aDatentraegerabbild, 1578) / 100d)));

                            bool transvers = false;

                            // When CMain.SameDecade returns false the user is asked, and only the
                            // first button keeps the conversion; otherwise the conversion is
                            // adopted without a prompt whenever the device word differs from the
                            // module default.
                            if (!CMain.SameDecade((BitConverter.ToUInt16(rdReglerabbild.aDatentraegerabbild, 1578)) ,(Int32.Parse(st.defaultValue))) == true)
                            {
                                transvers = true;
                                if (CMessageBox.Show(messageBoxCaption,
                                                     messageBoxContent.Replace( "$DEVICEVERSION$", strInd ).Replace( "$MODULVERSION$", ind ),
                                                     a_applicationInfo.applicationTitle,
                                                     new string[2] {buttonLeftText, buttonRightText}, MessageBoxIcon.Warning,
                                                     MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
                                {
                                    transvers = false;
                                }
                            }
                            else
                            {
                                transvers = !(BitConverter.ToUInt16(rdReglerabbild.aDatentraegerabbild, 1578) == Int32.Parse(st.defaultValue));
                            }

                            // Adopting the conversion imports it with fresh interlocks and clears
                            // m_bVerriegelungenBerechnen, so the recalculation block below is
                            // skipped once.
                            if (transvers == true)
                            {
                                //Konvertierung dann übernehmen
                                rdReglerabbild.aDatentraegerabbild = rdReglerabbildKonvertiert.aDatentraegerabbild;
                                RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbild);
                                RENVOTIXAnbindung.ReglerdatenImportieren( a_data, rdReglerabbild, m_dbSPPTabelle );
                                m_bVerriegelungenBerechnen = false;
                            }
                        }
                    }
                    else
                    {
                        //Abbild zum Abgleich erstellen
                        rdReglerabbild = new Reglerabbild(1);

						// The dump is absent, too old or unreadable: the user is told that no
						// consistency check is possible, and the empty image created above is what
						// the recalculation block fills from the items.
						CWPFLanguageResourceManager lrmSDCGui;
						lrmSDCGui = new CWPFLanguageResourceManager("TrovisView4Language.xml");

						string strCaption			= "";
						string buttonLeftText		= lrmSDCGui.getString("strVersionConvertButton");

						Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strCaption);
						CMessageBox.Show(strCaption, buttonLeftText, MessageBoxButtons.OK);

                        m_bConversionOnline = false;
                    }

                    // Unless a conversion was just imported, the interlocks are rebuilt from the
                    // current items; otherwise the one-shot flag is set back for the next call.
                    if (m_bVerriegelungenBerechnen)
                    {
                        RENVOTIXAnbindung.ReglerAbbildGenerieren( a_data, rdReglerabbild, m_dbSPPTabelle );
                        RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbild);
                        RENVOTIXAnbindung.ReglerdatenImportieren( a_data, rdReglerabbild, m_dbSPPTabelle );
                    }
                    else
                    {
                        m_bVerriegelungenBerechnen = true;
                    }
                    // Every whole-device read ends by resetting the parameters that carry
                    // FlagLowerLimit to their defaults.
                    SanityCheckGeraetAusgelesen(a_data);
				}
				else if ( enAktuelleAktion == TTV4Action.ReadMemoryModule )
                {
                    // For a memory-module read, parameters with one of six communication items and
                    // the value "0" are set to "2"; an exception on one item is caught so the rest
                    // are still processed.
                    foreach ( ITreeItem item in a_data )
                    {
                        try
                        {
                            if ( (item as IBaseParameter) != null)
                            {
	                            if (item.communicationItem == "178"
	                                || item.communicationItem == "181"
	                                || item.communicationItem == "184"

	                                || item.communicationItem == "361"
	                                || item.communicationItem == "364"
	                                || item.communicationItem == "367")
		                            {
                                        if (item.Value == "0")
                                            item.Value = "2";
                                    }
                            }
                        }
                        catch ( Exception )
                        {
                        }
                    }
                    SanityCheckGeraetAusgelesen(a_data);

				}
                else if (enAktuelleAktion == TTV4Action.LoadFile)
                {
	                // File loading passes through here twice: the first pass sets the marker item
	                // and blocks the recalculation, the second pass finishes the load.
	                if (!m_bEventVorLadenAbgeschlossen)
	                {
		                m_bGeladeneDateiFormat422 = false;

		                //Den Markerstring auf 10 setzen um zu kennzeichnen, dass es die alte Version ist
		                foreach (ITreeItem item in a_data)
                        {
                            // Only the first item named NEUEVERSION432INDIKATOR is changed.
                            if (item.name == "NEUEVERSION432INDIKATOR")
                            {
                                item.Value = "10";
                                break;
                            }
                        }

		                m_bEventVorLadenAbgeschlossen = true;
		                // This false is replaced by true at the start of the second pass.
		                m_bVerriegelungenBerechnen = false;
	                }
                    else
                    {
                        m_bEventVorLadenAbgeschlossen = false;
						m_bVerriegelungenBerechnen = true;
						ProcessedLoadedFile sLoadedFile = LoadFile.LoadProcessedFile();
						List<String> lsIdList = LoadFile.GetIdListOfLoadedFile(sLoadedFile);
						// A file whose only ID is 9999 carries a complete compressed image; it is
						// expanded into a new image and imported with fresh interlocks, and the
						// item-based recalculation below is skipped.
						if (lsIdList[0] == "9999" && lsIdList.Count == 1)
						{
							if (a_data[0].database.currentParameterTable.parameters.ContainsKey(9999))
							{
								String sAbbildDescompressedCompressed = (a_data[0].database.currentParameterTable.parameters[9999]).Value;
								byte[] bytKompletterAbbildInhalt = AppDatenaustausch.GetAbbildFromCompressedString(sAbbildDescompressedCompressed);

								Reglerabbild sSpeicherabbild = new Reglerabbild(1);
								// The decompressed bytes are copied from offset 0; BlockCopy
								// throws ArgumentException if they are longer than the image
								// array.
								Buffer.BlockCopy(bytKompletterAbbildInhalt, 0, sSpeicherabbild.aDatentraegerabbild, 0, bytKompletterAbbildInhalt.Length);

								RENVOTIX_230.RENVOTIXGetVerriegelungen(ref sSpeicherabbild);
								RENVOTIXAnbindung.ReglerdatenImportieren(a_data, sSpeicherabbild, m_dbSPPTabelle);
								m_bVerriegelungenBerechnen = false;
							}
						}
                        else
                        {
                            //Den Markerstring auf 0 setzen sonst bleibt dieser hängen und es wird bei Save Device As einmalig als alte Datei erkannt
                            foreach (ITreeItem item in a_data)
                            {
                                if (item.name == "NEUEVERSION432INDIKATOR")
                                {
                                    // A marker still at "10" from the first pass sets
                                    // m_bGeladeneDateiFormat422; in every case the marker then
                                    // returns to its default value.
                                    if (item.Value == "10")
                                    {
                                        m_bGeladeneDateiFormat422 = true;
                                    }

                                    item.Value = item.defaultValue;
                                    break;
                                }
                            }

                            if (m_bGeladeneDateiFormat422)
						    {
							    // IDs the user edited in the loaded file; groups containing one of
							    // them are left alone in the reference pass below.
							    List<String> lsModifiedIDs = LoadFile.GetListOfEditedItems(sLoadedFile);
							    Reglerabbild rdReglerabbildInit = new Reglerabbild(1);

							    Dictionary<String, SdcMemoryModuleKT.DB_ENTRY> dbSPPTabelleOld = null;
							    List<CommonFunctions.ParameterEntry> lParameterEntries = null;
							    // Files of version 200 and above use the old SPP table and
							    // parameter list read from the module directory; older files get
							    // both derived from the file's own database name and version.
							    if (Int32.Parse(sLoadedFile.version) >= 200)
							    {
								    dbSPPTabelleOld = AltesSPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString() + @"\OldKTSPP422.xml");
								    lParameterEntries = GetTreeListeParameterEntries((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString() + @"\Old422.xml");
							    }
							    else
							    {
								    dbSPPTabelleOld = CommonFunctions.AltesSPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString(), sLoadedFile.database, sLoadedFile.version);
								    lParameterEntries = LoadFile.GetParameterListFromLoadedFile(a_applicationInfo, sLoadedFile);
							    }

							    // Groups entries whose communication item contains '&' by that
							    // item with every '&' removed; each group lists indexes into
							    // lParameterEntries. Example: entries 4 and 9 with "&120" give the
							    // group "120" with indexes 4 and 9.
							    List<string> referenceAttributes = new List<string>();
							    Dictionary<string, List<int>> referenceAttributesId = new Dictionary<string, List<int>>();
							    for (int i = 0; i < lParameterEntries.Count(); i++)
							    {
								    if( lParameterEntries[i].communicationItem.Contains('&'))
								    {
									    string refAttributeName = lParameterEntries[i].communicationItem.Replace("&", "");
									    if (!referenceAttributes.Contains(refAttributeName))
									    {
										    List<int> Idlist = new List<int>();
										    Idlist.Add(i);
										    referenceAttributes.Add(refAttributeName);
										    referenceAttributesId.Add(refAttributeName, Idlist);
									    }
									    else
									    {
										    referenceAttributesId[refAttributeName].Add(i);
									    }
								    }
							    }

							    foreach(var referenceAttributeDescription in referenceAttributesId)
							    {
								    // Only groups whose name is in neither consistency flag list
								    // of RENVOTIXAnbindung are adjusted here.
								    if ( RENVOTIXAnbindung.lisInKonsistenteFlagVar.Contains(referenceAttributeDescription.Key) == false && RENVOTIXAnbindung.lisKonsistenteFlagVar.Contains(referenceAttributeDescription.Key) == false )
								    {
									    //flaglist has no parameters where changes are allowed, so only a new reference will be checked and set
									    bool issomfoundin = false;
									    // A group with any edited member is skipped, so user edits
									    // are never overwritten by this pass.
									    for (int i = 0; i < referenceAttributeDescription.Value.Count; i++)
									    {
										    if (lsModifiedIDs.Contains(lParameterEntries[referenceAttributeDescription.Value[i]].Id))
										    {
											    issomfoundin = true;
											    break;
										    }
									    }

									    if (issomfoundin == false)
									    {
										    bool sameListValues = true;
										    // Comparing each member with the next shows whether
										    // all members hold the same value; a single-member
										    // group counts as equal.
										    for (int i = 0; i < referenceAttributeDescription.Value.Count - 1; i++)
										    {
											    if (a_data[0].database.currentParameterTable.parameters[Int32.Parse(lParameterEntries[referenceAttributeDescription.Value[i]].Id)].Value !=
												    a_data[0].database.currentParameterTable.parameters[Int32.Parse(lParameterEntries[referenceAttributeDescription.Value[i + 1]].Id)].Value)
											    {
												    sameListValues = false;
												    break;
											    }
										    }
										    //check if values differ in reference id
										    if (sameListValues)
										    {
											    // When all members agree, the parameter whose ID is
											    // the group name takes their value. Example: members
											    // all at "5" and parameter 120 at "3" set parameter
											    // 120 to "5". Int32.Parse throws if the group name
											    // is not numeric.
											    if((a_data[0].database.currentParameterTable.parameters[Int32.Parse(referenceAttributeDescription.Key)]).Value !=
                                                        (a_data[0].database.currentParameterTable.parameters[Int32.Parse(lParameterEntries[referenceAttributeDescription.Value[0]].Id)]).Value)
											    {
												    (a_data[0].database.currentParameterTable.parameters[Int32.Parse(referenceAttributeDescription.Key)]).Value = 
                                                        (a_data[0].database.currentParameterTable.parameters[Int32.Parse(lParameterEntries[referenceAttributeDescription.Value[0]].Id)]).Value;
											    }
										    }
									    }
								    }
							    }

                                // The image is built from the items through the old SPP table and
                                // the loaded parameter list, with the edited IDs passed along.
                                RENVOTIXAnbindung.AltesReglerAbbildGenerieren(a_data, lParameterEntries, lsModifiedIDs, rdReglerabbildInit, dbSPPTabelleOld);

							    // Files older than version 200 get their firmware version copied
							    // into the image and are then converted to the current layout.
							    if (Int32.Parse(sLoadedFile.version) < 200)
							    {
								    //Copy FW-Version from file to new rdReglerabbild
								    CommonFunctions.CopyFWVersionManuallyIntoReglerabbild<Reglerabbild>(ref rdReglerabbildInit, sLoadedFile);
								    RENVOTIX_230.RENVOTIXVersionskonvertierung(ref rdReglerabbildInit);
							    }

							    // Interlocks are computed on that image and imported through the
							    // current SPP table; the recalculation below is then skipped.
							    RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbildInit);
							    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbildInit, m_dbSPPTabelle);
							    m_bVerriegelungenBerechnen = false;
						    }
                        }

					    // Runs for ordinary files; the 9999 path and the old-format path have set
					    // the flag to false and skip it.
					    if (m_bVerriegelungenBerechnen)
					    {
						    Reglerabbild rdReglerabbild = new Reglerabbild(1);
						    RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
						    RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbild);
						    RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);
					    }
					    SanityCheckGeraetAusgelesen(a_data);
					}
				}
				else
                {
					// For any other action only offline mode recalculates; online the items are
					// left as they are.
					if (!bOnline)
					{
						if (m_bVerriegelungenBerechnen)
						{
							Reglerabbild rdReglerabbild = new Reglerabbild(1);
							RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
							RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbild);
							RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);
						}
						else
						{
							m_bVerriegelungenBerechnen = true;
						}
					}
				}

				// Parameter 9999 is regenerated on every path that reaches this point.
				ErzeugeKomplettesAbbildFuerID9999(a_data);

				// Language setup happens only while Globals.g_strLangCode is empty; the
				// application info is also stored globally.
				if (Globals.g_strLangCode == String.Empty)
				{
					Globals.g_applicationInfo = a_applicationInfo;

                    string strModuleDir = (a_applicationInfo.getAdditionalValue( "ModuleDirectory" )).ToString();
                    CMain.setLanguageFile( strModuleDir, a_applicationInfo.language );
                    try
                    {
                        // Subscribes languageChangedEventHandler; a failure shows the message and
                        // stack trace instead of stopping the handler.
                        a_applicationInfo.getDatabase().languageChangedEvent += new System.EventHandler( languageChangedEventHandler );
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + ":\r\n" + ex.StackTrace);
                    }
				}

                CGlobals.g_bUpdatingAfterUploading = true;	//zum Abschluss die Globale variable auf TRUE setzen
            }
            catch ( Exception e1 )
            {
                throw e1;
            }

			// If the document was unmodified before and is modified now, the changes made here are
			// not counted as user edits and the flag is cleared; an already modified document
			// keeps its flag.
			if (!bIsModified && ((IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ) )).isModified() )
				((IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue( "ApplicationRemoteControl" ) )).clearModified();
            return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// SanityCheck für Parameter mit der Flag "GERAETAUSGELESEN"
        /// </summary>
        public static void SanityCheckGeraetAusgelesen(IList<ITreeItem> a_data)
        {
            // Despite the summary's flag name, the test is for every bit of
            // TParameterFlags.FlagLowerLimit; each parameter item carrying it is reset to its
            // default value and all other items are left alone.
            foreach (ITreeItem item in a_data)
            {
                if ((item as IBaseParameter) != null)
                {
		            if (((int)item.parameterFlags & (int)TParameterFlags.FlagLowerLimit) == (int)TParameterFlags.FlagLowerLimit)
                    {
			            item.Value = item.defaultValue;
		            }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation before a download and, if confirmed, rewrites the configuration
        /// items into their device form: CO bytes as hex strings, rounded floats, interlock strings
        /// with ',' for 'P', and the special-function byte. All moves are relative, so the item
        /// layout from ExtractCommonData onward must match these offsets. Cancel returns false with
        /// nothing written.
        /// </summary>
        public static CSimpleActionResult CheckBeforeDownload_190(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
	        string strCaption = "";
	        Globals.g_DBase.XMLGetTranslatedString("STR_CHECKDOWNLOAD", ref strCaption);

	        int nMsgBoxErgebinis;

	        // OK is true only for the OK button; the second button, Cancel, is marked as default.
	        bool OK = IXRIRIO.StandardTrovisCommonTools3.CMessageBox.get(a_applicationInfo).Show( strCaption,
                                                                "",
                                                                a_applicationInfo.applicationTitle,
                                                                ProviderMessageBoxButtons.OKCancel,
                                                                ProviderMessageBoxIcon.Question,
                                                                ProviderMessageBoxDefaultButton.Button2 )
                                                                == ProviderMessageBoxResultEx.OK;
        
	        if (OK)
		        nMsgBoxErgebinis = 0;
	        else
		        nMsgBoxErgebinis = 1;

            if (nMsgBoxErgebinis == 1)
		        return ( CSimpleActionResult ) false;

            bool bRetVal = true;

            // Scratch space for rounded values; only indexes 0 to 8 are used.
            float[] anGerundetWert = new float[128];

            CDataManager dm = new CDataManager( a_data );

            CObject5579_210 obj = new CObject5579_210();
            obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

            //Dateizeiger auf den Beginn der Daten setzen
            obj.ExtractCommonData( ref dm );
            obj.setup_co_daten();

            string tmpString;
            const string format = "{0:X2}";

            // Eight rows of three bytes in the order CO1, CO2, CO4, CO5, CO6, CO7, CO8, CO3;
            // PostEditFBArray_210 decodes the same order, so the two must change together.
            byte[][] buffer = Utility.CreateJaggedArray<byte[][]>(8, 3);
            int[] inums = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for ( int i = 0; i < 8; i++ )
            {
                Array.Copy( obj.conf.info[inums[i]], buffer[i], 3 );
            }

            tmpString = string.Empty;
            // 24 bytes become 48 upper-case hex digits, taken from row i / 3 and column i % 3;
            // byte 10 is written as "0A".
            for ( int i = 0; i < 24; i++ )
            {
                string stemp = string.Empty;
                stemp = String.Format( format, buffer[i / 3][i % 3] );
                tmpString += stemp;
            }

            // Steps back three items from where ExtractCommonData stopped, then writes the
            // combined string and the CO9 string into two consecutive items.
            dm.MoveIterator( -3 );
            dm.AddString( tmpString, 2, 0 );

            // AnlagenNr schreiben
            tmpString = string.Empty;
            // Only row 0 is refilled here, so the loop below yields six hex digits for the three
            // CO9 bytes.
            Array.Copy( obj.conf.info[ CGlobals.CO9 ], buffer[ 0 ], 3 );

            for ( int i = 0; i < 3; i++ )
            {
                string stemp = string.Empty;
                stemp = String.Format( format, buffer[i / 3][i % 3] );
                tmpString += stemp;
            }

            dm.AddString( tmpString, 2, 0 );

            // Skips one item and writes the literal 1 into the next.
            dm.MoveIterator( 1 );
            dm.AddString( 1, 2, 0 );

            // The nine values are read 18 items ahead with a mixer and 9 items ahead without, then
            // written rounded over the nine items at the current position, because the move back
            // of offset + 9 returns exactly to the start. Example without mixer: reads at +9 to
            // +17, iterator at +18, move of -18, writes at +0 to +8.
            bool bWWmitMischer = obj.WWmitMischer();

            int iMoveIterator = 0;
            if ( bWWmitMischer )
            {
		        dm.MoveIterator( 18 );
                iMoveIterator = 18;
            }
            else
            {
                dm.MoveIterator( 9 );
                iMoveIterator = 9;
            }

            for ( int i = 0; i < 9; i++ )
            {
                anGerundetWert[i] = ( float ) dm.ExtractFloat();
            }

            dm.MoveIterator( -iMoveIterator - 9 );

            for ( int i = 0; i < 9; i++ )
            {
                // Runden erfolgt in AddString
                dm.AddString( ( double ) anGerundetWert[i], 2, 0 );
            }

            // Skips 18 items to reach the sensor block that the following offsets 0 to 27 are
            // counted from.
            dm.MoveIterator( 18 );

            bool bT1Vorhanden = false;
            bool bT2Vorhanden = false;
            bool bL2Vorhanden = false;
            bool bKlemmenPoolT2 = false;
            bool bKlemmenPoolT1 = false;

            // T1, T2 and L2 come from CO5 bits 10, 11 and 13, the terminal pool flags from CO6
            // bits 11 and 12; PostEditFlowRate_200 reads the same bits.
            bT1Vorhanden = obj.GetInfo( CGlobals.CO5, 10 );
            bT2Vorhanden = obj.GetInfo( CGlobals.CO5, 11 );
            bL2Vorhanden = obj.GetInfo( CGlobals.CO5, 13 );
            bKlemmenPoolT2 = obj.GetInfo( CGlobals.CO6, 11 );
            bKlemmenPoolT1 = obj.GetInfo( CGlobals.CO6, 12 );

            // T1 values come from offsets 0 to 3 of the block, the pool T1 values from 16 to 19;
            // each read is followed by a move back to the block start.
            if ( bT1Vorhanden )
            {
                for ( int i = 0; i < 4; i++ ) anGerundetWert[i] = ( float ) dm.ExtractFloat();

                dm.MoveIterator( -4 );
            }
            else if ( bKlemmenPoolT1 )
            {
                dm.MoveIterator( 16 );
                for ( int i = 0; i < 4; i++ ) anGerundetWert[i] = ( float ) dm.ExtractFloat();

                dm.MoveIterator( -4 - 16 );
            }

            // T2 values come from offsets 4 to 7 into slots 4 to 7, and with L2 also present slots
            // 0 to 3 are then replaced by offsets 8 to 11. Pool T2 values come from offsets 12 to
            // 15. If L2 is set without T2, slots 0 to 3 still hold the first four of the nine
            // values read above.
            if ( bT2Vorhanden )
            {
                dm.MoveIterator( 4 );
                for ( int i = 0; i < 4; i++ ) anGerundetWert[i + 4] = ( float ) dm.ExtractFloat();

                dm.MoveIterator( -4 - 4 );

                if ( bL2Vorhanden )
                {
                    dm.MoveIterator( 4 + 4 );
                    for ( int i = 0; i < 4; i++ ) anGerundetWert[i] = ( float ) dm.ExtractFloat();

                    dm.MoveIterator( -4 - 8 );
                }
            }
            else if ( bKlemmenPoolT2 )
            {
                dm.MoveIterator( 12 );
                for ( int i = 0; i < 4; i++ ) anGerundetWert[i + 4] = ( float ) dm.ExtractFloat();

                dm.MoveIterator( -4 - 12 );
            }

            // Slots 0 to 3 are written rounded to offsets 20 to 23: move +20, four writes reach
            // +24, move -24 returns to the block start.
            if ( bT1Vorhanden || bKlemmenPoolT1 || bL2Vorhanden )
            {
                dm.MoveIterator( 4 + 16 );
                for ( int i = 0; i < 4; i++ )
                {
                    // Runden erfolgt in AddString
                    dm.AddString( ( double ) anGerundetWert[i], 2, 0 );
                }

                dm.MoveIterator( -4 - 20 );
            }

            // Slots 4 to 7 go to offsets 24 to 27 the same way, ending again at the block start.
            if ( bT2Vorhanden || bKlemmenPoolT2 )
            {
                dm.MoveIterator( 4 + 20 );
                for ( int i = 0; i < 4; i++ )
                {
                    // Runden erfolgt in AddString
                    dm.AddString( ( double ) anGerundetWert[i + 4], 2, 0 );
                }

                dm.MoveIterator( -4 - 24 );
            }

            // Verriegelungen (3 * 2 Stellen)
            dm.MoveIterator( 28 );
            // Each of three interlock strings is upper-cased and every 'P' replaced by ',', then
            // written back over itself: "1p5" becomes "1,5".
            for ( int i = 0; i < 3; i++ )
            {
                tmpString = dm.ExtractString();
                tmpString = tmpString.ToUpper();
                tmpString = tmpString.Replace( 'P', ',' );
                dm.MoveIterator( -1 );
                dm.AddString( tmpString, 2, 0 );
            }

           //Sonderfunktionen in Eingabeformat konvertieren
           int nSonFktHigh = dm.ExtractInt();   // to move forward
           int nSonFktLow = dm.ExtractInt();    // to move forward

           // Only the low byte of the first special-function item is kept and written back over
           // that item after the move of -2 undoes both reads: 0x1234 becomes 0x34 (52).
           int nSonFkt = (byte)nSonFktHigh;
           dm.MoveIterator(-2);
           dm.AddString(nSonFkt, 2, 0);
		   return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Reads raw value, value, lower and upper limit and initial value from five items, copies
        /// the raw value into the second item, and when it lies outside the limits overwrites the
        /// first item with the first item's default. Example: raw 350 with limits 100 and 299 puts
        /// the default into item 0; a default that is not an integer gives 0, because TryParse sets
        /// 0 on failure.
        /// </summary>
        public static CSimpleActionResult PostReadVersion(    IList<ITreeItem> a_data,
                                                    IApplicationInfo a_applicationInfo,
                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager(a_data);

            int iRawValue = dm.ExtractInt();
            int iValue = dm.ExtractInt();
            int iLowLimit = dm.ExtractInt();
            int iUpLimit = dm.ExtractInt();
            int iInitialValue = dm.ExtractInt();
            dm.InitIterator();

            // InitIterator returned to item 0, so this write goes to item 1.
            dm.MoveIterator(1);
            dm.AddString(iRawValue, 2, 0);

            if (iRawValue < iLowLimit || iRawValue > iUpLimit)
            {
                Int32.TryParse(a_data[0].defaultValue, out iRawValue);
                dm.InitIterator();
                dm.AddString(iRawValue, 2, 0);
                return ( CSimpleActionResult ) true;
            }
            else
                return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Funktionsblock bearbeiten
        /// </summary>
        public static CSimpleActionResult PostEditFBArrayEx_210(IList<ITreeItem> a_data,
                                                                  IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation)
        {
            // Decodes the hex string at item 334 into the CO9 bytes only, rebuilds the CO data,
            // and rewrites the function-block items of CO1, CO2, CO4, CO5, CO6, CO7 and CO9 as
            // decimal values, locking those whose function is inactive. The online flag comes from
            // the remote-control interface, not from the item list.
            const string format = "{0:X2}";

            byte[][] buffer = Utility.CreateJaggedArray<byte[][]>(5, 3);
            char[] semikolon = new char[3];

            CDataManager dm = new CDataManager( a_data );

            CObject5579_210 obj = new CObject5579_210();
            obj.ExtractCommonData(ref dm);

            //AnlagenNr in Array eintragen
            dm.InitIterator( );
            // Item 334 is an absolute index counted from the first item; the online flag item
            // follows it.
            dm.MoveIterator( 334 );
            String sTemp = dm.ExtractString();

            // Prüfen, ob Geräteparameter online ausgelesen wurden!
            bool bOnline;
            bOnline = dm.ExtractInt() != 0;

            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            // The item value read above only advances the iterator; online mode decides whether
            // the configuration bytes are written at the end.
            bOnline = aIApplicationRemoteControl.isOnlineMode;

            int nSize = buffer.Length * buffer[0].Length;
            // Zero-fills all 15 bytes first, so a short string leaves the remaining bytes at 0.
            Utility.FillArray2<byte>(buffer, 0, 5, 3);

            // Each pair of hex digits becomes one byte at row i / 3, column i % 3; a trailing odd
            // digit is ignored, a non-hex pair throws FormatException, and more than 30 digits run
            // past the five rows and throw IndexOutOfRangeException.
            int iLen = sTemp.Length / 2;
            for (int i = 0; i < iLen; i++)
            {
                string HexBufStr = sTemp.Substring(i * 2, 2);
                buffer[i / 3][i % 3] = Convert.ToByte(HexBufStr, 16);
            }

            // Only the first three bytes are used, as CO9's info bytes.
            Array.Copy(buffer[0], obj.conf.info[CGlobals.CO9], 3);


            obj.setup_co_daten();

            // From item 0 the function blocks are written in a fixed order; EnableLock is set
            // before each AddString with the negated GetState, so inactive functions are locked.
            dm.InitIterator();

            for (int i = CGlobals.F01; i <= CGlobals.F20; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO1, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO1, i), 2, 0); //alles als dezimalzahl eintragen (2)
            }

            for (int i = CGlobals.F01; i <= CGlobals.F17; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO2, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO2, i), 2, 0);   //alles als dezimalzahl eintragen (2)
            }

            for (int i = CGlobals.F01; i <= CGlobals.F21; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO4, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO4, i), 2, 0);   //alles als dezimalzahl eintragen (2)
            }

            for (int i = CGlobals.F00; i <= CGlobals.F23; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO5, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO5, i), 2, 0);   //alles als dezimalzahl eintragen (2)
            }

            for (int i = CGlobals.F01; i <= CGlobals.F12; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO6, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO6, i), 2, 0);   //alles als dezimalzahl eintragen (2)
            }

            for (int i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO7, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO7, i), 2, 0);   //alles als dezimalzahl eintragen (2)
            }

            for (int i = CGlobals.F01; i <= CGlobals.F22; i++)
            {
                dm.EnableLock(!(obj.GetState(CGlobals.CO9, i)));
                dm.AddString(obj.GetInfoInt(CGlobals.CO9, i), 2, 0);
            }

            // Skips five items between the function-block values and the sensor data.
            dm.MoveIterator( 5 );
            obj.UpdateFuehlerData(ref dm);

            // Configuration bytes are written only in online mode.
            if ( bOnline )
            {
                //Auch in die Konfigurationsbytes eintragen
                obj.UpdateConfData(ref dm);
            }

            return ( CSimpleActionResult ) true;
        }

		/// <summary>
		/// Funktionsblock bearbeiten
		/// </summary>
		public static CSimpleActionResult PostEditFBArray_210(	IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
		{
        	// Same as PostEditFBArrayEx_210 except that all eight rows of the hex string fill CO1,
        	// CO2, CO4, CO5, CO6, CO7, CO8 and CO3, and the online flag is taken from the item
        	// after the string rather than from the remote-control interface.
        	const string format = "{0:X2}";

            byte[][] buffer = Utility.CreateJaggedArray<byte[][]>(8, 3);
            char[] semikolon = new char[3];

            CDataManager dm = new CDataManager( a_data );

            CObject5579_210 obj = new CObject5579_210();
            obj.ExtractCommonData(ref dm);

		    //AnlagenNr in Array eintragen
			dm.InitIterator( );
			dm.MoveIterator( 334 );
			String sTemp = dm.ExtractString();	
			
			// Prüfen, ob Geräteparameter online ausgelesen wurden!
		    bool bOnline;
            bOnline = dm.ExtractInt() != 0;

            int nSize = buffer.Length * buffer[0].Length;
            Utility.FillArray2<byte>(buffer, 0, 8, 3);

            // Up to 48 hex digits fill the 24 bytes; longer strings throw IndexOutOfRangeException
            // when the row index reaches 8.
            int iLen = sTemp.Length / 2;
			for ( int i = 0; i < iLen; i++ )
			{
				string HexBufStr = sTemp.Substring(i*2, 2);
				buffer[i / 3][i % 3] = Convert.ToByte(HexBufStr,16);
            }

            // Row order matches the string built in CheckBeforeDownload_190, so a string written
            // there decodes back to the same CO bytes.
            int[] inums = { CGlobals.CO1, CGlobals.CO2, CGlobals.CO4, CGlobals.CO5, CGlobals.CO6, CGlobals.CO7, CGlobals.CO8, CGlobals.CO3 };
            for (int i = 0; i < 8; i++)
            {
                Array.Copy(buffer[i], obj.conf.info[inums[i]], 3);
            }

            obj.setup_co_daten();

			dm.InitIterator();
            
            for ( int i = CGlobals.F01; i <= CGlobals.F20; i++ )
            {
	            dm.EnableLock( !( obj.GetState( CGlobals.CO1, i ) ) );
	            dm.AddString( obj.GetInfoInt( CGlobals.CO1, i ), 2, 0 );	//alles als dezimalzahl eintragen (2)
            }

            for ( int i = CGlobals.F01; i <= CGlobals.F17; i++ )
            {
                dm.EnableLock( !( obj.GetState( CGlobals.CO2, i ) ) );
	            dm.AddString( obj.GetInfoInt( CGlobals.CO2, i ), 2, 0 );	//alles als dezimalzahl eintragen (2)
            }

            for ( int i = CGlobals.F01; i <= CGlobals.F21; i++ )
            {
                dm.EnableLock( !( obj.GetState( CGlobals.CO4, i ) ) );
	            dm.AddString( obj.GetInfoInt( CGlobals.CO4, i ), 2, 0 );	//alles als dezimalzahl eintragen (2)
            }

            for ( int i = CGlobals.F00; i <= CGlobals.F23; i++ )
            {
	            dm.EnableLock( !( obj.GetState( CGlobals.CO5, i ) ) );
	            dm.AddString( obj.GetInfoInt( CGlobals.CO5, i ), 2, 0 );	//alles als dezimalzahl eintragen (2)
            }

            for ( int i = CGlobals.F01; i <= CGlobals.F12; i++ )
            {
                dm.EnableLock( !( obj.GetState( CGlobals.CO6, i ) ) );
                dm.AddString( obj.GetInfoInt( CGlobals.CO6, i ), 2, 0 );	//alles als dezimalzahl eintragen (2)
            }

            for ( int i = CGlobals.F01; i <= CGlobals.F22; i++ )
            {
                dm.EnableLock( !( obj.GetState( CGlobals.CO7, i ) ) );
                dm.AddString( obj.GetInfoInt( CGlobals.CO7, i ), 2, 0 );	//alles als dezimalzahl eintragen (2)
            }

            for ( int i = CGlobals.F01; i <= CGlobals.F22; i++ )
            {
                dm.EnableLock( !( obj.GetState( CGlobals.CO9, i ) ) );
                dm.AddString( obj.GetInfoInt( CGlobals.CO9, i ), 2, 0 );
            }

			dm.MoveIterator( 5 );
			obj.UpdateFuehlerData(ref dm);

		    if ( bOnline )
		    {
			    obj.UpdateConfData(ref dm);
		    }
            return ( CSimpleActionResult ) true;
		}


		/// <summary>
		/// Merges a selection into the special flags and writes the result back into the second
		/// item and CGlobals.g_intSonderFlags_200. A zero selection clears bit 0x20 if it is set
		/// and otherwise leaves the flags as they are; a non-zero selection is ORed in. Examples: 0
		/// with 0x25 gives 0x05, 0x20 with 0x05 gives 0x25.
		/// </summary>
		public static CSimpleActionResult PostEditAnaBin( 	IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation)
		{

		    CDataManager dm = new CDataManager( a_data );
		    dm.InitIterator();
		    int nWert1 = dm.ExtractInt();
		    int nWert2 = dm.ExtractInt();
		    if (nWert1 == 0)
            {
                if ((nWert2 & 0x20) == 0)
                {
		            nWert2 |= nWert1;
                }
                else
                {
                    nWert2 &=(~0x20);
                }
            }
            else
            {
		        nWert2 |= nWert1;
            }
            string s = String.Format("Wahl={0:X2}-SonderFlags={1:X2}x", nWert1, nWert2);
		    // After two reads the iterator is on item 2; moving back one rewrites item 1 with the
		    // merged flags.
		    dm.MoveIterator( -1 );
		    dm.AddString(nWert2, 2, 0);
		    CGlobals.g_intSonderFlags_200 = nWert2;
			return ( CSimpleActionResult ) true;
		}

		/// <summary>
		/// Splits a bit word from item 0 into single 0/1 values for items 1 to 3 and 5 to 7,
		/// leaving item 4 untouched.
		/// </summary>
		public static CSimpleActionResult PostEditBEArray_200(	IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            // Position to bit mapping; only indexes 9, 10 and 16 are used, giving bits 8, 9 and
            // 14.
            int[] TransFlagBitOrder = { 0, 1, 2, 3, 4, 5, 15, 6, 7, 8, 9, 10, 11, -1, 12, 13, 14 };
            CDataManager dm = new CDataManager( a_data );
		    dm.InitIterator();
		    int nWert = dm.ExtractInt();
		    string sa;
		    sa = String.Format( "{0:X2}", nWert );
		    // Example for 0x2100: items get bit 8 = 1, bit 14 = 0, bit 9 = 0, then after the
		    // skipped item bit 8 = 1, bit 12 = 0 and bit 13 = 1.
		    dm.AddString( ( ( ( nWert & ( 1 << TransFlagBitOrder[9] ) ) == 0 ) ? 0 : 1 ), 2, 0 );
		    dm.AddString( ( ( ( nWert & ( 1 << TransFlagBitOrder[16] ) ) == 0 ) ? 0 : 1 ), 2, 0 );
		    dm.AddString( ( ( ( nWert & ( 1 << TransFlagBitOrder[10] ) ) == 0 ) ? 0 : 1 ),2, 0);
		    dm.MoveIterator( 1 );
		    dm.AddString( ( ( ( nWert & ( 1 << TransFlagBitOrder[9] ) ) == 0 ) ? 0 : 1 ), 2, 0 );
		    dm.AddString( ( ( ( nWert & 0x1000 ) == 0 ) ? 0 : 1 ), 2, 0 );

            dm.AddString( ((nWert & 0x2000) == 0) ? 0 : 1, 2, 0 );
		    return ( CSimpleActionResult ) true;
        }

		/// <summary>
		/// Sonderfunktion bearbeiten	(1)
		/// </summary>
		public static CSimpleEditActionResult EditSchleichMengBegr(  	IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)
        {
                // Shows one or two choice dialogs for a special function and writes the result
                // back. The version comes from the database, not from the item read for it. Before
                // version 200 one dialog picks a value from two choice/text pairs; from 200 on,
                // picking 0 sets bit 0 of CGlobals.g_intSonderFlags2_200 and opens a second dialog
                // that sets or clears bit iLow of iUp, while a non-zero pick clears bit 0.
                const string format = "{0:X2}";
                CDataManager dm = new CDataManager( a_data );
		        dm.InitIterator();
		        string sCount = String.Format( "{0}", dm.GetCount() );
		        CComboEditDlg DlgBox = new CComboEditDlg();	//Dialogbox zur aktualisierung der Combobox
                String sOldValue = dm.ExtractString();
                String VersionNr = dm.ExtractString();
                VersionNr = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
                String sDeviceDescription = dm.ExtractString();
                int iLow = dm.ExtractInt();
                int iUp = dm.ExtractInt();
                int iStdValue = dm.ExtractInt();
                String HexStrg = String.Format(format, CGlobals.g_intSonderFlags2_200);
                CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();
                HexStrg = String.Format(format, CGlobals.g_intSonderFlags2_200);

		        int nLen = 0;
		        bool b_ChoiceValue = false;
		        string s_ChoiceValueChoice;

		        if ( Int32.Parse( VersionNr ) < 200 )
		        {
			        // Before version 200 four items are skipped, so the pairs start at item 11
			        // instead of item 7; nLen 4 dropping by 2 reads exactly two pairs.
			        dm.MoveIterator( 4 );
			        nLen = 4;
			        while ( nLen != 0 )
			        {
				        string sChoice = dm.ExtractString();
				        string sText = dm.ExtractString();
				        try
				        {
					        // If Add throws ArgumentException the pair is dropped and the loop
					        // goes on; a pair whose text equals the current value marks it as
					        // found.
					        DlgBox.m_dataMap.Add( sChoice, sText );
					        if ( String.Compare( sText, sOldValue ) == 0 )
					        {
						        b_ChoiceValue = true;
						        s_ChoiceValueChoice = sChoice;
					        }
				        }
				        catch ( ArgumentException )
				        {}
				        nLen -= 2;
			        }

			        if ( !b_ChoiceValue )
			        {
				        // When the current value matches no text it is parsed as an integer, so a
				        // non-numeric value throws FormatException here.
				        int mitOld = Int32.Parse( sOldValue );
                    }
			        DlgBox.m_strChoice = String.Format( "{0}", sOldValue );
			        DlgBox.m_strText = String.Format( "{0}", sDeviceDescription );
			        DlgBox.ShowDialog();
			        Nullable < bool > dlgResult;
			        dlgResult = DlgBox.DialogResult;
			        // The choice is taken only when DialogResult is true; closing or cancelling
			        // keeps the old value.
			        if ( dlgResult.GetValueOrDefault() == true && dlgResult.HasValue )
					{
						sOldValue = String.Format( "{0}", DlgBox.m_strChoice );
					}
				}
                else
                {
                    nLen = 4;
			        while ( nLen != 0 )
			        {
				        string sChoice = dm.ExtractString();
				        string sText = dm.ExtractString();
				        try
				        {
					        DlgBox.m_dataMap.Add( sChoice, sText );
					        if ( String.Compare( sText, sOldValue ) == 0 )
					        {
						        b_ChoiceValue = true;
					        }
				        }
                        catch (ArgumentException exc)
                        {
                            System.Windows.MessageBox.Show(exc.Message + ": " + exc.StackTrace);
                        }
				        nLen -= 2;
			        }
                    DlgBox.m_strChoice = String.Format( "{0}", sOldValue );
			        DlgBox.m_strText = String.Format( "{0}", sDeviceDescription );
			        DlgBox.ShowDialog();
			        Nullable < bool > dlgResult;
			        dlgResult = DlgBox.DialogResult;
			        if ( dlgResult.GetValueOrDefault() == true && dlgResult.HasValue )
			        {
				        sOldValue = String.Format( "{0}", DlgBox.m_strChoice );
					    // A non-zero choice clears bit 0 of the global special flags; zero sets it
					    // and leads to the second dialog.
					    if ( Int32.Parse( sOldValue ) != 0 )
					    {
                            CGlobals.g_intSonderFlags2_200 =  CGlobals.g_intSonderFlags2_200 & ~0x1;
					    }
					    else
					    {
                            CGlobals.g_intSonderFlags2_200 = CGlobals.g_intSonderFlags2_200 | 0x1;
                            String sDec = "{0}";
                            // sDec is the current state of bit iLow in iUp. Example: iLow 3 and
                            // iUp 0x0008 give "1".
                            if ( ( iUp & ( 1 << iLow ) ) == 0 )
                            {
                                sDec = String.Format( sDec, 0 );
                            }
                            else
                            {
                                sDec = String.Format( sDec, 1 );
                            }
					        string sResultCaption = String.Format( "{0}  {1:X4}", sDec, iUp ); //Wert zurück ins Hex-Format
					        nLen = 4;
					        b_ChoiceValue = false;
					        // A new dialog keeps the second list apart from the first; its two
					        // pairs are read from items 11 to 14, after the first pairs.
					        DlgBox = new CComboEditDlg();
					        DlgBox.m_dataMap.Clear();
					        while ( nLen != 0 )
					        {
						        string sChoice = dm.ExtractString();
						        string sText = dm.ExtractString();
						        try
						        {
							        DlgBox.m_dataMap.Add( sChoice, sText );
							        if ( String.Compare( sText, sDec ) == 0 )
							        {
								        b_ChoiceValue = true;
							        }
						        }
						        catch ( ArgumentException exc )
						        {
							        System.Windows.MessageBox.Show(exc.Message + ": " + exc.StackTrace);
						        }
						        nLen -= 2;
					        }
					        DlgBox.m_strChoice = String.Format( "{0}", sDec );
					        DlgBox.m_strText = String.Format( "{0}", sDeviceDescription );
					        DlgBox.ShowDialog();
					        dlgResult = DlgBox.DialogResult;
					        if ( dlgResult == true )
					        {
						        sDec = String.Format( "{0}", DlgBox.m_strChoice );
						        String sInfo = String.Format( "user choice={0}", sDec );
						        // Choice 0 clears bit iLow of iUp and anything else sets it; with
						        // iLow 3, 0x0008 becomes 0x0000. The new iUp goes back into item
						        // 4.
						        int nWert = Int32.Parse( sDec );
						        if ( nWert == 0 )
                                    iUp = ( iUp & ~( 1 << iLow ) );
						        else
                                    iUp = ( iUp | ( 1 << iLow ) );
						        dm.InitIterator();
						        dm.MoveIterator( 4 );
						        dm.AddString( iUp, 2, 0 );
					        }
				        }
			        }
		        }
                // The chosen value goes into item 0, and the flags, after a move of 5 from item 1,
                // into item 6.
                dm.InitIterator();
                dm.AddString( sOldValue, 2, 0 );
                dm.MoveIterator( 5 );
                dm.AddString(CGlobals.g_intSonderFlags2_200, 2, 0);

                HexStrg = String.Format(format, CGlobals.g_intSonderFlags2_200);

                return ( CSimpleEditActionResult ) true;
        }

        /// <summary>
        /// Mit dieser Funktion wird Anzeigedaten in Speicherdaten umgewandelt
        /// (ComboBox-display -> raw data)
        /// </summary>
        public static TConvertInResult ConvertSchleichMengBegrToProcessed(IList<ITreeItem> a_data,
                                                                            IApplicationInfo a_applicationInfo)
        {
            // Finds the pair whose second string equals the item value and returns the pair's
            // first string; without a match the value is returned unchanged. Example with pairs
            // ("0","A") and ("1","B"): "B" gives "1". ConvertSchleichMengBegrToRaw does the
            // reverse.
            CDataManager dm = new CDataManager( a_data );

            dm.InitIterator();
            String lSourceValue = dm.ExtractString();

            //aktuelle Versionsnummer extrahieren
            String strSoftwareVersion = dm.ExtractString();
            strSoftwareVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();

            //im Augenblick nur Debugging ausgabe
            String strDebug = String.Format( "Value To Convert({0}", lSourceValue );

            // Anzahl der Daten
            int iDataCount = dm.GetCount();

            // After the value and version strings the iterator is at item 2; this move puts the
            // first pair at item 3, or at item 7 for versions before 200.
            dm.MoveIterator(1);

            if (int.Parse(strSoftwareVersion) < 200)
            {
				dm.MoveIterator(4);

                // Both branches check exactly two pairs: iDataCount 4 drops by 2 per pair,
                // replacing the item count read above.
                iDataCount = 4;
            }
            else
            {
                iDataCount = 4;

            }

			String sTemp3 = "";
			String sTemp4 = "";
            String sTemp;
            bool bFound = false;

            while (iDataCount != 0)
            {
                sTemp3 = dm.ExtractString();

                sTemp4 = dm.ExtractString();

                sTemp = sTemp4;
                if (sTemp.CompareTo(lSourceValue) == 0)
                {
                    bFound = true;
                    break;
                }

                iDataCount -= 2;
            }

            if (bFound)
            {
                strDebug = String.Format("Value({0})   {1} --> {2}", lSourceValue, sTemp3, sTemp4);
                lSourceValue = sTemp3;
            }

			return ( new TConvertInResult() { iconIndex = ( -1 ), Value = lSourceValue } );
        }

        /// <summary>
        /// Mit dieser Funktion wird ein Wert aus einer Komboboxauswahl gewandelt auf den eingestellten 
        /// Gerätewert (DisplayWert -> Device Wert)
        /// </summary>
        public static string ConvertSchleichMengBegrToRaw(  IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo)
        {
            // Reverse of ConvertSchleichMengBegrToProcessed: the pair whose first string matches
            // gives its second string, so with pairs ("0","A") and ("1","B") the value "1" gives
            // "B". The same item offsets and two-pair limit apply.
            CDataManager dm = new CDataManager( a_data );
            dm.InitIterator();
            String lSourceValue = dm.ExtractString();

            //aktuelle Versionsnummer extrahieren
            String strSoftwareVersion = dm.ExtractString();
            strSoftwareVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr.ToString();
            
            //im Augenblick nur Debugging ausgabe
            String strDebug = String.Format( "Value To Convert({0}", lSourceValue );

            // Anzahl der Daten
            int iDataCount = dm.GetCount();

            dm.MoveIterator(1);

            if (int.Parse(strSoftwareVersion) < 200)
            {
                dm.MoveIterator(4);
                iDataCount = 4;
            }
            else
            {
                iDataCount = 4;
            }

            String sTemp3 = "";
            String sTemp4 = "";
			String sTemp;
            bool bFound = false;

            while (iDataCount != 0)
            {
                sTemp3 = dm.ExtractString();

                sTemp4 = dm.ExtractString();

                sTemp = sTemp3;
                if (sTemp.CompareTo(lSourceValue) == 0)
                {
                    bFound = true;
                    break;
                }

                iDataCount -= 2;
            }

            strDebug = String.Format(" Reverse Value({0})  {1} --> {2}", lSourceValue, sTemp3, sTemp4);
            if (bFound)
            {
                lSourceValue = sTemp4;
            }

            return lSourceValue;
        }

        /// <summary>
        /// Derives bit 0x2 of the special flags from a combo value: the bit ends up set when the
        /// combo value is 0 and cleared otherwise. Example: combo 1 with flags 0x06 gives 0x04;
        /// combo 0 with 0x04 gives 0x06. The result is stored globally and written after the common
        /// data.
        /// </summary>
        public static CSimpleActionResult PostEditWahlBA_200(  	IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager ( a_data );
            CObject5579_210 obj = new CObject5579_210();
            obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;
            obj.ExtractCommonData( ref dm );
            
            //Einlesen der Combobox
            int nWert1 = dm.ExtractInt();
            
            //Daten des Sonderflags einlesen
            int nWert2 = dm.ExtractInt();
            
            if ( nWert1 != 0 )
            {
                if ( ( nWert2 & 0x2 ) == 0 )
                {
                    nWert2 |= 0;
                }
                else
                {
                    nWert2 &= ( ~0x2 );
                }
            }
            else
            {
                nWert2 |= 0x2;
            }
            CGlobals.g_intSonderFlags_200 = nWert2;

            obj.setup_co_daten();
            
            obj.UpdateCommonData( ref dm );

            // From where UpdateCommonData leaves the iterator, one item is skipped before the
            // flags are written.
            dm.MoveIterator( 1 );
            dm.AddString( nWert2, 2, 0 );

            return ( CSimpleActionResult ) true;
        }

		/// <summary>
		/// Syncs one special-function bit with its display items. The version comes from the
		/// database, not from item 0. For version 200 and above a zero item 1 ends the handler at
		/// once, and otherwise the value is taken from bit nSonderFktByte of nWert2 itself, so the
		/// set-or-clear step below leaves nWert2 unchanged.
		/// </summary>
		public static CSimpleActionResult PostEditSchleichMengBegr(  IList<ITreeItem> a_data,
                                                                     IApplicationInfo a_applicationInfo,
                                                                     IList<IDelayedOperation> a_delayedOperation)
		{
            CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
            float f = (float)dm.ExtractFloat();
            f = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int nWert = dm.ExtractInt();
		    if ( nWert == 0 && f >= 200 )
                return (CSimpleActionResult)true;
		    // Item 2 is skipped; items 3 to 6 give the bit position, the flag word, an added value
		    // and the number of copies to write.
		    dm.MoveIterator( 1 );
		    int nSonderFktByte = dm.ExtractInt();
		    int nWert2 = dm.ExtractInt();
		    int nSonderFunktionAddValue = dm.ExtractInt();
		    int nBitOrder = dm.ExtractInt();
            if ( f >= 200 )
            {
                // In nWert2 & 1 << nSonderFktByte the shift binds first, so this tests the single
                // bit: nSonderFktByte 3 with nWert2 0x05 gives 0.
                nWert = ( ( ( nWert2 & 1 << nSonderFktByte ) == 0 ) ? 0 : 1 );
            }

            if ( nBitOrder != 0 )
            {
			    String str = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nWert);
            }
            // The 0/1 value is written nBitOrder times into the items from item 7 on.
            for ( int i = 0; i < nBitOrder; i++ )
            {
                dm.AddString( nWert, 2, 0 );
            }

            if ( nWert == 0 )
            {
                nWert2 = nWert2 & ~( 1 << nSonderFktByte );
            }
            else
            {
                nWert2 = nWert2 | ( 1 << nSonderFktByte );
            }
            // Then the bit state goes to item 2 and, after one skipped item, the flag word to item
            // 4.
            dm.InitIterator();

            dm.MoveIterator( 2 );
            dm.AddString( ( ( ( nWert2 & 1 << nSonderFktByte ) == 0 ) ? 0 : 1 ), 2, 0 );

		    dm.MoveIterator( 1 );
			dm.AddString( nWert2, 2, 0 );
		    dm.MoveIterator( 2);
            String strDbg1 = String.Format( "1 PostEditSchleichMengBegr {0:X4} -- value {1}", nWert2, nWert );

		    return ( CSimpleActionResult ) true;
		}

		/// <summary>
		/// Sonderfunktion bearbeiten	(1)
		/// </summary>
		public static CSimpleActionResult PostEditSpecialFunctions_200(  IList<ITreeItem> a_data,
                                                                         IApplicationInfo a_applicationInfo,
                                                                         IList<IDelayedOperation> a_delayedOperation )
		{
            // Writes the 0x20 bit of item 0 into item 2 and, for user levels 1 and 3, ORs 1 into
            // item 0. Example: level 3 with 0x24 gives item 0 = 0x25 and item 2 = 0x20; level 2
            // leaves item 0 at 0x24.
            CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
		    int nWert = dm.ExtractInt();

			int nWert2 = dm.ExtractInt();

		    int iUserLvl = a_applicationInfo.getDatabase().userLevel;

            int nDummyFlag = ( ( nWert & 0x20 ) != 0 ) ? 0x20 : 0;


		    int iDummyIsServiceUser = ( iUserLvl == 1 || iUserLvl == 3 ) ? 1 : 0;

		    CGlobals.g_intExtKurzAdap_200 = iDummyIsServiceUser;
            if ( CGlobals.g_intExtKurzAdap_200 != 0 )
		    {
			    nWert |= CGlobals.g_intExtKurzAdap_200;
		    }
		    dm.AddString( nDummyFlag, 2, 0 );
		    dm.InitIterator();
		    dm.AddString( nWert, 2, 0 );
		    return ( CSimpleActionResult ) true;
		}

		/// <summary>
		/// Sonderfunktion bearbeiten	(1)
		/// </summary>
		public static CSimpleActionResult PostWriteWMZ1TarUmSchaltung_200(  IList<ITreeItem> a_data,
                                                                            IApplicationInfo a_applicationInfo,
                                                                            IList<IDelayedOperation> a_delayedOperation )                                                              	                                                          
		{
			// Normalises a tariff switching value: 0x81 and 0x82 become 0x80, 0x01 and 0x02 become
			// 0x00, and the result is written back into item 0; any other value is stored globally
			// and left in the item.
			CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
            int nWert3 = dm.ExtractInt();
            CGlobals.g_intTarifUmSchaltung_200 = nWert3;

            if ( nWert3 == 0x81 || nWert3 == 0x82 )
			{
                CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                dm.MoveIterator( -1 );

                dm.AddString( CGlobals.g_intTarifUmSchaltung_200, 0, 1 );
			}
            else if ( nWert3 == 0x1 || nWert3 == 0x2 )
			{
                CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                dm.MoveIterator( -1 );

                dm.AddString( CGlobals.g_intTarifUmSchaltung_200, 0, 1 );
			}
			return ( CSimpleActionResult ) true;
		}


        public static CSimpleActionResult PostEditExFerienArray_200( IList<ITreeItem> a_data,
                                                                     IApplicationInfo a_applicationInfo,
                                                                     IList<IDelayedOperation> a_delayedOperation )
        {
			CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
			string strWochenAnz = dm.ExtractString();
            return ( CSimpleActionResult ) true;
        }


        /// <summary>
        /// Sonderfunktion bearbeiten	
        /// </summary>
        public static CSimpleActionResult PostEditSpecialFunctions2_200(IList<ITreeItem> a_data,
                                                                        IApplicationInfo a_applicationInfo,
                                                                        IList<IDelayedOperation> a_delayedOperation)	
		{
			// Stores item 0 as the second special-flag word used by EditSchleichMengBegr and
			// writes its bit 0 into item 1: 0x05 gives 1.
			CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
		    CGlobals.g_intSonderFlags2_200 = dm.ExtractInt();
			dm.AddString(CGlobals.g_intSonderFlags2_200 & 0x1, 2,0);

            return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Stores the start and stop times and calls EnableLock(true) when they differ and
        /// EnableLock(false) when they are equal.
        /// </summary>
        public static CSimpleActionResult PostEditLegioStartStop_200(IList<ITreeItem> a_data,
                                                                     IApplicationInfo a_applicationInfo,
                                                                     IList<IDelayedOperation> a_delayedOperation)
        {
			CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
            CGlobals.g_intStartZeit_200 = dm.ExtractInt();
		    CGlobals.g_intStopZeit_200 = dm.ExtractInt();
		    dm.EnableLock((CGlobals.g_intStartZeit_200 == CGlobals.g_intStopZeit_200) ? false : true);
		    return ( CSimpleActionResult ) true;
        }

		/// <summary>
		/// The selector in item 0 decides which global limit gets the value of item 1: non-zero
		/// sets the flow limit, zero the power limit. The cast drops the fraction toward zero, so
		/// 12.9 becomes 12.
		/// </summary>
		public static CSimpleActionResult PostEditGrenzWert_200(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
		{
            CDataManager dm = new CDataManager( a_data );
			dm.InitIterator();
			int nWert = dm.ExtractInt();
			double dGrenzWert = dm.ExtractFloat();
		    if ( nWert != 0 )
			    CGlobals.g_intDurchflussGrenzWertHk_200 = ( int ) dGrenzWert;
		    else
			    CGlobals.g_intLeistungGrenzWertHk_200 = ( int ) dGrenzWert;
		    return ( CSimpleActionResult ) true;
        }
        #endregion Utilities

        /// <summary>
        /// Read-side counterpart of PostEditSchleichMengBegr: the version comes from item 0 itself,
        /// the handler returns early when item 1 is non-zero at version 200 and above, and the
        /// added value is also written, into item 5.
        /// </summary>
        public static CSimpleActionResult PostReadSchleichMengBegr(IList<ITreeItem> a_data,
                                                                   IApplicationInfo a_applicationInfo,
                                                                   IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager( a_data );
            dm.InitIterator();
            float f = (float)dm.ExtractFloat();
            int nWert = dm.ExtractInt();
            if ( nWert != 0 && f >= 200 )
                return (CSimpleActionResult)true;
            dm.MoveIterator( 1 );
            int nSonderFktByte = dm.ExtractInt();
            int nWert2 = dm.ExtractInt();
            int nSonderFunktionAddValue = dm.ExtractInt();
            int nBitOrder = dm.ExtractInt();

            if ( f >= 200 )
            {
                // Item 1 was zero to get here, so at version 200 and above the value is replaced
                // by the flag bit; with bit 3 set in 0x0C it becomes 1.
                nWert = ( ( ( nWert2 & 1 << nSonderFktByte ) == 0 ) ? 0 : 1 );
            }

            if ( nBitOrder != 0 )
            {
                String str = String.Format("PostEditSchleichMengBegr {0} value {1}", a_data.Count, nWert);
            }
            for ( int i = 0; i < nBitOrder; i++ )
            {
                dm.AddString( nWert, 2, 0 );
            }

            if ( nWert == 0 )
            {
                nWert2 = nWert2 & ~( 1 << nSonderFktByte );
            }
            else
            {
                nWert2 = nWert2 | ( 1 << nSonderFktByte );
            }
            dm.InitIterator();

            dm.MoveIterator( 2 );
			dm.AddString( ( ( ( nWert2 & 1 << nSonderFktByte ) == 0 ) ? 0 : 1 ), 2, 0 );

            dm.MoveIterator( 1 );
			dm.AddString( nWert2, 2, 0 );
			// After the flag word in item 4 the iterator is at item 5, which receives the added
			// value.
			dm.AddString( nSonderFunktionAddValue, 2, 0 );
            String strDbg1 = String.Format( "1 PostEditSchleichMengBegr {0:X4} -- value {1}", nWert2, nWert );

			return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Masks the combo item to its low four bits, writes it back with flag 0x4004, and unlocks
        /// only for read mode 2, combo value 1 and CO6 F10 set. Example: 0x23 becomes 3 and the
        /// item stays locked. An exception shows a message and returns false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ReadingMode_210(IList<ITreeItem> a_data,
                                                                IApplicationInfo a_applicationInfo,
                                                                IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dm = new CDataManager(a_data);
                CObject5579_210 obj = new CObject5579_210();
                obj.ExtractCommonData(ref dm);
                obj.setup_co_daten();
                obj.UpdateCommonData(ref dm);

                int iAusleseModus = dm.ExtractInt();
                int iComboContent = dm.ExtractInt();

                iComboContent = iComboContent & 0x0F;

                // After two reads the move of -1 returns to the combo item so the masked value
                // replaces it.
                dm.MoveIterator(-1);
                dm.AddString(iComboContent, 0, 0x4004);

                if ((iAusleseModus == 2) && (iComboContent == 1) && (obj.GetInfo(CGlobals.CO6, CGlobals.F10)))
                {
                    dm.EnableLock(false);
                }
                else
                {
                    dm.EnableLock(true);
                }

    		    return ( CSimpleActionResult ) true;
            }
            catch ( Exception e )
            {
                String str = "PostEditWMZ1ReadingMode_190: ";
                str += e.Message;
                MessageBox.Show( str );
                return ( CSimpleActionResult ) false;
            }
        }

        /// <summary>
        /// With the flag item non-zero, the flag and value bytes are ORed and written over the
        /// value item: 0x80 and 0x01 give 0x81. Otherwise the value is normalised as in
        /// PostWriteWMZ1TarUmSchaltung_200. Both values are cut to their low byte before the OR.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1TarUmSchaltung_200(IList<ITreeItem> a_data,
                                                                         IApplicationInfo a_applicationInfo,
                                                                         IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dm = new CDataManager( a_data );

                dm.InitIterator();

                bool bFlag = ( dm.ExtractInt() != 0 );

                int nFlag = dm.ExtractInt();

                int nWert = dm.ExtractInt();

                CGlobals.g_intTarifUmSchaltung_200 = nWert;

                if ( bFlag )
                {
                    nWert = (byte)nFlag | (byte)CGlobals.g_intTarifUmSchaltung_200;

                    dm.MoveIterator( -1 );

                    dm.AddString( nWert, 2, 0 );
                }
                else
                {
                    if ( CGlobals.g_intTarifUmSchaltung_200 == 0x81 || CGlobals.g_intTarifUmSchaltung_200 == 0x82 )
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0x80;
                        dm.MoveIterator( -1 );

                        dm.AddString( CGlobals.g_intTarifUmSchaltung_200, 0, 1 );
                    }
                    else if ( CGlobals.g_intTarifUmSchaltung_200 == 0x1 || CGlobals.g_intTarifUmSchaltung_200 == 0x2 )
                    {
                        CGlobals.g_intTarifUmSchaltung_200 = 0x00;
                        dm.MoveIterator( -1 );

                        dm.AddString( CGlobals.g_intTarifUmSchaltung_200, 0, 1 );
                    }
                }

                return ( CSimpleActionResult ) true;
            }
            catch (Exception e)
            {
                String str = "PostEditWMZ1TarUmSchaltung_190: " + e.Message;
                MessageBox.Show( str );
                return ( CSimpleActionResult ) false;
            }

        }

		/// <summary>
		/// Copies the eight flow and power values to the blocks selected by the split flags (CO5
		/// bits 10, 11, 13 and CO6 bit 11) and stores two of them as global limits. The copy runs
		/// in online mode or when the calculation item is zero.
		/// </summary>
		public static CSimpleActionResult PostEditFlowRate_200(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
		{
            bool bTeilenFlag1_8_FB = false;
            bool bTeilenFlag1_8_RK = false;
            bool bTeilenFlag5_6_FB = false;
            bool bTeilenFlag5_6_RK = false;

            int iIndex;
            double[] dRegler18 = new double[8];

			CDataManager dm = new CDataManager( a_data );
            CObject5579_210 obj = new CObject5579_210();
            obj.m_iUserLevel = obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

			obj.ExtractCommonData( ref dm );                                   
            obj.setup_co_daten();

            bTeilenFlag1_8_FB = obj.GetInfo( CGlobals.CO5, 10 );
            bTeilenFlag1_8_RK = obj.GetInfo( CGlobals.CO5, 11 );
            bTeilenFlag5_6_FB = obj.GetInfo( CGlobals.CO5, 13 );
            bTeilenFlag5_6_RK = obj.GetInfo( CGlobals.CO6, 11 );
            bool bTeilenFlag1_6_GG = obj.GetInfo(CGlobals.CO6, 12);

            bool bWMZ1_0er_Parameter = dm.ExtractInt() != 0;

            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            // The first item only advances the iterator; online mode replaces its value.
            bWMZ1_0er_Parameter = aIApplicationRemoteControl.isOnlineMode;

            bool bCalcFlag = dm.ExtractInt() != 0;

            // Either online mode or a zero calculation item enables the copy.
            bWMZ1_0er_Parameter = bWMZ1_0er_Parameter || !bCalcFlag;

            if ( bWMZ1_0er_Parameter )
            {
                // Positions are relative to the item after the calculation item, called P here:
                // values come from P+20 to P+27, slots 1 and 5 become the power and flow limits,
                // and the move of -28 returns to P.
                dm.MoveIterator( 10 + 10 );
                for ( iIndex = 0; iIndex < 8; iIndex++ )
                {
                    dRegler18[iIndex] = (float)dm.ExtractFloat();
                }
                CGlobals.g_intLeistungGrenzWertHk_200 = ( int ) dRegler18[1];
                CGlobals.g_intDurchflussGrenzWertHk_200 = ( int ) dRegler18[5];

                dm.MoveIterator( -10 - 10 - 8 );
                
                // Slots 0 to 3 go to P to P+3; slots 4 to 7 go to P+4 to P+7, and inside that case
                // slots 0 to 3 also to P+8 to P+11; otherwise the other flag sends slots 4 to 7 to
                // P+12 to P+15.
                if ( bTeilenFlag1_8_FB )
                {
                	for ( iIndex = 0; iIndex < 4; iIndex++ )
                	    dm.AddString( dRegler18[iIndex], 2, 0 );

               	    dm.MoveIterator(  - 4 );
                }

                if ( bTeilenFlag1_8_RK )
                {
                    dm.MoveIterator( 4 );
                    for ( iIndex = 0; iIndex < 4; iIndex++ )
                    	   dm.AddString( dRegler18[ iIndex + 4 ], 2, 0 );

                    dm.MoveIterator( -4 - 4 );

                    if ( bTeilenFlag5_6_FB )
                    {
                        dm.MoveIterator( 4 + 4 );
                        for ( iIndex = 0; iIndex < 4; iIndex++ )
                            dm.AddString( dRegler18[iIndex], 2, 0 );

                        dm.MoveIterator( -4 - 8 );
                    }
                }
                else if ( bTeilenFlag5_6_RK )
                {
                    dm.MoveIterator( 12 );
                    for ( iIndex = 0; iIndex < 4; iIndex++ )
                        dm.AddString( dRegler18[iIndex + 4], 2, 0 );

                    dm.MoveIterator( -4 - 12 );
                }
            }
			return ( CSimpleActionResult ) true;
		}                                                               //PostEditFlowRate_200


        /// <summary>
        /// Keeps read mode and model code consistent: a read mode outside 2 to 5 is replaced by the
        /// combo value, which is also written to item 142. The lock is released only for mode 2,
        /// item 145 equal to 1, and CO6 F10 set. Exceptions show a message and return false.
        /// </summary>
        public static CSimpleActionResult PostEditWMZ1ModelCode_210(IList<ITreeItem> a_data,
                                                                     IApplicationInfo a_applicationInfo,
                                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            try
            {
                CDataManager dm = new CDataManager(a_data);
                CObject5579_210 obj = new CObject5579_210();
                obj.ExtractCommonData(ref dm);
                obj.setup_co_daten();
                obj.UpdateCommonData(ref dm);

                int iAusleseModus = dm.ExtractInt();
                int iComboContent = dm.ExtractInt();

                if ((iAusleseModus < 2) || (iAusleseModus > 5))
                {
                    dm.InitIterator();
                    dm.MoveIterator(142);
                    dm.AddString(iComboContent, 2, 1);
                    iAusleseModus = iComboContent;
                }

                dm.InitIterator();
                // 142 + 1 + 2 puts the iterator on item 145, the value tested below.
                dm.MoveIterator(142 + 1);
                dm.MoveIterator(2);
                int iComboContent3 = dm.ExtractInt();

                if ((iAusleseModus == 2) && (iComboContent3 == 1) && (obj.GetInfo(CGlobals.CO6, CGlobals.F10)))
                {
                    dm.EnableLock(false);
                }
                else
                {
                    dm.EnableLock(true);
                }

                return (CSimpleActionResult)true;
            }
            catch (Exception e)
            {
                String str = "PostEditWMZ1ModelCode_190: ";
                str += e.Message;
                MessageBox.Show(str);
                return (CSimpleActionResult)false;
            }
        }

        /// <summary>
        /// Copies nine values between two blocks in one direction or the other, chosen by the first
        /// item; the mixer flag decides how far apart the blocks are. Position P is where the
        /// iterator stands after that first item.
        /// </summary>
        public static CSimpleActionResult PostEditM2Param_210(IList<ITreeItem> a_data,
                                                              IApplicationInfo a_applicationInfo,
                                                              IList<IDelayedOperation> a_delayedOperation)
        {
            bool bTeilenFlag1_8_FB = false;
            bool bTeilenFlag1_8_RK = false;

            bool bCalcFlag = false;
            int iIndex;
            float[] dRegler18 = new float[9];
			int nParamIndex;

            CDataManager dm = new CDataManager(a_data);
			CObject5579_210 obj = new CObject5579_210();
			obj.m_iUserLevel = a_applicationInfo.getDatabase().userLevel;

			obj.ExtractCommonData(ref dm);
			obj.setup_co_daten();

            bTeilenFlag1_8_FB = obj.GetInfo ( CGlobals.CO9, CGlobals.F08 );

            bTeilenFlag1_8_RK = obj.WWmitMischer();

            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bCalcFlag = aIApplicationRemoteControl.isOnlineMode;

            bool bWMZ1M2_0er_Parameter = dm.ExtractInt() != 0;

            // Non-zero: values are read at P+18 to P+26 with mixer or P+9 to P+17 without and
            // written rounded to P to P+8, since the move back of offset + 9 returns to P.
            if ( bWMZ1M2_0er_Parameter )
            {
               	if ( bTeilenFlag1_8_RK )
				{
					dm.MoveIterator( ( 6 + 12 ) );
					nParamIndex = 18;
				}
				else
				{
					dm.MoveIterator( ( 6 + 3 ) );
					nParamIndex = 9;
				}
				for ( iIndex = 0; iIndex < 9; iIndex++ )
				{
					dRegler18[iIndex] = (float)dm.ExtractFloat();
				}

				dm.MoveIterator( -nParamIndex - 9 );

				for ( iIndex = 0; iIndex < 9; iIndex++ )
				{
					//Runden erfolgt in AddString
					dm.AddString( (double) dRegler18[iIndex], 2, 0 );
				}
            }
            else
            {
				// Zero: the nine values at P to P+8 are copied to P+18 to P+26 with mixer or P+9
				// to P+17 without, the reverse of the branch above.
				for ( iIndex = 0; iIndex < 9; iIndex++ )
				{
					dRegler18[iIndex] = (float)dm.ExtractFloat();
				}

				if ( bTeilenFlag1_8_RK )
				{
					dm.MoveIterator( ( 9 ) );
				}
				else
				{
					dm.MoveIterator( ( 0 ) );
				}

				for ( iIndex = 0; iIndex < 9; iIndex++ )
				{
					//Runden erfolgt in AddString
					dm.AddString( (double) dRegler18[iIndex], 2, 0 );
				}
            }
            return ( CSimpleActionResult ) true;
        }

        public static CSimpleActionResult PostEditAnaBin_200(IList<ITreeItem> a_data,
                                                             IApplicationInfo a_applicationInfo,
                                                             IList<IDelayedOperation> a_delayedOperation)
		{
            return ( CSimpleActionResult ) true;
		}

        /// <summary>
        /// Offers only the priority combinations the current image allows. RENVOTIX_230 returns a
        /// bit mask in iFlags, and each value from 1 to iFlags whose bits all lie inside the mask
        /// is added, label first. Example: iFlags 5 offers 1, 4 and 5, shown as "RK1", "RK3" and
        /// "RK1 + RK3". A combination above 15 has no label and the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public static CSimpleEditActionResult EditVorrang(IList<ITreeItem> a_data,
                                                          IApplicationInfo a_applicationInfo,
                                                          IList<IDelayedOperation> a_delayedOperation)
        {
            Dictionary<string, string> mapCmbVorrang = new Dictionary<string, string> {
            { "1", "RK1" },
            { "2", "RK2" },
            { "3", "RK1 + RK2" },
            { "4", "RK3" },
            { "5", "RK1 + RK3" },
            { "6", "RK2 + RK3" },
            { "7", "RK1 + RK2 + RK3" },
            { "8", "TWW" },
            { "9", "RK1 + TWW" },
            { "10", "RK2 + TWW" },
            { "11", "RK1 + RK2 + TWW" },
            { "12", "RK3 + TWW" },
            { "13", "RK1 + RK3 + TWW" },
            { "14", "RK2 + RK3 + TWW" },
            { "15", "RK1 + RK2 + RK3 + TWW" } };

            CDataManager dm = new CDataManager(a_data);
            dm.InitIterator();
            String lSourceValue = dm.ExtractString();

            int iFlags = 0;
            Reglerabbild rdReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXRangeVorrangRegelkreisBestimmen(ref rdReglerabbild, ref iFlags);

            CComboEditDlg DlgBox = new CComboEditDlg();
            for ( int iTemp = 0; iTemp <= iFlags; iTemp++ ) 
            {
                // (iTemp & iFlags) > 0 excludes 0, and (iTemp & ~iFlags) == 0 rejects any bit
                // outside the mask.
                if ( ( ( iTemp & iFlags ) > 0 ) && ( (iTemp & ~iFlags ) == 0 ) )
                {
				    DlgBox.m_dataMap.Add( mapCmbVorrang[iTemp.ToString()], iTemp.ToString() );
                }
            }
		    DlgBox.m_strChoice = String.Format("{0}", lSourceValue);
		    DlgBox.m_strText   = String.Format("{0}", a_data[0].name);
		    DlgBox.ShowDialog();
		    Nullable < bool > dlgResult;
		    dlgResult = DlgBox.DialogResult;
		    if ( dlgResult.GetValueOrDefault() == true && dlgResult.HasValue )
		    {
			    lSourceValue = String.Format( "{0}", DlgBox.m_strChoice );
		    }
            // The move back puts the iterator on item 0, which gets the chosen value.
            dm.MoveIterator(-1);

            dm.AddString(lSourceValue, 2, 0);

            return (CSimpleEditActionResult)true;
        }

        /// <summary>
        /// Mit dieser Funktion wird Anzeigedaten in Speicherdaten umgewandelt
        /// </summary>
        public static TConvertInResult ConvertVorrangToProcessed(IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo)
        {
            // Turns a raw priority value into its label: pairs of label and raw value follow the
            // first two items, and the label of the first pair whose raw value matches is
            // returned. Without a match the text "Rk1" is shown. Example with 6 items: GetCount
            // minus 2 is 4, so up to two pairs are checked.
            CDataManager dm = new CDataManager( a_data );
            TConvertInResult converterData;
            converterData = new TConvertInResult();
            converterData.iconIndex = a_data[1].iconIndex;
            try
            {
                dm.InitIterator();
                String lSourceValue = dm.ExtractString();
                String sSecondValue = dm.ExtractString();

                String search = lSourceValue + ", " + sSecondValue;

                int err = dm.GetCount();
                search = search + err.ToString() + ", ";
                err -= 2;

                String strConvValue = string.Empty;
                String sValue, sRawValue;
                String sTemp = strConvValue;
                sRawValue = strConvValue;
                sValue = strConvValue;
                bool bFound = false;

                while ( err >= 2 )
                {
                    sValue = dm.ExtractString();
                    sRawValue = dm.ExtractString();

                    search = search + "(" + sValue + ", " + sRawValue + "), ";

                    sTemp = sRawValue;
                    if ( String.Compare( sTemp, lSourceValue ) == 0 )
                    {
                        bFound = true;
                        break;
                    }
                    err -= 2;
                }

                if ( bFound )
                {
                    converterData.Value = sValue;
                }
                else
                {
                    //Im Zweifelsfall mit RK1 anzeigen.
                    converterData.Value = String.Format( "{0}", "Rk1" );
                }
            }
            catch ( Exception e )
            {
                // Any exception is shown and the result returns with only the icon index set.
                MessageBox.Show(e.Message + " " + e.StackTrace);
            }
            return converterData;
        }

        /// <summary>
        /// Mit dieser Funktion wird ein Wert aus einer Komboboxauswahl gewandelt auf den eingestellten 
        /// Gerätewert (DisplayWert -> Device Wert)
        /// </summary>
        public static string ConvertVorrangToRaw(IList<ITreeItem> a_data,
                                                 IApplicationInfo a_applicationInfo)
        {
            // Reverse lookup: the first pair whose label matches returns its raw value, otherwise
            // the input is returned. The loop stops at zero only when GetCount minus 1 is even, so
            // the list must be one value item followed by whole pairs: 7 items give 3 pairs.
            CDataManager dm = new CDataManager( a_data );
            dm.InitIterator();
            String lSourceValue = dm.ExtractString( );

            int err = dm.GetCount();
            err--;

            String strConvValue = string.Empty;
            String sValue,sRawValue;
            String sTemp = strConvValue;
            sRawValue = strConvValue;
            sValue = strConvValue;
            bool bFound = false;

            while ( err != 0 )
            {
                sValue = dm.ExtractString();
                sRawValue = dm.ExtractString();
                sTemp = sValue;
                if ( String.Compare(sTemp, lSourceValue) == 0 )
                {
                    bFound = true;
                    break;
                }
                err -= 2;
            }
            if ( bFound )
            {
                lSourceValue = sRawValue;
            }

            return lSourceValue;
		}

        /// <summary>
        /// Copies the integer in item 0 into item 1.
        /// </summary>
        public static CSimpleActionResult PostEditVorrang(  IList<ITreeItem> a_data,
                                                    IApplicationInfo a_applicationInfo,
                                                    IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager ( a_data );

            dm.InitIterator();
            int nWert = dm.ExtractInt();

            dm.AddString(nWert, 2, 0);

    		return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Finds the changed item after STARTREGLERABBILD. It then counts the FBPARAMETERANFANG
        /// markers back to the directory entry, which names the segment number, and applies the
        /// function-block change through RENVOTIX.
        /// </summary>
        public static CSimpleActionResult FB_Aendern(   IList<ITreeItem> a_data,
                                                        IApplicationInfo a_applicationInfo,
                                                        IList<IDelayedOperation> a_delayedOperation)
        {
	        int nSegNr = 0;
	        int iFBCounter = 0;
	        int iFBAnlCounter = 0;
	        int iPos;
	        int iRelPos;

            // The changed item comes first; removing it changes the caller's list, and the search
            // below finds the same parameter by id in the remaining items.
            ITreeItem LifeLine = a_data[0];
            a_data.RemoveAt(0);

            IBaseParameter parLifeItem = (IBaseParameter)LifeLine;

            // Searches forward for STARTREGLERABBILD; iFBAnlCounter ends one past it, and without
            // that item the index runs past the end and throws ArgumentOutOfRangeException.
            while ( true )
            {
                if ( String.Compare( a_data[iFBAnlCounter++].name, "STARTREGLERABBILD" ) == 0 )
                    break;
            }

            iPos = iFBAnlCounter;
            // Directory table items are skipped by type name; other items that are not
            // IBaseParameter throw InvalidCastException, which is caught so the search continues.
            for ( iRelPos = iPos; iRelPos < a_data.Count; iRelPos++ )
            {
                if ( a_data[iRelPos].GetType().ToString().ToUpper().Contains( "DIRECTORYTABLE" ) )
                    continue;

                try
                {
                    if ( parLifeItem.id == ((IBaseParameter)a_data[iRelPos]).id )
                        break;
                }
                catch (Exception )
                {
                }
            }

            //wenn nicht gefunden, return
            if ( iRelPos == a_data.Count )
                return ( CSimpleActionResult ) true;

            iPos = iRelPos;
            // Walks back from the changed item to the nearest directory table item, counting
            // FBPARAMETERANFANG markers on the way. Example: directory at 40, item 41 named "3",
            // markers at 42 and 50, changed item at 53: iFBCounter 2 and segment 3.
            while ( true )
            {
                iRelPos--;

                if ( a_data[iRelPos].GetType().ToString().ToUpper().Contains( "DIRECTORYTABLE" ) )
                    break;

                if ( String.Compare( a_data[iRelPos].name, "FBPARAMETERANFANG" ) == 0 )
                    iFBCounter++;
            }

            // The item right after the directory entry names the segment; Convert.ToInt32 throws
            // if that name is not numeric.
            nSegNr = Convert.ToInt32( a_data[iRelPos + 1].name );


			Reglerabbild rdReglerabbild = new Reglerabbild(1);
			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.QCAFBAendern(ref rdReglerabbild, nSegNr, iFBCounter);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);

			// The next UpdateAfterUpload_200 pass skips its recalculation once, since the import
			// above has already set the items.
			m_bVerriegelungenBerechnen = false;

			return ( CSimpleActionResult ) true;
		}


        /// <summary>
        /// Rebuilds the image for a plant change: a cold-start image is filled from the items,
        /// RENVOTIX_230 applies the change, and the result is imported; the next recalculation is
        /// skipped once.
        /// </summary>
        public static CSimpleActionResult Anlage_Aendern(	IList<ITreeItem> a_data,
                                                            IApplicationInfo a_applicationInfo,
                                                            IList<IDelayedOperation> a_delayedOperation )
		{
			Reglerabbild rdReglerabbild = new Reglerabbild(1);
			RENVOTIX_230.RENVOTIXReglerKaltstart(ref rdReglerabbild);

			RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
			RENVOTIX_230.RENVOTIXAnlageAendern(ref rdReglerabbild);
			RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);

			m_bVerriegelungenBerechnen = false;

			return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Applies one function-block parameter edit through RENVOTIX. The changed item is moved to
        /// the end of the list, the search by id then finds its position in the tree, or the moved
        /// item itself at the end, and the block index, parameter index and segment are counted
        /// from the FBPARAMETERANFANG markers.
        /// </summary>
        public static CSimpleActionResult FB_Parameter_Aendern(  IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo,
                                                                 IList<IDelayedOperation> a_delayedOperation )
        {
            int nSegNr = 0;
            int iFBCounter = 0;
            int iFBAnlCounter = 0;
            int iPos;
            int iRelPos;

            ITreeItem LifeLine = a_data[0];                             //LifeLine  corresponds to the item in focus, which was changed
            a_data.RemoveAt(0);                                         //remove Lifeline from pEditObjects
            a_data.Add( LifeLine );                                     //put LifeLine at lastindex pEditObject

            IBaseParameter parLifeItem = (IBaseParameter)LifeLine;
            // Try to find out which module has been modified.
            System.Collections.Generic.IList< IBaseTreeNode  > lParameterTreeNodes = a_data[0].database.currentTreeTable.getParameterTreeNodes(parLifeItem);
            // A parameter with exactly one tree node whose full name contains the hidden version
            // marker is ignored and the handler returns true.
            if(lParameterTreeNodes.Count == 1 && (lParameterTreeNodes[0] as TrovisView4Logic.CTV4ParameterTreeNode).fullName.Contains("HiddenDirectoryVersionIssue_IXRIRIO."))
            {
                return ( CSimpleActionResult ) true;
            }
            while ( true )
            {
                if ( String.Compare( a_data[iFBAnlCounter++].name, "STARTREGLERABBILD" ) == 0 )
                    break;
            }

			for ( iPos = iFBAnlCounter; iPos < a_data.Count; iPos++ )
			{
				if ( a_data[iPos].GetType().ToString().ToUpper().Contains( "DIRECTORYTABLE" ) )
                    continue;

				try
				{
					if ( parLifeItem.id == ((IBaseParameter)a_data[iPos]).id )
						break;
				}
                catch (Exception )
                {
                }

			}

			iRelPos = iPos;

			// Walks back to the item just after the nearest FBPARAMETERANFANG marker;
			// iParameterIndex is the distance from there. Example: marker at 60 and changed item
			// at 63 give iPos 61 and index 2.
			while(true)
			{
				if(String.Compare(a_data[iPos - 1].name, "FBPARAMETERANFANG") == 0)
				    break;

				iPos--;
			}

			int iParameterIndex = iRelPos - iPos;

			// Two decrements plus the one at the top of the loop start the count two items before
			// the block's own marker, so only earlier markers are counted. With markers at 42, 50
			// and 60, a directory at 40 and the segment name at 41, iFBCounter is 2.
			iPos--;
			iPos--;
			while(true)
			{
				iPos--;

				if(a_data[iPos].GetType().ToString().ToUpper().Contains("DIRECTORYTABLE"))
                    break;

				if(String.Compare(a_data[iPos].name, "FBPARAMETERANFANG") == 0)
                    iFBCounter++;
			}

            nSegNr = Convert.ToInt32(a_data[iPos + 1].name);

            Reglerabbild rdReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);
            // The edited value is copied into the generated image before RENVOTIX_230 applies the
            // parameter change.
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(LifeLine, rdReglerabbild, m_dbSPPTabelle);
            RENVOTIX_230.QCAFBParameterAendern(ref rdReglerabbild, nSegNr, iFBCounter, iParameterIndex);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

			return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Applies a process parameter edit: the image is built from the list without the changed
        /// item, its value is written into the image, interlocks are recalculated and imported, and
        /// then every enabled item carrying FlagUpperLimit is clamped to its limits.
        /// </summary>
        public static CSimpleActionResult PA_Parameter_Aendern(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation )
        {
            ITreeItem LifeLine = a_data[0];                             //LifeLine  corresponds to the item in focus, which was changed
            string stringValue = a_data[0].Value;
            a_data.RemoveAt( 0 );                                       //remove Lifeline from pEditObjects

			Reglerabbild rdReglerabbild = new Reglerabbild(1);
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbild, m_dbSPPTabelle);

            // The value captured before the generation is put back on the changed item before it
            // is copied into the image.
            LifeLine.Value = stringValue;
            RENVOTIXAnbindung.EinzelnenParameterWertInReglerabbildKopieren(LifeLine, rdReglerabbild, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbild);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbild, m_dbSPPTabelle);

            m_bVerriegelungenBerechnen = false;

            //Sicherstellen, dass die Proc. Values auch das Korrekte anzeigen, wenn
            //ein zu großer/kleiner Wert eingegeben wurde.
            IEnumerable< ITreeItem > tempParams = a_data.Where( c => c is IBaseParameter &&
                ( (int)c.parameterFlags & (int)TParameterFlags.FlagUpperLimit ) != 0 &&
                ( (int)c.parameterFlags & (int)TParameterFlags.FlagDisabled ) == 0 );
            bool bMinMaxOverride;
            // Out-of-range values are set to the nearer limit: with a maximum of 90, 95 becomes
            // 90.
            foreach ( ITreeItem item in tempParams )
            {
                bMinMaxOverride = false;
                if ( item.doubleValue > item.maxValue )
                {
                    item.doubleValue = item.maxValue;
                    bMinMaxOverride = true;
                }
                else if ( item.doubleValue < item.minValue )
                {
                    item.doubleValue = item.minValue;
                    bMinMaxOverride = true;
                }
            }

            CSimpleActionResult smpRetval;
            smpRetval = (CSimpleActionResult)true;
            return (smpRetval);
        }

        /// <summary>
        /// Standardwert eines Objektes zurückgeben.
        /// </summary>
        public static string GetDefaultValue(IList<ITreeItem> a_data,
                                             IApplicationInfo a_applicationInfo)
        {
            // Returns the default of the parameter in item 0 from a cache built once. On the first
            // call ParameterWerteAuslesen runs with a cold-start image, and the item values after
            // it are cached for items from index 1 on, with m_dFixDefaults taking precedence. An
            // ID not in the cache, or cached as empty, gives "0".
            int iParamID = ((IBaseParameter)a_data[0]).id;

            if ( m_dDefaults == null )
            {
                m_dDefaults = new System.Collections.Generic.Dictionary<int, string>();

                if (m_dbSPPTabelle == null)
                {
                    SPPDictionaryErzeugen((a_applicationInfo.getAdditionalValue("ModuleDirectory")).ToString());
                }

                Reglerabbild rdReglerabbildKomplett = new Reglerabbild(1);
                RENVOTIX_230.RENVOTIXReglerKaltstart(ref rdReglerabbildKomplett);

                RENVOTIXAnbindung.ParameterWerteAuslesen(a_data, rdReglerabbildKomplett, m_dbSPPTabelle);

                for ( int i = 1; i < a_data.Count; i++ )
                {
                    if ( (a_data[i] as IBaseParameter) != null )
                    {
                        int iID = ((IBaseParameter)a_data[i]).id;
                        string s_def = a_data[i].Value;
                        if ( m_dFixDefaults.ContainsKey( iID ) )
                        {
                            s_def = m_dFixDefaults[iID];
                        }

                        // Null values are skipped and the first occurrence of an ID wins; later
                        // duplicates in the list are ignored.
                        if (s_def != null && !m_dDefaults.ContainsKey(iID))
                        {
                            m_dDefaults.Add(iID, s_def);
                        }
                    }
                }
            }

            if ( m_dDefaults.ContainsKey( iParamID ) )
            {
                // An empty cached default is reported as "0".
                return m_dDefaults[iParamID] == "" ? "0" : m_dDefaults[iParamID];

            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Before the directory is read online, refreshes at most three parameters from the device
        /// if the last refresh is over 60 seconds old, then rebuilds the items from the dump file
        /// with a version conversion decided once. Interlocks are recalculated from the items at
        /// the end in every case.
        /// </summary>
        public static CSimpleActionResult PreReadDirectoryOnline(	IList<ITreeItem> a_data,
                                                                    IApplicationInfo a_applicationInfo,
                                                                    IList<IDelayedOperation> a_delayedOperation )
		{
            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bool bOnline = aIApplicationRemoteControl.isOnlineMode;
            if (bOnline)
            {
	            if ((DateTime.Now - m_dtLetztesAuslesen).TotalSeconds > 60)
	            {
		            IEasyCommunicationAdapter aIEasyCommunicationAdapter = (IEasyCommunicationAdapter)(a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter"));
		            IClientDeviceCommunication aIClientDeviceCommunication = aIEasyCommunicationAdapter.getClientDeviceCommunication();

		            List<CReadWriteParameter> lReadParameters = new List<CReadWriteParameter>();
		            List<ITreeItem> dublicteItems = new List<ITreeItem>();
		            Dictionary<string, ITreeItem> dictionaryItems = new Dictionary<string, ITreeItem>();
		            ITreeItem dummy;

		            foreach (ITreeItem item in a_data)
		            {
			            // Each communication item is read once; later items with the same one are
			            // kept as duplicates and receive the same value afterwards.
			            if ((item as IBaseParameter) != null && item.communicationItem != null)
			            {
				            if (!dictionaryItems.TryGetValue(item.communicationItem, out dummy))
				            {
					            dictionaryItems.Add(item.communicationItem, item);
				            }
				            else
				            {
					            dublicteItems.Add(item);
					            continue;
				            }

                            CReadWriteParameter tempReadItem = new CReadWriteParameter() { id = item.communicationItem, data = "0"};
                            try
                            {
                                lReadParameters.Add(tempReadItem);
                            }
                            catch (Exception)
                            {
                            }
				            // The list stops after three entries, so only the first three distinct
				            // communication items are read.
				            if(lReadParameters.Count > 2)
				            {
					            break;
				            }
			            }
		            }
		            try
		            {
			            bool wasPostingError = false;

			            // The group is polled every 100 ms until the reported progress reaches
			            // 100.
			            aIClientDeviceCommunication.readGroupAsync("PreReadOnlineGroup", lReadParameters);
			            byte progress = 0;
			            RWParameterErrorEnum iErrorCode = 0;

			            while (progress < 100)
			            {
				            aIClientDeviceCommunication.getAsyncGroupState("PreReadOnlineGroup", out iErrorCode, out progress);
				            Thread.Sleep(100);
				            wasPostingError = true;
			            }
			            if (wasPostingError)
			            {
				            aIClientDeviceCommunication.clearGroup("PreReadOnlineGroup");

				            // Each read value goes to the first item with that communication item,
				            // then to its duplicates, and getProcessed is called on each
				            // duplicate.
				            foreach (CReadWriteParameter readObject in lReadParameters)
				            {
					            if (dictionaryItems.TryGetValue(readObject.id, out dummy))
					            {
						            //fill first
						            dummy.Value = readObject.data;
						            IEnumerable<ITreeItem> qDublicteItems = dublicteItems.Where(item => item.communicationItem == dummy.communicationItem);
						            //fill only if same device ressource
						            foreach (ITreeItem item in qDublicteItems)
						            {
							            item.Value = dummy.Value;
							            ((IBaseParameter)item).getProcessed();
						            }
					            }
				            }
			            }
		            }
		            catch (Exception)
		            {
		            }
		            // The adapter is disposed and the timestamp updated even when the read throws,
		            // since the catch above swallows it.
		            aIEasyCommunicationAdapter.Dispose();

		            m_dtLetztesAuslesen = DateTime.Now;
	            }
            }
			Reglerabbild rdReglerabbildVonDatei = new Reglerabbild(1);
			SpeicherabbildRegler struktReglerDataVonDatei = DatenabbildVonDateiAuslesen();
			rdReglerabbildVonDatei.aDatentraegerabbild = struktReglerDataVonDatei.anSpeicherabbild;
            // Unlike UpdateAfterUpload_200, the dump is used without merging cold-start bytes,
            // whatever its type.
            if (struktReglerDataVonDatei.enStatus == StatusAbbildAuslesen.AllesOK)
            {
    			Reglerabbild rdReglerabbildKonvertiert = new Reglerabbild(1);
				rdReglerabbildKonvertiert.aDatentraegerabbild = rdReglerabbildVonDatei.aDatentraegerabbild;
				RENVOTIX_230.RENVOTIXVersionskonvertierung(ref rdReglerabbildKonvertiert);

                if (AbbilderVergleichen(     rdReglerabbildVonDatei.aDatentraegerabbild, rdReglerabbildKonvertiert.aDatentraegerabbild ) == true)
                {
                }
                else
                {
					//Konvertierung möglich
                    if (m_bConversionOnlineEntscheidung == false)
                    {

                    // This prompt block runs only while no decision is stored; afterwards the
                    // stored decision is applied on every call.
                    var st = a_data[0].database.currentParameterTable.parameters[2];                // get the parameter from the current ParameterTable 
                    var ind = st.defaultValue;                                                      // and the version information
                    ind = String.Format(new CultureInfo("en-US"), "{0:F2}", (Int32.Parse(ind) / 100d));

                    string messageBoxCaption = "";
                    string messageBoxContent = "";
                    string buttonLeftText = "";
                    string buttonRightText = "";

                    CWPFLanguageResourceManager lrmSDCGui;
                    lrmSDCGui = new CWPFLanguageResourceManager("TrovisView4Language.xml");

                    messageBoxCaption   =  lrmSDCGui.getString("strVersionConversionCompatible");
                    messageBoxContent   =  lrmSDCGui.getString("strVersionConversionCompatibleDesc");
                    buttonLeftText      =  lrmSDCGui.getString("strVersionConvertButton");         // Caption Convert Button
                    buttonRightText     =  lrmSDCGui.getString("strCancelButton");                // Caption Cancel Button

                    string strInd = String.Format(new CultureInfo("en-US"), "{0:F2}", ((BitConverter.ToUInt16(rdReglerabbildVonDatei.aDatentraegerabbild, 1578) / 100d)));

                    // A device version in another decade asks the user, and only the first button
                    // accepts; otherwise the conversion is accepted whenever the word at offset
                    // 1578 differs from the module default.
                    if (!CMain.SameDecade(BitConverter.ToUInt16(rdReglerabbildVonDatei.aDatentraegerabbild, 1578), Int32.Parse(st.defaultValue)) == true)
                        {
                            if (CMessageBox.Show(	messageBoxCaption,
                                                    messageBoxContent.Replace("$DEVICEVERSION$", strInd).Replace("$MODULVERSION$", ind),
                                                    a_applicationInfo.applicationTitle,
                                                    new string[2] { buttonLeftText, buttonRightText },
                                                    MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1, null) != MessageBoxResultEx.Button1)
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
		                    m_bConversionOnline = !(BitConverter.ToUInt16(rdReglerabbildVonDatei.aDatentraegerabbild, 1578) == Int32.Parse(st.defaultValue));
	                    }

                        m_bConversionOnlineEntscheidung = true;
                    }
                    // With the conversion accepted the converted image is imported with
                    // interlocks; the recalculation below then starts from these imported items.
                    if (m_bConversionOnline == true)
                    {
                        //Konvertierung dann übernehmen
                        rdReglerabbildVonDatei.aDatentraegerabbild = rdReglerabbildKonvertiert.aDatentraegerabbild;
                        RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbildVonDatei);
                        RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbildVonDatei, m_dbSPPTabelle);
                    }
                }
            }
            else
            {
				// Unusable dump: a fresh image, a message that no consistency check is possible,
				// and the conversion turned off.
				rdReglerabbildVonDatei = new Reglerabbild(1);

				CWPFLanguageResourceManager lrmSDCGui;
				lrmSDCGui = new CWPFLanguageResourceManager("TrovisView4Language.xml");

				string strCaption		= "";
				string buttonLeftText	= lrmSDCGui.getString("strVersionConvertButton");

				Globals.g_DBase.XMLGetTranslatedString("DLG_CONSISTENCY_CHECK_IMPOSSIBLE", ref strCaption);
				CMessageBox.Show(strCaption, buttonLeftText, MessageBoxButtons.OK);

                m_bConversionOnline = false;
			}

            // This last step runs on every path and regenerates the image from the current items,
            // so it reflects any conversion imported above.
            RENVOTIXAnbindung.ReglerAbbildGenerieren(a_data, rdReglerabbildVonDatei, m_dbSPPTabelle);
            RENVOTIX_230.RENVOTIXGetVerriegelungen(ref rdReglerabbildVonDatei);
            RENVOTIXAnbindung.ReglerdatenImportieren(a_data, rdReglerabbildVonDatei, m_dbSPPTabelle);
            SanityCheckGeraetAusgelesen(a_data);

            CSimpleActionResult smpRetval;
            smpRetval = (CSimpleActionResult) true;
            return (smpRetval);
		}

        /// <summary>
        /// Online, resets the first item to its default unless it is disabled; offline nothing
        /// changes.
        /// </summary>
        public static CSimpleActionResult OnlineKorrekturDoppelteEintraege(IList<ITreeItem> a_data,
                                                                           IApplicationInfo a_applicationInfo,
                                                                           IList<IDelayedOperation> a_delayedOperation )
		{
            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bool bOnline = aIApplicationRemoteControl.isOnlineMode;
			if(bOnline)
			{
				if (((int)a_data[0].parameterFlags & (int)TParameterFlags.FlagDisabled) == 0)
				{
                    a_data[0].Value = a_data[0].defaultValue;
				}
			}
			return ( CSimpleActionResult ) true;
		}

		/// <summary>
		/// Edits a register or coil number for a log entry through a choice dialog. In online mode
		/// it returns at once without a dialog. Items 0 to 4 are value, version, a flag, a bit
		/// order and the description; the rest are choice/text pairs. IDs above 2360 count as
		/// coils.
		/// </summary>
		public static CSimpleEditActionResult EditLogValue_200(IList<ITreeItem> a_data,
                                                               IApplicationInfo a_applicationInfo,
                                                               IList<IDelayedOperation> a_delayedOperation)
        {
            bool bIsCoil = ( ( a_data[0] as IBaseParameter ).id > 2360 );
            CDataManager dm = new CDataManager( a_data );
            CLogParamDlg DlgBox = new CLogParamDlg();

            DlgBox.m_bCoil = bIsCoil;
		    dm.InitIterator();

		    String sOldValue = dm.ExtractString();
		    String sVersionNr = dm.ExtractString();
            bool b_Is200 = ( dm.ExtractInt() == 0 ? false : true );

            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            // Online mode replaces the flag read from item 2.
            b_Is200 = aIApplicationRemoteControl.isOnlineMode;

		    int iBitOrder = dm.ExtractInt();
		    String sDeviceDescription = dm.ExtractString();

            if ( b_Is200 )
            {
                return (CSimpleEditActionResult)true;
            }

		    int nlen = dm.GetCount();

		    // GetCount minus 5 must be even, because the loop ends at zero only after whole pairs:
		    // 9 items give two pairs.
		    nlen -= 5;

		    bool b_ChoiceValue = false;
		    while ( nlen != 0 )
		    {
			    string sChoice = dm.ExtractString();
			    string sText = dm.ExtractString();
			    try
			    {
                    //m_dataMap doesnt overwrite existing key-values
                    if (DlgBox.m_dataMap.ContainsKey(sChoice)) DlgBox.m_dataMap.Remove(sChoice);

                    DlgBox.m_dataMap.Add(sChoice, sText);

			        if ( String.Compare( sText, sOldValue ) == 0 )
			        {
				        b_ChoiceValue = true;
			        }
			    }
			    catch ( ArgumentException )
			    {
			    }
			    nlen -= 2;
		    }

		    // A value matching no text is treated as a number: 1 to 9999 for a non-coil gets 40000
		    // added, so 123 is shown as 40123. Convert.ToInt32 throws FormatException for
		    // non-numeric text.
		    if ( !b_ChoiceValue )
		    {
			    int nTest = Convert.ToInt32( sOldValue );

			    if ( nTest > 0 && nTest < 10000 && !bIsCoil )
			    {
				    nTest += 40000;
				    sOldValue = String.Format( "{0}", nTest );
			    }
		    }
		    DlgBox.m_strChoice = String.Format( "{0}", sOldValue );
		    DlgBox.m_strText = String.Format( "{0}", sDeviceDescription );
		    DlgBox.ShowDialog();
		    Nullable < bool > dlgResult;
		    dlgResult = DlgBox.DialogResult;
		    if ( dlgResult.GetValueOrDefault() == true && dlgResult.HasValue )
		    {
			    sOldValue = String.Format( "{0}", DlgBox.m_strChoice );
		    }
		    dm.InitIterator();
		    dm.AddString( sOldValue, 2, 0 );
            return ( CSimpleEditActionResult ) true;
        }

        /// <summary>
        /// Shows a log entry's raw value as its label: the first pair whose raw value matches gives
        /// the label. Without a match a number from 1 to 9999 that is not a coil is shown plus
        /// 40000, for example 17 as 40017; other numbers are shown unchanged. Non-numeric input
        /// throws, is shown in a message box, and leaves Value unset.
        /// </summary>
        public static TConvertInResult ConvertLogValue_200ToProcessed(IList<ITreeItem> a_data,
                                                                      IApplicationInfo a_applicationInfo)
        {
            bool bIsCoil = ((a_data[1] as IBaseParameter).id > 2360);

            CDataManager dm = new CDataManager(a_data);

            TConvertInResult converterData;
            converterData = new TConvertInResult();
            converterData.iconIndex = a_data[1].iconIndex;
            try
            {
                dm.InitIterator();
                String lSourceValue = dm.ExtractString();

                ITreeItem dummy = dm.GetItem();

                String search = lSourceValue + ", ";

                // Pairs start after two items, so GetCount minus 2 gives the pair items: 8 items
                // give three pairs.
                int err = dm.GetCount();
                search = search + err.ToString() + ", ";
                err -= 2;

                String strConvValue = string.Empty;
                String sValue;
                String sRawValue;
                String sTemp = strConvValue;
                sRawValue = strConvValue;
                sValue = strConvValue;
                bool bFound = false;

                while (err >= 2)
                {
                    sValue = dm.ExtractString();
                    sRawValue = dm.ExtractString();

                    search = search + "(" + sValue + ", " + sRawValue + "), ";

                    sTemp = sRawValue;
                    if (String.Compare(sTemp, lSourceValue) == 0)
                    {
                        bFound = true;
                        break;
                    }
                    err -= 2;
                }
                if (bFound)
                {
                    converterData.Value = sValue;
                }
                else
                {
                    int tempwert = Convert.ToInt32(lSourceValue);

                    //transform the old number's view
                    if (tempwert > 0 && tempwert < 10000 && !bIsCoil)
                    {
                        tempwert += 40000;
                        converterData.Value = String.Format("{0}", tempwert);
                    }
                    else
                    {
                        converterData.Value = String.Format("{0}", tempwert);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show( e.Message + " " + e.StackTrace );
            }
            return converterData;
        }

        /// <summary>
        /// Reverse lookup from label to raw value, with the same one-plus-pairs layout rule as
        /// ConvertVorrangToRaw; without a match the input is returned.
        /// </summary>
        public static string ConvertLogValue_200ToRaw(IList<ITreeItem> a_data,
                                                      IApplicationInfo a_applicationInfo)
        {
            CDataManager dm = new CDataManager( a_data );
            dm.InitIterator();
            String lSourceValue = dm.ExtractString();

            int err = dm.GetCount();
            err--;

            String strConvValue = string.Empty;
            String sValue;
            String sRawValue;
            String sTemp = strConvValue;
            sRawValue = strConvValue;
            sValue = strConvValue;
            bool bFound = false;

            while (err != 0)
            {
                sValue = dm.ExtractString();
                sRawValue = dm.ExtractString();
                sTemp = sValue;
                if (String.Compare(sTemp, lSourceValue) == 0)
                {
                    bFound = true;
                    break;
                }

                err -= 2;
            }

            if (bFound)
            {
                lSourceValue = sRawValue;
            }
            return lSourceValue;
        }

        /// <summary>
        /// Sorts the ten log register values ascending, writes them back into items 0 to 9, and
        /// writes their byte-swapped four-digit hex forms, joined, into item 10. Each value is cut
        /// to 16 bits first, so -1 becomes 65535 and sorts last.
        /// </summary>
        public static CSimpleActionResult PostEditLogValue_200(  IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo,
                                                                 IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dm = new CDataManager( a_data );
            ushort[] buffer = new ushort[10];

            dm.InitIterator();

            for ( int i = 0; i < buffer.Length; i++ )
            {
                buffer[i] = (ushort)dm.ExtractInt();
            }

            Array.Sort( buffer );
            dm.MoveIterator( -10 );

            string tmpString = string.Empty;

            const string format = "{0:X4}";

            string stemp = string.Empty;
            for ( int i = 0; i < buffer.Length; i++ )
            {
                int ia = buffer[i];
                // Swaps the two bytes for the hex text: 0x1234 is written as "3412".
                // PostEditLogArray_200 reads the pairs little-endian and gets 0x1234 back.
                ia = ( ia & 0xff ) << 8 | ( ia & 0xff00 ) >> 8;
                dm.AddString( buffer[i], 2, 0 );
                stemp = String.Format( format, ia );
                tmpString += stemp;
            }

            dm.AddString( tmpString, 2, 0 );
            return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Decodes the hex string in item 0 into bytes, pre-filled with 255, and writes each pair
        /// of bytes little-endian into the following items; item 0 then gets the string back with
        /// flags 0 and 1. Example: "3412" gives the bytes 0x34, 0x12 and the value 0x1234 (4660) in
        /// item 1.
        /// </summary>
        public static CSimpleActionResult PostEditLogArray_200(  IList<ITreeItem> a_data,
                                                                 IApplicationInfo a_applicationInfo,
                                                                 IList<IDelayedOperation> a_delayedOperation )
        {
			byte[] buffer = new byte[20];
			char[] semikolon = new char[3];

			CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
			String sTemp = dm.ExtractString();

   		    int nLen = buffer.Length;

   		    Utility.FillArray1<byte>(buffer, 255);

			// Up to 40 hex digits fit the 20 bytes; more throw IndexOutOfRangeException, and an
			// odd number of bytes leaves the last one unused.
			int iLen = sTemp.Length / 2;
			for ( int i = 0; i < iLen; i++ )
			{
				string HexBufStr = sTemp.Substring(i*2, 2);
				buffer[i] = Convert.ToByte(HexBufStr,16);
			}

			for ( int i = 0; i < iLen / 2; i++ )
			{
                dm.AddString( Convert.ToUInt16( buffer[( i * 2 )] | ( buffer[( i * 2 ) + 1] << 8 ) ), 2, 0 );
			}

			dm.InitIterator();
			dm.AddString(sTemp, 0, 1);

			return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Funktion wird nach dem Lesen der Geräte-ID aufgerufen
        /// </summary>
        public static CSimpleActionResult PostReadID(IList<ITreeItem> a_data,
                                                     IApplicationInfo a_applicationInfo,
                                                     IList<IDelayedOperation> a_delayedOperation)
        {
            // Checks the device type read from item 0. Values below 200 are hex digits read as
            // decimal plus 5500: 0x76 (118) gives "76" and so 5576, while a hex form with letters,
            // such as 0x7A, makes Int32.Parse throw. Type 5576 passes; an offline file load not
            // over the memory-module protocol asks whether to continue; anything else shows the
            // difference and returns false.
            string ReadString, localizedTextString;
            ReadString = localizedTextString = string.Empty;

            CDataManager dm = new CDataManager( a_data );
            dm.InitIterator();
            int Type = dm.ExtractInt();

            string versionDescription = dm.ExtractString();

            if ( Type < 200 )
            {
                string TypeHex = Type.ToString( "X" );
                Type = Int32.Parse( TypeHex ) + 5500;
            }

            IOperatingMode aIOperatingMode = (IOperatingMode)(a_applicationInfo.getAdditionalValue("OperatingMode"));
            TTV4Action enAktuelleAktion = aIOperatingMode.getAction();

            // File loading is detected by testing the ImportExport bit of the action value, so any
            // action with that bit counts.
            bool bActionLoadFile = ((int)enAktuelleAktion & (int)TTV4Action.ImportExport) != 0;
            IApplicationRemoteControl aIApplicationRemoteControl = (IApplicationRemoteControl)(a_applicationInfo.getAdditionalValue("ApplicationRemoteControl"));
            bool bOnline = aIApplicationRemoteControl.isOnlineMode;

            int iSDCProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            bool bNotSpecialCaseSpeicherModul = a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iSDCProtocolIndex].
                                                        protocolName != "Speichermodul";

            if (Type == 5576)
            {
                return (CSimpleActionResult)true;
            }
            else if (bActionLoadFile && bNotSpecialCaseSpeicherModul && !bOnline)
            {
                try
                {
                    CWPFLanguageResourceManager lrmSDCGui;
                    lrmSDCGui = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
                    lrmSDCGui.setLanguage(a_applicationInfo.language);

                    MessageBoxResultEx buttonClick = CMessageBox.Show(lrmSDCGui.getString("strDeviceDiffID").Replace("\\r\\n","\r\n"),
                                                                      lrmSDCGui.getString("strDeviceDiffIDDesc").Replace("\\r\\n", "\r\n"),
                                                                      a_applicationInfo.applicationTitle,
                                                                      new String[] { lrmSDCGui.getString("strContinueButton"),
                                                                                     lrmSDCGui.getString("strCancelButton") },
                                                                                     MessageBoxIcon.Question,
                                                                                     MessageBoxDefaultButton.Button2, null);
                    int nMsgBoxErgebinis;
                    if (buttonClick == MessageBoxResultEx.Button1)
                    {
                        nMsgBoxErgebinis = 0;
                    }
                    else
                    {
                        nMsgBoxErgebinis = 1;
                    }

                    // bAbbrechen is true for the first (continue) button, which returns true; any
                    // other button returns false.
                    bool bAbbrechen = nMsgBoxErgebinis == 0;

                    if (bAbbrechen)
                    {
                        return (CSimpleActionResult)true;
                    }
                    return (CSimpleActionResult)false;
                }
                catch (Exception)
                {
                    return (CSimpleActionResult)false;
                }
            }
            else
            {
				Globals.g_DBase.XMLGetTranslatedString("MSG_COM_DIFFERENCE", ref ReadString);

				localizedTextString = String.Format( ReadString, versionDescription, Type, 5576 );
				CMessageBox.Show(localizedTextString,
								 "",
								 a_applicationInfo.applicationTitle,
								 MessageBoxButtons.OK,
								 MessageBoxIcon.Information);
				return (CSimpleActionResult)false;
            }
        }

		/// <summary>
		/// passt den gelesen Wert Vorlauftemperatur an
		/// </summary>
		public static CSimpleActionResult PostReadVLGrenzTemp_150(IList<ITreeItem> a_data,
																  IApplicationInfo a_applicationInfo,
                                                                  IList<IDelayedOperation> a_delayedOperation )
		{
			// For a first value of 216, the text after the first ".." in item 1 replaces item 0,
			// written with flag 0x4005: "20..120" gives "120". Other values, or text without "..",
			// change nothing.
			CDataManager dm = new CDataManager( a_data );
			dm.InitIterator( );
		    int iValue = dm.ExtractInt();
		    string lValue2 = dm.ExtractString();
		    if ( iValue == 216 )
		    {
			    int iPosOfPoint = lValue2.IndexOf( @".." );
			    if ( iPosOfPoint != -1 )
			    {
				    string s_NewValue = lValue2.Substring( iPosOfPoint + 2 );
					dm.InitIterator();
                    dm.AddString( s_NewValue, 0, 0x4005 );
                }
            }
            return ( CSimpleActionResult ) true;
        }

        /// <summary>
        /// Reads the controller dump from a fixed file under the user's local application data
        /// folder. An absent file gives SonstigerFehler, one written 70 seconds ago or earlier
        /// gives ZeitstempelFehlerhaft, and a malformed one gives SonstigerFehler. On success the
        /// first data byte gives the dump type and the following bytes fill a 4096-byte image.
        /// </summary>
        public static SpeicherabbildRegler DatenabbildVonDateiAuslesen()
        {
            string strPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\LandeBex\\MibeTor\\Abbild.bin";
            SpeicherabbildRegler struktSpeicherabbild;
            struktSpeicherabbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
            struktSpeicherabbild.enStatus = StatusAbbildAuslesen.AllesOK;
            byte[] anSpeicherabbild = null;
            struktSpeicherabbild.anSpeicherabbild = null;
            if ( File.Exists( strPath ) )
            {
                // Ist der Zeitstempel der Datei zu alt, wird sie ignoriert
                FileInfo myFileInfo = new FileInfo( strPath );

                // Uses the file's last write time, so a dump 70 seconds old or older is treated as
                // stale.
                if ( (DateTime.Now - myFileInfo.LastWriteTime).TotalSeconds < 70 )
                {
                    anSpeicherabbild = new byte[4097];
                    FileStream stream = new FileStream( strPath, FileMode.Open );

                    try
                    {
                        // Die Datei enthält 4097 Bytes, zurückgegeben werden 4096
                        anSpeicherabbild = ByteArrayAusDateiLesen( stream );

                        // 0, 1 and 2 map to the same TypDatenabbild values; any other first byte
                        // keeps Direktverbindung.
                        switch ( anSpeicherabbild[0] )
                        {
	                        case 0:
		                        struktSpeicherabbild.nAbbildTyp = TypDatenabbild.SpeichermodulKlein;
		                        break;
	                        case 1:
		                        struktSpeicherabbild.nAbbildTyp = TypDatenabbild.SpeichermodulGross;
		                        break;
	                        case 2:
		                        struktSpeicherabbild.nAbbildTyp = TypDatenabbild.Direktverbindung;
		                        break;
                        }

                        struktSpeicherabbild.anSpeicherabbild = new byte[4096];

                        // Copies all bytes after the type byte: 4097 bytes give the full 4096-byte
                        // image, fewer leave zeros at the end, and more make BlockCopy throw
                        // ArgumentException, which is not caught here.
                        Buffer.BlockCopy( anSpeicherabbild, 1, struktSpeicherabbild.anSpeicherabbild, 0, anSpeicherabbild.Length - 1 );
                    }
                    catch ( SerializationException )
                    {
                        struktSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    catch ( EndOfStreamException )
                    {
                        struktSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
                    }
                    finally
                    {
                        // The stream is closed on every path through the try, including exceptions
                        // not caught here.
                        stream.Close();
                    }
                }
                else
                {
                    // Time is too old!
                    struktSpeicherabbild.enStatus = StatusAbbildAuslesen.ZeitstempelFehlerhaft;
                }
            }
            else
            {
                struktSpeicherabbild.enStatus = StatusAbbildAuslesen.SonstigerFehler;
            }
            return struktSpeicherabbild;
        }

        /// <summary>
        /// Liest ein serialisiertes Byte-Array ohne Typauflösung aus dem Stream.
        /// </summary>
        private static byte[] ByteArrayAusDateiLesen( Stream stream )
        {
            // Reads the byte array without resolving types. The layout is one 0 byte, 16 skipped
            // bytes, a 15 byte, a skipped 4-byte id, a 4-byte length, a 2 byte and the data,
            // matching the header and primitive byte-array records of the .NET binary
            // serialization format. Any other layout throws SerializationException, and a stream
            // cut short inside the header throws EndOfStreamException.
            BinaryReader reader = new BinaryReader( stream );

            // Kopfsatz
            if ( reader.ReadByte() != 0 )
                throw new SerializationException();
            reader.ReadBytes( 16 );

            // Array aus einfachen Werten
            if ( reader.ReadByte() != 15 )
                throw new SerializationException();
            reader.ReadInt32();
            // A negative length is rejected; for 4097 data bytes the file holds at least 1 + 16 +
            // 1 + 4 + 4 + 1 + 4097 = 4124 bytes.
            int nLaenge = reader.ReadInt32();
            if ( nLaenge < 0 || reader.ReadByte() != 2 )
                throw new SerializationException();

            byte[] anDaten = reader.ReadBytes( nLaenge );
            // ReadBytes returns fewer bytes at end of stream instead of throwing, so this length
            // check catches a truncated array.
            if ( anDaten.Length != nLaenge )
                throw new SerializationException();

            return anDaten;
        }

        /// <summary>
        /// Dump type, numbered like the first data byte of the dump file.
        /// </summary>
        public enum TypDatenabbild
        {
            SpeichermodulKlein = 0,
            SpeichermodulGross = 1,
            Direktverbindung = 2
        }

        /// <summary>
        /// Result of reading the dump file; only AllesOK comes with an image.
        /// </summary>
        public enum StatusAbbildAuslesen
        {
            AllesOK = 0,
            ZeitstempelFehlerhaft = 1,
            SonstigerFehler = 2
        }

        /// <summary>
        /// anSpeicherabbild is a 4096-byte array when enStatus is AllesOK and null otherwise.
        /// </summary>
        public struct SpeicherabbildRegler
        {
            public TypDatenabbild nAbbildTyp;
            public Byte[] anSpeicherabbild;
            public StatusAbbildAuslesen enStatus;
        }

        /// <summary>
        /// Die Abbilddifferenzen werden in der Datei Konvertierungen.bin gespeichert
        /// </summary>
        /// <returns></returns>
        public static bool KonvertierungenSichern()
        {
            // Writes m_dKonvertierungen to a fixed file under local application data: a 4-byte
            // count, -1 for null, then a 4-byte key and a 1-byte value per entry, so n entries
            // take 4 + 5n bytes, which KonvertierungenLaden checks. Three entries give 19 bytes.
            // FileMode.Create replaces any earlier file.
            bool bres = true;

            string strPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\LandeBex\\TV4\\";

            if ( !Directory.Exists( strPath ) ) Directory.CreateDirectory( strPath );

            strPath = Path.Combine( strPath, "Konvertierungen.bin" );

            FileStream stream = new FileStream( strPath, FileMode.Create );
            BinaryWriter writer = new BinaryWriter( stream );

            try
            {
                writer.Write( m_dKonvertierungen == null ? -1 : m_dKonvertierungen.Count );
                if ( m_dKonvertierungen != null )
                {
                    foreach ( KeyValuePair<int, byte> eintrag in m_dKonvertierungen )
                    {
                        writer.Write( eintrag.Key );
                        writer.Write( eintrag.Value );
                    }
                }
                writer.Flush();
            }
            finally
            {
                stream.Close();
            }
            // Always true; file errors surface as exceptions rather than as a false result.
            return bres;
        }

        /// <summary>
        /// Reads the file written by KonvertierungenSichern into m_dKonvertierungen. An absent file
        /// leaves an empty dictionary and true, a count of -1 gives null, and a size other than 4 +
        /// 5 × count gives null and false. A repeated key keeps its last value.
        /// </summary>
        public static bool KonvertierungenLaden()
        {
			bool bres = true;

            m_dKonvertierungen = new Dictionary<int, byte>();

			string strPath = Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ) + "\\LandeBex\\TV4\\Konvertierungen.bin";

			if ( File.Exists( strPath ) )
			{
				FileStream stream = new FileStream( strPath, FileMode.Open );

				try
				{
					BinaryReader reader = new BinaryReader( stream );

					int nAnzahl = reader.ReadInt32();
					if ( nAnzahl < 0 )
					{
						m_dKonvertierungen = null;
					}
					else
					{
						// The 5L factor makes the size check use 64-bit arithmetic, so large
						// counts cannot overflow it.
						if ( stream.Length != 4 + 5L * nAnzahl )
							throw new SerializationException();

						for ( int i = 0; i < nAnzahl; i++ )
						{
							int nKey = reader.ReadInt32();
							m_dKonvertierungen[nKey] = reader.ReadByte();
						}
					}
				}
				catch ( SerializationException )
				{
					m_dKonvertierungen = null;
					bres = false;
				}
				catch ( EndOfStreamException )
				{
					m_dKonvertierungen = null;
					bres = false;
				}
				finally
				{
					stream.Close();
				}
			}

            return bres;
        }

        /// <summary>
        /// Compares two images byte by byte and records each differing offset with its converted
        /// byte in m_dKonvertierungen, which is cleared or created first and then saved to disk.
        /// Offsets 0x200 to 0x2ED and six single offsets are not counted as differences. The
        /// converted array must be at least as long as the old one, or indexing throws.
        /// </summary>
        public static bool AbbilderVergleichen( byte[] AltesAbbild, byte[] KonvertiertesAbbild )
        {
            bool bres = true;

            if ( m_dKonvertierungen == null )
                m_dKonvertierungen = new Dictionary<int, byte>();
            else
                m_dKonvertierungen.Clear();

            for ( int i = 0; i < AltesAbbild.Length; i++ )
            {
                // This range, 512 to 749, is the same block UpdateAfterUpload_200 fills from the
                // cold-start image for memory-module dumps.
                if ( i >= 0x200 && i <= 0x2ed ) continue;

                if ( AltesAbbild[i] != KonvertiertesAbbild[i] )
                {
                    switch ( i )
                    {
                        case 0x260:
                        case 0x062A:
                        case 0x0163:
                        case 0x0164:
                        case 0x0165:
                        case 0x0166:
                            break;
                        default:
                            bres = false;
                            m_dKonvertierungen.Add( i, KonvertiertesAbbild[i] );
                            break;
                    }
                }
            }

            KonvertierungenSichern();

            return bres;
        }

        /// <summary>
        /// Applies the recorded conversions online: the image is built from the items, each
        /// recorded byte is written at its offset, and the values are read back into the items.
        /// m_dKonvertierungen must not be null, as it is after KonvertierungenLaden reads a count
        /// of -1.
        /// </summary>
        public static void KonvertierungenDurchfuehrenOnlineModus( IList<ITreeItem> lDirectoryListe )
        {
            Reglerabbild donorBild = new Reglerabbild( 1 );
            RENVOTIXAnbindung.ReglerAbbildGenerieren( lDirectoryListe, donorBild, m_dbSPPTabelle );
			for ( int i = 0; i < m_dKonvertierungen.Count; i++ )
			{
				KeyValuePair< int, byte > temp = m_dKonvertierungen.ElementAt( i );
				donorBild.aDatentraegerabbild[temp.Key] = temp.Value;
            }
            RENVOTIXAnbindung.ParameterWerteAuslesen( lDirectoryListe, donorBild, m_dbSPPTabelle );
        }

        /// <summary>
        /// This function reads a installed vcf file and returns the ParameterEntry list with only the Parameterentries that have a communicationItem.
        /// </summary>
        /// <param name="sPath"> The path where the vcf should be found </param>
        /// <returns>The ParameterEntriyList</returns>
        public static List<CommonFunctions.ParameterEntry> GetTreeListeParameterEntries(string sPath)
        {
            // Parameter entries are collected in tree order, so the result lists parameters as the
            // tree walk below reaches them.
            List<CommonFunctions.ParameterEntry> lParameters = new List<CommonFunctions.ParameterEntry>();

            Dictionary<string, CommonFunctions.ParameterEntry> parameters = new Dictionary<string, CommonFunctions.ParameterEntry>();

            XPathDocument doc = new XPathDocument(sPath);
            XPathNavigator nav = doc.CreateNavigator();
            // First pass: every _PARAMETER element becomes an entry keyed by its ID; a repeated ID
            // throws ArgumentException.
            XPathNodeIterator iter = nav.Select("/*/_PARAMETER");

            //All Parameters First
            while (iter.MoveNext())
            {
                CommonFunctions.ParameterEntry tempParameter = new CommonFunctions.ParameterEntry();
                XPathNodeIterator iter2 = iter.Current.SelectChildren(XPathNodeType.Element);
                while (iter2.MoveNext())
                {
                    // The element name is fixed here, so only files with a _SDC_KTSPP_230 column
                    // give communication items.
                    if (string.Compare(iter2.Current.Name, "_SDC_KTSPP_230") == 0)
                    {
                        tempParameter.communicationItem = iter2.Current.Value;
                    }
                    else if (string.Compare(iter2.Current.Name, "NameD") == 0)
                    {
                        tempParameter.name = iter2.Current.Value;
                    }
                    else if (string.Compare(iter2.Current.Name, "ID") == 0)
                    {
                        tempParameter.Id = iter2.Current.Value;
                    }
                }
                parameters.Add(tempParameter.Id, tempParameter);
            }

            //Tree Second
            List<CMain.TreeItemStruct> TreeItemList = new List<CMain.TreeItemStruct>();

            doc = new XPathDocument(sPath);
            nav = doc.CreateNavigator();
            // Second pass: _TREE220 rows form a linked list through their Next ID; names such as
            // Item_x0020_ID are the XML-encoded forms of names containing spaces.
            iter = nav.Select("/*/_TREE220");

            while (iter.MoveNext())
            {
                CMain.TreeItemStruct tempTreeItem = new CMain.TreeItemStruct();
                XPathNodeIterator iter2 = iter.Current.SelectChildren(XPathNodeType.Element);
                while (iter2.MoveNext())
                {
                    if (string.Compare(iter2.Current.Name, "ID") == 0)
                    {
                        tempTreeItem.sId = iter2.Current.Value;
                    }
                    if (string.Compare(iter2.Current.Name, "Item_x0020_ID") == 0)
                    {
                        tempTreeItem.sItemId = iter2.Current.Value;
                    }
                    if (string.Compare(iter2.Current.Name, "Next_x0020_ID") == 0)
                    {
                        tempTreeItem.sNextId = iter2.Current.Value;
                    }
                    if (string.Compare(iter2.Current.Name, "From_x0020_Table") == 0)
                    {
                        tempTreeItem.sFromTable = iter2.Current.Value;
                    }
                    if (string.Compare(iter2.Current.Name, "READ") == 0)
                    {
                        tempTreeItem.sRead = iter2.Current.Value;
                    }
                    if (string.Compare(iter2.Current.Name, "WRITE") == 0)
                    {
                        tempTreeItem.sWrite = iter2.Current.Value;
                    }
                }
                TreeItemList.Add(tempTreeItem);
            }

            CMain.TreeItemStruct currentItem = new CMain.TreeItemStruct();

            // The walk starts at the row with ID "0". An ID not found yields an empty struct whose
            // null Next ID ends the loop, so a row without a Next ID is itself not examined.
            GetTreeItem("0", TreeItemList, out currentItem);

            //Go to end
            while (currentItem.sNextId != null)
            {
                if (currentItem.sFromTable == "_PARAMETER")
                {
                    // A parameter row is kept when READ or WRITE is not an empty string, an absent
                    // element counting as not empty, and its entry has a communication item; an
                    // Item ID not among the parameters throws KeyNotFoundException.
                    if (currentItem.sRead != "" || currentItem.sWrite != "")
                    {
						if(parameters[currentItem.sItemId].communicationItem != "" 
		                    && parameters[currentItem.sItemId].communicationItem != null)
		                {
			                lParameters.Add(parameters[currentItem.sItemId]);
		                }
                    }
                }
                GetTreeItem(currentItem.sNextId, TreeItemList, out currentItem);
			}

            return lParameters;
        }

        /// <summary>
        /// Linear search for the first row with the given ID; without one, stFoundItem is a default
        /// struct with null fields and the result is false, which the caller ignores in favour of
        /// the null Next ID.
        /// </summary>
        private static bool GetTreeItem(string sID, List<CMain.TreeItemStruct> listTreeItems, out CMain.TreeItemStruct stFoundItem)
        {
            foreach (CMain.TreeItemStruct treeItem in listTreeItems)
            {
                if (treeItem.sId == sID)
                {
                    stFoundItem = treeItem;
                    return true;
                }
            }

            CMain.TreeItemStruct temp = new CMain.TreeItemStruct();
            stFoundItem = temp;

            return false;
        }
    }
}

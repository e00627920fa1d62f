/*
 * Reads PC connection settings from the per-user registry and holds a language resource manager
 * that is set up once. Before a complete device write, GlobalPreWrite reads version and baud data
 * from the device, or the memory size when writing to a memory module. It compares the station and
 * baud parameters with the PC's interface settings and shows a confirmation box listing any
 * differences. On confirmation it queues corrected station and baud values through postEdit and
 * returns true; on cancel it returns false.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.StandardTrovisCommonTools3;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using System.Threading;
using Microsoft.Win32;
using System.Diagnostics;
using System.Linq;
using System.Text;
using IXRIRIO.TrovisView4SettingsManager;
using System.Collections;
using CMessageBox = IXRIRIO.CommonWPFControls.CMessageBox;

namespace IXRIRIO.Trovis5575_TV4
{
	public partial class CMain
	{
		public struct TreeItemStruct
		{
			public string sId;
			public string sNextId;
			public string sItemId;
			public string sFromTable;
			public string sRead;
			public string sWrite;
		}

		/// <summary>
		/// The static constructor runs before first use. It loads the language database and applies
		/// the default language to this manager and to the common WPF languages; when there is no
		/// default, both keep their initial language.
		/// </summary>
		internal class CGUIResourceManager
		{
			private static CWPFLanguageResourceManager m_resourceManager;
			private const string LANGUAGE_DATABASE_NAME = "TrovisView4Language.xml";

			public static CWPFLanguageResourceManager resourceManager
			{
				get { return m_resourceManager; }
			}

			public static string language
			{
				get { return m_resourceManager.getLanguage(); }
			}

			static CGUIResourceManager()
			{
				m_resourceManager = new CWPFLanguageResourceManager(LANGUAGE_DATABASE_NAME);
				string strLanguage = CWindowsSettingsManagerProvider.languageDefault;
				if (strLanguage == null)
					return;
				m_resourceManager.setLanguage(strLanguage);
				CWPFCommonLanguages.rm.setLanguage(strLanguage);
			}
		}

		/// <summary>
		/// CreateSubKey also creates the key when it is missing. A missing value returns the
		/// default, and a value of another type fails the string cast. The key is closed in every
		/// path.
		/// </summary>
		protected static string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
		{
			RegistryKey keyApp = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
			try
			{
				if (keyApp.GetValue(a_strKeyName) == null)
					return a_strDefault;
				return (string)keyApp.GetValue(a_strKeyName);
			}
			finally
			{
				keyApp.Close();
			}
		}

		// define a helper function to load an integer parameter from the application settings
		protected static int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
		{
			RegistryKey keyApp = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
			try
			{
				if (keyApp.GetValue(a_strKeyName) == null)
					return a_nDefault;
				return (int)keyApp.GetValue(a_strKeyName);
			}
			finally
			{
				keyApp.Close();
			}
		}

		// define a helper function to load a boolean parameter from the application settings
		protected static bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
		{
			RegistryKey keyApp = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
			try
			{
				if (keyApp.GetValue(a_strKeyName) == null)
					return a_bDefault;
				return (int)keyApp.GetValue(a_strKeyName) != 0;
			}
			finally
			{
				keyApp.Close();
			}
		}

		/// <summary>
		/// Returns true to let the write go ahead and false when the user cancels. For a
		/// memory-module protocol it returns true after an information box, with no comparison.
		/// </summary>
		public static CSimpleActionResult GlobalPreWrite(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int nProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
			string strAddWarning = "";
			CWPFLanguageResourceManager rm = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
			rm.setLanguage(a_applicationInfo.language);
			CMain.CGUIResourceManager.resourceManager.setLanguage(a_applicationInfo.language);


			bool bEmergeny6 = false;
			int nVersion = -1;
			// Reads parameter 200 as nVersion6 and parameter 82 as nVersion. A value of 200 below
			// 185, including one that fails to parse and stays 0, adds the third emergency line.
			// nVersion stays −1 unless 82 read without error.
			if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocolIndex].protocolName!="Speichermodul")
			{
				IEasyCommunicationAdapter easyCom = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication clientDeviceCommunication = easyCom.getClientDeviceCommunication();
				List<CReadWriteParameter> readParamList = new List<CReadWriteParameter>();

				//read version
				string strID4 = string.Format("{0}", 200);
				readParamList.Clear();

				CReadWriteParameter commPar = new CReadWriteParameter() { id = strID4, data = "0" };
				CReadWriteParameter commPar2 = new CReadWriteParameter() { id = "82", data = "0" };
				readParamList.Add(commPar);
				readParamList.Add(commPar2);
				clientDeviceCommunication.readGroupAsync("readStatusGroup", readParamList);

				byte nProgressCnt = 0;
				RWParameterErrorEnum parError = RWParameterErrorEnum.OK;
				while (nProgressCnt < 100)
				{
					clientDeviceCommunication.getAsyncGroupState("readStatusGroup", out parError, out nProgressCnt);
					Thread.Sleep(100);
					Trace.WriteLine("readStatusGroup " + nProgressCnt);
				}
				clientDeviceCommunication.clearGroup("readStatusGroup");

				int nVersion6 = 0;
				int.TryParse(commPar.data, out nVersion6);
				bEmergeny6 = nVersion6 < 185;
				if (commPar2.errorEnum == RWParameterErrorEnum.OK)
					int.TryParse(commPar2.data, out nVersion);
			}
			else
			{
				IEasyCommunicationAdapter easyCom = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication clientDeviceCommunication = easyCom.getClientDeviceCommunication();

				string strParam_isLargeMempen = "isLargeMempen";
				List<CReadWriteParameter> readParamList = new List<CReadWriteParameter>();
				readParamList.Clear();

				CReadWriteParameter commPar = new CReadWriteParameter() { id = strParam_isLargeMempen, data = "0" };

				readParamList.Add(commPar);
				clientDeviceCommunication.readGroupAsync("readSizeGroup", readParamList);

				byte nProgressCnt = 0;
				RWParameterErrorEnum parError = RWParameterErrorEnum.OK;
				while (nProgressCnt < 100)
				{
					clientDeviceCommunication.getAsyncGroupState("readSizeGroup", out parError, out nProgressCnt);
					Thread.Sleep(100);
					Trace.WriteLine("readSizeGroup " + nProgressCnt);
				}
				clientDeviceCommunication.clearGroup("readSizeGroup");

				// The read result is compared with "False", which adds the small-memory warning.
				if (commPar.data == bool.FalseString)
				{
					strAddWarning = rm.getString("strSmallMemoryPen");
				}
			}

			
			IBaseParameter currentDevice;
			a_applicationInfo.getDatabase().currentParameterTable.parameters.TryGetValue(20, out currentDevice);
			int nCurentDevice = currentDevice.intValue;
			// The device code in parameter 20 picks the 5573/5578 baud rule.
			bool bIs5573Or5578 = nCurentDevice == 5578 || nCurentDevice == 5573;
			// Varianten Emergency
			string strWarningEmergency = rm.getString("strWriteGeraetebusDataNichtGeschrieben1") + "\r\n" +
										rm.getString("strWriteGeraetebusDataNichtGeschrieben2") + "\r\n\r\n" +
										(bEmergeny6 ? rm.getString("strWriteGeraetebusDataNichtGeschrieben3").Replace(@"\r\n", "\r\n") : "");

			if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocolIndex].protocolName=="Speichermodul")
			{
				

				string strHeaderSpeichermodul = rm.getString("strInformation");
				strWarningEmergency += strAddWarning.Replace(@"\r\n", "\r\n");


				CMessageBox.Show(strWarningEmergency, strHeaderSpeichermodul);
				return true;
			}

			strWarningEmergency = "\r\n" + strWarningEmergency;
			ASCIIEncoding ascii = new ASCIIEncoding();

			string strStation = rm.getString("strStation");
			string strModemFunction = rm.getString("strModemfunction");
			string strTelephoneNumber = rm.getString("strPhone");
			string strON = rm.getString("strON");
			string strBandPart = rm.getString("strBaud");
			string strOFF = rm.getString("strOFF");
			string strWarningMismatch1 = rm.getString("strMismatch1");
			string strWarningMismatch2 = rm.getString("strMismatch2");
			string strWarningMismatch3 = rm.getString("strMismatch3").Replace(@"\r\n", "\r\n");
			string strBaudrateWarnMBTCP1 = rm.getString("strWriteWarningBaudrateMBTCP1");
			string strBaudrateWarnMBTCP2 = rm.getString("strWriteWarningBaudrateMBTCP2");
			string strBaudrateWarnMBTCP = strBaudrateWarnMBTCP1 + "\r\n" + strBaudrateWarnMBTCP2;
			string strDevice = "";
			string strDeviceOld = "";

			bool bMismatch = false;


			bool bUSBonPC = loadBoolParam("KTSPPGUI", "IsUSB", false);
			bool bRS232onPC = loadBoolParam("KTSPPGUI", "IsRS232", false);
			bool bTCPonPC = loadBoolParam("KTSPPGUI", "IsTcp", false);


			string strTelNo = loadStringParam("KTSPPGUI", "Phone", "");
			// Baud codes are 2 for 9600 and 1 for 19200, which matches the display below, where
			// code 1 shows 19200 and any other code shows 9600.
			int nBps = loadBoolParam("KTSPPGUI", "IsBaud9600", true) ? 2 : 1;
			string strTcpPcStation = loadStringParam("KTSPPGUI", "Station", "255");
			int nTcpPcStation = int.Parse(strTcpPcStation);

			// First() throws if any of the ids 1601, 1602, 1 or 803 is missing from a_data.
			ITreeItem tiStation = a_data.Where(c => (c as IBaseParameter).id == 1601).First();
			ITreeItem tiBaudrate = a_data.Where(c => (c as IBaseParameter).id == 1602).First();
			ITreeItem tiDEVNum = a_data.Where(c => (c as IBaseParameter).id == 1).First();
			ITreeItem tiBps = a_data.Where(c => (c as IBaseParameter).id == 803).First();

			bool bMismatch2 = false;

			// Baud is compared only when the baud item has a communication item.
			if (tiBaudrate.communicationItem != null)
			{
				bMismatch2 = true;
			}

			// For 5573/5578 any baud code other than 1 mismatches; otherwise it mismatches only
			// when the device reported a code. Example: nVersion = 2 and item value 1 lists new
			// "=19200" against old "=9600".
			bool bBaudrateMismatch = bMismatch2 &&
									((bIs5573Or5578 && tiBaudrate.intValue != 1) || (nVersion != -1 && tiBaudrate.intValue != nVersion));

			// Over USB only the baud is checked. TCP also checks the station against the registry
			// value, and RS232 falls back to the PC baud setting when the device baud matches.
			if (bUSBonPC)
			{
				strAddWarning = bIs5573Or5578 ? "" : strBaudrateWarnMBTCP;
				if (bBaudrateMismatch)
				{
					bMismatch = true;
					if (strDevice.Length != 0) strDevice += ", ";
					if (strDeviceOld.Length != 0) strDeviceOld += ", ";
					strDevice += string.Format("{0}={1}", strBandPart, tiBaudrate.intValue == 1 ? 19200 : 9600);
					strDeviceOld += string.Format("{0}={1}", strBandPart, nVersion == 1 ? 19200 : 9600);
				}
			}
			else if (bTCPonPC)
			{
				strAddWarning = bIs5573Or5578 ? "" : strBaudrateWarnMBTCP;
				if (tiStation.intValue != nTcpPcStation)
				{
					bMismatch = true;
					if (strDevice.Length != 0) strDevice += ", ";
					if (strDeviceOld.Length != 0) strDeviceOld += ", ";
					strDevice += string.Format("{0}={1}", strStation, tiStation.intValue);
					strDeviceOld += string.Format("{0}={1}", strStation, strTcpPcStation);
				}
				if (bBaudrateMismatch)
				{
					bMismatch = true;
					if (strDevice.Length != 0) strDevice += ", ";
					if (strDeviceOld.Length != 0) strDeviceOld += ", ";
					strDevice += string.Format("{0}={1}", strBandPart, tiBaudrate.intValue == 1 ? 19200 : 9600);
					strDeviceOld += string.Format("{0}={1}", strBandPart, nVersion == 1 ? 19200 : 9600);
				}
			}
			else if (bRS232onPC)
			{
				if (tiStation.intValue != nTcpPcStation)
				{
					bMismatch = true;
					if (strDevice.Length != 0) strDevice += ", ";
					if (strDeviceOld.Length != 0) strDeviceOld += ", ";
					strDevice += string.Format("{0}={1}", strStation, tiStation.intValue);
					strDeviceOld += string.Format("{0}={1}", strStation, strTcpPcStation);
				}

				strAddWarning = bIs5573Or5578 ? "" : strBaudrateWarnMBTCP;

				if (bBaudrateMismatch)
				{
					bMismatch = true;
					if (strDevice.Length != 0) strDevice += ", ";
					if (strDeviceOld.Length != 0) strDeviceOld += ", ";
					strDevice += string.Format("{0}={1}", strBandPart, tiBaudrate.intValue == 1 ? 19200 : 9600);
					strDeviceOld += string.Format("{0}={1}", strBandPart, nVersion == 1 ? 19200 : 9600);
				}
				else if (bMismatch2 && tiBaudrate.intValue != nBps)
				{
					bMismatch = true;
					if (strDevice.Length != 0) strDevice += ", ";
					if (strDeviceOld.Length != 0) strDeviceOld += ", ";
					strDevice += string.Format("{0}={1}", strBandPart, tiBaudrate.intValue == 1 ? 19200 : 9600);
					strDeviceOld += string.Format("{0}={1}", strBandPart, nBps == 1 ? 19200 : 9600);
				}
			}

			// The detailed mismatch box is used only for device codes other than 5575; every other
			// case gets the general description below.
			if (bMismatch && nCurentDevice != 5575)
			{
				string strAddMismatchInfo = strWarningMismatch1 + "(" + strDeviceOld + ")" + "\r\n" +
							strWarningMismatch2 + "(" + strDevice + ")" + "\r\n" +
							strWarningMismatch3 + strAddWarning + "\r\n" +
							strWarningEmergency;

				if (CMessageBox.Show(CMain.CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"),
										strAddMismatchInfo,
										a_applicationInfo.applicationTitle,
										new string[] {
										  CMain.CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
										  CMain.CGUIResourceManager.resourceManager.getString("strCancelButton")},
										MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, null) ==
									MessageBoxResultEx.Button1)//Button2=Abbruch
				{
					// The station is set to the PC value on every interface except USB, and
					// postEdit queues the change in a_delayedOperation.
					if (tiStation.intValue != nTcpPcStation && !bUSBonPC)
					{
						tiStation.Value = nTcpPcStation.ToString();
						((IBaseParameter)tiStation).postEdit(a_delayedOperation);
					}

					// Over TCP the baud is set to the value read from the device, otherwise to the
					// PC setting; over TCP with nVersion -1 it is left as it is.
					if (bMismatch2 && (bTCPonPC ? nVersion != -1 && tiBaudrate.intValue != nVersion : tiBaudrate.intValue != nBps))
					{
						tiBaudrate.Value = bTCPonPC ? nVersion.ToString() : nBps.ToString();
						((IBaseParameter)tiBaudrate).postEdit(a_delayedOperation);
					}

					// For 5573/5578 the baud is set to code 1 last, overriding the earlier
					// assignment.
					if (bIs5573Or5578)
					{
						tiBaudrate.Value = "1";
						((IBaseParameter)tiBaudrate).postEdit(a_delayedOperation);
					}
					return true;
				}
				else
				{
					return false;
				}

			}
			else
			{
				// Shown when nothing differs, or for device code 5575. Confirmation applies the
				// same corrections as the mismatch branch.
				string strAddMismatchInfo = CMain.CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsgDesc") +
											strAddWarning + "\r\n" +
											strWarningEmergency;
				if (CMessageBox.Show(CMain.CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"),
										strAddMismatchInfo,
										a_applicationInfo.applicationTitle,
										new string[] {
										  CMain.CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
										  CMain.CGUIResourceManager.resourceManager.getString("strCancelButton")},
										MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, null) ==
									MessageBoxResultEx.Button1)//Button2=Abbruch
				{
					if (tiStation.intValue != nTcpPcStation && !bUSBonPC)
					{
						tiStation.Value = nTcpPcStation.ToString();
						((IBaseParameter)tiStation).postEdit(a_delayedOperation);
					}

					// As in the mismatch branch: over TCP the baud read from the device, otherwise
					// the PC setting; over TCP with nVersion -1 it is left as it is.
					if (bMismatch2 && (bTCPonPC ? nVersion != -1 && tiBaudrate.intValue != nVersion : tiBaudrate.intValue != nBps))
					{
						tiBaudrate.Value = bTCPonPC ? nVersion.ToString() : nBps.ToString();
						((IBaseParameter)tiBaudrate).postEdit(a_delayedOperation);
					}

					if (bIs5573Or5578)
					{
						tiBaudrate.Value = "1";
						((IBaseParameter)tiBaudrate).postEdit(a_delayedOperation);
					}
					return true;
				}
				else
				{
					return false;
				}
			}
		}
	}
}

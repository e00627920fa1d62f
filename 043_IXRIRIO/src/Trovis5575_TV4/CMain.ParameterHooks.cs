/*
 * Static hooks that the parameter framework calls with a list of tree items and the application
 * info. They convert values between device form and display form, open edit dialogs and write the
 * result back through CDataManager, and push edited values to the device when online. Device
 * transfers run as named asynchronous read or write groups that are polled every 100 ms until
 * progress reaches 100, and then cleared. ConvertBitArrayToRaw and ConvertBitArrayToProcessed are
 * inverses: they map a hex string (bit 0 of each byte first) to and from "|"/"O" strings or "hh:mm
 * - hh:mm" ranges in 15 minute slots. The static lists and the two command flags are the state
 * shared between the hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.StandardTrovisCommonTools3;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using Microsoft.Win32;

using System.Windows.Controls;
using IXRIRIO.Trovis55xx;


namespace IXRIRIO.Trovis5575_TV4
{
	public partial class CMain
	{
		/// <summary>
		/// Parses the value of parameter 8 in the current parameter table as an int, so a
		/// non-numeric value throws a FormatException; PlantRangeCorrection treats a result of 1 as
		/// the flag being set.
		/// </summary>
		public static int Ist5575_8(IApplicationInfo a_applicationInfo)
		{
			ITreeItem current_8;
			current_8 = a_applicationInfo.getDatabase().currentParameterTable.parameters[8];
			return Int32.Parse(current_8.Value);
		}

		/// <summary>
		/// Exact value strings that PostReadHWVersion5575 maps to "1".
		/// </summary>
		static List<string> HW5575_8 = new List<string> { "2", "5", "7", "135" };
		/// <summary>
		/// Plant numbers that PlantRangeCorrection drops from its list unless Ist5575_8 returns 1.
		/// </summary>
		public static List<int> Anlagen5575_8 = new List<int> { 31, 32, 101 };

		/// <summary>
		/// Replaces the read value with a flag by exact string match. For example "135" becomes
		/// "1", while "13" or "05" become "0". The bool return converts implicitly to
		/// CSimpleActionResult.
		/// </summary>
		public static CSimpleActionResult PostReadHWVersion5575(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			if (HW5575_8.Contains(a_data[0].Value))
			{
				a_data[0].Value = "1";
			}
			else
			{
				a_data[0].Value = "0";
			}
			return true;
		}

		/// <summary>
		/// Reads the value from a_data[0] and the type text from a_data[2]. The first letter class
		/// found decides the format: 'x' passes the value through, 'b' packs a "|"/"O" string, and
		/// 'r' packs time ranges. Any other type returns an empty string.
		/// </summary>
		public static string ConvertBitArrayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			string strValue = a_data[0].Value;
			string strType = a_data[2].ToString();
			string strDest;
			int nRow = 12;
			double dStepWidth = 15;
			int nFactor = 60;
			string strSrc = strValue;
			strValue = string.Empty;

			if (strType.Contains('x') || strType.Contains('X'))
			{
				strValue = strSrc;
			}
			else
				if (strType.Contains('b') || strType.Contains('B'))
			{//convert
				byte bResult;
				string strTemp = string.Empty;
				// Each group of 8 characters becomes one byte, and character j sets bit j, so
				// "|O|OOOOO" gives 0x05, written as "05". The length must be a multiple of 8, or
				// strSrc[i + j] runs past the end.
				for (int i = 0; i < strSrc.Length; i += 8)//8Bit
				{
					bResult = 0;
					for (int j = 0; j < 8; j++)
					{
						int nBit = 1 << j;
						if (strSrc[i + j] == '|')
							bResult |= Convert.ToByte(nBit);
					}
					strDest = string.Format("{0:X2}", bResult);//convert to hex string
					strValue += strDest;
				}
			}
			else
				if (strType.Contains('r') || strType.Contains('R'))
			{//convert
				int nStart, nEnd, nStep, nStep2;
				string strTemp = string.Empty;
				// Builds 12 × 8 = 96 cleared slots of 15 minutes each, which is 1440 minutes, one
				// full day.
				for (int i = 0; i < nRow; i++)
					strTemp += "OOOOOOOO";
				// Ranges are separated by "; ", and each has the form "hh:mm - hh:mm".
				while (strSrc != string.Empty)
				{
					int nPos = strSrc.IndexOf("; ");
					if (nPos >= 0)
					{
						strDest = strSrc.Substring(0, nPos);
						strSrc = strSrc.Substring(nPos + 2);
					}
					else
					{
						strDest = strSrc;
						strSrc = string.Empty;
					}

					nStep = nStep2 = 0;

					nPos = strDest.IndexOf(" - ");
					if (nFactor > 1)
					{
						int nPos2 = strDest.IndexOf(':');
						// The length nPos - nPos2 also takes the space before " - ", which
						// Convert.ToInt32 accepts as trailing white space.
						nStep2 = Convert.ToInt32(strDest.Substring(nPos2 + 1, nPos - nPos2));
						nStart = Convert.ToInt32(strDest.Substring(0, nPos2));
					}
					else
						nStart = Convert.ToInt32(strDest.Substring(0, nPos));

					strDest = strDest.Substring(nPos + 3);

					if (nFactor > 1)
					{
						int nPos2 = strDest.IndexOf(':');
						nStep = Convert.ToInt32(strDest.Substring(nPos2 + 1));
						nEnd = Convert.ToInt32(strDest.Substring(0, nPos2));
					}
					else
						nEnd = Convert.ToInt32(strDest.Substring(0, nPos));

					// Slot index = hours × 60 / 15 + minutes / 15. For "06:00 - 08:30" this gives
					// n1 = 24 and n2 = 32 + 2 = 34.
					int n1 = (int)(nStart / dStepWidth * nFactor + nStep2 / dStepWidth);
					int n2 = (int)(nEnd / dStepWidth * nFactor + nStep / dStepWidth);
					// Marks slots n1 up to n2 − 1, so the end time is exclusive: 06:00 - 08:30
					// sets slots 24 to 33.
					for (int i = n1; i < n2; i++)
						strTemp = strTemp.Remove(i, 1).Insert(i, "|");
				}
				// Packs the 96 slots the same way as the 'b' branch, giving 12 bytes, which is 24
				// hex characters.
				for (int i = 0; i < strTemp.Length; i += 8)//8Bit
				{
					byte bResult = 0;
					for (int j = 0; j < 8; j++)
					{
						int nBit = 1 << j;
						if (strTemp[i + j] == '|')
							bResult |= Convert.ToByte(nBit);
					}
					strDest = string.Format("{0:X2}", bResult);//convert to hex string
					strValue += strDest;
				}

			}
			return strValue;
		}

		/// <summary>
		/// Reads the source and target version numbers and picks a direction text. It leaves a_data
		/// unchanged and returns true.
		/// </summary>
		public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			int nCount = a_data.Count;
			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();
			int nVersionSource = dataManager.ExtractInt();
			int nVersionTarget = dataManager.ExtractInt();
			string strText;
			if (nVersionSource < nVersionTarget)
			{//from a lower Version to higher Version
				strText = string.Format("from a lower Version to higher Version param count={0}", nCount);
			}
			else
			{//from a higher Version to lower Version
				strText = string.Format("from a higher Version to lower Version param count={0}", nCount);
			}


			return true;//convert
		}

		/// <summary>
		/// Inverse of ConvertBitArrayToRaw. Here the type comes from a_data[2].Value and the icon
		/// from a_data[1]. Any exception, such as odd length or a non-hex digit, yields an empty
		/// value.
		/// </summary>
		public static TConvertInResult ConvertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			TConvertInResult result = new TConvertInResult();
			result.iconIndex = a_data[1].iconIndex;

			string strValue = "";
			try
			{
				strValue = a_data[0].Value;
				string strType = a_data[2].Value;
				string strTime;
				double dStepWidth = 15;
				int nFactor = 60;
				string strSrc = strValue;
				strValue = string.Empty;

				if (strType.Contains('x') || strType.Contains('X'))
				{
					strValue = strSrc;
				}
				else
					if (strType.Contains('b') || strType.Contains('B'))
				{
					// Each hex pair is decoded and its bits are emitted low bit first, so "05"
					// becomes "|O|OOOOO".
					for (int i = 0; i < strSrc.Length; i += 2)
					{
						byte bVal;
						string hexByte = strSrc.Substring(i, 2);
						bVal = Convert.ToByte(hexByte, 16);
						for (int j = 0; j < 8; j++)
						{
							int nBit = 1 << j;
							if ((bVal & nBit) > 0) strValue += "|"; else strValue += "O";
						}
					}
				}
				else
					if (strType.Contains('r') || strType.Contains('R'))
				{//convert
					bool bOldBit = false;
					int i;
					for (i = 0; i < strSrc.Length; i += 2)
					{
						byte bVal;
						string hexByte = strSrc.Substring(i, 2);
						bVal = Convert.ToByte(hexByte, 16);
						for (int j = 0; j < 8; j++)
						{
							// i counts hex characters, so the slot number is k = i / 2 × 8 + j.
							// With 15 minutes per slot, k = 24 gives 360 minutes, that is nM = 6
							// and remainder 0, shown as "06:00".
							int nM = ((i * 8 / 2) + j) * (int)dStepWidth / nFactor;
							if (nFactor > 1)
								strTime = string.Format("{0:d2}:{1:d2}", nM, ((i * 8 / 2) + j) * (int)dStepWidth % nFactor);
							else
								strTime = string.Format("{0:d2}", nM);

							int nBit = 1 << j;
							// A clear-to-set change opens a range, with "; " before every range
							// but the first. A set-to-clear change closes it with " - " and the
							// slot time. Set slots 24 to 33 therefore give "06:00 - 08:30",
							// because slot 34 is at 510 minutes.
							if ((bVal & nBit) > 0 && !bOldBit)
							{
								if (strValue != string.Empty)
									strValue += "; ";
								strValue += strTime;
							}
							else
								if ((bVal & nBit) == 0 && bOldBit)
								strValue += " - " + strTime;

							bOldBit = (bVal & nBit) > 0;
						}
					}
					// A range still open after the last bit closes at the slot just past the data.
					// For 24 hex characters that is k = 96, shown as "24:00".
					if (bOldBit)
					{
						int nM = (i * 8 / 2) * (int)dStepWidth / nFactor;
						if (nFactor > 1)
							strTime = string.Format("{0:d2}:{1:d2}", nM, (i * 8 / 2) * (int)dStepWidth % nFactor);
						else
							strTime = string.Format("{0:d2}", nM);
						strValue += " - " + strTime;
					}
				}

				result.Value = strValue;
				return result;
			}
			catch (Exception ex)
			{
				result.Value = "";
				return result;
			}
		}

		/// <summary>
		/// Chooses a plant diagram PNG from the module directory and places it as a WPF Image under
		/// "guiElement". The name splits the value into tens and last digit: 421 gives "Anl_42_1",
		/// 11 gives "Anl_1_1", and 5 gives "Anl_5_0".
		/// </summary>
		public static bool Draw_Anlage_0011(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();
			int nDowGraphicsValue = dataManager.ExtractInt();
			string strDirectory = a_applicationInfo.getAdditionalValue("ModuleDirectory").ToString();

			IOperatingMode om = (IOperatingMode)a_applicationInfo.getAdditionalValue("OperatingMode");
			// Only the service, manufacturer and admin levels count here; for them the two
			// heating-curve plant values get the "_0011" name suffix.
			bool isAdmin = om.getUserLevel() == (int)CConsts.EOperatorLevels.SERVICE
						|| om.getUserLevel() == (int)CConsts.EOperatorLevels.MANUFACTURER
						|| om.getUserLevel() == (int)CConsts.EOperatorLevels.ADMIN;

			string scrFileName;
			string strStreamScrFile;


			if (nDowGraphicsValue / 100 != 0)
			{
				//n=421
				int i1 = nDowGraphicsValue / 10;
				int i2 = nDowGraphicsValue % 10;
				scrFileName = string.Format("Anl_{0}_{1}", i1, i2);
			}
			else if (nDowGraphicsValue / 10 != 0)
			{
				//n=11
				int i1 = nDowGraphicsValue / 10;
				int i2 = nDowGraphicsValue % 10;
				scrFileName = string.Format("Anl_{0}_{1}", i1, i2);
			}
			else
			{
				scrFileName = string.Format("Anl_{0}_0", nDowGraphicsValue);
			}

			if (isAdmin)
			{
				if (nDowGraphicsValue == (int)CConsts.EAnlagen.HEATING_CURVE_SIMPLE
										|| nDowGraphicsValue == (int)CConsts.EAnlagen.HEATING_CURVE_EXPANDED
										)
					scrFileName = scrFileName + "_0011";
			}

			// The path is joined with a backslash and then split again into file name and
			// directory for CIconManager.
			strStreamScrFile = strDirectory + "\\" + scrFileName + ".png";

			Debug.WriteLine(strStreamScrFile);

			Image image = new Image();
			image.HorizontalAlignment = HorizontalAlignment.Left;
			image.VerticalAlignment = VerticalAlignment.Top;
			image.Margin = new Thickness(2);
			image.Source = CIconManager.getImage(Path.GetFileName(strStreamScrFile), Path.GetDirectoryName(strStreamScrFile));
			a_applicationInfo.setAdditionalValue("guiElement", image);

			return true;
		}

		/// <summary>
		/// Mirrors the bit order of every byte in a hex string and writes upper-case hex to
		/// strDest. Both directions map bit j to bit 7 − j, so "01" becomes "80" and "03" becomes
		/// "C0", and applying the method twice restores the input. Parse errors are rethrown.
		/// </summary>
		public static void SwapBits(bool bNormalTo5579, ref string strDest, ref string strSrc)
		{
			string hexByte = string.Empty;
			strDest = string.Empty;
			try
			{
				for (int i = 0; i < strSrc.Length; i += 2)
				{
					byte bVal;
					byte bResult = 0;
					bVal = Convert.ToByte(strSrc.Substring(i, 2), 16);
					for (int j = 0; j < 8; j++)
					{
						int nBit = bNormalTo5579 ? 1 << j : 128 >> j;
						int nTarget = bNormalTo5579 ? 128 >> j : 1 << j;
						if ((bVal & nBit) > 0) bResult |= (byte)nTarget;
					}
					hexByte = string.Format("{0:X2}", bResult);
					strDest += hexByte;
				}
			}
			catch (Exception ex) { throw ex; }
		}

		/// <summary>
		/// Parses the first item as a ushort, so text that is not a number from 0 to 65535 throws.
		/// It shows the error code dialog and writes the edited code back only on OK, but returns
		/// true in either case.
		/// </summary>
		public static CSimpleEditActionResult EditErrorCode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			CErrCodeDlg dlg = new CErrCodeDlg();

			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();
			dlg.m_ushortErrCode = Convert.ToUInt16(strValue);
			bool Result = true;
			if (Result == dlg.ShowDialog())
			{
				strValue = string.Format("{0}", (int)dlg.m_ushortErrCode);
				dataManager.InitIterator();
				dataManager.AddString(strValue, 2, 0);
			}
			return true;
		}

		/// <summary>
		/// Items in order: value, online flag, name, first parameter id. The flag read from the
		/// items is replaced by the remote-control online state. When online, the value is sent to
		/// the device before the local items are updated.
		/// </summary>
		public static CSimpleActionResult PostEditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();
			bool bOnline = dataManager.ExtractInt() != 0;

			// additional Setup
			IApplicationRemoteControl admin = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			bOnline = admin.isOnlineMode;

			string strName = dataManager.ExtractString();

			if (bOnline)
			{
				IEasyCommunicationAdapter easyCom = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication clientDeviceCommunication = easyCom.getClientDeviceCommunication();
				List<CReadWriteParameter> readParamList = new List<CReadWriteParameter>();

				string strHeader = dataManager.ExtractString();
				int nID = Int16.Parse(strHeader);
				bool allOk = true;
				int i = 0;
				// Builds seven writes with the same value at consecutive ids; a first id of 1000
				// covers ids 1000 to 1006.
				while (allOk && i < 7)
				{
					strHeader = string.Format("{0}", nID + i);
					CReadWriteParameter writeParamBit = new CReadWriteParameter() { id = strHeader, data = strValue };

					readParamList.Add(writeParamBit);
					i++;
				}
				try
				{
					clientDeviceCommunication.writeGroupAsync("PostEditBitArray", readParamList);

					byte nProgressCnt = 0;
					RWParameterErrorEnum parError = RWParameterErrorEnum.OK;
					// Blocks the calling thread, polling every 100 ms until the group reports
					// progress 100, and then clears the group.
					while (nProgressCnt < 100)
					{
						clientDeviceCommunication.getAsyncGroupState("PostEditBitArray", out parError, out nProgressCnt);
						Thread.Sleep(100);
						Trace.WriteLine("PostEditBitArray " + nProgressCnt);
					}
					clientDeviceCommunication.clearGroup("PostEditBitArray");
				}
				catch (Exception ex) { }

				string strParam = string.Format("{0}", 162);


				readParamList.Clear();
				// strHeader still holds the last id from the loop (nID + 6). The same one-item
				// list is read and then written with the same list.
				CReadWriteParameter writeParam = new CReadWriteParameter() { id = strHeader, data = "0" };
				readParamList.Add(writeParam);

				clientDeviceCommunication.readGroupAsync("readStatusGroup", readParamList);

				byte nProgressCnt2 = 0;
				RWParameterErrorEnum parError2 = RWParameterErrorEnum.OK;
				while (nProgressCnt2 < 100)
				{
					clientDeviceCommunication.getAsyncGroupState("readStatusGroup", out parError2, out nProgressCnt2);
					Thread.Sleep(100);
					Trace.WriteLine("readStatusGroup " + nProgressCnt2);
				}
				clientDeviceCommunication.clearGroup("readStatusGroup");


				clientDeviceCommunication.writeGroupAsync("writeStatusGroup", readParamList);

				nProgressCnt2 = 0;
				parError2 = RWParameterErrorEnum.OK;
				while (nProgressCnt2 < 100)
				{
					clientDeviceCommunication.getAsyncGroupState("writeStatusGroup", out parError2, out nProgressCnt2);
					Thread.Sleep(100);
					Trace.WriteLine("writeStatusGroup " + nProgressCnt2);
				}
				clientDeviceCommunication.clearGroup("writeStatusGroup");

				// The adapter is disposed once all three groups have finished.
				easyCom.Dispose();
			}

			// Copies strValue into seven consecutive items after repositioning the iterator. It
			// then resets the first item to 24 zero digits, which is 12 cleared bytes, the same
			// length ConvertBitArrayToRaw produces.
			dataManager.InitIterator();
			dataManager.MoveIterator(1);
			dataManager.MoveIterator(3);
			for (int i = 0; i < 7; i++)
			{
				dataManager.AddString(strValue, 2, 0);
			}
			dataManager.InitIterator();
			dataManager.AddString("000000000000000000000000", 2, 0);
			return true;//aktiviert postEditBitArray
		}
		/// <summary>
		/// Same item layout and online sequence as PostEditBitArray, but for a single parameter id,
		/// and the local items are not changed.
		/// </summary>
		public static CSimpleActionResult PostEditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();
			bool bOnline = dataManager.ExtractInt() != 0;

			// additional Setup
			IApplicationRemoteControl admin = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			bOnline = admin.isOnlineMode;

			string strName = dataManager.ExtractString();

			if (bOnline)
			{
				IEasyCommunicationAdapter easyCom = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication clientDeviceCommunication = easyCom.getClientDeviceCommunication();
				List<CReadWriteParameter> readParamList = new List<CReadWriteParameter>();

				string strHeader3 = dataManager.ExtractString();
				int nID3 = int.Parse(strHeader3);
				CReadWriteParameter writeParamBit3 = new CReadWriteParameter() { id = strHeader3, data = strValue };
				readParamList.Add(writeParamBit3);
				try
				{
					clientDeviceCommunication.writeGroupAsync("PostEditDay", readParamList);

					byte nProgressCnt = 0;
					RWParameterErrorEnum parError = RWParameterErrorEnum.OK;
					while (nProgressCnt < 100)
					{
						clientDeviceCommunication.getAsyncGroupState("PostEditDay", out parError, out nProgressCnt);
						Thread.Sleep(100);
						Trace.WriteLine("PostEditDay " + nProgressCnt);
					}
					clientDeviceCommunication.clearGroup("PostEditDay");
				}
				catch (Exception ex) { }
				string strParam = string.Format("{0}", 162);

				readParamList.Clear();
				CReadWriteParameter writeParam = new CReadWriteParameter() { id = strHeader3, data = "0" };
				readParamList.Add(writeParam);

				clientDeviceCommunication.readGroupAsync("readStatusGroupx", readParamList);

				byte nProgressCnt2 = 0;
				RWParameterErrorEnum parError2 = RWParameterErrorEnum.OK;
				while (nProgressCnt2 < 100)
				{
					clientDeviceCommunication.getAsyncGroupState("readStatusGroupx", out parError2, out nProgressCnt2);
					Thread.Sleep(100);
					Trace.WriteLine("readStatusGroupx" + nProgressCnt2);
				}
				clientDeviceCommunication.clearGroup("readStatusGroupx");


				clientDeviceCommunication.writeGroupAsync("writeStatusGroupx", readParamList);

				nProgressCnt2 = 0;
				parError2 = RWParameterErrorEnum.OK;
				while (nProgressCnt2 < 100)
				{
					clientDeviceCommunication.getAsyncGroupState("writeStatusGroupx", out parError2, out nProgressCnt2);
					Thread.Sleep(100);
					Trace.WriteLine("writeStatusGroupx " + nProgressCnt2);
				}
				clientDeviceCommunication.clearGroup("writeStatusGroupx");

				easyCom.Dispose();
			}

			return true;
		}

		// true == OK
		public static CSimpleEditActionResult EditStationAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			CChangeParamDlg dlg = null;
			try
			{
				dlg = new CChangeParamDlg();
			}
			catch (Exception ex)
			{
			}

			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();
			dlg.m_strName = dataManager.ExtractString();
			dlg.m_strRange = dataManager.ExtractString();


			dlg.m_nValue = Convert.ToInt32(strValue);
			dlg.m_nStart = 1;
			dlg.m_nEnd = Convert.ToInt32(dlg.m_strRange);
			bool Result = true;
			if (Result != dlg.ShowDialog())
				return false;
			strValue = string.Format("{0}", dlg.m_nValue);
			dataManager.InitIterator();
			dataManager.AddString(strValue, 2, 0);
			return true;
		}

		// true == OK
		public static CSimpleEditActionResult EditGeraetebusAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			CChangeParamDlg dlg = null;
			try
			{
				dlg = new CChangeParamDlg();
			}
			catch (Exception ex)
			{
			}

			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();
			dlg.m_strName = dataManager.ExtractString();
			dlg.m_strRange = dataManager.ExtractString();


			dlg.m_nValue = Convert.ToInt32(strValue);
			dlg.m_nStart = 1;
			dlg.m_nEnd = Convert.ToInt32(dlg.m_strRange);
			bool Result = true;
			if (Result != dlg.ShowDialog())
				return false;
			strValue = string.Format("{0}", dlg.m_nValue);
			dataManager.InitIterator();
			dataManager.AddString(strValue, 2, 0);
			return true;
		}

		/// <summary>
		/// Collects item values, parsed with English number format, into a ";" list. It stops at
		/// the first IBaseParameter named "FBDUMMY", which is not included. nIndex is kept in step
		/// with the extraction iterator. With values 11, 31, 42 and Ist5575_8 not 1, the result is
		/// "11;42".
		/// </summary>
		public static string PlantRangeCorrection(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{

			System.Globalization.CultureInfo ci;
			ci = new System.Globalization.CultureInfo("en");


			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();
			string attachaments = "";
			int nIndex = 0;

			bool bTm = Ist5575_8(a_applicationInfo) == 1;
			while (true)
			{
				try
				{
					if (a_data[nIndex] is IBaseParameter)
					{

						if (a_data[nIndex].name == "FBDUMMY")
						{
							break;
						}
					}
				}
				catch (Exception ex) { }
				string strValue = dataManager.ExtractString();
				int nValue = Int32.Parse(strValue, ci.NumberFormat);

				nIndex++;

				if (Anlagen5575_8.Contains(nValue) && !bTm) continue;

				if (attachaments == "") attachaments += strValue;
				else attachaments += ";" + strValue;
			}
			return attachaments;
		}

		/// <summary>
		/// The stored bits are mirrored for the dialog, which edits in the range 0 to 15 with
		/// factor 1/60. When the dialog sets m_bMoreThanThree, it returns true without writing.
		/// Otherwise the bits are mirrored back and stored in the first item, and cancel returns
		/// false.
		/// </summary>
		public static CSimpleEditActionResult EditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			CEditBitsDlg dlg = new CEditBitsDlg();
			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();

			SwapBits(true, ref dlg.m_strData, ref strValue);

			dlg.m_strName = dataManager.ExtractString();
			dlg.m_strUnit = dataManager.ExtractString();

			dlg.m_min = 0;
			dlg.m_max = 15;
			dlg.m_factor = 1.0 / 60.0;
			dlg.a_applicationInfo = a_applicationInfo;

			bool Result = true;
			if (Result != dlg.ShowDialog())
				return false;
			if (dlg.m_bMoreThanThree)
				return true;
			else
			{
				SwapBits(false, ref strValue, ref dlg.m_strData);
				dataManager.InitIterator();
				dataManager.AddString(strValue, 2, 0);
				return true;
			}
		}

		/// <summary>
		/// The first item is replaced by the database's current version number. When that version
		/// lies in [min, max] inclusive and both device codes are equal, nData2 is written at the
		/// repositioned item. For example, version 25 with min 20 and max 30 writes the value.
		/// </summary>
		public static CSimpleActionResult PostReadAndCheckParam(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();

			int nCurrent = dataManager.ExtractInt();
			nCurrent = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
			int nMin = dataManager.ExtractInt();
			int nMax = dataManager.ExtractInt();
			int nDeviceCode2 = dataManager.ExtractInt();
			int nData2 = dataManager.ExtractInt();
			int nDeviceCode = dataManager.ExtractInt();
			if (nCurrent >= nMin && nCurrent <= nMax && nDeviceCode == nDeviceCode2)
			{
				dataManager.InitIterator();
				dataManager.MoveIterator(3);
				dataManager.AddString(nData2, 0, 0x4004);
			}
			return true;
		}

		/// <summary>
		/// Writes the PC clock to the three parameter ids taken from items 1 to 3: hour and minute
		/// as "HHmm" (14:05 gives "1405"), day and month as "ddMM", and the four-digit year.
		/// </summary>
		public static CSimpleActionResult UhrzeitDatum(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			IEasyCommunicationAdapter easyCom = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
			IClientDeviceCommunication clientDeviceCommunication = easyCom.getClientDeviceCommunication();
			List<CReadWriteParameter> readParamList = new List<CReadWriteParameter>();

			CReadWriteParameter commPar = new CReadWriteParameter() { id = a_data[1].Value, data = string.Format("{0:d2}{1:d2}", DateTime.Now.Hour, DateTime.Now.Minute) };
			CReadWriteParameter commPar2 = new CReadWriteParameter() { id = a_data[2].Value, data = string.Format("{0:d2}{1:d2}", DateTime.Now.Day, DateTime.Now.Month) };
			CReadWriteParameter commPar3 = new CReadWriteParameter() { id = a_data[3].Value, data = string.Format("{0}", DateTime.Now.Year) };
			readParamList.Add(commPar);
			readParamList.Add(commPar2);
			readParamList.Add(commPar3);
			clientDeviceCommunication.writeGroupAsync("UhrzeitDatum", readParamList);

			byte nProgressCnt = 0;
			RWParameterErrorEnum parError = RWParameterErrorEnum.OK;
			while (nProgressCnt < 100)
			{
				clientDeviceCommunication.getAsyncGroupState("UhrzeitDatum", out parError, out nProgressCnt);
				Thread.Sleep(100);
				Trace.WriteLine("UhrzeitDatum " + nProgressCnt);
			}
			clientDeviceCommunication.clearGroup("UhrzeitDatum");

			easyCom.Dispose();

			return true;
		}


		/// <summary>
		/// Traces every item's value, then edits the first item as text. The range read from the
		/// items is replaced by the fixed list of allowed characters. Cancel returns false, and OK
		/// writes the text back.
		/// </summary>
		public static CSimpleEditActionResult EditNummer(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);

			for (int i = 0; i < a_data.Count; i++)
			{
				ITreeItem treeItem = a_data[i];
				if (treeItem != null)
				{
					Trace.WriteLine(string.Format("EditNummer({0}\n", treeItem.Value));
					int flags;
					try { flags = (int)treeItem.parameterFlags; } catch { };
				}

			}
			CChangeTextParamDlg dlg = new CChangeTextParamDlg();
			dataManager.InitIterator();
			dlg.m_strValue = dataManager.ExtractString();

			dataManager.MoveIterator(1);

			dlg.m_strName = dataManager.ExtractString();
			dlg.m_strRange = dataManager.ExtractString();
			dlg.m_strRange = "P, -, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9";

			bool Result = true;
			if (Result != dlg.ShowDialog())
				return false;
			dataManager.InitIterator();
			dataManager.AddString(dlg.m_strValue, 2, 0);
			return true;
		}

		/// <summary>
		/// Sets the global name and language code. The default database is opened with a fixed
		/// language file only if it is not already open. The current database is then closed and
		/// reopened from a file name built from a_strLanguageCode.
		/// </summary>
		public static void setLanguageFile(string a_strPath, string a_strLanguageCode)
		{
			Globals.g_strAppName = "IXRIRIO TROVIS-VIEW";
			Globals.g_strLangCode = a_strLanguageCode;

			// init the data base, if not opened
			if (!Globals.g_DefaultDBase.IsOpened())
			{
				Globals.g_DefaultDBase.m_strPath = string.Format("{0}", a_strPath);
				Globals.g_DefaultDBase.m_strLangauge = string.Format("{0}", a_strLanguageCode);
				Globals.g_DefaultDBase.m_strDataBase = string.Format("Trovis5575dll_{0}.xml", "deu");
				Globals.g_DefaultDBase.XMLOpenDB();
			}

			// close the current data base
			Globals.g_DBase.XMLCloseDB();

			// set the new data base
			Globals.g_DBase.m_strPath = string.Format("{0}", a_strPath);
			Globals.g_DBase.m_strLangauge = string.Format("{0}", a_strLanguageCode);
			Globals.g_DBase.m_strDataBase = string.Format("Trovis5575dll_{0}.xml", a_strLanguageCode);

			// open the new data base
			if (Globals.g_DBase.XMLOpenDB())
			{
				string strValue = "";
				Globals.g_DBase.XMLGetTranslatedString("DLG_SETKEYNUMBER_TITLE", ref strValue);
			}
		}

		/// <summary>
		/// Lists the names of user table "BETRIEB" for range "0..10", skipping empty names and the
		/// burnerAutomatic value. The current raw value is preselected. On OK the chosen value is
		/// written back; the method returns true even on cancel.
		/// </summary>
		public static CSimpleEditActionResult EditBetriebsart(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);

			dataManager.InitIterator();
			string strcount = string.Format("{0}", dataManager.GetCount());
			string strValue = dataManager.ExtractString();
			CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();
			CBaseUserTable baseTable;
			db.userTables.TryGetValue("BETRIEB", out baseTable);

			string[] strTextValues = baseTable.getCurrentNameColumn(0, "Value", "Name", "0..10");
			CLogParamDlg dlg = new CLogParamDlg();
			for (int i = 0; i < strTextValues.Length; i++)
			{
				if (!string.IsNullOrEmpty(strTextValues[i]))
				{
					string strName = strTextValues[i];
					double dValue = baseTable.getValueForIndex(0, "Value", i);
					if (dValue == (int)CConsts.ModeRemote.burnerAutomatic) continue;//3
					dlg.m_dataMap.Add(strName, ((int)dValue).ToString());
				}
			}
			dlg.m_strChoice = a_data[0].Value;
			dlg.m_strText = a_data[0].name;
			bool Result = true;
			dlg.ShowDialog();
			if (Result == dlg.DialogResult)
			{
				strValue = string.Format("{0}", dlg.m_strChoice);
				dataManager.InitIterator();
				dataManager.AddString(strValue, 2, 0);
			}


			return true;
		}




		/// <summary>
		/// Maps the raw integer to its "BETRIEB" table name. A value with no matching row is shown
		/// as its number, for example 7 stays "7", and any exception gives an empty value.
		/// </summary>
		public static TConvertInResult ConvertBetriebsartToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			TConvertInResult result2 = new TConvertInResult();
			result2.iconIndex = -1;
			string stResult = "";
			try
			{
				CDataManager dataManager2 = new CDataManager(a_data);
				dataManager2.InitIterator();
				int nValueTemp = dataManager2.ExtractInt();

				result2.Value = nValueTemp.ToString();//convert


				CBaseDatabase dbTemp = (CBaseDatabase)a_applicationInfo.getDatabase();
				CBaseUserTable baseTableTemp;
				dbTemp.userTables.TryGetValue("BETRIEB", out baseTableTemp);


				string[] strTextsTemp = baseTableTemp.getCurrentNameColumn(0, "Value", "Name", "0..10");
				for (int i = 0; i < strTextsTemp.Length; i++)
				{
					if (!string.IsNullOrEmpty(strTextsTemp[i]))
					{
						string strName = strTextsTemp[i];
						double dValue = baseTableTemp.getValueForIndex(0, "Value", i);

						if (nValueTemp == dValue)
						{
							result2.Value = strName;//convert
							break;
						}

					}
				}
				return result2;//convert
			}
			catch (Exception ex)
			{
				result2.Value = "";//convert
				return result2;//convert
			}
		}

		/// <summary>
		/// Reverse of ConvertBetriebsartToProcessed by exact, case-sensitive name match. Text that
		/// matches no name, including a plain number, is returned unchanged.
		/// </summary>
		public static string ConvertBetriebsartToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			string strValue = "";

			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();

			strValue = dataManager.ExtractString();

			CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();
			CBaseUserTable baseTable;
			db.userTables.TryGetValue("BETRIEB", out baseTable);


			string[] strTextValues = baseTable.getCurrentNameColumn(0, "Value", "Name", "0..10");
			for (int i = 0; i < strTextValues.Length; i++)
			{
				if (!string.IsNullOrEmpty(strTextValues[i]))
				{
					string strName = strTextValues[i];
					double dValue = baseTable.getValueForIndex(0, "Value", i);
					if (strName == strValue)
					{
						return ((int)dValue).ToString();//convert
					}
				}
			}
			return strValue;//convert
		}

		/// <summary>
		/// Like EditStationAddress, but both limits come from the items: value, name, start, end. A
		/// dialog construction failure is shown in a message box.
		/// </summary>
		public static CSimpleActionResult View4EditValueDlg(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);
			CChangeParamDlg dlg = null;
			try
			{
				dlg = new CChangeParamDlg();
			}
			catch (Exception ex)
			{
				MessageBox.Show("EditStationAddress \r\n" + ex.Message);
			}

			dataManager.InitIterator();
			string strValue = dataManager.ExtractString();
			dlg.m_strName = dataManager.ExtractString();
			string strStart = dataManager.ExtractString();
			string strEnd = dataManager.ExtractString();


			dlg.m_nValue = Convert.ToInt32(strValue);
			dlg.m_nStart = Convert.ToInt32(strStart);
			dlg.m_nEnd = Convert.ToInt32(strEnd);
			bool Result = true;
			if (Result != dlg.ShowDialog())
				return false;
			strValue = string.Format("{0}", dlg.m_nValue);
			dataManager.InitIterator();
			dataManager.AddString(strValue, 2, 0);
			return true;
		}

		/// <summary>
		/// Sets m_writeDeviceCommand only when the sender's full runtime type name is the write
		/// command class; every other sender resets it. Because the match is on a type-name string,
		/// moving that class to another namespace stops it matching.
		/// </summary>
		public static void OnWriteParam(object sender, CCommunicationCommandStartEventArgs ev)
		{
			m_writeDeviceCommand = false;
			string strType = sender.GetType().ToString();

			if (strType == "IXRIRIO.TrovisView4Logic.CTV4ReadCommunicationCommand")
			{
				Trace.WriteLine(strType);
			}
			else
					if (strType == "IXRIRIO.TrovisView4Logic.CTV4WriteCommunicationCommand")
			{
				Trace.WriteLine(strType);
				m_writeDeviceCommand = true;
			}
		}

		/// <summary>
		/// Static flags set by the three communication event handlers in this class.
		/// </summary>
		public static bool m_writeDeviceCommand = false;
		public static bool m_readWholeDeviceCommand = false;
		/// <summary>
		/// A read of more than 100 parameters counts as a whole-device read, so 101 sets the flag
		/// and exactly 100 clears it.
		/// </summary>
		public static void OnReadParams(object sender, CParameterCommunicationEventArgs ev)
		{
			m_writeDeviceCommand = false;
			if (ev.communicationParameters.Count > 100)
				m_readWholeDeviceCommand = true; else m_readWholeDeviceCommand = false;
		}

		public static void OnWriteParams(object sender, CParameterCommunicationEventArgs ev)
		{
			m_writeDeviceCommand = true;
			m_readWholeDeviceCommand = false;
		}

		/// <summary>
		/// Compares versions by integer division by 10. For example 23 and 27 give true, 19 and 20
		/// give false, and −5 and 5 give true, since both divide to 0.
		/// </summary>
		public static bool SameDecade(int nVer1, int nVer2)
		{
			return nVer1 / 10 == nVer2 / 10;
		}


		// true == OK
		public static CSimpleEditActionResult EditFunction(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager dataManager = new CDataManager(a_data);

			CBaseFunctionTable dispatcher = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable;
			IBaseParameter parameter = a_data[0] as IBaseParameter;


			string viable = dispatcher.dispatchReturnOneCall(2011, null, parameter.id, null);
			String[] viableV = viable.Split(';');

			dataManager.InitIterator();

			string strValue = string.Format("{0}", dataManager.GetCount());
			strValue = dataManager.ExtractString();

			CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();
			CBaseUserTable baseTable;
			db.userTables.TryGetValue("AA_FUNCTIONS", out baseTable);


			string[] strTextValues = baseTable.getCurrentNameColumn(0, "Value", "Name", "0..14");
			CComboEditDlg dlg = new CComboEditDlg();
			for (int i = 0; i < strTextValues.Length; i++)
			{
				if (!string.IsNullOrEmpty(strTextValues[i]))
				{
					string strName = strTextValues[i];
					double dValue = baseTable.getValueForIndex(0, "Value", i);
					if (!viableV.Contains(((int)dValue).ToString()))
						continue;
					dlg.m_dataMap.Add(strName, ((int)dValue).ToString());
				}
			}




			if (viableV.Contains(a_data[0].Value))
				dlg.m_strChoice = a_data[0].Value;
			dlg.m_strText = a_data[0].name;
			bool Result = true;
			dlg.ShowDialog();

			if (Result == dlg.DialogResult)
			{
				strValue = string.Format("{0}", dlg.m_strChoice);
				dataManager.InitIterator();
				dataManager.AddString(strValue, 2, 0);

				return true;
			}
			else
				return false;

		}

		/// <summary>
		/// Same name lookup as ConvertBetriebsartToProcessed, but on "AA_FUNCTIONS", with the
		/// allowed list taken for a_data[1]. iconIndex becomes 0 when the raw value is not allowed,
		/// and −1 otherwise.
		/// </summary>
		public static TConvertInResult ConvertFunctionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			TConvertInResult result2 = new TConvertInResult();
			result2.iconIndex = -1;
			string stResult = "";
			try
			{
				CDataManager dataManager2 = new CDataManager(a_data);
				dataManager2.InitIterator();

				CBaseFunctionTable dispatcherToplevel = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable;
				IBaseParameter parameter = a_data[1] as IBaseParameter;
				string viable = dispatcherToplevel.dispatchReturnOneCall(2011, null, parameter.id, null);
				String[] viableV = viable.Split(';');




				int nValueTemp = dataManager2.ExtractInt();

				result2.Value = nValueTemp.ToString();//convert
				result2.iconIndex = viableV.Contains(result2.Value) ? -1 : 0;


				CBaseDatabase dbTemp = (CBaseDatabase)a_applicationInfo.getDatabase();
				CBaseUserTable baseTableTemp;
				dbTemp.userTables.TryGetValue("AA_FUNCTIONS", out baseTableTemp);


				string[] strTextsTemp = baseTableTemp.getCurrentNameColumn(0, "Value", "Name", "0..14");
				for (int i = 0; i < strTextsTemp.Length; i++)
				{
					if (!string.IsNullOrEmpty(strTextsTemp[i]))
					{
						string strName = strTextsTemp[i];
						double dValue = baseTableTemp.getValueForIndex(0, "Value", i);

						if (nValueTemp == dValue)
						{
							result2.Value = strName;//convert
							break;
						}

					}
				}
				return result2;//convert
			}
			catch (Exception ex)
			{
				result2.Value = "";//convert
				return result2;//convert
			}
		}

		/// <summary>
		/// Reverse name-to-value lookup in "AA_FUNCTIONS"; text with no matching name is returned
		/// unchanged.
		/// </summary>
		public static string ConvertFunctionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			string strValue = "";

			CDataManager dataManager = new CDataManager(a_data);
			dataManager.InitIterator();

			strValue = dataManager.ExtractString();

			CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();
			CBaseUserTable baseTable;
			db.userTables.TryGetValue("AA_FUNCTIONS", out baseTable);


			string[] strTextValues = baseTable.getCurrentNameColumn(0, "Value", "Name", "0..14");
			for (int i = 0; i < strTextValues.Length; i++)
			{
				if (!string.IsNullOrEmpty(strTextValues[i]))
				{
					string strName = strTextValues[i];
					double dValue = baseTable.getValueForIndex(0, "Value", i);
					if (strName == strValue)
					{
						return ((int)dValue).ToString();//convert
					}
				}
			}
			return strValue;//convert
		}
	}
}

/*
 * Static callbacks for a device configuration tool. They convert day schedules and bit arrays
 * between '|'/'O' text or "hh:mm - hh:mm" intervals and a packed hex form, open edit dialogs for
 * single parameters, push edited values to a connected device, and run a check before the whole
 * device is written. Most handlers wrap their IList<ITreeItem> in CDataManager, reset its
 * iterator, extract values in a fixed order, and after a confirmed dialog reset the iterator again
 * and write back with AddString. Device traffic uses the communication adapter taken from the
 * application info: a named group is started asynchronously, polled every 100 ms until it reports
 * 100 percent, and then cleared. Static flags record the kind of the last read or write command,
 * and a nested class holds a shared language resource manager.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.Trovis55xx;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;



using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Windows;
using Microsoft.Win32;

namespace IXRIRIO.Trovis5573_3_TV4
{
	//******************************************************************************************
	//* Definition of the Main entry point of this library.
	/// <summary>
	/// Main entry point of this library
	/// </summary>
	//******************************************************************************************
    public class CMain
    {
		//------------------------------------------------------------------------------------------
		// This section contains various callback functions. Please refer to the SdcDesign document
		// to obtain a list of options available for various fields.
		//------------------------------------------------------------------------------------------


		
		//------------------------------------------------------------------------------------------
		// This is the conversion function mentioned in the correspoding field of the database
		//------------------------------------------------------------------------------------------
		public static string ConvertBitArrayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// Items 1 and 2 hold the value and its format string, so the list needs at least three
			// entries or the indexer throws.
			string outData = a_data[1].ToString();
			string strFormat = a_data[2].ToString();
			string outStr;

			// Twelve bytes of eight slots give 96 slots; at 15 minutes each and 60 minutes per
			// hour they cover one day (96 × 15 = 1440 minutes).
			int nNrDayIntervals = 12;
			double dMinuten = 15.0;
			int nHourMin = 60;
			// Write in Raw format
			string strIn = outData;
			// Native format
			outData = string.Empty;

			// The format string picks the branch by the letter it contains, checked in the order
			// x, b, r; a format containing none of them returns the empty string.
			if (strFormat.Contains('x') || strFormat.Contains('X'))
			{
				// Hex format passes the input through unchanged.
				outData = strIn;
			}
			else if (strFormat.Contains('b') || strFormat.Contains('B'))
			{
				byte btVal;
				string strbl = string.Empty;

				// Each run of eight characters becomes one byte, and character nb sets bit nb, so
				// the leftmost character is bit 0. Example: "|O|OOOOO" sets bits 0 and 2, giving
				// 0x05 and the text "05". The input length must be a multiple of eight, otherwise
				// strIn[ni + nb] reads past the end and throws.
				for (int ni = 0; ni < strIn.Length; ni += 8)
				{
					btVal = 0;
					for (int nb = 0; nb < 8; nb++)
					{
						int mask = (1 << nb);
						if (strIn[ni + nb] == '|')
							btVal = (byte)(btVal | Convert.ToByte(mask));
					}
					outStr = string.Format("{0:X2}", btVal);
					// strbl stays empty, so the hex pairs are joined with no separator; sixteen
					// characters give four hex digits.
					outData = outData + strbl + outStr;
				}
			}
			else if (strFormat.Contains('r') || strFormat.Contains('R'))
			{
				// nSt and nMt are the start hour and minute of one interval, nEt and nEm the end
				// hour and minute.
				int nSt = 0, nMt = 0, nEt = 0, nEm = 0;
				string out24h = string.Empty;
				// The day starts as 96 'O' slots; the intervals parsed below switch slots to '|'.
				for (int ni = 0; ni < nNrDayIntervals; ++ni)
					out24h += "OOOOOOOO";

				// The input is a list of intervals such as "06:00 - 08:30; 17:00 - 22:00", split
				// on "; ". Each pass takes one interval off the front until nothing is left; an
				// empty input leaves all 96 slots clear.
				while (strIn != string.Empty)
				{
					int ncp = strIn.IndexOf("; ");
					if (ncp >= 0)
					{
						outStr = strIn.Substring(0, ncp);
						strIn = strIn.Substring(ncp + 2);
					}
					else
					{
						outStr = strIn;
						strIn = string.Empty;
					}
					// Minutes are reset for each interval so they never carry over from the one
					// before.
					nMt = nEm = 0;

					// ncp marks the " - " between start and end time; an interval without it gives
					// -1 and the Substring calls below throw.
					ncp = outStr.IndexOf(" - ");

					// nHourMin is fixed at 60 above, so the hour:minute parsing is the path taken.
					if (nHourMin > 1)
					{
						int npp = outStr.IndexOf(':');
						// For "06:00 - 08:30" npp is 2 and ncp is 5, so this reads the three
						// characters "00 "; Convert.ToInt32 accepts the trailing space and gives
						// 0.
						nMt = Convert.ToInt32(outStr.Substring(npp + 1, ncp - npp));
						nSt = Convert.ToInt32(outStr.Substring(0, npp));
					}
					else
						nSt = Convert.ToInt32(outStr.Substring(0, ncp));

					// Dropping the start time and the separator leaves the end time, e.g. "08:30".
					outStr = outStr.Substring(ncp + 3);

					if (nHourMin > 1)
					{
						int npp = outStr.IndexOf(':');
						nEm = Convert.ToInt32(outStr.Substring(npp + 1));
						nEt = Convert.ToInt32(outStr.Substring(0, npp));
					}
					else
						nEt = Convert.ToInt32(outStr.Substring(0, ncp));

					// The slot index is hours × 4 plus minutes / 15, truncated. Tracing 06:00 -
					// 08:30: nsa = 6 / 15.0 × 60 + 0 = 24 and nea = 8 / 15.0 × 60 + 30 / 15 = 34,
					// so slots 24 to 33 are set. Minutes that are not a multiple of 15 fall to the
					// slot they lie in.
					int nsa = (int)((nSt / dMinuten) * nHourMin + nMt / dMinuten);
					int nea = (int)((nEt / dMinuten) * nHourMin + nEm / dMinuten);

					// The end slot is exclusive; an end of 24:00 gives 96, the array length, while
					// any later end makes Remove throw on an index past the string.
					for (int ni = nsa; ni < nea; ++ni)
						out24h = out24h.Remove(ni, 1).Insert(ni, "|");
				}
				// The 96 slots are packed into 12 bytes with the same bit order as the b branch.
				// In the trace above slots 24 to 31 make byte 3 0xFF and slots 32 and 33 make byte
				// 4 0x03, so the 24-digit result has "FF03" at character positions 6 to 9.
				for (int ni = 0; ni < out24h.Length; ni += 8)
				{
					byte bytVal = 0;
					for (int nb = 0; nb < 8; ++nb)
					{
						int mask = (1 << nb);
						if (out24h[ni + nb] == '|')
							bytVal = (byte)(bytVal | Convert.ToByte(mask));
					}
					outStr = string.Format("{0:X2}", bytVal);
					// Unlike the b branch the packing always covers exactly 96 slots, so the
					// result is always 24 hex digits.
					outData = outData + outStr;
				}
			}
			return outData;
		}


		/// <summary>
		/// The two ints are extracted in order from the data; the comparison only picks a text, and
		/// true is returned on both paths.
		/// </summary>
		public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			string outData;
			int count = a_data.Count;
			CDataManager cdm = new CDataManager(a_data);
			cdm.InitIterator();

			int aVon = cdm.ExtractInt();
			int aAuf = cdm.ExtractInt();

			if (aVon < aAuf)
			{
				outData = string.Format("from a lower Version to higher Version param count={0}", count);
			}
			else
			{
				outData = string.Format("from a higher Version to lower Version param count={0}", count);
			}

			return true;
		}


		//------------------------------------------------------------------------------------------
		// This is the conversion function mentioned in the correspoding field of the database
		//------------------------------------------------------------------------------------------
		public static string ConvertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// Reverses ConvertBitArrayToRaw: the hex text in item 1 becomes '|'/'O' bits or a list
			// of time intervals, as chosen by the format in item 2.
			string outData = "";


			try
			{
				// Convert from the format to native format
				outData = a_data[1].Value;
				string strFormat = a_data[2].Value;
				string outStr;

				double dMinuten = 15.0;
				int nHourMin = 60;

				// Write in Raw format
				string strIn = outData;
				// Native format
				outData = string.Empty;

				if (strFormat.Contains('x') || strFormat.Contains('X'))
				{
				}
				else if (strFormat.Contains('b') || strFormat.Contains('B'))
				{
					// Each hex pair becomes eight characters with bit 0 first, so "05" gives
					// "|O|OOOOO", the reverse of the b branch in ConvertBitArrayToRaw. An odd
					// length or a non-hex pair throws and lands in the catch below.
					for (int nInd = 0; nInd < strIn.Length; nInd += 2)
					{
						byte bytVal;
						string strbl = strIn.Substring(nInd, 2);

						bytVal = Convert.ToByte(strbl, 16);

						for (int ni = 0; ni < 8; ni++)
						{
							int mask = (1 << ni);
							if ((bytVal & mask) > 0)
								outData += "|";
							else
								outData += "O";
						}
					}
				}
				else if (strFormat.Contains('r') || strFormat.Contains('R'))
				{
					// vorhanden holds whether the previous slot was set, so a change from clear to
					// set opens an interval and a change from set to clear closes it.
					bool vorhanden = false;
					int nInd;
					for (nInd = 0; nInd < strIn.Length; nInd += 2)
					{
						byte byVal;
						string strbl = strIn.Substring(nInd, 2);

						byVal = Convert.ToByte(strbl, 16);

						for (int nb = 0; nb < 8; nb++)
						{
							int nValue;
							// nInd counts hex characters, so nInd × 8 / 2 is the byte index × 8
							// and adding nb gives the slot number. Its start time is slot × 15
							// minutes, shown as minutes / 60 and minutes % 60; slot 34 gives 510
							// minutes, "08:30".
							nValue = (nInd * 8 / 2 + nb) * (int)dMinuten / nHourMin;

							if (nHourMin > 1)
								outStr = string.Format("{0:d2}:{1:d2}", nValue, (nInd * 8 / 2 + nb) * (int)dMinuten % nHourMin);
							else
								outStr = string.Format("{0:d2}", nValue);

							int mask = (1 << nb);

							// A set bit after a clear one appends this slot's start time, preceded
							// by "; " when an interval is already written; a clear bit after a set
							// one appends " - " and this slot's start, which is where the interval
							// ends.
							if (((byVal & mask) > 0) && !vorhanden)
							{
								if (outData != string.Empty) outData += "; ";
								outData += outStr;
							}
							else
								if (((byVal & mask) == 0) & vorhanden)
								outData = outData + " - " + outStr;

							// The state is updated after every bit, so it runs across byte
							// boundaries and an interval may span several bytes.
							vorhanden = ((byVal & mask) > 0);
						}
					}
					// An interval still open after the last byte is closed at the end of the
					// array. With 24 hex digits nInd ends at 24, giving slot 96, 1440 minutes and
					// "24:00". Bytes 3 = FF and 4 = 03 give "06:00 - 08:30", matching the raw
					// example.
					if (vorhanden)
					{
						int nValue;
						nValue = nInd * 8 / 2 * (int)dMinuten / nHourMin;
						if (nHourMin > 1)
							outStr = string.Format("{0:d2}:{1:d2}", nValue, nInd * 8 / 2 * (int)dMinuten % nHourMin);
						else
							outStr = string.Format("{0:d2}", nValue);
						outData = outData + " - " + outStr;
					}
				}
				return outData;
			}
			catch (System.Exception ex)
			{
				// Any parse failure shows the message, stack trace and the first three data
				// values, and an empty string is returned.
				System.Windows.MessageBox.Show(ex.Message + " : " + ex.StackTrace + "\r\n UserData: " + a_data[0].Value + "\r\n" + a_data[1].Value + "\r\n" + a_data[2].Value);
				return "";
			}
		}

		/// <summary>
		/// Mirrors the bit order of each byte in a hex string, moving bit nb to bit 7 - nb. Both
		/// values of bNormalTo5579 give the same mirror; only the bit scan runs from opposite ends.
		/// Example: "05" (bits 0 and 2) becomes "A0" (bits 7 and 5), and mirroring "A0" again gives
		/// "05".
		/// </summary>
		public static void SwapBits(bool bNormalTo5579, ref string strDest, ref string strSrc)
		{
			string outStr = string.Empty;
			// strDest is cleared first, so after a failure partway it holds only the bytes
			// converted before the bad pair.
			strDest = string.Empty;
			try
			{
				for (int ni = 0; ni < strSrc.Length; ni += 2)
				{
					byte btVal;
					byte btRes = 0;
					btVal = Convert.ToByte(strSrc.Substring(ni, 2), 16);

					for (int nb = 0; nb < 8; nb++)
					{
						int mask = bNormalTo5579 ? (1 << nb) : (0x80 >> nb);
						int maskDest = bNormalTo5579 ? (0x80 >> nb) : (1 << nb);
						if ((btVal & mask) > 0)
							btRes = (byte)(btRes | maskDest);
					}
					outStr = string.Format("{0:X2}", btRes);
					strDest = strDest + outStr;
				}
			}
			catch (System.Exception ex)
			{
				// An odd length or a non-hex pair is reported in a message box, not thrown to the
				// caller.
				System.Windows.MessageBox.Show(ex.Message + ":\r\n" + strSrc + ":\r\n" + ex.StackTrace);
			}
		}

		/// <summary>
		/// Shows the error-code dialog for the first data value, which must parse as an unsigned
		/// 16-bit number (0 to 65535) or Convert.ToUInt16 throws.
		/// </summary>
		public static CSimpleEditActionResult EditErrorCode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);
			CErrCodeDlg dlg = new CErrCodeDlg();


			cdm.InitIterator();
			string val = cdm.ExtractString();

			dlg.m_ushortErrCode = Convert.ToUInt16(val);

			// Only a confirmed dialog writes the number back, after the iterator is reset; true is
			// returned either way.
			if (true == (bool)dlg.ShowDialog())
			{
				string tmpStr = string.Format("{0}", dlg.m_ushortErrCode);

				cdm.InitIterator();
				cdm.AddString(tmpStr, 2, 0);
			}
			return true;
		}

		/// <summary>
		/// Stores an edited bit array. When online it writes the value to seven consecutive device
		/// parameters and then reads and writes back one status parameter; in both modes it then
		/// adds the value to the data items and finally adds a zero string after resetting the
		/// iterator.
		/// </summary>
		public static CSimpleActionResult PostEditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);

			cdm.InitIterator();
			// Data order is value, an int flag, an items string and, when online, the start
			// parameter id; each extraction advances the iterator, so this order must be kept.
			string wert = cdm.ExtractString();
			bool bold = cdm.ExtractInt() != 0 ? true : false;

			// The online flag comes from the object stored under "ApplicationRemoteControl" in the
			// application info.
			IApplicationRemoteControl arc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			bool bOnline = arc.isOnlineMode;

			string strItems = cdm.ExtractString();


			// Write the bitarray to the device
			if (bOnline)
			{
				IEasyCommunicationAdapter commAd = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication commDevice = commAd.getClientDeviceCommunication();

				// The parameterlist
				List<CReadWriteParameter> rwp = new List<CReadWriteParameter>();

				string strPar = cdm.ExtractString();
				// Int16.Parse limits the start id to -32768..32767 and throws on text that is not
				// a plain integer.
				int nStart = Int16.Parse(strPar);
				bool bWorking = true;
				int i = 0;
				// Builds ids nStart to nStart + 6, each carrying the same value; with nStart 100
				// the ids are "100" to "106".
				while (bWorking && i < 7)
				{
					strPar = string.Format("{0}", nStart + i);
					CReadWriteParameter parameterack = new CReadWriteParameter() { id = strPar, data = wert };
					rwp.Add(parameterack);
					i++;
				}

				try
				{
					// The group write runs asynchronously; polling getAsyncGroupState every 100 ms
					// blocks this thread until the group reports 100 percent, after which the
					// group is cleared.
					commDevice.writeGroupAsync("PostEditBitArray", rwp);
					byte percentwc = 0;
					RWParameterErrorEnum rwErrorsWC = RWParameterErrorEnum.OK;
					while (percentwc < 100)
					{
						commDevice.getAsyncGroupState("PostEditBitArray", out rwErrorsWC, out percentwc);
						System.Threading.Thread.Sleep(100);
					}
					commDevice.clearGroup("PostEditBitArray");
				}
				catch (Exception exa)
				{
				}

				// Send ACK
				string strPar162 = string.Format("{0}", 162);
				rwp.Clear();

				// strPar still holds the last id formatted in the loop, nStart + 6, so this single
				// parameter is the last of the seven.
				CReadWriteParameter parameterack1 = new CReadWriteParameter() { id = strPar, data = "0" };
				rwp.Add(parameterack1);

				// The parameter is read first, and the same list, now holding the read data, is
				// written back under a second group name.
				commDevice.readGroupAsync("readStatusGroup", rwp);

				byte percent = 0;
				RWParameterErrorEnum rwErrors = RWParameterErrorEnum.OK;
				while (percent < 100)
				{
					commDevice.getAsyncGroupState("readStatusGroup", out rwErrors, out percent);
					System.Threading.Thread.Sleep(100);
				}
				commDevice.clearGroup("readStatusGroup");
				commDevice.writeGroupAsync("writeStatusGroup", rwp);
				percent = 0;
				rwErrors = RWParameterErrorEnum.OK;
				while (percent < 100)
				{
					commDevice.getAsyncGroupState("writeStatusGroup", out rwErrors, out percent);
					System.Threading.Thread.Sleep(100);
				}
				commDevice.clearGroup("writeStatusGroup");
				// The adapter is disposed after the last group is cleared and is not used again in
				// this call.
				commAd.Dispose();
			}

			// In both modes the value is then added to the data: after MoveIterator(1) and
			// MoveIterator(3) the same value is added seven times.
			cdm.InitIterator();
			cdm.MoveIterator(1);
			cdm.MoveIterator(3);


			for (int ni = 0; ni < 7; ni++)
			{
				cdm.AddString(wert, 2, 0);
			}


			// Set all the other bitarray parameter to 0
			cdm.InitIterator();
			// Twenty-four zeros are twelve zero bytes in the hex layout ConvertBitArrayToRaw
			// produces.
			cdm.AddString("000000000000000000000000", 2, 0);

			return true;
		}

		/// <summary>
		/// Same flow as PostEditBitArray for one parameter: when online the value goes to the
		/// parameter whose id follows in the data, and that parameter is then read and written
		/// back; no data item is changed here.
		/// </summary>
		public static CSimpleActionResult PostEditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);

			cdm.InitIterator();
			string wert = cdm.ExtractString();
			bool bold = cdm.ExtractInt() != 0 ? true : false;

			IApplicationRemoteControl arc = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
			bool bOnline = arc.isOnlineMode;

			string strItems = cdm.ExtractString();


			// Write the bitarray to the device
			if (bOnline)
			{
				IEasyCommunicationAdapter commAd = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication commDevice = commAd.getClientDeviceCommunication();

				// The parameterlist
				List<CReadWriteParameter> rwp = new List<CReadWriteParameter>();

				string strPar = cdm.ExtractString();
				// int.Parse only checks that the id is numeric; the id text itself is what is
				// sent.
				int nStart = int.Parse(strPar);

				CReadWriteParameter parameterack = new CReadWriteParameter() { id = strPar, data = wert };
				rwp.Add(parameterack);

				try
				{
					commDevice.writeGroupAsync("PostEditDay", rwp);
					byte percentwc = 0;
					RWParameterErrorEnum rwErrorsWC = RWParameterErrorEnum.OK;
					while (percentwc < 100)
					{
						commDevice.getAsyncGroupState("PostEditDay", out rwErrorsWC, out percentwc);
						System.Threading.Thread.Sleep(100);
					}
					commDevice.clearGroup("PostEditDay");
				}
				catch (Exception exa)
				{
				}

				// Send ACK
				string strPar162 = string.Format("{0}", 162);
				rwp.Clear();

				parameterack = new CReadWriteParameter() { id = strPar, data = "0" };
				rwp.Add(parameterack);

				// Group names here end in x, so they differ from the names PostEditBitArray uses.
				commDevice.readGroupAsync("readStatusGroupx", rwp);

				byte percent = 0;
				RWParameterErrorEnum rwErrors = RWParameterErrorEnum.OK;
				while (percent < 100)
				{
					commDevice.getAsyncGroupState("readStatusGroupx", out rwErrors, out percent);
					System.Threading.Thread.Sleep(100);
				}
				commDevice.clearGroup("readStatusGroupx");
				commDevice.writeGroupAsync("writeStatusGroupx", rwp);
				percent = 0;
				rwErrors = RWParameterErrorEnum.OK;
				while (percent < 100)
				{
					commDevice.getAsyncGroupState("writeStatusGroupx", out rwErrors, out percent);
					System.Threading.Thread.Sleep(100);
				}
				commDevice.clearGroup("writeStatusGroupx");
				commAd.Dispose();
			}
			return true;
		}

		/// <summary>
		/// Lets the user edit an integer between 1 and the number held in the third data item; data
		/// order is value, name, range.
		/// </summary>
		public static CSimpleEditActionResult EditStationAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);


			CChangeParamDlg dlg = null;
			try
			{
				dlg = new CChangeParamDlg();
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("EditStationAddress \r\n" + ex.Message);
			}


			cdm.InitIterator();
			string val = cdm.ExtractString();
			dlg.m_strName = cdm.ExtractString();
			dlg.m_strRange = cdm.ExtractString();

			// Value and range must both be plain integers, otherwise Convert.ToInt32 throws before
			// the dialog opens.
			dlg.m_nValue = Convert.ToInt32(val);
			dlg.m_nStart = 1;
			dlg.m_nEnd = Convert.ToInt32(dlg.m_strRange);

			// Cancel returns false and leaves the data unchanged; on OK the new number is written
			// back after the iterator is reset.
			if (false == (bool)dlg.ShowDialog())
				return false;
			val = string.Format("{0}", dlg.m_nValue);

			cdm.InitIterator();
			cdm.AddString(val, 2, 0);
			return true;
		}
		/// <summary>
		/// Same dialog, data order and limits as EditStationAddress, with its own message text if
		/// the dialog cannot be created.
		/// </summary>
		public static CSimpleEditActionResult EditGeraetebusAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);


			CChangeParamDlg dlg = null;
			try
			{
				dlg = new CChangeParamDlg();
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("EditGeraetebusAddress \r\n" + ex.Message);
			}


			cdm.InitIterator();
			string val = cdm.ExtractString();
			dlg.m_strName = cdm.ExtractString();
			dlg.m_strRange = cdm.ExtractString();

			dlg.m_nValue = Convert.ToInt32(val);
			dlg.m_nStart = 1;
			dlg.m_nEnd = Convert.ToInt32(dlg.m_strRange);

			if (false == (bool)dlg.ShowDialog())
				return false;

			val = string.Format("{0}", dlg.m_nValue);

			cdm.InitIterator();
			cdm.AddString(val, 2, 0);
			return true;
		}

		/// <summary>
		/// The stored hex value is bit-mirrored by SwapBits before the dialog sees it and mirrored
		/// back afterwards, so the dialog works in the reversed bit order while the data keeps the
		/// stored one.
		/// </summary>
		public static CSimpleEditActionResult EditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);

			CEditBitsDlg dlg = new CEditBitsDlg();

			cdm.InitIterator();
			string val = cdm.ExtractString();
			SwapBits(true, ref dlg.m_strData, ref val);
			dlg.m_strName = cdm.ExtractString();
			dlg.m_strUnit = cdm.ExtractString();
			// The range 0 to 15 and the factor 1/60 are handed to the dialog as fixed values.
			dlg.m_min = 0.0;
			dlg.m_max = 15.0;
			dlg.m_factor = 1/60d;

			dlg.a_applicationInfo = a_applicationInfo;

			if (false == (bool)dlg.ShowDialog())
				return false;

			// When the dialog sets m_bMoreThanThree nothing is written back, and the method still
			// returns true.
			if (dlg.m_bMoreThanThree)
			{
			}
			else
			{
				SwapBits(false, ref val, ref dlg.m_strData);
				cdm.InitIterator();
				cdm.AddString(val, 2, 0);
			}
			return true;
		}

		/// <summary>
		/// Stores a new value only when the database version and a model value match the limits
		/// read from the data.
		/// </summary>
		public static CSimpleActionResult PostReadAndCheckParam(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);
			cdm.InitIterator();
			// Check whether the version is available in the sdd
			int sdcVersion = cdm.ExtractInt();
			// The first int is extracted only to advance the iterator; its value is replaced by
			// the database's current version number.
			sdcVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
			int minVersion = cdm.ExtractInt();
			int maxVersion = cdm.ExtractInt();
			int plantValue = cdm.ExtractInt();
			// now the new value for this part
			int protValue = cdm.ExtractInt();
			int model = cdm.ExtractInt();

			{

				// The new value is stored only when the version lies in [minVersion, maxVersion],
				// both ends included, and model equals plantValue. Example: version 190 with
				// limits 185 and 199 passes, version 200 does not.
				if ((sdcVersion >= minVersion) && (sdcVersion <= maxVersion) && (model == plantValue))
				{
					// n have to assign this value into the main part
					cdm.InitIterator();
					// Proper format for Trovis5573
					cdm.MoveIterator(3);
					// The value is added after skipping three items, with 0x4004 passed as given
					// to AddString.
					cdm.AddString(protValue, 0, 0x4004);
				}
			}

			return true;
		}

		/// <summary>
		/// Writes the PC clock to the device through the three parameter ids in data items 1 to 3;
		/// it does not check online mode and changes no data item.
		/// </summary>
		public static CSimpleActionResult UhrzeitDatum(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{

			// Get the value of current time and program it in TVIEW using SdcCom commands
			IEasyCommunicationAdapter commAd = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
			IClientDeviceCommunication commDevice = commAd.getClientDeviceCommunication();

			List<CReadWriteParameter> rwp = new List<CReadWriteParameter>();

			// Time and date are two two-digit fields each: hour 9 minute 5 gives "0905", day 3 of
			// month 7 gives "0307"; the year is sent as its full number.
			CReadWriteParameter parameterTime = new CReadWriteParameter() { id = a_data[1].Value, data = string.Format("{0:d2}{1:d2}", DateTime.Now.Hour, DateTime.Now.Minute) };
			CReadWriteParameter parameterDate = new CReadWriteParameter() { id = a_data[2].Value, data = string.Format("{0:d2}{1:d2}", DateTime.Now.Day, DateTime.Now.Month) };
			CReadWriteParameter parameterYear = new CReadWriteParameter() { id = a_data[3].Value, data = DateTime.Now.Year.ToString() };
			rwp.Add(parameterTime);
			rwp.Add(parameterDate);
			rwp.Add(parameterYear);

			// Same start, poll and clear pattern as the other device writes; the call returns only
			// after the group reports 100 percent.
			commDevice.writeGroupAsync("UhrzeitDatum", rwp);

			byte percent = 0;
			RWParameterErrorEnum rwErrors = RWParameterErrorEnum.OK;
			while (percent < 100)
			{
				commDevice.getAsyncGroupState("UhrzeitDatum", out rwErrors, out percent);
				System.Threading.Thread.Sleep(100);
			}
			commDevice.clearGroup("UhrzeitDatum");
			commAd.Dispose();

			// success - do not care database values - discard the modifications after the OK.
			return true;
		}

		public static CSimpleEditActionResult EditNummer(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);

			int ni = 0;

			for (ni = 0; ni < a_data.Count; ++ni)
			{
				int myVal;
				ITreeItem itMe = a_data[ni];
				if (null != itMe)
					try
					{
						myVal = (int)itMe.parameterFlags;
					}
					catch (Exception)
					{ }
			}


			CChangeTextParamDlg dlg = new CChangeTextParamDlg();
			cdm.InitIterator();
			// Data order is value, one skipped item, name, range; the range read from the data is
			// replaced below.
			dlg.m_strValue = cdm.ExtractString();
			cdm.MoveIterator(1);
			dlg.m_strName = cdm.ExtractString();
			dlg.m_strRange = cdm.ExtractString();

			// The allowed entries are P, - and the digits 0 to 9, passed to the dialog as a
			// comma-separated list.
			dlg.m_strRange = "P, -, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9";

			if (false == (bool)dlg.ShowDialog())
				return false;
			// Only a confirmed dialog writes the text back, after the iterator is reset.
			cdm.InitIterator();
			cdm.AddString(dlg.m_strValue, 2, 0);
			return true;
		}

		//------------------------------------------------------------------------------------------
		// set the path to the loaded language files and read the needed GUI Texts
		//------------------------------------------------------------------------------------------
		public static void setLanguageFile(string a_strPath, string a_strLanguageCode)
		{
			 Globals.g_strAppName = "IXRIRIO TROVIS-VIEW";
			 Globals.g_strLangCode = a_strLanguageCode;
			// The default database is opened only while it is closed, always from the file with
			// the deu suffix, and stays open on later calls.
			if (Globals.g_DefaultDBase.IsOpened() == false)
			{
				Globals.g_DefaultDBase.m_strPath = string.Format("{0}", a_strPath);
				Globals.g_DefaultDBase.m_strLangauge = string.Format("{0}", a_strLanguageCode);
				Globals.g_DefaultDBase.m_strDataBase = string.Format("Trovis5573_3dll_{0}.xml", "deu");
				Globals.g_DefaultDBase.XMLOpenDB();
			}
			// The language database is closed and reopened on every call, with a file name built
			// from a_strLanguageCode.
			Globals.g_DBase.XMLCloseDB();

			Globals.g_DBase.m_strPath = string.Format("{0}", a_strPath);
			Globals.g_DBase.m_strLangauge = string.Format("{0}", a_strLanguageCode);
			Globals.g_DBase.m_strDataBase = string.Format("Trovis5573_3dll_{0}.xml", a_strLanguageCode);

			// A failed open is not reported to the caller.
			if (Globals.g_DBase.XMLOpenDB())
			{
				string tempMenu = "";
				Globals.g_DBase.XMLGetTranslatedString("DLG_SETKEYNUMBER_TITLE", ref tempMenu);
			}
			else
			{
			}
		}

		/// <summary>
		/// Choices come from the BETRIEB user table: each non-empty name is paired with its entry
		/// in the Value column, and the dialog map goes from display name to value text.
		/// </summary>
		public static CSimpleEditActionResult EditBetriebsart(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);

			cdm.InitIterator();
			string strRange = string.Format("{0}", cdm.GetCount());
			string val = cdm.ExtractString();


			CBaseDatabase database = (CBaseDatabase)(object)a_applicationInfo.getDatabase();
			CBaseUserTable usrTable;
			// The BETRIEB table must exist; the calls below use usrTable directly.
			database.userTables.TryGetValue("BETRIEB", out usrTable);

			var names = usrTable.getCurrentNameColumn(0, "Value", "Name", "0..10");
			CLogParamDlg dlg = new CLogParamDlg();
			for (int ni = 0; ni < names.Length; ni++)
			{
				if (!string.IsNullOrEmpty(names[ni]))
				{
					string namestr = names[ni];
					var value = usrTable.getValueForIndex(0, "Value", ni);
					// Entries whose value is 3 are left out, so that value cannot be picked here.
					if (value == 3)//AUTO
						continue;
					dlg.m_dataMap.Add(namestr, ((int)value).ToString());
				}
			}

			// The current raw value preselects the choice, and the first item's name is shown as
			// the text.
			dlg.m_strChoice = a_data[0].Value;
			dlg.m_strText = a_data[0].name;

			dlg.ShowDialog();
			// The result is read from DialogResult; on true the chosen value text is written back
			// after the iterator is reset.
			if (true == (bool)dlg.DialogResult)
			{
				// all OK write the values back to the data field
				val = string.Format("{0}", dlg.m_strChoice);
				cdm.InitIterator();
				cdm.AddString(val, 2, 0);
			}
			return true;
		}


		public static TConvertInResult ConvertBetriebsartToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			// Maps the stored int to its name from the BETRIEB table by scanning names in index
			// order and taking the first whose value matches. If none matches, the number itself
			// is shown, e.g. 7 stays "7"; any exception, such as a missing table, gives an empty
			// value. iconIndex is -1 on every path.
			var cidr = new TConvertInResult();
			cidr.iconIndex = -1;
			string outData = "";
			try
			{
				CDataManager cdm = new CDataManager(a_data);
				cdm.InitIterator();
				int val = cdm.ExtractInt();
				cidr.Value = val.ToString();

				CBaseDatabase database = (CBaseDatabase)(object)a_applicationInfo.getDatabase();
				CBaseUserTable usrTable;
				database.userTables.TryGetValue("BETRIEB", out usrTable);


                    var names = usrTable.getCurrentNameColumn(0, "Value", "Name", "0..10");
					for (int ni = 0; ni < names.Length; ni++)
					{
						if (!string.IsNullOrEmpty(names[ni]))
						{
							string namestr = names[ni];
							var value = usrTable.getValueForIndex(0, "Value", ni);
							if (val == value)
							{
								cidr.Value = namestr;
								break;
							}
						}
					}
					return cidr;
			}
			catch (System.Exception ex)
			{
				cidr.Value = "";
				return cidr;
			}
		}

		/// <summary>
		/// Reverses ConvertBetriebsartToProcessed: the displayed name is looked up in the same
		/// table and its value returned as text. Text that matches no name passes through
		/// unchanged, so a plain number stays a number; the name comparison is exact and
		/// case-sensitive.
		/// </summary>
		public static string ConvertBetriebsartToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
		{
			string outData = "";

			CDataManager cdm = new CDataManager(a_data);
			cdm.InitIterator();
			outData = cdm.ExtractString();

			CBaseDatabase database = (CBaseDatabase)(object)a_applicationInfo.getDatabase();
			CBaseUserTable usrTable;
			database.userTables.TryGetValue("BETRIEB", out usrTable);

			{
				var names = usrTable.getCurrentNameColumn(0, "Value", "Name", "0..10");
				for (int ni = 0; ni < names.Length; ni++)
				{
					if (!string.IsNullOrEmpty(names[ni]))
					{
						string namestr = names[ni];
						var value = usrTable.getValueForIndex(0, "Value", ni);
						if (namestr == outData)
						{
							return ((int)value).ToString();
						}
					}
				}
			}
			return outData;
		}

		/// <summary>
		/// Like EditStationAddress, but both limits come from the data: the order is value, name,
		/// start, end, and all but the name must be plain integers.
		/// </summary>
		public static CSimpleActionResult View4EditValueDlg(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			CDataManager cdm = new CDataManager(a_data);


			CChangeParamDlg dlg = null;
			try
			{
				dlg = new CChangeParamDlg();
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show("EditStationAddress \r\n" + ex.Message);
			}


			cdm.InitIterator();
			string val = cdm.ExtractString();
			dlg.m_strName = cdm.ExtractString();
			string nStart = cdm.ExtractString();
			string nEnd = cdm.ExtractString();


			dlg.m_nValue = Convert.ToInt32(val);
			dlg.m_nStart = Convert.ToInt32(nStart);
			dlg.m_nEnd = Convert.ToInt32(nEnd);

			if (false == (bool)dlg.ShowDialog())
				return false;

			val = string.Format("{0}", dlg.m_nValue);

			cdm.InitIterator();
			cdm.AddString(val, 2, 0);
			return true;
		}





		//*****************************************************************************************
		/// <summary>
		/// Loads a string value from the registry. If the value does not
		///							  exist, the provided default value is returned.
		/// </summary>
		/// <param name="a_strName">string : Name of the section in the registry</param>
		/// <param name="a_strKeyName">string : name of the key</param>
		/// <param name="a_strDefault">string :  default value to be used if the value is not
		///								  available in the registry</param>
		/// <returns>the loaded value or the default value.</returns>
		//*****************************************************************************************
		protected static string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
		{
			// CreateSubKey opens the key under the current user and creates it when absent, so
			// even a read can leave an empty key; the finally closes it on both returns. The cast
			// expects a string value and throws on any other kind.
			RegistryKey currKeySpecSub = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
			try
			{
				// Value not available, use the default.
				if (null == currKeySpecSub.GetValue(a_strKeyName))
				{
					return a_strDefault;
				}
				else
				{
					return (string)(currKeySpecSub.GetValue(a_strKeyName));
				}
			}
			finally
			{
				currKeySpecSub.Close();
			}
		}


		//*****************************************************************************************
		/// <summary>
		/// Loads an integer value from the registry.
		/// </summary>
		/// <param name="a_strName">string : Name of the section in the registry</param>
		/// <param name="a_strKeyName">string : name of the key</param>
		/// <param name="a_nDefault">int: default value if the value is not in the registry</param>
		/// <returns>the loaded value or the default value</returns>
		//*****************************************************************************************
		protected static int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
		{
			// Same lookup as loadStringParam; the stored value must be a DWORD, because unboxing
			// any other kind to int throws.
			RegistryKey currKeySpecSub = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
			try
			{
				// Value not available, use the default.
				if (null == currKeySpecSub.GetValue(a_strKeyName))
				{
					return a_nDefault;
				}
				else
				{
					return (int)(currKeySpecSub.GetValue(a_strKeyName));
				}
			}
			finally
			{
				currKeySpecSub.Close();
			}
		}

		//*****************************************************************************************
		/// <summary>
		/// Loads a bool value from the registry.
		/// </summary>
		/// <param name="a_strName">string : Name of the section in the registry</param>
		/// <param name="a_strKeyName">string : name of the key</param>
		/// <param name="a_bDefault">bool: default value if the value is not in the registry</param>
		/// <returns>the loaded value or the default value</returns>
		//*****************************************************************************************
		protected static bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
		{
			RegistryKey currKeySpecSub = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
			try
			{
				// Value not available, use the default.
				if (null == currKeySpecSub.GetValue(a_strKeyName))
				{
					return a_bDefault;
				}
				else
				{
					// Any nonzero DWORD reads as true, zero as false.
					return (int)(currKeySpecSub.GetValue(a_strKeyName)) != 0 ? true : false;
				}
			}
			finally
			{
				currKeySpecSub.Close();
			}
		}




		//*****************************************************************************************
		/// <summary>
		/// Checks the communication settings before the complete device is written
		/// </summary>
		/// <returns>true if the device may be written</returns>
		//*****************************************************************************************
		public static CSimpleActionResult GlobalPreWrite(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
		{
			// The protocol name decides the path: the protocol named Speichermodul only reads the
			// pen size and shows a notice, while every other protocol reads two device parameters
			// and then compares connection settings.
			int nProtocol = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;

            // Plan no
            IBaseParameter parPlanNo;

            // Parameter 6 must be present, otherwise the as-cast yields null and reading intValue
            // throws.
            a_applicationInfo.getDatabase().currentParameterTable.parameters.TryGetValue(6, out parPlanNo);
            int planNo = (parPlanNo as ITreeItem).intValue;

			string smallMemory = string.Empty;

			// Two language sources are used: pLRMGui for texts from its own file and the shared
			// CGUIResourceManager for the dialog title and buttons; both get the application
			// language.
			CWPFLanguageResourceManager pLRMGui = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
			pLRMGui.setLanguage(a_applicationInfo.language);

			CGUIResourceManager.resourceManager.setLanguage(a_applicationInfo.language);



			bool bSoftwareMissmatch = false;
			int nVersion = -1;
			// Start the Reading of the Fields
			if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocol].protocolName != "Speichermodul")
			{
				IEasyCommunicationAdapter commAd = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication commDevice = commAd.getClientDeviceCommunication();

				List<CReadWriteParameter> rwp = new List<CReadWriteParameter>();

				string strPar200 = string.Format("{0}", 200);
				rwp.Clear();
				// Ids 200 and 82 are read in one group, and each reply lands in the data field of
				// its CReadWriteParameter.
				CReadWriteParameter pack200 = new CReadWriteParameter() { id = strPar200, data = "0" };
				CReadWriteParameter pack82 = new CReadWriteParameter() { id = "82", data = "0" };
				rwp.Add(pack200);
				rwp.Add(pack82);

				commDevice.readGroupAsync("readStatusGroup", rwp);

				byte percent = 0;
				RWParameterErrorEnum rwErrors = RWParameterErrorEnum.OK;
				while (percent < 100)
				{
					commDevice.getAsyncGroupState("readStatusGroup", out rwErrors, out percent);
					System.Threading.Thread.Sleep(100);
				}
				commDevice.clearGroup("readStatusGroup");
				int sdcVersion;
				// A failed parse leaves sdcVersion at 0, which is also below 185 and so sets the
				// mismatch text.
				int.TryParse(pack200.data, out sdcVersion);
				bSoftwareMissmatch = sdcVersion < 185;
				// nVersion stays -1 unless parameter 82 was read without error; -1 below means
				// there is no device value to compare against.
				if (pack82.errorEnum == RWParameterErrorEnum.OK)
					int.TryParse(pack82.data, out nVersion);
			}
			else
			{
				// Get the Reading of the Size of Pen from the memory check sdccom if its 1, then show the msg
				IEasyCommunicationAdapter commAd = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
				IClientDeviceCommunication commDevice = commAd.getClientDeviceCommunication();

				string strParr = "isLargeMempen";
				List<CReadWriteParameter> rwp = new List<CReadWriteParameter>();
				rwp.Clear();
				CReadWriteParameter pack200 = new CReadWriteParameter() { id = strParr, data = "0" };
				rwp.Add(pack200);
				commDevice.readGroupAsync("readSizeGroup", rwp);

				byte percent = 0;
				RWParameterErrorEnum rwErrors = RWParameterErrorEnum.OK;
				while (percent < 100)
				{
					commDevice.getAsyncGroupState("readSizeGroup", out rwErrors, out percent);
					System.Threading.Thread.Sleep(100);
				}
				commDevice.clearGroup("readSizeGroup");

				// The pen reply is compared with the exact text "False"; only then is the
				// small-memory notice added.
				if (pack200.data == "False")
				{
					smallMemory = pLRMGui.getString("strSmallMemoryPen");
				}
			}

			IBaseParameter par43;
			a_applicationInfo.getDatabase().currentParameterTable.parameters.TryGetValue(20, out par43);
			int par43Value = (par43 as ITreeItem).intValue;

			// The flag is true only for parameter 20 values 5578 and 5573.
			bool bIsTorvis5578 = par43Value == 5578 || par43Value == 5573;

			// The base notice has two lines; a third, with literal \r\n sequences turned into line
			// breaks, is added when the version check failed.
			string strModemFunction = pLRMGui.getString("strWriteGeraetebusDataNichtGeschrieben1") + "\r\n" +
				pLRMGui.getString("strWriteGeraetebusDataNichtGeschrieben2") + "\r\n\r\n"
				+ (bSoftwareMissmatch ? pLRMGui.getString("strWriteGeraetebusDataNichtGeschrieben3").Replace("\\r\\n", "\r\n") : "");

			if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nProtocol].protocolName == "Speichermodul")
			{
				// Pen protocol, canonly be used on online mode
				string strNOTICE = pLRMGui.getString("strInformation"); //"Hinweis";

				strModemFunction += smallMemory.Replace("\\r\\n", "\r\n");


				// For the memory module the notice only informs, and the method returns true so
				// the write goes ahead.
				CMessageBox.Show(strModemFunction, strNOTICE, MessageBoxButtons.OK);
				return true;
			}
			else
			{
				// A leading line break separates the notice from the text placed before it in the
				// final message.
				strModemFunction = "\r\n" + strModemFunction;

				ASCIIEncoding ascEnc = new ASCIIEncoding();

				string strStation = pLRMGui.getString("strStation");
				string strModem = pLRMGui.getString("strModemfunction");
				string strPhone = pLRMGui.getString("strPhone");
				string strMODEM_ON = pLRMGui.getString("strON");
				string strBaudrate = pLRMGui.getString("strBaud");
				string strMODEM_OFF = pLRMGui.getString("strOFF");
				string strPart1 = pLRMGui.getString("strMismatch1");
				string strPart2 = pLRMGui.getString("strMismatch2");
				string strPart3 = pLRMGui.getString("strMismatch3").Replace("\\r\\n", "\r\n");

				string strMBTCP1 = pLRMGui.getString("strWriteWarningBaudrateMBTCP1");
				string strMBTCP2 = pLRMGui.getString("strWriteWarningBaudrateMBTCP2");
				string strMBTCP = "\r\n" + strMBTCP1 + "\r\n" + strMBTCP2;

				string strSoftwareMissmatchModemFunction = "";

				string strParts = "";
				string strMotherBoard = "";
				string strSlaveBoard = "";
				bool bMismatch = false;

				bool bUSB;
				bool bRS232;
				bool bTCP_IP;
				string strPhoneNo;
				int baudrate;
				string strStationNo;

				// Connection settings come from the registry section KTSPPGUI; missing values mean
				// no connection kind, an empty phone, station 255 and the 9600 choice.
				bUSB = loadBoolParam("KTSPPGUI", "IsUSB", false);
				bRS232 = loadBoolParam("KTSPPGUI", "IsRS232", false);
				bTCP_IP = loadBoolParam("KTSPPGUI", "IsTcp", false);
				strPhoneNo = loadStringParam("KTSPPGUI", "Phone", "");
				// The baud choice is coded 2 when IsBaud9600 is set and 1 otherwise; the texts
				// below show 1 as 19200 and any other value as 9600.
				baudrate = loadBoolParam("KTSPPGUI", "IsBaud9600", true) ? 2 : 1;
				strStationNo = loadStringParam("KTSPPGUI", "Station", "255");
				// Int32.Parse throws if the stored station is not a plain integer.
				var station = Int32.Parse(strStationNo);
				//Get the Station address
				var stationParam = a_data.Where(c => (c as IBaseParameter).id == 1601).First();
				var modemParam = a_data.Where(c => (c as IBaseParameter).id == 1602).First();
				var baudParam = a_data.Where(c => (c as IBaseParameter).id == 1).First(); // 1 -> Baudrate
				var protParam = a_data.Where(c => (c as IBaseParameter).id == 803).First();
				// The modem checks run only when the modem parameter has a communication item.
				bool moderm = false;
				if (modemParam.communicationItem != null)
				{
					moderm = true;
				}
				// Only one connection kind is checked, USB first, then TCP/IP, then RS232; with
				// none set nothing can mismatch.
				if (bUSB)
				{
					strSoftwareMissmatchModemFunction = bIsTorvis5578 ? "" : strMBTCP;
					// A modem mismatch is either one of the two flagged models with a stored value
					// other than 1, or a known device value nVersion that differs from the stored
					// one.
					if ((moderm &&
						((bIsTorvis5578 && modemParam.intValue != 1) || (nVersion != -1 && modemParam.intValue != nVersion)))
					   )
					{
						bMismatch = true;

						if (strParts.Length != 0) strParts += ", ";
						if (strMotherBoard.Length != 0) strMotherBoard += ", ";


						// Each mismatch adds a label=value pair to both lists, comma-separated:
						// strParts shows the data file side, strMotherBoard the device or registry
						// side. Example: stored value 2 against nVersion 1 adds "<baud
						// label>=9600" and "<baud label>=19200".
						strParts += string.Format("{0}={1}", strBaudrate, (modemParam.intValue == 1) ? 19200 : 9600);
						strMotherBoard += string.Format("{0}={1}", strBaudrate, (nVersion == 1) ? 19200 : 9600);

					}
				}
				else if (bTCP_IP)
				{
					strSoftwareMissmatchModemFunction = bIsTorvis5578 ? "" : strMBTCP;
					// The station is compared with the registry value; data station 5 against
					// registry "255" adds "<station label>=5" to strParts and "<station
					// label>=255" to strMotherBoard.
					if (stationParam.intValue != station)
					{
						bMismatch = true;

						if (strParts.Length != 0) strParts += ", ";
						if (strMotherBoard.Length != 0) strMotherBoard += ", ";

						strParts += string.Format("{0}={1}", strStation, stationParam.intValue);
						strMotherBoard += string.Format("{0}={1}", strStation, strStationNo);
					}
					if (moderm &&
						((bIsTorvis5578 && modemParam.intValue != 1) || (nVersion != -1 && modemParam.intValue != nVersion)))
					{
						bMismatch = true;

						if (strParts.Length != 0) strParts += ", ";
						if (strMotherBoard.Length != 0) strMotherBoard += ", ";

						strParts += string.Format("{0}={1}", strBaudrate, (modemParam.intValue == 1) ? 19200 : 9600);
						strMotherBoard += string.Format("{0}={1}", strBaudrate, (nVersion == 1) ? 19200 : 9600);
					}
				}
				else if (bRS232)
				{
					if (stationParam.intValue != station)
					{
						bMismatch = true;

						if (strParts.Length != 0) strParts += ", ";
						if (strMotherBoard.Length != 0) strMotherBoard += ", ";

						strParts += string.Format("{0}={1}", strStation, stationParam.intValue);
						strMotherBoard += string.Format("{0}={1}", strStation, strStationNo);
					}

					strSoftwareMissmatchModemFunction = bIsTorvis5578 ? "" : strMBTCP;
					if (moderm && ((bIsTorvis5578 && modemParam.intValue != 1) || (nVersion != -1 && modemParam.intValue != nVersion)))
					{
						bMismatch = true;

						if (strParts.Length != 0) strParts += ", ";
						if (strMotherBoard.Length != 0) strMotherBoard += ", ";

						strParts += string.Format("{0}={1}", strBaudrate, (modemParam.intValue == 1) ? 19200 : 9600);
						strMotherBoard += string.Format("{0}={1}", strBaudrate, (nVersion == 1) ? 19200 : 9600);
					}
					else if (moderm && modemParam.intValue != baudrate)
					{
						bMismatch = true;

						if (strParts.Length != 0) strParts += ", ";
						if (strMotherBoard.Length != 0) strMotherBoard += ", ";

						strParts += string.Format("{0}={1}", strBaudrate, (modemParam.intValue == 1) ? 19200 : 9600);
						strMotherBoard += string.Format("{0}={1}", strBaudrate, (baudrate == 1) ? 19200 : 9600);
					}
				}
				if (bMismatch)
				{
					// The message lists the device side first, then the data file side, then the
					// software and notice texts.
					string strMismatch = strPart1 + "(" + strMotherBoard + ")\r\n" + strPart2 + "(" + strParts + ")\r\n" + strPart3 + strSoftwareMissmatchModemFunction + "\r\n" + strModemFunction;

					MessageBoxResultEx ret = CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"),
											   strMismatch, a_applicationInfo.applicationTitle, new string[] { CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
							CGUIResourceManager.resourceManager.getString("strCancelButton") }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null);
					// Button1 is the write button; any other result, including closing the box,
					// counts as cancel.
					bool bWrite = (ret == MessageBoxResultEx.Button1) ? true : false;

					if (bWrite)
					{
						// There is a conflict in the modem function, have to ask the user

						// Modem function in Data Base is written now according to Motherboard
						if (stationParam.intValue != station && !bUSB)
						{
							stationParam.Value = station.ToString();
							(stationParam as IBaseParameter).postEdit(a_delayedOperation);
						}

						if (moderm)
							if (modemParam.intValue != (nVersion != -1 ? nVersion : baudrate))
							{
								modemParam.Value = (nVersion != -1 ? nVersion : baudrate).ToString();
								(modemParam as IBaseParameter).postEdit(a_delayedOperation);
							}
						//baud rate 5578 need 19200
						if (bIsTorvis5578)
						{
							modemParam.Value = "1";
							(modemParam as IBaseParameter).postEdit(a_delayedOperation);
						}
						// Now the datafile has to be written in the device

						return true;
					}
					else
					{
						// Cancelled
						return false;
					}
				}
				else
				{
					// Without a mismatch the user still confirms the write in the same dialog,
					// with a description in place of the mismatch list.
					string strMismatch = CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsgDesc") + strSoftwareMissmatchModemFunction + "\r\n" + strModemFunction;

					MessageBoxResultEx ret = CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"),
											   strMismatch, a_applicationInfo.applicationTitle, new string[] { CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
							CGUIResourceManager.resourceManager.getString("strCancelButton") }, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null);
					bool bWrite = (ret == MessageBoxResultEx.Button1) ? true : false;

					if (bWrite)
					{
						return true;
					}
					else
					{
						// Cancelled
						return false;
					}
				}
			}
		}


		//*****************************************************************************************
		/// <summary>
		/// Checks whether the combination occurs in the allowed names / plants
		/// </summary>
		/// <returns>Availability in a boolean value</returns>
		//*****************************************************************************************
		protected static bool IsPlantValid(int anlage, int version, int reglerID)
		{
			bool Valid = false;
			List<System.Reflection.Assembly> Assemblies = new List<System.Reflection.Assembly>();
			// Looks in the folder of the running assembly for a DLL whose name is built from
			// reglerID, loads it when found, and then calls runPlantChecker with fixed arguments.
			string dir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location); //get the executing directory
			var n = version - (version % 10);
			foreach (string myFile in Directory.GetFiles(dir, "*.dll"))
			{
				string myFilename = System.IO.Path.GetFileName(myFile);
				string myDll = string.Format("Trovis{0}_TV4.dll", reglerID);
				if (myFilename == myDll)
				{
					System.Reflection.Assembly myAssembly = System.Reflection.Assembly.LoadFile(myFile);

					foreach (Type exportedType in myAssembly.GetExportedTypes())
					{
					}
				}
			}
			runPlantChecker(19, 200, "", "");

			return Valid;
		}

		//*****************************************************************************
		/// <summary>
		/// Runs the nameplant checker against checking for the coexixstence of the path
		/// and dll so that available dll and directory have to be present in the current
		/// directory. The property seems very redundant, but could be later made
		/// usefull in the future.
		/// </summary>
		/// <param name="path">path and file name to the check process, usually the dll name.</param>
		/// <param name="dll">decyption dll</param>
		/// <returns>Availability</returns>
		protected static bool runPlantChecker(int anlage, int version, string path, string dll)
		{
			bool IsSame = false;
			// Creates a folder under the roaming application data folder, appends a random name to
			// it, builds C# source with native imports, compiles it in memory and calls its
			// GenerateCSV with that path.
			string documentsFolder = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);

			documentsFolder = System.IO.Path.Combine(documentsFolder, "Example Devices GmbH");
			if (!Directory.Exists(documentsFolder))
				Directory.CreateDirectory(documentsFolder);

			// GetRandomFileName only returns a name; no file or folder is created for it here.
			documentsFolder = System.IO.Path.Combine(documentsFolder, System.IO.Path.GetRandomFileName());

			Dictionary<string, string>
			  providerOptions = new Dictionary<string, string>();

			providerOptions.Add("CompilerVersion", "v3.5");

			Microsoft.CSharp.CSharpCodeProvider provider =
			new Microsoft.CSharp.CSharpCodeProvider();

			// The source declares constant array sizes, packed sequential structs with
			// fixed-length arrays for marshalling to native code, DllImport entry points whose
			// library name is the placeholder theDLL, and two managed wrappers: SayHello returns a
			// fixed text and GenerateCSV calls ExcelVorlageErstellen and returns "success" or the
			// exception message.
			string dynamicCode = @"

            using System.Diagnostics;
            using IXRIRIO.RENVOTIXAnbindung_230;
            using IXRIRIO.Trovis5576_TV4;
            using IXRIRIO.CoreObjects;
            using System.Runtime.InteropServices;
            using System.Linq;// für SequenceEqual
            using System;

            namespace IXRIRIO.Trovis55xx_TV4 {

            public class Konstanten
            {
                public const int n = 20;
                public const int cnMaxAnzPAParameter = 60;
                public const int cnMaxAnzFBParameter = 30;
                public const int cnMaxAnzFBs = 48;
                public const int cnMaxAnzZeitprogramme = 10;
                public const int cnMaxAnzHandbetriebItems = 50;
                public const int cnMaxAnzCOs = 10;
                public const int cnMaxAnzPAs = 10;
                public const int cnGroesseDTAbbild = 4096;

            }

            public class RENVOTIXAccess

            {
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct PAStruct
                    {
        
                        //[MarshalAs(UnmanagedType.U1)]
                        public byte bSichtbar;
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nParameterAnzahl;
                        //[MarshalAs(UnmanagedType.U1)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzPAParameter)]
                        public byte[] aPAParameterSichtbar;
        
                        // Konstruktor
                        public PAStruct(byte bSichtbarPar = 0, byte nParameterAnzahlPar = 0)
                        {
                            this.bSichtbar = bSichtbarPar;
                            nParameterAnzahl = nParameterAnzahlPar;
                            aPAParameterSichtbar = new byte[Konstanten.cnMaxAnzPAParameter];
                        }

                    }
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct FBStruct
                    {
                        //[MarshalAs(UnmanagedType.U1)]
                        public byte bSichtbar;
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nFBParameterAnzahl;
                        //[MarshalAs(UnmanagedType.LPArray)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzFBParameter)]
                        public byte[] aFBParameterSichtbar;
        
                        // Konstruktor
                        public FBStruct(byte bSichtbarPar = 0, int nFBParameterAnzahlPar = 0)
                        {
                             
                            bSichtbar = bSichtbarPar;
                            nFBParameterAnzahl = nFBParameterAnzahlPar;
                            aFBParameterSichtbar = new byte[Konstanten.cnMaxAnzFBParameter];
                        }
                    }
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct COStruct
                    {
                        //[MarshalAs(UnmanagedType.U1)]
                        public byte bSichtbar;
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nFBAnzahl;
                        //[MarshalAs(UnmanagedType.Struct)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzFBs)]
                        public FBStruct[] astFBs;
        
                        // Konstruktor
                        public COStruct(byte bSichtbarPar = 0, int nFBAnzahlPar = 0)
                        {
                            bSichtbar = bSichtbarPar;
                            nFBAnzahl = nFBAnzahlPar;
                            astFBs = new FBStruct[Konstanten.cnMaxAnzFBs];
                            for (int ni = 0; ni < Konstanten.cnMaxAnzFBs; ni++)
                            {
                                astFBs[ni] = new FBStruct(0, 0);
                            }
                        }
                    }
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct ZeitprogrammeStruct
                    {
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nAnzahlZeitprogramme;
                        //[MarshalAs(UnmanagedType.LPArray)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzZeitprogramme)]
                        public byte[] aSichtbar;
        
                        // Konstruktor
                        public ZeitprogrammeStruct(int nAnzahlZeitprogrammePar = 0)
                        {
                            nAnzahlZeitprogramme = nAnzahlZeitprogrammePar;
                            aSichtbar = new byte[Konstanten.cnMaxAnzZeitprogramme];
                        }
                    }
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct HandbetriebStruct
                    {
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nAnzahlItems;
                        //[MarshalAs(UnmanagedType.LPArray)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzHandbetriebItems)]
                        public byte[] aSichtbar;
        
                        // Konstruktor
                        public HandbetriebStruct(int nAnzahlHandbetriebItems = 0)
                        {
                            nAnzahlItems = nAnzahlHandbetriebItems;
                            aSichtbar = new byte[Konstanten.cnMaxAnzHandbetriebItems];
                        }
                    }
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct Verriegelungen
                    {
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nCOAnzahl;
                        //[MarshalAs(UnmanagedType.Struct)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzCOs)]
                        public COStruct[] astCOs;
                        //[MarshalAs(UnmanagedType.I4)]
                        public int nPAAnzahl;
                        //[MarshalAs(UnmanagedType.Struct)]
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnMaxAnzPAs)]
                        public PAStruct[] astPAs;
                        //[MarshalAs(UnmanagedType.Struct)]
                        public ZeitprogrammeStruct stZPs;
                        //[MarshalAs(UnmanagedType.Struct)]
                        public HandbetriebStruct stHandbetrieb;
        
                        // Konstruktor
                        public Verriegelungen(int nCOAnzahlPar = 0, int nPAAnzahlPar = 0)
                        {
                            nCOAnzahl = nCOAnzahlPar;
                            nPAAnzahl = nPAAnzahlPar;
                            astCOs = new COStruct[Konstanten.cnMaxAnzCOs];
                            for (int ni = 0; ni < Konstanten.cnMaxAnzCOs; ni++)
                            {
                                astCOs[ni] = new COStruct(0, 0);
                            }
                            astPAs = new PAStruct[Konstanten.cnMaxAnzPAs];
                            for (int ni = 0; ni < Konstanten.cnMaxAnzPAs; ni++)
                            {
                                astPAs[ni] = new PAStruct(0, 0);
                            }
                            stZPs = new ZeitprogrammeStruct(0);
                            stHandbetrieb = new HandbetriebStruct(0);
                        }
                    }
                    [StructLayout(LayoutKind.Sequential, Pack = 1)]
                    public struct Reglerabbild
                    {
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.cnGroesseDTAbbild)]
                        public byte[] aDatentraegerabbild;
                        //[MarshalAs(UnmanagedType.Struct)]
                        public Verriegelungen stSichtbarkeit;
        
                        // Konstruktor
                        public Reglerabbild(byte dummy)
                        {
                            aDatentraegerabbild = new byte[Konstanten.cnGroesseDTAbbild];
                            stSichtbarkeit = new Verriegelungen(0);
                        }
                    }



                    [StructLayout(LayoutKind.Sequential)]
                    public struct TestStruct2
                    {
                        public int k;
                    }


                    [StructLayout(LayoutKind.Sequential)]
                    public struct TestStruct
                    {
                        public int j;
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = Konstanten.n)]
                        public byte[] i;
                        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
                        public TestStruct2[] NestedStruct;
                    }



                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void ReglerKaltstart([MarshalAs(UnmanagedType.Struct)] ref Reglerabbild Regler);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void Versionskonvertierung([MarshalAs(UnmanagedType.Struct)] ref Reglerabbild Regler);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode)]
                    public static extern void Testfunktion(byte[] Feld, ref TestStruct Struktur, ref Reglerabbild Regler);
                    [DllImport(""theDLL"", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void ExcelVorlageErstellen(char[] sPfad, int nLaenge);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void AnlageAendern(ref Reglerabbild Regler);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void FBAendern(ref Reglerabbild pstRegler, int nCOEbene, int nFBNummer);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void FBParameterAendern(ref Reglerabbild pstRegler, int nCOEbene, int nFBNummer, int nFBParameterNummer);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void GetVerriegelungen(ref Reglerabbild pstRegler);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void GetTextMFBs(int nCOEbene, int nFBNummer, ref int MTextNr);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void RangeVorrangRegelkreisBestimmen(ref Reglerabbild pstRegler, ref int nRegelkreise);
                    [DllImport(""theDLL"", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void RangeFerienKreisBestimmen(ref Reglerabbild pstRegler, ref int nRegelkreise);

                    [DllImport(""theDLL"", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
                    public static extern void RTReglerparameterAnalyse(char[] sPfad, int nPfadlaenge);
                    [DllImport(""theDLL"", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]

                    public static extern void ExportKaltstartwerte(char[] sPfad, int nPfadlaenge, char[] sKennung, int nKennungLaenge);


                public static string SayHello()
                {

                    return ""Hello World"";
             
                }

                public static string GenerateCSV(char[] pfad, int len)
                {
                    try 
                    {
                        ExcelVorlageErstellen(pfad, len);
                        return ""success"";
                    }
                    catch (Exception ex)
                    {
                        return ex.Message;
                    }

                }

            }

        }

        ;";

			// Every occurrence of the placeholder is replaced by the DLL file name, so the imports
			// bind to that library when they are first called.
			dynamicCode = dynamicCode.Replace("theDLL", "TV4_RENVOTIX_5575S_x64_230.dll");

			System.CodeDom.Compiler.CompilerParameters compilerParams =
				new System.CodeDom.Compiler.CompilerParameters();

			compilerParams.GenerateExecutable = false;
			compilerParams.GenerateInMemory = true;
			compilerParams.IncludeDebugInformation = true;
			// Unsafe code is allowed and debug information included; the assembly is kept in
			// memory only.
			compilerParams.CompilerOptions = "/unsafe";

			// Add an assembly reference.
			compilerParams.ReferencedAssemblies.Add("Trovis5576_TV4.dll");
			compilerParams.ReferencedAssemblies.Add("System.dll");
			compilerParams.ReferencedAssemblies.Add("System.Data.dll");
			compilerParams.ReferencedAssemblies.Add("System.Core.dll");
			compilerParams.ReferencedAssemblies.Add("CoreObjects.dll");


			// Generate the code.
			System.CodeDom.Compiler.CompilerResults compileResults =
				provider.CompileAssemblyFromSource(compilerParams, dynamicCode);

			string strErrors = "";
			string strDebug = "";

			// On compile errors each error's line, number and text and the compiler messages are
			// collected into strings, and nothing is invoked.
			if (compileResults.Errors.Count > 0)
			{
				foreach (System.CodeDom.Compiler.CompilerError er in compileResults.Errors)
				{
					strErrors = strErrors +
						"Line number " + er.Line +
						", Error Number: " + er.ErrorNumber +
						", " + er.ErrorText + ";" +
						Environment.NewLine + Environment.NewLine;
				}

				foreach (String output in compileResults.Output)
				{
					strDebug = strDebug + output + Environment.NewLine;
				}
			}
			else
			{
				// The type is created by its full name, and its static methods are called through
				// InvokeMember with the instance as target.
				object res = compileResults.CompiledAssembly.CreateInstance("IXRIRIO.Trovis55xx_TV4.RENVOTIXAccess");

				Type myType = res.GetType();

				object Result = myType.InvokeMember("SayHello", System.Reflection.BindingFlags.InvokeMethod,
				   null, res, null);


				// The path is passed as a char array with its length; under the import's
				// CharSet.Ansi the characters are marshalled as 8-bit characters.
				char[] chArray = documentsFolder.ToArray();
				int nLaenge = chArray.Length;

				// Result holds "success" or the text of an exception caught inside GenerateCSV;
				// exceptions from creating the type are not caught here.
				Result = myType.InvokeMember("GenerateCSV", System.Reflection.BindingFlags.InvokeMethod,
				   null, res, new object[] { chArray, nLaenge });
			}

			return IsSame;
		}

		/// <summary>
		/// Sets m_writeDeviceCommand from the sender's full type name: true for the write
		/// communication command type, false for the read type and for any other sender.
		/// </summary>
		public static void OnWriteParam(Object sender, CCommunicationCommandStartEventArgs ev)
		{
			m_writeDeviceCommand = false;
			string strType = sender.GetType().ToString();
			if (strType == "IXRIRIO.TrovisView4Logic.CTV4ReadCommunicationCommand")
			{
			}
			else if (strType == "IXRIRIO.TrovisView4Logic.CTV4WriteCommunicationCommand")
			{
				m_writeDeviceCommand = true;
			}
		}
		public static void OnReadParams(Object sender, CParameterCommunicationEventArgs ev)
		{
			m_writeDeviceCommand = false;
			// More than 100 parameters count as reading the whole device: 101 sets the flag, 100
			// clears it.
			if (ev.communicationParameters.Count > 100)
				m_readWholeDeviceCommand = true;
			else
				m_readWholeDeviceCommand = false;
		}
		public static void OnWriteParams(Object sender, CParameterCommunicationEventArgs ev)
		{
			// Any parameter write sets the write flag and clears the whole-read flag.
			m_writeDeviceCommand = true;
			m_readWholeDeviceCommand = false;
		}
		/// <summary>
		/// Shared static state set by the three handlers above; each handler overwrites the flags,
		/// so they reflect only the most recent event.
		/// </summary>
		public static bool m_writeDeviceCommand = false;
		public static bool m_readWholeDeviceCommand = false;

		/// <summary>
		/// Compares versions by integer division by 10: 183 and 189 both give 18 and match, 189 and
		/// 190 do not. Division truncates toward zero, so -5 and 5 both give 0 and match.
		/// </summary>
		public static bool SameDecade(int nVer1, int nVer2)
		{
			return ((nVer1 / 10) == (nVer2 / 10));
		}

		/// <summary>
		/// Holds one language resource manager for the whole process, created by the static
		/// constructor on the first use of the class, as GlobalPreWrite does for its dialog texts.
		/// </summary>
		internal class CGUIResourceManager
		{
			private static CWPFLanguageResourceManager m_resourceManager;

			private const string LANGUAGE_DATABASE_NAME = "TrovisView4Language.xml";

			public static CWPFLanguageResourceManager resourceManager { get { return m_resourceManager; } }

			/// <summary>Contry code</summary>
			public static string language { get { return m_resourceManager.getLanguage(); } }

			/// <summary>
			/// Loads the language file, then applies the default language from the settings manager
			/// to this manager and to the shared common-languages manager; with no default set,
			/// both keep the language they start with.
			/// </summary>
			static CGUIResourceManager()
			{
				m_resourceManager = new CWPFLanguageResourceManager(LANGUAGE_DATABASE_NAME);

				string langSetting = IXRIRIO.TrovisView4SettingsManager.CWindowsSettingsManagerProvider.languageDefault;
				if (langSetting == null) return;
				m_resourceManager.setLanguage(langSetting);
				CWPFCommonLanguages.rm.setLanguage(langSetting);
			}
		}
	}
}

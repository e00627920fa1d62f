/*
 * Supplies static callbacks for a parameter tree. Converters turn raw device strings into display
 * text and back: 96-slot day maps, operating-mode and function codes from database user tables,
 * plant codes packed with a type in bits 12 to 15, analog-input alarm bits, and version and serial
 * strings. Edit handlers show a dialog and write the result back, and pre- and post-actions
 * exchange values with the device. Most methods read their IList<ITreeItem> in a fixed positional
 * order through a CDataManager, resetting it with InitIterator before extracting or adding. Device
 * traffic starts a named async group read or write, polls getAsyncGroupState every 100 ms until
 * the percentage reaches 100, clears the group and disposes the adapter. Two static flags, set by
 * the communication event handlers, record whether the latest command was a write and whether the
 * latest read covered more than 100 parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows;
using Microsoft.Win32;

using IXRIRIO.TurboDataSet;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.GalvaVio;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;

using IXRIRIO.Trovis55xx;


namespace IXRIRIO.Trovis5573_1_TV4
{  
    /// <summary>
    /// Holds only static members plus two nested value types and a nested resource-manager class,
    /// so nothing here keeps per-instance state.
    /// </summary>
    public class CMain
    {
        /// <summary>
        /// Process-wide write flag. OnWriteParam clears it and then sets it only when the sender's
        /// type name is the write command class. OnWriteParams sets it, and OnReadParams clears it.
        /// </summary>
        public static bool m_writeDeviceCommand = false;
        /// <summary>
        /// Set by OnReadParams when one read carries more than 100 parameters, so 101 or more count
        /// as a whole-device read. OnWriteParams and any smaller read reset it.
        /// </summary>
        public static bool m_readWholeDeviceCommand = false;

        /// <summary>
        /// Turns the displayed day-map value in a_data[1] back into hex text, choosing the parsing
        /// by the letters in the format string a_data[2]. An x passes the text through, b reads
        /// '|'/'O' characters and r reads time ranges. The b and r paths emit one uppercase
        /// two-digit hex pair per eight slots, so a full 96-slot map becomes 24 hex digits. A
        /// format containing none of the letters yields an empty string.
        /// </summary>
        public static String ConvertBitArrayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strData = a_data[1].ToString();
            string format = a_data[2].ToString();
            string strHex;

            // Twelve bytes of 8 slots with 15 minutes per slot give 96 slots. A time's slot is in
            // effect 4 × hour + minute / 15.
            int nLength = 12;     //bitarray lengt (always 96 Bit)
            double factor = 15;   //Y-Axis ticks for daymap
            int nXRange = 60;     //X-Axis ticks for daymap
            string strTemp = strData;
            strData = string.Empty;
            // The checks run in this order and use Contains, so a format string holding both x and
            // b is treated as hex.
            if (format.Contains('x') || format.Contains('X'))
            {
                //hexdigit
                strData = strTemp;
            }
            else if (format.Contains('b') || format.Contains('B'))
            {
                //binary
                byte val = 0;
                // Each group of eight characters becomes one byte. The input length must be a
                // multiple of eight, because a shorter tail indexes past the end of the string and
                // throws.
                for (int j = 0; j < strTemp.Length; j = j + 8)
                {
                    val = 0;
                    for (int i = 0; i < 8; i++)
                    {
                        // Character i of the group sets bit i, so the first character is the least
                        // significant bit. For example, "|O|OOOOO" sets bits 0 and 2 and yields
                        // 0x05, written as "05".
                        int mask = 1 << i;
                        if (strTemp[j + i] == '|')
                        {
                            val = (byte)((int)val | mask);
                        }
                    }
                    strHex = val.ToString("X2");
                    strData = strData + strHex;
                }
            }
            else if (format.Contains('r') || format.Contains('R'))
            {
                //raw format from trovis
                string strMemory = string.Empty;
                // Starts from 96 'O' characters with every slot off; only the ranges parsed below
                // turn slots on.
                for (int i = 0; i < nLength; i++) strMemory = strMemory + "OOOOOOOO";
                // Entries are separated by "; ". Each pass cuts one entry such as "06:00 - 08:30"
                // from the front until nothing remains.
                while (strTemp != string.Empty)
                {
                    int nTemp = strTemp.IndexOf("; ");
                    if (nTemp >= 0)
                    {
                        strHex = strTemp.Substring(0, nTemp);
                        strTemp = strTemp.Substring(nTemp + 2);
                    }
                    else
                    {
                        strHex = strTemp;
                        strTemp = string.Empty;
                    }
                    int nHour0, nHour1;
                    int nMinute0 = 0, nMinute1 = 0;
                    // nTemp now marks the " - " that splits the start time from the end time
                    // within the entry.
                    nTemp = strHex.IndexOf(" - ");
                    // nXRange is fixed at 60 here, so the hour:minute branch is the one that runs;
                    // the else branches would parse bare hours.
                    if (nXRange > 1)
                    {
                        int id = strHex.IndexOf(':');
                        // For "06:00 - 08:30", id is 2 and nTemp is 5, so the substring is "00 "
                        // with one trailing space, which the integer conversion accepts.
                        nMinute0 = System.Convert.ToInt32(strHex.Substring(id + 1, nTemp - id));
                        nHour0 = System.Convert.ToInt32(strHex.Substring(0, id));
                    }
                    else
                    {
                        nHour0 = System.Convert.ToInt32(strHex.Substring(0, nTemp));
                    }
                    // Drops the start time and the separator, leaving "08:30" for parsing the end
                    // time.
                    strHex = strHex.Substring(nTemp + 3);
                    if (nXRange > 1)
                    {
                        int id = strHex.IndexOf(':');
                        nMinute1 = System.Convert.ToInt32(strHex.Substring(id + 1));
                        nHour1 = System.Convert.ToInt32(strHex.Substring(0, id));
                    }
                    else
                    {
                        nHour1 = System.Convert.ToInt32(strHex.Substring(0, nTemp));
                    }
                    // Computes the start and end slot. 06:00 gives (6/15)·60 + 0 = 24 and 08:30
                    // gives (8/15)·60 + 30/15 = 34, so slots 24 to 33 are set and slot 34 stays
                    // off.
                    int nX0 = (int)((nHour0 / factor) * nXRange + (nMinute0 / factor));
                    int nX1 = (int)((nHour1 / factor) * nXRange + (nMinute1 / factor));
                    int i = nX0;
                    // Writes '|' into each slot of the half-open range. An end of 24:00 gives 96,
                    // which the exclusive bound never touches. A start at or after the end sets
                    // nothing, and an end beyond 24:00 indexes past the string and throws.
                    for (; i < nX1; i++) strMemory = strMemory.Remove(i, 1).Insert(i, "|");
                }
                // Packs the 96 characters back into 12 bytes with the same bit order as the binary
                // branch, so slot 0 goes to bit 0 of the first byte.
                for (int i = 0; i < strMemory.Length; i = i + 8)
                {
                    byte val = 0;
                    for (int j = 0; j < 8; j++)
                    {
                        int mask = 1 << j;
                        if (strMemory[i + j] == '|')
                        {
                            val = (byte)((int)val | mask);
                        }
                    }
                    strHex = val.ToString("X2");
                    strData = strData + strHex;
                }
            }

            return strData;
        }

        /// <summary>
        /// Checks whether the selected plant still exists when moving between the two version
        /// numbers in a_data[0] and a_data[1]. It then refreshes parameter 130 from the version
        /// link and, when a protocol is selected, publishes extra conversion data and replays the
        /// post-read of parameter 9. It returns false only when the compatibility check fails.
        /// </summary>
        public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            int paramCount = a_data.Count;
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            int fromVersion = dataManager.ExtractInt();
            int toVersion = dataManager.ExtractInt();

            // Parameter 4 selects which plant parameter is checked: a value of 0 picks parameter
            // 6, and any other value picks parameter 5.
            IBaseParameter plant = ((ITreeItem)a_applicationInfo.getDatabase().currentParameterTable.parameters[4]).intValue == 0
                ? a_applicationInfo.getDatabase().currentParameterTable.parameters[6]
                : a_applicationInfo.getDatabase().currentParameterTable.parameters[5];
            // A target above the source counts as upward (1); an equal or lower target counts as
            // downward (-1).
            int direction = (toVersion - fromVersion > 0) ? 1 : -1;

            if (!Utility.CheckPlantCompatibility(a_applicationInfo, plant, direction))
            {
                // Shows the target version as major.minor: 305 becomes "3.05" and 1210 becomes
                // "12.10".
                string strVersion = string.Format("{0:d1}.{1:d2}", toVersion / 100, toVersion % 100);
                CMessageBox.Show($"Conversion to v{strVersion} and older is not possible\r\n Plant: {plant.getProcessed()} does not exist in that version");
                return false;
            }

            // Resolves the current value of parameter 130 through the "_VER" version link and
            // writes it back into parameter 130.
            int versionNr = new CVersionLinkLinkResolver("_VER", (CBaseDatabase)a_applicationInfo.getDatabase()).getCurrentIntValue(130);
            ((ITreeItem)a_applicationInfo.getDatabase().currentParameterTable.parameters[130]).intValue = versionNr;

            // Items after the two version numbers, if any, are mapped from id to communication
            // item, and a duplicate id among them makes Dictionary.Add throw. The map is stored as
            // AppDomain data under "convertParameters", where code in the same process can fetch
            // it with GetData.
            if (paramCount > 2 && a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex != -1)
            {
                Dictionary<int, string> convertParameters = new Dictionary<int, string>();
                for (int i = 2; i < paramCount; i++)
                {
                    convertParameters.Add((a_data[i] as CBaseParameter).id, ((ITreeItem)(a_data[i] as IBaseParameter)).communicationItem);
                }
                AppDomain.CurrentDomain.SetData("convertParameters", convertParameters);
            }

            // Re-runs the post-read handling of parameter 9 with the caller's delayed-operation
            // list, but only when a protocol index is set (not -1).
            if (a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex != -1)
            {
                ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9].postRead(a_delayedOperation);
            }
            return true;
        }

        /// <summary>
        /// Expands the hex value in a_data[1] into display text, keeping that item's icon index.
        /// Format b gives one '|' or 'O' per bit, format r gives time ranges, and format x yields
        /// an empty value. Any exception, such as a non-hex pair or an odd length, ends in an empty
        /// value instead of propagating.
        /// </summary>
        public static TConvertInResult ConvertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            TConvertInResult tCIR = new TConvertInResult();
            tCIR.iconIndex = a_data[1].iconIndex;
            String strValue = "";
            try
            {
                strValue = a_data[1].Value;
                string format = a_data[2].Value;
                string timestr;
                double factor = 15;   //Y-Axis ticks for daymap
                int nXRange = 60;     //X-Axis ticks for daymap
                string strMemory = strValue;
                strValue = string.Empty;
                if (format.Contains('x') || format.Contains('X'))
                {
                    //hexdigit ignore - empty value!
                }
                else if (format.Contains('b') || format.Contains('B'))
                {
                    //binary
                    for (int i = 0; i < strMemory.Length; i = i + 2)
                    {
                        // Each pair of hex digits is one byte, written out from bit 0 upward. For
                        // example, "05" becomes "|O|OOOOO", the inverse of the b branch of
                        // ConvertBitArrayToRaw.
                        byte val1 = System.Convert.ToByte(strMemory.Substring(i, 2), 16);
                        for (int j = 0; j < 8; j++)
                        {
                            int mask = 1 << j;
                            if ((val1 & mask) > 0)
                            {
                                strValue = strValue + "|";
                            }
                            else
                            {
                                strValue = strValue + "O";
                            }
                        }
                    }
                }
                else if (format.Contains('r') || format.Contains('R'))
                {
                    // b_info is the state of the previous slot. A change from off to on opens a
                    // range, and a change from on to off closes it.
                    bool b_info = false;
                    //raw format from trovis
                    int i = 0;
                    for (; i < strMemory.Length; i = i + 2)
                    {
                        byte val1 = System.Convert.ToByte(strMemory.Substring(i, 2), 16);
                        for (int j = 0; j < 8; j++)
                        {
                            // i counts hex characters, so i * 8 / 2 is the byte's first slot and
                            // adding j gives the slot. Slot × 15 / 60 is the hour and slot × 15 %
                            // 60 the minutes, so slot 34 is 510 minutes, shown as "08:30".
                            int nMinute = ((i * 8 / 2 + j) * (int)factor) / nXRange;
                            if (nXRange > 1) timestr = string.Format("{0:d2}:{1:d2}", nMinute, ((i * 8 / 2 + j) * (int)factor) % nXRange);
                            else timestr = string.Format("{0:d2}", nMinute);
                            int mask = 1 << j;
                            bool bNewInfo = ((val1 & mask) > 0);
                            // A new range starts with its time, preceded by "; " when an earlier
                            // range already exists.
                            if ((b_info == false) && (bNewInfo == true))
                            {
                                if (strValue != string.Empty)
                                    strValue = strValue + "; ";
                                strValue = strValue + timestr;
                            }
                            else if ((bNewInfo == false) && (b_info == true))
                            {
                                // The end time is that of the first slot that is off again, so
                                // slots 24 to 33 read back as "06:00 - 08:30", matching what
                                // ConvertBitArrayToRaw writes.
                                strValue = strValue + " - " + timestr;
                            }
                            b_info = ((val1 & mask) > 0);
                        }
                    }
                    // A range still open after the last byte is closed at the slot just past the
                    // end; for a full 12-byte map that is slot 96, shown as "24:00".
                    if (b_info == true)
                    {
                        int nMinute = ((i * 8 / 2) * (int)factor) / nXRange;
                        if (nXRange > 1) timestr = string.Format("{0:d2}:{1:d2}", nMinute, ((i * 8 / 2) * (int)factor) % nXRange);
                        else timestr = string.Format("{0:d2}", nMinute);
                        strValue = strValue + " - " + timestr;
                    }
                }
                tCIR.Value = strValue;
                return tCIR;

            }
            catch (Exception)
            {
                // On failure the value is cleared, but the icon index copied from a_data[1] is
                // kept.
                tCIR.Value = "";
                return tCIR;
            }
        }

        /// <summary>
        /// Mirrors the bit order of every byte in the hex string strSrc and writes the result to
        /// strDest, which is cleared first. Both values of bNormalTo5579 give the same mapping, bit
        /// b to bit 7 − b, so applying it twice restores the input. For example, "01" becomes "80"
        /// and "05" becomes "A0". An odd length or a non-hex pair throws, and the exception reaches
        /// the caller.
        /// </summary>
        public static void SwapBits(bool bNormalTo5579, ref string strDest, ref string strSrc)
        {
            String strValueHex = string.Empty;
            strDest = string.Empty;
            try
            {
                int buchse = 0;
                for (int i = 0; i < strSrc.Length; i = i + 2)
                {
                    byte val1;
                    byte srcbyte = 0;
                    val1 = System.Convert.ToByte(strSrc.Substring(i, 2), 16);

                    // For each of the eight bit positions, a set source bit sets the mirrored bit
                    // in the output byte.
                    for (buchse = 0; buchse < 8; buchse++)
                    {
                        int sourceBit;
                        int destBit;

                        if (bNormalTo5579)
                        {
                            sourceBit = 1 << buchse;
                            destBit = 128 >> buchse;
                        }
                        else
                        {
                            sourceBit = 128 >> buchse;
                            destBit = 1 << buchse;
                        }

                        if ((val1 & sourceBit) > 0)
                        {
                            srcbyte |= (Byte)destBit;
                        }
                    }
                    strValueHex = srcbyte.ToString("X2");
                    strDest = strDest + strValueHex;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Lets the user edit a numeric error code. The first item's text must parse as an unsigned
        /// 16-bit number, otherwise Convert throws. On OK the dialog's value is written back into
        /// the first item as decimal text, and the method returns true whether the dialog was
        /// confirmed or cancelled.
        /// </summary>
        public static CSimpleEditActionResult EditErrorCode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CErrCodeDlg dlg = new CErrCodeDlg();
            dataManager.InitIterator();
            string currentValue = dataManager.ExtractString();
            dlg.m_ushortErrCode = Convert.ToUInt16(currentValue);
            if (dlg.ShowDialog() == true)
            {
                string strChoice = String.Format("{0}", dlg.m_ushortErrCode);
                dataManager.InitIterator();
                dataManager.AddString(strChoice, 2, 0);
            }
            return true;
        }

        /// <summary>
        /// After a bit array has been edited, pushes it to the device in online mode and then
        /// copies it locally into seven items. Items are read in the order: bit array, format,
        /// current value, and, in online mode only, the first of seven consecutive device ids.
        /// </summary>
        public static CSimpleActionResult PostEditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            string memory = dataManager.ExtractString(); //bit array
            dataManager.ExtractInt(); //format

            // The online flag comes from the object registered under "ApplicationRemoteControl".
            // Offline there is no device traffic, and only the local copy below runs.
            bool isOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            dataManager.ExtractString();  //current value
            if (isOnlineMode)
            {
                IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();

                List<CReadWriteParameter> parameterList = new List<CReadWriteParameter>();
                string firstId = dataManager.ExtractString();   //first id

                // short.Parse throws for text that is not numeric or lies outside -32768 to 32767.
                // The seven ids are nId to nId + 6, so 4100 gives 4100 to 4106, each carrying the
                // same bit array.
                int nId = short.Parse(firstId);
                bool bAllIdsValid = true;
                for (int i = 0; bAllIdsValid && i < 7; i++)
                {
                    firstId = string.Format("{0}", nId + i);
                    CReadWriteParameter rwParam = new CReadWriteParameter() { id = firstId, data = memory };
                    parameterList.Add(rwParam);
                }
                // Failures while writing the group are caught and dropped, so the read-back and
                // rewrite that follow still run.
                try
                {
                    clientDeviceCommunication.writeGroupAsync("PostEditBitArray", parameterList);
                    byte percent = 0;
                    RWParameterErrorEnum error = RWParameterErrorEnum.OK;
                    // Polls the group state every 100 ms, tracing the percentage, until it reaches
                    // 100, then clears the named group.
                    while (percent < 100) //Timeout
                    {
                        clientDeviceCommunication.getAsyncGroupState("PostEditBitArray", out error, out percent);
                        Thread.Sleep(100);
                        Trace.WriteLine("PostEditBitArray " + percent.ToString());
                    }
                    clientDeviceCommunication.clearGroup("PostEditBitArray");
                }
                catch (Exception)
                {
                }
                string strParameter = String.Format("{0}", 162);
                parameterList.Clear();
                // After the loop, firstId holds the last id written (nId + 6). That single
                // parameter is read back from the device and then written again, in that order.
                CReadWriteParameter lastWriteParam = new CReadWriteParameter() { id = firstId, data = "0" };
                parameterList.Add(lastWriteParam);

                // As in GlobalPreWrite, the reply is taken from the entry's data field, so the
                // write that follows sends back the value just read.
                clientDeviceCommunication.readGroupAsync("readStatusGroup", parameterList);
                byte percentR = 0;
                RWParameterErrorEnum errorR = RWParameterErrorEnum.OK;
                while (percentR < 100) //Timeout
                {
                    clientDeviceCommunication.getAsyncGroupState("readStatusGroup", out errorR, out percentR);
                    Thread.Sleep(100);
                    Trace.WriteLine("readStatusGroup " + percentR.ToString());
                }
                clientDeviceCommunication.clearGroup("readStatusGroup");
                clientDeviceCommunication.writeGroupAsync("writeStatusGroup", parameterList);
                percentR = 0;
                errorR = RWParameterErrorEnum.OK;
                while (percentR < 100) //Timeout
                {
                    clientDeviceCommunication.getAsyncGroupState("writeStatusGroup", out errorR, out percentR);
                    Thread.Sleep(100);
                    Trace.WriteLine("writeStatusGroup " + percentR.ToString());
                }
                clientDeviceCommunication.clearGroup("writeStatusGroup");
                // The adapter fetched from the application's additional values is disposed at the
                // end of the online block.
                easyCommunicationAdapter.Dispose();
            }

            // Regardless of online mode, the iterator is moved past the leading items named in the
            // inline notes, and the bit array is written into the next seven items.
            dataManager.InitIterator();
            dataManager.MoveIterator(1); //skip curvendata
            dataManager.MoveIterator(3); //skip title
            for (int i = 0; i < 7; i++)
            {
                dataManager.AddString(memory, 2, 0); //raw data
            }

            // Last, the first item is reset to 24 zero hex digits, a 12-byte map with every slot
            // off.
            dataManager.InitIterator();

            dataManager.AddString("000000000000000000000000", 2, 0);  //clear shadow


            return true;
        }
        /// <summary>
        /// Runs the same device sequence as PostEditBitArray, but for one id: it writes the bit
        /// array, reads that id back and writes the read value again. int.Parse throws for a
        /// non-numeric id. Nothing is copied into local items, and the result is true both online
        /// and offline.
        /// </summary>
        public static CSimpleActionResult PostEditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            string memory = dataManager.ExtractString(); //bit array
            dataManager.ExtractInt(); //format

            bool isOnlineMode = ((IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl")).isOnlineMode;
            dataManager.ExtractString();  //current value
            if (isOnlineMode)
            {
                IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();

                List<CReadWriteParameter> parameterList = new List<CReadWriteParameter>();
                string firstId = dataManager.ExtractString();   //first id
                int id = int.Parse(firstId);
                CReadWriteParameter rwParam = new CReadWriteParameter() { id = firstId, data = memory };
                parameterList.Add(rwParam);

                // Write errors are caught and ignored so that the read-back and rewrite still
                // happen.
                try
                {
                    clientDeviceCommunication.writeGroupAsync("PostEditDay", parameterList);
                    byte percent = 0;
                    RWParameterErrorEnum error = RWParameterErrorEnum.OK;
                    while (percent < 100) //Timeout
                    {
                        clientDeviceCommunication.getAsyncGroupState("PostEditDay", out error, out percent);
                        Thread.Sleep(100);
                        Trace.WriteLine("PostEditDay " + percent.ToString());
                    }
                    clientDeviceCommunication.clearGroup("PostEditDay");
                }
                catch (Exception)
                {
                }

                string strParameter = String.Format("{0}", 162);
                parameterList.Clear();
                CReadWriteParameter lastWriteParam = new CReadWriteParameter() { id = firstId, data = "0" };
                parameterList.Add(lastWriteParam);

                clientDeviceCommunication.readGroupAsync("readStatusGroupx", parameterList);
                byte percentR = 0;
                RWParameterErrorEnum errorR = RWParameterErrorEnum.OK;
                while (percentR < 100) //Timeout
                {
                    clientDeviceCommunication.getAsyncGroupState("readStatusGroupx", out errorR, out percentR);
                    Thread.Sleep(100);
                    Trace.WriteLine("readStatusGroupx" + percentR.ToString());
                }
                clientDeviceCommunication.clearGroup("readStatusGroupx");

                clientDeviceCommunication.writeGroupAsync("writeStatusGroupx", parameterList);
                percentR = 0;
                errorR = RWParameterErrorEnum.OK;
                while (percentR < 100) //Timeout
                {
                    clientDeviceCommunication.getAsyncGroupState("writeStatusGroupx", out errorR, out percentR);
                    Thread.Sleep(100);
                    Trace.WriteLine("writeStatusGroupx " + percentR.ToString());
                }
                clientDeviceCommunication.clearGroup("writeStatusGroupx");
                easyCommunicationAdapter.Dispose();
            }
            return true;
        }


        /// <summary>
        /// Edits an address between 1 and the bound given as text in the third item; items are read
        /// as current value, name and upper bound. Cancel returns false with nothing written. On OK
        /// the new number goes back into the first item as decimal text. Non-numeric value or bound
        /// text makes Convert.ToInt32 throw.
        /// </summary>
        public static CSimpleEditActionResult EditStationAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CChangeParamDlg dlg = null;
            try
            {
                dlg = new CChangeParamDlg();
            }
            catch (Exception)
            {
            }
            dataManager.InitIterator();
            string currentValue = dataManager.ExtractString(); //first value
            dlg.m_strName = dataManager.ExtractString();
            dlg.m_strRange = dataManager.ExtractString(); //End Toggle String
            dlg.m_nValue = System.Convert.ToInt32(currentValue);
            dlg.m_nStart = 1; //Anfang
            dlg.m_nEnd = System.Convert.ToInt32(dlg.m_strRange);
            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            currentValue = String.Format("{0}", dlg.m_nValue);
            dataManager.InitIterator();
            dataManager.AddString(currentValue, 2, 0);
            return true;
        }

        /// <summary>
        /// Performs the same steps as EditStationAddress: a range of 1 to the bound in the third
        /// item, the value written to the first item on OK, and false on cancel.
        /// </summary>
        public static CSimpleEditActionResult EditGeraetebusAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CChangeParamDlg dlg = null;
            try
            {
                dlg = new CChangeParamDlg();
            }
            catch (Exception)
            {
            }
            dataManager.InitIterator();
            string currentValue = dataManager.ExtractString(); //first value
            dlg.m_strName = dataManager.ExtractString();
            dlg.m_strRange = dataManager.ExtractString(); //End Toggle String
            dlg.m_nValue = System.Convert.ToInt32(currentValue);
            dlg.m_nStart = 1; //Anfang
            dlg.m_nEnd = System.Convert.ToInt32(dlg.m_strRange);
            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            currentValue = String.Format("{0}", dlg.m_nValue);
            dataManager.InitIterator();
            dataManager.AddString(currentValue, 2, 0);
            return true;
        }

        /// <summary>
        /// Shows the raw hex bit array in a dialog after mirroring each byte's bits, and mirrors
        /// them back before storing. The dialog gets its name and unit from the second and third
        /// items, a 0 to 15 range and a factor of 1/60.
        /// </summary>
        public static CSimpleEditActionResult EditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CEditBitsDlg dlg = new CEditBitsDlg();
            dataManager.InitIterator();

            string strTemp = dataManager.ExtractString();
            // The dialog receives the mirrored form, so a stored "01" appears to the dialog as
            // "80".
            SwapBits(true, ref dlg.m_strData, ref strTemp);

            dlg.m_strName = dataManager.ExtractString();
            dlg.m_strUnit = dataManager.ExtractString();
            dlg.m_min = 0.0;
            dlg.m_max = 15.0;
            dlg.m_factor = 1.0 / 60;
            dlg.a_applicationInfo = a_applicationInfo;
            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            // When the dialog reports m_bMoreThanThree, the method still returns true but stores
            // nothing. Otherwise the dialog data is mirrored back and written as raw data into the
            // first item.
            if (dlg.m_bMoreThanThree == false)
            {
                SwapBits(false, ref strTemp, ref dlg.m_strData);
                dataManager.InitIterator();
                dataManager.AddString(strTemp, 2, 0);  //raw data
            }
            return true;
        }


        /// <summary>
        /// Copies a read value into a target item only when the database's current version lies in
        /// an inclusive range and the format check matches. Items are read in the order:
        /// placeholder, minimum version, maximum version, expected format, value, actual format.
        /// </summary>
        public static CSimpleActionResult PostReadAndCheckParam(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            // The first item's value is read only to advance the iterator; the version actually
            // used is the version table's current number.
            int curDevice = dataManager.ExtractInt();
            curDevice = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
            int minDevice = dataManager.ExtractInt();
            int maxDevice = dataManager.ExtractInt();
            int curPc = dataManager.ExtractInt();
            int readValue = dataManager.ExtractInt();
            int byteFormat = dataManager.ExtractInt();

            // For example, version 305 with bounds 300 and 310 and byteFormat equal to curPc
            // passes. Version 311, or a differing format, skips the write. The method returns true
            // either way.
            if ((curDevice >= minDevice) && (curDevice <= maxDevice) && (byteFormat == curPc))
            {
                dataManager.InitIterator();
                dataManager.MoveIterator(3); //skip title
                dataManager.AddString(readValue, 0, 16388);
            }

            return true;
        }

        /// <summary>
        /// Writes the PC clock to the device, using the ids held as text in items 1 to 3. Hour and
        /// minute go as "HHMM", day and month as "DDMM", and the year as four digits. At 09:07 the
        /// first entry is "0907", and day 3 of month 11 gives "0311". No online check is made
        /// before the device is contacted.
        /// </summary>
        public static CSimpleActionResult UhrzeitDatum(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();

            List<CReadWriteParameter> parameterList = new List<CReadWriteParameter>();
            CReadWriteParameter m_20 = new CReadWriteParameter() { id = a_data[1].Value, data = string.Format("{0:d2}{1:d2}", DateTime.Now.Hour, DateTime.Now.Minute) };
            CReadWriteParameter m_21 = new CReadWriteParameter() { id = a_data[2].Value, data = string.Format("{0:d2}{1:d2}", DateTime.Now.Day, DateTime.Now.Month) };
            CReadWriteParameter m_22 = new CReadWriteParameter() { id = a_data[3].Value, data = DateTime.Now.Year.ToString() };
            parameterList.Add(m_20);
            parameterList.Add(m_21);
            parameterList.Add(m_22);

            // Writes all three entries as one group and polls every 100 ms until 100 percent, then
            // clears the group and disposes the adapter.
            clientDeviceCommunication.writeGroupAsync("UhrzeitDatum", parameterList);
            byte percent = 0;
            RWParameterErrorEnum error = RWParameterErrorEnum.OK;
            while (percent < 100) //Timeout
            {
                clientDeviceCommunication.getAsyncGroupState("UhrzeitDatum", out error, out percent);
                Thread.Sleep(100);
                Trace.WriteLine("UhrzeitDatum " + percent.ToString());
            }
            clientDeviceCommunication.clearGroup("UhrzeitDatum");
            easyCommunicationAdapter.Dispose();
            return true;
        }

        public static CSimpleEditActionResult EditNummer(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);

            // Traces the text of every non-null item. Reading parameterFlags into a local, with
            // any exception swallowed, does not affect the result.
            for (int n = 0; n < a_data.Count; n++)
            {
                ITreeItem itm = a_data[n];
                if (itm != null)
                {
                    String Value = itm.Value;
                    Trace.WriteLine(string.Format("EditNummer({0}\n", Value));
                    try
                    {
                        var flags = itm.parameterFlags;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            CChangeTextParamDlg dlg = new CChangeTextParamDlg();
            dataManager.InitIterator();
            // Reads the editable text, skips one item, then reads the name and a range item. The
            // range text is then replaced by a fixed list of allowed characters: P, -, and the
            // digits 0 to 9.
            dlg.m_strValue = dataManager.ExtractString(); //first value            
            dataManager.MoveIterator(1); //skip
            dlg.m_strName = dataManager.ExtractString();
            dlg.m_strRange = dataManager.ExtractString(); //End Toggle String
            dlg.m_strRange = "P, -, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9";

            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            dataManager.InitIterator();
            // On OK the edited text is written unchanged into the first item; cancel returns
            // false.
            dataManager.AddString(dlg.m_strValue, 2, 0);  //RAW Data
            return true;
        }

        /// <summary>
        /// Switches the language database. It sets the global application name and language code,
        /// opens the default database once with the fixed "deu" file, then closes and reopens the
        /// language database. The new file name is built from a_strLanguageCode, so "eng" gives a
        /// name ending in "_eng.xml".
        /// </summary>
        public static void setLanguageFile(string a_strPath, string a_strLanguageCode)
        {
            Globals.g_strAppName = "IXRIRIO TROVIS-VIEW";
            Globals.g_strLangCode = a_strLanguageCode;
            // The default database is opened only if it is not already open, so a later call with
            // another language leaves it unchanged.
            if (Globals.g_DefaultDBase.IsOpened() == false)
            {
                Globals.g_DefaultDBase.m_strPath = String.Format("{0}", a_strPath);
                Globals.g_DefaultDBase.m_strLangauge = String.Format("{0}", a_strLanguageCode);
                Globals.g_DefaultDBase.m_strDataBase = String.Format("Trovis5573_1dll_{0}.xml", "deu");
                Globals.g_DefaultDBase.XMLOpenDB();
            }

            // Closing first lets the language database be reopened with a different file on every
            // call.
            Globals.g_DBase.XMLCloseDB( );
            Globals.g_DBase.m_strPath = String.Format("{0}", a_strPath);
            Globals.g_DBase.m_strLangauge = String.Format("{0}", a_strLanguageCode);
            Globals.g_DBase.m_strDataBase = String.Format("Trovis5573_1dll_{0}.xml", a_strLanguageCode);
            if (Globals.g_DBase.XMLOpenDB())
            {
                string strTemp = "";
                // After a successful open, one translated string is looked up into a local.
                Globals.g_DBase.XMLGetTranslatedString("DLG_SETKEYNUMBER_TITLE", ref strTemp);
            }
        }

        /// <summary>
        /// Plain holder for a parameter's id, communication item, name and value, all as strings.
        /// </summary>
        public struct ParameterEntry
        {
            public String Id;
            public String communicationItem;
            public String name;
            public String Value;
        }

        /// <summary>
        /// Plain holder for six strings: id, next id, item id, source table, and the sRead and
        /// sWrite texts.
        /// </summary>
        public struct TreeItemStruct
        {
            public String sId;
            public String sNextId;
            public String sItemId;
            public String sFromTable;
            public String sRead;
            public String sWrite;
        }


        /// <summary>
        /// Offers the operating modes from the database user table "BETRIEB" (values 0 to 10) in a
        /// choice dialog and stores the chosen entry into the first item on OK. Mode value 3 is
        /// left out of the list. The method returns true even on cancel.
        /// </summary>
        public static CSimpleEditActionResult EditBetriebsart(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            string strNumParameters = String.Format("{0}", dataManager.GetCount());
            string strChoice = dataManager.ExtractString();

            CBaseUserTable tableModeOfOperation;
            ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("BETRIEB", out tableModeOfOperation); // function table from database
            string[] arrAValues = tableModeOfOperation.getCurrentNameColumn(0, "Value", "Name", "0..10");
            CLogParamDlg logDlg = new CLogParamDlg();

            // Blank names are skipped; each remaining name is mapped to its value as integer text.
            for (int i = 0; i < arrAValues.Length; i++)
            {
                if (!string.IsNullOrEmpty(arrAValues[i]))
                {
                    string opModeName = arrAValues[i];
                    double opModeId = tableModeOfOperation.getValueForIndex(0, "Value", i);
                    if (opModeId != 3) // remoteOperation  da se in trovis5573_1 ne da nastaviti kot user mode.
                    {
                        logDlg.m_dataMap.Add(opModeName, ((int)opModeId).ToString());
                    }
                    
                }

            }
            // The dialog preselects the item's current displayed text and uses the item's name as
            // its label.
            logDlg.m_strChoice = a_data[0].Value; //Current Value
            logDlg.m_strText = a_data[0].name;
            logDlg.ShowDialog();
            if (logDlg.DialogResult.GetValueOrDefault())
            {
                // The selection is written as is into the first item. ConvertBetriebsartToRaw
                // later maps such a name back to its number.
                strChoice = String.Format("{0}", logDlg.m_strChoice); //current name (not value)
                dataManager.InitIterator();
                dataManager.AddString(strChoice, 2, 0);
            }

            return true;
        }
        /// <summary>
        /// Turns a raw mode number from the first item into its name from "BETRIEB". If no entry
        /// matches, the number itself is shown. Any exception, such as a missing table, leaves the
        /// value empty, and the icon index is -1 in every case.
        /// </summary>
        public static TConvertInResult ConvertBetriebsartToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            TConvertInResult operatingModeResult = new TConvertInResult();
            operatingModeResult.iconIndex = -1;
            try
            {
                CDataManager dataManager = new CDataManager(a_data);
                dataManager.InitIterator();
                int gotValue = dataManager.ExtractInt(); //raw Data
                operatingModeResult.Value = gotValue.ToString();

                CBaseUserTable tableModeOfOperation;
                ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("BETRIEB", out tableModeOfOperation); // function table from database
                string[] arrAValues = tableModeOfOperation.getCurrentNameColumn(0, "Value", "Name", "0..10");
                for (int i = 0; i < arrAValues.Length; i++)
                {
                    if (!string.IsNullOrEmpty(arrAValues[i]))
                    {
                        string opModeName = arrAValues[i];
                        double opModeId = tableModeOfOperation.getValueForIndex(0, "Value", i);
                        // The first entry with a matching value wins; later entries with the same
                        // value are never shown.
                        if (gotValue == opModeId)
                        {
                            operatingModeResult.Value = opModeName;
                            break;
                        }
                    }
                }

                return operatingModeResult;
            }
            catch (Exception)
            {
                operatingModeResult.Value = "";
                return operatingModeResult;
            }
        }

        /// <summary>
        /// Inverse of ConvertBetriebsartToProcessed: finds the entry whose name equals the first
        /// item's text and returns its value as integer text. Unlike EditBetriebsart, value 3 is
        /// not excluded here. Text that matches no name, including a bare number, is returned
        /// unchanged.
        /// </summary>
        public static String ConvertBetriebsartToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string user_mode_value = "";
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            user_mode_value = dataManager.ExtractString(); //  Value                                                      

            CBaseUserTable tableModeOfOperation;
            ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("BETRIEB", out tableModeOfOperation); // function table from database

            string[] arrAValues = tableModeOfOperation.getCurrentNameColumn(0, "Value", "Name", "0..10");
            for (int i = 0; i < arrAValues.Length; i++)
            {
                if (!string.IsNullOrEmpty(arrAValues[i]))
                {
                    string opModeName = arrAValues[i];
                    double opModeId = tableModeOfOperation.getValueForIndex(0, "Value", i);

                    if (user_mode_value == opModeName)
                        return ((int)opModeId).ToString();
                }
            }
            return user_mode_value;  //cannot convert name to value, so return current value (fallback)
        }


        /// <summary>
        /// Generic integer edit: items are current value, name, minimum and maximum, all parsed
        /// with Convert.ToInt32. A constructor failure is reported in a message box. On OK the
        /// value is written back to the first item as decimal text; cancel returns false.
        /// </summary>
        public static CSimpleActionResult View4EditValueDlg(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CChangeParamDlg dlg = null;
            try
            {
                dlg = new CChangeParamDlg();
            }
            catch (Exception x)
            {
                MessageBox.Show("EditStationAddress \r\n" + x.Message);
            }
            dataManager.InitIterator();
            string currentValue = dataManager.ExtractString(); //first value
            dlg.m_strName = dataManager.ExtractString();
            string strTemp = dataManager.ExtractString(); //min
            string strEnd = dataManager.ExtractString(); //max
            dlg.m_nValue = System.Convert.ToInt32(currentValue);
            dlg.m_nStart = System.Convert.ToInt32(strTemp);
            dlg.m_nEnd = System.Convert.ToInt32(strEnd);
            if (dlg.ShowDialog() != true)
            {
                return false;
            }
            currentValue = String.Format("{0}", dlg.m_nValue);
            dataManager.InitIterator();
            dataManager.AddString(currentValue, 2, 0);
            return true;
        }


        /// <summary>
        /// Reads a string value from a per-user registry key under a fixed base path plus
        /// a_strName. CreateSubKey opens the key or creates it, so even a read leaves the key in
        /// place. A missing value returns the default, a value of another type makes the cast
        /// throw, and the finally block closes the key on every path.
        /// </summary>
        protected static string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
        {
            RegistryKey theKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                if (theKey.GetValue(a_strKeyName) == null)
                {
                    return a_strDefault;
                }
                else
                    return (String)theKey.GetValue(a_strKeyName);
            }
            finally
            {
                theKey.Close();
            }
        }
        /// <summary>
        /// Same pattern for a DWORD value; a value stored as a string or another type makes the int
        /// cast throw.
        /// </summary>
        protected static int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
        {
            RegistryKey theKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                if (theKey.GetValue(a_strKeyName) == null)
                {
                    return a_nDefault;
                }
                else
                    return (int)theKey.GetValue(a_strKeyName);
            }
            finally
            {
                theKey.Close();
            }
        }

        /// <summary>
        /// Reads a DWORD flag: any non-zero number is true, zero is false, and a missing value
        /// gives the default.
        /// </summary>
        protected static bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
        {
            RegistryKey theKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\IXRIRIO AG\\MibeTor_CS\\" + a_strName);
            try
            {
                if (theKey.GetValue(a_strKeyName) == null)
                {
                    return a_bDefault;
                }
                else
                    return (int)theKey.GetValue(a_strKeyName) != 0 ? true : false;
            }
            finally
            {
                theKey.Close();
            }
        }


        /// <summary>
        /// Runs before a write to the device. It updates the version parameter, queries the device
        /// for status, and builds a confirmation message. For the "Speichermodul" protocol it only
        /// informs and returns true. Otherwise it compares the station and baud parameters with the
        /// registry connection settings, warns on a mismatch and corrects them if the user
        /// confirms. It returns true when the write may go ahead and false on cancel.
        /// </summary>
        public static CSimpleActionResult GlobalPreWrite(IList<ITreeItem> a_data,
            IApplicationInfo a_applicationInfo,
            IList<IDelayedOperation> a_delayedOperation)
        {

            int versionNr = new CVersionLinkLinkResolver("_VER", (CBaseDatabase)a_applicationInfo.getDatabase()).getCurrentIntValue(130);

            // Short version numbers are scaled: anything from 301 to 29999 is multiplied by 100,
            // so 305 becomes 30500. Values of 300 and below, and 30000 and above, stay as they
            // are.
            if ((versionNr > 300) && (versionNr < 30000))
            {
                versionNr = versionNr * 100;
            }
            ((ITreeItem)a_applicationInfo.getDatabase().currentParameterTable.parameters[130]).intValue = versionNr;

            int indexProtocol = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;
            // Two resource managers are set to the application language: a local one for this
            // message text, and the shared CGUIResourceManager, whose static constructor runs no
            // later than this access.
            CWPFLanguageResourceManager rm = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
            rm.setLanguage(a_applicationInfo.language);
            CGUIResourceManager.resourceManager.setLanguage(a_applicationInfo.language);
            bool bOldMBVersion = false;
            int deviceTimeout = -1;
            string strAdvertisement2 = "";
            // Protocols other than "Speichermodul" read ids 200 and 82 from the device; the
            // "Speichermodul" protocol reads the "isLargeMempen" entry instead.
            if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[indexProtocol].protocolName != "Speichermodul")
            {
                IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();

                List<CReadWriteParameter> parameterList = new List<CReadWriteParameter>();

                string strParameter = String.Format("{0}", 200);

                parameterList.Clear();
                CReadWriteParameter readWriteParamBusy = new CReadWriteParameter() { id = strParameter, data = "0" };   //allso used to determinate mem-Pen
                CReadWriteParameter readWriteParamMBWriteTimeout = new CReadWriteParameter() { id = "82", data = "0" };
                parameterList.Add(readWriteParamBusy);
                parameterList.Add(readWriteParamMBWriteTimeout);

                // Both ids are read in one group; once polling reaches 100, their data fields hold
                // the device's replies.
                clientDeviceCommunication.readGroupAsync("readStatusGroup", parameterList);
                byte percentR = 0;
                RWParameterErrorEnum errorR = RWParameterErrorEnum.OK;
                while (percentR < 100) //Timeout
                {
                    clientDeviceCommunication.getAsyncGroupState("readStatusGroup", out errorR, out percentR);
                    Thread.Sleep(100);
                    Trace.WriteLine("readStatusGroup " + percentR.ToString());
                }
                clientDeviceCommunication.clearGroup("readStatusGroup");

                int readVal;
                // A failed parse leaves readVal at 0, so an unreadable id 200 counts as
                // bOldMBVersion, as does any value below 185.
                Int32.TryParse(readWriteParamBusy.data, out readVal);
                //if id not exist(old devices) or device granted write operation
                bOldMBVersion = (readVal < 185); //id is not known or not granted by device
                // deviceTimeout stays -1 unless id 82 was read without error. A successful read
                // whose text does not parse sets it to 0.
                if (readWriteParamMBWriteTimeout.errorEnum == RWParameterErrorEnum.OK)
                {
                    Int32.TryParse(readWriteParamMBWriteTimeout.data, out deviceTimeout);
                }

                easyCommunicationAdapter.Dispose();

            }
            else
            {
                IEasyCommunicationAdapter easyCommunicationAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
                IClientDeviceCommunication clientDeviceCommunication = easyCommunicationAdapter.getClientDeviceCommunication();
                string strMemory = "isLargeMempen";
                List<CReadWriteParameter> parameterList = new List<CReadWriteParameter>();
                parameterList.Clear();

                CReadWriteParameter readWriteParamBusy = new CReadWriteParameter() { id = strMemory, data = "0" }; //also used to determine mem-PenusedFlashMemory / freeFlashMemory
                parameterList.Add(readWriteParamBusy);

                clientDeviceCommunication.readGroupAsync("readSizeGroup", parameterList);
                byte percentR = 0;
                RWParameterErrorEnum errorR = RWParameterErrorEnum.OK;
                while (percentR < 100) //Timeout
                {
                    clientDeviceCommunication.getAsyncGroupState("readSizeGroup", out errorR, out percentR);
                    Thread.Sleep(100);
                    Trace.WriteLine("readSizeGroup " + percentR.ToString());
                }
                clientDeviceCommunication.clearGroup("readSizeGroup");
                // Only the exact text "False" adds the small-memory note; any other reply adds
                // nothing.
                if (readWriteParamBusy.data == "False")
                {
                    strAdvertisement2 = rm.getString("strSmallMemoryPen");
                }
                easyCommunicationAdapter.Dispose();
            }

            //HAUSADAPTERBACKPLATINE
            IBaseParameter devPUType;
            // The value of parameter 20 decides bTransparentMode, which is on only for 5578 or
            // 5573.
            var hadresVlaueExists =
                a_applicationInfo.getDatabase().currentParameterTable.parameters.TryGetValue(
                    20, out devPUType);
            int devPuValue = ((ITreeItem)devPUType).intValue;
            bool bTransparentMode = (devPuValue == 5578 || devPuValue == 5573);
            //HAUSADAPTERBACKPLATINE

            string strAdvertisement = rm.getString("strWriteGeraetebusDataNichtGeschrieben1") + "\r\n" +
                 rm.getString("strWriteGeraetebusDataNichtGeschrieben2") + "\r\n\r\n" +
                ((bOldMBVersion) ? rm.getString("strWriteGeraetebusDataNichtGeschrieben3").Replace("\\r\\n", "\r\n") : "");



            // For the "Speichermodul" protocol the user only sees an information box, with the
            // small-memory note appended, and the method returns true.
            if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[indexProtocol].protocolName == "Speichermodul")
            {
                string caption = rm.getString("strInformation");
                strAdvertisement = strAdvertisement + strAdvertisement2.Replace("\\r\\n", "\r\n");

                CMessageBox.Show(strAdvertisement, caption, MessageBoxButtons.OK);
                return true;
            }

            strAdvertisement = "\r\n" + strAdvertisement;
            ASCIIEncoding ascii = new ASCIIEncoding();
            string strStation = rm.getString("strStation");
            string strModemFunction = rm.getString("strModemfunction");
            string strPhone = rm.getString("strPhone");
            string strON = rm.getString("strON");
            string strBaud = rm.getString("strBaud");
            string strOFF = rm.getString("strOFF");
            string strMismatch1 = rm.getString("strMismatch1");
            string strMismatch2 = rm.getString("strMismatch2");
            string strMismatch3 = rm.getString("strMismatch3").Replace("\\r\\n", "\r\n");
            string strWriteWarningBaudrateMBTCP1 = rm.getString("strWriteWarningBaudrateMBTCP1");
            string strWriteWarningBaudrateMBTCP2 = rm.getString("strWriteWarningBaudrateMBTCP2");
            string strWriteWarningBaudrateMBTCP = strWriteWarningBaudrateMBTCP1 + "\r\n" + strWriteWarningBaudrateMBTCP2;
            string strTemp = "";
            string strTemp1 = "";
            string strTemp2 = "";
            bool bProblem = false;
            // Connection settings come from the registry key "KTSPPGUI". At most one of the three
            // branches below runs, tested in the order USB, TCP, RS232. With none set, no check
            // runs and strTemp stays empty.
            bool isUSB = loadBoolParam("KTSPPGUI", "IsUSB", false);
            bool is232 = loadBoolParam("KTSPPGUI", "IsRS232", false);
            bool isTCP = loadBoolParam("KTSPPGUI", "IsTcp", false);
            string strPhoneValue = loadStringParam("KTSPPGUI", "Phone", "");
            // Baud code 2 is used when IsBaud9600 is set and 1 otherwise. This matches the display
            // below, where code 1 prints as 19200 and any other code as 9600.
            int nBaudRate = (loadBoolParam("KTSPPGUI", "IsBaud9600", true) ? 2 : 1);
            string strStationValue = loadStringParam("KTSPPGUI", "Station", "255");
            // int.Parse throws if the stored station text is not a number; the default is "255".
            int nStationValue = int.Parse(strStationValue);
            // First() throws when no item with the given id is in a_data, so the caller must pass
            // items 1601, 1602, 1 and 803.
            ITreeItem pc_StationID = a_data.Where(c => ((IBaseParameter)c).id == 1601).First(); //address
            ITreeItem pc_BaudRates = a_data.Where(c => ((IBaseParameter)c).id == 1602).First(); //baudrates
            ITreeItem pc_modem = a_data.Where(c => ((IBaseParameter)c).id == 1).First();
            ITreeItem pc_Phone = a_data.Where(c => ((IBaseParameter)c).id == 803).First();

            bool isCommunication = false;
            // The baud checks below run only when the baud item has a communication item.
            if (pc_BaudRates.communicationItem != null) isCommunication = true;
            if (isUSB)
            {
                strTemp = (bTransparentMode) ? "" : strWriteWarningBaudrateMBTCP;
                // && binds tighter than ||, so a mismatch is either transparent mode with a code
                // other than 1, or a known deviceTimeout that differs from the code. Over USB only
                // the baud is checked.
                if (isCommunication == true && (bTransparentMode == true && pc_BaudRates.intValue != 1 || deviceTimeout != -1 && pc_BaudRates.intValue != deviceTimeout))
                {
                    bProblem = true;
                    if (strTemp1.Length > 0) strTemp1 = strTemp1 + ", ";
                    if (strTemp2.Length > 0) strTemp2 = strTemp2 + ", ";
                    // strTemp1 gathers the values about to be written and strTemp2 the expected
                    // ones, comma separated. Code 1 prints as 19200 and other codes as 9600.
                    strTemp1 = strTemp1 + string.Format("{0}={1}", strBaud, pc_BaudRates.intValue == 1 ? 19200 : 9600);
                    strTemp2 = strTemp2 + string.Format("{0}={1}", strBaud, deviceTimeout == 1 ? 19200 : 9600);
                }
            }
            else if (isTCP)
            {
                strTemp = (bTransparentMode) ? "" : strWriteWarningBaudrateMBTCP;
                // Over TCP the station must equal the registry Station value. For example, item
                // 1601 holding 1 against the default "255" yields "Station=1" and "Station=255",
                // using the localized label.
                if (pc_StationID.intValue != nStationValue)
                {
                    bProblem = true;
                    if (strTemp1.Length > 0) strTemp1 = strTemp1 + ", ";
                    if (strTemp2.Length > 0) strTemp2 = strTemp2 + ", ";
                    strTemp1 = strTemp1 + string.Format("{0}={1}", strStation, pc_StationID.intValue);
                    strTemp2 = strTemp2 + string.Format("{0}={1}", strStation, strStationValue);
                }
                if (isCommunication == true && (bTransparentMode == true && pc_BaudRates.intValue != 1 || deviceTimeout != -1 && pc_BaudRates.intValue != deviceTimeout))
                {
                    bProblem = true;
                    if (strTemp1.Length > 0) strTemp1 = strTemp1 + ", ";
                    if (strTemp2.Length > 0) strTemp2 = strTemp2 + ", ";
                    strTemp1 = strTemp1 + string.Format("{0}={1}", strBaud, pc_BaudRates.intValue == 1 ? 19200 : 9600);
                    strTemp2 = strTemp2 + string.Format("{0}={1}", strBaud, deviceTimeout == 1 ? 19200 : 9600);
                }
            }
            else if (is232)
            {
                // RS232 checks the station the same way as TCP.
                if (pc_StationID.intValue != nStationValue)
                {
                    bProblem = true;
                    if (strTemp1.Length > 0) strTemp1 = strTemp1 + ", ";
                    if (strTemp2.Length > 0) strTemp2 = strTemp2 + ", ";
                    strTemp1 = strTemp1 + string.Format("{0}={1}", strStation, pc_StationID.intValue);
                    strTemp2 = strTemp2 + string.Format("{0}={1}", strStation, strStationValue);
                }
                strTemp = (bTransparentMode) ? "" : strWriteWarningBaudrateMBTCP;
                if (isCommunication == true)
                {
                    // On RS232 the registry baud is compared only when the
                    // transparent/deviceTimeout test finds nothing, so each path adds at most one
                    // baud entry.
                    if (bTransparentMode == true && pc_BaudRates.intValue != 1 || deviceTimeout != -1 && pc_BaudRates.intValue != deviceTimeout)
                    {
                        bProblem = true;
                        if (strTemp1.Length > 0) strTemp1 = strTemp1 + ", ";
                        if (strTemp2.Length > 0) strTemp2 = strTemp2 + ", ";
                        strTemp1 = strTemp1 + string.Format("{0}={1}", strBaud, pc_BaudRates.intValue == 1 ? 19200 : 9600);
                        strTemp2 = strTemp2 + string.Format("{0}={1}", strBaud, deviceTimeout == 1 ? 19200 : 9600);
                    }
                    else if (pc_BaudRates.intValue != nBaudRate)
                    {
                        bProblem = true;
                        if (strTemp1.Length > 0) strTemp1 = strTemp1 + ", ";
                        if (strTemp2.Length > 0) strTemp2 = strTemp2 + ", ";
                        strTemp1 = strTemp1 + string.Format("{0}={1}", strBaud, pc_BaudRates.intValue == 1 ? 19200 : 9600);
                        strTemp2 = strTemp2 + string.Format("{0}={1}", strBaud, nBaudRate == 1 ? 19200 : 9600);
                    }

                }
            }
            // The mismatch message lists the expected values, then the current values, then the
            // mismatch note and the warning text; the first button accepts.
            if (bProblem == true)
            {
                strAdvertisement = strMismatch1 + "(" + strTemp2 + ")" + "\r\n" +
                strMismatch2 + "(" + strTemp1 + ")" + "\r\n" + strMismatch3 + strTemp + "\r\n" + strAdvertisement;

                if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"), strAdvertisement,
                    a_applicationInfo.applicationTitle, new string[] { CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"), CGUIResourceManager.resourceManager.getString("strCancelButton") }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Button1)
                {
                    // The corrections use the registry values. The station is replaced unless the
                    // connection is USB, and the baud code is set to nBaudRate when it differs.
                    // Transparent mode then forces code 1, overriding the previous step. Each
                    // change runs the parameter's postEdit with the delayed operations.
                    if (pc_StationID.intValue != nStationValue && !isUSB)
                    {
                        pc_StationID.Value = nStationValue.ToString();
                        ((IBaseParameter)pc_StationID).postEdit(a_delayedOperation);
                    }
                    if (isCommunication == true && pc_BaudRates.intValue != nBaudRate)
                    {
                        pc_BaudRates.Value = nBaudRate.ToString();
                        ((IBaseParameter)pc_BaudRates).postEdit(a_delayedOperation);
                    }
                    if (bTransparentMode == true)
                    {
                        pc_BaudRates.Value = 1.ToString();
                        ((IBaseParameter)pc_BaudRates).postEdit(a_delayedOperation);
                    }
                    return true;
                }
                // Cancel on the mismatch dialog stops the write by returning false.
                return false;
            }
            else
            {
                // Without a mismatch the user still confirms the write; only the first button
                // returns true.
                string strAdvertisement3 = CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsgDesc") + strTemp + "\r\n" + strAdvertisement;

                if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"), strAdvertisement3,
                    a_applicationInfo.applicationTitle, new string[] { CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"), CGUIResourceManager.resourceManager.getString("strCancelButton") }, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == MessageBoxResultEx.Button1)
                {
                    return true;
                }
                return false;
            }
        }




        /// <summary>
        /// Runs when a communication command starts. The write flag is cleared, then set only if
        /// the sender's runtime type name equals the write command class name below. Read commands
        /// and any other sender leave it false.
        /// </summary>
        public static void OnWriteParam(object sender, CCommunicationCommandStartEventArgs ev)
        {
            m_writeDeviceCommand = false;

            String strClassName = sender.GetType().ToString();
            if (strClassName == "IXRIRIO.TrovisView4Logic.CTV4ReadCommunicationCommand")
            {
                Trace.WriteLine(strClassName);
            }
            else if (strClassName == "IXRIRIO.TrovisView4Logic.CTV4WriteCommunicationCommand")
            {
                Trace.WriteLine(strClassName);
                m_writeDeviceCommand = true;
            }
        }

        /// <summary>
        /// A read clears the write flag and marks a whole-device read when more than 100 parameters
        /// are involved.
        /// </summary>
        public static void OnReadParams(object sender, CParameterCommunicationEventArgs ev)
        {
            m_writeDeviceCommand = false;
            if (ev.communicationParameters.Count > 100)
            {
                m_readWholeDeviceCommand = true;
            }
            else
            {
                m_readWholeDeviceCommand = false;
            }
        }
        /// <summary>
        /// A write sets the write flag and clears the whole-device read flag.
        /// </summary>
        public static void OnWriteParams(object sender, CParameterCommunicationEventArgs ev)
        {
            m_writeDeviceCommand = true;
            m_readWholeDeviceCommand = false;
        }



        /// <summary>
        /// Turns the status in the first item into a list of up to three translated alarm texts,
        /// one per low bit (0x01, 0x02, 0x04). The byte cast keeps the lowest eight bits, and bits
        /// above 0x04 are ignored. An exception shows a message box with the item's value and
        /// returns an empty string.
        /// </summary>
        public static string ConvertAnalogInputToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strValue = "";
            try
            {
                byte AIStatus = (byte)a_data[0].intValue;
                string[] strAlarmeId = new string[] { "DLG_AE_1", "DLG_AE_2", "DLG_AE_3" };
                string strAlarme1 = "";
                string strAlarme2 = "";
                string strAlarme3 = "";
                Globals.g_DBase.XMLGetTranslatedString(strAlarmeId[0], ref strAlarme1);
                Globals.g_DBase.XMLGetTranslatedString(strAlarmeId[1], ref strAlarme2);
                Globals.g_DBase.XMLGetTranslatedString(strAlarmeId[2], ref strAlarme3);
                strValue = string.Empty;
                // isEmpty is true for any status above 1 and enables the ", " separator, which is
                // added only once text is already present. Status 5 gives the first and third
                // texts joined by ", ", and status 0 gives an empty string.
                bool isEmpty = (AIStatus > 1);
                if ((AIStatus & 0x01) != 0) strValue += strAlarme1;
                if ((AIStatus & 0x02) != 0) strValue = strValue + ((isEmpty && strValue != "") ? ", " : "") + strAlarme2;
                if ((AIStatus & 0x04) != 0) strValue = strValue + ((isEmpty && strValue != "") ? ", " : "") + strAlarme3;
                return strValue;

            }
            catch (Exception x)
            {
                MessageBox.Show(x.Message + " : " + x.StackTrace + "\r\n UserData: " + a_data[0].Value);
                return "";
            }
        }
        /// <summary>
        /// Inverse of ConvertAnalogInputToProcessed: splits the shown text at commas, trims each
        /// part, and adds 1, 2 and 4 for each of the three translated alarm texts found as a whole
        /// part. The first and third texts together return "5". Unknown parts add nothing, so
        /// unrecognized text returns "0".
        /// </summary>
        public static string ConvertAnalogInputToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string[] strAlarmeId = new string[] { "DLG_AE_1", "DLG_AE_2", "DLG_AE_3" };
            string strAlarme1 = "";
            string strAlarme2 = "";
            string strAlarme3 = "";
            Globals.g_DBase.XMLGetTranslatedString(strAlarmeId[0], ref strAlarme1);
            Globals.g_DBase.XMLGetTranslatedString(strAlarmeId[1], ref strAlarme2);
            Globals.g_DBase.XMLGetTranslatedString(strAlarmeId[2], ref strAlarme3);

            string actualAIValue = a_data[0].Value;

            byte ret = 0;

            string[] aiStatusParams = actualAIValue.Split(',').Select(s => s.Trim()).ToArray();

            if (aiStatusParams.Contains(strAlarme1))
                ret++;

            if (aiStatusParams.Contains(strAlarme2))
                ret += 2;

            if (aiStatusParams.Contains(strAlarme3))
                ret += 4;

      
            return ret.ToString();
        }

        /// <summary>
        /// After a read of item id 9, refreshes plant data when the operating-mode action is Read,
        /// auto default, All or Write. It gathers parameters 9, 2, 8, 6 and 5 and hands them to
        /// Utility.SetShadowAnlage. First() throws when no parameter has id 2. The result is true
        /// on every path that returns.
        /// </summary>
        public static CSimpleActionResult PostReadAnlage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            ushort curVer = (ushort)dataManager.ExtractInt();

            var curdev = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTable.currentVersionNr;

            IBaseParameter Language = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters.Values.Where(c => (c.id == 2)).First();
            int curLang = (Language as ITreeItem).intValue;

            int a_Id = (a_data[0] as IBaseParameter).id;
            int a_default_anlagen_id = (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[4] as ITreeItem).intValue;

            IOperatingMode op_mode = a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode;
            var action_mode = op_mode.getAction();



            // Only the version, item id, action and parameter 4's value go into this trace.
            Trace.WriteLine($"PostReadAnlage ({curVer}): id -> {a_Id} action -> {action_mode} default_anlagen_id ->{a_default_anlagen_id}");


            if (a_Id == 9)
            {
                if  (  action_mode == TTV4Action.Read || action_mode == TTV4Action.TV4_ACTION_AUTO_DEFAULT || action_mode == TTV4Action.All || action_mode == TTV4Action.Write)
                {
                        IBaseParameter param_anlage = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9];
                        int orig_anlage = (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[2] as ITreeItem).intValue;
                        int sog = (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[8] as ITreeItem).intValue;
                        int kollektor = (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6] as ITreeItem).intValue;
                        int symb = (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5] as ITreeItem).intValue;

                        Utility.SetShadowAnlage(param_anlage, orig_anlage, sog, kollektor, symb);
                }
            }

            return true;
        }

        /// <summary>
        /// Tells whether two version numbers fall in the same group. Numbers of 1000 or more are
        /// first divided by 100, so 30500 becomes 305. If both are at least 300 they must be equal;
        /// otherwise their tens must match. So 305 and 30500 give true, 301 and 305 give false, 251
        /// and 259 give true, and 295 and 305 give false (29 versus 30).
        /// </summary>
        public static bool SameDecade(int nVer1, int nVer2)
        {
            if (nVer1 / 1000 > 0) nVer1 = nVer1 / 100;
            if (nVer2 / 1000 > 0) nVer2 = nVer2 / 100;
            if (nVer1 >= 300 && nVer2 >= 300) return (nVer1 == nVer2); else return ((nVer1 / 10) == (nVer2 / 10));
        }

        /// <summary>
        /// Offers the functions from the user table "AA_FUNCTIONS" that the function table allows
        /// for this parameter. The chosen entry is written into the first item on OK, returning
        /// true; cancel returns false.
        /// </summary>
        public static CSimpleEditActionResult EditFunction(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            CBaseFunctionTable currentFunctionTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable; // all tables

            IBaseParameter itemCp = (a_data[0] as IBaseParameter);
            // dispatchReturnOneCall returns a ';'-separated list of allowed values for the
            // parameter id. Values are compared as text, so "3" in the list admits the entry with
            // value 3.
            string AParam = currentFunctionTable.dispatchReturnOneCall(2011, null, itemCp.id, null); // function table from database
            string[] arrAParams = AParam.Split(';');

            dataManager.InitIterator();
            string strNumParameters = String.Format("{0}", dataManager.GetCount());
            string strChoice = dataManager.ExtractString();


            CBaseUserTable tableFunction;
            ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("AA_FUNCTIONS", out tableFunction); // function table from database

            //get max range
            int versionNr = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.currentVersionNr;
            // Versions below 305 list values 0 to 14, and later ones 0 to 16.
            int versionRange = versionNr < 305 ? 14 : 16;               //work around swapped tables 14 & 16

            string range = $"0..{versionRange}";
            string[] arrAValues = tableFunction.getCurrentNameColumn(0, "Value", "Name", range);
            CComboEditDlg logDlg = new CComboEditDlg();

            for (int i = 0; i < arrAValues.Length; i++)
            {
                if (!string.IsNullOrEmpty(arrAValues[i]))
                {
                    string strAValue = arrAValues[i];
                    double value1 = tableFunction.getValueForIndex(0, "Value", i);
                    // Only entries whose integer value appears in the allowed list are offered.
                    if (arrAParams.Contains(((int)value1).ToString()))
                    {
                        logDlg.m_dataMap.Add(strAValue, ((int)value1).ToString());
                    }
                }

            }
            if (arrAParams.Contains(a_data[0].Value)) //not all PFK are visible
            {
                logDlg.m_strChoice = a_data[0].Value;
            }
            logDlg.m_strText = a_data[0].name;

            logDlg.ShowDialog();
            if (logDlg.DialogResult.GetValueOrDefault())
            {
                strChoice = String.Format("{0}", logDlg.m_strChoice); //current name (not value)
                dataManager.InitIterator();
                dataManager.AddString(strChoice, 2, 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the function name for the raw number in the first item, taking the allowed list
        /// for the parameter in a_data[1]. The icon index is -1 when the number is in that list and
        /// 0 when it is not. An unmatched number is shown as digits, and any exception gives an
        /// empty value.
        /// </summary>
        public static TConvertInResult ConvertFunctionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            TConvertInResult tCIR = new TConvertInResult();
            tCIR.iconIndex = -1;
            try
            {
                CDataManager dataManager = new CDataManager(a_data);
                dataManager.InitIterator();

                CBaseFunctionTable currentFunctionTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable; // all tables
                IBaseParameter itemCp = (a_data[1] as IBaseParameter);
                string AParam = currentFunctionTable.dispatchReturnOneCall(2011, null, itemCp.id, null); // function table from database
                string[] arrAParams = AParam.Split(';');
                int gotValue = dataManager.ExtractInt(); //raw Data                                                          
                tCIR.Value = gotValue.ToString();
                tCIR.iconIndex = arrAParams.Contains(tCIR.Value) ? -1 : 0;

                CBaseUserTable tableFunction;
                ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("AA_FUNCTIONS", out tableFunction); // function table from database

                int versionNr = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.currentVersionNr;
                int versionRange = versionNr < 305 ? 14 : 16;               //work around swapped tables 14 & 16

                string range = $"0..{versionRange}";
                string[] arrAValues = tableFunction.getCurrentNameColumn(0, "Value", "Name", range);
                for (int i = 0; i < arrAValues.Length; i++)
                {
                    if (!string.IsNullOrEmpty(arrAValues[i]))
                    {
                        string function = arrAValues[i];
                        double value1 = tableFunction.getValueForIndex(0, "Value", i);
                        if (gotValue == value1)
                        {
                            tCIR.Value = function;
                            break;
                        }
                    }

                }
                return tCIR;
            }
            catch (Exception)
            {
                tCIR.Value = "";
                return tCIR;
            }
        }

        /// <summary>
        /// Maps a function name back to its number using the same version-dependent range. Text
        /// matching no name is returned unchanged, and the allowed list is not consulted here.
        /// </summary>
        public static String ConvertFunctionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string function_value = "";
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            function_value = dataManager.ExtractString(); //  Value

            CBaseUserTable tableFunction;
            ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("AA_FUNCTIONS", out tableFunction); // function table from database

            int versionNr = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.currentVersionNr;
            int versionRange = versionNr < 305 ?  14 : 16;               //work around swapped tables 14 & 16

            string range = $"0..{versionRange}";
            string[] arrAValues = tableFunction.getCurrentNameColumn(0, "Value", "Name", range);

            for (int i = 0; i < arrAValues.Length; i++)
            {
                if (!string.IsNullOrEmpty(arrAValues[i]))
                {
                    string function = arrAValues[i];
                    double value1 = tableFunction.getValueForIndex(0, "Value", i);

                    if (function_value == function)
                        return ((int)value1).ToString();
                }
            }
            return function_value;  //cannot convert name to value, so return current value (fallback)
        }

        /// <summary>
        /// Returns an empty string for any input.
        /// </summary>
        public static string ConvertNewVersionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            return "";
        }

        /// <summary>
        /// Formats version text from three items. If item 1 still equals its default, item 2's
        /// number is shown as "NN.00.00", so 305 gives "03.00.00". Otherwise a value of 16 or more
        /// characters is read as four decimal groups of four digits. Shorter text is shown as item
        /// 0's number in major.minor form, so 305 gives "3.05".
        /// </summary>
        public static string ConvertNewVersionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strVersion = "";
            try
            {
                strVersion = a_data[0].Value;
                // Reading a_data[2] first means a list of fewer than three items fails here, and
                // the catch then returns item 0's raw text.
                _ = a_data[2].Value;
                if (a_data[1].Value == a_data[1].defaultValue)
                {
                    strVersion = string.Format("{0:d2}.{1:d2}.{2:d2}", a_data[2].intValue / 100, 0, 0);
                    return strVersion;
                }
                if (strVersion.Length >= 16)
                {
                    ushort[] versionDescr = new ushort[4];
                    for (int i = 0; i < 4; i++)
                    {
                        // The groups are parsed as decimal: "0003000500010000" gives 3, 5, 1 and
                        // 0, shown as "03.05.01".
                        versionDescr[i] = System.Convert.ToUInt16(strVersion.Substring(i * 4, 4));
                    }
                    strVersion = string.Format("{0:d2}.{1:d2}.{2:d2}", versionDescr[0], versionDescr[1], versionDescr[2]);
                    // The fourth group adds nothing for 0, " Beta" for 1 and " Messe" for any
                    // other value.
                    strVersion = strVersion + string.Format("{0}", versionDescr[3] == 0 ? "" : (versionDescr[3] == 1 ? " Beta" : " Messe"));
                }
                else
                {
                    strVersion = string.Format("{0:d1}.{1:d2}", a_data[0].intValue / 100, a_data[0].intValue % 100);
                    return strVersion;
                }

                return strVersion;
            }
            catch (Exception)
            {
            }
            // After an exception the method returns whatever strVersion held at that point,
            // usually item 0's raw text.
            return strVersion;
        }

        public static string ConvertSerienNummerToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            return "";
        }

        /// <summary>
        /// Turns a value of eight or more characters into a decimal serial number; shorter text is
        /// returned as is. The first four hex digits are the low word and the next four the high
        /// word.
        /// </summary>
        public static string ConvertSerienNummerToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strSerienNummer = "";
            try
            {
                if (a_data[0].Value.Length < 8)
                {
                    return a_data[0].Value;
                }

                strSerienNummer = a_data[0].Value;

                ushort[] versionDescr = new ushort[2];
                for (int i = 0; i < 2; i++)
                {
                    versionDescr[i] = System.Convert.ToUInt16(strSerienNummer.Substring(i * 4, 4), 16);
                }
                // If the high word is not FFFF, (high << 16) + low is reduced modulo 1048576,
                // keeping the lower 20 bits: "12340001" gives 65536 + 4660 = 70196. A high word of
                // FFFF shows only the low word, so "1234FFFF" gives 4660.
                if (versionDescr[1] != 0xffff)
                    strSerienNummer = (((UInt32)(versionDescr[0] + (versionDescr[1] << 16))) % 1048576).ToString();
                else
                    strSerienNummer = (versionDescr[0]).ToString();

                return strSerienNummer;

            }
            catch (Exception)
            {
            }
            // A non-hex group throws, and the raw text captured before parsing is returned.
            return strSerienNummer;
        }

        /// <summary>
        /// Builds an image path under the module directory. It prefers "Images3.xx" joined with "_"
        /// plus the first item's value. If that path does not exist, it falls back to the module
        /// directory joined with the value itself.
        /// </summary>
        public static string GetNewPath(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strPath = a_applicationInfo.getDatabase().getAdditionalValue("ModuleDirectory").ToString();
            string strerg = System.IO.Path.Combine(strPath, "Images3.xx", "_" + a_data[0].Value);
            if (!System.IO.Path.Exists(strerg))
                return System.IO.Path.Combine(strPath, a_data[0].Value);
            else return strerg;
        }

        /// <summary>
        /// Formats a version as major.minor with two decimals in en-US style. Numbers of 10000 or
        /// more are first divided by 100, so 30500 becomes 305 and then "3.05"; 305 also gives
        /// "3.05", while 1234 stays and becomes "12.34".
        /// </summary>
        internal static string GetVersionString(int nVersion)
        {
            if (nVersion / 10000 > 0) nVersion /= 100;
            return string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", nVersion / 100.0);

        }

        /// <summary>
        /// Shows the plant name for a combined code: item 1's plant number ORed with item 3's value
        /// shifted into bits 12 and up. Plant 5 with item 3 = 2 gives 0x2005 (8197). Only the low
        /// four bits of item 3 survive the cast to short, and values 8 to 15 make the code
        /// negative. With no match, Value keeps what the new TConvertInResult holds.
        /// </summary>
        public static TConvertInResult ConvertAnlageToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            TConvertInResult tCIR = new TConvertInResult();
            tCIR.iconIndex = -1;
            IBaseParameter origAnlage = a_data[1] as IBaseParameter;
            IBaseParameter sog = a_data[2] as IBaseParameter; //Trovis 550 SOG
            IBaseParameter symbolDownload = a_data[3] as IBaseParameter;
            Int16 intData = 0;
            intData = (short)(((ITreeItem)origAnlage).intValue | ((((ITreeItem)symbolDownload).intValue & 0xFF) << 12));

            int versionNr = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTable.currentVersionIndex;
            // The user table is named by the version table's "Edit6" entry for the current version
            // index, and its names are limited to item 1's range string.
            string strParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.getCurrentUserValue(versionNr, "Edit6");
            CBaseUserTable table;
            ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue(strParameter, out table); // function table from database

            string[] arrAValues = table.getCurrentNameColumn(0, "Value", "Name", origAnlage?.rangeString);
            for (int i = 0; i < arrAValues.Length; i++)
            {
                if (!string.IsNullOrEmpty(arrAValues[i]))
                {
                    string function = arrAValues[i];
                    double value1 = table.getValueForIndex(0, "Value", i);
                    if (intData == value1)
                    {
                        tCIR.Value = function;
                        break;
                    }
                }

            }
            return tCIR;
        }

        /// <summary>
        /// Inverse of ConvertAnlageToProcessed: looks up the shown name in the same table and
        /// splits the matching value. It stores bits 12 to 15 into item 3 and returns the low 12
        /// bits as text, so entry 0x2005 sets item 3 to 2 and returns "5". An unknown name returns
        /// the text unchanged and leaves item 3 untouched.
        /// </summary>
        public static String ConvertAnlageToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string strTemp = "";
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();
            strTemp = dataManager.ExtractString(); //  Value     
            dataManager.ExtractInt();
            // The value read into sog is replaced once a name matches, so this read only serves to
            // advance the iterator.
            int sog = dataManager.ExtractInt();


            int versionNr = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTable.currentVersionIndex;
            string strParameter = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.getCurrentUserValue(versionNr, "Edit6");
            CBaseUserTable table;
            ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue(strParameter, out table); // function table from database

            string[] arrAValues = table.getCurrentNameColumn(0, "Value", "Name", (a_data[1] as IBaseParameter)?.rangeString); //use Anlage to get Ranges
            for (int i = 0; i < arrAValues.Length; i++)
            {
                if (!string.IsNullOrEmpty(arrAValues[i]))
                {
                    string nameOfAnlage = arrAValues[i];
                    Int16 ValueOfAnlage = (Int16)table.getValueForIndex(0, "Value", i);
                    if (nameOfAnlage == strTemp)
                    {
                        Int16 anlageVal = 0;
                        sog = (ValueOfAnlage & 0xF000) >> 12;
                        anlageVal = (Int16)(ValueOfAnlage & 0x0FFF);
                        a_data[3].intValue = sog;
                        return anlageVal.ToString(); // only anlageVal, symbol_download writed under
                    }
                }

            }
            return strTemp;
        }

        /// <summary>
        /// Edits the combined plant code through the combo edit of parameter 9. The current plant
        /// number from item 0 is joined with item 2's type in bits 12 and up. The result is placed
        /// into parameter 9 before the combo edit runs on it.
        /// </summary>
        public static CSimpleEditActionResult EditAnlage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();

            String currentValue = dataManager.ExtractString();
            dataManager.ExtractInt();
            short anlageType = (short)dataManager.ExtractInt();

            // Convert.ToUInt16 throws for non-numeric text or text above 65535; values from 32768
            // to 65535 wrap to negative shorts.
            short origAnlage = (short)System.Convert.ToUInt16(currentValue); // anlage_id 
            short valueAnlage = 0;
            valueAnlage = (Int16)(origAnlage | ((anlageType & 0xFF) << 12));

            IBaseParameter pp = (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[9]);

            int orig = ((ITreeItem)pp).intValue;

            ((ITreeItem)pp).intValue = valueAnlage;

            // The program's combo dialog, which the main window hands to the combo parameters.
            CSimpleEditActionResult comboEdit = CTV4ComboParameter.editDelegate((CComboParameter)pp, null, a_delayedOperation);

            // On success the chosen code is split again: bits 12 to 15 become the type and the low
            // 12 bits the plant number. The plant number is written back into item 0 and, one
            // position further on, the type.
            if (comboEdit.success)
            {
                valueAnlage = (Int16)((ITreeItem)pp).intValue;
                anlageType = (short)((valueAnlage & 0xF000) >> 12);

                origAnlage = (Int16)(valueAnlage & 0x0FFF);

                dataManager.InitIterator();
                dataManager.AddString((int)origAnlage, 2, 0);
                dataManager.MoveIterator(1);
                dataManager.AddString((int)anlageType, 2, 0);

                // The plant number is also copied to the partner parameter: editing id 6 updates
                // parameter 5, and any other id updates parameter 6.
                if ((a_data[0] as IBaseParameter).id == 6)
                    (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[5] as ITreeItem).intValue = origAnlage;
                else
                    (((CBaseDatabase)a_applicationInfo.getDatabase()).currentParameterTable.parameters[6] as ITreeItem).intValue = origAnlage;


                return true;
            }

            // Cancel in the combo edit returns false without touching items 0 and 2.
            return false;

        }

        /// <summary>
        /// Returns true when the first item's value, cast to a 16-bit integer, is below 304 (303
        /// gives true, 304 gives false). Values above 32767 wrap negative after the cast and also
        /// give true.
        /// </summary>
        public static CSimpleActionResult PreWriteOldPlant(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
        {
            CDataManager dataManager = new CDataManager(a_data);
            dataManager.InitIterator();

            int minSPControllerVersion = (Int16)dataManager.ExtractInt();
            if (minSPControllerVersion < 304)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Shared language resource manager. The static constructor loads the language database
        /// once per process. When the settings provider has a default language, it applies that
        /// language to this manager and to CWPFCommonLanguages.rm.
        /// </summary>
        internal class CGUIResourceManager
        {
            private static CWPFLanguageResourceManager m_resourceManager;
            private const string LANGUAGE_DATABASE_NAME = "TrovisView4Language.xml";

            public static CWPFLanguageResourceManager resourceManager
            {
                get
                {
                    return m_resourceManager;
                }
            }

            /// <summary>
            /// Returns the language currently set on the shared manager.
            /// </summary>
            public static string language
            {
                get
                {
                    return m_resourceManager.getLanguage();
                }
            }

            static CGUIResourceManager()
            {
                m_resourceManager = new CWPFLanguageResourceManager(LANGUAGE_DATABASE_NAME);
                string languageDefault = CWindowsSettingsManagerProvider.languageDefault;
                if (languageDefault != null)
                {
                    m_resourceManager.setLanguage(languageDefault);
                    CWPFCommonLanguages.rm.setLanguage(languageDefault);
                }
            }
        }
    }

}

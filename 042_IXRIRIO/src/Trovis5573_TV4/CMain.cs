/*
 * Converts controller parameter values between the raw strings exchanged with the device and the
 * text shown in the parameter tree, and supplies the edit, post-edit and pre-write callbacks for
 * those parameters. Converters such as the bit-array, operating-mode, function, plant, version,
 * serial-number and analog-input pairs turn device encodings into names from database user tables
 * or translated strings, and back again. Edit handlers read their inputs in order through a
 * CDataManager iterator, show a dialog, and write the result back at the first item. Post-edit and
 * pre-write hooks talk to the device through a communication adapter: each sends a named read or
 * write group, polls it every 100 ms until it reports 100 percent, clears the group and disposes
 * the adapter. Shared state is limited to two static command flags set by the communication event
 * handlers, the lazily created language manager, and the Globals language databases that
 * setLanguageFile opens and the analog-input converters read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;
using IXRIRIO.CoreObjects;
using IXRIRIO.GalvaVio;
using IXRIRIO.Trovis55xx;
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.Trovis5573_TV4
{
/// <summary>
/// Apart from the empty instance constructor, every member is static, so the callbacks can be
/// registered by method and share only static state.
/// </summary>
public class CMain
{
    /// <summary>
    /// Set by OnWriteParam when the sender is a write command and by OnWriteParams; cleared by
    /// OnWriteParam for any other sender and by OnReadParams.
    /// </summary>
    public static bool m_writeDeviceCommand;
    /// <summary>
    /// True only after OnReadParams received more than 100 parameters, which counts as a
    /// whole-device read; OnWriteParams and smaller reads clear it.
    /// </summary>
    public static bool m_readWholeDeviceCommand;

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
    /// Holds one language manager for the whole process. The static constructor runs on first
    /// access: it loads the XML language database and, if a default language is configured, applies
    /// it to this manager and to the common WPF language manager. GlobalPreWrite later switches it
    /// to the application's current language before it builds its dialog text.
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
            string strLanguage = CWindowsSettingsManagerProvider.languageDefault;
            // With no configured default, both managers keep the language they were created with.
            if (strLanguage == null) return;
            m_resourceManager.setLanguage(strLanguage);
            CWPFCommonLanguages.rm.setLanguage(strLanguage);
        }
    }

    /// <summary>
    /// Turns display text in a_data[1] back into a raw hex string, steered by the format text in
    /// a_data[2]. Format letters are checked in the order x, b, r, case-insensitively. 'x' passes
    /// the text through unchanged, 'b' packs a string of '|' and 'O' marks into bytes, and 'r'
    /// parses time ranges into a 96-slot quarter-hour mask. A format holding none of these letters
    /// yields an empty string.
    /// </summary>
    public static String ConvertBitArrayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        String strRtn = a_data[1].ToString();
        String strFormat = a_data[2].ToString();
        String strTemp;
        int nBytes = 12;
        double dInterval = 15.0;
        int nMinutes = 60;
        String strSrc = strRtn;
        strRtn = String.Empty;

        if (strFormat.Contains('x') || strFormat.Contains('X'))
        {
            strRtn = strSrc;
        }
        else if (strFormat.Contains('b') || strFormat.Contains('B'))
        {
            byte byteRes;
            // The mark string must be a whole number of 8-character groups. Each group becomes one
            // byte with its first character as bit 0, so "|O|OOOOO" gives bits 0 and 2, which is
            // 0x05 and the text "05".
            for (int i = 0; i < strSrc.Length; i += 8)
            {
                byteRes = 0;
                for (int bit = 0; bit < 8; bit++)
                {
                    int iMask = 1 << bit;
                    if (strSrc[i + bit] == '|') byteRes |= Convert.ToByte(iMask);
                }
                strTemp = String.Format("{0:X2}", byteRes);
                strRtn += strTemp;
            }
        }
        else if (strFormat.Contains('r') || strFormat.Contains('R'))
        {
            int iStartHour, iStartMin, iEndHour, iEndMin;
            String strBits = String.Empty;
            byte byteRes;
            // Twelve bytes of eight slots give 96 quarter-hour slots, one full day at 15-minute
            // intervals, all starting as off ('O').
            for (int i = 0; i < nBytes; i++) strBits += "OOOOOOOO";

            // Ranges are separated by "; " and each has the form "hh:mm - hh:mm". The loop
            // consumes the source one range at a time until nothing is left, so an empty source
            // leaves every slot off.
            while (strSrc != String.Empty)
            {
                int iPos = strSrc.IndexOf("; ");
                if (iPos >= 0)
                {
                    strTemp = strSrc.Substring(0, iPos);
                    strSrc = strSrc.Substring(iPos + 2);
                }
                else
                {
                    strTemp = strSrc;
                    strSrc = String.Empty;
                }
                iStartMin = iEndMin = 0;
                iPos = strTemp.IndexOf(" - ");
                int iStart, iEnd;
                // nMinutes is fixed at 60, so this takes the hh:mm branch and reads both hours and
                // minutes.
                if (nMinutes > 1)
                {
                    int iColon = strTemp.IndexOf(':');
                    // The substring runs from after the colon up to and including the space before
                    // " - ", and the integer parse accepts that trailing space.
                    iStartMin = Convert.ToInt32(strTemp.Substring(iColon + 1, iPos - iColon));
                    iStartHour = Convert.ToInt32(strTemp.Substring(0, iColon));
                }
                else iStartHour = Convert.ToInt32(strTemp.Substring(0, iPos));

                strTemp = strTemp.Substring(iPos + 3);
                if (nMinutes > 1)
                {
                    int iColon = strTemp.IndexOf(':');
                    iEndMin = Convert.ToInt32(strTemp.Substring(iColon + 1));
                    iEndHour = Convert.ToInt32(strTemp.Substring(0, iColon));
                }
                else iEndHour = Convert.ToInt32(strTemp.Substring(0, iPos));

                // Slot index is hours times 4 plus minutes divided by 15, truncated. For "06:00 -
                // 08:30", iStart = 6/15*60 + 0 = 24 and iEnd = 8/15*60 + 30/15 = 34, so slots 24
                // to 33 are switched on and the end slot is exclusive.
                iStart = (int)(iStartHour / dInterval * nMinutes + iStartMin / dInterval);
                iEnd = (int)(iEndHour / dInterval * nMinutes + iEndMin / dInterval);
                // Replaces exactly one character, so the string keeps its length of 96 and
                // overlapping ranges simply mark the same slots again.
                for (int i = iStart; i < iEnd; i++) strBits = strBits.Remove(i, 1).Insert(i, "|");
            }

            // Packs the slot string the same way as the 'b' format. In the example, slots 24 to 31
            // make byte 3 equal 0xFF, and slots 32 and 33 make byte 4 equal 0x03, giving
            // "000000FF03" followed by fourteen zeros.
            for (int i = 0; i < strBits.Length; i += 8)
            {
                byteRes = 0;
                for (int bit = 0; bit < 8; bit++)
                {
                    int iMask = 1 << bit;
                    if (strBits[i + bit] == '|') byteRes |= Convert.ToByte(iMask);
                }
                strTemp = String.Format("{0:X2}", byteRes);
                strRtn += strTemp;
            }
        }
        return strRtn;
    }

    /// <summary>
    /// Inverse of ConvertBitArrayToRaw. It reads the raw hex in a_data[1] and the format in
    /// a_data[2], tests the format letters in the same x, b, r order, and copies a_data[1]'s icon
    /// index into the result.
    /// </summary>
    public static TConvertInResult ConvertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        TConvertInResult strRtn = default(TConvertInResult);
        strRtn.iconIndex = a_data[1].iconIndex;
        String strValue = "";
        try
        {
            strValue = a_data[1].Value;
            String strFormat = a_data[2].Value;
            String strTime;
            double dInterval = 15.0;
            int nMinutes = 60;
            String strSrc = strValue;
            strValue = String.Empty;

            if (strFormat.Contains('x') || strFormat.Contains('X'))
            {
                strValue = strSrc;
            }
            else if (strFormat.Contains('b') || strFormat.Contains('B'))
            {
                // Each pair of hex digits becomes eight marks with bit 0 first, so "05" gives
                // "|O|OOOOO". An odd-length or non-hex input throws, and the catch below turns
                // that into an empty value.
                for (int i = 0; i < strSrc.Length; i += 2)
                {
                    byte byteRead = Convert.ToByte(strSrc.Substring(i, 2), 16);
                    for (int bit = 0; bit < 8; bit++)
                    {
                        int iMask = 1 << bit;
                        if ((byteRead & iMask) > 0) strValue += "|"; else strValue += "O";
                    }
                }
            }
            else if (strFormat.Contains('r') || strFormat.Contains('R'))
            {
                bool bOn = false;
                int i = 0;
                // i counts hex characters, so i*8/2 is the index of the byte's first slot, and
                // each slot adds 15 minutes. A rising edge starts a new range, prefixed by "; " if
                // one already exists, and a falling edge appends " - " and the time of the first
                // off slot.
                for (; i < strSrc.Length; i += 2)
                {
                    byte byteRead = Convert.ToByte(strSrc.Substring(i, 2), 16);
                    for (int bit = 0; bit < 8; bit++)
                    {
                        // Example: byte 3 starts at i = 6, so its bit 0 is slot 24. That gives
                        // 24*15 = 360 minutes, hour 6, minute 0, and the text "06:00".
                        int iHour = (i * 8 / 2 + bit) * (int)dInterval / nMinutes;
                        if (nMinutes > 1) strTime = String.Format("{0:d2}:{1:d2}", iHour, (i * 8 / 2 + bit) * (int)dInterval % nMinutes);
                        else strTime = String.Format("{0:d2}", iHour);
                        int iMask = 1 << bit;
                        if ((byteRead & iMask) > 0 && !bOn)
                        {
                            if (strValue != String.Empty) strValue += "; ";
                            strValue += strTime;
                        }
                        else if ((byteRead & iMask) == 0 && bOn) strValue = strValue + " - " + strTime;
                        bOn = (byteRead & iMask) > 0;
                    }
                }
                // A range still on after the last byte is closed at the slot just past the end.
                // With 24 hex digits that is slot 96, which is 1440 minutes and shows as "24:00".
                if (bOn)
                {
                    int iHour = i * 8 / 2 * (int)dInterval / nMinutes;
                    if (nMinutes > 1) strTime = String.Format("{0:d2}:{1:d2}", iHour, i * 8 / 2 * (int)dInterval % nMinutes);
                    else strTime = String.Format("{0:d2}", iHour);
                    strValue = strValue + " - " + strTime;
                }
            }
            strRtn.Value = strValue;
            return strRtn;
        }
        catch (Exception)
        {
            // On any conversion failure the caller still gets the icon index, but with an empty
            // value.
            strRtn.Value = "";
            return strRtn;
        }
    }

    /// <summary>
    /// Reverses the bit order inside every byte of the hex string strSrc and writes the result, in
    /// upper-case hex, to strDest. Both directions reverse the bits, so calling it with true and
    /// then false restores the input. For example, 0x01 becomes 0x80 and 0x05 becomes 0xA0. strDest
    /// is cleared first, even if the conversion then fails.
    /// </summary>
    public static void SwapBits(bool bNormalTo5579, ref string strDest, ref string strSrc)
    {
        string strTemp = "";
        strDest = "";

        try
        {
            for (int i = 0; i < strSrc.Length; i += 2)
            {
                byte byteRead;
                byte byteRes = 0;
                byteRead = Convert.ToByte(strSrc.Substring(i, 2), 16);

                for (int bit = 0; bit < 8; bit++)
                {
                    // With bNormalTo5579 true, source bit n is tested and bit 7-n is set; with
                    // false, source bit 7-n is tested and bit n is set. Both amount to the same
                    // mirror image.
                    int iToMask = (bNormalTo5579) ? 1 << bit : 128 >> bit;
                    int iFromMask = (bNormalTo5579) ? 128 >> bit : 1 << bit;
                    if ((byteRead & iToMask) > 0) byteRes |= (byte)(iFromMask);
                }
                strTemp = string.Format("{0:X2}", byteRes);
                strDest += strTemp;
            }
        }
        catch (Exception exc)
        {
            throw exc;
        }

    }

    /// <summary>
    /// Edits a numeric error code. The first data item is parsed as an unsigned 16-bit value, shown
    /// in the error-code dialog and, on OK, written back as decimal text.
    /// </summary>
    public static CSimpleEditActionResult EditErrorCode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        CErrCodeDlg errorDlg = new CErrCodeDlg();

        dataManager.InitIterator();

        String strErrCode = dataManager.ExtractString();

        // Throws if the stored text is not a whole number from 0 to 65535.
        errorDlg.m_ushortErrCode = Convert.ToUInt16(strErrCode);


        if (errorDlg.ShowDialog() == true)
        {

            String strVal = String.Format("{0}", errorDlg.m_ushortErrCode);

            dataManager.InitIterator();
            dataManager.AddString(strVal, 2);
        }

        // Returns success whether or not the dialog was confirmed; a cancelled dialog simply
        // leaves the data unchanged.
        return true;
    }
    /// <summary>
    /// After a bit-array edit, copies the edited value to seven consecutive device parameters when
    /// the application is online. It then re-reads the last of them and writes that value back, and
    /// finally updates the local items. Data items are read in order: value, send flag, parameter
    /// text, first set ID.
    /// </summary>
    public static CSimpleActionResult PostEditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        string strVal = dataManager.ExtractString();

        bool bSend = (dataManager.ExtractInt() != 0) ? true : false;

        IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        // The send flag taken from the data is replaced by the online mode, so only the online
        // state decides whether the device is written. The flag still has to be extracted so that
        // the iterator moves on to the parameter text.
        bSend = remoteControl.isOnlineMode;

        String strParam = dataManager.ExtractString();

        if (bSend)
        {

            IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

            IClientDeviceCommunication clientDeviceCommunication =
                adapter.getClientDeviceCommunication();

            List<CReadWriteParameter> rdParams = new List<CReadWriteParameter>();

            string strSetID = dataManager.ExtractString();


            // The set ID must parse as a 16-bit signed integer, otherwise this throws before
            // anything is sent.
            int iSetID = (int)(short.Parse(strSetID));
            bool bRun = true;
            int iOffset = 0;

            // bRun never changes, so exactly seven parameters are queued, with IDs from the set ID
            // up to set ID + 6, all carrying the same value.
            while (bRun && (iOffset < 7))
            {
                strSetID = String.Format("{0}", iSetID + iOffset);

                CReadWriteParameter giveParam = new CReadWriteParameter
                {
                    id = strSetID,
                    data = strVal
                };

                rdParams.Add(giveParam);
                iOffset++;
            }
            byte percent;
            RWParameterErrorEnum status;
            try
            {

                clientDeviceCommunication.writeGroupAsync("PostEditBitArray", rdParams);
                percent = 0;
                status = 0;
                // Blocks the calling thread, checking every 100 ms, until the group reports 100
                // percent. Any exception from this write phase is caught and ignored, so the
                // status read and write-back below still run.
                while (percent < 100)
                {
                    clientDeviceCommunication.getAsyncGroupState("PostEditBitArray", out status, out percent);
                    Thread.Sleep(100);
                    System.Diagnostics.Trace.WriteLine("PostEditBitArray " + percent.ToString());

                }
                clientDeviceCommunication.clearGroup("PostEditBitArray");
            }
            catch (Exception exc)
            {

            }

            String strID = String.Format("{0}", 162);

            rdParams.Clear();

            // After the loop, strSetID holds the last written ID (set ID + 6), so only that
            // parameter is read back.
            CReadWriteParameter rwParam = new CReadWriteParameter
            {
                id = strSetID,
                data = "0"
            };
            rdParams.Add(rwParam);


            // The same parameter list is read and then written unchanged, which sends the value
            // just read from the device straight back to it.
            clientDeviceCommunication.readGroupAsync("readStatusGroup", rdParams);

            percent = 0;
            status = 0;

            while (percent < 100)
            {
                clientDeviceCommunication.getAsyncGroupState("readStatusGroup", out status, out percent);
                Thread.Sleep(100);
                System.Diagnostics.Trace.WriteLine("readStatusGroup " + percent.ToString());
            }

            clientDeviceCommunication.clearGroup("readStatusGroup");



            clientDeviceCommunication.writeGroupAsync("writeStatusGroup", rdParams);

            percent = 0;
            status = 0;
            while (percent < 100)
            {
                clientDeviceCommunication.getAsyncGroupState("writeStatusGroup", out status, out percent);
                Thread.Sleep(100);
                System.Diagnostics.Trace.WriteLine("writeStatusGroup " + percent.ToString());
            }
            clientDeviceCommunication.clearGroup("writeStatusGroup");



            // Disposes the adapter obtained from the application's additional values once the
            // device round trips are done.
            adapter.Dispose();
        }

        // Moves the iterator past the items that are not overwritten. The seven AddString calls
        // then write the parameter text into the following items one after another.
        dataManager.InitIterator();
        dataManager.MoveIterator(1);
        dataManager.MoveIterator(3);

        for (int i = 0; i < 7; i++)
        {
            dataManager.AddString(strParam, 2);
        }

        dataManager.InitIterator();
        // Twenty-four zero hex digits are twelve empty bytes. For the 'r' format,
        // ConvertBitArrayToProcessed shows this as an empty schedule.
        dataManager.AddString("000000000000000000000000", 2);


        return true;
    }

    /// <summary>
    /// Like PostEditBitArray, but when online it writes the value to a single parameter, the set ID
    /// taken from the data. It then reads that parameter back and writes it again, and it changes
    /// no local items afterwards.
    /// </summary>
    public static CSimpleActionResult PostEditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        string strVal = dataManager.ExtractString();

        bool bSend = (dataManager.ExtractInt() != 0) ? true : false;

        IApplicationRemoteControl remoteControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
        bSend = remoteControl.isOnlineMode;

        String strParam = dataManager.ExtractString();

        if (bSend)
        {

            IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");

            IClientDeviceCommunication clientDeviceCommunication =
                adapter.getClientDeviceCommunication();

            List<CReadWriteParameter> rdParams = new List<CReadWriteParameter>();

            string strSetID = dataManager.ExtractString();


            // The ID must parse as an integer or this throws. The request itself uses the original
            // string.
            int iSetID = int.Parse(strSetID);


            CReadWriteParameter giveParam = new CReadWriteParameter
            {
                id = strSetID,
                data = strVal
            };

            rdParams.Add(giveParam);
            try
            {

                clientDeviceCommunication.writeGroupAsync("PostEditDay", rdParams);
                byte percent = 0;
                RWParameterErrorEnum status = 0;
                while (percent < 100)
                {
                    clientDeviceCommunication.getAsyncGroupState("PostEditDay", out status, out percent);
                    Thread.Sleep(100);
                    System.Diagnostics.Trace.WriteLine("PostEditDay " + percent.ToString());

                }
                clientDeviceCommunication.clearGroup("PostEditDay");
            }
            catch (Exception exc)
            {

            }

            String strID = String.Format("{0}", 162);

            rdParams.Clear();

            CReadWriteParameter rwParam = new CReadWriteParameter
            {
                id = strSetID,
                data = "0"
            };
            rdParams.Add(rwParam);


            // The status read and write-back use group names distinct from those in
            // PostEditBitArray and are not inside the try block, so communication exceptions here
            // reach the caller.
            clientDeviceCommunication.readGroupAsync("readStatusGroupx", rdParams);

            byte per = 0;
            RWParameterErrorEnum sta = 0;

            while (per < 100)
            {
                clientDeviceCommunication.getAsyncGroupState("readStatusGroupx", out sta, out per);
                Thread.Sleep(100);
                System.Diagnostics.Trace.WriteLine("readStatusGroupx" + per.ToString());
            }

            clientDeviceCommunication.clearGroup("readStatusGroupx");



            clientDeviceCommunication.writeGroupAsync("writeStatusGroupx", rdParams);

            per = 0;
            sta = 0;
            while (per < 100)
            {
                clientDeviceCommunication.getAsyncGroupState("writeStatusGroupx", out sta, out per);
                Thread.Sleep(100);
                System.Diagnostics.Trace.WriteLine("writeStatusGroupx " + per.ToString());
            }
            clientDeviceCommunication.clearGroup("writeStatusGroupx");



            adapter.Dispose();
        }

        return true;
    }


    /// <summary>
    /// Edits a station address with the generic number dialog. Items are read in order: current
    /// value, name, range. The range text is the upper limit and the lower limit is fixed at 1.
    /// Returns false on cancel; on OK it writes the new value back as decimal text.
    /// </summary>
    public static CSimpleEditActionResult EditStationAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);
        CChangeParamDlg changeParamDlg = null;

        try
        {
            changeParamDlg = new CChangeParamDlg();
        }
        catch (Exception exc)
        {

        }

        dataManager.InitIterator();

        String strVal = dataManager.ExtractString();
        changeParamDlg.m_strName = dataManager.ExtractString();
        changeParamDlg.m_strRange = dataManager.ExtractString();
        changeParamDlg.m_nValue = Convert.ToInt32(strVal);
        changeParamDlg.m_nStart = 1;

        // The range item must be a plain integer; for example, "32" allows 1 to 32.
        changeParamDlg.m_nEnd = Convert.ToInt32(changeParamDlg.m_strRange);

        if (changeParamDlg.ShowDialog() != true) return false;

        strVal = String.Format("{0}", changeParamDlg.m_nValue);
        dataManager.InitIterator();
        dataManager.AddString(strVal, 2);

        return true;
    }

    /// <summary>
    /// Same flow as EditStationAddress: value, name and upper-limit range are read from the data,
    /// the lower limit is 1, and the choice is written back as decimal text on OK.
    /// </summary>
    public static CSimpleEditActionResult EditGeraetebusAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);
        CChangeParamDlg changeParamDlg = null;
        
        try
        {
            changeParamDlg = new CChangeParamDlg();
        }
        catch(Exception exc)
        {

        }

        dataManager.InitIterator();

        String strVal = dataManager.ExtractString();
        changeParamDlg.m_strName= dataManager.ExtractString();
        changeParamDlg.m_strRange = dataManager.ExtractString();
        changeParamDlg.m_nValue  = Convert.ToInt32(strVal);
        changeParamDlg.m_nStart = 1;
        
        changeParamDlg.m_nEnd = Convert.ToInt32(changeParamDlg.m_strRange);

        if (changeParamDlg.ShowDialog() != true) return false;

        strVal = String.Format("{0}", changeParamDlg.m_nValue);
        dataManager.InitIterator();
        dataManager.AddString(strVal, 2);

        return true;
    }

    /// <summary>
    /// Edits a hex bit array with the bit-editor dialog. The stored bytes are bit-reversed for the
    /// dialog and reversed again before saving, so the dialog always works on the mirrored order.
    /// Items are read in order: value, name, unit.
    /// </summary>
    public static CSimpleEditActionResult EditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        CEditBitsDlg editBitsDlg = new CEditBitsDlg();

        dataManager.InitIterator();

        String strVal = dataManager.ExtractString();

        SwapBits(true, ref editBitsDlg.m_strData, ref strVal);

        editBitsDlg.m_strName = dataManager.ExtractString();

        editBitsDlg.m_strUnit = dataManager.ExtractString();
        // The dialog range is fixed at 0 to 15 with a factor of 1/60, independent of the data.
        editBitsDlg.m_min = 0;
        editBitsDlg.m_max = 15;
        editBitsDlg.m_factor = 1.0 / 60.0;
        editBitsDlg.a_applicationInfo = a_applicationInfo;

        if (editBitsDlg.ShowDialog() != true) return false;

        // When the dialog reports more than three selections, nothing is written back, yet the
        // method still returns success.
        if (editBitsDlg.m_bMoreThanThree)
        {

        }
        else
        {
            // Reverses the dialog's edited bytes back into device order before storing them at the
            // first item.
            SwapBits(false, ref strVal, ref editBitsDlg.m_strData);

            dataManager.InitIterator();
            dataManager.AddString(strVal, 2);

        }

        return true;
    }

    /// <summary>
    /// Checks whether the current database version and the hardware match, and if so stores the
    /// software version. Items are read in order: version index, minimum version, maximum version,
    /// hardware version, software version, plant.
    /// </summary>
    public static CSimpleActionResult PostReadAndCheckParam(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        int iVerIndex = dataManager.ExtractInt();


        // The version index read from the data is replaced by the database's current version
        // number. It is still extracted so the following reads line up.
        iVerIndex = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

        int iMinVer = dataManager.ExtractInt();
        int iMaxVer = dataManager.ExtractInt();

        int iHwVer = dataManager.ExtractInt();
        int iSwVer = dataManager.ExtractInt();
        int iPlant = dataManager.ExtractInt();

        // Example: current version 305 with limits 300 and 310 passes the range check. The
        // software version is then stored only if the plant value equals the hardware version.
        if ((iVerIndex >= iMinVer) && (iVerIndex <= iMaxVer))
        {
            if (iPlant == iHwVer)
            {
                dataManager.InitIterator();

                dataManager.MoveIterator(3);

                dataManager.AddString(iSwVer, 0, 16388);
            }

        }

        return true;
    }

    /// <summary>
    /// Writes the PC's current local time and date to three device parameters whose IDs are the
    /// values of a_data[1], a_data[2] and a_data[3]. It blocks until the write group finishes, then
    /// disposes the adapter.
    /// </summary>
    public static CSimpleActionResult UhrzeitDatum(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");


        IClientDeviceCommunication clientDeviceCommunication =
            adapter.getClientDeviceCommunication();

        List<CReadWriteParameter> rdParams = new List<CReadWriteParameter>();
        // Hour and minute become one four-digit string, so 9:05 is sent as "0905". The date item
        // packs day then month, two digits each, and the year is sent in full.
        CReadWriteParameter giveParam = new CReadWriteParameter
        {
            id = a_data[1].Value,
            data = String.Format("{0:d2}{1:d2}", DateTime.Now.Hour, DateTime.Now.Minute)
        };



        CReadWriteParameter giveParam2 = new CReadWriteParameter
        {
            id = a_data[2].Value,
            data = String.Format("{0:d2}{1:d2}", DateTime.Now.Day, DateTime.Now.Month)
        };



        CReadWriteParameter giveParam3 = new CReadWriteParameter
        {
            id = a_data[3].Value,
            data = DateTime.Now.Year.ToString()
        };


        rdParams.Add(giveParam);
        rdParams.Add(giveParam2);
        rdParams.Add(giveParam3);


        clientDeviceCommunication.writeGroupAsync("UhrzeitDatum", rdParams);



        byte percent = 0;
        RWParameterErrorEnum status = 0;
        while (percent < 100)
        {
            clientDeviceCommunication.getAsyncGroupState("UhrzeitDatum", out status, out percent);
            Thread.Sleep(100);
            System.Diagnostics.Trace.WriteLine("UhrzeitDatum " + percent.ToString());
        }


        clientDeviceCommunication.clearGroup("UhrzeitDatum");

        adapter.Dispose();

        return true;
    }

    /// <summary>
    /// Edits a number given as free text whose allowed characters are P, '-' and the digits. Each
    /// item's value is traced first.
    /// </summary>
    public static CSimpleEditActionResult EditNummer(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);
        
        foreach(ITreeItem treeItem in a_data)
        {
            if(treeItem != null)
            {
                System.Diagnostics.Trace.WriteLine(String.Format("EditNummer({0}\n",treeItem.Value));
                try
                {
                    // Reading parameterFlags is inside a try block, so an item whose flags cannot
                    // be read or cast to int does not stop the loop.
                    int iflags = (int)treeItem.parameterFlags;
                }
                catch (Exception exc)
                {

                }

            }
        }

        
        CChangeTextParamDlg changeTextParamDlg =new CChangeTextParamDlg();



        dataManager.InitIterator();

        changeTextParamDlg.m_strValue = dataManager.ExtractString();

        // Skips the item after the value, so the name and range come from the third and fourth
        // items.
        dataManager.MoveIterator(1);

        changeTextParamDlg.m_strName = dataManager.ExtractString();

        changeTextParamDlg.m_strRange = dataManager.ExtractString();




        // The allowed-character list is fixed here and replaces whatever range the data supplied.
        changeTextParamDlg.m_strRange = "P, -, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9";



        if (changeTextParamDlg.ShowDialog() != true) return false;



        dataManager.InitIterator();
        dataManager.AddString(changeTextParamDlg.m_strValue, 2);

        return true;
    }

    /// <summary>
    /// Opens the translation databases used by this module. The default database is opened once,
    /// always from the "deu" file, as a fallback. The main database is closed and reopened for the
    /// requested language code as Trovis5573dll_&lt;code&gt;.xml under a_strPath. g_strAppName and
    /// g_strLangCode are updated on every call.
    /// </summary>
    public static void setLanguageFile(string a_strPath , string a_strLanguageCode)
    {
        Globals.g_strAppName = "IXRIRIO TROVIS-VIEW";
        Globals.g_strLangCode = a_strLanguageCode;
        
        if (Globals.g_DefaultDBase.IsOpened() == false)
        {
            Globals.g_DefaultDBase.m_strPath = String.Format("{0}", a_strPath);
            Globals.g_DefaultDBase.m_strLangauge = String.Format("{0}", a_strLanguageCode);
            Globals.g_DefaultDBase.m_strDataBase = String.Format("Trovis5573dll_{0}.xml", "deu");
            Globals.g_DefaultDBase.XMLOpenDB();
        }

        // The main database is closed even on the first call, so a later call can switch language.
        Globals.g_DBase.XMLCloseDB();

        Globals.g_DBase.m_strPath = String.Format("{0}", a_strPath);
        Globals.g_DBase.m_strLangauge = String.Format("{0}", a_strLanguageCode);
        Globals.g_DBase.m_strDataBase = String.Format("Trovis5573dll_{0}.xml", a_strLanguageCode);



        if (Globals.g_DBase.XMLOpenDB())
        {

            string strLabel = "";



            Globals.g_DBase.XMLGetTranslatedString("DLG_SETKEYNUMBER_TITLE", ref strLabel);
        }
    }

    /// <summary>
    /// Picks an operating mode from the BETRIEB user table with the list dialog and stores the
    /// numeric value. Returns success even when the dialog is cancelled.
    /// </summary>
    public static CSimpleEditActionResult EditBetriebsart(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        String strCount = String.Format("{0}", dataManager.GetCount());
        String strVal = dataManager.ExtractString();


        CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
        CBaseUserTable userSet;


        dBase.userTables.TryGetValue("BETRIEB", out userSet);


        // Only table rows 0 to 10 are offered. Rows with an empty name are skipped below.
        string[] names = userSet.getCurrentNameColumn(0, "Value", "Name",
                                                     "0..10");


        CLogParamDlg logParamDlg = new CLogParamDlg();
       
        for (int i = 0; i < names.Length; i++)
        {
            if (!String.IsNullOrEmpty(names[i]))
            {
                String strName = names[i];
                double iVal = userSet.getValueForIndex(0, "Value", i);
                {
                    // The row whose value is 3 is left out of the choices, so it cannot be
                    // selected here, although ConvertBetriebsartToProcessed can still display it.
                    if (iVal == 3) continue;
                }

                logParamDlg.m_dataMap.Add(strName, ((int)iVal).ToString());
            }
        }

        // The dialog preselects the current value and is titled with the first item's name; the
        // map is keyed by display name with the value as text.
        logParamDlg.m_strChoice = a_data[0].Value;
        logParamDlg.m_strText = a_data[0].name;



        logParamDlg.ShowDialog();


        if (logParamDlg.DialogResult == true)
        {
            strVal = String.Format("{0}", logParamDlg.m_strChoice);

            dataManager.InitIterator();
            dataManager.AddString(strVal, 2);
        }

        return true;
    }


    /// <summary>
    /// Shows an operating mode by name: the first item's integer is looked up in the BETRIEB table
    /// rows 0 to 10. If no row matches, the plain number is shown, for example "7". Any exception
    /// gives an empty value, and the icon index is always -1.
    /// </summary>
    public static TConvertInResult ConvertBetriebsartToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        TConvertInResult strRtn = default(TConvertInResult);
        strRtn.iconIndex = -1;
        string strTemp = "";
        try
        {

            CDataManager dataManager = new CDataManager(a_data);



            dataManager.InitIterator();
            int iVal = dataManager.ExtractInt();
            strRtn.Value = iVal.ToString();

            CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
            CBaseUserTable userSet;


            dBase.userTables.TryGetValue("BETRIEB", out userSet);


            string[] names = userSet.getCurrentNameColumn(0, "Value", "Name",
                                                     "0..10");
            for (int i = 0; i < names.Length; i++)
            {
                if (!String.IsNullOrEmpty(names[i]))
                {
                    String strName = names[i];
                    double iVal2 = userSet.getValueForIndex(0, "Value", i);
                    // Compares the integer with the table's double value, so only exact
                    // whole-number entries match; the first match wins.
                    if (iVal == iVal2)
                    {

                        strRtn.Value = strName;
                        break;
                    }
                }
            }

            return strRtn;
        }
        catch (Exception exc)
        {
            strRtn.Value = "";
            return strRtn;
        }
    }

    /// <summary>
    /// Inverse of ConvertBetriebsartToProcessed. It searches BETRIEB rows 0 to 10 for a name equal
    /// to the first item's text and returns that row's value as an integer string. Text that
    /// matches no name, such as a number shown as a fallback, is returned unchanged.
    /// </summary>
    public static String ConvertBetriebsartToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        String strRtn = "";

        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();
        strRtn = dataManager.ExtractString();



        CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
        CBaseUserTable userSet;


        dBase.userTables.TryGetValue("BETRIEB", out userSet);


        string[] names = userSet.getCurrentNameColumn(0, "Value", "Name",
                                                     "0..10");

        for (int i = 0; i < names.Length; i++)
        {
            if (!String.IsNullOrEmpty(names[i]))
            {
                String strName = names[i];
                double iVal2 = userSet.getValueForIndex(0, "Value", i);
                if (strName == strRtn)
                {

                    return ((int)iVal2).ToString();
                }
            }
        }


        return strRtn;
    }

    /// <summary>
    /// Generic number editor. Items are read in order: value, name, lower limit, upper limit. All
    /// are parsed as integers, and the chosen value is written back as decimal text on OK.
    /// </summary>
    public static CSimpleActionResult View4EditValueDlg(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);
        CChangeParamDlg changeParamDlg = null;

        try
        {
            changeParamDlg = new CChangeParamDlg();
        }
        catch (Exception exc)
        {
            // A failure while creating the dialog is only reported in a message box; execution
            // then continues with the following statements.
            System.Windows.MessageBox.Show("EditStationAddress \r\n" + exc.Message);
        }

        dataManager.InitIterator();

        String strVal = dataManager.ExtractString();
        changeParamDlg.m_strName = dataManager.ExtractString();
        String strStart = dataManager.ExtractString();
        String strEnd = dataManager.ExtractString();
        changeParamDlg.m_nValue = Convert.ToInt32(strVal);
        changeParamDlg.m_nStart = Convert.ToInt32(strStart);
        changeParamDlg.m_nEnd = Convert.ToInt32(strEnd);

        if (changeParamDlg.ShowDialog() != true) return false;

        strVal = String.Format("{0}", changeParamDlg.m_nValue);
        dataManager.InitIterator();
        dataManager.AddString(strVal, 2);

        return true;
    }

    /// <summary>
    /// Runs before a whole device is written and returns true to go ahead or false to cancel. It
    /// updates version parameter 130 and reads a few values from the device or memory module. It
    /// then compares the parameter set with the PC's stored connection settings (USB, TCP or
    /// RS-232, station, baud rate) and asks the user to confirm. Confirming a mismatch copies the
    /// local or device values into the station and baud-rate parameters, and those changes are
    /// queued through postEdit.
    /// </summary>
    public static CSimpleActionResult GlobalPreWrite(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CVersionLinkLinkResolver versionLinkLinkResolver = new CVersionLinkLinkResolver("_VER", a_applicationInfo.getDatabase());
        int iVer = versionLinkLinkResolver.getCurrentIntValue(130);
        // Values above 300 and below 30000 are scaled by 100, so 305 becomes 30500, while values
        // already at that scale or at 300 and below are kept as they are.
        if(iVer > 300 && iVer < 30000)
        {
            iVer = iVer*100;
        }
        a_applicationInfo.getDatabase().currentParameterTable.parameters[130].intValue = iVer;

        int iCurrentProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;


        // A second language manager with its own language file is created on every call for the
        // texts of this prompt.
        CWPFLanguageResourceManager GRM = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
        GRM.setLanguage(a_applicationInfo.language);
        CGUIResourceManager.resourceManager.setLanguage(a_applicationInfo.language);


        bool ltF1Lt185 = false;
        int iBaudrateDeviceMem = -1;
        string strLargeMastercard = "";
        // Any protocol other than the memory module ("Speichermodul") talks to the device. That
        // path reads parameter 200, checked against 185, and parameter 82, which gives the baud
        // rate held in the device.
        if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iCurrentProtocolIndex].protocolName != "Speichermodul")
        {


            IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");


            IClientDeviceCommunication clientDeviceCommunication =
                adapter.getClientDeviceCommunication();
            List<CReadWriteParameter> rdParams = new List<CReadWriteParameter>();

            string strID = String.Format("{0}", 200);

            rdParams.Clear();

            CReadWriteParameter rwParam = new CReadWriteParameter
            {
                id = strID,
                data = "0"
            };

            CReadWriteParameter rwParam2 = new CReadWriteParameter
            {
                id = "82",
                data = "0"
            };
            rdParams.Add(rwParam);
            rdParams.Add(rwParam2);

            clientDeviceCommunication.readGroupAsync("readStatusGroup", rdParams);



            byte percent = 0;
            RWParameterErrorEnum status = 0;

            while (percent < 100)
            {
                clientDeviceCommunication.getAsyncGroupState("readStatusGroup", out status, out percent);
                Thread.Sleep(100);
                System.Diagnostics.Trace.WriteLine("readStatusGroup " + percent.ToString());
            }

            clientDeviceCommunication.clearGroup("readStatusGroup");

            int nVersion6;
            // If the read fails to parse, nVersion6 stays 0, which is below 185, so the extra warning
            // is shown.
            Int32.TryParse(rwParam.data, out nVersion6);
            ltF1Lt185 = (nVersion6 < 185);
            // The device baud rate is taken only if parameter 82 was read without error; otherwise
            // iBaudrateDeviceMem stays -1 and every check against it below is skipped.
            if(rwParam2.errorEnum == 0)
                Int32.TryParse(rwParam2.data, out iBaudrateDeviceMem);

            adapter.Dispose();
        }
        else
        {
            IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");


            IClientDeviceCommunication clientDeviceCommunication =
                adapter.getClientDeviceCommunication();
            List<CReadWriteParameter> rdParams = new List<CReadWriteParameter>();

            string strID = "isLargeMempen";

            rdParams.Clear();

            CReadWriteParameter rwParam = new CReadWriteParameter
            {
                id = strID,
                data = "0"
            };
            rdParams.Add(rwParam);


            clientDeviceCommunication.readGroupAsync("readSizeGroup", rdParams);

            byte percent = 0;
            RWParameterErrorEnum status = 0;

            while (percent < 100)
            {
                clientDeviceCommunication.getAsyncGroupState("readSizeGroup", out status, out percent);
                Thread.Sleep(100);
                System.Diagnostics.Trace.WriteLine("readSizeGroup " + percent.ToString());
            }
            clientDeviceCommunication.clearGroup("readSizeGroup");

            // The memory module answers "isLargeMempen" with the text "True" or "False"; only
            // "False" adds the small-memory notice to the info text.
            if(rwParam.data == "False")
            {
                strLargeMastercard = GRM.getString("strSmallMemoryPen");
            }


            adapter.Dispose();
        }




        // Parameter 20 must be loaded, because its value is used right after the lookup. Models
        // 5578 and 5573 are treated as galaxy devices.
        a_applicationInfo.getDatabase().currentParameterTable.parameters.TryGetValue(20, out IBaseParameter modellparam);

        int iHwModell = modellparam.intValue;
        bool galaxyDevice = (iHwModell == 5578 || iHwModell == 5573);


        // The base warning is two translated lines and a blank line, plus a third text only when
        // parameter 200 was below 185. Literal "\r\n" sequences in that text are turned into real
        // line breaks.
        string strQuery = GRM.getString("strWriteGeraetebusDataNichtGeschrieben1") + "\r\n" + GRM.getString("strWriteGeraetebusDataNichtGeschrieben2") + "\r\n\r\n" +
            ((ltF1Lt185) ? GRM.getString("strWriteGeraetebusDataNichtGeschrieben3").Replace("\\r\\n", "\r\n") : "");

        // For the memory module, the prompt is only informational: it is shown with an OK button
        // and the write always proceeds.
        if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[iCurrentProtocolIndex].protocolName == "Speichermodul")
        {
            String strTitle = GRM.getString("strInformation");

            strQuery += strLargeMastercard.Replace("\\r\\n", "\r\n");
            
            CMessageBox.Show(strQuery, strTitle, MessageBoxButtons.OK);
            return true;
        }



        strQuery = "\r\n" + strQuery;







        ASCIIEncoding charCode = new ASCIIEncoding();


        String strStation = GRM.getString("strStation");
        String strModemfunct = GRM.getString("strModemfunction");
        String strPhone = GRM.getString("strPhone");
        String strOn = GRM.getString("strON");
        String strBaud = GRM.getString("strBaud");
        String strOff = GRM.getString("strOFF");

        String strMismatch1 = GRM.getString("strMismatch1");
        String strMismatch2 = GRM.getString("strMismatch2");
        String strMismatch3 = GRM.getString("strMismatch3").Replace("\\r\\n", "\r\n");

        String strWriteWarningBaudrateMBTCP = GRM.getString("strWriteWarningBaudrateMBTCP1") + "\r\n" + GRM.getString("strWriteWarningBaudrateMBTCP2");

        String strWriteWarningBaudrateMBTCPIfDisabled = "";
        String devBaudrateNew = "";
        String devBaudrateOld = "";



        bool hasChangeInLocalSettings = false;
        // Connection settings come from the per-user registry section "KTSPPGUI" through the load
        // helpers, which fall back to the given defaults when a value is missing.
        bool bLocalUSB = loadBoolParam("KTSPPGUI", "IsUSB", false);
        bool bLocalRS232 = loadBoolParam("KTSPPGUI", "IsRS232", false);
        bool bLocalTCP = loadBoolParam("KTSPPGUI", "IsTcp", false);
        
        
        
        string strLocalPhone = loadStringParam("KTSPPGUI", "Phone", ""); 
        // Baud rates are coded as 1 for 19200 and 2 for 9600, the same coding used when the
        // messages below format ParamBaudrate.
        int iLocalBaudrate = (loadBoolParam("KTSPPGUI", "IsBaud9600", true)) ? 2 : 1;

        string strLocalStation = loadStringParam("KTSPPGUI", "Station", "255");
        // The stored station text must be an integer, otherwise this throws; its default is "255".
        int iLocalStation = Int32.Parse(strLocalStation);


        // The data must contain parameters 1601, 1602, 1 and 803, since First throws when one is
        // missing. Every item is cast to IBaseParameter for the check.
        ITreeItem ParamStation = a_data.Where(c => (c as IBaseParameter).id == 1601).First();
        ITreeItem ParamBaudrate = a_data.Where(c => (c as IBaseParameter).id == 1602).First();
        ITreeItem ParamModemfunction = a_data.Where(c => (c as IBaseParameter).id == 1).First();
        ITreeItem ParamPhone = a_data.Where(c => (c as IBaseParameter).id == 803).First();

        
        
        
        
        // The flag is set from the baud-rate item's communication item, not from the phone item it
        // is named after.
        bool bParamPhoneExists = ParamBaudrate.communicationItem != null;



        

        if (bLocalUSB)
        {
            strWriteWarningBaudrateMBTCPIfDisabled =
                (galaxyDevice) ? "" :
                strWriteWarningBaudrateMBTCP;


            // A mismatch is flagged when a galaxy device's baud parameter is not 1, or when the
            // device reported a baud rate that differs from the parameter. Example: parameter 2
            // and device 1 give old "Baud=9600" and new "Baud=19200", using the translated label.
            if (bParamPhoneExists && ((galaxyDevice && ParamBaudrate.intValue != 1) || (iBaudrateDeviceMem != -1 && ParamBaudrate.intValue != iBaudrateDeviceMem)))
            {
                hasChangeInLocalSettings = true;
                if (devBaudrateOld.Length != 0) devBaudrateOld += ", ";
                if (devBaudrateNew.Length != 0) devBaudrateNew += ", ";

                devBaudrateOld += String.Format("{0}={1}", strBaud, ParamBaudrate.intValue == 1 ? 19200 : 9600);
                devBaudrateNew += String.Format("{0}={1}", strBaud, iBaudrateDeviceMem == 1 ? 19200 : 9600);
            }
        }
        else if (bLocalTCP)
        {
            strWriteWarningBaudrateMBTCPIfDisabled =
                (galaxyDevice) ? "" :
                strWriteWarningBaudrateMBTCP;


            // Over TCP, the station parameter is compared with the locally configured station; the
            // two messages collect parameter values as old and local values as new.
            if (ParamStation.intValue != iLocalStation)
            {
                hasChangeInLocalSettings = true;

                if (devBaudrateOld.Length != 0) devBaudrateOld += ", ";
                if (devBaudrateNew.Length != 0) devBaudrateNew += ", ";

                devBaudrateOld += String.Format("{0}={1}", strStation, ParamStation.intValue);
                devBaudrateNew += String.Format("{0}={1}",strStation, strLocalStation);

            }

            if (bParamPhoneExists && ((galaxyDevice && ParamBaudrate.intValue != 1) || (iBaudrateDeviceMem != -1 && ParamBaudrate.intValue != iBaudrateDeviceMem)))
            {
                hasChangeInLocalSettings = true;
                if (devBaudrateOld.Length != 0) devBaudrateOld += ", ";
                if (devBaudrateNew.Length != 0) devBaudrateNew += ", ";

                devBaudrateOld += String.Format("{0}={1}", strBaud, ParamBaudrate.intValue == 1 ? 19200 : 9600);
                devBaudrateNew += String.Format("{0}={1}", strBaud, iBaudrateDeviceMem == 1 ? 19200 : 9600);
            }

        }
        else if (bLocalRS232)
        {
            // RS-232 compares the station first, then the baud rate: against the device value or
            // the galaxy rule when those apply, otherwise against the local setting.
            if (ParamStation.intValue != iLocalStation)
            {
                hasChangeInLocalSettings = true;

                if (devBaudrateOld.Length != 0) devBaudrateOld += ", ";
                if (devBaudrateNew.Length != 0) devBaudrateNew += ", ";

                devBaudrateOld += String.Format("{0}={1}", strStation, ParamStation.intValue);
                devBaudrateNew += String.Format("{0}={1}", strStation, strLocalStation);

            }

            strWriteWarningBaudrateMBTCPIfDisabled =
                (galaxyDevice) ? "" :
                strWriteWarningBaudrateMBTCP;


            if (bParamPhoneExists && ((galaxyDevice && ParamBaudrate.intValue != 1) || (iBaudrateDeviceMem != -1 && ParamBaudrate.intValue != iBaudrateDeviceMem)))
            {
                hasChangeInLocalSettings = true;
                if (devBaudrateOld.Length != 0) devBaudrateOld += ", ";
                if (devBaudrateNew.Length != 0) devBaudrateNew += ", ";

                devBaudrateOld += String.Format("{0}={1}", strBaud, ParamBaudrate.intValue == 1 ? 19200 : 9600);
                devBaudrateNew += String.Format("{0}={1}", strBaud, iBaudrateDeviceMem == 1 ? 19200 : 9600);
            }
            else if (bParamPhoneExists && ParamBaudrate.intValue != iLocalBaudrate)
            {
                // Example: parameter 1 and local 2 with no device value give old "Baud=19200" and
                // new "Baud=9600".
                hasChangeInLocalSettings = true;
                if (devBaudrateOld.Length != 0) devBaudrateOld += ", ";
                if (devBaudrateNew.Length != 0) devBaudrateNew += ", ";

                devBaudrateOld += String.Format("{0}={1}", strBaud, ParamBaudrate.intValue == 1 ? 19200 : 9600);
                devBaudrateNew += String.Format("{0}={1}", strBaud, iLocalBaudrate == 1 ? 19200 : 9600);
            }


        }
        if (hasChangeInLocalSettings)
        {
            // The message lists the new (local or device) values, then the old parameter values,
            // then the explanation, the baud-rate warning (empty for galaxy devices) and the base
            // warning.
            String strChangeSettingQuery =
            strMismatch1 + "(" + devBaudrateNew + ")\r\n" +
            strMismatch2 + "(" + devBaudrateOld + ")\r\n" +
            strMismatch3 +
            strWriteWarningBaudrateMBTCPIfDisabled + "\r\n" + strQuery;


            // The first button is the write button, so only that choice counts as confirmation;
            // closing the dialog any other way cancels the write.
            bool bRtn = (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"),
                strChangeSettingQuery, a_applicationInfo.applicationTitle,
                new String[]{CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
                    CGUIResourceManager.resourceManager.getString("strCancelButton")},
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1,null
                           ) == MessageBoxResultEx.Button1);



            if (bRtn == true)
            {
                // The station is taken from the local setting on every link except USB.
                if (ParamStation.intValue != iLocalStation && !bLocalUSB)
                {
                    ParamStation.Value = iLocalStation.ToString();
                    ((IBaseParameter)ParamStation).postEdit(a_delayedOperation);
                }

                // The baud parameter is changed only under the same condition that flagged the
                // mismatch for the current link.
                if (bParamPhoneExists &&
                    (((bLocalTCP || bLocalUSB) && iBaudrateDeviceMem != -1 && ParamBaudrate.intValue != iBaudrateDeviceMem) ||
                     (!(bLocalTCP || bLocalUSB) && ParamBaudrate.intValue != iLocalBaudrate)))
                {
                    // Over TCP or USB the baud rate comes from the value the device reported; on other
                    // links it comes from the local setting.
                    ParamBaudrate.Value = (bLocalTCP || bLocalUSB)? iBaudrateDeviceMem.ToString() : iLocalBaudrate.ToString();
                    ((IBaseParameter)ParamBaudrate).postEdit(a_delayedOperation);

                }

                // Galaxy devices then always get baud code 1 (19200), which replaces any value set
                // just before.
                if (galaxyDevice)
                {
                    ParamBaudrate.Value = "1";
                    ((IBaseParameter)ParamBaudrate).postEdit(a_delayedOperation);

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
            // Without mismatches the user still has to confirm the write, with the general
            // description text in place of the mismatch list.
            String strCompleteQuery = CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsgDesc") + strWriteWarningBaudrateMBTCPIfDisabled + "\r\n" + strQuery;
            bool bRtn = (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"),
            strCompleteQuery, a_applicationInfo.applicationTitle,
            new String[]{CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
                        CGUIResourceManager.resourceManager.getString("strCancelButton")},
            MessageBoxIcon.Question,
            MessageBoxDefaultButton.Button1,null
                       ) == MessageBoxResultEx.Button1);



            if (bRtn)
            {
                return true;

            }
            else
            {
                return false;
            }
        }
    }


    public CMain()
    {
    }

    /// <summary>
    /// Event handler for the start of a communication command. It tells reads from writes by the
    /// sender's full type name and sets m_writeDeviceCommand only for the write command type.
    /// </summary>
    public static void OnWriteParam(object sender, CCommunicationCommandStartEventArgs ev)
    {
        m_writeDeviceCommand = false;
        string name = sender.GetType().ToString();
        if (name == "IXRIRIO.TrovisView4Logic.CTV4ReadCommunicationCommand")
        {
            System.Diagnostics.Trace.WriteLine(name);
        }
        else if (name == "IXRIRIO.TrovisView4Logic.CTV4WriteCommunicationCommand")
        {
            System.Diagnostics.Trace.WriteLine(name);
            m_writeDeviceCommand = true;
        }
    }
    /// <summary>
    /// Event handler for a parameter read. It clears the write flag and marks a whole-device read
    /// when more than 100 parameters are involved; 100 or fewer count as a partial read.
    /// </summary>
    public static void OnReadParams(object sender, CParameterCommunicationEventArgs ev)
    {
        m_writeDeviceCommand = false;
        if (ev.communicationParameters.Count > 100) m_readWholeDeviceCommand = true;
        else m_readWholeDeviceCommand = false;
    }

    /// <summary>
    /// Event handler for a parameter write: it marks a write in progress and clears the
    /// whole-device-read flag.
    /// </summary>
    public static void OnWriteParams(object sender, CParameterCommunicationEventArgs ev)
    {
        m_writeDeviceCommand = true;
        m_readWholeDeviceCommand = false;
    }

    /// <summary>
    /// Reads a string from the application's per-user registry key for the given section.
    /// CreateSubKey opens the key, or creates it if missing. A missing value returns the default; a
    /// value of another type makes the cast throw.
    /// </summary>
    protected static string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
    {
    using (RegistryKey localKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName))
    {

        if (localKey.GetValue(a_strKeyName) == null) return a_strDefault;        
        
        return (string)localKey.GetValue(a_strKeyName);
    }
    }
    /// <summary>
    /// Like loadStringParam but for integer values, which must be stored as DWORD for the cast to
    /// succeed.
    /// </summary>
    protected static int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
    {
    using (RegistryKey localKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName))
    {
        if (localKey.GetValue(a_strKeyName) == null) return a_nDefault;        
        
        return (int)localKey.GetValue(a_strKeyName);
    }
    }

    /// <summary>
    /// Reads a flag stored as a DWORD; any non-zero value is true, and a missing value returns the
    /// default.
    /// </summary>
    protected static bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
    {
    using (RegistryKey localKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName))
    {
        if (localKey.GetValue(a_strKeyName) == null) return a_bDefault;        
            
        return (int)localKey.GetValue(a_strKeyName) != 0;
    }
    }


    /// <summary>
    /// After the plant parameter (id 9) is read during a read, automatic default, all or write
    /// action, refreshes its shadow value from parameters 2 and 8 and the range limits in
    /// parameters 6 and 5. Items with any other id are left alone.
    /// </summary>
    public static CSimpleActionResult PostReadAnlage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        UInt16 ui16 = (UInt16)dataManager.ExtractInt();


        int iVersion = a_applicationInfo.getDatabase().versionTable.currentVersionNr;
        // Throws if no parameter with id 2 is loaded, because First has nothing to return.
        int iCurrentHardware =  a_applicationInfo.getDatabase().currentParameterTable.parameters.Values.Where(c => c.id == 2).First().intValue;

        int parameterId = (a_data[0] as IBaseParameter).id;
        int defaultAnlageID = a_applicationInfo.getDatabase().currentParameterTable.parameters[4].intValue;

        // The current action comes from the database's "OperatingMode" value, which must implement
        // IOperatingMode.
        TTV4Action eAction = (a_applicationInfo.getDatabase().getAdditionalValue("OperatingMode") as IOperatingMode).getAction();

        System.Diagnostics.Trace.WriteLine($"PostReadAnlage ({ui16}): id -> {parameterId} action -> {eAction} default_anlagen_id ->{defaultAnlageID}");


        if (parameterId == 9

            && (eAction == TTV4Action.Read ||
                 eAction == TTV4Action.TV4_ACTION_AUTO_DEFAULT ||
                 eAction == TTV4Action.All ||
                 eAction == TTV4Action.Write)
                 )

        {
            IBaseParameter p9 = a_applicationInfo.getDatabase().currentParameterTable.parameters[9];

            int iNormX = a_applicationInfo.getDatabase().currentParameterTable.parameters[2].intValue;
            int iNormY = a_applicationInfo.getDatabase().currentParameterTable.parameters[8].intValue;

            int iMinRange = a_applicationInfo.getDatabase().currentParameterTable.parameters[6].intValue;
            // Parameter 6 supplies the minimum of the range and parameter 5 the maximum.
            int iMaxRange = a_applicationInfo.getDatabase().currentParameterTable.parameters[5].intValue;
            Utility.SetShadowAnlage(p9, iNormX, iNormY, iMinRange, iMaxRange);
        }


        return true;
    }







    /// <summary>
    /// Decides whether two firmware versions belong together. Values of 1000 or more are first
    /// divided by 100, so 30500 becomes 305. From 300 upwards the versions must match exactly;
    /// below that, only the tens must match, so 104 and 107 match (10 and 10) but 305 and 306 do
    /// not.
    /// </summary>
    public static bool SameDecade(int nVer1, int nVer2)
    {

        if ((nVer1 / 1000) > 0)
        {
            nVer1 /= 100;
        }
        if ((nVer2 / 1000) > 0)
        {
            nVer2 /= 100;
        }

        if ((nVer1 >= 300) &&
            nVer2 >= 300)
        {
            return nVer1 == nVer2;
        }

        return (nVer1 / 10) == (nVer2 / 10);
    }




    /// <summary>
    /// Chooses a function for the first item from the AA_FUNCTIONS user table, offering only values
    /// that the function table allows for this parameter id. Returns true only when the dialog is
    /// confirmed.
    /// </summary>
    public static CSimpleEditActionResult EditFunction(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        CBaseFunctionTable functionTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable;

        IBaseParameter parameter = (a_data[0] as IBaseParameter);

        // Function call 2011 with the parameter id returns the allowed values as text separated by
        // semicolons, for example "0;2;5".
        string strKnownFunctions = functionTable.dispatchReturnOneCall(2011, null, parameter.id, null);


        string[] osArray = strKnownFunctions.Split(';');

        dataManager.InitIterator();

        String strCount = String.Format("{0}", dataManager.GetCount());
        String strVal = dataManager.ExtractString();


        CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
        CBaseUserTable userSet;


        dBase.userTables.TryGetValue("AA_FUNCTIONS", out userSet);

        // Newer internal versions (305 and up) include table rows up to 16; older ones stop at 14.
        int maxIndex = (((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.currentVersionNr >= 305) ? 16 : 14;
        string strIndex = $"0..{maxIndex}";


        string[] names = userSet.getCurrentNameColumn(0, "Value", "Name", strIndex);


        CComboEditDlg comboEdit = new CComboEditDlg();

        for (int i = 0; i < names.Length; i++)
        {
            if (!String.IsNullOrEmpty(names[i]))
            {
                String strName = names[i];
                double iVal = userSet.getValueForIndex(0, "Value", i);

                // Rows whose value is not in the allowed list are left out, so the dialog shows
                // only permitted functions.
                if (osArray.Contains(((int)iVal).ToString()) == false) continue;

                comboEdit.m_dataMap.Add(strName, ((int)iVal).ToString());
            }
        }
        // The current value is preselected only if it is allowed; otherwise the dialog opens with
        // no preset choice.
        if (osArray.Contains(a_data[0].Value) == true)
        {
            comboEdit.m_strChoice = a_data[0].Value;
        }

        comboEdit.m_strText = a_data[0].name;

        comboEdit.ShowDialog();


        if (comboEdit.DialogResult == true)
        {
            strVal = String.Format("{0}", comboEdit.m_strChoice);

            dataManager.InitIterator();
            dataManager.AddString(strVal, 2);
            return true;
        }
        else return false;

    }


    /// <summary>
    /// Shows a function by its name from AA_FUNCTIONS and marks values that are not allowed. The
    /// allowed list comes from a_data[1]'s parameter id, while the value comes from the first item.
    /// Any exception gives an empty value.
    /// </summary>
    public static TConvertInResult ConvertFunctionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        TConvertInResult strRtn = default(TConvertInResult);
        strRtn.iconIndex = -1;
        string strTemp = "";
        try
        {


            CDataManager dataManager = new CDataManager(a_data);



            CBaseFunctionTable functionTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable;

            IBaseParameter parameter = (a_data[1] as IBaseParameter);

            string strKnownFunctions = functionTable.dispatchReturnOneCall(2011, null, parameter.id, null);


            string[] osArray = strKnownFunctions.Split(';');


            dataManager.InitIterator();
            int iVal = dataManager.ExtractInt();
            strRtn.Value = iVal.ToString();

            // Icon 0 flags a value outside the allowed list; -1 means no icon. For example,
            // allowed "0;2;5" and value 3 give icon 0.
            strRtn.iconIndex = (osArray.Contains(strRtn.Value)) ? -1 : 0;



            CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
            CBaseUserTable userSet;


            dBase.userTables.TryGetValue("AA_FUNCTIONS", out userSet);


            int maxIndex = (((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.currentVersionNr >= 305) ? 16 : 14;
            string strIndex = $"0..{maxIndex}";

            string[] names = userSet.getCurrentNameColumn(0, "Value", "Name", strIndex);


            for (int i = 0; i < names.Length; i++)
            {
                if (!String.IsNullOrEmpty(names[i]))
                {
                    String strName = names[i];
                    double iVal2 = userSet.getValueForIndex(0, "Value", i);
                    if (iVal == iVal2)
                    {
                        strRtn.Value = strName;
                        break;
                    }
                }
            }
            return strRtn;
        }
        catch (Exception exc)
        {
            strRtn.Value = "";
            return strRtn;
        }
    }

    /// <summary>
    /// Inverse of ConvertFunctionToProcessed: returns the integer value of the first AA_FUNCTIONS
    /// row, within the version-dependent range, whose name equals the text. Unmatched text is
    /// returned unchanged.
    /// </summary>
    public static String ConvertFunctionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        String strRtn = "";

        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();
        strRtn = dataManager.ExtractString();



        CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
        CBaseUserTable userSet;


        dBase.userTables.TryGetValue("AA_FUNCTIONS", out userSet);

        int maxIndex = (((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.currentVersionNr >= 305) ? 16 : 14;
        string strIndex = $"0..{maxIndex}";

        string[] names = userSet.getCurrentNameColumn(0, "Value", "Name", strIndex);


        for (int i = 0; i < names.Length; i++)
        {
            if (!String.IsNullOrEmpty(names[i]))
            {
                String strName = names[i];
                double iVal2 = userSet.getValueForIndex(0, "Value", i);
                if (strName == strRtn)
                {

                    return ((int)iVal2).ToString();
                }
            }
        }

        return strRtn;
    }


    public static string ConvertNewVersionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        string Value = "";



        return Value;
    }

    /// <summary>
    /// Formats a version for display from three items: a_data[0] holds the version text or number,
    /// a_data[1] is tested against its default, and a_data[2] supplies a fallback. On an exception
    /// the value reached so far is returned.
    /// </summary>
    public static string ConvertNewVersionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {

        string Value = "";
        string hwMarketingString = "";
        try
        {
            Value = a_data[0].Value;
            hwMarketingString = a_data[2].Value;

            if (a_data[1].Value == a_data[1].defaultValue)
            {
                // While a_data[1] still has its default, only the major part of a_data[2] is
                // shown, so 305 gives "03.00.00".
                Value = String.Format("{0:d2}.{1:d2}.{2:d2}", a_data[2].intValue / 100, 0, 0);
                return Value;

            }


            // Long text holds four 4-digit decimal fields, so "0003000500010000" gives "03.05.01".
            // A fourth field of 1 adds " Beta", and any other non-zero value adds " Messe".
            if (Value.Length >= 16)
            {
                UInt16[] words = new UInt16[4];

                for (int i = 0; i < 4; i++)
                {
                    words[i] = Convert.ToUInt16(Value.Substring(i * 4, 4));

                }

                Value = String.Format("{0:d2}.{1:d2}.{2:d2}", words[0], words[1], words[2]);
                Value += String.Format("{0}", (words[3] == 0) ? "" : (words[3] == 1) ? " Beta" : " Messe");

            }
            else
            {
                // Shorter text is taken as a number of the form major*100+minor, so 305 shows as
                // "3.05".
                Value = String.Format("{0:d1}.{1:d2}", a_data[0].intValue / 100, a_data[0].intValue % 100);
                return Value;
            }
            return Value;

        }
        catch (Exception exc) { }
        return Value;
    }

    public static String ConvertSerienNummerToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        String Value = "";



        return Value;
    }

    /// <summary>
    /// Shows a serial number stored as two 4-digit hex words, low word first. Text shorter than 8
    /// characters is shown as it is, and text that fails to parse is returned unchanged.
    /// </summary>
    public static string ConvertSerienNummerToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {

        string Value = "";
        String Input = "";
        try
        {
            if (a_data[0].Value.Length < 8)
            {
                return a_data[0].Value;
            }
            Input = a_data[0].Value;

            UInt16[] words = new UInt16[2];

            for (int i = 0; i < 2; i++)
            {
                words[i] = UInt16.Parse(Input.Substring(i * 4, 4), NumberStyles.HexNumber);

            }
            if (words[1] != 0xffff)
            {
                // The words form a 32-bit number reduced modulo 1048576 (2^20). For "12340001",
                // 0x1234 + 0x0001*65536 = 70196.
                Value = ((UInt32)(words[0] + (words[1] << 16)) % 1048576).ToString();
            }
            else
            {
                // A high word of 0xFFFF means only the low word is shown, so "1234FFFF" gives
                // 4660.
                Value = words[0].ToString();
            }
            return Value;

        }
        catch (Exception exc) { }
        return Input;
    }

    /// <summary>
    /// Builds the folder for the first item's value. A folder named "_" plus the value under
    /// "Images3.xx" in the module directory is preferred when it exists; otherwise the value is
    /// combined directly with the module directory.
    /// </summary>
    public static String GetNewPath(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        string rootDir = a_applicationInfo.getDatabase().getAdditionalValue("ModuleDirectory").ToString();
        String dirPath = System.IO.Path.Combine(rootDir, "Images3.xx", "_" + a_data[0].Value);


        return (System.IO.Path.Exists(dirPath)) ? dirPath : System.IO.Path.Combine(rootDir, a_data[0].Value);
    }



    /// <summary>
    /// Shows a plant by name. The block number in a_data[1] is looked up in the user table named by
    /// the current version's "Edit6" entry, limited to the block number's range. If nothing
    /// matches, Value keeps its default.
    /// </summary>
    public static TConvertInResult ConvertAnlageToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {

        TConvertInResult strRtn = default(TConvertInResult);
        strRtn.iconIndex = -1;
        IBaseParameter BlockNr = (a_data[1] as IBaseParameter);
        IBaseParameter FreeNr = (a_data[2] as IBaseParameter);
        IBaseParameter Uk0Max = (a_data[3] as IBaseParameter);

        short ParamValue = 0;


        // Masking with 0 makes the shifted term zero, so ParamValue is just the block number
        // truncated to 16 bits.
        ParamValue = (short)(BlockNr.intValue |
                          ((Uk0Max.intValue & 0) << 12));

        int version_index_current = a_applicationInfo.getDatabase().versionTable.currentVersionIndex;
        // The user table holding the plant names depends on the current version, through the
        // "Edit6" column of the internal version table.
        String strCurrenAnlageUserSetImage = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.getCurrentUserValue(version_index_current, "Edit6");


        CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
        CBaseUserTable userSet;

        dBase.userTables.TryGetValue(strCurrenAnlageUserSetImage, out userSet);

        string strRange = BlockNr?.rangeString;

        string[] names = userSet.getCurrentNameColumn(0, "Value", "Name",
                                                     strRange);
        for (int i = 0; i < names.Length; i++)
        {
            if (!String.IsNullOrEmpty(names[i]))
            {
                String strName = names[i];
                double iVal2 = userSet.getValueForIndex(0, "Value", i);
                if (ParamValue == iVal2)
                {

                    strRtn.Value = strName;
                    break;
                }
            }
        }

        return strRtn;
    }

    /// <summary>
    /// Inverse of ConvertAnlageToProcessed. It finds the plant row whose name equals the text,
    /// returns the low 12 bits of that row's value, and stores the top 4 bits in a_data[3].
    /// Unmatched text is returned unchanged.
    /// </summary>
    public static String ConvertAnlageToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        String Value = "";

        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();
        Value = dataManager.ExtractString();


        // Both range values are extracted so the iterator advances, and the maximum is reset to 0
        // before any match can set it.
        int MinRangeValue = dataManager.ExtractInt();
        int MaxRangeValue = dataManager.ExtractInt();
        MaxRangeValue = 0;

        int version_index_current = a_applicationInfo.getDatabase().versionTable.currentVersionIndex;
        String strCurrenAnlageUserSetImage = ((CBaseDatabase)a_applicationInfo.getDatabase()).versionTableInternal.getCurrentUserValue(version_index_current, "Edit6");


        CBaseDatabase dBase = (CBaseDatabase)a_applicationInfo.getDatabase();
        CBaseUserTable userSet;


        dBase.userTables.TryGetValue(strCurrenAnlageUserSetImage, out userSet);

        string[] names = userSet.getCurrentNameColumn(0, "Value", "Name",
                                                     (a_data[1] as IBaseParameter)?.rangeString);

        for (int i = 0; i < names.Length; i++)
        {
            if (!String.IsNullOrEmpty(names[i]))
            {
                String strName = names[i];
                short iVal2 = (short)userSet.getValueForIndex(0, "Value", i);
                if (strName == Value)
                {
                    Int16 BlockNr = 0;
                    Int16 mldValue = 0;

                    // Example: a row value of 0x2005 gives 2 for a_data[3] and "5" as the returned
                    // raw value.
                    MaxRangeValue = ((iVal2 & 0xF000) >> 12);
                    mldValue = (Int16)(iVal2 & 0x0FFF);


                    a_data[3].intValue = MaxRangeValue;

                    return mldValue.ToString();
                }
            }
        }

        return Value;
    }

    /// <summary>
    /// Edits a plant through the combo dialog of parameter 9. The current 12-bit value is loaded
    /// into parameter 9, the dialog is opened on it, and the result is split back into the value
    /// and the upper nibble, which are written to the first and third items. It also updates the
    /// partner range parameter.
    /// </summary>
    public static CSimpleEditActionResult EditAnlage(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        String strVal = dataManager.ExtractString();
        Int16 freeValue = (Int16)dataManager.ExtractInt();
        Int16 MaxRangeValue = (Int16)dataManager.ExtractInt();



        Int16 mldValue = (Int16)Convert.ToUInt16(strVal);
        Int16 ParamValue = 0;
        // The upper-nibble term is masked with 0, so parameter 9 starts the dialog with the plain
        // 12-bit value.
        ParamValue = (Int16)(mldValue |
                          ((MaxRangeValue & 0) << 12));


        IBaseParameter Uk0Max = a_applicationInfo.getDatabase().currentParameterTable.parameters[9];

        int mldStorage = Uk0Max.intValue;

        // Parameter 9 is overwritten before the dialog opens and still holds the dialog's result
        // afterwards.
        Uk0Max.intValue = (int)(ParamValue);





        // The program's combo dialog, which the main window hands to the combo parameters.
        CSimpleEditActionResult comboEdit = CTV4ComboParameter.editDelegate((CComboParameter)Uk0Max, null, a_delayedOperation);

        if (comboEdit.success)
        {
            // Example: a result of 0x1003 splits into MaxRangeValue 1 and mldValue 3.
            ParamValue = (Int16)Uk0Max.intValue;
            MaxRangeValue = (Int16)((ParamValue & 0xF000) >> 12);
            mldValue = (Int16)(ParamValue & 0x0FFF);


            dataManager.InitIterator();
            dataManager.AddString(mldValue, 2);

            dataManager.MoveIterator(1);
            dataManager.AddString(MaxRangeValue, 2);

            int pid = (a_data[0] as IBaseParameter).id;

            // Editing parameter 6 copies the value to parameter 5; any other parameter copies it
            // to 6. This keeps the pair that PostReadAnlage uses as its range limits in step.
            if (pid == 6)
            {
                a_applicationInfo.getDatabase().currentParameterTable.parameters[5].intValue = mldValue;
            }
            else
            {
                a_applicationInfo.getDatabase().currentParameterTable.parameters[6].intValue = mldValue;
            }

            return true;
        }
        else return false;

    }





    /// <summary>
    /// Formats a version number as "major.minor" with two decimals, always using a period. Values
    /// of 10000 or more are divided by 100 first, while 1000 to 9999 are not, so 305 gives "3.05"
    /// and 3050 gives "30.50".
    /// </summary>
    static internal string GetVersionString(int nVersion)
    {
        if ((nVersion / 10000) > 0)
        {
            /*10401 is 1.04	shifted version 104 */
            nVersion /= 100;
        }

        return string.Format(new System.Globalization.CultureInfo("en-US"), "{0:F2}", nVersion / 100.0);

    }

    /// <summary>
    /// Turns a comma-separated list of translated analog-input names back into a bit mask: the
    /// first name is 1, the second 2 and the third 4. The names are looked up in the Globals
    /// language database, so setLanguageFile must have opened it first.
    /// </summary>
    public static String ConvertAnalogInputToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {
        //in processed values
        String[] names = { "DLG_AE_1", "DLG_AE_2", "DLG_AE_3" };
        String Name0 = "";
        String Name1 = "";
        String Name2 = "";

        Globals.g_DBase.XMLGetTranslatedString(names[0], ref Name0);
        Globals.g_DBase.XMLGetTranslatedString(names[1], ref Name1);
        Globals.g_DBase.XMLGetTranslatedString(names[2], ref Name2);

        //string values in, eg "TP1", "TP2,TP3"
        //now set the value

        string stringValue = a_data[0].Value;

        byte value = 0;
        // Pieces are compared exactly as split, without trimming, so each one must equal a
        // translated name character for character. For example, the pieces Name0 and Name2 give 1
        // + 4 = "5".
        string[] vectorStrings = stringValue.Split(',');

        if (vectorStrings.Contains(Name0)) ++value;

        if (vectorStrings.Contains(Name1)) value += 2;

        if (vectorStrings.Contains(Name2)) value += 4;

        return value.ToString();

    }

    /// <summary>
    /// Turns the first item's bit mask into translated input names joined by ", ". It uses the same
    /// Globals database and bit weights as ConvertAnalogInputToRaw. A failure shows the exception
    /// in a message box and returns an empty string.
    /// </summary>
    public static String ConvertAnalogInputToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
    {

        String Value = "";

        try
        {
            byte input = (byte)a_data[0].intValue;

            // coding 1=TP1, 2=TP2, 3=TP1, TP2, 4=TP3, 5=TP1,TP3, 6=TP2, TP3, 7=TP1, TP2, TP3

            String[] names = { "DLG_AE_1", "DLG_AE_2", "DLG_AE_3" };
            String Name0 = "";
            String Name1 = "";
            String Name2 = "";

            Globals.g_DBase.XMLGetTranslatedString(names[0], ref Name0);
            Globals.g_DBase.XMLGetTranslatedString(names[1], ref Name1);
            Globals.g_DBase.XMLGetTranslatedString(names[2], ref Name2);


            string strTemp = Value;
            Value = string.Empty;

            // A separator is needed only when more than one name can appear. Example: 5 gives
            // Name0, then ", " and Name2; 4 gives Name2 alone.
            bool bSeparator = (input > 1) ? true : false;

            if ((input & 0x01) != 0) Value += Name0;
            if ((input & 0x02) != 0) Value += ((bSeparator && Value != "") ? ", " : "") + Name1;
            if ((input & 0x04) != 0) Value += ((bSeparator && Value != "") ? ", " : "") + Name2;


            return Value;

        }
        catch (Exception exc)
        {
            System.Windows.MessageBox.Show($"{exc.Message} : {exc.StackTrace}\r\n" + $" UserData: {a_data[0].Value}");
            return "";
        }
    }





    /// <summary>
    /// Checks and prepares a conversion between firmware versions. Items are read as the hardware
    /// version, then the target version, with any further items being parameters to carry over. It
    /// returns false, after a message, if the selected plant does not exist in the target version.
    /// </summary>
    public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
    {
        string strRtn;
        int i = a_data.Count;
        CDataManager dataManager = new CDataManager(a_data);

        dataManager.InitIterator();

        int iHwVersion = dataManager.ExtractInt();
        int iNewVersion = dataManager.ExtractInt();






        int iPlant = a_applicationInfo.getDatabase().currentParameterTable.parameters[4].intValue;
        // Parameter 4 selects the plant source: 0 means parameter 6, any other value means
        // parameter 5.
        IBaseParameter PlantParameter = (iPlant == 0) ? a_applicationInfo.getDatabase().currentParameterTable.parameters[6] : a_applicationInfo.getDatabase().currentParameterTable.parameters[5];

        // The direction is +1 when the target is higher and -1 otherwise, including equal
        // versions.
        int comparison = (iNewVersion - iHwVersion > 0) ? 1 : -1;
        if (!Utility.CheckPlantCompatibility(a_applicationInfo, PlantParameter, comparison))
        {
            // Example: a target of 305 appears as "3.05" in the message.
            string strVersion = string.Format("{0:d1}.{1:d2}", (iNewVersion / 100), (iNewVersion % 100));
            CMessageBox.Show($"Conversion to v{strVersion} and older is not possible\r\n" + $" Plant: {PlantParameter.getProcessed()} does not exist in that version");



            return (false);
        }

        CVersionLinkLinkResolver versionLinkLinkResolver = new CVersionLinkLinkResolver("_VER", a_applicationInfo.getDatabase());
        // Parameter 130 takes the resolved version as it is, without the scaling by 100 that
        // GlobalPreWrite applies.
        int iVer = versionLinkLinkResolver.getCurrentIntValue(130);

        a_applicationInfo.getDatabase().currentParameterTable.parameters[130].intValue = iVer;


        strRtn = String.Format("ConvertVersion: from a lower Version to higher Version param count={0}", i);


        // Items from index 2 onwards map each parameter id to its communication item text. A
        // duplicate id makes Dictionary.Add throw, and every item must be a CBaseParameter.
        if (i > 2) // special case, we added a new backup version
        {

            if (a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex != -1)
            {
                Dictionary<int, String> paramMap = new Dictionary<int, string>();
                for (int k = 2; k < i; k++)
                {

                    paramMap.Add((a_data[k] as CBaseParameter).id, (a_data[k] as IBaseParameter).communicationItem as String);

                }

                // The map is stored under "convertParameters" in the current AppDomain, where
                // later code in the same process can fetch it by that key.
                AppDomain.CurrentDomain.SetData("convertParameters", paramMap);

            }

        }
        if (a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex != -1)
        {
            // With an active protocol, re-runs the plant parameter's post-read handling so that it
            // reflects the converted version.
            a_applicationInfo.getDatabase().currentParameterTable.parameters[9].postRead(a_delayedOperation);

        }


        return true;

    }
}
}

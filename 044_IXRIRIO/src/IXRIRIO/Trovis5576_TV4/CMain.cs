/*
 * Static callbacks that convert, edit and write device parameters passed in as lists of tree
 * items. Time programs move between three forms: a display string of '|' and 'O' slots or "hh:mm -
 * hh:mm" ranges, a hex string of packed bytes, and a bit-mirrored hex string used by the bit
 * editor dialog. Edit callbacks read their inputs through a CDataManager iterator in a fixed item
 * order, show a WPF dialog and write the chosen value back into the first item. Write callbacks
 * send parameter groups through the communication adapter and poll every 100 ms until the group
 * state reaches 100. GlobalPreWrite checks registry connection settings against the parameters
 * before a full write. The event handlers keep two shared static flags current.
 */
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;

using IXRIRIO.GalvaVio;  // 'SdcBaseKT'.dll
using IXRIRIO.Trovis55xxGUIs;
using IXRIRIO.Trovis55xx;
using System.Windows;
using IXRIRIO.TrovisView4SettingsManager;

using Microsoft.Win32; //For registry
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis5576_TV4
{
   public class CMain
   {
      /// <summary>
      /// Set true by OnWriteParams, and by OnWriteParam when the sender's runtime type name is the
      /// write command. Cleared by OnReadParams and by OnWriteParam for any other sender.
      /// </summary>
      public static bool m_writeDeviceCommand = false;
      /// <summary>
      /// True after a read event that carries more than 100 parameters. Cleared by any smaller read
      /// and by OnWriteParams.
      /// </summary>
      public static bool m_readWholeDeviceCommand = false;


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
      /// Holds the language resources for the GUI strings used in GlobalPreWrite. The static
      /// constructor runs once, before the first use of either property, and applies the configured
      /// default language to this manager and to the shared common-language manager.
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
            // Without a configured default language, neither manager gets setLanguage here, so
            // both keep the language they start with.
            if (strLanguage == null) return;
            m_resourceManager.setLanguage(strLanguage);
            CWPFCommonLanguages.rm.setLanguage(strLanguage);
         }
      }


      // Function which converts a bit array to a raw string
      public static string ConvertBitArrayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         // Converts the edited display text back to the stored hex form. The letter in the format
         // item a_data[2] picks the path: x passes the text through, b packs a slot string into
         // bytes, and r parses time ranges into 96 slots and packs them. The letters are tested in
         // that order, so a string holding both x and b takes the x path. With none of the letters
         // present the result is an empty string.
         string strText = a_data[0].Value;
         string strWU = a_data[2].ToString();
         string strHexByte;
         int nRings = 12;
         double fSpan = 15;
         int nDecimals = 60;
         // The input is kept in strBits so that strText can be reused as the output accumulator.
         string strBits = strText;
         strText = string.Empty;

         //wochentag ("Mo-So") und stationsart (3-Byte-Digi oder 6-Byte-Analog)
         if ((strWU.Contains('x') || strWU.Contains('X')))
         {
            strText = strBits;

         }

         // Stationsart ist Digistation
         else if ((strWU.Contains('b') || strWU.Contains('B')))
         {
            byte val8;
            string strByte = string.Empty;
            // Each 8 characters form one byte, with character i setting bit i (least significant
            // first). Only '|' sets a bit. Example: "|O|OOOOO" sets bits 0 and 2, giving 0x05, so
            // "05" is appended. The length must be a multiple of 8, or the string indexer throws
            // at the last partial group.
            for (int n3 = 0; n3 < strBits.Length; n3 += 8)
            {
               val8 = 0;
               for (int i = 0; i < 8; i++)
               {
                  int powVal = (1 << i);
                  if (strBits[(n3 + i)] == '|')
                     val8 |= Convert.ToByte(powVal);
               }
               strHexByte = string.Format("{0:X2}", val8);
               strText += strHexByte;
            }
         }

         //  Analoge Station.
         else if ((strWU.Contains('r') || strWU.Contains('R')))
         {
            int n1, n2, n3, n4;
            byte val8;
            string spotStr = string.Empty;
            // 12 rings of 8 slots give 96 slots, all cleared first. With 15 units per slot and 60
            // per hour, 96 slots cover 24 hours.
            for (int iii = 0; iii < nRings; iii++)      // alle definierten Ringe auf O setzen
            {
               spotStr += "OOOOOOOO";
            }
            // Ranges are separated by "; ". The last range has no separator, so it takes the rest
            // of the string and ends the loop.
            while (strBits != string.Empty)
            {
               int nDivFind = strBits.IndexOf("; ");
               if (nDivFind >= 0)
               {
                  strHexByte = strBits.Substring(0, nDivFind);
                  strBits = strBits.Substring(nDivFind + 2);
               }
               else
               {
                  strHexByte = strBits;
                  strBits = string.Empty;
               }

               n2 = n4 = 0;
               nDivFind = strHexByte.IndexOf(" - ");
               // nDecimals is 60 here, so the "hh:mm" branch always runs. For "06:30 - 08:00",
               // nIdx is 2 and nDivFind is 5. Substring(3, 3) yields "30 ", which Convert.ToInt32
               // accepts because trailing white space is allowed, so n4 = 30 and n1 = 6.
               if (nDecimals > 1)
               {
                  int nIdx = strHexByte.IndexOf(':');
                  n4 = System.Convert.ToInt32(strHexByte.Substring(nIdx + 1, nDivFind - nIdx));
                  n1 = System.Convert.ToInt32(strHexByte.Substring(0, nIdx));
               }
               else
                  n1 = System.Convert.ToInt32(strHexByte.Substring(0, nDivFind));

               // Skipping past " - " leaves only the end time, for example "08:00".
               strHexByte = strHexByte.Substring(nDivFind + 3);

               if (nDecimals > 1)
               {
                  int nIdx = strHexByte.IndexOf(':');
                  // For "08:00" this gives n2 = 0 minutes and n3 = 8 hours.
                  n2 = Convert.ToInt32(strHexByte.Substring(nIdx + 1));
                  n3 = Convert.ToInt32(strHexByte.Substring(0, nIdx));
               }
               else
                  n3 = Convert.ToInt32(strHexByte.Substring(0, nDivFind));

               // Slot index = hours * 60 / 15 + minutes / 15, truncated to int. For the example, 6
               // * 4 + 2 = 26 and 8 * 4 + 0 = 32, so slots 26 to 31 are set and the end slot is
               // exclusive. Minutes that are not multiples of 15 round down. An end of "24:00"
               // gives 96, the last valid bound; anything beyond makes Remove throw.
               n1 = (int)(n1 / fSpan * nDecimals + n4 / fSpan);
               n2 = (int)(n3 / fSpan * nDecimals + n2 / fSpan);
               for (int i = n1; i < n2; i++)
               {
                  spotStr = spotStr.Remove(i, 1).Insert(i, "|");

               }
            }
            // The 96 slots are packed like the b path into 12 bytes, giving 24 hex digits, with
            // slot 0 as bit 0 of the first byte.
            for (int nPos = 0; nPos < spotStr.Length; nPos += 8)
            {
               val8 = 0;
               for (int i = 0; i < 8; i++)
               {
                  int powVal = (1 << i);
                  if (spotStr[nPos + i] == '|')
                     val8 |= System.Convert.ToByte(powVal);
               }
               strHexByte = string.Format("{0:X2}", val8);
               strText += strHexByte;
            }
         }
         return strText;
      }

      /// <summary>
      /// Reads two integers from the leading items and picks a descriptive text by comparing them.
      /// Equal values take the "higher to lower" branch. The bool true converts to the action
      /// result.
      /// </summary>
      public static CSimpleActionResult ConvertVersion(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {

         string strText;
         int nCount = a_data.Count;

         // Field 1=Convert-Function-readHex2Text
         // Field 2=Convert-Function-writeText2Hex, only used for read raw 
         // Field 3=unit
         // Field 4..raw decimal1
         // Field 5 phys decimal1
         // Filed 6..raw decimal2
         // Filed 7..phys decimal2
         CDataManager CDP = new CDataManager(a_data);
         // The iterator is reset first, so the two extractions read the first and second data
         // items in order.
         CDP.InitIterator();
         int nVer1 = CDP.ExtractInt();

         int nVer2 = CDP.ExtractInt();

         if (nVer1 < nVer2)
         {
            strText = string.Format("from a lower Version to higher Version param count={0}", nCount);
         }
         else
         {
            strText = string.Format("from a higher Version to lower Version param count={0}", nCount);
         }
         return true;
      }

      /// <summary>
      /// The reverse of ConvertBitArrayToRaw: turns stored hex into display text. The icon comes
      /// from a_data[1] and the format letter from a_data[2].Value. For x the text stays empty. For
      /// b each hex pair becomes eight '|'/'O' characters. For r the set bits become "hh:mm -
      /// hh:mm" ranges joined by "; ". Any exception, such as an odd-length or non-hex input,
      /// yields an empty Value while keeping the icon already set.
      /// </summary>
      public static TConvertInResult ConvertBitArrayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         TConvertInResult result = new TConvertInResult();
         result.iconIndex = a_data[1].iconIndex;

         string strText = "";
         try
         {
            strText = a_data[0].Value;
            string strWU = a_data[2].Value;
            string strDecimal;
            double fSpan = 15;
            int nDecimals = 60;
            string strBits = strText;
            strText = string.Empty;

            //wochentag ("Mo-So") und stationsart (3-Byte-Digi oder 6-Byte-Analog) entweder als Klartext oder BITVAL Darstellung
            if ((strWU.Contains('x') || strWU.Contains('X')))
            {
            }

            // Stationsart ist Digistation
            else if ((strWU.Contains('b') || strWU.Contains('B')))
            {
               // Bits are emitted least significant first, matching the packing in
               // ConvertBitArrayToRaw. Example: "05" becomes "|O|OOOOO".
               for (int m_i = 0; m_i < strBits.Length; m_i += 2)
               {
                  byte m_val;
                  string strSubb = strBits.Substring(m_i, 2);
                  m_val = Convert.ToByte(strSubb, 16);
                  for (int i = 0; i < 8; i++)
                  {
                     int powVal = (1 << i);
                     if ((m_val & powVal) > 0)
                        strText += "|";
                     else
                        strText += "O";
                  }
               }
            }

            //  Analoge Station.
            else if ((strWU.Contains('r') || strWU.Contains('R')))
            {
               // bOld remembers whether the previous slot was set, so a range opens on a rising
               // edge and closes on a falling edge.
               bool bOld = false;
               int n;
               int m_i;
               for (m_i = 0; m_i < strBits.Length; m_i += 2)
               {
                  byte m_val;
                  string strSubb = strBits.Substring(m_i, 2);
                  m_val = System.Convert.ToByte(strSubb, 16);
                  for (int i = 0; i < 8; i++)
                  {
                     // m_i * 8 / 2 equals the byte index times 8, so the slot number is k = byte *
                     // 8 + i and the time is k * 15 / 60 hours and k * 15 % 60 minutes, in integer
                     // arithmetic. Example: byte 3 (m_i = 6), bit 2 gives k = 26, which is 390
                     // units, shown as "06:30".
                     n = ((m_i * 8 / 2) + i) * (int)fSpan / nDecimals;

                     if (nDecimals > 1)
                        strDecimal = string.Format("{0:d2}:{1:d2}", n, ((m_i * 8 / 2) + i) * (int)fSpan % nDecimals);
                     else
                        strDecimal = string.Format("{0:d2}", n);

                     int powVal = (1 << i);
                     // auto save Spots
                     if (((m_val & powVal) > 0) && !bOld)
                     {
                        // The "; " separator goes only before the second and later ranges, so the
                        // text never starts with a separator.
                        if (strText != string.Empty)
                           strText += "; ";

                        strText += strDecimal;
                     }
                     else if (((m_val & powVal) == 0) && bOld)
                        strText = strText + " - " + strDecimal;

                     bOld = (m_val & powVal) > 0;
                  }
               }
               // A range still open after the last bit is closed at slot m_i * 4, one past the
               // final slot. For 24 hex digits m_i ends at 24, so k = 96 and the end shows as
               // "24:00".
               if (bOld)
               {
                  int nIdx = m_i * 8 / 2 * (int)fSpan / nDecimals;
                  if (nDecimals > 1)
                     strDecimal = string.Format("{0:d2}:{1:d2}", nIdx, m_i * 8 / 2 * (int)fSpan % nDecimals);
                  else
                     strDecimal = string.Format("{0:d2}", nIdx);
                  strText = strText + " - " + strDecimal;
               }
            }
         }
         catch (Exception e)
         {
            result.Value = "";
            return result;
         }

         result.Value = strText;
         return result;
      }

      /// <summary>
      /// Mirrors the bit order inside every byte of a hex string: bit i moves to bit 7 - i. Both
      /// flag values apply the same mirror, so running it twice restores the input. Example: "05"
      /// (00000101) becomes "A0" (10100000). strDest is cleared first and built from uppercase
      /// two-digit hex. Bad hex or an odd length throws from Convert.ToByte or Substring, and the
      /// exception is passed on.
      /// </summary>
      public static void SwapBits(bool bNormalTo5579, ref string strDest, ref string strSrc)
      {
         string strTemp = string.Empty;
         strDest = string.Empty;
         try
         {
            for (int m_i = 0; m_i < strSrc.Length; m_i += 2)
            {
               byte m_val;
               byte buf = 0;

               m_val = Convert.ToByte(strSrc.Substring(m_i, 2), 16);
               for (int i = 0; i < 8; i++)
               {
                  int nNormal = (bNormalTo5579) ? (1 << i) : (128 >> i);      // 00000001 or 00000010
                  int n5579 = (bNormalTo5579) ? (128 >> i) : (1 << i);      // 00000010
                  if ((m_val & nNormal) > 0)
                     buf |= (byte)n5579;
               }

               strTemp = string.Format("{0:X2}", buf);
               strDest = strDest + strTemp;
            }
         }
         catch (Exception e)
         {
            throw e;
         }
      }


      /// <summary>
      /// Opens the error-code dialog on the first item, parsed as a 16-bit unsigned number. Text
      /// that is not numeric or above 65535 throws from Convert.ToUInt16. On OK the value is
      /// written back as decimal text. The result is true whether or not the dialog was confirmed.
      /// </summary>
      public static CSimpleEditActionResult EditErrorCode(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         CDataManager CDP = new CDataManager(a_data);
         CErrCodeDlg dlg = new CErrCodeDlg();

         CDP.InitIterator();
         string buf = CDP.ExtractString();
         dlg.m_ushortErrCode = Convert.ToUInt16(buf);

         if (dlg.ShowDialog() == true)
         {
            string text = string.Format("{0}", dlg.m_ushortErrCode);
            CDP.InitIterator();
            CDP.AddString(text, 2, 0);

         }
         return true;
      }


      /// <summary>
      /// Item order read here: display text, an integer, format text, then the first of seven
      /// consecutive device ids. The flag that gates the device write ends up holding
      /// cControl.isOnlineMode; the extracted integer only advances the iterator. When the flag is
      /// set, the same text is written to seven ids, then one status id is read and written back.
      /// After that, the text is always stored in the seven items and the first item is reset.
      /// </summary>
      public static CSimpleActionResult PostEditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // hole Wert aus Datensatz
         CDataManager CDP = new CDataManager(a_data);
         CDP.InitIterator();
         string strText = CDP.ExtractString();
         bool bOffline = 0 != CDP.ExtractInt();
         IApplicationRemoteControl cControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
         bOffline = cControl.isOnlineMode;


         string strWU = CDP.ExtractString();

         if (bOffline)
         {
            IEasyCommunicationAdapter clEasyComAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            IClientDeviceCommunication deviceCom = clEasyComAdapter.getClientDeviceCommunication();
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();

            //Wochentag (Mo-So) schreiben, Teilstation: z.B. papier .100.Vol0,.110.Vol1 .. 

            string strTempID = CDP.ExtractString();
            // Int16.Parse means the start id must fit a 16-bit signed value; otherwise it throws
            // before anything is sent.
            int nID = Int16.Parse(strTempID);
            bool cont = true;
            // The ids run nID to nID + 6. Example: start "100" gives ids 100 to 106, each carrying
            // the same text.
            for (int i = 0; (cont && (i < 7)); i++) // not the STATUS
            {
               strTempID = string.Format("{0}", nID + i);

               CReadWriteParameter c1 = new CReadWriteParameter()
               {
                  id = strTempID,
                  data = strText
               };

               parameters.Add(c1);

            }

            try
            {
               deviceCom.writeGroupAsync("PostEditBitArray", parameters);

               byte state = 0;
               RWParameterErrorEnum error = RWParameterErrorEnum.OK;
               // Blocks the calling thread, polling every 100 ms until the group reports state
               // 100. The group is cleared afterwards so its name can be used again.
               while (state < 100)
               {
                  deviceCom.getAsyncGroupState("PostEditBitArray", out error, out state);
                  Thread.Sleep(100);
               }
               deviceCom.clearGroup("PostEditBitArray");
            }
            catch (Exception e)
            {

            }



            // nun die STATUS (98)-Adresse des Optimisers ermitteln
            // hole TreeItems des übergebenen Wertes

            string statusstrTempID = (string.Format("{0}", 162));
            // strTempID still holds the last id from the loop, nID + 6, so the read and the
            // write-back below both target that id.
            parameters.Clear();
            CReadWriteParameter c2 = new CReadWriteParameter()
            {
               id = strTempID,
               data = "0"
            };

            parameters.Add(c2);
            deviceCom.readGroupAsync("readStatusGroup", parameters);

            byte statusGroupState = 0;
            RWParameterErrorEnum statusGroupError = RWParameterErrorEnum.OK;
            while (statusGroupState < 100)
            {
               deviceCom.getAsyncGroupState("readStatusGroup", out statusGroupError, out statusGroupState);
               Thread.Sleep(100);
            }
            deviceCom.clearGroup("readStatusGroup");


            // Physikalischen Wert an Gerät senden
            deviceCom.writeGroupAsync("writeStatusGroup", parameters);

            statusGroupState = 0;
            statusGroupError = RWParameterErrorEnum.OK;
            while (statusGroupState < 100)
            {
               deviceCom.getAsyncGroupState("writeStatusGroup", out statusGroupError, out statusGroupState);
               Thread.Sleep(100);
            }
            deviceCom.clearGroup("writeStatusGroup");

            // kommunikationsparameter löschen
            ((IDisposable)clEasyComAdapter).Dispose();
         }
         // write all 7 concerned params
         CDP.InitIterator();
         CDP.MoveIterator(1);
         CDP.MoveIterator(3);
         for (int i = 0; i < 7; i++)
         {
            CDP.AddString(strText, 2, 0);
         }

         CDP.InitIterator();  // set ScriptValue of our baseParameter because at the beginning we emitted item.value
         // 24 zero hex digits are 12 cleared bytes, the same 96-slot size that
         // ConvertBitArrayToRaw produces for r-type values.
         CDP.AddString("000000000000000000000000", 2, 0);  // 6-Byte

         return true;
      }

      /// <summary>
      /// Same sequence as PostEditBitArray, but for a single id: the text is written to the id
      /// taken from the fourth item, then that id is read and written back through differently
      /// named groups. Nothing is stored back into the items. The result is always true.
      /// </summary>
      public static CSimpleActionResult PostEditDay(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // hole Wert aus Datensatz
         CDataManager CDP = new CDataManager(a_data);
         CDP.InitIterator();
         string strText = CDP.ExtractString();
         bool bOffline = 0 != CDP.ExtractInt();
         IApplicationRemoteControl cControl = (IApplicationRemoteControl)a_applicationInfo.getAdditionalValue("ApplicationRemoteControl");
         bOffline = cControl.isOnlineMode;

         string strWU = CDP.ExtractString();

         if (bOffline)
         {
            IEasyCommunicationAdapter clEasyComAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            IClientDeviceCommunication deviceCom = clEasyComAdapter.getClientDeviceCommunication();
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();

            //Wochentag (Mo-So) schreiben, Teilstation: z.B. papier .100.Vol0,.110.Vol1 .. 

            string strTempID = CDP.ExtractString();
            // int.Parse throws on a non-numeric id before any device access.
            int nID = int.Parse(strTempID);
            CReadWriteParameter c1 = new CReadWriteParameter()
            {
               id = strTempID,
               data = strText
            };

            parameters.Add(c1);

            try
            {
               // Exceptions from the write and its polling are caught, so the read and write-back
               // below still run.
               deviceCom.writeGroupAsync("PostEditDay", parameters);

               byte state = 0;
               RWParameterErrorEnum error = RWParameterErrorEnum.OK;
               while (state < 100)
               {
                  deviceCom.getAsyncGroupState("PostEditDay", out error, out state);
                  Thread.Sleep(100);
               }
               deviceCom.clearGroup("PostEditDay");
            }
            catch (Exception e)
            {

            }



            // nun die STATUS (98)-Adresse des Optimisers ermitteln
            // hole TreeItems des übergebenen Wertes

            string statusstrTempID = (string.Format("{0}", 162));
            parameters.Clear();
            // The status read uses the same id as the day write, with "0" as its starting data.
            c1 = new CReadWriteParameter()
            {
               id = strTempID,
               data = "0"
            };

            parameters.Add(c1);
            deviceCom.readGroupAsync("readStatusGroupx", parameters);

            byte statusGroupState = 0;
            RWParameterErrorEnum statusGroupError = RWParameterErrorEnum.OK;
            while (statusGroupState < 100)
            {
               deviceCom.getAsyncGroupState("readStatusGroupx", out statusGroupError, out statusGroupState);
               Thread.Sleep(100);
            }
            deviceCom.clearGroup("readStatusGroupx");


            // Physikalischen Wert an Gerät senden
            deviceCom.writeGroupAsync("writeStatusGroupx", parameters);

            statusGroupState = 0;
            statusGroupError = RWParameterErrorEnum.OK;
            while (statusGroupState < 100)
            {
               deviceCom.getAsyncGroupState("writeStatusGroupx", out statusGroupError, out statusGroupState);
               Thread.Sleep(100);
            }
            deviceCom.clearGroup("writeStatusGroupx");

            // kommunikationsparameter löschen
            ((IDisposable)clEasyComAdapter).Dispose();
         }
         
         return true;
      }
      /// <summary>
      /// Item order: current value, name, upper limit. The dialog allows values from 1 to that
      /// limit. Cancel returns false; OK writes the chosen number back to the first item as decimal
      /// text. Non-numeric value or limit text throws from Convert.ToInt32.
      /// </summary>
      public static CSimpleEditActionResult EditStationAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // Fenster zum Setzen:
         CDataManager CDP = new CDataManager(a_data);
         CChangeParamDlg dlg = null;
         try
         {
            dlg = new CChangeParamDlg();
         }
         catch (Exception e)
         {
         }

         CDP.InitIterator();
         string buf = CDP.ExtractString();
         dlg.m_strName = CDP.ExtractString();
         dlg.m_strRange = CDP.ExtractString();

         dlg.m_nValue = Convert.ToInt32(buf);
         dlg.m_nStart = 1;
         dlg.m_nEnd = Convert.ToInt32(dlg.m_strRange);

         if (dlg.ShowDialog() != true) return false;

         string text = string.Format("{0}", dlg.m_nValue);
         CDP.InitIterator();
         CDP.AddString(text, 2, 0);

         return true;
      }
      /// <summary>
      /// Behaves exactly like EditStationAddress: same item order, range 1 to the limit from the
      /// third item, and the same write-back.
      /// </summary>
      public static CSimpleEditActionResult EditGeraetebusAddress(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // Fenster zum Setzen:
         CDataManager CDP = new CDataManager(a_data);
         CChangeParamDlg dlg = null;
         try
         {
            dlg = new CChangeParamDlg();
         }

         catch (Exception e)
         {
         }
         CDP.InitIterator();
         string buf = CDP.ExtractString();
         dlg.m_strName = CDP.ExtractString();
         dlg.m_strRange = CDP.ExtractString();

         dlg.m_nValue = Convert.ToInt32(buf);
         dlg.m_nStart = 1;
         dlg.m_nEnd = Convert.ToInt32(dlg.m_strRange);

         if (dlg.ShowDialog() != true) return false;

         string text = string.Format("{0}", dlg.m_nValue);
         CDP.InitIterator();
         CDP.AddString(text, 2, 0);
         return true;
      }

      /// <summary>
      /// Opens the bit editor on the first item's hex value, mirrored per byte into the dialog's
      /// bit order with SwapBits. The name and unit come from the next two items. The range of 0 to
      /// 15 and the factor of 1/60 go to the dialog.
      /// </summary>
      public static CSimpleEditActionResult EditBitArray(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // Fenster zum Setzen:
         CDataManager CDP = new CDataManager(a_data);
         CEditBitsDlg dlg = new CEditBitsDlg();

         CDP.InitIterator();
         string buf = CDP.ExtractString();
         SwapBits(true, ref dlg.m_strData, ref buf);
         dlg.m_strName = CDP.ExtractString();
         dlg.m_strUnit = CDP.ExtractString();
         dlg.m_min = 0.0;
         dlg.m_max = 15.0;
         dlg.m_factor = 1.0 / 60.0;
         dlg.a_applicationInfo = a_applicationInfo;

         // Cancel returns false and leaves the items untouched.
         if (dlg.ShowDialog() != true) return false;

         // When the dialog sets m_bMoreThanThree, nothing is written back, yet the result is still
         // true. Otherwise the dialog data is mirrored back to stored order; because the mirror is
         // its own inverse, an unchanged value round-trips exactly.
         if (!dlg.m_bMoreThanThree)
         {

            SwapBits(false, ref buf, ref dlg.m_strData);
            CDP.InitIterator();
            CDP.AddString(buf, 2, 0);
         }
         return true;
      }

      /// <summary>
      /// The first extracted integer is replaced by the database's current version number. The next
      /// five items give min, max, nVers, the value to store, and the raw value to compare.
      /// Example: current version 12 with min 10 and max 20, and raw 3 equal to nVers 3, stores the
      /// value; a version of 21 or a raw of 4 leaves everything unchanged.
      /// </summary>
      public static CSimpleActionResult PostReadAndCheckParam(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         CDataManager CDP = new CDataManager(a_data);
         CDP.InitIterator();
         int nVer;
         int n5576RawMin, n5576RawMax, n5578Raw, n5576Raw, n5576RawVers, nVers;

         nVer = CDP.ExtractInt();

         nVer = a_applicationInfo.getDatabase().versionTable.currentVersionNr;

         n5576RawMin = CDP.ExtractInt();
         n5576RawMax = CDP.ExtractInt();
         nVers = CDP.ExtractInt();
         n5576RawVers = CDP.ExtractInt();
         n5576Raw = CDP.ExtractInt();
         if ((nVer >= n5576RawMin && nVer <= n5576RawMax) && n5576Raw == nVers)
         {
            CDP.InitIterator();
            CDP.MoveIterator(3); // Variable ist 3.ter Parameter !!
            // Writes into the third parameter position, using the flag arguments as they stand.
            CDP.AddString(n5576RawVers, 0, 16388);
         }
         return true;
      }

      /// <summary>
      /// Writes the current local clock to three device ids taken from the Values of a_data[1] to
      /// a_data[3]. The formats are "HHMM", "DDMM" and a four-digit year; for example, hour 9 and
      /// minute 5 give "0905". It waits for the group to finish and then disposes the adapter. The
      /// result is always true.
      /// </summary>
      public static CSimpleActionResult UhrzeitDatum(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         IEasyCommunicationAdapter clEasyComAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
         IClientDeviceCommunication deviceCom = clEasyComAdapter.getClientDeviceCommunication();
         List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();

         CReadWriteParameter t1 = new CReadWriteParameter() { id = a_data[1].Value, data = string.Format("{0:d2}{1:d2}", System.DateTime.Now.Hour, System.DateTime.Now.Minute) };
         CReadWriteParameter t2 = new CReadWriteParameter() { id = a_data[2].Value, data = string.Format("{0:d2}{1:d2}", System.DateTime.Now.Day, System.DateTime.Now.Month) };
         CReadWriteParameter t3 = new CReadWriteParameter() { id = a_data[3].Value, data = System.DateTime.Now.Year.ToString() };
         parameters.Add(t1);
         parameters.Add(t2);
         parameters.Add(t3);

         deviceCom.writeGroupAsync("UhrzeitDatum", parameters);

         byte state = 0;
         RWParameterErrorEnum error = RWParameterErrorEnum.OK;
         while (state < 100)
         {
            deviceCom.getAsyncGroupState("UhrzeitDatum", out error, out state);
            Thread.Sleep(100);
         }
         deviceCom.clearGroup("UhrzeitDatum");

         ((IDisposable)clEasyComAdapter).Dispose();
         return true;
      }

      /// <summary>
      /// Opens a text dialog on the first item's value. One item is skipped, then the name and
      /// range are read. The range text is then replaced by a fixed list of allowed characters, so
      /// the item's own range has no effect. On OK the entered text is stored in the first item;
      /// cancel returns false.
      /// </summary>
      public static CSimpleEditActionResult EditNummer(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         CDataManager CDP = new CDataManager(a_data);
         for (int i = 0; i < a_data.Count; i++)
         {
            ITreeItem t = a_data[i];
            if (t != null)
            {
               try
               {
                  int n = (int)t.parameterFlags;
               }
               catch (Exception ex)
               {
               }
            }
         }

         CChangeTextParamDlg dlg = new CChangeTextParamDlg();
         CDP.InitIterator();
         dlg.m_strValue = CDP.ExtractString();
         CDP.MoveIterator(1);

         dlg.m_strName = CDP.ExtractString();
         dlg.m_strRange = CDP.ExtractString();
         dlg.m_strRange = "P, -, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9";

         if (dlg.ShowDialog() != true) return false;

         CDP.InitIterator();
         CDP.AddString(dlg.m_strValue, 2, 0);

         return true;
      }

      /// <summary>
      /// Sets the global application name and language code. The default database is opened from
      /// its fixed "deu" file only if it is not already open. The language database is then closed
      /// and reopened from a file whose name is built from a_strLanguageCode, so repeated calls
      /// switch the language. a_strPath is used for both databases.
      /// </summary>
      public static void setLanguageFile(string a_strPath, string a_strLanguageCode)
      {
         Globals.g_strAppName = "IXRIRIO TROVIS-VIEW";
         Globals.g_strLangCode = a_strLanguageCode;

         if (!Globals.g_DefaultDBase.IsOpened())
         {
            Globals.g_DefaultDBase.m_strPath = string.Format("{0}", a_strPath);
            Globals.g_DefaultDBase.m_strLangauge = string.Format("{0}", a_strLanguageCode);
            Globals.g_DefaultDBase.m_strDataBase = string.Format("Trovis5576dll_{0}.xml", "deu");
            Globals.g_DefaultDBase.XMLOpenDB();
         }

         Globals.g_DBase.XMLCloseDB();                                     // close Database
         Globals.g_DBase.m_strPath = string.Format("{0}", a_strPath);
         Globals.g_DBase.m_strLangauge = string.Format("{0}", a_strLanguageCode);
         Globals.g_DBase.m_strDataBase = string.Format("Trovis5576dll_{0}.xml", a_strLanguageCode);
         if (Globals.g_DBase.XMLOpenDB())
         {
            string strText = "";
            Globals.g_DBase.XMLGetTranslatedString("DLG_SETKEYNUMBER_TITLE", ref strText);
         }
      }
      /// <summary>
      /// Fills a choice dialog from the BETRIEB user table: each row with a non-empty name maps
      /// that name to its integer value as text. The row valued 3 is skipped. The first item's
      /// value is pre-selected. On OK the chosen value is stored in the first item. The result is
      /// true even when the dialog is cancelled.
      /// </summary>
      public static CSimpleEditActionResult EditBetriebsart(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // Fenster zum Setzen:
         CDataManager CDP = new CDataManager(a_data);

         CDP.InitIterator();
         string buf = string.Format("{0}", CDP.GetCount());
         string strText = CDP.ExtractString();
         CBaseUserTable userTable;
         ((CBaseDatabase)a_applicationInfo.getDatabase()).userTables.TryGetValue("BETRIEB", out userTable);

         string[] userTableEntries = userTable.getCurrentNameColumn(0, "Value", "Name", "0..10");
         CLogParamDlg dlg = new CLogParamDlg();


         for (int i = 0; i < userTableEntries.Length; ++i)
         {
            if (!string.IsNullOrEmpty(userTableEntries[i]))
            {
               string item1 = userTableEntries[i];
               double item2 = userTable.getValueForIndex(0, "Value", i);
               if (item2 == 3)
                  continue;
               dlg.m_dataMap.Add(item1, ((int)item2).ToString());

            }
         }
         dlg.m_strChoice = a_data[0].Value;
         dlg.m_strText = a_data[0].name;


         dlg.ShowDialog();
         if (dlg.DialogResult == true)
         {
            strText = string.Format("{0}", dlg.m_strChoice);
            CDP.InitIterator();
            CDP.AddString(strText, 2, 0);
         }

         return true;
      }
      /// <summary>
      /// Turns a raw integer into its BETRIEB table name. The raw number text is set first, so a
      /// value with no matching row is shown as the number. Example: raw 2 with a row valued 2
      /// shows that row's name. The first matching row wins. Any exception yields an empty Value,
      /// with icon -1.
      /// </summary>
      public static TConvertInResult ConvertBetriebsartToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         TConvertInResult result = new TConvertInResult();
         result.iconIndex = -1;
         string strText = "";
         try
         {
            CDataManager CDP = new CDataManager(a_data);
            CDP.InitIterator();
            int text = CDP.ExtractInt();
            result.Value = text.ToString();



            CBaseDatabase a_db = (CBaseDatabase)a_applicationInfo.getDatabase();

            CBaseUserTable userTable;
            a_db.userTables.TryGetValue("BETRIEB", out userTable);

            string[] userTableEntries = userTable.getCurrentNameColumn(0, "Value", "Name", "0..10");



            for (int i = 0; i < userTableEntries.Length; ++i)
            {
               if (!string.IsNullOrEmpty(userTableEntries[i]))
               {
                  string item1 = userTableEntries[i];
                  double item2 = userTable.getValueForIndex(0, "Value", i);

                  if (text == item2)
                  {
                     result.Value = item1;
                     break;
                  }

               }
            }

            return result;
         } catch (Exception e)
         {
            result.Value = "";
            return result;
         }
      }

      /// <summary>
      /// The reverse lookup: a BETRIEB name becomes its integer value as text. Text that matches no
      /// name is returned unchanged, so numeric input passes straight through. There is no
      /// exception handling here, so a missing table or database error reaches the caller.
      /// </summary>
      public static string ConvertBetriebsartToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {
         string strText = "";
         // Field 1=Converter-Function-readHex2Text
         // Field 2=Converter-Function-writeText2Hex
         // Filed 3=Wert
         CDataManager CDP = new CDataManager(a_data);
         CDP.InitIterator();
         strText = CDP.ExtractString();

         CBaseDatabase a_db1 = (CBaseDatabase)a_applicationInfo.getDatabase();

         CBaseUserTable userTable;
         a_db1.userTables.TryGetValue("BETRIEB", out userTable);

         string[] userTableEntries = userTable.getCurrentNameColumn(0, "Value", "Name", "0..10");

         for (int i = 0; i < userTableEntries.Length; ++i)
         {
            if (!string.IsNullOrEmpty(userTableEntries[i]))
            {
               string item1 = userTableEntries[i];
               double item2 = userTable.getValueForIndex(0, "Value", i);

               if (item1 == strText)
               {
                  return ((int)item2).ToString();
               }

            }
         }
         return strText;
      }

      /// <summary>
      /// Item order: current value, name, minimum, maximum. All three numbers go to the dialog, so
      /// the allowed range comes from the data rather than a fixed start of 1. If creating the
      /// dialog fails, its message is shown in a message box. Cancel returns false; OK writes the
      /// value back to the first item.
      /// </summary>
      public static CSimpleActionResult View4EditValueDlg(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {

         CDataManager CDP = new CDataManager(a_data);
         CChangeParamDlg dlg = null;
         try
         {
            dlg = new CChangeParamDlg();
         }
         catch (Exception e)
         {

            MessageBox.Show("EditStationAddress " + "\r\n" + e.Message);
         }

         CDP.InitIterator();
         string buf1 = CDP.ExtractString();
         dlg.m_strName = CDP.ExtractString();
         string buf = CDP.ExtractString();
         string buf2 = CDP.ExtractString();

         dlg.m_nValue = Convert.ToInt32(buf1);
         dlg.m_nStart = Convert.ToInt32(buf);
         dlg.m_nEnd = Convert.ToInt32(buf2);

         if (dlg.ShowDialog() != true) return false;

         string text = string.Format("{0}", dlg.m_nValue);
         CDP.InitIterator();
         CDP.AddString(text, 2, 0);

         return true;
      }

      protected static string loadStringParam(string a_strName, string a_strKeyName, string a_strDefault)
      {
         // CreateSubKey opens the per-user key, or creates it if missing, so even a read leaves
         // the key in place. A missing value returns the default, and the key is closed in finally
         // on every path.
         RegistryKey slaveKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
         try
         {
            if (slaveKey.GetValue(a_strKeyName) == null) return a_strDefault;
            return (string)slaveKey.GetValue(a_strKeyName);
         }
         finally
         {
            slaveKey.Close();
         }
      }
      //----------------------------------------

      protected static int loadIntParam(string a_strName, string a_strKeyName, int a_nDefault)
      {
         RegistryKey slaveKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
         try
         {
            if (slaveKey.GetValue(a_strKeyName) == null) return a_nDefault;
            // The stored value must be a DWORD; any other registry type fails the int cast with
            // InvalidCastException.
            return (int)slaveKey.GetValue(a_strKeyName);
         }
         finally
         {
            slaveKey.Close();
         }
      }
      //----------------------------------------

      protected static bool loadBoolParam(string a_strName, string a_strKeyName, bool a_bDefault)
      {
         RegistryKey slaveKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXRIRIO AG\MibeTor_CS\" + a_strName);
         try
         {
            if (slaveKey.GetValue(a_strKeyName) == null) return a_bDefault;
            // Stored as a DWORD where any non-zero value means true.
            return ((int)slaveKey.GetValue(a_strKeyName)) != 0;
         }
         finally
         {
            slaveKey.Close();
         }
      }

      //----------------------------------------

      public static CSimpleActionResult GlobalPreWrite(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         // The protocol at this index of the current main table decides below whether the device
         // or the "Speichermodul" path is checked.
         int nCurrentProtocolIndex = a_applicationInfo.getDatabase().currentMainTable.sdcCurrentProtocolIndex;

         // A second resource manager supplies the message texts. It and the GUI manager are both
         // set to the application's current language before any text is fetched.
         CWPFLanguageResourceManager rm = new CWPFLanguageResourceManager("SdcBaseKTGUILanguages.xml");
         rm.setLanguage(a_applicationInfo.language);

         CGUIResourceManager.resourceManager.setLanguage(a_applicationInfo.language);

         // nStatus stays -1 unless the device returns a readable value. The baud checks treat -1
         // as unknown and skip the comparison against it.
         bool bNew = false;  // is NOT the reason of failure at beginning
         int nStatus = -1;
         string strStationLow = "";

         if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nCurrentProtocolIndex].protocolName != "Speichermodul")
         {
            IEasyCommunicationAdapter clEasyComAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            IClientDeviceCommunication deviceCom = clEasyComAdapter.getClientDeviceCommunication();


            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();
            // Two values are read together: id 200 and id "82", the latter giving nStatus.
            string strTempID = (string.Format("{0}", 200));


            parameters.Clear();
            CReadWriteParameter c1 = new CReadWriteParameter()
            {
               id = strTempID,
               data = "0"
            };

            CReadWriteParameter c2 = new CReadWriteParameter()
            {
               id = "82",
               data = "0"
            };

            parameters.Add(c1);
            parameters.Add(c2);
            deviceCom.readGroupAsync("readStatusGroup", parameters);

            byte status = 0;
            RWParameterErrorEnum error = RWParameterErrorEnum.OK;
            while (status < 100)
            {
               deviceCom.getAsyncGroupState("readStatusGroup", out error, out status);
               Thread.Sleep(100);
            }
            deviceCom.clearGroup("readStatusGroup");

            int nTemp;
            // TryParse leaves nTemp at 0 when c1.data is not numeric. A failed read therefore also
            // makes bNew true, adding the third message line.
            int.TryParse(c1.data, out nTemp); // actual Version   
            bNew = nTemp < 185;
            // nStatus is taken only when its own read succeeded; otherwise it stays -1.
            if (c2.errorEnum == RWParameterErrorEnum.OK)
               int.TryParse(c2.data, out nStatus);
         }
         else // Speichermodul
         {
            // The memory-module path reads one flag, "isLargeMempen". Only the exact text "False"
            // adds the small-memory note.
            IEasyCommunicationAdapter clEasyComAdapter = (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
            IClientDeviceCommunication deviceCom = clEasyComAdapter.getClientDeviceCommunication();

            string overloadID = "isLargeMempen";
            List<CReadWriteParameter> parameters = new List<CReadWriteParameter>();
            parameters.Clear();
            CReadWriteParameter c1 = new CReadWriteParameter()
            {
               id = overloadID,
               data = "0"
            };

            parameters.Add(c1);
            deviceCom.readGroupAsync("readSizeGroup", parameters);

            byte status = 0;
            RWParameterErrorEnum error = RWParameterErrorEnum.OK;
            while (status < 100)
            {
               deviceCom.getAsyncGroupState("readSizeGroup", out error, out status);
               Thread.Sleep(100);
            }
            deviceCom.clearGroup("readSizeGroup");


            if (c1.data == "False")    // Pen has small Memory
            {
               strStationLow = rm.getString("strSmallMemoryPen");
            }
         }


         IBaseParameter station;
         a_applicationInfo.getDatabase().currentParameterTable.parameters.TryGetValue(20, out station);   // Station ist to be written
         // The station number comes from parameter 20 of the current parameter table. bType2 is
         // true for 5578 or 5573, and then strLast stays empty and baud checks expect value 1.
         int nStation = station.intValue;

         bool bType2 = (nStation == 5578) || (nStation == 5573);

         // Resource texts hold literal backslash-r-backslash-n sequences, which are replaced with
         // real line breaks before display.
         string strMsg = rm.getString("strWriteGeraetebusDataNichtGeschrieben1") + "\r\n" +
                       rm.getString("strWriteGeraetebusDataNichtGeschrieben2") + "\r\n" + "\r\n" +
                       (bNew ? rm.getString("strWriteGeraetebusDataNichtGeschrieben3").Replace("\\r\\n", "\r\n") : "");


         // Maybe other tool should be used 
         if (a_applicationInfo.getDatabase().currentMainTable.sdcProtcolTables[nCurrentProtocolIndex].protocolName == "Speichermodul") // Small memory for 5571 interface
         {
            // For the memory module the message is only informational; the function returns true
            // without any parameter checks.
            string sCaption = rm.getString("strInformation");
            strMsg += strStationLow.Replace("\\r\\n", "\r\n");
            CMessageBox.Show(strMsg, sCaption);
            return true;

         }
         else
         {

            strMsg = "\r\n" + strMsg;


            ASCIIEncoding encoding = new ASCIIEncoding();

            string sStation = rm.getString("strStation");
            string sModem = rm.getString("strModemfunction");
            string sPhone = rm.getString("strPhone");
            // new Strings
            string strON = rm.getString("strON");
            string strBaud = rm.getString("strBaud");
            string strOFF = rm.getString("strOFF");
            // Physical Parameters do not correspond to Params written to Pen
            string strMismatch1 = rm.getString("strMismatch1");
            string strMismatch2 = rm.getString("strMismatch2");
            string strMismatch3 = rm.getString("strMismatch3").Replace("\\r\\n", "\r\n");

            // Own Strings
            // Baudrate should be written to Device in following example :   TCP, Variantenliste1, /Modem(Always off), 9600 baud
            string strText50 = rm.getString("strWriteWarningBaudrateMBTCP1");
            string strText51 = rm.getString("strWriteWarningBaudrateMBTCP2");

            string strText5 = (strText50 + "\r\n" + strText51);

            string strLast = "";
            string strSollParams = "";
            string strIstParams = "";
            bool bParamMismatch = false;

            // At most one connection type is checked, in the order USB, TCP, RS232. With none of
            // the three set, no mismatch is found and only the plain confirmation is shown. n07 is
            // 2 when the registry says 9600 baud (the default) and 1 otherwise. sNr defaults to
            // "255", and a non-numeric value makes Int32.Parse throw.
            bool bUSB = loadBoolParam("KTSPPGUI", "IsUSB", false);
            bool bXBIT = loadBoolParam("KTSPPGUI", "IsRS232", false);
            bool bTCP = loadBoolParam("KTSPPGUI", "IsTcp", false);
            string sPhone08 = loadStringParam("KTSPPGUI", "Phone", "");
            int n07 = loadBoolParam("KTSPPGUI", "IsBaud9600", true) ? 2 : 1;
            string sNr = loadStringParam("KTSPPGUI", "Station", "255");
            int nNr = Int32.Parse(sNr);

            // Nun von den zu schreibenden Items die Werte/Handles
            ITreeItem tStAddr = a_data.Where(c => (c as IBaseParameter).id == 1601).First();    //   1601 StationAddress
            // Each id must be present in a_data, since First throws InvalidOperationException when
            // nothing matches.
            ITreeItem tBaud = a_data.Where(c => (c as IBaseParameter).id == 1602).First();      //   1602 Baudrate
            ITreeItem tEc3Cfg = a_data.Where(c => (c as IBaseParameter).id == 1).First();        //   1    Converter mode
            ITreeItem tPhone = a_data.Where(c => (c as IBaseParameter).id == 803).First();


            // Baud-rate comparisons run only when the baud item has a communication item attached.
            bool bDialerSet = false;
            if (tBaud.communicationItem != null)
            {
               bDialerSet = true;
            }

            // Check USB, BluetoothRS232
            if (bUSB)
            {
               // For USB only the baud rate is compared. A mismatch occurs when a type-2 station's
               // baud is not 1, or when nStatus is known and differs. Example: nStatus 1 and baud
               // item 2 give target "Baud=9600" and actual "Baud=19200", since value 1 is shown as
               // 19200 and any other value as 9600.
               strLast = (bType2) ? ("") : strText5;

               //Baudrate, stationsadresse

               if (bDialerSet && ((bType2 && tBaud.intValue != 1) || (nStatus != -1 && tBaud.intValue != nStatus)))
               {
                  bParamMismatch = true;

                  // A ", " separator is added before each further entry, so the lists read "a, b"
                  // with no leading comma.
                  if (strSollParams.Length != 0)
                     strSollParams += ", ";
                  if (strIstParams.Length != 0)
                     strIstParams += ", ";

                  strSollParams += string.Format("{0}={1}", strBaud, tBaud.intValue == 1 ? 19200 : 9600);

                  strIstParams += string.Format("{0}={1}", strBaud, (nStatus == 1 ? 19200 : 9600));
               }
            }
            else if (bTCP)
            {
               strLast = (bType2) ? ("") : strText5;


               // check for station address in 3 MBTCP, 4 KNXTP via RS485, 6 BACNET, ...
               if (tStAddr.intValue != nNr)
               {
                  // The station address in the data must equal the registry station number.
                  // Example: item 5 with registry "255" adds target "Station=5" and actual
                  // "Station=255", using the localized label.
                  bParamMismatch = true;

                  if (strSollParams.Length != 0)
                     strSollParams += ", ";
                  if (strIstParams.Length != 0)
                     strIstParams += ", ";

                  strSollParams += string.Format("{0}={1}", sStation, tStAddr.intValue);

                  strIstParams += string.Format("{0}={1}", sStation, sNr);
               }

               // Baudrate: wenn 9600 oder leer muss Baudrate 9600 sein 
               if (bDialerSet && ((bType2 && tBaud.intValue != 1) || (nStatus != -1 && tBaud.intValue != nStatus)))
               {
                  bParamMismatch = true;

                  if (strSollParams.Length != 0)
                     strSollParams += ", ";
                  if (strIstParams.Length != 0)
                     strIstParams += ", ";

                  strSollParams += string.Format("{0}={1}", strBaud, tBaud.intValue == 1 ? 19200 : 9600);

                  strIstParams += string.Format("{0}={1}", strBaud, nStatus == 1 ? 19200 : 9600);
               }

            }
            else if (bXBIT)
            {
               // Station should be 255 or 254
               if (tStAddr.intValue != nNr)
               {
                  // Same station check as for TCP, comparing the item against the registry number.
                  bParamMismatch = true;

                  if (strSollParams.Length != 0)
                     strSollParams += ", ";
                  if (strIstParams.Length != 0)
                     strIstParams += ", ";

                  strSollParams += string.Format("{0}={1}", sStation, tStAddr.intValue);

                  strIstParams += string.Format("{0}={1}", sStation, sNr);
               }



               // check for modem is automatically done, but when writing always ALLZeit-Modem is reset 
               strLast = (bType2) ? ("") : strText5;


               // Baudrate: wenn 9600 oder leer muss Baudrate 9600 sein 
               if (bDialerSet && ((bType2 && tBaud.intValue != 1) || (nStatus != -1 && tBaud.intValue != nStatus)))
               {
                  bParamMismatch = true;

                  if (strSollParams.Length != 0)
                     strSollParams += ", ";
                  if (strIstParams.Length != 0)
                     strIstParams += ", ";

                  strSollParams += string.Format("{0}={1}", strBaud, (tBaud.intValue == 1 ? 19200 : 9600));

                  strIstParams += string.Format("{0}={1}", strBaud, nStatus == 1 ? 19200 : 9600);
               }
               else if ((bDialerSet) && (tBaud.intValue != n07))
               {
                  // This branch runs only when the first baud test did not match. It compares the
                  // item with the baud saved in the registry. Example: nStatus -1, not type 2,
                  // item 1 and n07 2 gives target 19200 and actual 9600.
                  bParamMismatch = true;

                  if (strSollParams.Length != 0)
                     strSollParams += ", ";
                  if (strIstParams.Length != 0)
                     strIstParams += ", ";

                  strSollParams += string.Format("{0}={1}", strBaud, tBaud.intValue == 1 ? 19200 : 9600);

                  strIstParams += string.Format("{0}={1}", strBaud, n07 == 1 ? 19200 : 9600);
               }
            }


            if (bParamMismatch)
            {
               // Shows the actual values, then the target values, the advice text, the optional
               // TCP warning and the base message. Any answer except the write button returns
               // false and stops the write.
               string sText = strMismatch1 + "(" + strIstParams + ")" + "\r\n" +
                   strMismatch2 + "(" + strSollParams + ")" + "\r\n" + strMismatch3 + strLast + "\r\n" + strMsg;
               if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"), sText, a_applicationInfo.applicationTitle,
                      new string[] {
                                                                                                  CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
                                                                                                  CGUIResourceManager.resourceManager.getString("strCancelButton")
                                                                                               },
                      MessageBoxIcon.Question,
                      MessageBoxDefaultButton.Button2) != MessageBoxResultEx.Button1)
                  return false;

               // Write additional unconsistent parameters

               bool a = (tStAddr.intValue != nNr) && (!bUSB);

               // The station address is replaced by the registry number for TCP and RS232 only;
               // USB keeps the item's address. postEdit records the change with the delayed
               // operations.
               if (a)
               {
                  // StationAdress in tStAddr
                  tStAddr.Value = nNr.ToString();   // nNr (remote control number)  instead nStation
                  ((IBaseParameter)tStAddr).postEdit(a_delayedOperation);
               }

               // For TCP the device-reported baud rate is written back, otherwise the saved RS232
               // setting. With nStatus at -1, TCP leaves the baud rate as it is.
               bool b = bDialerSet && (bTCP ? (nStatus != -1 && tBaud.intValue != nStatus) : (tBaud.intValue != n07));

               if (b)
               {
                  tBaud.Value = bTCP ? (nStatus).ToString() : (n07).ToString();
                  ((IBaseParameter)tBaud).postEdit(a_delayedOperation);
               }

               // For type-2 stations the baud is set to "1" last, overriding any value assigned
               // just above.
               if (bType2)
               {
                  tBaud.Value = "1";
                  ((IBaseParameter)tBaud).postEdit(a_delayedOperation);
               }
            }
            else
            {
               // Without a mismatch the user still has to confirm the full write; cancelling
               // returns false.
               string sText = CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsgDesc") + strLast + "\r\n" + strMsg;

               if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strWriteCompleteDeviceMsg"), sText, a_applicationInfo.applicationTitle,
                      new string[] {
                                                                                                  CGUIResourceManager.resourceManager.getString("strWriteDeviceButton"),
                                                                                                  CGUIResourceManager.resourceManager.getString("strCancelButton")
                      },
                      MessageBoxIcon.Question,
                      MessageBoxDefaultButton.Button2) != MessageBoxResultEx.Button1)
                  return false;
            }

            return true;
         }
      }

      public static void OnWriteParam(Object sender, CCommunicationCommandStartEventArgs ev)
      {
         m_writeDeviceCommand = false;
         // The sender is matched by its full runtime type name. Any other sender, including the
         // read command, leaves the flag false.
         string strType = sender.GetType().ToString();
         if (strType == "IXRIRIO.TrovisView4Logic.CTV4ReadCommunicationCommand")
         { }
         else if (strType == "IXRIRIO.TrovisView4Logic.CTV4WriteCommunicationCommand")
         {
            m_writeDeviceCommand = true;
         }
      }

      public static void OnReadParams(Object sender, CParameterCommunicationEventArgs ev)
      {
         m_writeDeviceCommand = false;
         // More than 100 parameters counts as a whole-device read: 101 sets the flag, and exactly
         // 100 clears it.
         if (ev.communicationParameters.Count > 100)
            m_readWholeDeviceCommand = true;
         else
            m_readWholeDeviceCommand = false;

      }
      public static void OnWriteParams(Object sender, CParameterCommunicationEventArgs ev)
      {
         m_writeDeviceCommand = true;
         m_readWholeDeviceCommand = false;
      }


      //----------------------------------------
      // results not in same decade 1|2 or 3|4
      public static bool SameDecade(int nVer1, int nVer2)
      {
         // Integer division by 10 groups versions by tens: 12 and 19 give true, 19 and 20 give
         // false. Division truncates toward zero, so -5 and 5 both map to 0 and also give true.
         return (nVer1 / 10) == (nVer2 / 10);
      }

      // Funktionen zur Behandlung der Parameterfunktionen im fünferblock
      public static CSimpleEditActionResult EditFunction(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperation)
      {
         CDataManager CDP = new CDataManager(a_data);
         // The function table call returns the values allowed for this parameter id as a
         // ';'-separated list. Example: "0;3;7" keeps only rows valued 0, 3 and 7. An empty result
         // splits to a single empty entry, so no row is offered.
         CBaseFunctionTable functionTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable;
         IBaseParameter baseparameter = a_data[0] as IBaseParameter;
         string allowedValues = functionTable.dispatchReturnOneCall(2011, null, baseparameter.id, null);  // find all "allowed numbers are given"
         string[] choose = allowedValues.Split(';');

         CDP.InitIterator();
         string buf = string.Format("{0}", CDP.GetCount());
         string strText = CDP.ExtractString();

         CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();

         CBaseUserTable userTable;
         db.userTables.TryGetValue("AA_FUNCTIONS", out userTable);

         string[] userTableEntries = userTable.getCurrentNameColumn(0, "Value", "Name", "0..14");
         CComboEditDlg dlg = new CComboEditDlg();


         for (int i = 0; i < userTableEntries.Length; ++i)
         {
            if (!string.IsNullOrEmpty(userTableEntries[i]))
            {
               string item1 = userTableEntries[i];
               double item2 = userTable.getValueForIndex(0, "Value", i);

               if (!choose.Contains(((int)item2).ToString()))  //limitieren auf die für das bestimmte tool freigegebenen funktionen
               {
                  continue;
               }
               dlg.m_dataMap.Add(item1, ((int)item2).ToString());

            }
         }

         // The current value is pre-selected only when it is allowed; otherwise the dialog starts
         // without a choice.
         if (choose.Contains(a_data[0].Value))   // fliter out wrong selections
         {
            dlg.m_strChoice = a_data[0].Value;
         }

         dlg.m_strText = a_data[0].name;


         dlg.ShowDialog();
         // Unlike EditBetriebsart, cancelling here returns false, so the edit is rejected.
         if (dlg.DialogResult == true)
         {
            strText = string.Format("{0}", dlg.m_strChoice);
            CDP.InitIterator();
            CDP.AddString(strText, 2, 0);
            return true;
         }
         else
         {
            return false;
         }

      }
      /// <summary>
      /// Displays a function number using the AA_FUNCTIONS table. The allowed list is looked up for
      /// the parameter in a_data[1], while the raw number is read from the first item. The icon is
      /// 0 when the raw number is not in the allowed list and -1 when it is. A number with no table
      /// row is shown as digits. Any exception yields an empty Value.
      /// </summary>
      public static TConvertInResult ConvertFunctionToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {

         TConvertInResult result = new TConvertInResult();
         result.iconIndex = -1;
         string strText = "";
         try
         {
            CDataManager CDP = new CDataManager(a_data);
            CDP.InitIterator();

            CBaseFunctionTable functionTable = ((CBaseDatabase)a_applicationInfo.getDatabase()).currentFunctionTable;
            IBaseParameter baseparameter = a_data[1] as IBaseParameter;
            string allowedValues = functionTable.dispatchReturnOneCall(2011, null, baseparameter.id, null);  // find all "allowed numbers are given"
            string[] choose = allowedValues.Split(';');

            int text = CDP.ExtractInt();

            result.Value = text.ToString();

            // show not allowed number as a string
            result.iconIndex = choose.Contains(result.Value) ? -1 : 0;

            CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();

            CBaseUserTable userTable;
            db.userTables.TryGetValue("AA_FUNCTIONS", out userTable);

            string[] userTableEntries = userTable.getCurrentNameColumn(0, "Value", "Name", "0..14");



            for (int i = 0; i < userTableEntries.Length; ++i)
            {
               if (!string.IsNullOrEmpty(userTableEntries[i]))
               {
                  string item1 = userTableEntries[i];
                  double item2 = userTable.getValueForIndex(0, "Value", i);

                  if (text == item2)
                  {
                     result.Value = item1;
                     break;
                  }

               }
            }

            return result;
         } catch (Exception e)
         {
            result.Value = "";
            return result;
         }
      }

      /// <summary>
      /// Reverse lookup for the function table: a matching name returns its integer value as text.
      /// Unmatched text, such as plain digits, is returned unchanged. Exceptions are not caught
      /// here.
      /// </summary>
      public static string ConvertFunctionToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
      {

         string strText = "";
         // Field 1=Converter-Function-readHex2Text
         // Field 2=Converter-Function-writeText2Hex
         // Filed 3=Wert
         CDataManager CDP = new CDataManager(a_data);
         CDP.InitIterator();
         strText = CDP.ExtractString();

         CBaseDatabase db = (CBaseDatabase)a_applicationInfo.getDatabase();

         CBaseUserTable userTable;
         db.userTables.TryGetValue("AA_FUNCTIONS", out userTable);

         string[] userTableEntries = userTable.getCurrentNameColumn(0, "Value", "Name", "0..14");

         for (int i = 0; i < userTableEntries.Length; ++i)
         {
            if (!string.IsNullOrEmpty(userTableEntries[i]))
            {
               string item1 = userTableEntries[i];
               double item2 = userTable.getValueForIndex(0, "Value", i);

               if (item1 == strText)
               {
                  return ((int)item2).ToString();
               }

            }
         }
         return strText;
      }
   }
}

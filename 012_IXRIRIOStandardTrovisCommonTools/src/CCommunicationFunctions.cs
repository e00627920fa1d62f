/*
 * Provides static checks on the active device communication and a post-read conversion for device
 * answers. The three checks read the protocol library name of the current main table and, in the
 * UDP variants, the connection string of the remote client connection. Each check then treats the
 * items in a_data as a list of allowed user levels. If the list is empty or one item matches the
 * database user level, the check returns its computed flag; otherwise it returns false.
 * PostReadSSPTypeA turns the hex string of the first item into a typed value, and the flag bits in
 * the second item's intValue decide how a failure is reported.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.StandardTrovisCommonTools3
{
    public class CCommunicationFunctions
    {
        /// <summary>
        /// Returns true when the protocol library name contains "SSP" and the user level check
        /// passes; a_data only filters by user level and never changes the flag.
        /// </summary>
        public static bool isSSPCommunication(IList<CoreObjects.ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IBaseDatabase database = a_applicationInfo.getDatabase();
            bool isSSPCommunication = false;
            // Without a protocol table the flag stays false, so every level check also yields
            // false.
            if (database.currentMainTable.currentSdcProtocolTable != null)
            {
                isSSPCommunication = database.currentMainTable.currentSdcProtocolTable.library.Contains("SSP");
            }
            // An empty level list places no restriction on the user level.
            if (a_data.Count == 0)
            {
                return isSSPCommunication;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                if (a_data[i].intValue == database.userLevel)
                { //0= Customer, 1 = Service, 2 = Service-Req, 3 = Develop
                    return isSSPCommunication;
                }
            }
            return false;
        }

        /// <summary>
        /// The result here is the negation of the UDP check, but only when the user level passes; a
        /// level that is not listed still gives false.
        /// </summary>
        public static bool isNotSSPCommunicationViaUDP(IList<CoreObjects.ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IBaseDatabase database = a_applicationInfo.getDatabase();
            bool isSSPCommunication = false;
            if (database.currentMainTable.currentSdcProtocolTable != null)
            {
                isSSPCommunication = database.currentMainTable.currentSdcProtocolTable.library.Contains("SSP");
                if (isSSPCommunication)
                {
                    // The adapter is looked up under this key and is disposed when the using block
                    // ends.
                    using (IEasyCommunicationAdapter easyComAdapter = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
                    {
                        IRemoteClientConnection con = easyComAdapter.getRemoteClientConnection();
                        string portType = (con != null) ? con.connection : null;
                        if (portType != null)
                        {
                            // The match ignores case and surrounding whitespace, so a connection
                            // string like " UDP:x" counts as UDP.
                            isSSPCommunication = portType.ToLowerInvariant().Trim().StartsWith("udp");
                        }
                        else
                        {
                            // No connection string means the connection is treated as not UDP.
                            isSSPCommunication = false;
                        }
                    }
                }
            }
            if (a_data.Count == 0)
            {
                // SSP over TCP, SSP without a connection, and non-SSP protocols all give true
                // here.
                return !isSSPCommunication;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                if (a_data[i].intValue == database.userLevel)
                {//0= Customer, 1 = Service, 2 = Service-Req, 3 = Develop
                    return !isSSPCommunication;
                }
            }
            // This false is not negated, so a level that is not listed always blocks.
            return false;
        }

        /// <summary>
        /// True only when the library contains "SSP" and the connection string starts with "udp",
        /// subject to the same user level filter.
        /// </summary>
        public static bool isSSPCommunicationViaUDP(IList<CoreObjects.ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            IBaseDatabase database = a_applicationInfo.getDatabase();
            bool isSSPCommunication = false;
            if (database.currentMainTable.currentSdcProtocolTable != null)
            {
                isSSPCommunication = database.currentMainTable.currentSdcProtocolTable.library.Contains("SSP");
                if (isSSPCommunication)
                {
                    using (IEasyCommunicationAdapter easyComAdapter = a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter") as IEasyCommunicationAdapter)
                    {
                        IRemoteClientConnection con = easyComAdapter.getRemoteClientConnection();
                        string portType = (con != null) ? con.connection : null;
                        if (portType != null)
                        {
                            isSSPCommunication = portType.ToLowerInvariant().Trim().StartsWith("udp");
                        }
                        else
                        {
                            isSSPCommunication = false;
                        }
                    }
                }
            }
            if (a_data.Count == 0)
            {
                return isSSPCommunication;
            }
            for (int i = 0; i < a_data.Count; i++)
            {
                if (a_data[i].intValue == database.userLevel)
                {//0= Customer, 1 = Service, 2 = Service-Req, 3 = Develop
                    return isSSPCommunication;
                }
            }
            return false;
        }

        /// <summary>
        /// a_data[0].Value holds a hex answer: two digits for the type code, then the payload
        /// bytes. a_data[1].intValue holds the reporting flags, which are read only on failure.
        /// </summary>
        public static CDelayedActionResult PostReadSSPTypeA(IList<CoreObjects.ITreeItem> a_data, IApplicationInfo a_applicationInfo, IList<IDelayedOperation> a_delayedOperations)
        {
            // An empty string means success; any other text marks an error.
            String errorMessage = "";
            // Clears any error left from an earlier read before this answer is parsed.
            a_data[0].errorMessage = null;
            
            try
            {
                if((a_data[0].Value.Length % 2) != 0)
                    throw new Exception("Illegal Answer from device.");
                
                if (a_data[0].Value.Length < 4)//because TypeDefinition+0x1234 is already there
                    throw new Exception("Illegal Answer from device.");

                // Example: "0378563412" has 10 digits, which gives a type code of 3 and 4 payload
                // bytes 78 56 34 12.
                byte[] data = new byte[a_data[0].Value.Length / 2 - 1];
                // Non-hex digits make Convert.ToByte throw, which ends in the catch below.
                byte byte_type_def = System.Convert.ToByte(a_data[0].Value.Substring(0, 2), 16);

                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = System.Convert.ToByte(a_data[0].Value.Substring((2 + i * 2), 2), 16);
                }

                bool conversion_required = true;//is for converting from trovis6000 little endian to big endian

                // Codes 6–9, 12 and 13 carry big-endian payloads, while all other codes are
                // little-endian.
                if ((byte_type_def >= 6 && byte_type_def <= 9)
                    || (byte_type_def == 12 || byte_type_def == 13))
                {
                    conversion_required = false;//means that the data are in BigEndian (Standard in PBDC), not little endian as in trovis6000
                }

                // Reverses the payload only when the host byte order differs from the payload's.
                // Example: on a little-endian host, type 7 with payload 12 34 56 78 is reversed to
                // 78 56 34 12, so ToInt32 gives 0x12345678.
                if (BitConverter.IsLittleEndian != conversion_required)
                {
                    Array.Reverse(data);
                }

                //all case are returning from the same position for every case since intvalue is 4byte and doublevalue is 8byte, so no offset is needed
                switch (byte_type_def)
                {
                    case 1: //int16
                        // With fewer than two data bytes the read throws and is reported as an
                        // illegal answer.
                        a_data[0].intValue = (int)(BitConverter.ToInt16(data, 0));
                        break;
                    case 2: //uInt16
                    case 6: //uInt16_big_endian
                        a_data[0].intValue = (int)(BitConverter.ToUInt16(data, 0));
                        break;
                    case 3: //int32
                    case 7: //int32_big_endian
                        a_data[0].intValue = BitConverter.ToInt32(data, 0);
                        break;
                    case 4: //float
                    case 8: //float_big_endian (can not occur with current version of PBDC)
                        a_data[0].doubleValue = (double)(BitConverter.ToSingle(data, 0));
                        break;
                    case 5: //double
                    case 9: //double_big_endian (can not occur with current version of PBDC)
                        a_data[0].doubleValue = BitConverter.ToDouble(data, 0);
                        break;
                    case 10: //Enum_as_UInt16 (can not occur with current version of PBDC)
                    case 12: //Enum_as_Uint16_big_endian
                        a_data[0].intValue = (int)(BitConverter.ToUInt16(data, 0));
                        break;
                    case 11://Enum_as_UInt32 (can not occur with current version of PBDC)
                    case 13://Enum_as_UInt_big_endian
                        // This type writes a decimal string to Value instead of intValue. Example:
                        // "0D000000FF" is reversed to FF 00 00 00 and becomes "255".
                        a_data[0].Value = BitConverter.ToUInt32(data, 0).ToString();
                        break;
                    case 14: //Enum_as_signed_Byte
                        // Takes the second payload byte as a signed value. With a single payload
                        // byte this throws, and the answer is reported as illegal.
                        a_data[0].intValue = (int)((sbyte)data[1]);
                        break;

                    // Unknown type codes such as 0 or 15 set an error without throwing.
                    default:
                        errorMessage = "Illegal Answer from device.";
                        break;
                }
            }
            catch (Exception)
            {
                // Covers bad hex, wrong lengths, a null Value and payloads that are too short for
                // the chosen conversion.
                errorMessage = "Illegal Answer from device.";
            }

            if (errorMessage != "")
            {
                // Bit 0 asks for a message box. If the box returns abort, that result is passed
                // back unchanged.
                if ((a_data[1].intValue & 1) == 1)
                {
                    CDelayedActionResult Result = CMessageBox.showDelayedMessageBox(errorMessage, "Error", ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Stop, ProviderMessageBoxDefaultButton.Button1, a_delayedOperations, 0);
                    if (Result.result == TResult.abort)
                        return Result;
                }
                // Bit 1 keeps the error text on the first item for the caller. With neither bit
                // set, the failure is silent and only the abort result remains.
                if ((a_data[1].intValue & 2) == 2)
                {
                    a_data[0].errorMessage = errorMessage;
                }
                return CDelayedActionResult.abort();
            }
            // Success returns ok, and the first item's error stays cleared.
            return CDelayedActionResult.ok(0);
        }
    }

}

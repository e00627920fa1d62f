/*
 * Turns key/value strings into typed metadata items and checks them as a set. addItem chooses the
 * item class by an exact, case-sensitive key match, stores the item under its key, and then passes
 * the raw text to the item's setValue for parsing. Most keys may appear only once. APP_DESC and
 * C11Y_MSG each reuse one item that collects every value given. toDictionary is meant to follow
 * the addItem calls and returns the items only if the required keys are present.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    public class CIxririoHexFileMetaDataBuilder
    {
        /// <summary>
        /// Holds one entry per key. The default string ordering returns the items sorted by key,
        /// for example APP_DESC before BAUD_RATE before FW_VER.
        /// </summary>
        private SortedDictionary<String, IBaseMetaDataItem> m_metaDataDic = new SortedDictionary<String, IBaseMetaDataItem>();

        #region Public methods and overrides

        /// <summary>
        /// Any key that is not one of the listed constants, null included, reaches default and
        /// throws ArgumentException without storing anything.
        /// </summary>
        public void addItem(String a_strItemKey, String a_strItemValue)
        {
            IBaseMetaDataItem item;
            switch (a_strItemKey)
            {
                case CAliasFileNameMetaDataItem.ITEM_KEY:
                    // A repeated single-value key throws InvalidOperationException before a second
                    // item is created, so the first value stays in place.
                    if (m_metaDataDic.ContainsKey(CAliasFileNameMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The alias file name may not be defined multiple times!");

                    item = new CAliasFileNameMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CBaudRateMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CBaudRateMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The baud rate may not be defined multiple times!");

                    item = new CBaudRateMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                // Descriptions accumulate in one item. Adding "A|pwd" and then "B" gives A with
                // password pwd and B with an empty password. A description that is already present
                // is ignored by setValue.
                case CBootloaderStringsMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CBootloaderStringsMetaDataItem.ITEM_KEY))
                        item = m_metaDataDic[CBootloaderStringsMetaDataItem.ITEM_KEY];
                    else
                    {
                        item = new CBootloaderStringsMetaDataItem();
                        m_metaDataDic.Add(item.key, item);
                    }
                    break;
                case CBusyWaitMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CBusyWaitMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The busywait may not be defined multiple times!");

                    item = new CBusyWaitMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CCommunicationParityMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CCommunicationParityMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The communication parity may not be defined multiple times!");

                    item = new CCommunicationParityMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CCompatibilityCodeMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CCompatibilityCodeMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The compatibility code may not be defined multiple times!");

                    item = new CCompatibilityCodeMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                // Messages accumulate in one list. An empty value creates the item on first use
                // but adds no message.
                case CCompatibilityMessagesMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CCompatibilityMessagesMetaDataItem.ITEM_KEY))
                        item = m_metaDataDic[CCompatibilityMessagesMetaDataItem.ITEM_KEY];
                    else
                    {
                        item = new CCompatibilityMessagesMetaDataItem();
                        m_metaDataDic.Add(item.key, item);
                    }
                    break;
                case CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CFirmwareDescriptionIndexMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The firmware desription index may not be defined multiple times!");

                    item = new CFirmwareDescriptionIndexMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CMandatoryForUpdateProcessMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CMandatoryForUpdateProcessMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The firmware mandatory flag may not be defined multiple times!");

                    item = new CMandatoryForUpdateProcessMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CFlagsMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CFlagsMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The flags option may not be defined multiple times!");

                    item = new CFlagsMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CHexBlocksCountMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CHexBlocksCountMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The hex blocks count may not be defined multiple times!");

                    item = new CHexBlocksCountMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CMaxBaudRateMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CMaxBaudRateMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The maximum baud rate may not be defined multiple times!");

                    item = new CMaxBaudRateMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CMaxBusyRetriesMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CMaxBusyRetriesMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The maximum busy retries may not be defined multiple times!");

                    item = new CMaxBusyRetriesMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CMaxErrorRetriesMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CMaxErrorRetriesMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The maximum error retries may not be defined multiple times!");

                    item = new CMaxErrorRetriesMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CSubVersionMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CSubVersionMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The sub version may not be defined multiple times!");

                    item = new CSubVersionMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CVersionMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CVersionMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The version may not be defined multiple times!");

                    item = new CVersionMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CVersionTextMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CVersionTextMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The version text may not be defined multiple times!");

                    item = new CVersionTextMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                // Only the three protocol names known to CProtocolTypeMetaDataItem are accepted,
                // in any letter case. Any other name throws in setValue after the key has been
                // stored.
                case CProtocolTypeMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CProtocolTypeMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The protocol name may not be defined multiple times!");

                    item = new CProtocolTypeMetaDataItem();
                    m_metaDataDic.Add(item.key, item);
                    break;
                case CCpuTypeMetaDataItem.ITEM_KEY:
                    if (m_metaDataDic.ContainsKey(CCpuTypeMetaDataItem.ITEM_KEY))
                        throw new InvalidOperationException("The version text may not be defined multiple times!");

                    // This item takes a constructor argument, and setValue replaces that starting
                    // value right after.
                    item = new CCpuTypeMetaDataItem("");
                    m_metaDataDic.Add(item.key, item);
                    break;

                default:
                    throw new ArgumentException("Unknown meta data key!");
            }

            // The item is stored before its value is parsed. A value that fails to parse therefore
            // still registers the key, and a later addItem with the same key throws the duplicate
            // error.
            item.setValue(a_strItemValue);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so addItem calls made afterwards also change
        /// what the caller holds.
        /// </summary>
        public SortedDictionary<String, IBaseMetaDataItem> toDictionary()
        {
            // When no item has been added, this returns null instead of failing the mandatory
            // check, so callers must handle null.
            if (m_metaDataDic.Count == 0)
                return null;

            // These keys are required whenever any item exists. The first missing key, in this
            // order, is named in the InvalidDataException.
            String[] strMandatoryItems = new String[] { 
                CBaudRateMetaDataItem.ITEM_KEY,  
                CBootloaderStringsMetaDataItem.ITEM_KEY,     
                CVersionMetaDataItem.ITEM_KEY
            };
            foreach (var item in strMandatoryItems)
            {
                if (!m_metaDataDic.ContainsKey(item))
                    throw new InvalidDataException("Mandatory item \"" + item + "\" missing!");
            }

            // Only the presence of the key is tested, so a C11Y_MSG item created by an empty value
            // meets this rule.
            if (m_metaDataDic.ContainsKey(CCompatibilityCodeMetaDataItem.ITEM_KEY)
                && !m_metaDataDic.ContainsKey(CCompatibilityMessagesMetaDataItem.ITEM_KEY))
            {
                throw new InvalidDataException("When using the compatibility code option, there must be one compatibility message at least!");
            }

            return m_metaDataDic;
        }
        #endregion
    }
}

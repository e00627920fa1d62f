using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent meta data items for compatibility messages.
    /// A message is optionally send to the host after a failed compatibility verification or after a successful if mode == INFO. 
    /// The message is displayed in the update software. 
    /// It is possible to add multiple compatibility messages with different modes.
    /// </summary>
    public class CCompatibilityMessagesMetaDataItem : CBaseMetaDataItem<List<CCompatibilityMessage>>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "C11Y_MSG";

        #region Constructors and destructor

        public CCompatibilityMessagesMetaDataItem()
        {
            value = new List<CCompatibilityMessage>();
        }

        #endregion

        #region Public methods and overrides

        /// <summary>
        /// Gets the key to access stored meta data values.
        /// </summary>
        public override string key
        {
            get { return ITEM_KEY; }
        }

        /// <summary>
        /// Sets the internal variables according to the input a_strValue.
        /// </summary>
        /// <param name="a_strValue"></param>
        public override void setValue(String a_strValue)
        {
            // An empty line is ignored silently, unlike APP_DESC, which throws.
            if (!String.IsNullOrEmpty(a_strValue))
            {
                var item = CCompatibilityMessage.parse(a_strValue);
                if (!value.Contains(item))
                    value.Add(item);
            }
        }

        /// <summary>
        /// Gets the string representation of the meta data item.
        /// E.g "C11Y_MSG=WARNING Your device firmware is not compatible with this software version!".
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Produces one "C11Y_MSG=..." line per message in insertion order, separated by CRLF.
            string strValue = String.Empty;
            foreach (var item in value)
            {
                if (!String.IsNullOrEmpty(strValue))
                    strValue += "\r\n";
                strValue += key + "=" + item.ToString();
            }
            return strValue;
        }
        #endregion
    }
}

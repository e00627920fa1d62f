using System;
using System.Collections.Generic;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for bootloader description fields with an inner dictionary, to support
    /// multiple description strings in different languages.
    /// </summary>
    public class CBootloaderStringsMetaDataItem : CBaseMetaDataItem<Dictionary<String, String>>
    {
        /// <summary>
        /// The separator string between password and description.
        /// </summary>
        public const String BTL_PWD_SEPARATOR = "|";

        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "APP_DESC";

        #region Constructors and destructor

        public CBootloaderStringsMetaDataItem()
        {
            value = new Dictionary<String, String>();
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
            if (String.IsNullOrEmpty(a_strValue))
                throw new ArgumentNullException("The value may not be null or empty!");

            // Only the text before the first "|" is the description and the next part is the
            // password. Anything after a second "|" is dropped.
            String[] strMetaData = a_strValue.Split(new String[] { BTL_PWD_SEPARATOR }, StringSplitOptions.None);
            String strDescription = strMetaData[0];
            String strPassword = strMetaData.Length > 1 ? strMetaData[1] : String.Empty;

            // A repeated description is ignored, and the password from its first occurrence is
            // kept.
            if (!value.ContainsKey(strDescription))
                value.Add(strDescription, strPassword);
        }

        /// <summary>
        /// Gets the string representation of the meta data item.
        /// E.g "APP_DESC=XYZ Device Bootloader|bootloader-password;XYZ Gerät Bootloader|bootloader-passwort".
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Writes one "APP_DESC=..." line per description, separated by CRLF. The "|" is
            // omitted when there is no password, so the output parses back to the same entries.
            string strValue = String.Empty;
            string strPassword = String.Empty;
            foreach (var item in value)
            {
                if (!String.IsNullOrEmpty(strValue))
                    strValue += "\r\n";
                strPassword = String.IsNullOrEmpty(item.Value) ? item.Key : (item.Key + "|" + item.Value);

                strValue += key + "=" + strPassword;
            }
            return strValue;
        }
        #endregion
    }
}

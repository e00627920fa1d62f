namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig
{
    public partial class CAddonConfig
    {
        /// <summary>
        /// The add-on's configuration does not fit the module, e.g. no display settings for it.
        /// </summary>
        public class CConfigException : Exception
        {
            public CConfigException(string a_strMessage) : base(a_strMessage)
            {
            }
        }
    }
}

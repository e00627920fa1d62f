using System.Configuration;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Properties
{
    /// <summary>
    /// The settings of the add-on: the addresses of the vendor's data API and of the Graph API
    /// (SharePoint) with the sign-in (Azure AD) data, which the configuration sets, and the user's
    /// choice of the item filter. No address is preset.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// There is one shared instance, wrapped by Synchronized for access from several threads.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// This is the only user-scoped setting. Save writes user-scoped settings only, so a value
        /// set here for an application-scoped setting lasts only for the running process.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
        {
            get { return (bool)this[nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked)]; }
            set { this[nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked)] = value; }
        }

        /// <summary>
        /// The empty default means the configuration must supply the address. Without it, the code
        /// sees an empty string.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string IxririoAPISUIDURL
        {
            get { return (string)this[nameof(IxririoAPISUIDURL)]; }
            set { this[nameof(IxririoAPISUIDURL)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string IxririoAPICoreURL
        {
            get { return (string)this[nameof(IxririoAPICoreURL)]; }
            set { this[nameof(IxririoAPICoreURL)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string IxririoApiCredentials
        {
            get { return (string)this[nameof(IxririoApiCredentials)]; }
            set { this[nameof(IxririoApiCredentials)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string GraphSharePointURL
        {
            get { return (string)this[nameof(GraphSharePointURL)]; }
            set { this[nameof(GraphSharePointURL)] = value; }
        }

        /// <summary>
        /// Like the addresses and sign-in values below, this is empty unless the configuration sets
        /// it. The user can't persist it.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string SharepointSiteID
        {
            get { return (string)this[nameof(SharepointSiteID)]; }
            set { this[nameof(SharepointSiteID)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string AzureADClientID
        {
            get { return (string)this[nameof(AzureADClientID)]; }
            set { this[nameof(AzureADClientID)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string AzureADScope
        {
            get { return (string)this[nameof(AzureADScope)]; }
            set { this[nameof(AzureADScope)] = value; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string AzureADTenantID
        {
            get { return (string)this[nameof(AzureADTenantID)]; }
            set { this[nameof(AzureADTenantID)] = value; }
        }
    }
}

using System.Configuration;

namespace IXRIRIO.View4.LorraVia.Properties
{
    /// <summary>
    /// The user settings of the add-on.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes access to the settings thread-safe for all users of Default.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Per-user setting, False until the user changes it and the settings are saved.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
        {
            get { return (bool)this[nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked)]; }
            set { this[nameof(IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked)] = value; }
        }
    }
}

using System;
using System.Diagnostics;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
    /// <summary>
    /// Stores RENVIREX firmware to TROVIS-VIEW version map entry.
    /// </summary>
    [DebuggerDisplay("{FirmwareVersion} [{TrovisViewModuleKey}]")]
    public class FirmwareVersionEntry
    {
        /// <summary>
        /// Gets the firmware version of the corresponding RENVIREX device.
        /// </summary>
        public string FirmwareVersion { get; }

        /// <summary>
        /// Gets the TROVIS-VIEW module key.
        /// </summary>
        public string TrovisViewModuleKey { get; }

        /// <summary>
        /// Gets the TROVIS-VIEW module version.
        /// </summary>
        public int TrovisViewModuleVersion { get; }

        /// <summary>
        /// Constructs a new instance of <see cref="FirmwareVersionEntry"/>.
        ///  </summary>
        ///  <param name="a_firmwareVersion">The RENVIREX firmware version</param>
        ///  <param name="a_trovisViewModuleVersion">The RENVIREX TROVIS-VIEW module version</param>
        ///  <param name="a_trovisViewModuleKey">The RENVIREX TROVIS-VIEW module key</param>
        ///  <exception cref="ArgumentNullException">If the firmware version or TROVIS-VIEW key are empty or null.</exception>
        ///  <exception cref="ArgumentOutOfRangeException">If the TROVIS-VIEW version is not equal or greater than zero.</exception>
        internal FirmwareVersionEntry(string a_firmwareVersion, int a_trovisViewModuleVersion, string a_trovisViewModuleKey)
        {
            // The firmware version serves as the lookup key in GetMappingData, so an empty one is
            // rejected here.
            if (string.IsNullOrWhiteSpace(a_firmwareVersion))
                throw new ArgumentNullException("The firmware version may not be null or empty!");

            // Zero is allowed; only negative module versions are refused.
            if (a_trovisViewModuleVersion < 0)
                throw new ArgumentOutOfRangeException("The TROVIS-VIEW module version may not be negative!");

            if (string.IsNullOrWhiteSpace(a_trovisViewModuleKey))
                throw new ArgumentNullException("The TROVIS-VIEW module key may not be null or empty!");

            // Values are stored as passed; callers trim the strings before construction.
            FirmwareVersion = a_firmwareVersion;
            TrovisViewModuleKey = a_trovisViewModuleKey;
            TrovisViewModuleVersion = a_trovisViewModuleVersion;
        }
    }
}

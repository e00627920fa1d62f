using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
    /// <summary>
    /// Contains mapping information for a given RENVIREX firmware version.
    /// </summary>
    public class FirmwareDependingMappingData: FirmwareVersionEntry
    {
        /// <summary>
        /// Get all parameter mapping entires
        /// </summary>
        public IEnumerable<ParameterMappingEntry> ParameterMappingEntries { get; }

        /// <summary>
        /// Constructs a new instance of <see cref="FirmwareDependingMappingData"/>.
        /// </summary>
        /// <param name="a_firmwareVersionEntry">The corresponding <see cref="FirmwareVersionEntry"/> data</param>
        /// <param name="a_parameterMappingEntries">The <see cref="ParameterMappingEntry"/> items</param>
        public FirmwareDependingMappingData(FirmwareVersionEntry a_firmwareVersionEntry, IEnumerable<ParameterMappingEntry> a_parameterMappingEntries)
            : base(a_firmwareVersionEntry.FirmwareVersion, a_firmwareVersionEntry.TrovisViewModuleVersion,
                  a_firmwareVersionEntry.TrovisViewModuleKey)
        {
            // The entries are kept as handed in, and their order follows whatever collection the
            // caller passes.
            ParameterMappingEntries = a_parameterMappingEntries;
        }
    }
}

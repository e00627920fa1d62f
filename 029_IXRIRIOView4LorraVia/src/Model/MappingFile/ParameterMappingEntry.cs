using IXRIRIO.Common.TypeExtensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
    /// <summary>
    /// Stores columns of a data row for parameter mapping.
    /// </summary>
    [DebuggerDisplay("Oracle:{OracleParameterId} / TV4:{TrovisViewParameterId}")]
    public class ParameterMappingEntry
    {
        /// <summary>
        /// Gets the <see cref="ParameterMappingEntryFlags"/> flags that indicate special handling of the parameter mapping.
        /// </summary>
        public ParameterMappingEntryFlags Flags { get; }

        /// <summary>
        /// Gets the Oracle parameter id that the parameter gets mapped to or from.
        /// </summary>
        public string OracleParameterId { get; }

        /// <summary>
        /// Gets the SAP value to TROVIS-VIEW value mapping.
        /// </summary>
        public Dictionary<string, string> SapValueMapping { get; }

        /// <summary>
        /// Gets the TROVIS-VIEW parameter id that the parameter gets mapped to or from.
        /// </summary>
        public string TrovisViewParameterId { get; }

        /// <summary>
        /// Constructs a new instance of <see cref="ParameterMappingEntry"/>.
        /// </summary>
        /// <param name="a_oracleParameterId">The corresponding Oracle parameter id</param>
        /// <param name="a_trovisViewParameterId">The corresponding TROVIS-VIEW parameter id</param>
        /// <param name="a_parameterFlags">The corresponding parameter flags</param>
        /// <param name="a_sapValueMapping">The corresponding SAP value mapping</param>
        private ParameterMappingEntry(string a_oracleParameterId, string a_trovisViewParameterId,
            ParameterMappingEntryFlags a_parameterFlags, Dictionary<string, string> a_sapValueMapping)
        {
            Flags = a_parameterFlags;
            // Both ids are trimmed, so the Oracle id used as a dictionary key has no surrounding
            // whitespace.
            OracleParameterId = a_oracleParameterId.Trim();
            TrovisViewParameterId = a_trovisViewParameterId.Trim();
            SapValueMapping = a_sapValueMapping;
        }

        /// <summary>
        /// Creates and returns a new instance of <see cref="ParameterMappingEntry"/>.
        /// </summary>
        /// <param name="a_oracleParameterId">The Oracle parameter id</param>
        /// <param name="a_trovisViewParameterId">The TROVIS-VIEW parameter id</param>
        /// <param name="a_parameterMappingFlagsString">The mapping flags string</param>
        /// <param name="a_valueMapping">The value mapping</param>
        /// <param name="a_firmwareVersionDependency">The firmware version dependency information</param>
        /// <param name="a_firmwareVersion">The firmware version of the hardware module that use the mapping to which this entry belongs</param>
        /// <returns>A new <see cref="ParameterMappingEntry"/> or null if constraints are not satisfied.</returns>
        internal static ParameterMappingEntry Create(string a_oracleParameterId, string a_trovisViewParameterId,
            string a_parameterMappingFlagsString = "", Dictionary<string, string> a_valueMapping = null,
            string a_firmwareVersionDependency = "", string a_firmwareVersion = "")
        {
            // Parse flags
            ParameterMappingEntryFlags parameterFlags = ParameterMappingEntryFlags.None;
            // Flags are written as names separated by '|', for example "Required|IGNORE_IF_EMPTY";
            // case is ignored when parsing.
            if (!string.IsNullOrWhiteSpace(a_parameterMappingFlagsString))
            {
                // The adjustments below are applied after all flags are combined, so their outcome
                // does not depend on the order of names in the string.
                string[] flagStrings = a_parameterMappingFlagsString.Split(new char[] { '|' }, 
                    StringSplitOptions.RemoveEmptyEntries);
                foreach (string flagString in flagStrings)
                {
                    // Only the 'ParameterMappingEntryFlags' flags are relevant at this point
                    parameterFlags |= flagString.ParseToEnum<ParameterMappingEntryFlags>(true);
                }

                // Ignore the irrelevant to import / export flag
                parameterFlags &= ~ParameterMappingEntryFlags.FEATURE_EXPORTED;

                // If comparison is needed override the import flag
                if ((parameterFlags & ParameterMappingEntryFlags.Compare) == ParameterMappingEntryFlags.Compare)
                    parameterFlags &= ~ParameterMappingEntryFlags.FEATURE_IMPORTED;

                // If element is required is set, ignore empty mapping file entry
                if ((parameterFlags & ParameterMappingEntryFlags.Required) == ParameterMappingEntryFlags.Required)
                    parameterFlags &= ~ParameterMappingEntryFlags.IGNORE_IF_EMPTY;
            }

            // Analyze firmware version dependency
            if (!string.IsNullOrWhiteSpace(a_firmwareVersionDependency))
            {
                // A dependency lists versions separated by commas; the entry only applies when one
                // of them matches the requested version, ignoring case.
                bool isApplicable = false;
                foreach (string version in a_firmwareVersionDependency.Split(new char[] { ',' }, 
                    StringSplitOptions.RemoveEmptyEntries))
                {
                    // A non-empty dependency with no match returns null, which tells the caller to
                    // skip this entry.
                    if (version.Trim().Equals(a_firmwareVersion, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isApplicable = true;
                        break; // break since we found the required version
                    }
                }

                // If parameter does not match current version -> skip
                if (!isApplicable)
                    return null;
            }

            // Constraints are met, create a new instance  
            return new ParameterMappingEntry(a_oracleParameterId, a_trovisViewParameterId, parameterFlags, a_valueMapping);
        }

        /// <summary>
        /// Checks whether the passed flag is set by this entry.
        /// </summary>
        /// <param name="a_flag">The flag to check</param>
        /// <returns>
        /// True if the entry has the <paramref name="a_flag"/>.
        /// </returns>
        internal bool IsFlagSet(ParameterMappingEntryFlags a_flag) => (Flags & a_flag) == a_flag;
    }
}

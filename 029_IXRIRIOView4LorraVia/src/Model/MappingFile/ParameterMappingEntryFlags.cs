using System;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
    /// <summary>
    /// The flags of a <see cref="ParameterMappingEntry"/>, written in the mapping file as names
    /// separated by '|'.
    /// </summary>
    [Flags]
    public enum ParameterMappingEntryFlags
    {
        None = 0x00,

        /// <summary>
        /// The Oracle value is applied to the IXRIRIO View4 parameter.
        /// </summary>
        FEATURE_IMPORTED = 0x01,

        /// <summary>
        /// The IXRIRIO View4 value is exported to Oracle (not done by this add-on).
        /// </summary>
        FEATURE_EXPORTED = 0x02,

        /// <summary>
        /// The Oracle value is compared with the value of the IXRIRIO View4 parameter read from the device.
        /// </summary>
        Compare = 0x04,

        /// <summary>
        /// The Oracle value must not be empty.
        /// </summary>
        Required = 0x08,

        /// <summary>
        /// An empty Oracle value is not exported.
        /// </summary>
        IGNORE_IF_EMPTY = 0x10
    }
}

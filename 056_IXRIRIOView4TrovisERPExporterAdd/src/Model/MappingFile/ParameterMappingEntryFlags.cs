using System;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model.MappingFile
{
    /// <summary>
    /// Enumerates possible flags for a <see cref="ParameterMappingEntry"/>.
    /// </summary>
    [Flags]
    public enum ParameterMappingEntryFlags
    {
        /// <summary>
        /// No <see cref="ParameterMappingEntry"/> flags.
        /// </summary>
        None = 0x01,

        /// <summary>
        /// A flag that indicates that the ERP property value must be applied to the 
        /// TrovisView parameter to which it is mapped.
        /// </summary>
        Apply = 0x02,

        /// <summary>
        /// A flag that indicates that the ERP property value must be compared to the 
        /// TrovisView parameter to which it is mapped.
        /// </summary>
        Compare = 0x04,

        /// <summary>
        /// A flag that indicates that the mapping of the ERP property value must be checked.
        /// </summary>
        Recommended = 0x08,

        /// <summary>
        /// A flag that indicates that the mapping of the ERP property value is mandatory.
        /// </summary>
        Required = 0x10,

        /// <summary>
        /// A flag that indicates that the TrovisView parameter can be written; it plays no part in the export.
        /// </summary>
        Writable = 0x20
    }
}

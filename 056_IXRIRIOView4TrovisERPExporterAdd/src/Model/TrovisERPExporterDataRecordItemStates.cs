using System;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Model
{
    /// <summary>
    /// Enumerates possible <see cref="TrovisERPExporterDataRecordItem"/> states.
    /// </summary>
    [Flags]
    public enum TrovisERPExporterDataRecordItemStates
    {
        /// <summary>
        /// Unknown state.
        /// </summary>
        Unknown = 0x00,

        /// <summary>
        /// The data record item has valid content and is ready for export.
        /// </summary>
        ReadyForExport = 0x01,

        /// <summary>
        /// The apply content was manipulated by the user (user chose to skip missing mapping entry).
        /// </summary>
        Manipulated = 0x02 | ReadyForExport,

        /// <summary>
        /// The data record item must not be exported.
        /// </summary>
        NotExportable = 0x04,

        /// <summary>
        /// Indicates that the comparison failed.
        /// </summary>
        NotExportableDueToComparison = 0x08 | NotExportable,

        /// <summary>
        /// Indicates that there is a missing ERP related property.
        /// </summary>
        NotExportableDueToMissingERPPropertyValue = 0x10 | NotExportable,

        /// <summary>
        /// Indicates that there is a missing TrovisView parameter.
        /// </summary>
        NotExportableDueToMissingTV4Param = 0x20 | NotExportable,

        /// <summary>
        /// The data record item contains a warning.
        /// </summary>
        Warning = 0x40,

        /// <summary>
        /// Indicates that a comparison failed (at least one comparison item's values don't match).
        /// </summary>
        ComparisonFailed = 0x80 | Warning,

        /// <summary>
        /// The data record item is invalid.
        /// </summary>
        Error = 0x100,

        /// <summary>
        /// The data record item contains a missing mapping entry error.
        /// </summary>
        MissingMappingEntry = 0x200 | Error,

        /// <summary>
        /// The data record item contains a missing required ERP property error.
        /// </summary>
        MissingRequiredERPPropertyValue = 0x400 | Error,


        /// <summary>
        /// The data record item contains a missing required TV4 parameter value error.
        /// </summary>
        MissingRequiredTV4ParameterValue = 0x800 | Error,

        /// <summary>
        /// The data record item contains a parameter error e.g. if the entered value is not valid.
        /// </summary>
        TrovisViewParameterError = 0x1000 | Error,

        /// <summary>
        /// The TAG value is too long for the Long Tag field.
        /// </summary>
        TagToLongForLongTagError = 0x2000 | Error,

        /// <summary>
        /// The data record item contains a message.
        /// </summary>
        Message = 0x4000,

        /// <summary>
        /// Indicates that a recommendation failed (at least one recommendation item's values don't match).
        /// </summary>
        RecommendationFailed = 0x8000 | Message | ReadyForExport,

        /// <summary>
        /// State that represents a manipulated TAG value state.
        /// </summary>
        TagManipulated = 0x10000 | Message | ReadyForExport
    }
}

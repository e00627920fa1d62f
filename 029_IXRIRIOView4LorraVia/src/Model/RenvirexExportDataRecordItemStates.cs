using System;

namespace IXRIRIO.View4.LorraVia.Model
{
    /// <summary>
    /// The states of a <see cref="RenvirexExportDataRecordItem"/>; the bits ReadyForExport,
    /// NotExportable, Warning, Error and Message tell the kind, the others the reason.
    /// </summary>
    [Flags]
    public enum RenvirexExportDataRecordItemStates
    {
        Unknown = 0x00,
        ReadyForExport = 0x01,
        NotExportable = 0x04,
        NotExportableDueToComparison = 0x08 | NotExportable,
        NotExportableDueToMissingOracleParameterValue = 0x10 | NotExportable,
        NotExportableDueToMissingTV4Param = 0x20 | NotExportable,
        Warning = 0x40,
        ComparisonFailed = 0x80 | Warning,
        Error = 0x100,
        MissingRequiredOracleParameterValue = 0x400 | Error,
        TrovisViewParameterError = 0x1000 | Error,
        Message = 0x4000,
        TagManipulated = 0x10000 | Message | ReadyForExport
    }
}

/*
 * Carries an AsyncCommResult together with a version-conversion flag and an arbitrary Tag.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;

public record CAsyncCommunicationResult
{
    public AsyncCommResult Result;
    public bool VersionConverted;
    public object Tag;
}

/*
 * Read-only test header holding a name, a description and a Guid identifying the test.
 */
using System;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

public interface IHeaderData
{
    string Name { get; }
    string Description { get; }
    Guid IdentTest { get; }
}

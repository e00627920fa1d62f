using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The tests that use the settings (a static provider), among them the device detection over the
    /// emulator, run one after the other and alone, so that no other test's device traffic delays the
    /// detection's answers.
    /// </summary>
    [CollectionDefinition(SettingsTests.COLLECTION, DisableParallelization = true)]
    public class CSettingsCollection
    {
    }
}

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// How the views are to show a communication command that an add-on starts. The logic runs
    /// the command alike for every mode.
    /// </summary>
    public enum GUIModeHandling
    {
        Normal,
        None,
        NoChange,
        MODE_BAR,
        /// <summary>Shown as a step of a sequence that the add-on runs (the firmware update).</summary>
        EXECUTE,
        /// <summary>Run by an automated sequence (the test runs of an add-on) with no user at hand.</summary>
        AUTO
    }
}

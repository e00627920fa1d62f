namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// How the condition of an entry counts: UNDEFINED, the entry takes no condition; Independent,
    /// the entry's own condition decides whether it is shown (or, for entries that are not shown,
    /// whether it applies).
    /// </summary>
    public enum ConditionType
    {
        UNDEFINED,
        Independent,
    }
}

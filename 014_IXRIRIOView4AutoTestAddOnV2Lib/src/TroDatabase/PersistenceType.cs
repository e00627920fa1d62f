namespace IXRIRIO.TroDatabase
{
    /// <summary>
    /// Where a watched parameter's value is kept: with the project.
    /// </summary>
    public enum PersistenceType
    {
        Project
    }
}

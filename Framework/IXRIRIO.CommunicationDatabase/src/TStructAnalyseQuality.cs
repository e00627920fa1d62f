namespace IXRIRIO.CommunicationDatabase
{
    /// <summary>
    /// How hard the database searches for the cheapest set of commands: GOOD picks the command
    /// covering most of the wanted parameters, OPTIMAL the one with the least duration per covered
    /// parameter.
    /// </summary>
    public enum TStructAnalyseQuality
    {
        GOOD,
        OPTIMAL
    }
}

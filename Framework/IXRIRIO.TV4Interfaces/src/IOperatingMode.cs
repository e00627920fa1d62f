namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// What the program is doing, offered to the hooks through the additional value
    /// "OperatingMode": the running action and the current user level.
    /// </summary>
    public interface IOperatingMode
    {
        TTV4Action getAction();
        int getUserLevel();
    }
}

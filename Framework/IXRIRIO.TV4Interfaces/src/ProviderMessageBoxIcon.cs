namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxIcon
    {
        None,
        Error,
        Hand,
        Stop,
        Question,
        Exclamation,
        Warning,
        Information,
        Asterisk
    }
}

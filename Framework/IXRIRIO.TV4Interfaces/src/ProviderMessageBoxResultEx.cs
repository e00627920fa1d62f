namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxResultEx
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
        Button1,
        Button2,
        Button3
    }
}

namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxButtons
    {
        OK,
        OKCancel,
        AbortRetryIgnore,
        YesNoCancel,
        YesNo,
        RetryCancel
    }
}

namespace IXRIRIO.TV4Interfaces
{
    public enum ProviderMessageBoxDefaultButton
    {
        Button1,
        Button2,
        Button3
    }
}

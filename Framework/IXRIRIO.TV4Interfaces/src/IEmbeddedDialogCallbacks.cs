namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The program's side of an embedded dialog: the dialog reports how it was closed (Yes: its
    /// changes are taken, No: they are dropped).
    /// </summary>
    public interface IEmbeddedDialogCallbacks
    {
        void onClosed(ProviderMessageBoxResultEx a_result);
    }
}

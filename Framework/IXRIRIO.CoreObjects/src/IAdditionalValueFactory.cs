namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// An additional value that each caller of getAdditionalValue gets anew, for values that the
    /// caller sets up for itself and disposes (e.g. the EasyCommunicationAdapter).
    /// </summary>
    public interface IAdditionalValueFactory
    {
        object createValue();
    }
}

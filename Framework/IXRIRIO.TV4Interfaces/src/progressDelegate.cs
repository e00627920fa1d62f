using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Progress of a screen module's read or write: the items done so far (out of its
    /// getReadItemCount or getWriteItemCount), the error of the last one and a text to show.
    /// </summary>
    public delegate void progressDelegate(int a_nProgress, TParameterErrorInfo a_error, string a_strText);
}

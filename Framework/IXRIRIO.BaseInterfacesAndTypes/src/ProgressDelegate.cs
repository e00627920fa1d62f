using IXRIRIO.PureBaseTools;

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Called during reads and writes; setting cancel in the arguments stops the operation.
    /// </summary>
    public delegate void ProgressDelegate(object a_sender, CProgressEventArgs a_args);
}

namespace IXRIRIO.BaseInterfacesAndTypes
{
    /// <summary>
    /// Asks the user for the password the communication server wants; the handler sets
    /// a_args.password, null when the user declines.
    /// </summary>
    public delegate void RequestPasswordDelegate(object a_sender, CPasswordRequestEventArgs a_args);
}

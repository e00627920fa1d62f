namespace IXRIRIO.TV4Interfaces
{
    public delegate void WriteResultEventHandler(object a_Sender, IWriteItemEventArg a_EventArgs);
}

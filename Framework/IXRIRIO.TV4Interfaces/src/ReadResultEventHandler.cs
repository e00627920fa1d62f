namespace IXRIRIO.TV4Interfaces
{
    public delegate void ReadResultEventHandler(object a_Sender, IReadItemEventArg a_ReadEventArgs);
}

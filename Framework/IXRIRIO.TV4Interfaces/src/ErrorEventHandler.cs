namespace IXRIRIO.TV4Interfaces
{
    public delegate void ErrorEventHandler(object a_Sender, IErrorEventArg a_EventArgs);
}

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Called when an asynchronous communication job has ended.
    /// </summary>
    public delegate void asyncCommunicationDelegate(AsyncCommResult a_result, bool a_bVersionConverted, object a_tag);
}

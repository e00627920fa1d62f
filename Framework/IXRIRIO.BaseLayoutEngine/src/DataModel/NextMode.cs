namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// How a wizard page goes on: No waits for the user's Next, Yes moves on by itself as soon as
    /// the page allows moving next.
    /// </summary>
    public enum NextMode
    {
        No,
        Yes,
    }
}

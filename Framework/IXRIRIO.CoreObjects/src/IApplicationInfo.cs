namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// What the program hands the device hooks and screen modules.
    /// </summary>
    public interface IApplicationInfo
    {
        string applicationTitle { get; }
        string language { get; }
        bool isInlineEditRequired { get; }
        IBaseDatabase getDatabase();
        object getAdditionalValue(string a_strKey);
        void setAdditionalValue(string a_strKey, object a_value);
    }
}

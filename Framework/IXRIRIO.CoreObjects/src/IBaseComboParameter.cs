namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A selection parameter: its values and names come from a user table.
    /// </summary>
    public interface IBaseComboParameter : IBaseParameter
    {
        IBaseUserTable getLinkedTable();
        string getValueColumn();
        string getNameColumn();
    }
}

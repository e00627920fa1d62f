namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The link of a parameter to the object it describes (a medium, a tank, ...): the parameters
    /// of one object share the group name that column ObjectGroup of table "_Parameters" gives;
    /// a parameter of no object has an empty one.
    /// </summary>
    public class CObjectParameterLink
    {
        public CObjectParameterLink(string a_strGroupName)
        {
            groupName = a_strGroupName;
        }

        public string groupName { get; }
    }
}

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A table of value/name entries that combo parameters are linked to.
    /// </summary>
    public interface IBaseUserTable
    {
        /// <summary>
        /// The names of the entries the parameter may take (limited by the range string).
        /// </summary>
        string[] getCurrentNameColumn(int a_nParameterId, string a_strValueColumn, string a_strNameColumn, string a_strRange);

        /// <summary>
        /// The icon indices of the entries the parameter may take.
        /// </summary>
        int[] getAllIcons(int a_nParameterId);

        /// <summary>
        /// The value of the entry at the index among those the parameter may take.
        /// </summary>
        double getValueForIndex(int a_nParameterId, string a_strValueColumn, int a_nIndex);
    }
}

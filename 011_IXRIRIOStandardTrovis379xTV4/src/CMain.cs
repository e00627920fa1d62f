namespace IXRIRIO.StandardTrovis379x_TV4
{
    using System.Collections.Generic;
    using IXRIRIO.CoreObjects;

    /// <summary>
    /// Standard note sheets of type TV4 in conjunction with a Trovis 379x electronic positioner.
    /// </summary>
    public class CMain
    {
        /// <summary>
        /// Should return default for regulation mode.
        /// </summary>
        /// <param name="a_list">List containing tree items with note sheet properties listed in sequence 0-5.</param>
        /// <param name="a_info">Application info of the caller.</param>
        /// <returns>The regulation mode of item 5 if connection type equals actuator type and both signal functions are equal, otherwise the regulation mode of item 4.</returns>
        public static string getDefaultRegulationModeSecondModule(IList<ITreeItem> a_list, IApplicationInfo a_info)
        {
            // Reads by position only: a_list must hold at least six items in this fixed order, or
            // indexing throws. a_info is never read.
            int intConnectionType = a_list[0].intValue;
            int intActuatorType = a_list[1].intValue;
            int intSignalFunction_a = a_list[2].intValue;
            int intSignalFunction_b = a_list[3].intValue;
            int intRegulationMode = a_list[4].intValue;
            // Both pairs must match; a matching connection and actuator type alone still keeps
            // item 4.
            if (intConnectionType == intActuatorType && intSignalFunction_a == intSignalFunction_b)
            {
                intRegulationMode = a_list[5].intValue;
            }

            // Returned as the decimal text of the chosen integer, for example 3 becomes "3".
            return intRegulationMode.ToString();
        }
    }
}

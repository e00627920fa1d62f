namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    /// <summary>
    /// similar to CTrendViewParamterInfo 
    /// </summary>
    public class CDiagramParameter
    {
        /// <summary>
        /// Paramter "SIF-Bezeichnung" specifies one parameter which parameters are used to contains measurment-data that will be visualize in a DiagramPresenterSIF
        /// </summary>
        public int objectParameterID { get; private set; }
        /// <summary>
        /// The colour is stored as an integer as given; no format is enforced here.
        /// </summary>
        public int color { get; private set; }
        public CDataDescriptor descriptor { get; private set; }

        // Visu-infos:
        public enum ParameterDefaultAssignement
        {
            Assigned,
            Unassigned
        }
        public ParameterDefaultAssignement defaultAssignement { get; set; }
        public bool isDefaultVisible { get; set; }
        /// <summary>
        /// This is a raw-value factor kept per parameter; it is not applied inside this class.
        /// </summary>
        public int factorRawValue { get; private set; }

        public CDiagramParameter(int a_nID, CDataDescriptor a_descriptor, int a_nColor, int a_nFactorRawValue)
        {
            objectParameterID = a_nID;
            descriptor = a_descriptor;
            color = a_nColor;
            factorRawValue = a_nFactorRawValue;
        }
    }


}

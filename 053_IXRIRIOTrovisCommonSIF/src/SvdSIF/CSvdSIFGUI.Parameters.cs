using System;
using System.Globalization;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisCommonSIF.SvdSIF
{
    public partial class CSvdSIFGUI
    {
        /// <summary>
        /// Stores the user's choice in the screen's parameter (as text in invariant form).
        /// </summary>
        private void setParameter(ITreeItem a_parameter, object a_value)
        {
            a_parameter.Value = Convert.ToString(a_value, CultureInfo.InvariantCulture);
            if (a_parameter is IBaseParameter parameter)
            {
                parameter.parameterSource = TParameterDataSource.userAction;
            }
        }
    }
}

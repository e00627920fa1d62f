using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Value parameter of the program: its value is edited by the dialog the GUI sets as editDelegate.
     **/
    public class CTV4ValueParameter : CValueParameter
    {
        public delegate CSimpleEditActionResult editParameterDelegate(CValueParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

        /// <summary>
        /// Edit dialog of the GUI; without one the value is not edited.
        /// </summary>
        public static editParameterDelegate editDelegate { get; set; }

        public CTV4ValueParameter(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        /// <summary>
        /// A value parameter that the module database does not hold (one that an add-on serves),
        /// made from its properties as from a row of table "_Parameters".
        /// </summary>
        public static CTV4ValueParameter createVirtual(CBaseDatabase a_database, int a_nId, string a_strName, string a_strComment, string a_strHelp, string a_strUnit, int a_nDecimals, double a_dMin, double a_dMax, double a_dDefault, string a_strCommunicationItem)
        {
            CTurboDataTable table = CVirtualParameterRow.create(("Name", a_strName), ("Comment", a_strComment), ("Help", a_strHelp), ("Unit", a_strUnit),
                ("Decimals", a_nDecimals.ToString(CultureInfo.InvariantCulture)), ("Min", a_dMin.ToString("R", CultureInfo.InvariantCulture)),
                ("Max", a_dMax.ToString("R", CultureInfo.InvariantCulture)), ("Default", a_dDefault.ToString("R", CultureInfo.InvariantCulture)), ("CommunicationItem", a_strCommunicationItem));
            CTV4ValueParameter parameter = new CTV4ValueParameter(a_database, a_nId);
            parameter.load(table, 0);
            return parameter;
        }

        protected override CSimpleEditActionResult editValue(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations)
        {
            if (editDelegate == null) {
                return CSimpleEditActionResult.DoNotProcess;
            }
            return editDelegate(this, a_treeNode, a_delayedOperations);
        }
    }
}

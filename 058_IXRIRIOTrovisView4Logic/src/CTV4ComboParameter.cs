using System.Collections.Generic;
using System.Globalization;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Combo parameter of the program: its value is edited by the dialog the GUI sets as editDelegate.
     **/
    public class CTV4ComboParameter : CComboParameter
    {
        public delegate CSimpleEditActionResult editParameterDelegate(CComboParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

        /// <summary>
        /// Edit dialog of the GUI; without one the value is not edited.
        /// </summary>
        public static editParameterDelegate editDelegate { get; set; }

        public CTV4ComboParameter(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        /// <summary>
        /// A combo parameter that the module database does not hold (one that an add-on serves),
        /// whose choices are the rows (Value, Name) of the user table of that name.
        /// </summary>
        public static CTV4ComboParameter createVirtual(CBaseDatabase a_database, int a_nId, string a_strName, string a_strComment, string a_strHelp, string a_strUnit, double a_dDefault, string a_strCommunicationItem, string a_strTable)
        {
            CTV4ComboParameter parameter = new CTV4ComboParameter(a_database, a_nId);
            parameter.load(CVirtualParameterRow.create(("Name", a_strName), ("Comment", a_strComment), ("Help", a_strHelp), ("Unit", a_strUnit),
                ("Default", a_dDefault.ToString("R", CultureInfo.InvariantCulture)), ("CommunicationItem", a_strCommunicationItem), ("Table", a_strTable)), 0);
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

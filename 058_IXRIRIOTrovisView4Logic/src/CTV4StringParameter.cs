using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief String parameter of the program: its value is edited by the dialog the GUI sets as editDelegate.
     **/
    public class CTV4StringParameter : CStringParameter
    {
        public delegate CSimpleEditActionResult editParameterDelegate(CStringParameter a_Parameter, IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

        /// <summary>
        /// Edit dialog of the GUI; without one the value is not edited.
        /// </summary>
        public static editParameterDelegate editDelegate { get; set; }

        public CTV4StringParameter(CBaseDatabase a_database, int a_nId)
            : base(a_database, a_nId)
        {
        }

        /// <summary>
        /// A string parameter that the module database does not hold (one that an add-on serves).
        /// </summary>
        public static CTV4StringParameter createVirtual(CBaseDatabase a_database, int a_nId, string a_strName, string a_strComment, string a_strHelp, string a_strUnit, string a_strDefault, string a_strCommunicationItem)
        {
            CTV4StringParameter parameter = new CTV4StringParameter(a_database, a_nId);
            parameter.load(CVirtualParameterRow.create(("Name", a_strName), ("Comment", a_strComment), ("Help", a_strHelp), ("Unit", a_strUnit),
                ("Default", a_strDefault), ("CommunicationItem", a_strCommunicationItem)), 0);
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

using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A node of the module tree that shows a parameter (Type PAR); a parameter may appear in
    /// several nodes.
    /// </summary>
    public class CParameterTreeNode : CBaseTreeNode
    {
        public CParameterTreeNode(CBaseDatabase a_database, int a_nId, CBaseParameter a_parameter)
            : base(a_database, a_nId)
        {
            parameter = a_parameter;
        }

        public CBaseParameter parameter { get; }

        public override TTreeItemTypes treeItemType
        {
            get { return TTreeItemTypes.cParameter; }
        }

        public override IBaseParameter treeItemParameter
        {
            get { return parameter; }
        }

        public override IEnumerable<IBaseParameter> treeItemParameters
        {
            // The node lists the parameter's elements.
            get { return parameter.elements; }
        }

        public override string help
        {
            // An empty parameter help falls back to the help of the node.
            get { return parameter.help.Length > 0 ? parameter.help : base.help; }
        }

        public override bool isItemReadable
        {
            // The node's own read flag must also be set for the item to count as readable.
            get { return parameter.isReadable && readFlag; }
        }

        public override bool isItemWriteable
        {
            get { return parameter.isWriteable; }
        }

        public override bool isItemLocked
        {
            // The item is locked when the user level is below the parameter's write level or its
            // flags make it read only. Being writeable does not check the user level.
            get { return database.userLevel < parameter.writeLevel || parameter.isReadOnlyByFlags; }
        }

        protected override bool isItemHidden
        {
            get { return parameter.isHiddenByFlags; }
        }

        public override bool hasErrorMessage
        {
            get { return parameter.errorMessage.Length > 0; }
        }

        public override bool isInvalid
        {
            get { return parameter.invalidFlag; }
        }
    }
}

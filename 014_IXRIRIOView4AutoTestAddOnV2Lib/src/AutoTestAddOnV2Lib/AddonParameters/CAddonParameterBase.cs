/*
 * Base class for add-on parameters that place a virtual parameter node in the tree under
 * ParentTreeNode by calling ApplicationRemoteControl. A subclass fills the init-only descriptive
 * properties (Name, limits, default, flags, DesiredParameterID) and then calls one of the three
 * Setup methods, which creates a value, string or combo parameter and stores the node in
 * TV4TreeNode. OnValueSet and any code that reads TV4TreeNode rely on that node, so a Setup call
 * must come first.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters
{
    internal abstract class CAddonParameterBase
    {
        /// <summary>
        /// Only stores the three collaborators; no tree node exists until a Setup method runs.
        /// </summary>
        protected CAddonParameterBase(IBaseDatabase a_Database, IApplicationRemoteControl a_ApplicationRemoteControl, ITV4DirectoryTreeNode a_ParentTreeNode)
        {
            Database = a_Database;
            ApplicationRemoteControl = a_ApplicationRemoteControl;
            ParentTreeNode = a_ParentTreeNode;
        }

        protected IBaseDatabase Database { get; init; }

        protected IApplicationRemoteControl ApplicationRemoteControl { get; init; }

        protected ITV4DirectoryTreeNode ParentTreeNode { get; init; }

        /// <summary>
        /// Null until SetupValueParameter, SetupStringParameter or SetupComboParameter assigns it,
        /// so OnValueSet called earlier throws a NullReferenceException.
        /// </summary>
        public ITV4TreeNode TV4TreeNode { get; protected set; }

        public int DesiredParameterID { get; init; }

        public string Name { get; init; }

        public string ShortName { get; init; }

        public string Comment { get; init; }

        public string Edit { get; init; }

        public string Unit { get; init; }

        public double MinValue { get; init; }

        public double MaxValue { get; init; }

        public double DefaultValue { get; init; }

        public string CommunicationID { get; init; }

        public TTreeItemFlags TreeItemFlags { get; init; }

        public static readonly int ADDON_PARAMETER_ID_OFFSET = 0x9000;

        /// <summary>
        /// The choices of a parameter that switches something off (0) or on (1).
        /// </summary>
        protected static readonly IList<CVirtualComboEntry> OFF_ON = new[] { new CVirtualComboEntry("Off", 0), new CVirtualComboEntry("On", 1) };

        /// <summary>
        /// Runs the action with the parameter's value each time it is set (by the user or a test
        /// step); call it after the Setup method.
        /// </summary>
        protected void OnValueSet(Action<string> a_Action)
        {
            // Each call adds one more handler, and none are removed here, so calling this twice
            // runs the action twice per change.
            TV4TreeNode.treeItemParameter.parameterValueChangedEvent += (a_Parameter, a_Args) => a_Action(a_Parameter.Value);
        }

        /// <summary>
        /// The value as a whole number (0 for a value that is none).
        /// </summary>
        protected static int ToInt(string a_strValue)
        {
            // Parses with the invariant culture and truncates toward zero: "3.7" gives 3, "-2.9"
            // gives -2 and "1e3" gives 1000. NumberStyles.Float does not allow thousands
            // separators, so "1,5" fails to parse and gives 0, as do null and "abc".
            return double.TryParse(a_strValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double dValue) ? (int)dValue : 0;
        }

        /// <summary>
        /// Passes every descriptive property, including Edit, in the order
        /// createVirtualValueParameter expects, with DesiredParameterID last.
        /// </summary>
        protected void SetupValueParameter()
        {
            TV4TreeNode = ApplicationRemoteControl.createVirtualValueParameter(
                Name,
                ParentTreeNode,
                TreeItemFlags,
                ShortName,
                Comment,
                Edit,
                Unit,
                MinValue,
                MaxValue,
                DefaultValue,
                CommunicationID,
                DesiredParameterID);
        }
        /// <summary>
        /// The default is handed over as text (0.0 becomes "0"), and Edit is not passed.
        /// </summary>
        protected void SetupStringParameter()
        {
            TV4TreeNode = ApplicationRemoteControl.createVirtualStringParameter(
                    Name,
                    ParentTreeNode,
                    TreeItemFlags,
                    ShortName,
                    Comment,
                    Unit,
                    MinValue,
                    MaxValue,
                    DefaultValue.ToString(),
                    CommunicationID,
                    DesiredParameterID);
            // Clears the value straight after creation, so a string parameter starts empty
            // whatever DefaultValue says.
            TV4TreeNode.treeItemParameter.Value = "";
        }
        /// <summary>
        /// a_Options supplies the entries the user can pick, for example OFF_ON for a two-state
        /// switch; Edit is not passed here either.
        /// </summary>
        protected void SetupComboParameter(IList<CVirtualComboEntry> a_Options)
        {
            TV4TreeNode = this.ApplicationRemoteControl.createVirtualComboParameter(
                    Name,
                    this.ParentTreeNode,
                    TreeItemFlags,
                    ShortName,
                    Comment,
                    Unit,
                    MinValue,
                    MaxValue,
                    DefaultValue,
                    CommunicationID,
                    a_Options,
                    DesiredParameterID);
        }
    }

}

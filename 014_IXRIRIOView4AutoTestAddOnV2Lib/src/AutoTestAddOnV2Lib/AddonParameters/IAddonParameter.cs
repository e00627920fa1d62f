/*
 * Declares the read-only description of one add-on parameter: its ID, names, comment, edit and
 * unit text, a double-valued range with a default, a communication ID and tree-item flags.
 */
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters;

/// <summary>
/// Interface for defining method signatures of AddOnParamters object
/// </summary>
internal interface IAddonParameter
{
    int DesiredParameterID { get; }
    string Name { get; }
    string ShortName { get; }
    string Comment { get; }
    string Edit { get; }
    string Unit { get; }
    double MinValue { get; }
    double MaxValue { get; }
    double DefaultValue { get; }
    string CommunicationID { get; }
    TTreeItemFlags TreeItemFlags { get; }
}

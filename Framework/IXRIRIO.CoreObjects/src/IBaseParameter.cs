using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A parameter of the module database.
    /// </summary>
    public interface IBaseParameter : ITreeItem
    {
        int id { get; }
        string name { get; }
        string shortName { get; }
        string unit { get; }
        string comment { get; }
        int iconIndex { get; }

        /// <summary>The node of the current tree that shows the parameter; null when none.</summary>
        IBaseTreeNode currentTreeNode { get; }

        /// <summary>The parameter starts an action in the device when written.</summary>
        bool actionFlag { get; }

        /// <summary>The parameter is executed (a command), not edited.</summary>
        bool executeFlag { get; }

        /// <summary>The parameter only informs.</summary>
        bool infoFlag { get; }

        /// <summary>The value is invalid.</summary>
        bool invalidFlag { get; }

        /// <summary>The value lies above the upper limit of its range.</summary>
        bool upperLimitFlag { get; }

        /// <summary>The value lies below the lower limit of its range.</summary>
        bool lowerLimitFlag { get; }

        /// <summary>The raw value.</summary>
        string Value { get; set; }

        double doubleValue { get; set; }
        int intValue { get; set; }

        /// <summary>True when the value was changed since it was loaded or read.</summary>
        bool modifiedFlag { get; set; }

        /// <summary>Sets the value to its default.</summary>
        void loadDefault();
        string defaultValue { get; }
        string communicationItem { get; }
        string errorMessage { get; set; }
        TParameterDataSource parameterSource { get; set; }
        double minValue { get; }
        double maxValue { get; }

        /// <summary>The answer of the range hook; "" without one.</summary>
        string rangeString { get; }

        /// <summary>The parameter is read from or written to the device (it has a communication item).</summary>
        bool hasCommunicationEntries { get; }

        /// <summary>The default value is the one of the database, no hook computes it.</summary>
        bool isDefaultValueConst { get; }

        /// <summary>
        /// The parameters that take part in the action ("READ", "WRITE") when this parameter does
        /// (see IBaseTreeTable.getDependentParameters).
        /// </summary>
        IEnumerable<IBaseParameter> getDependentParameters(string a_strAction, TDependencyResolveFlags a_flags);

        /// <summary>
        /// The raw value of a shown one, without storing it; throws an ArgumentException for a text
        /// the parameter does not take.
        /// </summary>
        string getRawFromProcessed(string a_strProcessed);

        /// <summary>
        /// The parameters that the hooks of this parameter name (directly).
        /// </summary>
        IEnumerable<IBaseParameter> getDirectCommunicationDependetParameters();

        /// <summary>
        /// Sets the shown value and the source of the value in one step.
        /// </summary>
        void setValueAndParameterSource(string a_strValue, TParameterDataSource a_source);

        /// <summary>The value as shown to the user.</summary>
        string getProcessed();

        /// <summary>A raw value as shown to the user, with the number behind it (NaN for texts).</summary>
        TConvertInResult getProcessedFromRaw(string a_strRaw);

        /// <summary>
        /// The text of a column of the parameter's row in "_Parameters"; "" gives the value, null
        /// a column the row does not have.
        /// </summary>
        string getValue(string a_strColumn);

        /// <summary>Sets the value from its shown form.</summary>
        void setProcessed(string a_strValue);

        /// <summary>
        /// Runs the parameter's post-edit hook (after its value was edited); false when the hook
        /// refused the value.
        /// </summary>
        bool postEdit(IList<IDelayedOperation> a_delayedOperations);

        /// <summary>Runs the parameter's post-read hook, as after a read from the device.</summary>
        CSimpleActionResult postRead(IList<IDelayedOperation> a_delayedOperations);

        event TParameterValueChangedDelegate parameterValueChangedEvent;

        /// <summary>Raised when the flags of the parameter change.</summary>
        event TParameterValueChangedDelegate parameterFlagsChangedEvent;
    }
}

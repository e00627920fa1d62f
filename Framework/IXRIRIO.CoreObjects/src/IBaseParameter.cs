namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A parameter of the module database.
    /// </summary>
    public interface IBaseParameter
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

        /// <summary>The value as shown to the user.</summary>
        string getProcessed();

        /// <summary>Sets the value from its shown form.</summary>
        void setProcessed(string a_strValue);

        event TParameterValueChangedDelegate parameterValueChangedEvent;
    }
}

using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A directory of the module database; it may name a screen module (SIF).
    /// </summary>
    public interface IBaseDirectory : ITreeItem
    {
        string name { get; }

        /// <summary>The shown name in the current language; kept when set only for an editable name.</summary>
        string currentLanguageName { get; set; }
        IBaseDatabase database { get; }
        bool hasSIF { get; }
        string SIFClassName { get; }
        string SIFAssemblyName { get; }

        /// <summary>The directory holds parameters the user chose (they may be copied into it).</summary>
        bool individualFlag { get; }

        /// <summary>The node of the current tree that shows the directory; null when none does.</summary>
        IBaseTreeNode currentTreeNode { get; }

        /// <summary>
        /// The parameters of the directory that take part in the action ("READ", "WRITE"; see
        /// IBaseTreeTable.getDependentParameters).
        /// </summary>
        IEnumerable<IBaseParameter> getDependentParameters(string a_strAction, TDependencyResolveFlags a_flags);

        event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;
    }
}

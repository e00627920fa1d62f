namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// A module node of the module tree.
    /// </summary>
    public class CModuleItem
    {
        /// <summary>
        /// Mark appended to moduleName when the module lacks the chosen language.
        /// </summary>
        public const string LANGUAGE_NOT_SUPPORTED_MARK = "*";

        /// <summary>
        /// The name shown in the tree.
        /// </summary>
        public string moduleName { get; set; }

        /// <summary>
        /// The key of the module on the command line ("/db moduleKey").
        /// </summary>
        public string moduleKey { get; set; }

        /// <summary>
        /// The translated module name without the mark for a missing language (for link names).
        /// </summary>
        public string moduleNameTranslated
        {
            get { return moduleName == null ? "" : moduleName.TrimEnd(LANGUAGE_NOT_SUPPORTED_MARK[0]); }
        }

        public override string ToString()
        {
            return moduleName;
        }
    }
}

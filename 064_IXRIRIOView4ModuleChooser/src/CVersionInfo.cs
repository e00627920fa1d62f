namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// A version node of the module tree: a version of a module database (table "_Versions").
    /// </summary>
    public class CVersionInfo
    {
        public int version { get; set; }

        public string translatedVersionName { get; set; }

        /// <summary>
        /// Unreleased versions are offered by beta builds only.
        /// </summary>
        public bool isReleased { get; set; }

        public override string ToString()
        {
            return translatedVersionName;
        }
    }
}

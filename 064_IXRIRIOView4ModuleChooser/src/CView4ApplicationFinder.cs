using System;

namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// Finds the program file that opens the modules of a family.
    /// </summary>
    public static class CView4ApplicationFinder
    {
        /// <summary>
        /// All families are served by the program that runs the chooser, so this is the file of
        /// the running program.
        /// </summary>
        public static string getView4ApplicationPath(string a_strFamily)
        {
            return Environment.ProcessPath;
        }
    }
}

/*
 * Provides one shared directory type for trend viewer entries that reports every print,
 * visibility, search, navigation, clipboard, drag-and-drop and delete capability as disabled. The
 * static constructor creates the single instance before the type is first used, and the private
 * constructor stops other code from making more. Callers reach that instance through singelton.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    internal class CTrendViewerDirectoryType : IDirectoryType
    {
        /*
         * PUBLIC MEMBERS
         */
        static CTrendViewerDirectoryType ()
        {
            // This runs once, before any member is first touched, so singelton is already set when
            // it is read.
            singelton = new CTrendViewerDirectoryType();
        }

        /*
         * PRIVATE MEMBERS
         */
        private CTrendViewerDirectoryType ()
        {
        }


        /*
         * PROPERTIES
         */

        internal static IDirectoryType singelton { get; set; }


        #region IDirectoryType implementation

        public bool isPrintable          { get { return false; } }
        public bool isVisibleInNormalTree{ get { return false; } }
        public bool isSearchable         { get { return false; } }

        /// <summary>
        /// Nothing in this class assigns either folder image, so both keep their default null.
        /// </summary>
        public object closedFolderImage { get; private set; }

        public object openFolderImage   { get; private set; }
        #endregion


        #region ITreeItemType implementation
        public bool isInNavigation           { get { return false; } }
        public bool isDragAndDropMoveAllowed { get { return false; } }
        public bool isCutable                { get { return false; } }
        public bool isPasteable              { get { return false; } }
        public bool isDeleteable             { get { return false; } }
        #endregion
    }
}

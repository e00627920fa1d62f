using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /**
     * \brief Type of the directories of the module database: shown in the normal tree and in the
     * navigation, printable and searchable, not moved, cut, pasted or deleted by the user.
     **/
    public class CNormalDirectoryType : IDirectoryType
    {
        static CNormalDirectoryType()
        {
            singelton = new CNormalDirectoryType();
        }

        private CNormalDirectoryType()
        {
        }

        public static CNormalDirectoryType singelton { get; private set; }

        public bool isPrintable { get { return true; } }

        public bool isVisibleInNormalTree { get { return true; } }

        public bool isSearchable { get { return true; } }

        public bool isInNavigation { get { return true; } }

        public bool isDragAndDropMoveAllowed { get { return false; } }

        public bool isCutable { get { return false; } }

        public bool isPasteable { get { return false; } }

        public bool isDeleteable { get { return false; } }

        /// <summary>
        /// Image of a closed folder, set by the GUI.
        /// </summary>
        public object closedFolderImage { get; set; }

        /// <summary>
        /// Image of an open folder, set by the GUI.
        /// </summary>
        public object openFolderImage { get; set; }
    }
}

/*
 * Describes a directory kind through one shared instance with fixed answers: every flag is true
 * except visibility in the normal tree, and both folder images stay null until code in this
 * assembly sets them.
 */
namespace IXRIRIO.View4.UserTreeAddOn
{
    class CUserTreeDirectoryType : IXRIRIO.TV4Interfaces.IDirectoryType
    {
        /// <summary>
        /// Runs once before first use, so singelton is set before any caller can read it.
        /// </summary>
        static CUserTreeDirectoryType()
        {
            singelton = new CUserTreeDirectoryType();
        }

        /// <summary>
        /// Private, so instances come only from the static constructor.
        /// </summary>
        CUserTreeDirectoryType()
        {
        }

        internal static CUserTreeDirectoryType singelton { get; set; }

        public bool isPrintable { get { return true; } }

        public bool isVisibleInNormalTree { get { return false; } }

        public bool isSearchable { get { return true; } }

        public object closedFolderImage { get; internal set; }

        public object openFolderImage { get; internal set; }

        public bool isInNavigation { get { return true; } }

        public bool isDragAndDropMoveAllowed { get { return true; } }

        public bool isCutable { get { return true; } }

        public bool isPasteable { get { return true; } }

        public bool isDeleteable { get { return true; } }
    }
}

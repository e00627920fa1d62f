using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
    /// <summary>
    /// The directory type for the directories that contain the data
    /// </summary>
    internal class CEmulatorIOCommunicationDirectoryType : IDirectoryType
    {
        /// <summary>
        /// The constructor
        /// </summary>
        static CEmulatorIOCommunicationDirectoryType()
        {
            // Runs once, before the type is first used, so singelton is set before any caller
            // reads it; its setter is public, so other code can still replace this instance.
            singelton = new CEmulatorIOCommunicationDirectoryType();
        }


        /// <summary>
        /// The singelton.
        /// </summary>
        public static CEmulatorIOCommunicationDirectoryType singelton { get; set; }

        /// <summary>
        /// Private constructor.
        /// </summary>
        private CEmulatorIOCommunicationDirectoryType()
        { }

        #region IDirectoryType Members

        /// <summary>
        /// Is single element printable?
        /// </summary>
        public bool isPrintable
        {
            // The viewing flags here and below are constants, so every directory of this type is
            // printable, visible, searchable and in navigation.
            get { return true; }
        }

        /// <summary>
        /// Is directory visible in the normal tree?
        /// </summary>
        public bool isVisibleInNormalTree
        {
            get { return true; }
        }

        /// <summary>
        /// Is directory searchable?
        /// </summary>
        public bool isSearchable
        {
            get { return true; }
        }


        /// <summary>
        /// Is visible in navigation tree.
        /// </summary>
        public bool isInNavigation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Is drag and drop move allowed
        /// </summary>
        public bool isDragAndDropMoveAllowed
        {
            get
            {
                // Constant for every directory of this type, like cut, paste and delete below.
                return false;
            }
        }

        /// <summary>
        /// The image of a closed folder of this type.
        /// </summary>
        public Object closedFolderImage { get; set; }
        /// <summary>
        /// The image of an open folder of this type.
        /// </summary>
        public Object openFolderImage { get; set; }


        /// <summary>
        /// Can directory be cut?
        /// </summary>
        public bool isCutable
        {
            // Cut, paste and delete all return false, so no editing operation is offered for
            // directories of this type.
            get { return false; }
        }

        /// <summary>
        /// Can directory be pasted?
        /// </summary>
        public bool isPasteable
        {
            get { return false; }
        }

        /// <summary>
        /// Can directory be deleted?
        /// </summary>
        public bool isDeleteable
        {
            get { return false; }
        }

        #endregion
    }
}

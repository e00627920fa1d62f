namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// The kind of a directory: how it shows and what may be done with it.
    /// </summary>
    public interface IDirectoryType
    {
        bool isPrintable { get; }
        bool isVisibleInNormalTree { get; }
        bool isSearchable { get; }
        bool isInNavigation { get; }
        bool isDragAndDropMoveAllowed { get; }
        bool isCutable { get; }
        bool isPasteable { get; }
        bool isDeleteable { get; }

        /// <summary>Image of the closed folder (a GUI image object).</summary>
        object closedFolderImage { get; }

        /// <summary>Image of the open folder (a GUI image object).</summary>
        object openFolderImage { get; }
    }
}

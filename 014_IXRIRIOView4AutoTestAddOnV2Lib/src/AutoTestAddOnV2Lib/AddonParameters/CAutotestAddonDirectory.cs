using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.AddonParameters;

/// <summary>
/// The type of the add-on's folders in the program's tree (the add-on's parameters and the trend
/// viewer's): shown, printed and searched like the module's folders, never edited.
/// </summary>
public class CAutotestAddonDirectory : IDirectoryType
{
    public CAutotestAddonDirectory(object a_openFolderImage, object a_closedFolderImage)
    {
        openFolderImage = a_openFolderImage;
        closedFolderImage = a_closedFolderImage;
    }

    public object openFolderImage { get; }
    public object closedFolderImage { get; }
    public bool isPrintable => true;
    public bool isVisibleInNormalTree => true;
    public bool isSearchable => true;
    public bool isInNavigation => true;
    public bool isDragAndDropMoveAllowed => false;
    public bool isCutable => false;
    public bool isPasteable => false;
    public bool isDeleteable => false;
}

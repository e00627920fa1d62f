using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Images (GUI image objects) that show a parameter node's state.
    /// </summary>
    public interface ITV4ParameterImageProvider
    {
        object getParameterImage(IBaseTreeNode a_parameterTreeNode);
        object getParameterOverlayImage(IBaseTreeNode a_parameterTreeNode);
        object getDataSourceImage(IBaseTreeNode a_parameterTreeNode, bool a_bUseDeviceBusyIcon, out bool a_bDeviceBusyIcon);
        object getDataSourceOverlayImage(IBaseTreeNode a_parameterTreeNode);
        object getParameterValueImage(IBaseTreeNode a_parameterTreeNode);
    }
}

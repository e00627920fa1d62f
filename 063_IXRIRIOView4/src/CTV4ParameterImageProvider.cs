using System;
using System.Windows;
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4
{
  public class CTV4ParameterImageProvider : ITV4ParameterImageProvider
  {
    /// <summary>
    /// Milliseconds since the last device time during which a device or IO source shows the busy
    /// icon.
    /// </summary>
    internal const Int32 DEVICE_BUSY_ICON_DELAY = 750;

    public static CTV4ParameterImageProvider imgProvider
    {
      get { return m_singelton; }
    }

    /// <summary>
    /// The single instance; resDict must be set before any image lookup, because m_frameworkElement
    /// stays null until then.
    /// </summary>
    private static readonly CTV4ParameterImageProvider m_singelton = new CTV4ParameterImageProvider();

    private CTV4ParameterImageProvider()
    {
    }

    private FrameworkElement m_frameworkElement;
    public ResourceDictionary resDict
    {
      // Wraps the dictionary in a FrameworkElement so FindResource can search it.
      set { m_frameworkElement = new FrameworkElement { Resources = value }; }
    }

    public Object getParameterImage(IBaseTreeNode a_parameterTreeNode)
    {
      var parameterImageName = getParameterImageName(a_parameterTreeNode);
      ImageSource parImage = null;

      if (parameterImageName != null)
      { 
        // Resource keys are built as "parameter" + name + "Image", for example
        // "parameterLockImage".
        parImage = m_frameworkElement.FindResource("parameter" + parameterImageName + "Image") as ImageSource;
      }

      return parImage;
    }

    public Object getParameterOverlayImage(IBaseTreeNode a_parameterTreeNode)
    {
      var overlayImage = (ImageSource)null;
      if (a_parameterTreeNode.isInvalid)
        overlayImage = m_frameworkElement.FindResource("overlayXImage") as ImageSource;

      return overlayImage;
    }

    public Object getDataSourceImage(IBaseTreeNode a_parameterTreeNode, Boolean a_bUseDeviceBusyIcon, out Boolean a_bDeviceBusyIcon)
    {
      a_bDeviceBusyIcon = false;
      var dataSourceName = (string)null;
      // Maps the data source to a name used in the "dataSource" + name + "Image" key; constant
      // sources have no icon.
      switch (((ITV4Parameter)a_parameterTreeNode.treeItemParameter).parameterSource)
      {
        case TParameterDataSource.constant:
          dataSourceName = null;
          break;
        case TParameterDataSource.device:
          // The busy icon is shown only when asked for and the last device time is at most 750 ms
          // ago; at 800 ms the plain Device icon is used.
          if ((!a_bUseDeviceBusyIcon || (System.DateTime.Now - ((ITV4Parameter)a_parameterTreeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds > (double)DEVICE_BUSY_ICON_DELAY))
          {
            dataSourceName = "Device";
          }
          else
          {
            dataSourceName = "DeviceBusy";
            // Tells the caller a busy icon was returned.
            a_bDeviceBusyIcon = true;
          }
          break;
        case TParameterDataSource.userAction:
          dataSourceName = "Hand";
          break;
        case TParameterDataSource.file:
        case TParameterDataSource.combiFile:
          dataSourceName = "File";
          break;
        case TParameterDataSource.mempen:
          dataSourceName = "Mempen";
          break;
        case TParameterDataSource.io:
          if ((!a_bUseDeviceBusyIcon || (System.DateTime.Now - ((ITV4Parameter)a_parameterTreeNode.treeItemParameter).lastDeviceTime).TotalMilliseconds > (double)DEVICE_BUSY_ICON_DELAY))
          {
            dataSourceName = "IO";
          }
          else
          {
            dataSourceName = "IOBusy";
            a_bDeviceBusyIcon = true;
          }
          break;
        case TParameterDataSource.combiFileAndDevice:
          dataSourceName = "FromFileAndDevice";
          break;
        case TParameterDataSource.combiFileAndMempen:
          dataSourceName = "FromFileAndMempen";
          break;
        case TParameterDataSource.combiFileAndIO:
          dataSourceName = "FromFileAndIO";
          break;
        case TParameterDataSource.combiFileAndHand:
          dataSourceName = "FromFileAndHand";
          break;
      }
      if (dataSourceName == null)
        return null;

      // Returns null from "as" when the resource is not an ImageSource.
      return m_frameworkElement.FindResource("dataSource" + dataSourceName + "Image") as ImageSource;
    }

    public Object getDataSourceOverlayImage(IBaseTreeNode a_parameterTreeNode)
    {
      if (a_parameterTreeNode.hasErrorMessage)
        return m_frameworkElement.FindResource("errorImage") as ImageSource;
      return null;
    }

    public Object getParameterValueImage(IBaseTreeNode a_parameterTreeNode)
    {
      // The upper limit icon takes precedence over the lower limit icon, and both take precedence
      // over the indexed icon.
      if (a_parameterTreeNode.treeItemParameter.upperLimitFlag)
        return m_frameworkElement.FindResource("upperLimitImage") as ImageSource;
      if (a_parameterTreeNode.treeItemParameter.lowerLimitFlag)
        return m_frameworkElement.FindResource("lowerLimitImage") as ImageSource;

      // Processed before iconIndex is read, so that the index reflects the current state.
      a_parameterTreeNode.treeItemParameter.getProcessed();
      var imgIdx = a_parameterTreeNode.treeItemParameter.iconIndex;
      // A negative index means no icon.
      if (imgIdx < 0)
        return null;

      return CTV4IconManager.getImage(CProgramm.database.currentMainTable.getIconFilename(imgIdx), true);
    }

    /// <summary>
    /// Locked nodes: execute nodes show Action or Execute, and accessible ones show Lock. Info-only
    /// virtual nodes get no icon (null). Unlocked nodes are checked in order: action, execute,
    /// writeable, readable, otherwise Virtuell.
    /// </summary>
    internal String getParameterImageName(IBaseTreeNode a_treeNode)
    {
      var parameterImageName = (string)null;
      var parameter = a_treeNode.treeItemParameter;

      if (a_treeNode.isItemLocked)
      {
        if (parameter.executeFlag)
        {
          if (parameter.actionFlag)
            parameterImageName = "Action";
          else
            parameterImageName = "Execute";
        }
        else
        {
          if (a_treeNode.isItemReadable || a_treeNode.isItemWriteable)
            parameterImageName = "Lock";
          else
          {
            if (parameter.infoFlag)
            {
              parameterImageName = null;
            }
            else
            {
              parameterImageName = "LockedVirtuell";
            }
          }
        }
      }
      else
      {
        if (parameter.actionFlag)
        {
          parameterImageName = "Action";
        }
        else if (parameter.executeFlag)
        {
          parameterImageName = "EditExecute";
        }
        else if (a_treeNode.isItemWriteable)
        {
          parameterImageName = "Data";
        }
        else if (a_treeNode.isItemReadable)
        {
          // A read-only node shows Lock in online mode and EditNonWriteable otherwise.
          if (CProgramm.applicationControlManager.isOnlineMode)
            parameterImageName = "Lock";
          else
            parameterImageName = "EditNonWriteable";
        }
        else
        {
          parameterImageName = "Virtuell";
        }
      }

      return parameterImageName;
    }

  }
}

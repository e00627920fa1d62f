using System.Collections.Generic;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisGSM_TV4
{
  /// <summary>
  /// Entry point that shows the upload dialog modally over the main window and returns its dialog
  /// result as the action result.
  /// </summary>
  public class CMain
  {
    /// <summary>
    /// Ueberspielt eine Datei auf die Box
    /// </summary>
    /// <param name="a_params"></param>
    /// <param name="a_applicationInfo"></param>
    /// <param name="a_delayedOperations"></param>
    /// <returns></returns>
    public static CSimpleActionResult uploadFile(IList<ITreeItem> a_params,
      IApplicationInfo a_applicationInfo,
      IList<IDelayedOperation> a_delayedOperations)
    {
      CStaticLanguage.rm.setLanguage(a_applicationInfo.language);

      bool result = true;

      IEasyCommunicationAdapter communication =
        (IEasyCommunicationAdapter)a_applicationInfo.getAdditionalValue("EasyCommunicationAdapter");
      
      CUploadFileWindow uploadWindow = new CUploadFileWindow(communication,
        a_applicationInfo);

      uploadWindow.Owner = System.Windows.Application.Current.MainWindow;
      // ShowDialog gives false when the window closes without a DialogResult.
      result = uploadWindow.ShowDialog().Value;

      return (CSimpleActionResult)result;
    }
  }
}

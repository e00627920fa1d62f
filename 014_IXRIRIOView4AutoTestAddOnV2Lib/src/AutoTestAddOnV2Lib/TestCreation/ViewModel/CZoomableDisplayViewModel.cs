using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;

/// <summary>
/// One display image of a display check (reference or live) in the module's pixel size.
/// </summary>
public class CZoomableDisplayViewModel : NotificationObject
{
    private WriteableBitmap m_Display;

    public CZoomableDisplayViewModel(CModuleHardware a_ModuleHardware, int a_PixelBufferLength)
    {
        m_Display = new WriteableBitmap(a_ModuleHardware.DisplayWidth, a_ModuleHardware.DisplayHeight,
            a_ModuleHardware.DisplayDpiX, a_ModuleHardware.DisplayDpiY, PixelFormats.Bgr32, null);
    }

    public WriteableBitmap Display
    {
        get => m_Display;
        set
        {
            m_Display = value;
            OnPropertyChanged(nameof(Display));
        }
    }
}

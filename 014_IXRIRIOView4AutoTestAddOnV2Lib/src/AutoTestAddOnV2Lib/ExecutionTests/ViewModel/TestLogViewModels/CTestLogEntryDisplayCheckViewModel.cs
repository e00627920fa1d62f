/*
 * Shows one display-check log entry as two bitmaps: the stored reference image and the live
 * display captured when the entry was logged. The constructor reads the display geometry for the
 * current module from the add-on config and picks the reference that matches the entry's parameter
 * source. It then converts the reference bytes to pixels and paints both images. The live image
 * can mark pixels that differ from the reference inside the check areas, and either image can have
 * the check areas drawn over it. The three toggle properties repaint their image as soon as they
 * are set.
 */
using log4net;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Funktionstest;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.View.TestLogViews;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.ViewModel.TestLogViewModels
{
    public class CTestLogEntryDisplayCheckViewModel : CTestLogEntryViewModel
    {
        /// <summary>
        /// Reference chosen in the constructor by the entry's parameter source; its Areas drive
        /// both the comparison and the area overlays.
        /// </summary>
        private CDisplayCheckReference m_DisplayCheckReference;

        /// <summary>
        /// Defaults: the live image starts with differences highlighted and areas drawn, and the
        /// reference image starts without areas.
        /// </summary>
        private bool m_HighlightDifferences = true;
        private bool m_ShowAreasOnLive = true;
        private bool m_ShowAreasOnReference;

        private CProcessDisplay m_ProcessDisplay;
        private CZoomableDisplayViewModel m_ZoomableReferenceDisplayViewModel;
        private CZoomableDisplayViewModel m_ZoomableLiveDisplayViewModel;

        /// <summary>
        /// Live pixels captured with the log entry; drawLiveDisplay reads this array but does not
        /// write to it, so turning the highlight off brings back the plain image.
        /// </summary>
        private byte[] m_LastLiveDisplayPixels;

        private Int32Rect m_LiveDisplayRect;
        private Int32Rect m_ReferenceDisplayRect;
        private byte[] m_LiveDisplayPixelsFull;
        private WriteableBitmap m_LiveDisplay;
        private WriteableBitmap m_ReferenceDisplay;
        private byte[] m_ReferenceDisplayPixels;
        private byte[] m_ReferenceDisplayPixelsFull;

        /// <summary>
        /// DisplayWidth and DisplayHeight hold the scaled size for the view, while the Pixel fields
        /// hold the unscaled bitmap size.
        /// </summary>
        private int m_DisplayWidth;
        private int m_DisplayPixelWidth;
        private int m_DisplayHeight;
        private int m_DisplayPixelHeight;
        private int m_DisplayDpiX;
        private int m_DisplayDpiY;
        /// <summary>
        /// Configured row stride; it is multiplied by four when passed to WritePixels, which takes
        /// a stride in bytes, matching the four bytes of a Bgr32 pixel.
        /// </summary>
        private int m_DisplayStride;

        public bool HighlightDifferences
        {
            get
            {
                return m_HighlightDifferences;
            }

            // The setter has no equality check, so every assignment repaints the live image before
            // notifying, even when the value is unchanged.
            set
            {
                this.m_HighlightDifferences = value;
                drawLiveDisplay();
                this.OnPropertyChanged("HighlightDifferences");
            }
        }

        public bool ShowAreasOnLive
        {
            get
            {
                return m_ShowAreasOnLive;
            }

            set
            {
                this.m_ShowAreasOnLive = value;
                drawLiveDisplay();
                this.OnPropertyChanged("ShowAreasOnLive");
            }
        }

        public bool ShowAreasOnReference
        {
            get
            {
                return m_ShowAreasOnReference;
            }

            set
            {
                m_ShowAreasOnReference = value;
                drawReferenceDisplay();
                this.OnPropertyChanged("ShowAreasOnReference");
            }
        }

        /// <summary>
        /// Overrides the base defaults (no detail, width 320), so this entry offers a detail view
        /// with a minimum width of 600.
        /// </summary>
        public override bool HasDetail
        {
            get;
            set;
        } = true;

        public override int MinWidth
        {
            get;
            set;
        } = 600;

        public CZoomableDisplayViewModel ZoomableReferenceDisplayViewModel
        {
            get
            {
                return m_ZoomableReferenceDisplayViewModel;
            }

            set
            {
                m_ZoomableReferenceDisplayViewModel = value;
                OnPropertyChanged("ZoomableReferenceDisplayViewModel");
            }
        }

        public CZoomableDisplayViewModel ZoomableLiveDisplayViewModel
        {
            get
            {
                return m_ZoomableLiveDisplayViewModel;
            }

            set
            {
                m_ZoomableLiveDisplayViewModel = value;
                OnPropertyChanged("ZoomableLiveDisplayViewModel");
            }
        }

        public int DisplayWidth
        {
            get
            {
                return m_DisplayWidth;
            }

            set
            {
                m_DisplayWidth = value;
                OnPropertyChanged("DisplayWidth");
            }
        }

        public int DisplayHeight
        {
            get
            {
                return m_DisplayHeight;
            }

            set
            {
                m_DisplayHeight = value;
                OnPropertyChanged("DisplayHeight");
            }
        }

        /// <summary>
        /// Reads and writes go to the zoomable view model's bitmap, so this throws until the
        /// constructor has assigned ZoomableReferenceDisplayViewModel.
        /// </summary>
        public WriteableBitmap ReferenceDisplay
        {
            get
            {
                return this.m_ZoomableReferenceDisplayViewModel.Display;
            }

            set
            {
                this.m_ZoomableReferenceDisplayViewModel.Display = value;
            }
        }

        public WriteableBitmap LiveDisplay
        {
            get
            {
                return this.m_ZoomableLiveDisplayViewModel.Display;
            }

            set
            {
                this.m_ZoomableLiveDisplayViewModel.Display = value;
            }
        }

        public CTestLogEntryDisplayCheckViewModel(CLogEntryDisplayCheck a_LogEntry, ExecutionTests.View.TreeNode a_Parent)
            : base(a_LogEntry, a_Parent)
        {
            // The references are read from a CWatchParameterItem; any other parameter item type
            // ends construction with an ArgumentException.
            CWatchParameterItem parameterItem = a_LogEntry.ParameterItem as CWatchParameterItem;
            if (parameterItem == null)
                throw new System.ArgumentException("Pased parameter for log entry must be CWatchParameterItem");

            CTestExecutionControlUnit testExecutionControlUnit = a_LogEntry.ExecutionParameter.ExecutionContainerTest.TestExecutionControlUnit;
            IBaseDatabase database = testExecutionControlUnit.Database;
            // Display geometry comes from the add-on config entry for the module of the test's
            // database; a module without an entry raises CConfigException.
            CModuleHardware moduleHardware = CAddonConfig.Config.GetConfigForCurrentModule(database);

            if (moduleHardware == null)
                throw new CAddonConfig.CConfigException($"Misconfigured Display Settings for Module" +
                                           $" {database.moduleName} in ConfigFile {"AutoTestAddOnV2Config.xml"}");

            this.m_DisplayPixelWidth = moduleHardware.DisplayWidth;
            this.m_DisplayPixelHeight = moduleHardware.DisplayHeight;

            // The view size is the pixel size times DisplayScale. For example, 240 x 128 pixels at
            // scale 2 gives a 480 x 256 view, while the bitmaps stay 240 x 128.
            this.m_DisplayWidth = moduleHardware.DisplayWidth * moduleHardware.DisplayScale;
            this.m_DisplayHeight = moduleHardware.DisplayHeight * moduleHardware.DisplayScale;

            this.m_DisplayStride = moduleHardware.DisplayStride;
            this.m_DisplayDpiX = moduleHardware.DisplayDpiX;
            this.m_DisplayDpiY = moduleHardware.DisplayDpiY;

            this.m_ReferenceDisplayRect = new Int32Rect(0, 0, this.m_DisplayPixelWidth, this.m_DisplayPixelHeight);
            this.m_ReferenceDisplay = new WriteableBitmap(
                this.m_DisplayPixelWidth,
                this.m_DisplayPixelHeight,
                moduleHardware.DisplayDpiX,
                moduleHardware.DisplayDpiY,
                PixelFormats.Bgr32,
                null);

            this.m_LiveDisplayRect = new Int32Rect(0, 0, this.m_DisplayPixelWidth, this.m_DisplayPixelHeight);
            this.m_LiveDisplay = new WriteableBitmap(
                this.m_DisplayPixelWidth,
                this.m_DisplayPixelHeight,
                moduleHardware.DisplayDpiX,
                moduleHardware.DisplayDpiY,
                PixelFormats.Bgr32,
                null);

            // The display processor supplies the pixel buffer length used for every buffer below,
            // and it converts the stored reference bytes to pixels.
            this.m_ProcessDisplay = new CProcessDisplay(
                testExecutionControlUnit,
                moduleHardware.TreeNodeIds,
                moduleHardware.DisplayType);

            // These view models must exist before any drawing, because ReferenceDisplay and
            // LiveDisplay forward to their Display bitmaps.
            ZoomableReferenceDisplayViewModel = new CZoomableDisplayViewModel(
                moduleHardware,
                m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength);

            ZoomableLiveDisplayViewModel = new CZoomableDisplayViewModel(
                moduleHardware,
                m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength);

            // Pre, Active and Expected each select their own reference from the parameter item;
            // any other source throws.
            switch (a_LogEntry.ParameterSource)
            {
                case CLogEntryParameter.EParameterSource.Pre:
                    this.m_DisplayCheckReference = parameterItem.DisplayCheckReferencePre;
                    break;

                case CLogEntryParameter.EParameterSource.Active:
                    this.m_DisplayCheckReference = parameterItem.DisplayCheckReferenceActive;
                    break;

                case CLogEntryParameter.EParameterSource.Expected:
                    this.m_DisplayCheckReference = parameterItem.DisplayCheckReferenceExpected;
                    break;

                default:
                    throw new System.ArgumentException("No Parameter source defined for log entry, cannot get display check");
            }

            // Without stored display bytes the reference is an all-zero buffer of full length, so
            // comparison and drawing still get a buffer of the expected size.
            if (this.m_DisplayCheckReference.DisplayBytes != null)
            {
                this.m_ReferenceDisplayPixels =
                    m_ProcessDisplay.ParameterValuesToPixels.BytesToPixels(
                        this.m_DisplayCheckReference.DisplayBytes, System.DateTime.Now).Pixels;
            }
            else
            {
                this.m_ReferenceDisplayPixels = new byte[m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength];
            }

            this.m_ReferenceDisplayPixelsFull = new byte[m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength];

            m_LiveDisplayPixelsFull = new byte[m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength];

            // Both images are painted once here; after that, repaints happen only through the
            // three toggle properties.
            m_LastLiveDisplayPixels = a_LogEntry.DisplayPixelsAndBytes.Pixels;
            drawReferenceDisplay();
            drawLiveDisplay();
        }

        /// <summary>
        /// Called lazily by the base DetailView getter, which caches the result; the view binds to
        /// this view model.
        /// </summary>
        public override UserControl createDetailView()
        {
            CTestLogWatchParameterDetailView view = new CTestLogWatchParameterDetailView();
            view.DataContext = this;

            return view;
        }

        private void drawLiveDisplay()
        {
            // When highlighting, a copy is painted so the difference colour never reaches
            // m_LastLiveDisplayPixels; otherwise the stored array is written directly.
            byte[] displayPixels = HighlightDifferences ? (byte[])m_LastLiveDisplayPixels.Clone() : m_LastLiveDisplayPixels;

            byte[] pixelMask = null;
            if (HighlightDifferences)
            {
                // Compare receives the live and reference pixels, the check areas and the unscaled
                // size; only Item1 of its result is used, as a mask indexed like the pixel buffer.
                pixelMask = 
                    CDisplayComparer.Compare(
                        m_LastLiveDisplayPixels, 
                        m_ReferenceDisplayPixels, 
                        m_DisplayCheckReference.Areas,
                        this.m_DisplayPixelWidth,
                        this.m_DisplayPixelHeight).Item1;
            }

            if (HighlightDifferences && pixelMask != null)
            {
                // Steps through one Bgr32 pixel (four bytes) at a time and tests only the first
                // mask byte of each pixel; a non-zero byte marks that pixel as different.
                for (int i = 0; i < m_LastLiveDisplayPixels.Length; i += 4)
                {
                    if (pixelMask[i] != 0x00)
                    {
                        // The colour entries are written in reverse order, index 2 into the blue
                        // byte and index 0 into the red byte, because Bgr32 stores blue first.
                        displayPixels[i] = CDisplayCheckViewModel.DIFFERENCE_COLOR[2];
                        displayPixels[i + 1] = CDisplayCheckViewModel.DIFFERENCE_COLOR[1];
                        displayPixels[i + 2] = CDisplayCheckViewModel.DIFFERENCE_COLOR[0];
                        displayPixels[i + 3] = CDisplayCheckViewModel.DIFFERENCE_COLOR[2];
                    }
                }
            }

            try
            {
                // The bitmap stays locked while the areas are drawn, because the area method draws
                // on a locked bitmap; the finally block unlocks it even if writing or drawing
                // throws.
                LiveDisplay.Lock();
                // The full bitmap is overwritten first, so areas drawn by an earlier repaint
                // disappear when ShowAreasOnLive is turned off.
                LiveDisplay.WritePixels(this.m_LiveDisplayRect, displayPixels, m_DisplayStride * 4, 0);

                if (ShowAreasOnLive)
                {
                    foreach (CDisplayCheckArea area in m_DisplayCheckReference.Areas)
                    {
                        area.DrawAreaOnLockedWriteableBitmap(LiveDisplay);
                    }
                }
            }
            finally
            {
                LiveDisplay.Unlock();
            }
        }

        /// <summary>
        /// Follows the same pattern as drawLiveDisplay but without a comparison: it writes the
        /// stored reference pixels and draws the areas on top when ShowAreasOnReference is set.
        /// </summary>
        private void drawReferenceDisplay()
        {
            try
            {
                ReferenceDisplay.Lock();
                ReferenceDisplay.WritePixels(
                    this.m_ReferenceDisplayRect,
                    m_ReferenceDisplayPixels,
                    m_DisplayStride * 4,
                    0);
                if (ShowAreasOnReference)
                {
                    foreach (CDisplayCheckArea area in m_DisplayCheckReference.Areas)
                    {
                        area.DrawAreaOnLockedWriteableBitmap(ReferenceDisplay);
                    }
                }
            }
            finally
            {
                ReferenceDisplay.Unlock();
            }
        }
    }
}


/*
 * Drives a display-check editor: it reads a device display through CProcessDisplay, shows the live
 * frame beside a stored reference frame, and lets the user define check areas on the reference.
 * Live frames arrive through the OnDisplayRefresh event in LiveDisplayRefreshed, which keeps the
 * newest frame, moves earlier distinct frames into a bounded history and, while RecordDisplay is
 * set, starts the next read. Its change handlers mirror the area view-model collection into the
 * reference's Areas list, and changes to the reference or areas are reported to the
 * CWatchParameterItem. redrawReferenceDisplay and redrawLiveDisplay repaint both bitmaps, the live
 * one optionally with differences from the reference overlaid. Dispose detaches from the display
 * event.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.AddonConfig;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOnV2Lib.TreeUtilities_MVVM;
using IXRIRIO.View4.AutoTestAddOnV2Lib.Utilities;

using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.ViewModel;

public class CDisplayCheckViewModel : NotificationObject, IDisposable
{
    private CZoomableDisplayViewModel m_ZoomableReferenceDisplayViewModel;
    private CZoomableDisplayViewModel m_ZoomableLiveDisplayViewModel;
    private ITestEnvironmentProvider m_TestEnvironmentProvider;
    private CDisplayCheckReference m_DisplayCheckReference;
    private CWatchParameterItem m_WatchParameterItem;
    /// <summary>
    /// Newest distinct live frame; it moves into RecordedDisplays only when a later frame with
    /// different raw bytes arrives.
    /// </summary>
    private RDisplayImageAndBytes? m_LastDisplayImageAndBytes;
    private Int32Rect m_LiveDisplayRect;
    private Int32Rect m_ReferenceDisplayRect;
    /// <summary>
    /// Raw bytes of the previous live frame, kept only to detect whether a new frame differs.
    /// </summary>
    private byte[]? m_LastLiveDisplayBytes;
    private byte[]? m_LastLiveDisplayPixels;
    /// <summary>
    /// Pixel buffer of the current reference, used both for drawing and as the comparison base; it
    /// is zero-filled rather than nulled when the reference is removed.
    /// </summary>
    private byte[]? m_ReferenceDisplayPixels;
    private byte[]? m_ReferenceDisplayPixelsFull;
    private byte[]? m_LiveDisplayPixelsFull;
    private int m_DisplayMouseX;
    private int m_DisplayMouseY;
    private int m_DisplayDpiX;
    private int m_DisplayDpiY;
    private int m_DisplayPixelWidth;
    private int m_DisplayPixelHeight;
    private int m_DisplayWidth;
    private int m_DisplayHeight;
    /// <summary>
    /// Row width from the module config in pixels; redrawLiveDisplay multiplies it by 4 bytes per
    /// pixel.
    /// </summary>
    private int m_DisplayStride;
    private int m_DisplayUserLevel;
    private bool m_RecordDisplay;
    private bool m_HighlightDifferences;
    private bool m_CanHighlightDifferences;
    private bool m_AddRectActive;
    private WriteableBitmap m_LiveDisplay;
    private WriteableBitmap m_ReferenceDisplay;
    private WriteableBitmap? m_ZoomedReferenceDisplay;
    private WriteableBitmap? m_ZoomedLiveDisplay;
    private CProcessDisplay m_ProcessDisplay;

    /// <summary>
    /// Stored in RGB order; redrawLiveDisplay writes it reversed into the BGR byte order of the
    /// bitmap.
    /// </summary>
    public static readonly byte[] DIFFERENCE_COLOR = { 220, 19, 19 };

    public ICommand DeleteReferenceImageCommand { get; set; }
    public ICommand DisplaySnapshotCommand { get; set; }
    public ICommand MakeLiveDisplayReferenceCommand { get; set; }
    public ICommand MakeHistoryDisplayReferenceCommand { get; init; }
    public ICommand AddNewAreaCheckCommand { get; set; }
    public ICommand MoveAreaCheckUpCommand { get; set; }
    public ICommand MoveAreaCheckDownCommand { get; set; }
    public ICommand RemoveAreaCheckCommand { get; set; }

    /// <summary>
    /// Depends on the stored raw bytes, not on the bitmap, so it is only true once a reference has
    /// been captured.
    /// </summary>
    public bool EmptyReferenceDisplay => m_DisplayCheckReference.DisplayBytes == null;

    public WriteableBitmap ReferenceDisplay
    {
        get => m_ZoomableReferenceDisplayViewModel.Display;
        set
        {
            m_ZoomableReferenceDisplayViewModel.Display = value;
            OnPropertyChanged(nameof(EmptyReferenceDisplay));
        }
    }

    public WriteableBitmap ZoomedDisplay
    {
        get => m_ZoomedReferenceDisplay;
        set
        {
            m_ZoomedReferenceDisplay = value;
            OnPropertyChanged(nameof(ZoomedDisplay));
        }
    }

    public WriteableBitmap ZoomedLiveDisplay
    {
        get => m_ZoomedLiveDisplay;
        set
        {
            m_ZoomedLiveDisplay = value;
            OnPropertyChanged(nameof(ZoomedLiveDisplay));
        }
    }

    public WriteableBitmap LiveDisplay
    {
        get => ZoomableLiveDisplayViewModel.Display;
        set
        {
            ZoomableLiveDisplayViewModel.Display = value;
            OnPropertyChanged(nameof(LiveDisplay));
        }
    }

    public int DisplayPixelWidth
    {
        get => m_DisplayPixelWidth;
        set
        {
            m_DisplayPixelWidth = value;
            OnPropertyChanged(nameof(DisplayPixelWidth));
        }
    }

    public int DisplayPixelHeight
    {
        get => m_DisplayPixelHeight;
        set
        {
            m_DisplayPixelHeight = value;
            OnPropertyChanged(nameof(DisplayPixelHeight));
        }
    }

    public int DisplayWidth
    {
        get => m_DisplayWidth;
        set
        {
            m_DisplayWidth = value;
            OnPropertyChanged(nameof(DisplayWidth));
            OnPropertyChanged(nameof(DoubleDisplayWidth));
        }
    }

    /// <summary>
    /// Derived value, which is why the DisplayWidth setter also raises its change; a scaled width
    /// of 480 gives 960.
    /// </summary>
    public int DoubleDisplayWidth => DisplayWidth * 2;

    public int DisplayHeight
    {
        get => m_DisplayHeight;
        set
        {
            m_DisplayHeight = value;
            OnPropertyChanged(nameof(DisplayHeight));
        }
    }

    public int DisplayMouseX
    {
        get => m_DisplayMouseX;
        set
        {
            m_DisplayMouseX = value;
            OnPropertyChanged(nameof(DisplayMouseX));
        }
    }

    public int DisplayMouseY
    {
        get => m_DisplayMouseY;
        set
        {
            m_DisplayMouseY = value;
            OnPropertyChanged(nameof(DisplayMouseY));
        }
    }

    public FullyObservableCollection<CDisplayCheckAreaViewModel> DisplayCheckAreaViewModels { get; set; } = new();

    /// <summary>
    /// Newest entry at index 0, because LiveDisplayRefreshed inserts at the front and drops from
    /// the end.
    /// </summary>
    public ObservableCollection<RDisplayImageAndBytes> RecordedDisplays { get; set; } = new();

    private int m_DisplayHistoryLength = 50;

    /// <summary>
    /// Lowering this does not trim the history at once; LiveDisplayRefreshed removes at most one
    /// old entry per new distinct frame.
    /// </summary>
    public int DisplayHistoryLength
    {
        get => m_DisplayHistoryLength;
        set
        {
            m_DisplayHistoryLength = value;
            OnPropertyChanged(nameof(DisplayHistoryLength));
        }
    }

    /// <summary>
    /// Setting it to false does not cancel a read already queued; the loop ends when
    /// LiveDisplayRefreshed next checks this flag.
    /// </summary>
    public bool RecordDisplay
    {
        get => m_RecordDisplay;
        set
        {
            m_RecordDisplay = value;
            OnPropertyChanged(nameof(RecordDisplay));

            //When starting to reread the display refresh it immediately
            if(value) refreshDisplay();
        }
    }

    public bool HighlightDifferences
    {
        get => m_HighlightDifferences;
        set
        {
            // The live bitmap is repainted before the change is announced, so bindings see the
            // updated image.
            m_HighlightDifferences = value;

            redrawLiveDisplay();

            OnPropertyChanged(nameof(HighlightDifferences));
        }
    }

    public bool CanHighlightDifferences
    {
        get => m_CanHighlightDifferences;
        set
        {
            m_CanHighlightDifferences = value;
            OnPropertyChanged(nameof(CanHighlightDifferences));
        }
    }

    public bool AddRectActive
    {
        get => m_AddRectActive;
        set
        {
            m_AddRectActive = value;
            OnPropertyChanged(nameof(AddRectActive));
        }
    }

    public CZoomableDisplayViewModel ZoomableReferenceDisplayViewModel
    {
        get => m_ZoomableReferenceDisplayViewModel;
        set
        {
            m_ZoomableReferenceDisplayViewModel = value;
            OnPropertyChanged(nameof(ZoomableReferenceDisplayViewModel));
        }
    }

    public CZoomableDisplayViewModel ZoomableLiveDisplayViewModel
    {
        get => m_ZoomableLiveDisplayViewModel;
        set
        {
            m_ZoomableLiveDisplayViewModel = value;
            OnPropertyChanged(nameof(ZoomableLiveDisplayViewModel));
        }
    }

    /// <summary>
    /// Pairs the rendered image shown in the history with the raw bytes, so any history entry can
    /// later be turned into a reference through BytesToPixels.
    /// </summary>
    public record RDisplayImageAndBytes
    {
        public BitmapSource Image { get; init; }
        public byte[] RawBytes { get; init; }
        public DateTime TakenOn { get; init; }

        public RDisplayImageAndBytes(BitmapSource a_Image, byte[] a_RawBytes, DateTime a_TakenOn)
        {
            Image = a_Image;
            RawBytes = a_RawBytes;
            TakenOn = a_TakenOn;
        }
    }

    public CDisplayCheckViewModel(ITestEnvironmentProvider a_TestEnvironmentProvider,
        CDisplayCheckReference a_DisplayCheckReference, CWatchParameterItem a_WatchParameterItem)
    {
        m_TestEnvironmentProvider = a_TestEnvironmentProvider;
        m_DisplayCheckReference = a_DisplayCheckReference;
        m_WatchParameterItem = a_WatchParameterItem;

        // Without a hardware entry for the current module there are no display dimensions, so
        // construction fails here with a config exception.
        CModuleHardware? displaySettings = CAddonConfig.Config.GetConfigForCurrentModule(m_TestEnvironmentProvider.Database);
        if(displaySettings == null) throw new CAddonConfig.CConfigException($"Misconfigured Display Settings for Module" +
            $" {m_TestEnvironmentProvider.Database.moduleName} in ConfigFile" +
            " AutoTestAddOnV2Config.xml");

        m_DisplayDpiX = displaySettings.DisplayDpiX;
        m_DisplayDpiY = displaySettings.DisplayDpiY;
        m_DisplayUserLevel = displaySettings.DisplayUserLevel;
        m_DisplayPixelWidth = displaySettings.DisplayWidth;
        m_DisplayPixelHeight = displaySettings.DisplayHeight;
        // The scaled sizes are for the view, while the pixel sizes size buffers and bitmaps; for
        // example 240 pixels at scale 2 give a height of 480.
        m_DisplayHeight = displaySettings.DisplayHeight * displaySettings.DisplayScale;
        m_DisplayWidth = displaySettings.DisplayWidth * displaySettings.DisplayScale;
        m_DisplayStride = displaySettings.DisplayStride;

        m_ReferenceDisplayRect = new Int32Rect(0, 0,
            DisplayPixelWidth, DisplayPixelHeight);
        m_ReferenceDisplay = new WriteableBitmap(DisplayPixelWidth, DisplayPixelHeight,
            displaySettings.DisplayDpiX, displaySettings.DisplayDpiY, PixelFormats.Bgr32, null);
        m_LiveDisplayRect = new Int32Rect(0, 0,
            DisplayPixelWidth, DisplayPixelHeight);
        m_LiveDisplay = new WriteableBitmap(DisplayPixelWidth, DisplayPixelHeight,
            displaySettings.DisplayDpiX, displaySettings.DisplayDpiY, PixelFormats.Bgr32, null);
        m_ProcessDisplay = new(m_TestEnvironmentProvider, displaySettings.TreeNodeIds, displaySettings.DisplayType);
        // Both zoomable views take the same pixel buffer length as the display processor, so their
        // bitmaps match the pixel arrays written into them.
        ZoomableReferenceDisplayViewModel = new(displaySettings,
            m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength);
        ZoomableLiveDisplayViewModel = new(displaySettings,
            m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength);
        // A stored reference is decoded from its raw bytes; without one an all-zero buffer of the
        // same length stands in, so comparisons and drawing always have a full-size array.
        if(m_DisplayCheckReference.DisplayBytes != null)
        {
            m_ReferenceDisplayPixels = m_ProcessDisplay.ParameterValuesToPixels.BytesToPixels(m_DisplayCheckReference.DisplayBytes, DateTime.Now).Pixels;
            redrawReferenceDisplay();
        }
        else
        {
            m_ReferenceDisplayPixels = new byte[m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength];
        }
        m_ReferenceDisplayPixelsFull = new byte[m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength];
        m_LiveDisplayPixelsFull = new byte[m_ProcessDisplay.ParameterValuesToPixels.PixelBufferLength];

        // Areas are added before the CollectionChanged handler is attached, so loading existing
        // areas does not append them a second time to the reference's Areas list.
        foreach(CDisplayCheckArea area in m_DisplayCheckReference.Areas)
        {
            DisplayCheckAreaViewModels.Add(new CDisplayCheckAreaViewModel(area, m_DisplayPixelWidth, m_DisplayPixelHeight));
        }

        CanHighlightDifferences = DisplayCheckAreaViewModels.Count > 0;

        // This subscription is what feeds LiveDisplayRefreshed; Dispose removes it again.
        m_ProcessDisplay.OnDisplayRefresh += LiveDisplayRefreshed;

        DeleteReferenceImageCommand = new RelayCommand(removeDisplayReference);
        // Single snapshots are only offered while continuous recording is off, because the
        // recording loop already reads the display after every frame.
        DisplaySnapshotCommand = new RelayCommand(DisplaySnapshot, s => !RecordDisplay);
        MakeLiveDisplayReferenceCommand = new RelayCommand(MakeLiveDisplayReference, CanMakeLiveDisplay);
        MakeHistoryDisplayReferenceCommand = new RelayCommand(MakeHistoryDisplayReference);
        DisplayCheckAreaViewModels.CollectionChanged += DisplayCheckAreaViewModels_CollectionChanged;
        DisplayCheckAreaViewModels.ItemPropertyChanged += DisplayCheckAreaViewModels_ItemPropertyChanged;
        AddNewAreaCheckCommand = new RelayCommand(AddNewAreaCheck);
        MoveAreaCheckUpCommand = new RelayCommand(MoveAreaCheckUp, CanMoveAreaCheckUp);
        MoveAreaCheckDownCommand = new RelayCommand(MoveAreaCheckDown, CanMoveAreaCheckDown);
        RemoveAreaCheckCommand = new RelayCommand(RemoveAreaCheck);
        redrawReferenceDisplay();
        redrawLiveDisplay();
    }

    private bool CanMoveAreaCheckUp(object sender)
    {
        CDisplayCheckAreaViewModel? areaCheckViewModel = sender as CDisplayCheckAreaViewModel;
        if(areaCheckViewModel == null) return false;
        // The first area, at index 0, cannot move further up.
        return DisplayCheckAreaViewModels.IndexOf(areaCheckViewModel) > 0;
    }

    private void MoveAreaCheckUp(object sender)
    {
        CDisplayCheckAreaViewModel? areaCheckViewModel = sender as CDisplayCheckAreaViewModel;
        if(areaCheckViewModel == null) return;
        int oldIndex = DisplayCheckAreaViewModels.IndexOf(areaCheckViewModel);
        DisplayCheckAreaViewModels.Move(oldIndex, oldIndex - 1);
    }

    private bool CanMoveAreaCheckDown(object sender)
    {
        CDisplayCheckAreaViewModel? areaCheckViewModel = sender as CDisplayCheckAreaViewModel;
        if(areaCheckViewModel == null) return false;
        // The last area, at index Count - 1, cannot move further down.
        return DisplayCheckAreaViewModels.IndexOf(areaCheckViewModel) < DisplayCheckAreaViewModels.Count - 1;
    }

    private void MoveAreaCheckDown(object sender)
    {
        CDisplayCheckAreaViewModel? areaCheckViewModel = sender as CDisplayCheckAreaViewModel;
        if(areaCheckViewModel == null) return;
        int oldIndex = DisplayCheckAreaViewModels.IndexOf(areaCheckViewModel);
        DisplayCheckAreaViewModels.Move(oldIndex, oldIndex + 1);
    }

    private void RemoveAreaCheck(object sender)
    {
        CDisplayCheckAreaViewModel? areaCheckViewModel = sender as CDisplayCheckAreaViewModel;
        if(areaCheckViewModel == null) return;
        DisplayCheckAreaViewModels.Remove(areaCheckViewModel);
    }

    private void AddNewAreaCheck(object sender)
    {
        // The new area gets its Id from the renumbering in
        // DisplayCheckAreaViewModels_CollectionChanged.
        DisplayCheckAreaViewModels.Add(new(new(), DisplayPixelWidth, DisplayPixelHeight));
    }

    private void DisplayCheckAreaViewModels_ItemPropertyChanged(object? sender, ItemPropertyChangedEventArgs e)
    {
        // Every property change marks the check as changed, even when no redraw follows.
        m_WatchParameterItem.OnDisplayCheckChanged();

        // These properties skip the redraw. MatchSimilarity must be among them: redrawLiveDisplay
        // calls NotifyMatchSimilarityChanged on each area, and if that raises a MatchSimilarity
        // change, a redraw here would queue another redraw.
        if(e.PropertyName == nameof(CDisplayCheckAreaViewModel.Comment) ||
            e.PropertyName == nameof(CDisplayCheckAreaViewModel.MatchSimilarity) ||
            e.PropertyName == nameof(CDisplayCheckAreaViewModel.PixelToCheck) ||
            e.PropertyName == nameof(CDisplayCheckAreaViewModel.PixelMatching)) return;

        // Queued on the UI dispatcher, because the writeable bitmaps may only be touched from the
        // UI thread.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            redrawReferenceDisplay();
            redrawLiveDisplay();
        });
    }

    private void DisplayCheckAreaViewModels_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Added view models are appended to the reference's list so the saved reference holds the
        // same areas as the editor.
        if(e.NewItems != null)
        {
            foreach(CDisplayCheckAreaViewModel addedAreaViewModel in e.NewItems)
            {
                m_DisplayCheckReference.Areas.Add(addedAreaViewModel.DisplayCheckArea);
            }
        }

        if(e.OldItems != null)
        {
            foreach(CDisplayCheckAreaViewModel oldAreaViewModel in e.OldItems)
            {
                // Removed areas are found by Id before the renumbering below changes the Ids.
                var removedArea = m_DisplayCheckReference.Areas.FirstOrDefault(area => area.Id == oldAreaViewModel.Id);
                if(removedArea != null) m_DisplayCheckReference.Areas.Remove(removedArea);
            }
        }

        // For these actions the simple add and remove above cannot express the new order, so the
        // reference list is rebuilt in the current view-model order.
        if(e.Action == NotifyCollectionChangedAction.Replace ||
            e.Action == NotifyCollectionChangedAction.Move ||
            e.Action == NotifyCollectionChangedAction.Reset)
        {
            m_DisplayCheckReference.Areas.Clear();
            foreach(var viewModel in DisplayCheckAreaViewModels)
            {
                m_DisplayCheckReference.Areas.Add(viewModel.DisplayCheckArea);
            }
        }

        // Ids are reassigned 1..n in list order after every change; removing the second of three
        // areas leaves Ids 1 and 2.
        int id = 1;
        foreach(CDisplayCheckAreaViewModel viewModel in DisplayCheckAreaViewModels)
        {
            viewModel.Id = id++;
        }

        // Highlighting needs at least one area, because the comparer only checks inside areas.
        CanHighlightDifferences = DisplayCheckAreaViewModels.Count > 0;
        m_WatchParameterItem.OnDisplayCheckChanged();

        redrawLiveDisplay();
    }

    private void DisplaySnapshot(object sender)
    {
        refreshDisplay();
    }

    private bool CanMakeLiveDisplay(object sender)
    {
        // Enabled as soon as there is either a current live frame or at least one history entry.
        return m_LastDisplayImageAndBytes != null || RecordedDisplays.Count > 0;
    }

    private void MakeHistoryDisplayReference(object sender)
    {
        // The history command passes the selected RDisplayImageAndBytes as its parameter; anything
        // else is ignored.
        RDisplayImageAndBytes? displayImageAndBytes = sender as RDisplayImageAndBytes;
        if(displayImageAndBytes == null) return;
        makeDisplayReference(displayImageAndBytes);
    }

    private void MakeLiveDisplayReference(object sender)
    {
        if(m_LastDisplayImageAndBytes == null && RecordedDisplays.Count == 0) return;

        // The current live frame takes precedence over the history.
        if(m_LastDisplayImageAndBytes != null)
        {
            makeDisplayReference(m_LastDisplayImageAndBytes);
            return;
        }

        //A running test does not have a last display bytes property; use the newest recorded one instead
        makeDisplayReference(RecordedDisplays[0]);
    }

    private void makeDisplayReference(RDisplayImageAndBytes a_DisplayImageAndPixels)
    {
        // Overwriting an existing reference needs the user's OK; Cancel leaves reference and
        // pixels unchanged.
        if(m_DisplayCheckReference.DisplayBytes != null)
        {
            if(MessageBox.Show("A reference already exists. Do you want to overwrite the reference" +
                " image with the selected data?", "Overwrite Referencec Image",
                MessageBoxButton.OKCancel) != MessageBoxResult.OK) return;
        }

        // The bytes are cloned so the reference does not share its array with the history entry it
        // came from.
        m_DisplayCheckReference.DisplayBytes = (byte[])a_DisplayImageAndPixels.RawBytes.Clone();
        m_DisplayCheckReference.TakenOn = a_DisplayImageAndPixels.TakenOn;

        // The pixel buffer is rebuilt from the stored raw bytes, the same path the constructor
        // uses when loading a reference.
        m_ReferenceDisplayPixels = m_ProcessDisplay.ParameterValuesToPixels
            .BytesToPixels(m_DisplayCheckReference.DisplayBytes, DateTime.Now).Pixels;

        m_WatchParameterItem.OnDisplayCheckChanged();

        redrawReferenceDisplay();
        redrawLiveDisplay();
    }

    private void removeDisplayReference(object o)
    {
        // TakenOn is reset to DateTime.MinValue together with the bytes, so no capture time
        // remains for a missing reference.
        m_DisplayCheckReference.DisplayBytes = null;
        m_DisplayCheckReference.TakenOn = DateTime.MinValue;

        // The buffer keeps its length and is filled with zeros, so the reference shows black and
        // the comparer still gets a full-size array.
        Array.Fill(m_ReferenceDisplayPixels, (byte)0);
        m_WatchParameterItem.OnDisplayCheckChanged();
        redrawReferenceDisplay();
        redrawLiveDisplay();
    }

    private void refreshDisplay()
    {
        //Make sure the correct userlevel is set and the device is online
        m_TestEnvironmentProvider.Database.userLevel = m_DisplayUserLevel;
        m_TestEnvironmentProvider.AppRemoteControl.goOnline();
        // The user level and online state are set first, so the read that follows runs with the
        // display access the module config asks for.
        startRefreshDisplay();
    }

    private void startRefreshDisplay()
    {
        // The read is queued on the UI dispatcher instead of running inline, so the caller returns
        // at once; its result arrives later through OnDisplayRefresh.
        Application.Current.Dispatcher.BeginInvoke(() =>
        {
            return m_ProcessDisplay.ReadDisplayData();
        });
    }

    private void LiveDisplayRefreshed(object? a_Sender, (byte[] Pixels, byte[] RawBytes) a_DisplayData)
    {
        bool redrawRecords = false;

        // Both arrays are cloned, so later reads by the display processor cannot alter the stored
        // frame.
        m_LastLiveDisplayPixels = (byte[])a_DisplayData.Pixels.Clone();
        var rawBytes = (byte[])a_DisplayData.RawBytes.Clone();

        //If we have a membranze control there seems to be a bug somewhere which
        //results in the player blinking, although nothing really changed.
        if(m_LastLiveDisplayBytes == null || (m_LastLiveDisplayBytes != null &&
            !a_DisplayData.RawBytes.SequenceEqual(m_LastLiveDisplayBytes)))
        {
            redrawRecords = true;
        }


        // The compare buffer is allocated on the first frame and then reused, with each new frame
        // copied into it.
        if(m_LastLiveDisplayBytes == null || m_LastLiveDisplayBytes.Length == 0)
        {
            m_LastLiveDisplayBytes = new byte[rawBytes.Length];
        }
        rawBytes.CopyTo(m_LastLiveDisplayBytes, 0);

        // The live bitmap is repainted for every frame, even an unchanged one, so highlighting
        // follows reference and area edits.
        redrawLiveDisplay();

        if(redrawRecords)
        {
            //Save last display bytes to the series of recorded displays
            if(m_LastDisplayImageAndBytes != null)
            {
                RecordedDisplays.Insert(0, m_LastDisplayImageAndBytes);
                if(RecordedDisplays.Count > DisplayHistoryLength)
                {
                    RecordedDisplays.RemoveAt(RecordedDisplays.Count - 1);
                }
                m_LastDisplayImageAndBytes = null;
            }

            //Prepare an image from the latest display bytes for later display on the GUI
            System.Drawing.Bitmap newBmp;
            //NOTE: Converting the live display to a bitmap to be shown is not great performance wise, it would be much
            //      better to display `m_LiveDisplay` if only permissions wouldn't be a problem. But BitmapSource can't
            //      be frozen since it's based on the writeable bitmap which must only be accessed from the UI thread.
            using(var outStream = new MemoryStream())
            {
                var encoder = new BmpBitmapEncoder();
                // Encodes LiveDisplay as redrawLiveDisplay has just drawn it, so the stored
                // image includes difference highlighting when that is on.
                encoder.Frames.Add(BitmapFrame.Create(LiveDisplay));
                encoder.Save(outStream);

                newBmp = new System.Drawing.Bitmap(outStream);
            }
            // GetHbitmap creates a GDI bitmap handle that is not released by the garbage
            // collector, so DeleteObject frees it once the BitmapSource has been created from it.
            nint hBitmap = newBmp.GetHbitmap();
            var bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, nint.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            byte[] rawBytesCopy = (byte[])a_DisplayData.RawBytes.Clone();
            m_LastDisplayImageAndBytes = new RDisplayImageAndBytes(bitmapSource, rawBytesCopy, DateTime.Now);
            DeleteObject(hBitmap);
        }

        //Refresh the display again
        if(RecordDisplay)
        {
            // Starting the next read from this handler turns each frame into a trigger for the
            // next one while recording is on.
            startRefreshDisplay();
        }
    }

    /// <summary>
    /// Native GDI call used to free the handle obtained from GetHbitmap.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern bool DeleteObject(nint hObject);

    public void Dispose()
    {
        // Detaching keeps the display processor from calling back into this view model after it is
        // disposed.
        m_ProcessDisplay.OnDisplayRefresh -= LiveDisplayRefreshed;
    }

    /// <summary>
    /// Finds the area whose Position is closest to the mouse; minDist holds the best position so
    /// far, starting at the origin.
    /// </summary>
    private CDisplayCheckAreaViewModel? getDrawingObject(Point MousePos)
    {
        //Determine if there is any drawn rectangle near the cursor
        CDisplayCheckAreaViewModel? nextObj = null;
        //Distance relative to middlepoint of the Rectangles
        var minDist = new System.Drawing.Point(0, 0);

        foreach(var displayCheckArea in DisplayCheckAreaViewModels)
        {
            var middlePoint = displayCheckArea.Position;
            // An area wins only when it is closer to the mouse than the current best; at first
            // that is the origin, so for a mouse at (10,10) an area at (50,50), about 56.6 away
            // versus 14.1, is not chosen and null is returned.
            if(Math.Sqrt(Math.Pow(MousePos.X - middlePoint.X, 2) +
                Math.Pow(MousePos.Y - middlePoint.Y, 2)) < Math.Sqrt(Math.Pow(
                MousePos.X - minDist.X, 2) + Math.Pow(MousePos.Y - minDist.Y, 2)))
            {
                nextObj = displayCheckArea;
                minDist = middlePoint;
            }
        }

        return nextObj;
    }

    private void redrawLiveDisplay()
    {
        // Nothing is drawn until the first live frame has arrived.
        if(m_LastLiveDisplayPixels == null) return;

        // The frame is cloned only when highlighting, so painting differences never alters the
        // stored live pixels used for the next comparison or for turning highlighting off.
        byte[] pixelsToDisplay = HighlightDifferences ? (byte[])m_LastLiveDisplayPixels.Clone() : m_LastLiveDisplayPixels;
        byte[]? differences = null;

        if(HighlightDifferences)
        {
            // Item1 is a mask the same size as the pixel buffer; a non-zero byte at a pixel's
            // first byte marks that pixel as different.
            differences = CDisplayComparer.Compare(m_LastLiveDisplayPixels, m_ReferenceDisplayPixels,
                m_DisplayCheckReference.Areas, DisplayPixelWidth, DisplayPixelHeight).Item1;

            //Notify the areas that the match similarity (may) have changed
            foreach(var areaViewModel in DisplayCheckAreaViewModels)
            {
                areaViewModel.NotifyMatchSimilarityChanged();
            }
        }
        
        if(HighlightDifferences && differences != null)
        {
            // The step of 4 walks one pixel at a time, checking only the first byte of each.
            for(int i = 0; i < m_LastLiveDisplayPixels.Length; i += 4)
            {
                if(differences[i] != 0)
                {
                    //BGRA
                    pixelsToDisplay[i] = DIFFERENCE_COLOR[2];
                    pixelsToDisplay[i + 1] = DIFFERENCE_COLOR[1];
                    pixelsToDisplay[i + 2] = DIFFERENCE_COLOR[0];
                    pixelsToDisplay[i + 3] = DIFFERENCE_COLOR[2];
                }
            }
        }

        try
        {
            LiveDisplay.Lock();
            // The stride is the configured row width in pixels times 4 bytes per pixel.
            LiveDisplay.WritePixels(m_LiveDisplayRect, pixelsToDisplay, m_DisplayStride * 4, 0);
        }
        finally
        {
            LiveDisplay.Unlock();
        }
    }

    private void redrawReferenceDisplay()
    {
        // The lock is held across both the pixel write and the area drawing, so the outlines are
        // drawn into the locked bitmap their method expects; finally releases it even if drawing
        // throws.
        try
        {
            ReferenceDisplay.Lock();
            ReferenceDisplay.WritePixels(m_ReferenceDisplayRect, m_ReferenceDisplayPixels, DisplayPixelWidth * 4, 0);
            // Area outlines are drawn only on the reference image, over the freshly written
            // pixels, so earlier outlines never remain.
            foreach(var radask in DisplayCheckAreaViewModels)
            {
                radask.DisplayCheckArea.DrawAreaOnLockedWriteableBitmap(ReferenceDisplay);
            }
        }
        finally
        {
            ReferenceDisplay.Unlock();
        }
    }
}

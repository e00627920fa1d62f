/*
 * A toolbar button that switches the trend viewer's individual online mode on and off, and
 * animates its icon to show that state. The constructor binds the button to the add-on window and
 * subscribes to the window's online-changed and language-changed events. A click flips
 * isTrendViewerOnline on the window. The online-changed handler then plays the going-online or
 * going-offline animation, but only in individual online mode. m_bOnlineAnimationRunning records
 * which direction last started, so each transition runs once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using IXRIRIO.TV4Interfaces;
using System.Windows.Media.Animation;

namespace IXRIRIO.View4.TrendViewerAddOn
{
  /// <summary>
  /// Interaction logic for CTrendViewerOnlineToolBarItem.xaml
  /// </summary>
  public partial class CTrendViewerOnlineToolBarItem : Button, IAddOnToolBarItem, INotifyPropertyChanged
  {
    /*
     * MEMBERS
     */
    private CTrendViewerAddOnWindow m_trendViewerAddOnWindow;
    /// <summary>
    /// This is true once the online animation has started and false once the offline one has
    /// started. It stops a repeated change in the same direction from restarting the animation, and
    /// it decides whether the fade-in completion starts the endless spin.
    /// </summary>
    private bool m_bOnlineAnimationRunning = false;


    /*
     * EVENTS
     */
    public event PropertyChangedEventHandler PropertyChanged;


    public CTrendViewerOnlineToolBarItem(CTrendViewerAddOnWindow a_trendViewerAddOnWindow)
    {
      // The DataContext is set before InitializeComponent, so the XAML bindings see the add-on
      // window from the start.
      DataContext = a_trendViewerAddOnWindow;
      InitializeComponent();

      m_trendViewerAddOnWindow = a_trendViewerAddOnWindow;
      m_trendViewerAddOnWindow.isTrendViewerOnlineChangedEvent += m_trendViewerAddOnWindow_isTrendViewerOnlineChangedEvent;
      // This sets the tooltip for the current language right away, before any language change
      // arrives.
      translate();
      // register change language event
      m_trendViewerAddOnWindow.rm.languageChangedEvent += rm_languageChangedEvent;

      // name is used in translation file for the tooltip
      base.Name = "m_ctrlTrendViewerOnlineToolBarItem";
    }


    private void rm_languageChangedEvent(object sender, System.EventArgs e)
    {
      translate();
    }


    private void translate()
    {
      ToolTip = m_trendViewerAddOnWindow.rm.getString("strIndividualOnlineToolTip");
    }


    #region IAddOnToolBarItem implementation
    public string toolBarName
    {
      get { return "m_ctrlDeviceCommunicationToolbar"; }
    }

    public string toolBarTitle
    {
      get { return null; }
    }

    public string nextName
    {
      get { return null; }
    }

    public int nextOffset
    {
      get { return 0; }
    }

    public int order
    {
      get { return 1000; }
    }


    public object toolBarItem
    {
      get { return this; }
    }

    #endregion


    /// <summary>
    /// Toggles the individual online mode from "true" to "false" and vice versa.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event's arguments.</param>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // The button is meant to act only in individual online mode. In any other mode a click
      // throws InvalidOperationException and the online state is left unchanged.
      if (m_trendViewerAddOnWindow.onlineModeType != TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
      {
        throw new InvalidOperationException("Button should not be pressabe in this mode:" + m_trendViewerAddOnWindow.onlineModeType.ToString());
      }
      m_trendViewerAddOnWindow.isTrendViewerOnline = !m_trendViewerAddOnWindow.isTrendViewerOnline;
    }


    private void m_trendViewerAddOnWindow_isTrendViewerOnlineChangedEvent(object sender, EventArgs e)
    {
      // In other modes, such as ONLINE_WITH_MAINAPP, online changes leave the icon and background
      // untouched.
      if (m_trendViewerAddOnWindow.onlineModeType != TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
      {
        return;
      }

      if (m_trendViewerAddOnWindow.isTrendViewerOnline == true)
      {
        if (m_bOnlineAnimationRunning == true)
        {
          //this should not happen;
          return;
        }

        // zoom further
        DoubleAnimation doubleRotationAnimationZoom = new DoubleAnimation();
        // This turns the icon a further -180 degrees from its current angle over 2 seconds.
        // AccelerationRatio 1.0 makes it speed up for the whole half turn.
        doubleRotationAnimationZoom.By = -180;
        doubleRotationAnimationZoom.Duration = new Duration(new TimeSpan(0, 0, 2));
        doubleRotationAnimationZoom.AccelerationRatio = 1.0;
        doubleRotationAnimationZoom.DecelerationRatio = 0.0;
        setAnimationFrameRate(doubleRotationAnimationZoom);
        m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleRotationAnimationZoom);

        // color
        Brush brush = new SolidColorBrush();
        ColorAnimation colorAnimation = new ColorAnimation();
        colorAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        // The background fades from light blue (128,128,255) to dark blue (0,0,185). A fresh brush
        // is animated each time and then assigned to Background.
        colorAnimation.From = Color.FromArgb(255, 128, 128, 255);
        colorAnimation.To = Color.FromArgb(255, 0, 0, 185);
        setAnimationFrameRate(colorAnimation);
        brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        Background = brush;


        DoubleAnimation doubleOpacityAnimation = new DoubleAnimation();
        doubleOpacityAnimation.To = 1.000;
        doubleOpacityAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        // The endless spin starts only after this 2-second fade-in completes, not straight away.
        doubleOpacityAnimation.Completed += doubleOpacityAnimation_Completed_start;
        setAnimationFrameRate(doubleOpacityAnimation);
        m_ctrlOnlineImage.BeginAnimation(OpacityProperty, doubleOpacityAnimation);

        m_bOnlineAnimationRunning = true;
      }
      else
      {
        if (m_bOnlineAnimationRunning == false)
        {
          //this should not happen;
          return;
        }

        DoubleAnimation doubleRotationAnimationZoomOut = new DoubleAnimation();
        doubleRotationAnimationZoomOut.By = -180;
        doubleRotationAnimationZoomOut.Duration = new Duration(new TimeSpan(0, 0, 2));
        doubleRotationAnimationZoomOut.AccelerationRatio = 0.0;
        doubleRotationAnimationZoomOut.DecelerationRatio = 1.0;
        setAnimationFrameRate(doubleRotationAnimationZoomOut);
        // BeginAnimation replaces whatever rotation is running, including the endless spin, and
        // starts from the current angle. DecelerationRatio 1.0 brings the icon smoothly to rest
        // after the half turn.
        m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleRotationAnimationZoomOut);

        // color
        Brush brush = new SolidColorBrush();
        ColorAnimation colorAnimation = new ColorAnimation();
        colorAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        colorAnimation.To = Color.FromArgb(255, 128, 128, 255);
        colorAnimation.From = Color.FromArgb(255, 0, 0, 185);
        setAnimationFrameRate(colorAnimation);
        brush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
        Background = brush;

        // icon
        DoubleAnimation doubleOpacityAnimation = new DoubleAnimation();
        // The icon fades out with no completion handler, so it stays at the angle where the half
        // turn ended.
        doubleOpacityAnimation.To = 0.000;
        doubleOpacityAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
        setAnimationFrameRate(doubleOpacityAnimation);
        m_ctrlOnlineImage.BeginAnimation(OpacityProperty, doubleOpacityAnimation);

        m_bOnlineAnimationRunning = false;
      }
    }


    private void doubleOpacityAnimation_Completed_start(object sender, EventArgs e)
    {
      // Once faded in, the icon keeps turning until going offline replaces the animation.
      if (!m_bOnlineAnimationRunning)
      {
        // If the viewer went offline before the fade-in finished, the flag is already false and
        // the spin is not started.
        return;
      }
      DoubleAnimation doubleRotationAnimation = new DoubleAnimation();
      // -360 degrees every 4 seconds gives a steady 90 degrees per second. RepeatBehavior.Forever
      // keeps it going until an offline change replaces it.
      doubleRotationAnimation.By = -360;
      doubleRotationAnimation.Duration = new Duration(new TimeSpan(0, 0, 4));
      doubleRotationAnimation.RepeatBehavior = RepeatBehavior.Forever;
      setAnimationFrameRate(doubleRotationAnimation);
      m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, doubleRotationAnimation);
    }


    /// <summary>
    /// Sets the animation frame rate according to the hardware.
    /// </summary>
    /// <param name="a_timeline">The timeline whose frame rate has to be adjusted.</param>
    private void setAnimationFrameRate(Timeline a_timeline)
    {
      // The rate is built up step by step. Start at 4. On OS major version 6 or higher it doubles
      // to 8. With render tier above 1 and rendering not forced to software, it doubles again to
      // 16. Finally it is multiplied by the logical processor count. For example, 16 with 1
      // processor gives 16 fps, which is applied, while 16 with 2 processors gives 32 and is not
      // applied.
      int iFrameRate = 4;

      // check if windows vista or higher is running
      if (Environment.OSVersion.Version.Major >= 6)
      {
        iFrameRate *= 2;

        // hardware acceleration?
        if ((RenderCapability.Tier >> 16) > 1
          && RenderOptions.ProcessRenderMode != System.Windows.Interop.RenderMode.SoftwareOnly)
        {
          iFrameRate *= 2;
        }
      }

      // multiply rate with number of available logical processors
      iFrameRate *= Environment.ProcessorCount;

      // only frame rates below 30fps are applied
      if (iFrameRate < 30)
      {
        // Only rates below 30 are set. Anything at 30 or above leaves the timeline at the WPF
        // default frame rate.
        a_timeline.SetValue(Timeline.DesiredFrameRateProperty, iFrameRate);
      }
    }
  }
}

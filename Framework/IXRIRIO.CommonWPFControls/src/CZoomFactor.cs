using System;
using System.ComponentModel;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// A zoom factor that views bind their scale transforms to; globalZoomFactor is the one of the
  /// whole program.
  /// </summary>
  public class CZoomFactor : INotifyPropertyChanged {
    public const double MIN_ZOOM_FACTOR = 0.5;
    public const double MAX_ZOOM_FACTOR = 3.0;

    private static readonly CZoomFactor s_globalZoomFactor = new CZoomFactor();

    private double m_fZoomFactor;

    public CZoomFactor() {
      defaultZoomFactor = 1.0;
      m_fZoomFactor = defaultZoomFactor;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public static CZoomFactor globalZoomFactor {
      get { return s_globalZoomFactor; }
    }

    public double defaultZoomFactor { get; set; }

    /// <summary>
    /// Kept between MIN_ZOOM_FACTOR and MAX_ZOOM_FACTOR.
    /// </summary>
    public double zoomFactor {
      get { return m_fZoomFactor; }
      set {
        double f = Math.Max(MIN_ZOOM_FACTOR, Math.Min(MAX_ZOOM_FACTOR, value));
        if (f != m_fZoomFactor) {
          m_fZoomFactor = f;
          if (PropertyChanged != null) {
            PropertyChanged(this, new PropertyChangedEventArgs("zoomFactor"));
          }
        }
      }
    }
  }
}

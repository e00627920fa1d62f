using System.Windows;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Turns the framework-free sizes of the interfaces into WPF sizes.
  /// </summary>
  public static class CTSizeExtention {
    public static Size toSize(this TSize a_size) {
      return new Size(a_size.Width, a_size.Height);
    }
  }
}

using System;
using System.IO;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Loads the images that files name (icons, pictures): an image file (png, jpg, bmp, gif,
  /// ico, ...) or a XAML file whose root is an image (e.g. a DrawingImage). A relative name is
  /// looked up in the given directory; an http address is loaded as it is.
  /// </summary>
  public static class CIconManager {
    public static ImageSource getImage(string a_strFileName, string a_strDirectory) {
      if (String.IsNullOrEmpty(a_strFileName)) {
        return null;
      }
      if (a_strFileName.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || a_strFileName.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
        return new BitmapImage(new Uri(a_strFileName));
      }
      string strPath = Path.Combine(a_strDirectory ?? "", a_strFileName);
      if (Path.GetExtension(strPath).Equals(".xaml", StringComparison.OrdinalIgnoreCase)) {
        using (FileStream stream = File.OpenRead(strPath)) {
          return (ImageSource)XamlReader.Load(stream);
        }
      }
      BitmapImage image = new BitmapImage();
      image.BeginInit();
      image.CacheOption = BitmapCacheOption.OnLoad;
      image.UriSource = new Uri(Path.GetFullPath(strPath));
      image.EndInit();
      return image;
    }
  }
}

using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Loads the icons that the module database names (menu entries, combo entries, value icons)
    /// from the module directory.
    /// </summary>
    internal static class CTV4IconManager
    {
        private static readonly string[] ICON_EXTENSIONS = { "", ".png", ".ico", ".bmp", ".gif", ".jpg" };

        /// <summary>
        /// A name without extension is tried with the usual image extensions. A missing or broken
        /// image gives null, or throws when a_bThrowsException is set.
        /// </summary>
        public static ImageSource getImage(String a_strFileName, Boolean a_bThrowsException)
        {
            try
            {
                string basePath = Path.Combine(CProgramm.database.moduleDirectory, a_strFileName);
                foreach (string extension in ICON_EXTENSIONS)
                {
                    if (File.Exists(basePath + extension))
                    {
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.UriSource = new Uri(Path.GetFullPath(basePath + extension));
                        // the file is read at once, so it is not kept open
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        image.EndInit();
                        image.Freeze();
                        return image;
                    }
                }
                throw new FileNotFoundException("Icon not found", basePath);
            }
            catch (Exception)
            {
                if (a_bThrowsException)
                {
                    throw;
                }
                return null;
            }
        }
    }
}

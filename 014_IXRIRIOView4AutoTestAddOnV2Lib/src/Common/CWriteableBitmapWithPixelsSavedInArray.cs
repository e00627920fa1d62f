using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.Common
{
    /// <summary>
    /// A display image with its pixels (4 bytes a pixel, BGRA) kept in an array for comparing.
    /// </summary>
    public class CWriteableBitmapWithPixelsSavedInArray
    {
        public CWriteableBitmapWithPixelsSavedInArray(int a_nWidth, int a_nHeight, byte[] a_Pixels)
        {
            Width = a_nWidth;
            Height = a_nHeight;
            ScreenPixels = a_Pixels;
        }

        public int Width { get; }
        public int Height { get; }
        public byte[] ScreenPixels { get; }

        private WriteableBitmap m_Screen;

        /// <summary>
        /// The image, made when first asked for.
        /// </summary>
        public WriteableBitmap Screen
        {
            get
            {
                if (m_Screen == null)
                {
                    m_Screen = new WriteableBitmap(Width, Height, 96, 96, PixelFormats.Bgra32, null);
                    m_Screen.WritePixels(new Int32Rect(0, 0, Width, Height), ScreenPixels, Width * 4, 0);
                }
                return m_Screen;
            }
        }

        /// <summary>
        /// Marks the areas "x1,y1..x2,y2" (pixels) with a red frame.
        /// </summary>
        public void highlightAreasToCheck(List<string> a_Areas)
        {
            Screen.Lock();
            foreach (string area in a_Areas ?? new List<string>())
            {
                string[] corners = area.Split("..");
                if (corners.Length != 2)
                {
                    continue;
                }
                string[] from = corners[0].Split(','), to = corners[1].Split(',');
                if (from.Length == 2 && to.Length == 2 && int.TryParse(from[0], out int x1) && int.TryParse(from[1], out int y1)
                    && int.TryParse(to[0], out int x2) && int.TryParse(to[1], out int y2))
                {
                    Screen.DrawRectangle(x1, y1, x2, y2, Colors.Red);
                }
            }
            Screen.Unlock();
        }
    }
}

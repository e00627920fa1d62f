// Stand-in for the drawing extensions of the WriteableBitmapEx library (not served here): the
// outlines that the automated test add-on draws on a locked 32-bit bitmap.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// Outline of the rectangle from (x1, y1) to (x2, y2).
        /// </summary>
        public static void DrawRectangle(this WriteableBitmap a_Bitmap, int x1, int y1, int x2, int y2, Color a_Color)
        {
            for (int x = x1; x <= x2; x++)
            {
                setPixel(a_Bitmap, x, y1, a_Color);
                setPixel(a_Bitmap, x, y2, a_Color);
            }
            for (int y = y1; y <= y2; y++)
            {
                setPixel(a_Bitmap, x1, y, a_Color);
                setPixel(a_Bitmap, x2, y, a_Color);
            }
            a_Bitmap.AddDirtyRect(new Int32Rect(0, 0, a_Bitmap.PixelWidth, a_Bitmap.PixelHeight));
        }

        /// <summary>
        /// Outline of the ellipse in the box at (x, y) of width w and height h.
        /// </summary>
        public static void DrawEllipse(this WriteableBitmap a_Bitmap, int x, int y, int w, int h, Color a_Color)
        {
            double rx = w / 2.0, ry = h / 2.0, cx = x + rx, cy = y + ry;
            int steps = Math.Max(8, 4 * (w + h));
            for (int i = 0; i < steps; i++)
            {
                double angle = 2 * Math.PI * i / steps;
                setPixel(a_Bitmap, (int)Math.Round(cx + rx * Math.Cos(angle)), (int)Math.Round(cy + ry * Math.Sin(angle)), a_Color);
            }
            a_Bitmap.AddDirtyRect(new Int32Rect(0, 0, a_Bitmap.PixelWidth, a_Bitmap.PixelHeight));
        }

        private static unsafe void setPixel(WriteableBitmap a_Bitmap, int x, int y, Color a_Color)
        {
            if (x < 0 || y < 0 || x >= a_Bitmap.PixelWidth || y >= a_Bitmap.PixelHeight)
            {
                return;
            }
            int* pixel = (int*)(a_Bitmap.BackBuffer + y * a_Bitmap.BackBufferStride + x * 4);
            *pixel = (a_Color.A << 24) | (a_Color.R << 16) | (a_Color.G << 8) | a_Color.B;
        }
    }
}

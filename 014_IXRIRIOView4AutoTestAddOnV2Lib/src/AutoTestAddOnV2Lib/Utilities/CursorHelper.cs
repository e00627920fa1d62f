using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;

/// <summary>
/// Makes a drag cursor that shows the dragged element.
/// </summary>
public static class CursorHelper
{
    /// <summary>
    /// A cursor showing a_element as it is drawn (at most 255 pixels wide and high), its hot spot
    /// at the top left; null when there is nothing to draw.
    /// </summary>
    public static Cursor CreateCursor(FrameworkElement a_element)
    {
        if (a_element == null || a_element.ActualWidth < 1 || a_element.ActualHeight < 1)
        {
            return null;
        }
        int nWidth = (int)Math.Min(a_element.ActualWidth, 255), nHeight = (int)Math.Min(a_element.ActualHeight, 255);
        var bitmap = new RenderTargetBitmap(nWidth, nHeight, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(a_element);
        var png = new MemoryStream();
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        encoder.Save(png);
        // a cursor file of one image: the directory, its entry (size, hot spot, data length and
        // offset), then the PNG data
        var cursor = new MemoryStream();
        using (var writer = new BinaryWriter(cursor, System.Text.Encoding.ASCII, true))
        {
            writer.Write((short)0);
            writer.Write((short)2);
            writer.Write((short)1);
            writer.Write((byte)nWidth);
            writer.Write((byte)nHeight);
            writer.Write((short)0);
            writer.Write((short)0);
            writer.Write((short)0);
            writer.Write((int)png.Length);
            writer.Write(22);
            writer.Write(png.ToArray());
        }
        cursor.Position = 0;
        return new Cursor(cursor);
    }
}

using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestData;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Processing.Display;

/// <summary>
/// Compares a live display image with its reference inside the check areas of a display check.
/// </summary>
public static class CDisplayComparer
{
    private const int BYTES_PER_PIXEL = 4;

    /// <summary>
    /// Compares the Bgr32 pixels (4 bytes a pixel, row after row) of both images inside each area
    /// (a rectangle, or the ellipse inside it, from Position with Size, cut at the image's edge),
    /// sets each area's MatchSimilarity to the share of its pixels that are equal, and returns a
    /// mask of the images' size whose bytes are 0xFF for the pixels that differ inside an area,
    /// and whether every area passed its tolerance.
    /// </summary>
    public static (byte[] Mask, bool Successful) Compare(byte[] a_LivePixels, byte[] a_ReferencePixels,
        IEnumerable<CDisplayCheckArea> a_Areas, int a_Width, int a_Height)
    {
        byte[] mask = new byte[a_Width * a_Height * BYTES_PER_PIXEL];
        bool successful = true;
        foreach (CDisplayCheckArea area in a_Areas)
        {
            int count = 0, equal = 0;
            for (int y = Math.Max(0, area.Position.Y); y < Math.Min(a_Height, area.Position.Y + area.Size.Height); y++)
            {
                for (int x = Math.Max(0, area.Position.X); x < Math.Min(a_Width, area.Position.X + area.Size.Width); x++)
                {
                    if (area.AreaType == CDisplayCheckArea.EAreaType.CIRCLE && !insideEllipse(area, x, y))
                        continue;
                    int offset = (y * a_Width + x) * BYTES_PER_PIXEL;
                    count++;
                    if (samePixel(a_LivePixels, a_ReferencePixels, offset))
                        equal++;
                    else
                        Array.Fill(mask, (byte)0xFF, offset, BYTES_PER_PIXEL);
                }
            }
            area.MatchSimilarity = count == 0 ? 1.0 : (double)equal / count;
            successful &= area.CheckSuccessful;
        }
        return (mask, successful);
    }

    private static bool insideEllipse(CDisplayCheckArea a_Area, int a_X, int a_Y)
    {
        double rx = a_Area.Size.Width / 2.0, ry = a_Area.Size.Height / 2.0;
        double dx = (a_X + 0.5 - a_Area.Position.X - rx) / rx, dy = (a_Y + 0.5 - a_Area.Position.Y - ry) / ry;
        return dx * dx + dy * dy <= 1.0;
    }

    private static bool samePixel(byte[] a_Live, byte[] a_Reference, int a_Offset)
    {
        // Bgr32 leaves the fourth byte unused.
        for (int i = 0; i < BYTES_PER_PIXEL - 1; i++)
        {
            if (a_Live == null || a_Reference == null || a_Offset + i >= a_Live.Length || a_Offset + i >= a_Reference.Length || a_Live[a_Offset + i] != a_Reference[a_Offset + i])
                return false;
        }
        return true;
    }
}

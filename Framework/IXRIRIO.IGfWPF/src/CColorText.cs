using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Colours given as text in graph data ("#AARRGGBB", "#RRGGBB", a colour name).
    /// </summary>
    public static class CColorText
    {
        /// <summary>The colour of the text; the fallback for an empty or unknown text.</summary>
        public static Color toColor(string a_strColor, Color a_fallback)
        {
            if (string.IsNullOrWhiteSpace(a_strColor))
            {
                return a_fallback;
            }
            try
            {
                return (Color)ColorConverter.ConvertFromString(a_strColor.Trim());
            }
            catch (System.FormatException)
            {
                return a_fallback;
            }
        }
    }
}

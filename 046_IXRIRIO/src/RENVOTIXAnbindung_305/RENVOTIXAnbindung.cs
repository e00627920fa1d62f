namespace IXRIRIO.RENVOTIXAnbindung_305
{
    /// <summary>
    /// The memory image of firmware generation 305 of the 5578-3G. Its sizes (Konstanten) are those
    /// of generation 306, so the image is laid out as 306's: the one field is 306's image, which
    /// the firmware library of 305 is handed in its place.
    /// </summary>
    public static class RENVOTIXAnbindung
    {
        public struct Reglerabbild
        {
            public RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild stAbbild306;

            public Reglerabbild(byte dummy)
            {
                stAbbild306 = new RENVOTIXAnbindung_306.RENVOTIXAnbindung.Reglerabbild(dummy);
            }
        }
    }
}

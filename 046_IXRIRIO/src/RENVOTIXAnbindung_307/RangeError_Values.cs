namespace IXRIRIO.RENVOTIXAnbindung_307
{
    /// <summary>
    /// The three states of a selectable entry that the image keeps in the same bit of two words,
    /// as the image is read back: a clear bit in the second word is not selectable (2), else the
    /// bit of the first word tells unselected (1) from selected (0). RB_SELECTABLE is the value of
    /// a set bit.
    /// </summary>
    public enum RangeError_Values
    {
        RB_SELECTABLE_SEL = 0,
        RB_SELECTABLE_UNSEL = 1,
        RB_NOT_SELECTABLE = 2,
        RB_SELECTABLE = 1
    }
}

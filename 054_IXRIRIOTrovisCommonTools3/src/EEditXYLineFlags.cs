/*
 * Combinable bit flags, one bit each, selecting XY-line edit options; None sets no bits.
 */
using System;



namespace IXRIRIO.TrovisCommonTools3 
{
    [Flags]
    public enum EEditXYLineFlags
    {
        None = 0,
        EditMinX = 1<<0,
        EditMaxX = 1<<1,
        EditMinY = 1<<2,
        EditMaxY = 1<<3,
        ZoomXToContent = 1<<4,
        FillWithLastPoint = 1<<5,
    }

}

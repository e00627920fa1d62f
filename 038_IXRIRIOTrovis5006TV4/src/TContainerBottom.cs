namespace IXRIRIO.Trovis5006_TV4
{
    /// <summary>
    /// The ends of a cylindrical tank; the values are those of the bottom parameter.
    /// </summary>
    internal enum TContainerBottom
    {
        /// <summary>flat ends</summary>
        BOTTOM_EBEN = 0,
        /// <summary>flat ends, as the tank drawing names them</summary>
        BOTTOM = BOTTOM_EBEN,
        /// <summary>dished ends: R = D, r = 0.1 D</summary>
        BOTTOM_KLOE = 1,
        /// <summary>basket arch ends: R = 0.8 D, r = 0.154 D</summary>
        BOTTOM_KORB = 2,
        /// <summary>ends of a given crown radius R</summary>
        BOTTOM_R = 3,
        /// <summary>ends of a given crown radius R and knuckle radius r</summary>
        BOTTOM_R_r = 4,
        /// <summary>cone bottom</summary>
        TRIANGLE_BOTTOM = 5,
        /// <summary>cone bottom of a pressure tank</summary>
        TRIANGLE_BOTTOM_PRESS = 6
    }
}

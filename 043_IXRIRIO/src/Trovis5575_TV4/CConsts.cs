namespace IXRIRIO.Trovis5575_TV4
{
    /// <summary>
    /// Numbers the 5575 hooks compare with: the user levels of the module database (table
    /// "_Levels"), the plants whose picture has a variant with the heating curve (the plant
    /// number as the hooks read it, in tenths), and the operating modes of the remote mode.
    /// </summary>
    public static class CConsts
    {
        public enum EOperatorLevels
        {
            SERVICE = 2,
            MANUFACTURER = 3,
            ADMIN = 4
        }

        public enum EAnlagen
        {
            HEATING_CURVE_SIMPLE = 10,
            HEATING_CURVE_EXPANDED = 11
        }

        public enum ModeRemote
        {
            burnerAutomatic = 3
        }
    }
}

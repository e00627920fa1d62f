namespace IXRIRIO.StandardTrovis5007_TV4
{
    /// <summary>
    /// CTrovis5007Constants.cs
    /// </summary>
    public class CTrovis5007Constants
    {
        /// <summary>
        /// The index of the first element in a list.
        /// </summary>
        public const int FIRST_ITEM_POSITION = 0;

        /// <summary> The gravity </summary>
        public const double GRAVITY = 9.80665;

        /// <summary> The minimum height </summary>
        public const int MIN_RELATIVE_HEIGHT = 0;

        /// <summary>
        /// The medium count in the device
        /// </summary>
        public const int MEDIA_COUNT_OLD = 8;
        /// <summary>
        /// Number of media slots; MEDIA_COUNT_OLD is the smaller count kept beside it.
        /// </summary>
        public const int MEDIA_COUNT = 10;
        public const int TANKS_COUNT = 10;

         /// <summary> The precision </summary>
        public const double PRECISION = 0.0000001;

        /// <summary>
        /// The scaling factor used across the project
        /// </summary>
        public const double SCALING_FACTOR_THOUSAND = 1000.0;
        /// <summary>
        /// Reader and writer must use the same factor for a value, or values drift on every round
        /// trip.
        /// </summary>
        public const double SCALING_FACTOR_THOUSANDTH = 0.001;
        public const double SCALING_FACTOR_HUNDRED_THOUSAND = 100000.0;
        public const double SCALING_FACTOR_HUNDREDTH_THOUSANDTH = 0.00001;
        public const double SCALING_FACTOR_TEN_THOUSAND = 10000.0;
        /// <summary>
        /// Densities use the ten-thousandth scale; 10000 corresponds to 1.0.
        /// </summary>
        public const double SCALING_FACTOR_DENSITY = 0.0001;
        public const double SCALING_FACTOR_HUNDRED = 100.0;
        public const double SCALING_FACTOR_HUNDREDTH = 0.01;

        /// <summary>
        /// The measuring units in Trovis
        /// </summary>
        public static readonly string[] UNITS = { "%", "kg", "Nm³", "L", "ft³", "lbs"};
    }
}

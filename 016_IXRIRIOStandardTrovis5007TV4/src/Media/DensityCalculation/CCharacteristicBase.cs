using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    /// <summary>
    /// Computation of the physical properties of gas and liquids
    /// </summary>
    internal abstract class CCharacteristicBase
    {
        /// <summary>
        /// Gets the supported atmospheric characteristics.
        /// </summary>
        /// <value>The atmospheric characteristics.</value>
        protected abstract int[] AtomsphericCharacteristic { get; }

        /// <summary>
        /// Gets the normalized characteristic.
        /// </summary>
        /// <value>The normalized characteristic.</value>
        protected abstract Point[] NormalizedCharacteristic { get; }

        /// <summary>
        /// Gets the critical characteristics.
        /// </summary>
        /// <value>The critical characteristics.</value>
        protected virtual int[] CriticalCharacteristic { get; } =
            {
                535700, // Ammoniak NH3  
                436100, // Chlor Cl
                314100, // Äthylen C2H4 
                466000, // Fluor F  
                162800, // Helium He  
                214600, // Stickstoff N2  
                162800, // Luft N2,02  
            };

        /// <summary>
        /// Denormalizes the value.
        /// </summary>
        /// <param name="a_normalizedValue">The normalized value.</param>
        /// <param name="a_densityMedium">The density medium.</param>
        /// <returns>a gaszol denormalized value</returns>
        protected abstract int DenormalizeValue(int a_normalizedValue, EDensityMedium a_densityMedium);


        /// <summary>
        /// Gets the length of the normalized characteristic.
        /// </summary>
        /// <value>The length of the normalized characteristic.</value>
        public virtual int NormalizedCharacteristicLength
        {
            get { return NormalizedCharacteristic.Length; }
        }

        /// <summary>
        /// Calculates the density of the gaz.
        /// </summary>
        /// <param name="a_pressure">The pressure in millibar.</param>
        /// <param name="a_factor">The factor.</param>
        /// <param name="a_densityMedium">The density medium.</param>
        /// <returns>density in kg/m³ * 1000</returns>
        public int CalculatePressuredDependendValue(int a_pressure, int a_factor, EDensityMedium a_densityMedium)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
                a_densityMedium = EDensityMedium.AR;

            var normalizedPressure = NormalizeValue(a_pressure, a_densityMedium);
            var normalizedResult = GetY(normalizedPressure);

            var denormalizedResult = DenormalizeValue(normalizedResult, a_densityMedium);

            return MulDiv(denormalizedResult, a_factor, DECIMAL_FACTOR);
        }


        /// <summary>
        /// Normalizes the value.
        /// </summary>
        /// <param name="a_value">The value.</param>
        /// <param name="a_densityMedium">The density medium.</param>
        /// <returns>a normalized value</returns>
        internal virtual int NormalizeValue(int a_value, EDensityMedium a_densityMedium)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
                a_densityMedium = EDensityMedium.AR;

            // The span is the critical pressure minus 1013 mbar. For the first table entry that is
            // 49100 − 1013 = 48087, so an input of 4809 normalizes to 100.
            var result = MulDiv(a_value, DECIMAL_FACTOR,
                m_criticalPressure[(int)a_densityMedium] - ATMOSPHERE_PRESSURE);

            // Clamping keeps the lookup inside the curve's 0..1000 x range, so pressures above
            // critical yield the critical value.
            if (result < 0)
                result = 0;

            if (result > DECIMAL_FACTOR)
                result = DECIMAL_FACTOR;

            return result;
        }

        /// <summary>
        /// Gets the characteristic point X.
        /// </summary>
        /// <param name="a_index">The index.</param>
        /// <returns>The point value</returns>
        protected virtual int GetCharacteristicPointX(int a_index)
        {
            return NormalizedCharacteristic[a_index].X;
        }

        /// <summary>
        /// Gets the characteristic point Y.
        /// </summary>
        /// <param name="a_index">The index.</param>
        /// <returns>The point value</returns>
        protected virtual int GetCharacteristicPointY(int a_index)
        {
            return NormalizedCharacteristic[a_index].Y;
        }

        /// <summary>
        /// Gets the Y.
        /// </summary>
        /// <param name="a_pressure">The pressure in bar</param>
        /// <returns>normalized gas density characteristic</returns>
        protected int GetY(int a_pressure)
        {
            var result = a_pressure;

            // Scans segments from the top down and interpolates linearly in the first segment
            // whose start is at or below the input. Index 0 also takes inputs below the first
            // point. This assumes X is ascending and there are at least two points.
            for (var i = NormalizedCharacteristicLength - 2; i >= 0; i--)
            {
                var xi = GetCharacteristicPointX(i);

                if (a_pressure >= xi || i == 0)
                {
                    var xid = GetCharacteristicPointX(i + 1) - xi;

                    // A segment of zero width would divide by zero; the raw input is then returned
                    // unchanged.
                    if (xid == 0)
                        break;

                    var yj = GetCharacteristicPointY(i);
                    var yjd = GetCharacteristicPointY(i + 1) - yj;

                    var temp = yjd * (a_pressure - xi);

                    temp /= xid;
                    temp += yj;

                    result = temp;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Muls the div without integer overflow.
        /// </summary>
        /// <param name="a_a">a.</param>
        /// <param name="a_b">The b.</param>
        /// <param name="a_c">The c.</param>
        /// <returns>result</returns>
        public static int MulDiv(int a_a, int a_b, int a_c)
        {
            // Rounds half away from zero by working in tenths. MulDiv(7, 1, 2) gives 70/2 = 35,
            // then (35+5)/10 = 4. The long intermediate avoids overflow in a_a*a_b, but the cast
            // back to int can still truncate, and a_c must not be 0.
            var result = ((long)a_a * 10L * a_b / a_c);

            if (result < 0)
            {
                return (int)((result - 5) / 10);
            }
            else
            {
                return (int)((result + 5) / 10);
            }
        }

        #region private fields

        private readonly int[] m_criticalPressure =
        {
            49100, // APK_BAR   Ammoniak NH3 
            50400, // APK_BAR   Chlor Cl
            34000, //APK_BAR   Äthylen C2H4 
            73800, //APK_BAR   Fluor F  
            46000, //APK_BAR   Helium He  
            50400, //  APK_BAR   Stickstoff N2  
            46000 // APK_BAR   Luft N2,02  
        };

        #endregion

        #region private constants

        private const int ATMOSPHERE_PRESSURE = 1013;

        #endregion

        #region internal constants

        internal const int DECIMAL_FACTOR = 1000;

        #endregion
    }
}

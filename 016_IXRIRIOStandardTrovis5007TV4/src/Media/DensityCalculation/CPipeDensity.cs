using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    /// <summary>
    /// Computation of cylinder filling values
    /// </summary>
    internal class CPipeDensity
    {

        /// <summary>
        /// Calculates the density.
        /// </summary>
        /// <param name="a_pressure">The a_pressure.</param>
        /// <param name="a_densityFactor">The a_density_factor.</param>
        /// <param name="a_densityMedium">The density medium.</param>
        /// <param name="a_temperature">The a_temperature chat10.</param>
        /// <param name="a_xFactor">The a_x_factor.</param>
        /// <returns>a gas density</returns>
        public int CalculateDensity(int a_pressure, int a_densityFactor,
            EDensityMedium a_densityMedium,
            int a_temperature,
            int a_xFactor)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
                a_densityMedium = EDensityMedium.AR;

            // calculate compressibility factor
            int factor = CalculateFactor(a_xFactor, a_densityMedium, m_factor_m)
                * CGasTemperatureCharacteristic.Instance.NormalizeValue(a_pressure, a_densityMedium) / 1000
                + CalculateFactor(a_xFactor, a_densityMedium, m_factor_b);


            // calculate gas temperature
            m_gasTemperature = CGasTemperatureCharacteristic.Instance.CalculatePressuredDependendValue(
                a_pressure, 1000, a_densityMedium);




            // calculate dependency of medium temperature and pipe
            var temperatureX = ((a_temperature + ABSOLUTE_KELVIN - m_gasTemperature) * a_xFactor / X_FACTOR_DIGITS) + m_gasTemperature;

            //  calculate denominator
            var denominator = CCharacteristicBase.MulDiv(factor * m_specific_gas_constant[(int)a_densityMedium], temperatureX, 1000000);

            // Guards the next MulDiv against division by zero when the factor or temperature
            // collapses to 0.
            if (denominator == 0)
                denominator = 1;

            // calculate nominator
            var nominator = CCharacteristicBase.MulDiv((a_pressure + PRESSURE_ATMOSPHERE) * 1000, 100000, denominator);


            // apply denisty factor
            return CCharacteristicBase.MulDiv(nominator, a_densityFactor, 1000);

        }

        /// <summary>
        /// Calculates the factor.
        /// </summary>
        /// <param name="a_xFactor">The a_x_factor.</param>
        /// <param name="a_densityMedium">The density medium.</param>
        /// <param name="a_factorMatrix">The a_factor_matrix.</param>
        /// <returns>a factor</returns>
        private int CalculateFactor(int a_xFactor, EDensityMedium a_densityMedium, Tuple<int, int, int, int>[] a_factorMatrix)
        {
            if (a_densityMedium == EDensityMedium.Unknown)
                a_densityMedium = EDensityMedium.AR;

            // Each coefficient scales one power of the x factor percentage, so at x = 100 the
            // result is Item1 + Item2 + Item3 + Item4. For the first m_factor_b row that is 89 −
            // 200 + 157 + 954 = 1000.
            var result = CCharacteristicBase.MulDiv(a_factorMatrix[(int)a_densityMedium].Item1,
                                                                   a_xFactor * a_xFactor * a_xFactor,
                                                                   1000000)
                + CCharacteristicBase.MulDiv(a_factorMatrix[(int)a_densityMedium].Item2,
                                                          a_xFactor * a_xFactor,
                                                          10000)
                + CCharacteristicBase.MulDiv(a_factorMatrix[(int)a_densityMedium].Item3,
                                                          a_xFactor,
                                                          X_FACTOR_DIGITS)
                + a_factorMatrix[(int)a_densityMedium].Item4;

            return result;
        }

        /// <summary>
        /// Gets the gas temperature chat10 in °C.
        /// </summary>
        /// <param name="a_temperatureFactor">The temperature factor.</param>
        /// <returns>gastemperature</returns>
        public float GetGasTemperature(int a_temperatureFactor)
        {
            // The scaled product is divided as a float, so the fraction is kept in the result.
            return (m_gasTemperature - ABSOLUTE_KELVIN) * a_temperatureFactor / 1000f;
        }

        #region private fields

        readonly int[] m_specific_gas_constant =
        {
            208110, // J/kg°K Ammoniak NH3 
            259810, // J/kg°K Chlor Cl
            296820, // J/kg°K Äthylen C2H4 
            188910, // J/kg°K Fluor F
            518330, // J/kg°K Helium He
            296400, // J/kg°K Stickstoff N2
            518330, // J/kg°K Luft N2,02
        };


        /// <summary>
        /// Offset coefficients per medium, in EDensityMedium order; each row sums to about 1000 at
        /// x = 100.
        /// </summary>
        readonly Tuple<int, int, int, int>[] m_factor_b =
        {
                  new Tuple<int, int, int, int>(89, -200, 157, 954), //NH3
                  new Tuple<int, int, int, int>(85, -198, 162, 951), //CL
                  new Tuple<int, int, int, int>(144, -307, 217, 946), //C2H4
                  new Tuple<int, int, int, int>(49,  -91,   63, 951), //F
                  new Tuple<int, int, int, int>(51, -135, 133, 949), //He
                  new Tuple<int, int, int, int>(38,  -88,   80, 955), //N2
                  new Tuple<int, int, int, int>(51, -135, 133, 949)  //Air
        };

        /// <summary>
        /// calculate factor m
        /// </summary>
        readonly Tuple<int, int, int, int>[] m_factor_m =
        {
                  new Tuple<int, int, int, int>(1039,-2211, 1659,-520), //NH3
                  new Tuple<int, int, int, int>(1006,-2139, 1609,-511), //CL
                  new Tuple<int, int, int, int>(1324,-2741, 1915,-495), //C2H4
                  new Tuple<int, int, int, int>(-187,  356,  -60,-531), //F
                  new Tuple<int, int, int, int>(619,-1368, 1159,-517), //He
                  new Tuple<int, int, int, int>(-156,  254,  72,-539), //N2
                  new Tuple<int, int, int, int>(619,-1368, 1159,-517)  //Air
        };

        private int m_gasTemperature;
        #endregion

        #region private const fields

        private const int ABSOLUTE_KELVIN = 273150;
        private const int PRESSURE_ATMOSPHERE = 1013;
        private const int X_FACTOR_DIGITS = 100;

        #endregion

        static readonly Lazy<CPipeDensity> m_instance = new Lazy<CPipeDensity>(() => new CPipeDensity());

        public static CPipeDensity Instance
        {
            get { return m_instance.Value; }
        }
    }
}

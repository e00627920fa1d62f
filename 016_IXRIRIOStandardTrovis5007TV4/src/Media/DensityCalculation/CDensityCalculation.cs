/*
 * Computes liquid, tank and measuring-pipe densities as scaled integers, using the shared
 * liquid-density, gas-density and pipe-density calculators. The constructor only stores values;
 * CalculateDensities must be called to replace the three density properties. Any density that
 * CalculateDensities does not compute keeps the value passed to the constructor. The manual
 * setting decides which pressure feeds the liquid and tank densities (the configured absolute
 * operating pressure or the relative sensor reading) and which gas column correction mode applies.
 * Liquid and tank densities are computed first because the pipe density can fall back to the tank
 * density.
 */
using System;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    /// <summary>
    /// Calculation of density.
    /// </summary>
    public class CDensityCalculation
    {
        /// <summary>
        /// These inputs are fixed at construction; only the three density properties change
        /// afterwards.
        /// </summary>
        readonly bool m_isPipeInside;
        readonly bool m_isDensityCalculationManual;
        readonly EDensityMedium m_densityMedium;
        readonly int m_operatingPressureAbsolute;
        readonly int m_pressureSensorRelativValue;
        readonly int m_ambientTemperature;
        readonly EGasColumnCorrection m_manualGasColumnCorrection;
        readonly EGasColumnCorrection m_automaticGasColumnCorretion;
        readonly int m_hardwareTemperature;
        readonly int m_faktorX;
        private readonly int m_liquidDensityFactor;
        private readonly int m_tankDensityFactor;
        private readonly int m_pipeDensityFactor;

        /// <summary>
        /// The three density properties start with the constructor's values and serve as fallbacks
        /// when the medium is Unknown or no calculation applies.
        /// </summary>
        public int LiquidDensity { get; private set; }

        public int TankDensity { get; private set; }

        public int MeasuringPipeDensity { get; private set; }

        internal const int DECIMAL_FACTOR = 1000;
        internal const byte PERCENT_FACTOR = 100;
        internal const int PRESSURE_FACTOR = 1000;
        internal const short FLOATING_POINT_FACTOR_DENSTITY = 10000;
        /// <summary>
        /// Standard atmospheric pressure in mbar, subtracted from the absolute operating pressure
        /// to get a relative one.
        /// </summary>
        internal const int PRESSURE_ATMOSPHERE = 1013;

        /// <summary>
        /// Initializes a new instance of the <see cref="CDensityCalculation"/> class.
        /// </summary>
        /// <param name="a_isPipeInside">if set to <c>true</c> [a_is_pipe_inside].</param>
        /// <param name="a_liquidDensity">The a_liquid_density.</param>
        /// <param name="a_liquidDensityFactor">The liquid density factor.</param>
        /// <param name="a_tankDensity">The tank density.</param>
        /// <param name="a_tankDensityFactor">The tank density factor.</param>
        /// <param name="a_measuringPipeDensity">The measuring pipe density.</param>
        /// <param name="a_pipeDensityFactor">The pipe density factor.</param>
        /// <param name="a_isDensityCalculationManual">if set to <c>true</c> [a_density_calculation_manual].</param>
        /// <param name="a_densityMedium">The density medium.</param>
        /// <param name="a_operatingPressure">The operating pressure in mbar absolute</param>
        /// <param name="a_pressureSensorValue">The pressure sensor value in mbar relative</param>
        /// <param name="a_ambientTemperature">The temparature in °C as chat100</param>
        /// <param name="a_manualGasColumnCorrection">The manual gas column correction.</param>
        /// <param name="a_automaticGasColumnCorretion">The automatic gas column corretion.</param>
        /// <param name="a_hardwareTemperature">The hardware temperature as chat10 in Kelvin.</param>
        /// <param name="a_faktorX">The faktor X.</param>
        public CDensityCalculation(bool a_isPipeInside,
            int a_liquidDensity, int a_liquidDensityFactor,
            int a_tankDensity, int a_tankDensityFactor,
            int a_measuringPipeDensity, int a_pipeDensityFactor,
            bool a_isDensityCalculationManual, EDensityMedium a_densityMedium,
            int a_operatingPressure, int a_pressureSensorValue,
            int a_ambientTemperature, EGasColumnCorrection a_manualGasColumnCorrection,
            EGasColumnCorrection a_automaticGasColumnCorretion,
            int a_hardwareTemperature, int a_faktorX)
        {
            this.m_isPipeInside = a_isPipeInside;
            this.LiquidDensity = a_liquidDensity;
            this.m_liquidDensityFactor = a_liquidDensityFactor;
            this.TankDensity = a_tankDensity;
            this.m_tankDensityFactor = a_tankDensityFactor;
            this.MeasuringPipeDensity = a_measuringPipeDensity;
            this.m_pipeDensityFactor = a_pipeDensityFactor;
            this.m_isDensityCalculationManual = a_isDensityCalculationManual;
            this.m_densityMedium = a_densityMedium;
            this.m_operatingPressureAbsolute = a_operatingPressure;
            this.m_pressureSensorRelativValue = a_pressureSensorValue;
            this.m_ambientTemperature = a_ambientTemperature;
            this.m_manualGasColumnCorrection = a_manualGasColumnCorrection;
            this.m_automaticGasColumnCorretion = a_automaticGasColumnCorretion;
            this.m_hardwareTemperature = a_hardwareTemperature;
            this.m_faktorX = a_faktorX;
        }

        /// <summary>
        /// Calculates the densities.
        /// </summary>
        public void CalculateDensities()
        {
            // Example: an absolute 3013 mbar gives 2000 relative. Anything below 1013 is clamped
            // to 0, so no negative pressure reaches the characteristics.
            var manualOperatingPressureRelative = m_operatingPressureAbsolute - PRESSURE_ATMOSPHERE;

            if (manualOperatingPressureRelative < 0)
            {
                manualOperatingPressureRelative = 0;
            }

            // Without an inside pipe the x factor is 100. CPipeDensity's blend (T + 273150 - G) *
            // 100 / 100 + G then reduces to the given temperature plus 273150, and the gas
            // temperature G drops out.
            var xFactor = m_isPipeInside ? m_faktorX : 100;

            // Manual mode uses the configured operating pressure and the manual gas column
            // correction mode.
            if (m_isDensityCalculationManual)
            {
                if (m_densityMedium != EDensityMedium.Unknown)
                {
                    LiquidDensity = CLiquidDensityCharacteristic.Instance.CalculatePressuredDependendValue
                        (manualOperatingPressureRelative, m_liquidDensityFactor, m_densityMedium);

                    // The tank density uses the tank density factor passed to the constructor.
                    TankDensity = CGasDensityCharacteristic.Instance.CalculatePressuredDependendValue(
                        manualOperatingPressureRelative, m_tankDensityFactor, m_densityMedium);
                    
                    // The lambda runs only if the correction mode is Manual. It computes the pipe
                    // density from the relative operating pressure, with the ambient temperature
                    // scaled by 10 as on the automatic path.
                    MeasuringPipeDensity = calculateMeasuringPipeDensity(m_manualGasColumnCorrection,
                                                                         manualOperatingPressureRelative,
                                                                         m_ambientTemperature,
                                                                         xFactor,
                                                                         () =>
                                                                             CPipeDensity.Instance
                                                                                 .CalculateDensity
                                                                             (manualOperatingPressureRelative,
                                                                                 m_liquidDensityFactor,
                                                                                 m_densityMedium,
                                                                                 m_ambientTemperature * 10,
                                                                                 xFactor));
                }
                else
                {
                    // With an Unknown medium, Manual mode recomputes nothing: the lambda returns
                    // the current MeasuringPipeDensity, and Automatic mode also ends with that
                    // value. Only Off changes it, to the tank density.
                    MeasuringPipeDensity = calculateMeasuringPipeDensity(m_manualGasColumnCorrection,
                                                                         m_pressureSensorRelativValue,
                                                                         m_ambientTemperature,
                                                                         xFactor,
                                                                         () => MeasuringPipeDensity);
                }
            }
            else
            {
                // Automatic mode reads the liquid and tank densities at the relative sensor
                // pressure.
                if (m_densityMedium != EDensityMedium.Unknown)
                {
                    LiquidDensity = CLiquidDensityCharacteristic.Instance.CalculatePressuredDependendValue
                        (m_pressureSensorRelativValue, m_liquidDensityFactor, m_densityMedium);

                    TankDensity = CGasDensityCharacteristic.Instance.CalculatePressuredDependendValue(
                        m_pressureSensorRelativValue, m_tankDensityFactor, m_densityMedium);

                    // The automatic branch passes the automatic correction mode and the
                    // relative sensor pressure.
                    MeasuringPipeDensity = calculateMeasuringPipeDensity(m_automaticGasColumnCorretion,
                                                                         m_pressureSensorRelativValue,
                                                                         m_ambientTemperature,
                                                                         xFactor,
                                                                         () =>
                                                                             CPipeDensity.Instance
                                                                                 .CalculateDensity
                                                                             (manualOperatingPressureRelative,
                                                                                 m_liquidDensityFactor,
                                                                                 m_densityMedium,
                                                                                 m_ambientTemperature * 10,
                                                                                 xFactor));
                }
                else
                {
                    // For an Unknown medium the liquid and tank densities keep their constructor
                    // values. The pipe density changes only if the correction mode is Off.
                    MeasuringPipeDensity = calculateMeasuringPipeDensity(m_automaticGasColumnCorretion,
                                                                         m_pressureSensorRelativValue,
                                                                         m_hardwareTemperature, xFactor, () => MeasuringPipeDensity);
                }
            }
        }

        /// <summary>
        /// Picks the pipe density for a correction mode. Off copies the tank density and Manual
        /// runs the supplied function. Automatic computes it through CPipeDensity with the pipe
        /// density factor and the temperature scaled by 10. Any other mode throws
        /// NotSupportedException.
        /// </summary>
        private int calculateMeasuringPipeDensity(EGasColumnCorrection a_gasColumnCorrection,
                                                  int a_pressure, int a_temperature, int a_xFactor,
                                                  Func<int> a_manualFunction)
        {
            switch (a_gasColumnCorrection)
            {
                case EGasColumnCorrection.Off:
                    return TankDensity;
                case EGasColumnCorrection.Manual:
                    return a_manualFunction();
                case EGasColumnCorrection.Automatic:
                    // For an Unknown medium no automatic value is computed; the switch breaks and
                    // the current MeasuringPipeDensity is returned unchanged.
                    if (m_densityMedium != EDensityMedium.Unknown)
                    {
                        return CPipeDensity.Instance.CalculateDensity(a_pressure,
                            m_pipeDensityFactor,
                            m_densityMedium, a_temperature * 10, 
                            a_xFactor);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            return MeasuringPipeDensity;
        }
    }
}

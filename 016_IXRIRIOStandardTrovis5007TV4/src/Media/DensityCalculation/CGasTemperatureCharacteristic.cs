/*
 * Supplies the gas temperature curve. It reuses the base normalization and interpolation but swaps
 * in critical temperatures, so a pressure maps to a temperature between the medium's atmospheric
 * and critical temperature. CPipeDensity uses this instance in two ways: to normalize the pressure
 * for its compressibility factor and to obtain the gas temperature. A single instance is created
 * lazily on first use.
 */
using System;
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    internal class CGasTemperatureCharacteristic : CCharacteristicBase
    {
        private static readonly Lazy<CGasTemperatureCharacteristic> m_instance =
            new Lazy<CGasTemperatureCharacteristic>(() => new CGasTemperatureCharacteristic());

        public static CGasTemperatureCharacteristic Instance
        {
            get
            {
                return m_instance.Value;
            }
        }


        readonly int[] m_criticalTemperature =
        {
            150900 , // APK_CELSIUS Ammoniak NH3 
            154600 , // APK_CELSIUS Chlor Cl
            125700 , // APK_CELSIUS Äthylen C2H4 
            304200 , // APK_CELSIUS Fluor F
            190600 , // APK_CELSIUS Helium He
            282300 , // APK_CELSIUS Stickstoff N2 
            190600 , // APK_CELSIUS Luft N2,02
        };

        /// <summary>
        /// This override affects only DenormalizeValue. Pressure normalization in the base class
        /// still reads its own critical pressure table.
        /// </summary>
        protected override int[] CriticalCharacteristic
        {
            get
            {
                return this.m_criticalTemperature;
            }
        }

        /// <summary>
        /// A rising, concave curve from (0,0) to (1000,1000). Normalized pressure 100 lands exactly
        /// on the point (100,325).
        /// </summary>
        readonly Point[] m_normalizedTemperature =
        {
            new Point ( 0 , 0 )   ,
            new Point ( 10 , 65 )  ,
            new Point ( 20 , 107 )  ,
            new Point ( 30 , 145 )  ,
            new Point ( 40 , 180 )  ,
            new Point ( 60 , 236 )  ,
            new Point ( 80 , 284 )  ,
            new Point ( 100 , 325 )  ,
            new Point ( 150 , 407 )  ,
            new Point ( 200 , 475 )  ,
            new Point ( 300 , 587 )  ,
            new Point ( 400 , 673 )  ,
            new Point ( 600 , 807 )  ,
            new Point ( 750 , 890 )  ,
            new Point ( 850 , 937 )  ,
            new Point ( 1000 , 1000 )  ,
        };

        protected override Point[] NormalizedCharacteristic
        {
            get
            {
                return this.m_normalizedTemperature;
            }
        }

        /// <summary>
        /// The lower end of the temperature range for each medium, in the same medium order as the
        /// critical temperature table.
        /// </summary>
        readonly int[] m_atmosphericTemperature =
        {
            87300,  // APK_GAS_TEMPERATUR, Ammoniak NH3
            90200 ,// APK_GAS_TEMPERATUR, Chlor Cl
            76800 ,// APK_GAS_TEMPERATUR, Äthylen C2H4 
            191700,  // APK_GAS_TEMPERATUR, Fluor F
            111600 ,// APK_GAS_TEMPERATUR, Helium He
            169400 ,// APK_GAS_TEMPERATUR, Stickstoff N2
            111600 ,// APK_GAS_TEMPERATUR, Luft N2,02
        };

        protected override int[] AtomsphericCharacteristic
        {
            get
            {
                return this.m_atmosphericTemperature;
            }
        }

        /// <summary>
        /// The same mapping as the gas density curve, applied to temperatures. For the first
        /// medium, y 325 gives MulDiv(325, 63600, 1000) = 20670, plus 87300 = 107970.
        /// </summary>
        protected override int DenormalizeValue(int a_normalizedDensity, EDensityMedium a_densityMedium)
        {
            return MulDiv(a_normalizedDensity, this.CriticalCharacteristic[(int)a_densityMedium] - this.AtomsphericCharacteristic[(int)a_densityMedium], DECIMAL_FACTOR) + this.AtomsphericCharacteristic[(int)a_densityMedium];
        }
    }
}

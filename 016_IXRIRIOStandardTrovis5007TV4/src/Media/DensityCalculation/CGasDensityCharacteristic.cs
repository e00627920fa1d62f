/*
 * Supplies the gas-density curve for the shared characteristic calculation. The base class
 * normalizes a pressure to 0..1000, interpolates this table and passes the result to
 * DenormalizeValue here. DenormalizeValue maps it onto the range between the medium's atmospheric
 * gas density and the inherited critical value. One lazily created instance serves every caller.
 */
using System;
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{

    internal class CGasDensityCharacteristic : CCharacteristicBase
    {
        private static readonly Lazy<CGasDensityCharacteristic> m_instance =
            new Lazy<CGasDensityCharacteristic>(() => new CGasDensityCharacteristic());

        public static CGasDensityCharacteristic Instance
        {
            get
            {
                return m_instance.Value;
            }
        }

        /// <summary>
        /// X is normalized pressure and Y is normalized density, both 0 to 1000, with X ascending
        /// as the base interpolation requires. For x 100, the segment from (50,22) to (140,60)
        /// gives 22 + 38 * 50 / 90 = 43 with integer division.
        /// </summary>
        readonly Point[] m_normalizedGasDensity =
        {
           new Point ( 0 , 0 )   ,
           new Point ( 50 , 22 )  ,
           new Point ( 140 , 60 )  ,
           new Point ( 189 , 81 )  ,
           new Point ( 319 , 140 )  ,
           new Point ( 460 , 210 )  ,
           new Point ( 534 , 250 )  ,
           new Point ( 658 , 330 )  ,
           new Point ( 800 , 445 )  ,
           new Point ( 865 , 520 )  ,
           new Point ( 896 , 564 )  ,
           new Point ( 922 , 610 )  ,
           new Point ( 949 , 660 )  ,
           new Point ( 982 , 778 )  ,
           new Point ( 992 , 822 )  ,
           new Point ( 1000 , 1000 )  ,
        };

        protected override Point[] NormalizedCharacteristic
        {
            get
            {
                return this.m_normalizedGasDensity;
            }
        }

        /// <summary>
        /// Indexed by the integer value of the medium, so its order must match the other per-medium
        /// tables.
        /// </summary>
        readonly int[] m_atmosphericGasDensity =
        {
          5800  , // APK_GAS_DENSITY	, Ammoniak NH3
          4500  , // APK_GAS_DENSITY	, Chlor Cl
          4600  , // APK_GAS_DENSITY	, Äthylen C2H4 
          700  , // APK_GAS_DENSITY	, Fluor F
          1800 ,// APK_GAS_DENSITY	, Helium He
          2100  , // APK_GAS_DENSITY	, Stickstoff N2 
          1800 ,// APK_GAS_DENSITY	, Luft N2,02
        };

        protected override int[] AtomsphericCharacteristic
        {
            get
            {
                return this.m_atmosphericGasDensity;
            }
        }

        /// <summary>
        /// Computes atmospheric + y * (critical - atmospheric) / 1000 with MulDiv rounding. For the
        /// first medium, y 500 gives 264950 + 5800 = 270750.
        /// </summary>
        protected override int DenormalizeValue(int a_normalizedDensity, EDensityMedium a_densityMedium)
        {
            return MulDiv(a_normalizedDensity, this.CriticalCharacteristic[(int)a_densityMedium] - this.AtomsphericCharacteristic[(int)a_densityMedium], DECIMAL_FACTOR) + this.AtomsphericCharacteristic[(int)a_densityMedium];
        }
    }
}

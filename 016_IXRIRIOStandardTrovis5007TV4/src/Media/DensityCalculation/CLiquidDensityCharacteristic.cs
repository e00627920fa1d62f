/*
 * Supplies the liquid-density curve, which falls as normalized pressure rises, unlike the gas
 * curves. DenormalizeValue maps normalized 1000 to the medium's atmospheric liquid density and
 * normalized 0 to the inherited critical value. Liquid density therefore drops toward the critical
 * value as pressure nears the critical pressure. One lazily created instance is shared.
 */
using System;
using System.Drawing;

namespace IXRIRIO.StandardTrovis5007_TV4.Media.DensityCalculation
{
    internal class CLiquidDensityCharacteristic : CCharacteristicBase
    {
        private static readonly Lazy<CLiquidDensityCharacteristic> m_instance =
            new Lazy<CLiquidDensityCharacteristic>(() => new CLiquidDensityCharacteristic());

        public static CLiquidDensityCharacteristic Instance
        {
            get
            {
                return m_instance.Value;
            }
        }


        /// <summary>
        /// Y falls from 1000 at X 0 to 0 at X 1000, while X must still ascend for the base
        /// interpolation.
        /// </summary>
        readonly Point[] m_normalizedLiquidDensity =
        {
            new Point ( 0 , 1000 )   ,
            new Point ( 10 , 975 )  ,
            new Point ( 28 , 937 )  ,
            new Point ( 60 , 890 )  ,
            new Point ( 91 , 853 )  ,
            new Point ( 120 , 822 )  ,
            new Point ( 180 , 773 )  ,
            new Point ( 272 , 706 )  ,
            new Point ( 293 , 691 )  ,
            new Point ( 463 , 586 )  ,
            new Point ( 682 , 454 )  ,
            new Point ( 810 , 364 )  ,
            new Point ( 920 , 266 )  ,
            new Point ( 975 , 160 )  ,
            new Point ( 990 , 114 )  ,
            new Point ( 1000 , 0 )  ,
        };

        protected override Point[] NormalizedCharacteristic
        {
            get
            {
                return this.m_normalizedLiquidDensity;
            }
        }

        /// <summary>
        /// The upper end of the liquid-density range for each medium, in the same medium order as
        /// the inherited critical table.
        /// </summary>
        readonly int[] m_atmosphericLiquidDensity =
        {
            1394000 , // APK_LIQUID_DENSITY	, Ammoniak NH3
            1141000 , //APK_LIQUID_DENSITY	, Chlor Cl
            808500 , //APK_LIQUID_DENSITY	, Äthylen C2H4
            1260300 , //APK_LIQUID_DENSITY	, Fluor F
            422600 , //APK_LIQUID_DENSITY	, Helium He  
            567900 , //APK_LIQUID_DENSITY 	, Stickstoff N2  
            422600 , //APK_LIQUID_DENSITY	, Luft N2,02   
        };

        protected override int[] AtomsphericCharacteristic
        {
            get
            {
                return this.m_atmosphericLiquidDensity;
            }
        }

        /// <summary>
        /// Computes critical + y * (atmospheric - critical) / 1000. For the first medium, y 1000
        /// gives 858300 + 535700 = 1394000, which is the atmospheric value.
        /// </summary>
        protected override int DenormalizeValue(int a_normalizedDensity, EDensityMedium a_densityMedium)
        {
            return MulDiv(a_normalizedDensity, this.AtomsphericCharacteristic[(int)a_densityMedium] - this.CriticalCharacteristic[(int)a_densityMedium], DECIMAL_FACTOR) + this.CriticalCharacteristic[(int)a_densityMedium];
        }
    }
}

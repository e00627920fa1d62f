using System;

namespace IXRIRIO.TrovisCommonTools3
{
    /// <summary>
    /// Class for calculating a scale
    /// </summary>
    public class CScale
    {
        /// <summary>
        /// Method for calculating the scales
        /// </summary>
        /// <param name="a_fMin">Smallest needed value</param>
        /// <param name="a_fMax">Largest needed value</param>
        /// <param name="a_nMaxValues">Maximal count of values</param>
        /// <param name="a_fScales">Scale to be used</param>
        /// <param name="a_fPresition">Presition values to be included</param>
        /// <param name="a_strFormatString">The string that must be used to format the values</param>
        /// <returns>An array with the needed values</returns>
        public static double[] calculateScale(double a_fMin, double a_fMax, int a_nMaxValues, double a_fPresition, double[] a_fScales, out string a_strFormatString)
        {
            // At least two values are needed to form one step.
            if (a_nMaxValues < 2)
            {
                throw new System.ArgumentException("Es müssen mind. 2 Werte erzeugt werden !");
            }

            double fDistance = a_fMax - a_fMin;

            // A range that crosses zero needs at least three values.
            if (System.Math.Sign(a_fMax) > 0 && System.Math.Sign(a_fMin) < 0 && a_nMaxValues<3)
            {
                throw new System.ArgumentException("Es müssen mind 3 Werte angegeben werden, wenn über 0 gegangen wird.");
            }


            if (fDistance <= 0)
            {
                throw new System.ArgumentException("Maximum muss größer als Minimum sein.");
            }

            // get the 10 exponent for the fittest scale (if the presition shall 1.000.000 the exponent is 6) 
            double fExpDouble = System.Math.Log10(fDistance - a_fPresition);
            Int32 nExp = (Int32)(System.Math.Floor(fExpDouble));
            double fMagnify = System.Math.Pow(10, nExp);

            // set the start values
            double fStepWithUnits = 0;
            // This is the ideal step in magnify units. For example, 100/(100·4) = 0.25 for 5
            // values.
            double fMainScale = fDistance / (fMagnify * (a_nMaxValues - 1));


            // chose the wished scale in the right size
            Int32 nScalaIndex = 0;
            double fMultiplicator = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(fMainScale)));

            double fStepInMagnifyUnits = 0;
            Int32 nCount = Int32.MaxValue;
            Double fRealMin = a_fMin;



            // a_fScales must be non-empty and ascending. Candidates are tried in order, wrapping
            // around ×10, until the tick count fits a_nMaxValues.
            while (nCount > a_nMaxValues)
            {
                fStepInMagnifyUnits = a_fScales[nScalaIndex] * fMultiplicator;
                nScalaIndex++;

                // we can go ahead in magnification
                if (nScalaIndex == a_fScales.Length)
                {
                    // start from beginning
                    nScalaIndex = 0;

                    // increase the magnification
                    fMultiplicator = fMultiplicator * 10;
                }
                fStepWithUnits = fStepInMagnifyUnits * fMagnify;



                double fDevidedMin = System.Math.Floor(a_fMin / fStepWithUnits) * fStepWithUnits;
                fRealMin = a_fMin;

                // The start is snapped down to a step multiple unless that shift is within the
                // precision.
                if(System.Math.Abs(fDevidedMin-a_fMin)>a_fPresition)
                {
                    fRealMin = fDevidedMin;
                }

                // so  many values we need with with the scale
                nCount = (Int32)(System.Math.Ceiling((a_fMax - fRealMin) / fStepWithUnits -a_fPresition)) + 1;

            }

            double[] fSaveArray = new double[nCount];
            for (int i = 0; i < nCount; i++)
            {
                fSaveArray[i] = fRealMin + fStepWithUnits * i;
            }


            Int32 nNumberDecimalPlaces = 0;
            // Decimals come from the fractional part of the step. For example, 0.25 gives "0.25",
            // so two places and the format "0.00".
            string strStepWithUnits = Math.Abs((int) fStepWithUnits-fStepWithUnits).ToString("0.#################");
            if (strStepWithUnits.Length > 2)
            {
                nNumberDecimalPlaces = strStepWithUnits.Length - 2;
            }

            a_strFormatString = "0";
            if (nNumberDecimalPlaces > 0)
            {
                a_strFormatString = a_strFormatString + "." + new string('0', nNumberDecimalPlaces);
            }

            return fSaveArray;
        }
    }
}

/*
 * Immutable holder for one axis description: a name, a unit and absolute lower and upper limits,
 * all fixed by the constructor and readable only afterwards.
 */
namespace IXRIRIO.CalsaLor.DynamicTestReport
{
    public class CAxisParameterData
    {
        public CAxisParameterData(string a_strName, string a_strUnit, double a_fAbsoluteMin, double a_fAbsoluteMax)
        {
            Name = a_strName;
            Unit = a_strUnit;
            AbsoluteMin = a_fAbsoluteMin;
            AbsoluteMax = a_fAbsoluteMax;
        }

        public string Name { get; private set; }
        public string Unit { get; private set; }

        public double AbsoluteMin { get; private set; }
        public double AbsoluteMax { get; private set; }
    }
}

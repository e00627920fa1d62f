/*
 * Pairs a month's display name with its number of days; ToString returns the name, so lists of
 * these show it.
 */
namespace IXRIRIO.TrovisE71Functions
{
    internal struct TMonthDetails
    {
        internal string name { get; set; }
        internal int daysCount { get; set; }

        internal TMonthDetails(string a_strName, int a_nDaysCount)
        {
            this = new TMonthDetails();
            name = a_strName;
            daysCount = a_nDaysCount;
        }

        public override string ToString()
        {
            return name;
        }

    }
}

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The shipped TROVIS 3738 module database calls the hooks of the 3738 module: the icon
    /// converters of the diagnosis value, the edit hooks of the limit contacts, the fault register
    /// and the tag, and the ranges of the tolerance band and the step height.
    /// </summary>
    public class Trovis3738Tests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test loads its own database and no
        /// edit carries over to another test.
        /// </summary>
        private readonly CBaseDatabase m_database = new CBaseDatabase();

        public Trovis3738Tests()
        {
            // The assertions compare English texts such as "Not available", so the database is
            // loaded in English.
            m_database.language = "eng";
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3738", "Trovis3738.xml"));
        }

        private CBaseParameter parameter(int a_nId)
        {
            return m_database.getParameter(a_nId);
        }

        /// <summary>
        /// Returns the result of the post-edit; false means the entered value was refused.
        /// </summary>
        private bool edit(int a_nId, string a_strValue)
        {
            parameter(a_nId).Value = a_strValue;
            return parameter(a_nId).postEdit(new List<IDelayedOperation>());
        }

        [Fact]
        public void diagnosisValueIsShownWithTheMultiplierAndEnteredBack()
        {
            // Worked example of the multiplier: raw 51 is shown as 25.5 (51 × 0.5), and the
            // entered 12 is stored as 24 (12 / 0.5).
            parameter(10).Value = "51";

            Assert.Equal("25.5", parameter(10).getProcessed());
            Assert.Equal(-1, parameter(10).iconIndex);

            parameter(10).setProcessed("12");
            Assert.Equal("24", parameter(10).Value);
        }

        [Fact]
        public void diagnosisValueOfAnIconIsShownAndEnteredByItsText()
        {
            parameter(10).Value = "255";
            Assert.Equal("Not available", parameter(10).getProcessed());
            Assert.Equal(7, parameter(10).iconIndex);

            parameter(10).Value = "0";
            Assert.Equal("Not active", parameter(10).getProcessed());
            Assert.Equal(1, parameter(10).iconIndex);

            // Entering the icon text gives back the raw code 255 itself, not a value divided by
            // the multiplier.
            parameter(10).setProcessed("Not available");
            Assert.Equal("255", parameter(10).Value);
        }

        [Fact]
        public void limitContactsGiveTheFaultBitCount()
        {
            Assert.True(edit(11, "1"));
            Assert.True(edit(13, "1"));

            Assert.Equal(9435, parameter(14).intValue);
        }

        [Fact]
        public void faultIsActiveOnlyWhenRegisterAndMaskShareABit()
        {
            // 768 is 512 + 256. The fault is active for 768 but not for 512 alone, so the bit it
            // shares with the mask is 256.
            Assert.True(edit(15, "768"));
            Assert.Equal(1, parameter(17).intValue);

            Assert.True(edit(15, "512"));
            Assert.Equal(0, parameter(17).intValue);
        }

        [Fact]
        public void tagWithTheForbiddenCharacterIsRefusedUnlessTheMessageIsConfirmed()
        {
            Assert.True(edit(20, "FV-101"));

            Assert.False(edit(20, "FV*101"));
        }

        [Fact]
        public void toleranceBandAndStepHeightFollowTheValveData()
        {
            CValueParameter toleranceBand = (CValueParameter)parameter(6);
            CValueParameter stepHeight = (CValueParameter)parameter(7);

            // A minimum equal to the maximum leaves the tolerance band a single allowed value for
            // the loaded valve data.
            Assert.Equal(20, toleranceBand.minValue);
            Assert.Equal(20, toleranceBand.maxValue);
            Assert.Equal(17, stepHeight.minValue);
            Assert.Equal(30, stepHeight.maxValue);
            // 31 lies above the step height maximum of 30, so entering it throws.
            Assert.Throws<ArgumentException>(() => stepHeight.setProcessed("31"));
        }

        [Fact]
        public void toleranceBandKeepsItsDecimalLimitsInAGermanCulture()
        {
            // CurrentCulture belongs to the thread, so it is restored in the finally block;
            // otherwise later tests on the same thread would format and parse with a decimal
            // comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                parameter(5).Value = "0.5";

                CValueParameter toleranceBand = (CValueParameter)parameter(6);
                // The limits are doubles, so they are compared to 6 decimal places.
                Assert.Equal(5, toleranceBand.minValue, 6);
                Assert.Equal(17.6, toleranceBand.maxValue, 6);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}

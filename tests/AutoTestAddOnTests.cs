using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The automated test add-on (014) over the shipped TROVIS 3730 module: watch conditions are
    /// bool expressions on the parameter values.
    /// </summary>
    public class AutoTestAddOnTests
    {
        private readonly CTV4BaseDatabase m_database = new CTV4BaseDatabase("Positioner\\Trovis3730");

        public AutoTestAddOnTests()
        {
            m_database.loadDatabase(Path.Combine(AppContext.BaseDirectory, "Modules", "Positioner", "Trovis3730", "Trovis3730.xml"));
            m_database.loadDefaults();
            m_database.setAdditionalValue("ApplicationRemoteControl", new CTV4ApplicationControlManager(m_database, null));
        }

        private static bool evaluate(string a_strExpression, CVariableDict<object> a_variables, IRefResolver a_resolver)
        {
            using CBoolParser parser = new CBoolParser(a_strExpression);
            return parser.Evaluate(a_variables, a_resolver);
        }

        [Fact]
        public void AWatchConditionIsEvaluatedOnTheParameterValues()
        {
            m_database.getParameter(10).Value = "15";
            m_database.getParameter(11).Value = "3";
            CRefResolver resolver = new CRefResolver(m_database, null, false);
            CVariableDict<object> variables = new CVariableDict<object>(null);
            variables.Add("value", 15.0);

            Assert.True(evaluate("&10 > &11 and &10 in 10..20", variables, resolver));
            Assert.False(evaluate("not (&10 == 15) or &11 >= 4", variables, resolver));
            // A bare comparison is made against the watched value.
            Assert.True(evaluate("> 12 and value in [14, 15, 16]", variables, resolver));
            Assert.False(evaluate("< 12", variables, resolver));

            // An unknown variable and an unbalanced bracket are parse errors.
            Assert.Throws<CBoolParser.BoolParseException>(() => evaluate("other > 1", variables, resolver));
            Assert.Throws<CBoolParser.BoolParseException>(() => evaluate("(&10 > 1", variables, resolver));
        }
    }
}

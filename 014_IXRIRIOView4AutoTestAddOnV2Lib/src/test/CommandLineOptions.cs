/*
 * Unit tests for CCommandLineArgumentParser: each test builds an argument array, calls
 * ParseArguments<T> with either null or a prefilled instance, and asserts the resulting property
 * values. The option classes mark properties with CommandLineArgument attributes. The cases cover
 * multi-value switches collected into enumerables, a switch matched through its LegacyArgText in
 * "/name:value" form, attributes inherited from a base class, a Default used when a switch is
 * absent, parsing into a prefilled instance, bare boolean flags, and ArgsArePresentFor on null and
 * non-empty input.
 */
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities;
using System.Linq;
using System;
using Assert = Microsoft.VisualStudio.TestTools.UnitTesting.Assert;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.test
{
    [TestClass]
    public class CommandLineParserTest
    {
        /// <summary>
        /// Parse target for most tests. Each attribute gives the switch name the parser matches,
        /// whether it is required and a Default value, and two attributes also give an alternate
        /// LegacyArgText name.
        /// </summary>
        public class CommandLineOptions
        {
            /// <summary>
            /// No test passes the legacy name notPresent, so TestAttr1 is only ever set through
            /// /TestArg1.
            /// </summary>
            [IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CCommandLineArgumentParser.CommandLineArgument("TestArg1", Required = true, Default = false, LegacyArgText = "notPresent")]
            public bool TestAttr1 { get; set; }

            [IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CCommandLineArgumentParser.CommandLineArgument("TestArg2", Required = false, Default = "empty")]
            public string TestAttr2 { get; set; }

            [IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CCommandLineArgumentParser.CommandLineArgument("TestArg3", Required = false, Default = null)]
            public IEnumerable<string> TestAttr3 { get; set; }

            /// <summary>
            /// In these tests TestAttr4 is filled only through its legacy name, never through
            /// /TestArg4.
            /// </summary>
            [IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CCommandLineArgumentParser.CommandLineArgument("TestArg4", Required = false, Default = null, LegacyArgText = "startAutoTest")]
            public IEnumerable<string> TestAttr4 { get; set; }

            /// <summary>
            /// This property is computed and carries no command line argument
            /// </summary>
            public bool ComputedProperty
            {
                get { return TestAttr1; }
            }
        }

        /// <summary>
        /// Adds one attributed property, so the inherit test can check that the base-class
        /// attributes are still parsed for the derived type.
        /// </summary>
        public class CommandLineOptionsInherited : CommandLineOptions
        {
            /// <summary>
            /// TestInherit never passes TestArg5 yet expects 0.9f, so the Default is expected to
            /// apply even though Required is true.
            /// </summary>
            [IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.CCommandLineArgumentParser.CommandLineArgument("TestArg5", Required = true, Default = 0.9f)]
            public double TestAttrDouble { get; set; }
        }


        /// <summary>
        /// The values that follow /TestArg3 ("a" and "b") are expected to collect into a single
        /// enumerable until the next switch begins.
        /// </summary>
        [TestMethod]
        public void CommandLineParserTest_TestEnumerables() 
        {
            //// Arrange
            string[] args = new[] { "/TestArg2", "testArg2Content", "/TestArg1", "true", "/TestArg3", "a", "b", "/startAutoTest:\"%autotestPath%\\Diagnose-Reset.xml\"" };

            //// Act
            var options = CCommandLineArgumentParser.ParseArguments<CommandLineOptions>(args, null);

            //// Assert
            Assert.IsNotNull( options );
            Assert.AreEqual("testArg2Content", options.TestAttr2);
            Assert.AreEqual(true, options.TestAttr1);
            Assert.IsNotNull( options.TestAttr3 );
            Assert.AreEqual(2, options.TestAttr3?.Count());
            // CollectionAssert compares the items pairwise and in order, so the order "a", "b" is
            // checked as well as the count.
            CollectionAssert.AreEqual( new List<string> { "a", "b" }, options.TestAttr3.ToList() );
            Assert.IsNotNull( options.TestAttr4 );
            Assert.AreEqual( 1, options.TestAttr4?.Count() );
            // "/startAutoTest:..." is expected to map to TestAttr4 through LegacyArgText and to
            // yield one item: the text after the colon, with its quotes and the %autotestPath%
            // token left unexpanded.
            CollectionAssert.AreEqual( new List<string> { "\"%autotestPath%\\Diagnose-Reset.xml\"" }, options.TestAttr4.ToList() );
        }


        /// <summary>
        /// Uses the same arguments as the enumerable test but parses into the derived type.
        /// </summary>
        [TestMethod]
        public void CommandLineParserTest_TestInherit()
        {
            //// Arrange
            string[] args = new[] { "/TestArg2", "testArg2Content", "/TestArg1", "true", "/TestArg3", "a", "b", "/startAutoTest:\"%autotestPath%\\Diagnose-Reset.xml\"" };

            //// Act
            var options = CCommandLineArgumentParser.ParseArguments<CommandLineOptionsInherited>(args, null);

            //// Assert
            Assert.IsNotNull( options );
            Assert.AreEqual( "testArg2Content", options.TestAttr2 );
            Assert.AreEqual( true, options.TestAttr1 );
            Assert.IsNotNull( options.TestAttr3 );
            Assert.AreEqual( 2, options.TestAttr3?.Count() );
            CollectionAssert.AreEqual( new List<string> { "a", "b" }, options.TestAttr3.ToList() );
            Assert.IsNotNull( options.TestAttr4 );
            Assert.AreEqual( 1, options.TestAttr4?.Count() );
            CollectionAssert.AreEqual( new List<string> { "\"%autotestPath%\\Diagnose-Reset.xml\"" }, options.TestAttr4.ToList() );
            // The expected value is the float 0.9f widened to double (about 0.8999999762), not the
            // double 0.9, which matches a Default given as a float literal.
            Assert.AreEqual<double>( 0.9f, options.TestAttrDouble );
        }

        [TestMethod]
        public void CommandLineParserTest_TestExistingOptionInstance()
        {
            //// Arrange
            var args = new[] { "/TestArg2", "testArg2Content", "/TestArg1", "true", "/TestArg3", "a", "b", "/startAutoTest:\"%autotestPath%\\Diagnose-Reset.xml\"" };
            // TestAttr2 starts as "test" so the assertion on TestAttr2 shows that a parsed
            // argument overwrites a prefilled value.
            var options = new CommandLineOptions() { TestAttr1 = true, TestAttr2 = "test" };

            //// Act
            var newOptions = CCommandLineArgumentParser.ParseArguments<CommandLineOptions>( args, options );

            //// Assert
            Assert.IsNotNull(newOptions);
            Assert.AreEqual("testArg2Content", newOptions.TestAttr2);
            Assert.AreEqual(true, newOptions.TestAttr1);
            Assert.IsNotNull(newOptions.TestAttr3);
            Assert.AreEqual(2, newOptions.TestAttr3?.Count());
            CollectionAssert.AreEqual(new List<string> { "a", "b" }, newOptions.TestAttr3.ToList());
            Assert.IsNotNull(newOptions.TestAttr4);
            Assert.AreEqual(1, newOptions.TestAttr4?.Count());
            CollectionAssert.AreEqual(new List<string> { "\"%autotestPath%\\Diagnose-Reset.xml\"" }, newOptions.TestAttr4.ToList());
        }

        /// <summary>
        /// Parses into the library's CCommandLineOptions and checks ArgsArePresentFor: false for
        /// null and true for this array.
        /// </summary>
        [TestMethod]
        public void CommandLineParserTest_TestStartedByCommandLine()
        {
            //// Arrange
            string[] args = new[] { "/CreateTestDocumentation", "true" };

            //// Act
            var options = CCommandLineArgumentParser.ParseArguments<CCommandLineOptions>( args, null );

            //// Assert
            Assert.IsNotNull( options );
            Assert.AreEqual( true, options.CreateTestDocumentation );
            Assert.AreEqual( false, CCommandLineArgumentParser.ArgsArePresentFor<CCommandLineOptions>( null ) );
            // The test expects false here even though ArgsArePresentFor on the same array returns
            // true.
            Assert.AreEqual( false, options.StartedByCommandLine );
            Assert.AreEqual( true, CCommandLineArgumentParser.ArgsArePresentFor<CCommandLineOptions>( args ) );
        }

        /// <summary>
        /// A boolean switch with no following value is expected to parse as true, while an explicit
        /// "false" after it is expected to parse as false.
        /// </summary>
        [TestMethod]
        public void CommandLineParserTest_TestBooleanFlags()
        {
            //// Arrange
            string[] args = new[] { "/TestArg1" };

            //// Act
            var options = CCommandLineArgumentParser.ParseArguments<CommandLineOptions>(args, null);

            //// Assert
            Assert.IsNotNull(options);
            Assert.AreEqual(true, options.TestAttr1);

            //// Arrange
            args = new[] { "/TestArg1", "false" };

            //// Act
            options = CCommandLineArgumentParser.ParseArguments<CommandLineOptions>(args, null);

            //// Assert
            Assert.IsNotNull(options);
            // A fresh parse with null starts from a new instance, so this value comes only from
            // the explicit "false" argument.
            Assert.AreEqual(false, options.TestAttr1);
        }
    }
}

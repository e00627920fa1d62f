using IXRIRIO.View4;
using Xunit;

namespace IXRIRIO.Tests
{
    /// <summary>
    /// The command line of the main program decides the module and version (/db), the start user
    /// level (/u), the file to load and the actions to run.
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void ModuleVersionUserLevelAndFileComeFromTheCommandLine()
        {
            // The "/db" value splits at the colon into module key and version, and "/u" splits
            // into level and password. A bare argument is the file name.
            CCommandLineParser parser = new CCommandLineParser(new[] { "/db", "TROVIS5573:3", "/u", "2:secret", @"C:\data\plant.tro" });

            Assert.Equal("TROVIS5573", parser.moduleKey);
            Assert.Equal("3", parser.version);
            Assert.Equal("2", parser.userLevel);
            Assert.Equal("secret", parser.userLevelPassword);
            Assert.Equal(@"C:\data\plant.tro", parser.fileName);
        }

        [Fact]
        public void ModuleWithoutVersionUsesTheCurrentVersion()
        {
            // Switch names match regardless of case. Without a colon, no version is set.
            CCommandLineParser parser = new CCommandLineParser(new[] { "/DB", "TROVIS5573" });

            Assert.Equal("TROVIS5573", parser.moduleKey);
            Assert.Null(parser.version);
        }

        [Fact]
        public void WithoutDbTheModuleIsLeftToTheChooser()
        {
            // A trailing "/db" without a value sets nothing, and the switches before it still
            // apply.
            CCommandLineParser parser = new CCommandLineParser(new[] { "/r", "/db" });

            Assert.Null(parser.moduleKey);
            Assert.Null(parser.version);
            Assert.True(parser.read);
        }

        [Fact]
        public void PasswordKeepsColonsAfterTheFirst()
        {
            // Only the first colon separates; the rest belongs to the password.
            CCommandLineParser parser = new CCommandLineParser(new[] { "/u", "Service:a:b" });

            Assert.Equal("Service", parser.userLevel);
            Assert.Equal("a:b", parser.userLevelPassword);
        }

        [Fact]
        public void LevelWithoutPasswordHasNoPassword()
        {
            CCommandLineParser parser = new CCommandLineParser(new[] { "/u", "0" });

            Assert.Equal("0", parser.userLevel);
            Assert.Null(parser.userLevelPassword);
        }

        [Fact]
        public void SwitchValuesAreNotTakenAsFileName()
        {
            // The argument after "/l", "/save" or "/export" is that switch's value, never the file
            // name.
            CCommandLineParser parser = new CCommandLineParser(new[] { "/l", "deu", "/save", "out.tro", "/export", "list.txt" });

            Assert.Null(parser.fileName);
            Assert.Equal("deu", parser.language);
            Assert.Equal("out.tro", parser.saveFileName);
            Assert.Equal("list.txt", parser.exportFileName);
        }

        [Fact]
        public void ActionsAreReadFromFlagSwitches()
        {
            // Arguments are trimmed and matched regardless of case. "/pdlg" sets both print and
            // printWithDialog.
            CCommandLineParser parser = new CCommandLineParser(new[] { " /W ", "/pdlg", "/e" });

            Assert.True(parser.write);
            Assert.False(parser.read);
            Assert.True(parser.print);
            Assert.True(parser.printWithDialog);
            Assert.True(parser.invisible);
        }

        [Fact]
        public void InvisibleMessagesNeedSilentMode()
        {
            // "/im" takes effect only together with "/s".
            Assert.False(new CCommandLineParser(new[] { "/im" }).invisibleMessages);
            Assert.True(new CCommandLineParser(new[] { "/im", "/s" }).invisibleMessages);
        }

        [Fact]
        public void ConvertToVersionIgnoresText()
        {
            // A value that is not a number leaves the version at 0 without an error.
            Assert.Equal(7, new CCommandLineParser(new[] { "/convertToVersion", "7" }).convertToVersion);
            Assert.Equal(0, new CCommandLineParser(new[] { "/convertToVersion", "seven" }).convertToVersion);
        }

        [Fact]
        public void DeleteAllActionIsCaseSensitive()
        {
            // Unlike switch names, the action value is compared case-sensitively.
            Assert.True(new CCommandLineParser(new[] { "/a", "deleteAll" }).deleteAll);
            Assert.False(new CCommandLineParser(new[] { "/a", "deleteall" }).deleteAll);
        }

        [Fact]
        public void RestartArgumentsOfAReloadAreUnderstood()
        {
            // the form a restarted program gets to take over the temporary file of its predecessor
            CCommandLineParser parser = new CCommandLineParser(new[] { @"C:\tmp\tmp1.tmp", "/deleteLoadedFile", "/waitForProcessExit", "4711" });

            // The file name may come before the switches. The process id is kept as text.
            Assert.Equal(@"C:\tmp\tmp1.tmp", parser.fileName);
            Assert.True(parser.deleteLoadedFile);
            Assert.Equal("4711", parser.waitForProcessExit);
        }
    }
}

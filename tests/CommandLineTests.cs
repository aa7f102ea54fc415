/*
 * Checks three command-line parsers. AppCommandLine reads a switch with its argument, bare flags
 * and NAME=value settings. SystemMechanic.AppCommandLine accepts -c only with its listed options.
 * The base CommandLine splits name=value pairs and requires mandatory parameters.
 */
using Xunit;

namespace talnenia.Common.Tests
{
    [Collection("Library")]
    public class CommandLineTests
    {
        [Fact]
        public void AppCommandLineReadsSwitchesAndListsDescribedOnes()
        {
            var cmd = new AppCommandLine();

            // The word after /Analyze becomes its output file, and ForceActiveCare is a bare flag.
            // ForceAVDefs is absent, so it stays false.
            Assert.True(cmd.Validate(new[] { "/Analyze", "out.txt", "REGKEY=K-1", "REGEMAIL=a@b", "MachineId=M-1", "ForceActiveCare" }));

            Assert.True(cmd.IsAnalyze);
            Assert.Equal("out.txt", cmd.OutputFileAnalyze);
            Assert.True(cmd.ForceActiveCare);
            Assert.False(cmd.ForceAVDefs);
            Assert.Equal("K-1", cmd.RegActivationKey);
            Assert.Equal("a@b", cmd.RegActivationEmail);
            Assert.Equal("M-1", cmd.MachineID);
            string guide = cmd.FormatGuide();
            Assert.Contains("ForceActiveCare", guide);
            Assert.Contains("ForceAVDefs", guide);
            // The guide lists described switches, including ones not given, but not REGEMAIL,
            // which is read yet has no description.
            Assert.DoesNotContain("REGEMAIL", guide);
        }

        [Fact]
        public void ComponentSwitchAcceptsOnlyItsOptions()
        {
            Assert.True(new SystemMechanic.AppCommandLine().Validate(new[] { "-c", "pg" }));
            Assert.False(new SystemMechanic.AppCommandLine().Validate(new[] { "-c", "xx" }));
            // Options match with case.
            Assert.False(new SystemMechanic.AppCommandLine().Validate(new[] { "-c", "PG" }));
        }

        [Fact]
        public void NameValueSplitsAtTheFirstEqualsSignAndMandatoryParametersMustBeGiven()
        {
            var cmd = new CommandLine();
            cmd.AddParameter(new CommandLine.Parameter("Out", "", "", "Output", true));

            // Validate fails because the mandatory Out is missing. Level is still stored, split
            // only at the first '=', so "Level=a=b" gives "a=b".
            Assert.False(cmd.Validate(new[] { "Level=a=b" }));
            Assert.Equal("a=b", cmd["Level"]);

            Assert.True(cmd.Validate(new[] { "Out=x" }));
            // An unknown name reads as an empty string rather than null or an exception.
            Assert.Equal("", cmd["Missing"]);
        }
    }
}

/*
 * Feeds expressions to the tester app's standard input and checks that each echoed token line,
 * result and result type appear in order.
 */
using Tests.Shared;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void PrintsTokensResultAndTypeUntilAnEmptyLine()
    {
        // The blank line ends the input, so the trailing 1 + 1 is never evaluated.
        var input = "1 + 2 * 3\n6.1 >= 6.0.6000 AND \"abc\" = \"ABC\"\nx NOT IN (1, 2)\n\n1 + 1\n";

        var run = Mono.Run("BELDAVIKScriptTesterApp.exe", new string[0], input, null, null);

        Assert.Equal(0, run.ExitCode);
        var expected = new[]
        {
            "1 + 2 * 3 ", "Result: 7", "Result Type: Int32",
            "6.1 >= 6.0.6000 && \"abc\" == \"ABC\" ", "Result: True", "Result Type: Boolean",
            "\"x\" != 1 && \"x\" != 2 ", "Result: True", "Result Type: Boolean",
        };
        // Each search starts where the previous line was found, so the lines must appear in
        // exactly this order.
        int at = 0;
        foreach (var line in expected)
        {
            at = run.Output.IndexOf(line, at);
            Assert.True(at >= 0, "missing: " + line + "\n" + run.Output);
        }
        Assert.DoesNotContain("Result: 2", run.Output);
    }
}

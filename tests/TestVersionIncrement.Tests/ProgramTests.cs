/*
 * Checks that TestVersionIncrement.exe, run under mono, prints its assembly version 1.0.0.0.
 */
using Tests.Shared;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void PrintsTheAssemblyVersion()
    {
        Assert.Equal("1.0.0.0", Mono.Output("TestVersionIncrement.exe").Trim());
    }
}

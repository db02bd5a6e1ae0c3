/*
 * Checks that AnyTargetApp.exe prints 64Bit or 32Bit, matching whether the test process itself
 * runs as 64-bit.
 */
using System;
using Tests.Shared;
using Xunit;

public class ProgramTests
{
    [Fact]
    public void PrintsTheBitnessOfTheRunningProcess()
    {
        Assert.Equal(Environment.Is64BitProcess ? "64Bit" : "32Bit", Mono.Output("AnyTargetApp.exe").Trim());
    }
}

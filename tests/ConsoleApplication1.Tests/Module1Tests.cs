/*
 * Runs ConsoleApplication1.exe from a firmware/tools folder with firmware as its working directory
 * and checks its two jobs. With no arguments it creates or bumps the version string in Version.h.
 * With POST it archives the sources, the hex build and Version.h into History and publishes the
 * hex into Bin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tests.Shared;
using Xunit;

public class Module1Tests
{
    /// <summary>
    /// The build part is the two-digit year followed by the zero-padded day of year, so day 7
    /// becomes 007 after the year digits.
    /// </summary>
    private static readonly string Today = DateTime.Now.ToString("yy") + DateTime.Now.DayOfYear.ToString("000");
    private readonly string _firmware = Path.Combine(Path.GetTempPath(), "fw-" + Guid.NewGuid().ToString("N"), "firmware");

    private (int ExitCode, string Output) Run(params string[] args)
    {
        var tools = Path.Combine(_firmware, "tools");
        Directory.CreateDirectory(tools);
        // The exe is copied into tools so it runs from there; MONO_IOMAP=all makes mono match
        // paths without regard to case and accept backslashes.
        File.Copy("ConsoleApplication1.exe", Path.Combine(tools, "ConsoleApplication1.exe"), true);
        return Mono.Run(Path.Combine(tools, "ConsoleApplication1.exe"), args, null, _firmware,
            new Dictionary<string, string> { ["MONO_IOMAP"] = "all" });
    }

    private string VersionH => Path.Combine(_firmware, "Version.h");

    /// <summary>
    /// No file gives revision 1 on today's build; the same day bumps 4 to 5; an older build number
    /// 20001 is replaced by today's with the revision reset to 1.
    /// </summary>
    [Theory]
    [InlineData(null, "1.0.{0}.1")]
    [InlineData("1.2.{0}.4", "1.2.{0}.5")]
    [InlineData("1.2.20001.4", "1.2.{0}.1")]
    public void CreatesOrBumpsVersionH(string before, string after)
    {
        Directory.CreateDirectory(_firmware);
        if (before != null)
            File.WriteAllText(VersionH, "#define VER \"" + string.Format(before, Today) + "\\0\"\n");

        Assert.Equal(0, Run().ExitCode);

        // The version stays a C string with a literal \0 written inside the quotes.
        Assert.Equal("#define VER \"" + string.Format(after, Today) + "\\0\"", File.ReadAllText(VersionH).TrimEnd());
    }

    [Fact]
    public void PostArchivesSourcesAndPublishesTheHexFileOnce()
    {
        var production = Path.Combine(_firmware, "dist", "release", "production");
        Directory.CreateDirectory(production);
        File.WriteAllText(Path.Combine(_firmware, "main.c"), "int main;");
        File.WriteAllText(Path.Combine(production, "BraviVelOrbit.X.production.hex"), ":00000001FF");
        File.WriteAllText(VersionH, "#define VER \"1.0.20001.3\\0\"\n");

        Assert.Equal(0, Run("POST").ExitCode);

        var history = Path.Combine(_firmware, "History", "1.0.20001.3");
        Assert.True(File.Exists(Path.Combine(history, "main.c")));
        Assert.True(File.Exists(Path.Combine(history, "Version.h")));
        Assert.Equal(":00000001FF", File.ReadAllText(Path.Combine(history, "BraviVelOrbit_1.0.20001.3.hex")));
        Assert.Equal(":00000001FF", File.ReadAllText(Path.Combine(_firmware, "Bin", "BraviVelOrbit_1.0.20001.3.hex")));
        Assert.Contains("1.0.20001.3", File.ReadAllText(VersionH));

        // A second POST for the same version must fail, so each version is archived and published
        // only once.
        Assert.NotEqual(0, Run("POST").ExitCode);
    }
}

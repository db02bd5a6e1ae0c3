/*
 * Runs BuildAddinFile.exe under mono with an empty file named MyAddin.dll and checks the add-in
 * XML it produces: names derived from the assembly file name, explicit friendly name and class,
 * output to console when no file is given, and help plus failure for a missing assembly.
 */
using System;
using System.IO;
using Tests.Shared;
using Xunit;

public class ProgramTests
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "addin-" + Guid.NewGuid().ToString("N"));

    private string Assembly()
    {
        Directory.CreateDirectory(_dir);
        var path = Path.Combine(_dir, "MyAddin.dll");
        // An empty file is enough here: the expected names come from the file name alone, MyAddin
        // giving MyAddin.Connect.
        File.WriteAllText(path, "");
        return path;
    }

    [Fact]
    public void WritesTheAddinFileWithNamesDerivedFromTheAssembly()
    {
        var dll = Assembly();
        var addin = Path.Combine(_dir, "MyAddin.AddIn");

        // Switches take the form /letter:value, with /a the assembly, /f the output file and /d
        // the description.
        var run = Mono.Run("BuildAddinFile.exe", new[] { "/a:" + dll, "/f:" + addin, "/d:Builds things" }, null, null, null);

        Assert.Equal(0, run.ExitCode);
        Assert.Contains("Addin file \"" + addin + "\" created.", run.Output);
        var xml = File.ReadAllText(addin);
        Assert.Contains("<FriendlyName>MyAddin</FriendlyName>", xml);
        Assert.Contains("<Description>Builds things</Description>", xml);
        Assert.Contains("<Assembly>" + dll + "</Assembly>", xml);
        Assert.Contains("<FullClassName>MyAddin.Connect</FullClassName>", xml);
    }

    [Fact]
    public void PrintsTheXmlWhenNoFileIsGiven()
    {
        // Uppercase /F sets the friendly name, unlike lowercase /f for the file; without a file
        // the XML goes to the output, and the description defaults to the friendly name.
        var output = Mono.Output("BuildAddinFile.exe", "/a:" + Assembly(), "/F:Friendly", "/c:My.Class");

        Assert.Contains("<Extensibility", output);
        Assert.Contains("<FriendlyName>Friendly</FriendlyName>", output);
        Assert.Contains("<Description>Friendly</Description>", output);
        Assert.Contains("<FullClassName>My.Class</FullClassName>", output);
    }

    [Fact]
    public void ShowsHelpAndRefusesAMissingAssembly()
    {
        // /? prints help, but the run still exits with 1 because the named assembly doesn't exist.
        var run = Mono.Run("BuildAddinFile.exe", new[] { "/?", "/a:" + Path.Combine(_dir, "none.dll") }, null, null, null);

        Assert.Equal(1, run.ExitCode);
        Assert.Contains("/a:assembly", run.Output);
        Assert.Contains("Assembly file not set or file doesn't exists.", run.Output);
        // /a with no value counts as not set.
        Assert.Contains("Assembly file not set or file doesn't exists.", Mono.Output("BuildAddinFile.exe", "/a"));
    }
}

/*
 * Tests the INI reader and writer on files written fresh into a unique temp folder. main.ini
 * refers to its own keys with [Section.Key], to another file with [#path#Section.Key], to
 * environment variables with %NAME%, to registered pipe processors with [tag:data], and uses hex
 * escapes like \0x41. In other.ini two keys refer to each other. xUnit constructs the class once
 * per test, so each test gets its own files and IniFile instance.
 */
using System;
using System.IO;
using DesktopSystemsManagement.SoftwareDistribution;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;
using Xunit;

public class IniFileTests
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "ini-" + Guid.NewGuid().ToString("N"));
    private readonly IniFile _ini;

    public IniFileTests()
    {
        Directory.CreateDirectory(_dir);
        // Ping and Pong point at each other with different casing, which forms a reference cycle.
        File.WriteAllText(Path.Combine(_dir, "other.ini"), "[Site]\nLocation=Here\nPing=[Site.Pong]\nPong=[site.ping]\n");
        File.WriteAllText(Path.Combine(_dir, "main.ini"),
            "[Server]\n" +
            "WebPath = BELDAVIKScript\n" +
            "Root=\\\\[server.webpath]\\[#" + Path.Combine(_dir, "other.ini") + "#Site.Location]\\[Server.Missing]\n" +
            "Env=%BELDAVIK_INI_TEST%\\x\n" +
            "Pipe=[upper:abc\\0x41]\n" +
            "Escaped=a\\0x41b \\\\0x42\n" +
            "Item10=ten\nItem2=two\nItem1=one\nOldItem3=old\n" +
            "\n[Empty]\n");
        _ini = new IniFile(Path.Combine(_dir, "main.ini"));
    }

    [Fact]
    public void ResolvesReferencesVariablesPipesAndEscapes()
    {
        Environment.SetEnvironmentVariable("BELDAVIK_INI_TEST", "val");
        // The processor is registered as UPPER but receives the tag as written, upper; the ABCA in
        // the result shows \0x41 was decoded before the processor saw the data.
        IniFile.RegisterPipeProcessor("UPPER", (tag, data) => tag + "=" + data.ToUpper());

        // Section and key names match without regard to case, and the missing Server.Missing
        // reference becomes VALUE_NOT_FOUND inside the larger string instead of failing the whole
        // value.
        Assert.Equal("\\\\BELDAVIKScript\\Here\\VALUE_NOT_FOUND", _ini.GetValue("SERVER", "root"));
        Assert.Equal("val\\x", _ini.GetValue("Server", "Env"));
        Assert.Equal("upper=ABCA", _ini.GetValue("Server", "Pipe"));
        // \0x41 becomes A, but a doubled backslash escapes the escape and leaves \0x42 as literal
        // text.
        Assert.Equal("aAb \\0x42", _ini.GetValue("Server", "Escaped"));
        Assert.Equal("fallback", _ini.GetValue("Server", "Nothing", "fallback"));
        // The Ping/Pong cycle ends as VALUE_NOT_FOUND instead of recursing without end.
        Assert.Equal("VALUE_NOT_FOUND", IniFile.GetValue("Site", "Ping", Path.Combine(_dir, "other.ini"), true, "x"));
        // SYSTEMROOT points at the test folder only for this missing-file lookup and is cleared
        // right after.
        Environment.SetEnvironmentVariable("SYSTEMROOT", _dir);
        Assert.Equal(IniFile.FileNotFound, IniFile.GetValue("Server", "WebPath", Path.Combine(_dir, "none.ini"), true, "x"));
        Environment.SetEnvironmentVariable("SYSTEMROOT", null);
    }

    [Fact]
    public void ListsSectionsKeysAndNumberedKeys()
    {
        // Section and key names keep their file order and original casing.
        Assert.Equal(new[] { "Server", "Empty" }, _ini.GetSectionNames());
        Assert.Equal(new[] { "WebPath", "Root", "Env", "Pipe", "Escaped", "Item10", "Item2", "Item1", "OldItem3" }, _ini.GetKeysFromSection("server"));
        Assert.Empty(_ini.GetKeysFromSection("Empty"));
        // Numbered keys come back in numeric order 1, 2, 10, not text or file order, and OldItem3
        // is left out because it doesn't start with the base name.
        Assert.Equal(new[] { "one", "two", "ten" }, _ini.GetListFromKeyBase("Server", "Item"));
    }

    [Fact]
    public void WritesAndDeletes()
    {
        // The changed WebPath shows at once in Root, which refers to it.
        Assert.True(_ini.SetValue("server", "webpath", "Other"));
        Assert.Equal("\\\\Other\\Here\\VALUE_NOT_FOUND", _ini.GetValue("Server", "Root"));

        Assert.True(_ini.DeleteKey("Server", "Env"));
        Assert.False(_ini.KeyExists("Server", "Env"));
    }
}

/*
 * Tests two utilities. The command-line parser turns name=value tokens into values looked up
 * without regard to case, and tokens led by a dash or slash into switches. The binary and XML
 * serializers round-trip a sample action plainly, as encrypted byte arrays and as encrypted files.
 * Each serialization test builds fresh actions through one helper and checks them with one shared
 * assertion.
 */
using System;
using System.IO;
using DesktopSystemsManagement.SoftwareDistribution;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;
using Xunit;

public class CommandLineArgumentsTests
{
    [Fact]
    public void SplitsQuotesAndReadsSwitchesAndValues()
    {
        // Double quotes group words and are dropped, an apostrophe inside quotes is kept, and runs
        // of spaces or tabs separate tokens.
        Assert.Equal(new[] { "a b", "it's", "c", "d" }, CommandLineArguments.SplitCommandLine("\"a b\" \"it's\"   c\td"));

        var args = new CommandLineArguments("script=\"C:\\x y\\s.beldavik\" -R /sms Name=a=b -x=1 loose");

        // Names come back as Name, script, x, not in input order and in their original casing;
        // -x=1 counts as a value named x with its dash dropped, not as a switch.
        Assert.Equal(new[] { "Name", "script", "x" }, args.GetValueNames());
        Assert.Equal("C:\\x y\\s.beldavik", args.GetValue("SCRIPT"));
        // Only the first equals sign splits name from value, so Name=a=b gives a=b.
        Assert.Equal("a=b", args.GetValue("name"));
        // A missing name yields an empty string, not null.
        Assert.Equal("", args.GetValue("missing"));
        Assert.True(args.GetSwitch("r"));
        Assert.True(args.GetSwitch("SMS"));
        Assert.Equal("1", args.GetValue("x"));
        // A bare token with neither a leading dash or slash nor an equals sign is neither a switch
        // nor a value.
        Assert.False(args.GetSwitch("loose"));
    }
}

public class SerializationTests
{
    /// <summary>
    /// Fixed key and IV shared by every encrypted round trip below; reading back needs the same
    /// pair.
    /// </summary>
    private const string Key = "0123456789abcdef";
    private const string IV = "fedcba9876543210";

    private static BeldavikScriptAction Action()
    {
        var a = new BeldavikScriptAction { Name = "Copy", SourceType = ActionSourceType.Exe, SourceFile = "copy.exe", ReturnType = ActionReturnType.String };
        a.Parameters.Add(new BeldavikScriptActionParameter { Name = "Target", Required = true, DefaultValue = "x" });
        return a;
    }

    /// <summary>
    /// Checks only the name, the source type and the Required flag of the parameter, found by the
    /// lowercase name target.
    /// </summary>
    private static void AssertSame(BeldavikScriptAction a)
    {
        Assert.Equal("Copy", a.Name);
        Assert.Equal(ActionSourceType.Exe, a.SourceType);
        Assert.True(a.Parameters.GetParameter("target").Required);
    }

    [Fact]
    public void BinaryRoundTripsPlainAndEncrypted()
    {
        AssertSame((BeldavikScriptAction)BinarySerialization.ReadByteArrayToObject(BinarySerialization.WriteObjectToByteArray(Action())));

        var encrypted = BinarySerialization.WriteObjectToEncryptedByteArray(Action(), Key, IV);
        // The plain reader must fail on encrypted bytes, which shows they aren't a plain binary
        // stream.
        Assert.Throws<System.Runtime.Serialization.SerializationException>(() => BinarySerialization.ReadByteArrayToObject(encrypted));
        AssertSame((BeldavikScriptAction)BinarySerialization.ReadEncryptedByteArrayToObject(encrypted, Key, IV));

        var file = Path.GetTempFileName();
        BinarySerialization.WriteObjectToEncryptedFile(Action(), file, Key, IV);
        AssertSame((BeldavikScriptAction)BinarySerialization.ReadEncryptedFileToObject(file, Key, IV));
    }

    [Fact]
    public void XmlRoundTripsPlainAndEncrypted()
    {
        var xml = XmlSerialization.WriteObjectToXmlString(Action(), typeof(BeldavikScriptAction), null);
        Assert.Contains("<Name>Copy</Name>", xml);
        AssertSame((BeldavikScriptAction)XmlSerialization.ReadXmlStringToObject(typeof(BeldavikScriptAction), null, xml));
        // Non-ASCII characters in the file name check that the XML byte array carries them back
        // without loss.
        var accented = Action();
        accented.SourceFile = "Kopie für Zürich.exe";
        var bytes = XmlSerialization.WriteObjectToXmlByteArray(accented, typeof(BeldavikScriptAction), null);
        Assert.Equal("Kopie für Zürich.exe", ((BeldavikScriptAction)XmlSerialization.ReadXmlByteArrayToObject(typeof(BeldavikScriptAction), null, bytes)).SourceFile);

        var encrypted = XmlSerialization.WriteObjectToEncryptedXmlByteArray(Action(), typeof(BeldavikScriptAction), null, Key, IV);
        // Read as ASCII, the encrypted bytes hold no plaintext Copy, so the content isn't stored
        // in the clear.
        Assert.DoesNotContain("Copy", System.Text.Encoding.ASCII.GetString(encrypted));
        AssertSame((BeldavikScriptAction)XmlSerialization.ReadEncryptedXmlByteArrayToObject(typeof(BeldavikScriptAction), null, encrypted, Key, IV));

        var file = Path.GetTempFileName();
        XmlSerialization.WriteObjectToEncryptedXmlFile(Action(), typeof(BeldavikScriptAction), null, file, Key, IV);
        AssertSame((BeldavikScriptAction)XmlSerialization.ReadEncryptedXmlFileToObject(typeof(BeldavikScriptAction), null, file, Key, IV));
    }
}

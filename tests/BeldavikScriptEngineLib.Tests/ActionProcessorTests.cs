/*
 * Exercises the script engine two ways: the runner executable on the example script inside its own
 * temporary install, and the action processor and engine parameters in process against
 * EngineFixture. The fixture points Mono's registry at a temporary folder and writes the engine
 * keys, an action library with an extra failing action, and a script whose sections each set up
 * one case. All tests of the Engine collection share that fixture and the engine's static session,
 * so session keys, the session log and registry values written by one test are visible to the
 * others.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DesktopSystemsManagement.SoftwareDistribution;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;
using Microsoft.Win32;
using Tests.Shared;
using Xunit;

public class ExampleScriptTests
{
    [Fact]
    public void RunsEachActionOfTheExampleScript()
    {
        // A fresh folder per run keeps this run's copied engine files, registry and Sessions
        // folder apart from any other.
        string engine = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(engine);
        foreach (var f in new[] { "BeldavikScriptRunner.exe", "BeldavikScriptEngineLib.dll", "BeldavikScriptEngineLib.dll.config", "libkernel32.so", "ActionLibrary.xml", "Example.beldavik" })
            File.Copy(f, Path.Combine(engine, f));

        // MONO_REGISTRY_PATH keeps the runner's registry writes inside the engine folder.
        var run = Mono.Run(Path.Combine(engine, "BeldavikScriptRunner.exe"), new[] { "engine=" + engine, "script=" + Path.Combine(engine, "Example.beldavik") }, null, null,
            new Dictionary<string, string> { ["MONO_IOMAP"] = "all", ["MONO_REGISTRY_PATH"] = Path.Combine(engine, "registry") });

        Assert.Equal(0, run.ExitCode);
        // The session name is S, eight digits, a dash, six digits, a dash and four digits; the
        // session folder is named after it.
        var session = Regex.Match(run.Output, @"Script 5B7C2E1A-3F4D-4C8B-9A6E-1D2F3A4B5C6D revision 1, session (S\d{8}-\d{6}-\d{4})").Groups[1].Value;
        string sessionDir = Path.Combine(engine, "Sessions", session);
        Assert.Contains("[Greeting] ACTION-0001 WriteFile: Success", run.Output);
        Assert.Contains("[NewerSystemsOnly] ACTION-0002 WriteFile: Success", run.Output);
        // The ItaniumOnly condition does not hold here, so the action is skipped and writes no
        // file.
        Assert.Contains("[ItaniumOnly] ACTION-0003 WriteFile: Skipped, return value \"\"", run.Output);
        Assert.Equal("Hello from session " + session, File.ReadAllText(Path.Combine(sessionDir, "greeting.txt")));
        Assert.Equal("Written by BELDAVIKScript", File.ReadAllText(Path.Combine(sessionDir, "newer.txt")));
        Assert.False(File.Exists(Path.Combine(sessionDir, "itanium.txt")));
        var log = File.ReadAllText(Path.Combine(sessionDir, "session.log"));
        // The session log records each condition outcome and each action result as separate lines
        // tagged with the action ID.
        Assert.Contains("[ACTION-0002:WriteFile] Condition Result: Proceed", log);
        Assert.Contains("[ACTION-0003:WriteFile] Condition Result: Skip", log);
        Assert.Contains("[ACTION-0001:WriteFile] Result = True (Success)", log);
    }
}

/// <summary>
/// A temporary engine installation: registry, folders, action library and script, shared by the
/// tests of the Engine collection since the engine keeps its session in static state.
/// </summary>
public class EngineFixture
{
    /// <summary>
    /// Unique per fixture instance, so separate test runs never share registry or files.
    /// </summary>
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));

    public EngineFixture()
    {
        // Must come before any Registry call so that every engine key lands in this folder.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        Directory.CreateDirectory(Dir);
        Registry.SetValue(EngineParameters.EngineRegMachineKeyPath, "EngineDir", Dir);
        Registry.SetValue(EngineParameters.EngineRegMachineKeyPath, "SessionsDir", Path.Combine(Dir, "Sessions"));
        Registry.SetValue(EngineParameters.EngineRegMachineKeyPath, "ActionLibraryFile", "lib.xml");
        // The runner's SourceFile is made absolute, and a Fail action running /bin/false, which
        // exits with 1, is appended before the closing Actions tag.
        File.WriteAllText(Path.Combine(Dir, "lib.xml"), File.ReadAllText("ActionLibrary.xml")
            .Replace("<SourceFile>BeldavikScriptRunner.exe", "<SourceFile>" + Path.GetFullPath("BeldavikScriptRunner.exe"))
            .Replace("</Actions>", "<BeldavikScriptAction><Name>Fail</Name><SourceType>Exe</SourceType><SourceFile>/bin/false</SourceFile></BeldavikScriptAction></Actions>"));
        // Each section sets up one test: NotNow has a false condition, NoBoolean a non-boolean
        // one, NoPath lacks Path, Defaults gives only Path, ExitCode runs Fail, and Profiles uses
        // per-user placeholders.
        File.WriteAllText(Path.Combine(Dir, "test.beldavik"), string.Join("\n",
            "[Script]", "ScriptID=0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0", "Revision=7",
            "[NotNow]", "Action=WriteFile", "Condition=1 = 2", "Path=" + Dir + "/never.txt",
            "[NoBoolean]", "Action=WriteFile", "Condition=hello", "Path=" + Dir + "/never.txt",
            "[NoPath]", "Action=WriteFile", "Text=x",
            "[Defaults]", "Action=WriteFile", "Path=" + Dir + "/defaults.txt",
            "[ExitCode]", "Action=Fail",
            "[Profiles]", "Action=WriteFile", "Path={EveryUser:ProfileDirectory}/note.txt", "Text=for {EveryUser:Username}"));
        // Both the working and the source script file point at the test script, so sections are
        // read from it.
        EngineParameters.ScriptFile = EngineParameters.SourceScriptFile = Path.Combine(Dir, "test.beldavik");
    }
}

/// <summary>
/// Tests in this collection share one EngineFixture instance, and xUnit does not run them in
/// parallel with each other.
/// </summary>
[CollectionDefinition("Engine")]
public class EngineCollection : ICollectionFixture<EngineFixture>
{
}

[Collection("Engine")]
public class ActionProcessorTests
{
    private readonly EngineFixture _engine;

    public ActionProcessorTests(EngineFixture engine)
    {
        _engine = engine;
    }

    [Fact]
    public void AConditionThatIsNoBooleanFailsTheAction()
    {
        // The condition hello is no boolean, so the action fails before writing anything.
        Assert.Equal(BELDAVIKProcessActionResult.Failure, BeldavikActionProcessor.CreateFromSection("NoBoolean").ProcessAction());
        Assert.False(File.Exists(Path.Combine(_engine.Dir, "never.txt")));
    }

    [Fact]
    public void AMissingRequiredParameterFailsTheAction()
    {
        // A missing required parameter throws instead of returning Failure, and the message names
        // the parameter.
        var e = Assert.Throws<BeldavikScriptFailureException>(() => BeldavikActionProcessor.CreateFromSection("NoPath").ProcessAction());
        Assert.Contains("Parameter Name=Path", e.Message);
    }

    [Fact]
    public void DefaultsLandUnderTheDefaultsKey()
    {
        var action = BeldavikActionProcessor.CreateFromSection("Defaults");

        action.ProcessAction();
        // Text was not given, so its default is used and recorded under the defaults key; Path was
        // given and is not recorded there.
        Assert.Equal("Written by BELDAVIKScript", Registry.GetValue(action.RegKeyPathDefaults, "Text", null));
        Assert.Null(Registry.GetValue(action.RegKeyPathDefaults, "Path", null));
    }

    [Fact]
    public void AnExeActionsNonZeroExitCodeFails()
    {
        var action = BeldavikActionProcessor.CreateFromSection("ExitCode");

        Assert.Equal(BELDAVIKProcessActionResult.Failure, action.ProcessAction());
        // The log path's backslashes are replaced so the file opens on Unix; the exit code line
        // carries the action's log tag.
        Assert.Contains(action.LogTag + "Process exit code: 1", File.ReadAllText(EngineParameters.SessionLog.LogFile.Replace('\\', '/')));
    }

    [Fact]
    public void APipelineLineTakesValuesSwitchesOrASection()
    {
        // The first word names the action, key=value pairs become values, quotes keep spaces and a
        // -switch reads as yes; ActionType comes back as Action although action was passed.
        var line = BeldavikActionProcessor.CreateFromPipeLine("action", "WriteFile Path=/tmp/x Text=\"a b\" -force");
        Assert.Equal("WriteFile", line.ActionName);
        Assert.Equal(new Dictionary<string, string> { ["ActionName"] = "WriteFile", ["ActionType"] = "Action", ["Path"] = "/tmp/x", ["Text"] = "a b", ["force"] = "yes" }, line.GetValues());

        // section=NotNow takes its values from that script section, so its 1 = 2 condition skips
        // the action.
        var section = BeldavikActionProcessor.CreateFromPipeLine("Action", "WriteFile section=NotNow");
        Assert.Equal("1 = 2", section.GetActionValue("Condition"));
        Assert.Equal(BELDAVIKProcessActionResult.Skipped, section.ProcessAction());
    }

    [Fact]
    public void ProfileDirectivesRunOnceForEachProfile()
    {
        foreach (var user in new[] { "userone", "usertwo" })
        {
            string dir = Path.Combine(_engine.Dir, "Users", user);
            Directory.CreateDirectory(dir);
            // Two profiles are registered under ProfileList with SIDs ending in 1001 and 1002,
            // each pointing at its own folder.
            Registry.SetValue(ProfilesProcessor.ProfileListKey + @"\S-1-5-21-100-200-300-" + (user == "userone" ? "1001" : "1002"), "ProfileImagePath", dir);
        }
        var action = BeldavikActionProcessor.CreateFromSection("Profiles");

        // The one action runs once per profile, filling the placeholders with that profile's
        // folder and user name.
        Assert.Equal(BELDAVIKProcessActionResult.Success, action.ProcessAction());

        Assert.Equal("for userone", File.ReadAllText(Path.Combine(_engine.Dir, "Users", "userone", "note.txt")));
        Assert.Equal("for usertwo", File.ReadAllText(Path.Combine(_engine.Dir, "Users", "usertwo", "note.txt")));
        // Each profile run gets its own subkey, the action's ID name plus .0001 and .0002; names
        // are compared in lower case.
        var actions = SiteTools.RegGetRegistryKey(SiteTools.JoinPath(EngineParameters.CurrentSessionRegKeyPath, "Actions"), false).GetSubKeyNames();
        Assert.Contains(action.ActionIDName.ToLower() + ".0001", actions.Select(a => a.ToLower()));
        Assert.Contains(action.ActionIDName.ToLower() + ".0002", actions.Select(a => a.ToLower()));
    }
}

[Collection("Engine")]
public class EngineParametersTests
{
    [Fact]
    public void MakesASessionKeyAndAResumeKey()
    {
        // Reading SessionName leaves a session key and a matching LastSessionID value in the
        // registry.
        string session = EngineParameters.SessionName;

        Assert.True(SiteTools.RegKeyExists(EngineParameters.CurrentSessionRegKeyPath));
        Assert.False(SiteTools.RegKeyExists(EngineParameters.CurrentSessionRegKeyPath + "-not"));
        Assert.Equal(session, Registry.GetValue(EngineParameters.EngineRegMachineKeyPath, "LastSessionID", null));
        // <%Name%> tokens are replaced by engine values; the script ID appears in upper case.
        Assert.Equal("Session " + session + " of 0F1E2D3C-4B5A-6978-8796-A5B4C3D2E1F0 r7",
            EngineParameters.ResolveEngineVariables("Session <%SessionID%> of <%ScriptID%> r<%ScriptRevision%>"));
        // OS names are looked up by the version formatted as 0.0 in the invariant culture; under
        // de-DE the same number would format with a comma, so the lookup must not depend on the
        // thread culture.
        Registry.SetValue(EngineParameters.EngineRegMachineKeyPath + @"\WinVersionNames", OperatingSystemData.OSVersion.ToString("0.0", CultureInfo.InvariantCulture), "Test OS");
        var culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try { Assert.Equal("Test OS", EngineParameters.ResolveEngineVariables("<%OperatingSystem%>")); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }

        // The Run value is named after the session and resumes it with the same script, ending in
        // -admin; ClearWindowsRunKey removes it again.
        EngineParameters.SetResumeRunKey();
        var run = (string)Registry.GetValue(EngineParameters.WindowsRunKey, "ResumeBELDAVIKScript" + session, null);
        Assert.Contains("SessionName=\"" + session + "\"", run);
        Assert.Contains("Script=\"" + EngineParameters.SourceScriptFile + "\"", run);
        Assert.EndsWith("-admin", run);

        EngineParameters.ClearWindowsRunKey();
        Assert.Null(Registry.GetValue(EngineParameters.WindowsRunKey, "ResumeBELDAVIKScript" + session, null));
    }

    [Fact]
    public void AMissingTrayBalloonProgramIsLoggedAndReportedAsFalse()
    {
        // The fixture installs no tray balloon program, so starting it fails and the call returns
        // false.
        Assert.False(EngineParameters.DisplayRebootBalloonMessage());

        // The balloon title is still written to the registry first, and the log shows the start
        // line followed by an ERROR line.
        Assert.Equal("Reboot Required", Registry.GetValue(EngineParameters.EngineRegMachineKeyPath + @"\RebootBalloon", "BalloonTitle", null));
        Assert.Matches(@"Starting process: ""[^""]*BeldavikScriptTrayBalloon.exe"" ParamRegPath=""[^""]*RebootBalloon""\n.* ERROR: ",
            File.ReadAllText(EngineParameters.SessionLog.LogFile.Replace('\\', '/')));
    }
}

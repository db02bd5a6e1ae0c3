using System;
using System.IO;
using DesktopSystemsManagement.SoftwareDistribution;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript;
using DesktopSystemsManagement.SoftwareDistribution.BeldavikScript.Actions;
using Microsoft.Win32;

namespace BeldavikScriptRunner
{
    /// <summary>
    /// Does the engine's part for the library: writes the installer's registry values for the engine
    /// folder given as engine=folder, then runs every action section of the script given as
    /// script=file, in order, and prints each action's name, result and return value.
    /// </summary>
    internal class Program
    {
        private static void Main()
        {
            string engineDir = Path.GetFullPath(EngineParameters.CommandLineArgs.GetValue("engine"));
            Registry.SetValue(EngineParameters.EngineRegMachineKeyPath, "EngineDir", engineDir);
            Registry.SetValue(EngineParameters.EngineRegMachineKeyPath, "SessionsDir", Path.Combine(engineDir, "Sessions"));
            Registry.SetValue(EngineParameters.EngineRegMachineKeyPath, "ActionLibraryFile", "ActionLibrary.xml");

            IniFile.RegisterIniLogger(EngineParameters.ParserLog);
            IniFile.RegisterStringResolver(EngineParameters.ResolveEngineVariables);

            Console.WriteLine("Script {0} revision {1}, session {2}", EngineParameters.ScriptID, EngineParameters.ScriptRevision, EngineParameters.SessionName);
            foreach (string section in IniFile.GetSectionNames(EngineParameters.ScriptFile))
            {
                if (SiteTools.StringsEqual(section, "Script")) continue;

                BeldavikActionProcessor action = BeldavikActionProcessor.CreateFromSection(section);
                string result;
                try
                {
                    result = action.ProcessAction().ToString();
                }
                catch (BeldavikScriptFailureException e)
                {
                    action.Log(e.Message, "ERROR: ");
                    result = BELDAVIKProcessActionResult.Failure + " (" + e.Message.Split('\r')[0] + ")";
                }
                Console.WriteLine("[{0}] {1} {2}: {3}, return value \"{4}\"", section, action.ActionIDName, action.ActionName, result, action.GetReturnValue());
            }
        }
    }

    /// <summary>
    /// The WriteFile action: writes Text to the file Path and returns the path.
    /// </summary>
    public class WriteFile : BeldavikScriptDotNetActionBase
    {
        public WriteFile(BeldavikActionProcessor ap, BeldavikScriptAction dsa) : base(ap, dsa)
        {
        }

        public override void Execute()
        {
            string path = GetParameterValue("Path");
            File.WriteAllText(path, GetParameterValue("Text"));
            SetReturnValue(path);
            SetResult(true);
        }
    }
}

/*
 * Runs a built program under mono, feeds optional standard input, and returns the exit code with
 * stdout followed by stderr. Output is the short form with no input, the current directory and the
 * inherited environment.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests.Shared
{
    /// <summary>Starts a built program under mono, the way the README starts it.</summary>
    public static class Mono
    {
        public static string Output(string exe, params string[] args)
        {
            return Run(exe, args, null, null, null).Output;
        }

        public static (int ExitCode, string Output) Run(string exe, string[] args, string input,
            string workDir, IDictionary<string, string> env)
        {
            var psi = new ProcessStartInfo("mono")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = workDir ?? Directory.GetCurrentDirectory(),
            };
            // The exe path is made absolute so that a different working directory still finds it;
            // each argument is wrapped in double quotes to keep spaces together.
            psi.Arguments = "\"" + Path.GetFullPath(exe) + "\"";
            foreach (var a in args) psi.Arguments += " \"" + a + "\"";
            if (env != null)
                foreach (var kv in env) psi.EnvironmentVariables[kv.Key] = kv.Value;
            using (var p = Process.Start(psi))
            {
                if (input != null) p.StandardInput.Write(input);
                // Closing stdin even when there is no input lets a program that reads to the end
                // of input finish instead of waiting.
                p.StandardInput.Close();
                // Stderr is drained asynchronously while stdout is read, so neither pipe fills up
                // and blocks the child process.
                var err = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (p.ExitCode, output + err.Result);
            }
        }
    }
}

// Replacement for SharpSvn, whose NuGet package is a Windows-only mixed-mode assembly that Mono
// can't load: only the members the SVN incrementor calls, doing the work through the svn client
// (Debian's subversion package).
using System;
using System.Diagnostics;
using System.Globalization;

namespace SharpSvn
{
    public class SvnPathTarget
    {
        public string TargetName { get; private set; }

        public static SvnPathTarget FromString(string path)
        {
            return new SvnPathTarget { TargetName = path };
        }
    }

    public class SvnInfoEventArgs : EventArgs
    {
        public long LastChangeRevision { get; internal set; }
    }

    public class SvnClient : IDisposable
    {
        /// <summary>Each call runs its own svn process, so there is nothing to release.</summary>
        public void Dispose()
        {
        }

        /// <summary>Runs "svn info" on the target; throws when svn can't tell.</summary>
        public bool GetInfo(SvnPathTarget target, out SvnInfoEventArgs info)
        {
            var psi = new ProcessStartInfo("svn", "info --non-interactive --show-item last-changed-revision \"" + target.TargetName + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (var p = Process.Start(psi))
            {
                var error = p.StandardError.ReadToEndAsync();
                string output = p.StandardOutput.ReadToEnd().Trim();
                p.WaitForExit();
                if (p.ExitCode != 0)
                    throw new InvalidOperationException("svn info failed for " + target.TargetName + ": " + error.Result.Trim());
                info = new SvnInfoEventArgs { LastChangeRevision = long.Parse(output, CultureInfo.InvariantCulture) };
                return true;
            }
        }
    }
}

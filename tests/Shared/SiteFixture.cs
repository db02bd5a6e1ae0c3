using System;
using System.Diagnostics;
using System.IO;
using Xunit;

/// <summary>
/// Starts the site through the README's start script (it leaves what runs alone) with the Unix
/// accounts the tests sign in as: Admin has FullControl, the others start with no rights.
/// </summary>
public class SiteFixture
{
    public const string Admin = "beldavikadmin", Plain = "beldavikuser", Added = "beldavikadded", Viewer = "beldavikviewer";
    public static readonly string Mail = "/tmp/beldavik-site/mail";

    public SiteFixture()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "BeldavikScript.sln"))) root = Path.GetDirectoryName(root);
        foreach (var user in new[] { Admin, Plain, Added, Viewer })
            if (Run("id", "-u " + user) != 0) Assert.Equal(0, Run("useradd", "-M " + user));
        Assert.Equal(0, Run("bash", Path.Combine(root, "001_ASP", "start-site.sh") + " " + Admin));
    }

    /// <summary>Runs SQL on the site's database, with :'key' standing for the key given.</summary>
    public static void Sql(string sql, string key)
    {
        Assert.Equal(0, Run("psql", "-q -X -v ON_ERROR_STOP=1 -o /dev/null -h 127.0.0.1 -p 5433 -U beldavik -d beldavik -v key=" + key, sql));
    }

    private static int Run(string file, string args, string input = null)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardInput = true });
        p.StandardInput.Write(input ?? "");
        p.StandardInput.Close();
        p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return p.ExitCode;
    }
}

[CollectionDefinition("Site")]
public class SiteCollection : ICollectionFixture<SiteFixture>
{
}


/*
 * Builds a new Subversion repository and working copy for each test. Product.sln is committed
 * twice and Other.cs once, so the repository reaches revision 3. The test then checks that
 * IncrementorHost.exe prints that revision when given the solution file.
 */
using System;
using System.Diagnostics;
using System.IO;
using GalriVo.SvnVersionIncrementor;
using Tests.Shared;
using Xunit;

public class SvnVersionIncrementorTests
{
    private readonly string _workingCopy;

    public SvnVersionIncrementorTests()
    {
        string root = Path.Combine(Path.GetTempPath(), "svn-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(root);
        _workingCopy = Path.Combine(root, "wc");
        Run(root, "svnadmin", "create repo");
        Run(root, "svn", "checkout -q file://" + root + "/repo wc");
        File.WriteAllText(Path.Combine(_workingCopy, "Product.sln"), "one");
        Run(_workingCopy, "svn", "add -q Product.sln");
        Run(_workingCopy, "svn", "commit -q -m one");
        File.WriteAllText(Path.Combine(_workingCopy, "Product.sln"), "two");
        Run(_workingCopy, "svn", "commit -q -m two");
        File.WriteAllText(Path.Combine(_workingCopy, "Other.cs"), "three");
        Run(_workingCopy, "svn", "add -q Other.cs");
        Run(_workingCopy, "svn", "commit -q -m three");
        // update raises the working copy's base revision to 3; after commits alone the folder
        // itself would still report an older revision.
        Run(_workingCopy, "svn", "update -q");
    }

    private static void Run(string dir, string file, string args)
    {
        // Every svn step must exit with 0, so a failed setup stops the test in its constructor.
        var p = Process.Start(new ProcessStartInfo(file, args) { WorkingDirectory = dir, UseShellExecute = false });
        p.WaitForExit();
        Assert.Equal(0, p.ExitCode);
    }

    [Fact]
    public void TheHostGetsTheRevisionOfTheSolutionsFolder()
    {
        var output = Mono.Output("IncrementorHost.exe", Path.Combine(_workingCopy, "Product.sln"));

        // Revision 3 comes from Other.cs, while Product.sln last changed in revision 2, so the
        // host reports the folder's revision, not the file's.
        Assert.Equal("SVN Revision: 3", output.Trim());
    }
}

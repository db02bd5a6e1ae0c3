/*
 * Replaces a build-version number with the Subversion revision of the last change under the
 * solution's directory. Increment turns the solution path into a full directory path and passes it
 * to GetCurrentSVNRevision, which asks SharpSvn for working-copy info on that directory.
 */
using System;
using System.IO;
using BuildVersionIncrement;
using BuildVersionIncrement.Incrementors;

namespace GalriVo.SvnVersionIncrementor
{
    public class SvnVersionIncrementor : BaseIncrementor
    {
        public override string Name 
        { 
            get 
            {
                return "SVN Revision"; 
            }
        }
        public override string Description 
        {
            get
            {
                return "Gets the SVN revision number of the last commit in the project's directory.";
            }
        }
        /// <summary>
        /// The incoming value and both start times are ignored; only solutionFilePath affects the
        /// result.
        /// </summary>
        public override int Increment(int value, DateTime buildStart, DateTime projectStart, string solutionFilePath)
        {
            string svnPath = Path.GetFullPath(solutionFilePath);

            string solutionDirectory;
            // A path ending in a separator has an empty file name and is already a directory;
            // otherwise "C:\src\App.sln" is reduced to "C:\src".
            if (string.IsNullOrEmpty(Path.GetFileName(svnPath)))
            {
                solutionDirectory = svnPath;
            }
            else
            {
                solutionDirectory = Path.GetDirectoryName(svnPath);
            }

            return GetCurrentSVNRevision(solutionDirectory);
        }

        private int GetCurrentSVNRevision(string svnPath)
        {
            using SharpSvn.SvnClient client = new SharpSvn.SvnClient();
            SharpSvn.SvnInfoEventArgs args = null;
            client.GetInfo(SharpSvn.SvnPathTarget.FromString(svnPath), out args);
            
            // LastChangeRevision is a long, so the cast narrows it to int.
            return (int)args.LastChangeRevision;
        }
    }
}

/*
 * Replaces a build version part with the SVN revision of the last change in the folder holding the
 * solution file. The incoming value and both dates are ignored. Increment turns the solution path
 * into its directory, and GetCurrentSVNRevision asks SvnClient about that folder and casts the
 * revision to int.
 */
using System;
using SharpSvn;
using BuildVersionIncrement.Incrementors;

namespace GalriVo.SvnVersionIncrementor {
    public class SvnVersionIncrementor : BaseIncrementor {
        public override string Name {
            get { return "SVN Revision"; }
        }

        public override string Description {
            get { return "Gets the SVN revision number of the last commit in the project's directory."; }
        }

        public override int Increment(int value, DateTime buildStart, DateTime projectStart, string solutionFilePath) {
            // GetFullPath runs first so that a relative solution path is resolved against the
            // current directory before its folder is taken.
            return GetCurrentSVNRevision(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(solutionFilePath)));
        }

        private int GetCurrentSVNRevision(string svnPath) {
            using SvnClient client = new SvnClient();
            SvnInfoEventArgs svnInfo;
            // The solution's folder is the target, so the last commit in the project's directory is
            // reported.
            client.GetInfo(SvnPathTarget.FromString(svnPath), out svnInfo);
            return (int)svnInfo.LastChangeRevision;
        }
    }
}

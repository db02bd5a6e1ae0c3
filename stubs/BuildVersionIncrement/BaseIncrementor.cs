// Stand-in for the BuildVersionIncrement Visual Studio add-in, a host program that can't run here:
// only the base class its incrementor plug-ins derive from. The add-in creates each incrementor
// and calls Increment to get one part of a version number.
using System;

namespace BuildVersionIncrement.Incrementors
{
    public abstract class BaseIncrementor
    {
        public abstract string Name { get; }

        public abstract string Description { get; }

        public abstract int Increment(int value, DateTime buildStart, DateTime projectStart, string solutionFilePath);
    }
}

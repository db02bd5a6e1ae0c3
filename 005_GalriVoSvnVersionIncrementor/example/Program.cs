using System;
using System.IO;
using System.Reflection;
using BuildVersionIncrement.Incrementors;

namespace IncrementorHost
{
    /// <summary>
    /// Does the add-in's part: loads the plug-in assembly, creates each incrementor in it and asks
    /// it for a version part for the solution file given on the command line.
    /// </summary>
    internal class Program
    {
        private static void Main(string[] args)
        {
            string plugin = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GalriVo.SvnVersionIncrementor.dll");
            DateTime now = DateTime.Now;
            foreach (Type t in Assembly.LoadFrom(plugin).GetTypes())
            {
                if (t.IsAbstract || !typeof(BaseIncrementor).IsAssignableFrom(t))
                    continue;
                var incrementor = (BaseIncrementor)Activator.CreateInstance(t);
                Console.WriteLine("{0}: {1}", incrementor.Name, incrementor.Increment(0, now, now, args[0]));
            }
        }
    }
}

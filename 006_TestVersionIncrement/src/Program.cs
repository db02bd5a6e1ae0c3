/*
 * Prints the running assembly's version to the console.
 */
using System;
using System.Reflection;

namespace TestVersionIncrement
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            // This is the assembly version, not the file or informational version.
            Console.WriteLine(Assembly.GetExecutingAssembly().GetName().Version);
        }
    }
}

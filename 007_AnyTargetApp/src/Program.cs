/*
 * Prints whether the process runs 32-bit or 64-bit, judged by pointer size.
 */
using System;

namespace AnyTargetApp
{
    class Program
    {
        static void Main(string[] args)
        {
            // Any pointer size other than 4 bytes prints 64Bit.
            Console.WriteLine(System.IntPtr.Size == 4 ? "32Bit" : "64Bit");
        }
    }
}

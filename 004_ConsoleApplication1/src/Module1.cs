/*
 * Computes the next firmware version and writes it to Version.h, one directory above the program's
 * base directory, as a single #define VER line. The version has the form
 * major.minor.YYDDD.revision, and the revision counts builds made on the same day. With the
 * argument POST, it does not bump the version: it archives the .c and .h sources and the
 * production hex under History, copies the hex into Bin, and then exits.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace ConsoleApplication1
{
    [StandardModule()]
    internal sealed class Module1
    {
        [STAThread()]
        public static void Main()
        {
            var args = Environment.GetCommandLineArgs();
            var BasePath = AppDomain.CurrentDomain.BaseDirectory;

            var v = "";
            if (File.Exists(BasePath + "..\\Version.h"))
            {
                using (var sr = new StreamReader(BasePath + "..\\Version.h"))
                {
                    // args[0] is the program path, so args[1] is the first user argument; ToUpper
                    // makes "post" match too.
                    if (args.Count() > 1)
                    {
                        if (Operators.CompareString(args[1].ToUpper(), "POST", false) == 0)
                        {

                            // Get the current version
                            var line = sr.ReadLine();
                            var s = line.Split('"')[1];

                            // Cutting at the backslash drops the trailing \0, so "1.0.24045.3" is
                            // what names the History folder and the Bin hex file.
                            var CurrentVersion = s.Split('\\')[0];

                            var HistoryPath = BasePath + "..\\History\\" + CurrentVersion;
                            // Archive the source code
                            Directory.CreateDirectory(HistoryPath);
                            var files = Directory.GetFiles(BasePath + "..\\", "*.c");
                            for (int i = 0; i < files.Length; i++)
                            {
                                var SourceFile = files[i];
                                try
                                {
                                    File.Copy(SourceFile, HistoryPath + "\\" + Path.GetFileName(SourceFile));
                                }
                                catch (Exception e)
                                {
                                    // The two-argument File.Copy throws if the target already
                                    // exists, so archiving the same version twice ends the process
                                    // with exit code -1.
                                    Environment.Exit(-1);
                                }
                            }

                            files = Directory.GetFiles(BasePath + "..\\", "*.h");
                            for (int i = 0; i < files.Length; i++)
                            {
                                var SourceFile = files[i];
                                try
                                {
                                    File.Copy(SourceFile, HistoryPath + "\\" + Path.GetFileName(SourceFile));
                                }
                                catch (Exception e)
                                {
                                    Environment.Exit(-1);
                                }
                            }

                            // Copy the hex file to the binary directory and archive directory
                            var SourceHex = BasePath + "..\\dist\\release\\production\\" + "BraviVelOrbit.X.production.hex";
                            if (!File.Exists(SourceHex))
                            {
                                // Without a hex file the run ends after the sources are archived,
                                // and Version.h is left untouched.
                                Environment.Exit(0);
                            }

                            var targetFilePath = BasePath + "..\\Bin\\" + "BraviVelOrbit_" + CurrentVersion + ".hex";
                            Directory.CreateDirectory(BasePath + "..\\Bin\\");
                            File.Copy(SourceHex, targetFilePath);
                            File.Copy(SourceHex, HistoryPath + "\\" + Path.GetFileName(targetFilePath));

                            Environment.Exit(0);
                        }
                    }

                    var firstLine = sr.ReadLine();
                    // Text between the first pair of double quotes, e.g. 1.0.24045.3\0.
                    var Version = firstLine.Split('"')[1];
                    // Splits on '.': {"1","0","24045","3\0"}. Fewer than four parts throws here.
                    var EditionComponents = Version.Split('.');

                    // Takes the last two digits of the year, so "2024" becomes "24".
                    var YY = DateAndTime.Now.Year.ToString().Substring(2, 2);
                    int DOY = DateAndTime.Now.DayOfYear;
                    // Pads the day of year to three digits, so day 45 gives "045" and the day
                    // component "24045".
                    var DayComponent = YY + DOY.ToString("000");

                    var Revision = 1;
                    // If the stored day component matches today's, the revision goes up by one; on
                    // a new day it starts again at 1.
                    if (Operators.CompareString(EditionComponents[2], DayComponent, false) == 0)
                    {
                        // Strips the literal \0 by cutting at the backslash before parsing the
                        // revision number.
                        Revision = Conversions.ToInteger(EditionComponents[3].Split('\\')[0]) + 1;
                    }

                    // For example, a stored 1.0.24045.3\0 read on that same day gives 1.0.24045.4.
                    v = EditionComponents[0] + "." + EditionComponents[1] + "." + DayComponent + "." + Conversions.ToString(Revision);
                }
            }
            else
            {
                var YY = DateAndTime.Now.Year.ToString().Substring(2, 2);
                int DOY = DateAndTime.Now.DayOfYear;
                var DayComponent = YY + DOY.ToString("000");
                v = "1.0." + DayComponent + ".1";
            }

            // This runs after the reader's using block has closed the file; append false replaces
            // the whole file.
            using (var sw = new StreamWriter(BasePath + "..\\Version.h", false))
            {
                // The escaped backslash writes a literal \0 before the closing quote, and the next
                // run's split on the backslash removes it again.
                sw.WriteLine("#define VER \"" + v + "\\0\"");
            }
        }
    }
}

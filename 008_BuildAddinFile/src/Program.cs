/*
 * Fills an add-in template held in a resource string with values taken from command-line options,
 * then prints the result or writes it to a file. Main calls ParseArgs first to set the properties,
 * then WriteAddinFile reads them. Unset properties fall back to values derived from the assembly
 * path. A failed parse writes nothing and sets exit code 1.
 */
using System;
using System.IO;

namespace BuildAddinFile
{
    class Program
    {

        #region Attributes
        private string _friendlyName;
        private string _description;
        private string _className;

        public string AddinAssemblyPath { get; set; }

        /// <summary>
        /// With no value set, the name comes from the assembly path: "C:\bin\MyAddin.dll" gives
        /// "MyAddin".
        /// </summary>
        public string FriendlyName
        {
            get
            {
                if(string.IsNullOrEmpty(_friendlyName))
                {
                    return Path.GetFileNameWithoutExtension(this.AddinAssemblyPath);
                }

                return _friendlyName;
            }
            set { _friendlyName = value; }
        }

        public string AddinFilename { get; set; }

        /// <summary>
        /// Falls back to FriendlyName, which may itself fall back to the assembly file name, so an
        /// unset description can end up as "MyAddin".
        /// </summary>
        public string Description
        {
            get 
            {
                if(string.IsNullOrEmpty(_description))
                {
                    return FriendlyName;
                }

                return _description; 
            }

            set { _description = value; }
        }

        /// <summary>
        /// With no value set, this becomes the assembly file name plus ".Connect", as in
        /// "MyAddin.Connect".
        /// </summary>
        public string ClassName
        {
            get
            {
                if(string.IsNullOrEmpty(_className))
                {
                    return Path.GetFileNameWithoutExtension(AddinAssemblyPath) + ".Connect";
                }

                return _className;
            }
            set { _className = value; }
        }
        #endregion

        /// <summary>
        /// ParseArgs must run first because it sets every property and checks that the assembly
        /// file exists.
        /// </summary>
        static void Main(string[] args)
        {
            var program = new Program();

            if (program.ParseArgs(args))
                program.WriteAddinFile();
            else
                Environment.ExitCode = 1;
        }

        private void WriteAddinFile()
        {
            // Replace substitutes every occurrence of each placeholder. The property getters apply
            // their defaults at this point, and the assembly path is inserted exactly as it was
            // passed.
            string addinTemplate = Resources.AddinTemplate
                .Replace("$(FriendlyName)",     FriendlyName)
                .Replace("$(Description)",      Description)
                .Replace("$(Assembly)",         AddinAssemblyPath)
                .Replace("$(FullClassName)",    ClassName);

            // An absent /f option, or one with an empty value, sends the filled template to the
            // console instead of a file.
            if(string.IsNullOrEmpty(AddinFilename))
            {
                Console.WriteLine(addinTemplate);
            }
            else
            {
                // File.CreateText replaces any existing file, and the using block closes the
                // writer before the confirmation message is printed.
                using(var addinFile = File.CreateText(AddinFilename))
                {
                    addinFile.Write(addinTemplate);
                }

                Console.WriteLine("Addin file \"" + AddinFilename + "\" created.");
            }

        }

        private bool ParseArgs(string[] args)
        {
            foreach (var s in args)
            {
                // One short argument stops parsing at once, so any later arguments are never read.
                if (s.Length < 2)
                {
                    Console.WriteLine("Invalid argument: " + s);
                    return false;
                }

                // The option letter is read from the second character only, so the leading
                // character and the colon are never checked. The value starts at index 3:
                // "/a:MyAddin.dll" gives "MyAddin.dll", and "/a" alone an empty value. A repeated
                // option overwrites the earlier value.
                switch (s[1])
                {
                    case 'a':
                        this.AddinAssemblyPath = s.Substring(Math.Min(3, s.Length));
                        break;
                    case 'F':
                        this.FriendlyName = s.Substring(Math.Min(3, s.Length));
                        break;
                    case 'f':
                        this.AddinFilename = s.Substring(Math.Min(3, s.Length));
                        break;
                    case 'c':
                        this.ClassName = s.Substring(Math.Min(3, s.Length));
                        break;
                    case 'd':
                        this.Description = s.Substring(Math.Min(3, s.Length));
                        break;
                    // Help is printed but parsing carries on, so running with only "/?" still
                    // fails the assembly check and exits with code 1.
                    case '?':
                    case 'h':
                        DisplayHelp();
                        break;
                    // These letters, and any other unknown option, are skipped without an error.
                    case 'e':
                    case 'g':
                    case 'b':
                    default:
                        break;
                }
            }

            // The check runs only after every argument has been read, so /a can appear anywhere in
            // the list.
            if (string.IsNullOrEmpty(AddinAssemblyPath) || !File.Exists(AddinAssemblyPath))
            {
                Console.WriteLine("Assembly file not set or file doesn't exists.");
                return false;
            }

            return true;
        }


        /// <summary>
        /// The help text does not list the /? or /h options themselves.
        /// </summary>
        private void DisplayHelp()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("/a:assembly             Path to the assembly addin.");
            Console.WriteLine("/f:filename             Addin file to create.");
            Console.WriteLine("/c:classname            The classname.");
            Console.WriteLine("/d:description          Description to give the addin.");
            Console.WriteLine("/F:friendlyname         The friendly name to use.");
        }
    }
}

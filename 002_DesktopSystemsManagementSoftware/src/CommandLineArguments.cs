using System;
using System.Collections.Generic;
using System.Text;

namespace DesktopSystemsManagement.SoftwareDistribution
{
	/// <summary>
	/// Parses command line arguments in the form key [-/]key=value -[-/]switch and
	/// allows access to their contents.
	/// 
	/// Note that keys and switches are case-insensitive.
	/// </summary>
	public class CommandLineArguments
	{
		private Dictionary<string, string> _values;
		private Dictionary<string, bool> _switches;

		/// <summary>
		/// Constructs the command line parser and parses the command line as it was passed to this application.
		/// </summary>
		public CommandLineArguments()
		{
			string[] args = Environment.GetCommandLineArgs();

			// Element 0 is the program path, so it is left out of the parse.
			string[] newArgs = new string[args.Length - 1];

			Array.Copy(args, 1, newArgs, 0, newArgs.Length);

			_ParseCommandLine(newArgs);
		}

		/// <summary>
		/// Constructs the command line parser and parses the command line as was passed to this method.
		/// </summary>
		/// <remarks>
		/// You would use this, for example, if you wanted to parse the command line contents that 
		/// came from a text box.
		/// </remarks>
		/// <param name="commandLine">The command line to parse.</param>
		public CommandLineArguments(string commandLine)
		{
			_ParseCommandLine(SplitCommandLine(commandLine));
		}

		/// <summary>
		/// Constructs the command line parser and parses the already split arguments.
		/// </summary>
		/// <param name="args">The arguments to parse.</param>
		public CommandLineArguments(string[] args)
		{
			_ParseCommandLine(args);
		}

		/// <summary>
		/// From a command line string, split out the parameters handling the quotes as necessary.
		/// </summary>
		/// <param name="commandLine">The command line to split.</param>
		/// <returns>An array of strings split as they would appear in a program's command line.</returns>
		public static string[] SplitCommandLine(string commandLine)
		{
			List<string> result = new List<string>();

			StringBuilder currentToken = new StringBuilder();

			bool inQuotes = false;

			char quoteChar = '\0';

			if (!SiteTools.IsStringNullOrEmpty(commandLine))
			{
				char[] charStream = commandLine.ToCharArray();

				for (int i = 0; i < charStream.Length; i++)
				{
					char ch = charStream[i];

					switch (ch)
					{
						case '\'':
						case '"':
							// Only the quote character that opened the span can close it, so the
							// other kind is kept as literal text inside it.
							if (quoteChar == '\0')
							{
								quoteChar = ch;

								inQuotes = !inQuotes;
							}
							else if (quoteChar == ch)
							{
								inQuotes = !inQuotes;

								quoteChar = '\0';

								// A closing quote ends the token even when more text follows at
								// once, so ab"cd"ef yields "abcd" and "ef". An empty pair "" adds
								// no token.
								if (currentToken.Length > 0)
								{
									result.Add(currentToken.ToString());

									// Because we take things out, we need to re-allocate it to get it clean.
									currentToken = new StringBuilder();
								}
							}
							else
							{
								// A quote of some kind appeared in the middle of a string so we don't want to handle this.
								currentToken.Append(ch);
							}
							break;

						case ' ':
						case '\t':
							if (!inQuotes)
							{
								if (currentToken.Length > 0)
								{
									result.Add(currentToken.ToString());

									currentToken = new StringBuilder();
								}
							}
							else
							{
								currentToken.Append(ch);
							}
							break;

						default:
							currentToken.Append(ch);
							break;
					}
				}

				// This flushes the last token, including text after an unterminated quote.
				if (currentToken.Length > 0)
					result.Add(currentToken.ToString());
			}
			return result.ToArray();
		}

		private void _ParseCommandLine(string[] args)
		{
			_values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			_switches = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
		
			for(int i = 0; i < args.Length; ++i)
			{
				string arg = args[i];

				// An argument with '=' is a value with or without a prefix, so "-a=b" gives key "a"
				// and value "b". Arguments with neither a prefix nor '=' are dropped.
				if((arg.StartsWith("-") || arg.StartsWith("/")) && arg.IndexOf("=") == -1)
				{
					arg = arg.Remove(0, 1);

					_switches[arg] = true;
				}
				else if(arg.IndexOf("=") > -1)
				{
					// The limit of 2 keeps later '=' in the value: "a=b=c" gives key "a" and value
					// "b=c".
					string[] keyvalue = arg.TrimStart('-', '/').Split(new char[]{'='}, 2);
                    
					if(keyvalue.Length == 2)
					{
						// A repeated key, in any case, overwrites the earlier value.
						_values[keyvalue[0]] = keyvalue[1];
					}
				}
			}
		}

		public string[] GetValueNames()
		{
			List<string> keys = new List<string>(_values.Keys);

			keys.Sort();

			return keys.ToArray();
		}

		public string[] GetSwitchNames()
		{
			List<string> keys = new List<string>(_switches.Keys);

			keys.Sort();

			return keys.ToArray();
		}

		public string GetValue(string name)
		{
			// A missing name returns an empty string.
			return GetValue(name, "");
		}

		public string GetValue(string name, string defaultValue)
		{
			if(_values.ContainsKey(name))
			{
				return _values[name];
			}

			return defaultValue;
		}

		public bool GetSwitch(string name)
		{
			return GetSwitch(name, false);
		}

		public bool GetSwitch(string name, bool defaultValue)
		{
			if(_switches.ContainsKey(name))
			{
				return _switches[name];
			}

			return defaultValue;
		}
	}
}

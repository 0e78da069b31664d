// Stand-in for the device a person holds (the launcher's entry point): starts the app on the stand-in Android, then runs one typed command per line from standard input.
using System;

namespace Launcher
{
	static class Program
	{
		static void Main(string[] args)
		{
			var shell = new Shell(args, Console.Out);
			shell.Start();
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
				if (line.Trim().Length > 0)
					shell.Run(line.Trim());
		}
	}
}

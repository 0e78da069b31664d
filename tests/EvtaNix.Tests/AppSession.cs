using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Launcher;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvtaNix.Tests
{
	/// <summary>The contest server stand-in on a loopback port and the app started in the launcher's host, pointed at it.</summary>
	public sealed class AppSession : IDisposable
	{
		readonly WebApplication server;
		readonly Shell shell;
		public readonly string DataDirectory;
		public readonly string Host;

		public AppSession(params string[] serverArgs) : this(null, serverArgs) { }

		public AppSession(string dataDirectory, params string[] serverArgs)
		{
			server = ContestServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", "1" }.Concat(serverArgs).ToArray());
			server.StartAsync().GetAwaiter().GetResult();
			Host = server.Urls.First();
			DataDirectory = dataDirectory ?? Path.Combine(Path.GetTempPath(), "evtanix-test-" + Guid.NewGuid().ToString("N"));
			shell = new Shell(new[] { "--data", DataDirectory, "--pref", "host=" + Host + "/api" }, TextWriter.Null);
			shell.Start();
		}

		/// <summary>Runs one launcher command; fails the test on an error or an exception in the app.</summary>
		public string Run(string command)
		{
			var output = shell.Run(command);
			Assert.False(output.StartsWith("error:") || output.Contains("uncaught:"), command + "\n" + output);
			return output;
		}

		public string Screen() => Run("screen");

		/// <summary>Waits until the screen shows the text and returns the screen.</summary>
		public string Until(string text, int seconds = 10)
		{
			Run("until " + text + " " + seconds);
			return Screen();
		}

		/// <summary>Runs the commands one per line.</summary>
		public string Do(string commands)
		{
			var output = "";
			foreach (var line in commands.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
				output += Run(line);
			return output;
		}

		public void Dispose()
		{
			server.StopAsync().GetAwaiter().GetResult();
		}
	}
}

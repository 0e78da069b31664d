using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using EvtaNix.Libs.Portable;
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
		/// <summary>Everything the launcher printed, from the start on.</summary>
		public readonly StringWriter Log = new StringWriter();

		public AppSession(params string[] serverArgs) : this(serverArgs, null) { }

		/// <summary>Reuses the data folder (a second start of the same install).</summary>
		public AppSession(string[] serverArgs, string dataDirectory)
		{
			server = ContestServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--seed", "1" }.Concat(serverArgs).ToArray());
			server.StartAsync().GetAwaiter().GetResult();
			Host = server.Urls.First();
			DataDirectory = dataDirectory ?? Path.Combine(Path.GetTempPath(), "evtanix-test-" + Guid.NewGuid().ToString("N"));
			shell = new Shell(new[] { "--data", DataDirectory, "--pref", "host=" + Host + "/api" }, Log);
			shell.Start();
		}

		/// <summary>Runs one launcher command; fails the test on an error or an exception in the app.</summary>
		public string Run(string command)
		{
			var output = shell.Run(command);
			if (output.StartsWith("error:") || output.Contains("\nerror:") || output.Contains("uncaught:"))
				Assert.Fail(command + "\n" + output + shell.Run("screen"));
			return output;
		}

		public string Screen() => Run("screen");

		/// <summary>Waits until the screen shows the text and returns the screen.</summary>
		public string Until(string text, int seconds = 10)
		{
			Run("until " + text + " " + seconds);
			return Screen();
		}

		/// <summary>Waits until the screen shows the text and no progress dialog is open, and returns the screen.</summary>
		public string Idle(string text, int seconds = 10, int loadingSeconds = 10)
		{
			Until(text, seconds);
			string s;
			for (var end = DateTime.UtcNow.AddSeconds(loadingSeconds); (s = Screen()).Contains("dialog: ProgressDialog"); Thread.Sleep(50))
				Assert.True(DateTime.UtcNow < end, "still loading");
			return s;
		}

		/// <summary>Runs the commands one per line.</summary>
		public string Do(string commands)
		{
			var output = "";
			foreach (var line in commands.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
				output += Run(line);
			return output;
		}

		/// <summary>Lets the app's request and its retries end first: left running, they would cancel the next session's requests (the app keeps one web client).</summary>
		public void Dispose()
		{
			for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end && (Screen().Contains("dialog: ProgressDialog") || WebServerManager.webClient?.IsBusy == true); Thread.Sleep(50)) { }
			server.StopAsync().GetAwaiter().GetResult();
		}
	}
}

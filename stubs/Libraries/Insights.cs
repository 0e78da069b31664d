// Stand-in for Xamarin.Insights (crash reports): each report becomes one line "crash report: ..." on standard error and in the host log.
using System;
using System.Collections;
using System.Linq;
using Android.Content;
using Android.Runtime;

namespace Xamarin
{
	public static class Insights
	{
		public enum Severity
		{
			Warning
		}

		/// <summary>
		/// Ignores the key and context and starts nothing, unlike Xamarin.Insights, which starts
		/// reporting under that key.
		/// </summary>
		public static void Initialize(string apiKey, Context appContext, bool ensureJavaCrashesReported = false)
		{
		}

		public static void Report(Exception exception) => Write(exception, "");

		public static void Report(Exception exception, Severity warningLevel) => Write(exception, " (" + warningLevel + ")");

		public static void Report(Exception exception, IDictionary extraData) =>
			Write(exception, extraData == null ? "" : " {" + string.Join(", ", extraData.Keys.Cast<object>().Select(k => k + "=" + extraData[k])) + "}");

		static void Write(Exception e, string extra)
		{
			var line = ("crash report: " + (e == null ? "(no exception)" : e.GetType().FullName + ": " + e.Message) + extra).Replace('\r', ' ').Replace('\n', ' ');
			Console.Error.WriteLine(line);
			HostEnvironment.Log?.Invoke(line);
		}
	}
}

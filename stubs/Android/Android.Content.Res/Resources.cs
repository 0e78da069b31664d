// Stand-in for Android.Content.Res (Mono.Android): strings from Resources/values/*.xml, assets from Assets/, the host's display metrics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Instance = new Resources();
		static Dictionary<string, string> strings;

		public class NotFoundException : Java.Lang.Exception
		{
			public NotFoundException(string message) : base(message) { }
		}

		public DisplayMetrics DisplayMetrics => new DisplayMetrics();

		public string GetString(int id)
		{
			var name = HostEnvironment.ResourceName(id);
			if (name == null || name.Value.Kind != "String" || !Strings.TryGetValue(name.Value.Name, out var s))
				throw new NotFoundException("String resource ID #0x" + id.ToString("x"));
			return s;
		}

		/// <summary>
		/// defPackage is ignored in this stub, while Android uses it to find the package when the
		/// name carries none.
		/// </summary>
		public int GetIdentifier(string name, string defType, string defPackage)
		{
			var parts = name.Split(':').Last().Split('/');
			return parts.Length == 2 ? HostEnvironment.ResourceId(parts[0], parts[1]) : HostEnvironment.ResourceId(defType, name);
		}

		/// <summary>"@string/x" becomes the string's text; anything else is returned as is.</summary>
		internal static string Resolve(string value) =>
			value != null && value.StartsWith("@string/") && Strings.TryGetValue(value.Substring(8), out var s) ? s : value;

		static Dictionary<string, string> Strings
		{
			get
			{
				if (strings != null)
					return strings;
				var all = new Dictionary<string, string>();
				var dir = HostEnvironment.AppFile("Resources/values");
				if (Directory.Exists(dir))
					foreach (var file in Directory.GetFiles(dir, "*.xml"))
						foreach (var e in XDocument.Load(file).Root.Elements("string"))
							all[(string)e.Attribute("name")] = Unescape(e.Value);
				return strings = all;
			}
		}

		static string Unescape(string s)
		{
			s = s.Trim();
			if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"')
				s = s.Substring(1, s.Length - 2);
			else
				s = Regex.Replace(s, @"\s+", " ");
			return Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
		}
	}

	public class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager();

		static string PathOf(string fileName) => HostEnvironment.AppFile("Assets/" + fileName);

		public AssetFileDescriptor OpenFd(string fileName) => new AssetFileDescriptor(fileName, new FileInfo(PathOf(fileName)).Length);
	}

	public class AssetFileDescriptor : Java.Lang.Object
	{
		internal static readonly ConditionalWeakTable<Java.IO.FileDescriptor, string> Names = new ConditionalWeakTable<Java.IO.FileDescriptor, string>();

		internal AssetFileDescriptor(string name, long length)
		{
			FileDescriptor = new Java.IO.FileDescriptor();
			Names.AddOrUpdate(FileDescriptor, name);
			Length = length;
		}

		public Java.IO.FileDescriptor FileDescriptor { get; }
		/// <summary>
		/// Always 0 here because each asset is a separate file, while a real descriptor into the
		/// packaged APK has the asset's own offset.
		/// </summary>
		public long StartOffset => 0;
		public long Length { get; }

		/// <summary>
		/// Empty in this stub, while Android closes the underlying file descriptor.
		/// </summary>
		public void Close() { }
	}
}

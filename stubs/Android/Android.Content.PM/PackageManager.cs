// Stand-in for Android.Content.PM (Mono.Android): package info read from the app's Properties/AndroidManifest.xml.
using System;
using System.IO;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Portrait = 1
	}

	[Flags]
	public enum PackageInfoFlags
	{
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public int VersionCode { get; set; }
		public string VersionName { get; set; }
	}

	public class PackageManager : Java.Lang.Object
	{
		static (string Package, int Code, string Name)? manifest;

		internal static (string Package, int Code, string Name) Manifest
		{
			get
			{
				if (manifest == null)
				{
					var path = HostEnvironment.AppFile("Properties/AndroidManifest.xml");
					XNamespace a = "http://schemas.android.com/apk/res/android";
					var root = File.Exists(path) ? XDocument.Load(path).Root : new XElement("manifest");
					manifest = ((string)root.Attribute("package") ?? "com.evtanix.concorso", (int?)root.Attribute(a + "versionCode") ?? 1, (string)root.Attribute(a + "versionName") ?? "1.0.0");
				}
				return manifest.Value;
			}
		}

		/// <summary>
		/// Both arguments are ignored: any package name gives this app's manifest values, where
		/// Android throws NameNotFoundException for a package that is not installed.
		/// </summary>
		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
			new PackageInfo { PackageName = Manifest.Package, VersionCode = Manifest.Code, VersionName = Manifest.Name };
	}
}

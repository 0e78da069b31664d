// Stand-in for the Android host (the device and its runtime): what the host knows about the
// running app. Not part of the Android API; the stand-in platform and the launcher share it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Android.Runtime
{
	public static class HostEnvironment
	{
		static Assembly appAssembly;
		static Type resourceClass;
		static Dictionary<int, (string Kind, string Name)> resourceNames;

		/// <summary>The app's assembly (the one holding the [Application] class).</summary>
		public static Assembly AppAssembly
		{
			get { return appAssembly; }
			set { appAssembly = value; resourceClass = null; resourceNames = null; }
		}

		/// <summary>Folder holding the app's Resources/, Assets/ and Properties/AndroidManifest.xml.</summary>
		public static string AppDirectory =>
			AppAssembly == null ? AppContext.BaseDirectory : Path.GetDirectoryName(AppAssembly.Location);

		/// <summary>The app's private data folder (preferences, files, GetDir).</summary>
		public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "evtanix-data");

		public static int DisplayWidth { get; set; } = 1080;
		public static int DisplayHeight { get; set; } = 1920;
		public static float Density { get; set; } = 3f;

		/// <summary>Whether the device has a network (the launcher's `network on|off`).</summary>
		public static bool NetworkAvailable { get; set; } = true;

		/// <summary>One line for each thing a person would notice: activity started, dialog opened, URL opened, sound played, crash report.</summary>
		public static Action<string> Log { get; set; } = s => Console.WriteLine(s);

		/// <summary>The generated Resource class of the app (namespace EvtaNix.Zensarel.Concorso.Droid).</summary>
		public static Type ResourceClass
		{
			get
			{
				if (resourceClass == null && AppAssembly != null)
					resourceClass = AppAssembly.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Id") != null);
				return resourceClass;
			}
		}

		/// <summary>The value of Resource.{Kind}.{name} (kind: Id, Layout, String, Drawable, Style, ...), 0 when missing.</summary>
		public static int ResourceId(string kind, string name)
		{
			var nested = ResourceClass?.GetNestedTypes().FirstOrDefault(t => string.Equals(t.Name, kind, StringComparison.OrdinalIgnoreCase));
			var field = nested?.GetField(name, BindingFlags.Public | BindingFlags.Static);
			return field == null ? 0 : Convert.ToInt32(field.GetValue(null));
		}

		/// <summary>Kind and name of a resource id, or null.</summary>
		public static (string Kind, string Name)? ResourceName(int id)
		{
			if (ResourceClass == null) return null;
			if (resourceNames == null)
			{
				resourceNames = new Dictionary<int, (string Kind, string Name)>();
				foreach (var nested in ResourceClass.GetNestedTypes())
					foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static))
						if (f.FieldType == typeof(int))
							resourceNames.TryAdd((int)f.GetValue(null), (nested.Name, f.Name));
			}
			return resourceNames.TryGetValue(id, out var n) ? n : (ValueTuple<string, string>?)null;
		}

		/// <summary>Full path of a file of the app (Resources/..., Assets/..., Properties/...).</summary>
		public static string AppFile(string relative) => Path.Combine(AppDirectory, relative.Replace('\\', '/'));
	}
}

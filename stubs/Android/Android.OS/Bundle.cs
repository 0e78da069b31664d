// Stand-in for Android.OS.Bundle, IParcelable, IBinder, Build and Environment (Mono.Android).
using System.Collections.Generic;

namespace Android.OS
{
	public interface IParcelable { }

	public interface IBinder { }

	public sealed class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> map = new Dictionary<string, object>();

		public Bundle() { }

		public Bundle(Bundle b) { if (b != null) PutAll(b); }

		/// <summary>
		/// Nested bundles are deep-copied here, while Android's putAll shares the same objects.
		/// </summary>
		public void PutAll(Bundle b)
		{
			foreach (var kv in b.map)
				map[kv.Key] = kv.Value is Bundle inner ? new Bundle(inner) : kv.Value;
		}

		internal void Put(string key, object value) => map[key] = value;
		internal T Get<T>(string key, T defaultValue) => map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

		public void PutString(string key, string value) => Put(key, value);
		public string GetString(string key) => Get<string>(key, null);
		public void PutBoolean(string key, bool value) => Put(key, value);
		public bool GetBoolean(string key) => Get(key, false);
		public void PutInt(string key, int value) => Put(key, value);
		public int GetInt(string key) => Get(key, 0);
		/// <summary>
		/// Arrays are cloned here, while Android keeps a reference to the caller's array.
		/// </summary>
		public void PutStringArray(string key, string[] value) => Put(key, value?.Clone());
		public string[] GetStringArray(string key) => Get<string[]>(key, null);
		public void PutIntArray(string key, int[] value) => Put(key, value?.Clone());
		public int[] GetIntArray(string key) => Get<int[]>(key, null);
		public void PutParcelable(string key, IParcelable value) => Put(key, value);
		public Java.Lang.Object GetParcelable(string key) => Get<Java.Lang.Object>(key, null);
	}

	public static class Build
	{
		public static class VERSION
		{
			/// <summary>
			/// A fixed value in this stub, while a device reports its own API level.
			/// </summary>
			public static string Sdk => "28";
		}
	}

	public static class Environment
	{
		public static string MediaMounted => "mounted";
		public static string ExternalStorageState => MediaMounted;
	}
}

// Stand-in for Android.Content.ISharedPreferences (Mono.Android): values kept in DataDirectory/shared_prefs/NAME.xml, as on a device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
	public interface ISharedPreferences : IJavaObject, IDisposable
	{
		string GetString(string key, string defValue);
		bool GetBoolean(string key, bool defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor : IJavaObject, IDisposable
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		bool Commit();
	}

	sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		static readonly Dictionary<string, SharedPreferences> all = new Dictionary<string, SharedPreferences>();
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly string file;

		SharedPreferences(string file)
		{
			this.file = file;
			if (File.Exists(file))
				foreach (var e in XDocument.Load(file).Root.Elements())
					values[(string)e.Attribute("name")] = e.Name == "boolean" ? (object)(bool)e.Attribute("value") : e.Value;
		}

		internal static SharedPreferences Get(string name)
		{
			var file = Path.Combine(HostEnvironment.DataDirectory, "shared_prefs", name + ".xml");
			lock (all)
			{
				if (!all.TryGetValue(file, out var p))
					all[file] = p = new SharedPreferences(file);
				return p;
			}
		}

		/// <summary>
		/// A key that holds a value of another type gives defValue here, while Android's getters
		/// throw ClassCastException.
		/// </summary>
		T Value<T>(string key, T defValue)
		{
			lock (values)
				return values.TryGetValue(key, out var v) && v is T t ? t : defValue;
		}

		public string GetString(string key, string defValue) => Value(key, defValue);
		public bool GetBoolean(string key, bool defValue) => Value(key, defValue);
		public ISharedPreferencesEditor Edit() => new Editor(this);

		void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			new XDocument(new XElement("map", values.Select(kv => kv.Value is bool b
				? new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false"))
				: new XElement("string", new XAttribute("name", kv.Key), kv.Value)))).Save(file);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();

			public Editor(SharedPreferences owner) { this.owner = owner; }

			public ISharedPreferencesEditor PutString(string key, string value) { changes[key] = value; return this; }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { changes[key] = value; return this; }

			/// <summary>
			/// Writes the file at once and always returns true, so a failed write throws here,
			/// while Android's Commit returns false.
			/// </summary>
			public bool Commit()
			{
				lock (owner.values)
				{
					foreach (var kv in changes)
						if (kv.Value == null)
							owner.values.Remove(kv.Key);
						else
							owner.values[kv.Key] = kv.Value;
					owner.Save();
				}
				return true;
			}
		}
	}
}

// Stand-in for Android.Content.Context, ContextWrapper and Intent (Mono.Android): services, files and resources come from the host.
using System;
using System.IO;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";

		protected Context() { }
		protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public virtual Resources Resources => Resources.Instance;
		public virtual AssetManager Assets => AssetManager.Instance;
		public virtual string PackageName => PackageManager.Manifest.Package;
		public virtual PackageManager PackageManager => new PackageManager();
		public virtual Context ApplicationContext => AndroidHost.App;

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case ConnectivityService: return new Android.Net.ConnectivityManager();
				case InputMethodService: return new Android.Views.InputMethods.InputMethodManager();
				default: return null;
			}
		}

		public virtual Java.IO.File GetDir(string name, FileCreationMode mode)
		{
			var path = Path.Combine(HostEnvironment.DataDirectory, "app_" + name);
			Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

		public virtual void StartActivity(Intent intent) => AndroidHost.StartActivity(this, intent);
	}

	/// <summary>
	/// Unlike Android's ContextWrapper, this class forwards none of Context's members to
	/// BaseContext, so they answer from the host exactly as Context does.
	/// </summary>
	public class ContextWrapper : Context
	{
		public ContextWrapper(Context @base) { BaseContext = @base; }
		protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

		public Context BaseContext { get; private set; }

		protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }

		internal void Attach(Context @base) => AttachBaseContext(@base);
	}

	public enum FileCreationMode
	{
		Private = 0
	}

	[Flags]
	public enum ActivityFlags
	{
		NewTask = 0x10000000,
		ClearTask = 0x8000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionMain = "android.intent.action.MAIN";
		Bundle extras;

		public Intent() { }
		/// <summary>
		/// packageContext is ignored here, while Android takes the component's package name from
		/// it.
		/// </summary>
		public Intent(Context packageContext, Type type) { Class = type; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		public Intent(Intent o)
		{
			Action = o.Action;
			Data = o.Data;
			Class = o.Class;
			Flags = o.Flags;
			if (o.extras != null)
				extras = new Bundle(o.extras);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public ActivityFlags Flags { get; set; }
		public Bundle Extras => extras;
		internal Type Class { get; set; }

		public Intent SetClass(Context packageContext, Type cls) { Class = cls; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		public Intent PutExtras(Bundle b) { (extras ??= new Bundle()).PutAll(b); return this; }
	}
}

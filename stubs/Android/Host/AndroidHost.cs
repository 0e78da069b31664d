// Stand-in for the Android system side (ActivityManager, WindowManager): starts the app, keeps the activity back stack and the open dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
	/// <summary>
	/// Keeps one task's back stack and the open dialogs in static lists, and drives activity
	/// lifecycles by posting work to the main looper instead of going through a system process.
	/// </summary>
	public static class AndroidHost
	{
		static readonly List<Activity> stack = new List<Activity>();
		static readonly List<Dialog> dialogs = new List<Dialog>();

		public static Application App { get; private set; }

		public static Activity CurrentActivity => stack.LastOrDefault(a => !a.Finishing) ?? stack.LastOrDefault();

		/// <summary>The top open dialog of the current activity, or null.</summary>
		public static Dialog TopDialog => dialogs.LastOrDefault(d => d.OwnerActivity == null || d.OwnerActivity == CurrentActivity);

		internal static IWindowManager WindowManager { get; } = new WindowManagerImpl();

		/// <summary>Creates the [Application] class of HostEnvironment.AppAssembly, puts the preferences, runs OnCreate and starts the launcher activity (a new start forgets the previous app's screens).</summary>
		public static void Start(IDictionary<string, string> preferences)
		{
			Run(() =>
			{
				stack.Clear();
				dialogs.Clear();
				// As on Mono.Android, Environment.SpecialFolder.Personal is the app's files folder.
				var files = System.IO.Path.Combine(HostEnvironment.DataDirectory, "files");
				System.IO.Directory.CreateDirectory(files);
				System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
				using (var editor = SharedPreferences.Get(PackageManager.Manifest.Package + "_preferences").Edit())
				{
					foreach (var kv in preferences ?? new Dictionary<string, string>())
						editor.PutString(kv.Key, kv.Value);
					editor.Commit();
				}
				var types = HostEnvironment.AppAssembly.GetTypes();
				var appType = types.FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute), false)) ?? typeof(Application);
				var ctor = appType.GetConstructor(new[] { typeof(IntPtr), typeof(JniHandleOwnership) });
				App = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(appType));
				App.OnCreate();
				var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
				StartActivity(App, new Intent(App, launcher) { Action = Intent.ActionMain });
			});
		}

		/// <summary>Runs the action on the UI thread and waits for it; exceptions come back to the caller.</summary>
		public static void Run(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
			{
				action();
				return;
			}
			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				Looper.MainLooper.Post(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				}, 0);
				done.Wait();
			}
			if (error != null)
				throw new TargetInvocationException(error.Message, error);
		}

		/// <summary>Waits until the UI thread has no work running or due now.</summary>
		public static void WaitIdle() => Looper.MainLooper.WaitIdle();

		/// <summary>Back key: cancels the top dialog when it is cancelable, else goes to the activity.</summary>
		public static void Back()
		{
			var d = TopDialog;
			if (d != null)
			{
				if (d.Cancelable)
					d.Cancel();
			}
			else
				CurrentActivity?.OnBackPressed();
		}

		/// <summary>The toolbar's back arrow: OnOptionsItemSelected with Android.Resource.Id.Home.</summary>
		public static bool Up() => CurrentActivity?.OnOptionsItemSelected(new HomeItem()) ?? false;

		/// <summary>Presses a button of the top dialog; false when there is none.</summary>
		public static bool PressDialogButton(DialogButtonType which)
		{
			var b = TopDialog?.ButtonOf(which);
			return b != null && b.PerformClick();
		}

		public static string DialogName(Dialog d) => (d.Fragment?.GetType() ?? d.GetType()).Name;
		public static string DialogTitle(Dialog d) => d.Title;
		public static string DialogMessage(Dialog d) => d.Message;
		public static View DialogContent(Dialog d) => d.ContentView;
		public static IEnumerable<(DialogButtonType Which, string Text)> DialogButtons(Dialog d) => d.ButtonTexts;

		public static View ContentView(Activity a) => a.Content;

		public static IEnumerable<FragmentBase> Fragments(Activity a) => a.Managers.SelectMany(m => m.Added);

		internal static void UncaughtException(Exception e)
		{
			HostEnvironment.Log("uncaught: " + e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(e);
		}

		internal static Activity ActivityOf(Context c)
		{
			while (c is ContextWrapper w && !(c is Activity) && w.BaseContext != null)
				c = w.BaseContext;
			return c as Activity;
		}

		internal static void DialogShown(Dialog d)
		{
			dialogs.Remove(d);
			dialogs.Add(d);
			var texts = d.Title == null && d.Message == null ? Texts(d.ContentView) : new[] { d.Title, d.Message };
			var buttons = d.ButtonTexts.Select(b => "[" + b.Text + "]");
			HostEnvironment.Log("dialog: " + string.Join(" ", new[] { DialogName(d) }.Concat(texts.Where(t => !string.IsNullOrEmpty(t)).Select(t => "\"" + t + "\"")).Concat(buttons)));
		}

		internal static void DialogGone(Dialog d) => dialogs.Remove(d);

		static IEnumerable<string> Texts(View v) =>
			v == null || v.Visibility != ViewStates.Visible ? Enumerable.Empty<string>()
			: v is Android.Widget.TextView t ? new[] { t.Text }
			: v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).SelectMany(i => Texts(g.GetChildAt(i))) : Enumerable.Empty<string>();

		internal static void StartActivity(Context from, Intent intent)
		{
			var snapshot = new Intent(intent);
			// A view intent is only logged, unlike Android, which resolves it to an activity such
			// as a browser.
			if (snapshot.Action == Intent.ActionView)
			{
				HostEnvironment.Log("url: " + snapshot.Data);
				return;
			}
			if (snapshot.Class == null)
				throw new InvalidOperationException("No Activity found to handle the intent");
			var root = from;
			while (root is ContextWrapper w && w.BaseContext != null)
				root = w.BaseContext;
			// A context of an app that a new start replaced (its process is gone) starts nothing.
			Looper.MainLooper.Post(() => { if (root == App) Launch(snapshot); }, 0);
		}

		static Activity Create(Type type, Intent intent)
		{
			var a = (Activity)Activator.CreateInstance(type);
			a.Intent = intent;
			a.Attach(App);
			return a;
		}

		static void Launch(Intent intent)
		{
			var prev = stack.LastOrDefault();
			if (prev != null && prev.State == Activity.Resumed)
				prev.PerformPause();
			var act = Create(intent.Class, intent);
			stack.Add(act);
			act.PerformCreate(null);
			HostEnvironment.Log("activity: " + act.GetType().Name + " \"" + act.Title + "\"");
			if (!act.Finishing)
			{
				act.PerformStart(false);
				act.PerformResume();
			}
			// Only the ClearTask and NewTask pair and the NoHistory attribute change the stack
			// here; other launch flags such as ClearTop or SingleTop are ignored, which Android
			// honors.
			bool clear = intent.Flags.HasFlag(ActivityFlags.ClearTask) && intent.Flags.HasFlag(ActivityFlags.NewTask);
			foreach (var a in stack.Where(x => x != act).Reverse().ToList())
				if (clear || (a == prev && a.Attribute?.NoHistory == true))
				{
					a.Finishing = true;
					Remove(a);
				}
				else if (a.State == Activity.Started)
				{
					a.PerformStop();
					a.PerformSave(new Bundle());
				}
		}

		internal static void Finish(Activity a)
		{
			if (a.Finishing)
				return;
			a.Finishing = true;
			Looper.MainLooper.Post(() => Remove(a), 0);
		}

		static void Remove(Activity a)
		{
			if (!stack.Contains(a))
				return;
			if (a.State == Activity.Resumed)
				a.PerformPause();
			stack.Remove(a);
			var next = stack.LastOrDefault(x => !x.Finishing);
			if (next != null && next.State != Activity.Resumed)
			{
				if (next.State == Activity.Created)
					next.PerformStart(true);
				next.PerformResume();
				HostEnvironment.Log("activity: " + next.GetType().Name + " \"" + next.Title + "\"");
			}
			if (a.State == Activity.Started)
				a.PerformStop();
			Destroy(a);
			if (stack.Count == 0)
				HostEnvironment.Log("activity: none");
		}

		static void Destroy(Activity a)
		{
			a.PerformDestroy();
			dialogs.RemoveAll(d => d.OwnerActivity == a);
		}

		internal static bool NavigateUpTo(Activity a, Intent upIntent)
		{
			int i = stack.IndexOf(a);
			if (i < 0)
				return false;
			int target = upIntent?.Class == null || i == 0 ? -1 : stack.FindLastIndex(i - 1, x => x.GetType() == upIntent.Class);
			for (int j = stack.Count - 1; j > Math.Max(target, i - 1); j--)
				stack[j].Finish();
			return target >= 0;
		}

		internal static void Recreate(Activity a)
		{
			Looper.MainLooper.Post(() =>
			{
				int i = stack.IndexOf(a);
				if (i < 0)
					return;
				bool resumed = a.State == Activity.Resumed;
				var saved = new Bundle();
				if (a.State == Activity.Resumed)
					a.PerformPause();
				if (a.State == Activity.Started)
					a.PerformStop();
				a.PerformSave(saved);
				Destroy(a);
				var n = Create(a.GetType(), a.Intent);
				stack[i] = n;
				n.PerformCreate(saved);
				HostEnvironment.Log("activity: " + n.GetType().Name + " \"" + n.Title + "\"");
				if (resumed)
				{
					n.PerformStart(false);
					n.PerformResume();
				}
			}, 0);
		}

		sealed class HomeItem : Java.Lang.Object, IMenuItem
		{
			public int ItemId => Android.Resource.Id.Home;
		}

		sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
		{
			public Display DefaultDisplay => new Display();
		}
	}
}

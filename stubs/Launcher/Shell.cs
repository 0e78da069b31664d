// The launcher's shell: runs the app on the stand-in Android, prints what a person would see and plays typed taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Launcher
{
	public class Shell
	{
		readonly TextWriter output;
		readonly object gate = new object();
		readonly Dictionary<string, string> preferences = new Dictionary<string, string>();
		readonly string dataDirectory;
		StringBuilder capture;

		public Shell(string[] args, TextWriter output)
		{
			this.output = output;
			dataDirectory = Path.Combine(Path.GetTempPath(), "evtanix-data");
			for (int i = 0; i + 1 < args.Length; i += 2)
				switch (args[i])
				{
					case "--data": dataDirectory = Path.GetFullPath(args[i + 1]); break;
					case "--pref":
						var kv = args[i + 1].Split('=', 2);
						preferences[kv[0]] = kv.Length > 1 ? kv[1] : "";
						break;
					case "--size":
						var wh = args[i + 1].Split('x');
						HostEnvironment.DisplayWidth = int.Parse(wh[0]);
						HostEnvironment.DisplayHeight = int.Parse(wh[1]);
						break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
		}

		/// <summary>Starts the app (Application.OnCreate, then the launcher activity) and waits until the UI thread is idle.</summary>
		public void Start()
		{
			HostEnvironment.DataDirectory = dataDirectory;
			Directory.CreateDirectory(dataDirectory);
			HostEnvironment.Log = Print;
			HostEnvironment.AppAssembly = Assembly.Load("EvtaNix");
			AndroidHost.Start(preferences);
			AndroidHost.WaitIdle();
		}

		/// <summary>Runs one command on the UI thread, waits until the UI thread is idle and returns what it printed.</summary>
		public string Run(string command)
		{
			lock (gate)
				capture = new StringBuilder();
			try
			{
				Execute(command.Trim());
			}
			catch (TargetInvocationException e) when (!(e.InnerException is CommandException))
			{
				Print("uncaught: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
				Console.Error.WriteLine(e.InnerException);
			}
			catch (Exception e)
			{
				Print("error: " + (e.InnerException ?? e).Message);
			}
			lock (gate)
			{
				var s = capture.ToString();
				capture = null;
				return s;
			}
		}

		void Print(string line)
		{
			lock (gate)
			{
				output.WriteLine(line);
				output.Flush();
				capture?.AppendLine(line);
			}
		}

		void Ui(Action action)
		{
			AndroidHost.Run(action);
			AndroidHost.WaitIdle();
		}

		void Execute(string command)
		{
			var parts = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string Rest(int from) => string.Join(" ", parts.Skip(from));
			switch (parts[0])
			{
				case "screen": Print(Screen()); break;
				case "tap": Ui(() => Enabled(Find<View>(parts[1])).PerformClick()); break;
				case "type": Ui(() => { var t = (TextView)Enabled(Find<TextView>(parts[1])); t.RequestFocus(); t.Text = Rest(2); }); break;
				case "ime": Ui(() => Find<TextView>(parts[1]).OnEditorAction(ImeAction.Done)); break;
				case "touch": Touch(parts[1], new[] { (MotionEventActions.Down, 1f, 1f), (MotionEventActions.Up, 1f, 1f) }); break;
				case "check": Ui(() => ((CompoundButton)Enabled(Find<CompoundButton>(parts[1]))).Toggle()); break;
				case "select": Ui(() => Find<AdapterView>(parts[1]).SetSelection(int.Parse(parts[2]))); break;
				case "item": Ui(() => Item(Find<AdapterView>(parts[1]), int.Parse(parts[2]))); break;
				case "drag": Drag(parts[1], parts.Skip(2).Select(p => float.Parse(p, CultureInfo.InvariantCulture)).ToArray()); break;
				case "alert": Ui(() => { if (!AndroidHost.PressDialogButton(Enum.Parse<DialogButtonType>(parts[1], true))) throw new CommandException("no " + parts[1] + " button"); }); break;
				case "back": Ui(AndroidHost.Back); break;
				case "up": Ui(() => { if (AndroidHost.TopDialog != null) throw new CommandException("a dialog is open"); AndroidHost.Up(); }); break;
				case "recreate": Ui(() => AndroidHost.CurrentActivity.Recreate()); break;
				case "network": HostEnvironment.NetworkAvailable = parts[1] == "on"; break;
				case "facebook": Xamarin.Facebook.FacebookHost.SetAccount(parts[1], parts[2], parts[3], parts.Length > 4 ? parts[4] : null); break;
				case "gallery": Plugin.Media.CrossMedia.GalleryPath = parts.Length > 1 ? Path.GetFullPath(Rest(1)) : null; break;
				case "camera": Plugin.Media.CrossMedia.CameraPath = parts.Length > 1 ? Path.GetFullPath(Rest(1)) : null; break;
				case "wait": Thread.Sleep(int.Parse(parts[1])); AndroidHost.WaitIdle(); break;
				case "until": Until(parts); break;
				default: throw new CommandException("unknown command " + parts[0]);
			}
		}

		void Until(string[] parts)
		{
			double seconds = 10;
			bool timed = parts.Length > 2 && double.TryParse(parts[parts.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds);
			var text = string.Join(" ", parts.Skip(1).Take(parts.Length - (timed ? 2 : 1)));
			var end = DateTime.UtcNow.AddSeconds(timed ? seconds : 10);
			while (!Screen().Contains(text))
			{
				if (DateTime.UtcNow > end)
					throw new CommandException("\"" + text + "\" not shown");
				Thread.Sleep(50);
				AndroidHost.WaitIdle();
			}
			Print("shown: " + text);
		}

		void Item(AdapterView list, int position)
		{
			long id = list is ListView l && l.Adapter != null ? l.Adapter.GetItemId(position) : position;
			list.PerformItemClick(list.GetChildAt(position), position, id);
		}

		void Touch(string id, (MotionEventActions Action, float X, float Y)[] events)
		{
			View view = null;
			long down = SystemClock.UptimeMillis();
			foreach (var e in events)
				Ui(() =>
				{
					var ev = MotionEvent.Obtain(down, SystemClock.UptimeMillis(), e.Action, e.X, e.Y, 0);
					if (view != null)
					{
						view.DispatchTouchEvent(ev);
						return;
					}
					// As a device's hit test: without #N, the first view with the id that takes the touch (list rows share ids).
					view = Find<View>(id);
					for (int n = 1; !view.DispatchTouchEvent(ev) && !id.Contains('#'); n++)
						try { view = Find<View>(id + "#" + n); } catch (CommandException) { break; }
				});
		}

		void Drag(string id, float[] p)
		{
			const int moves = 10;
			var events = new List<(MotionEventActions, float, float)> { (MotionEventActions.Down, p[0], p[1]) };
			for (int i = 1; i <= moves; i++)
				events.Add((MotionEventActions.Move, p[0] + (p[2] - p[0]) * i / moves, p[1] + (p[3] - p[1]) * i / moves));
			events.Add((MotionEventActions.Up, p[2], p[3]));
			Touch(id, events.ToArray());
		}

		/// <summary>The visible view with the id name (Resource.Id; NAME#N: the N-th such, from 0), in the top dialog first, then in the activity.</summary>
		static T Find<T>(string name) where T : View
		{
			var parts = name.Split('#');
			int id = IdOf(parts[0]), nth = parts.Length > 1 ? int.Parse(parts[1]) : 0;
			if (id == 0)
				throw new CommandException("no id " + parts[0]);
			var roots = new[] { AndroidHost.TopDialog == null ? null : AndroidHost.DialogContent(AndroidHost.TopDialog), AndroidHost.CurrentActivity == null ? null : AndroidHost.ContentView(AndroidHost.CurrentActivity) };
			var found = roots.Where(r => r != null).SelectMany(Visible).Where(v => v.Id == id).Skip(nth).FirstOrDefault();
			if (AndroidHost.TopDialog != null && found != null && !IsIn(found, AndroidHost.DialogContent(AndroidHost.TopDialog)))
				throw new CommandException("a dialog is open");
			return found as T ?? throw new CommandException("no visible " + typeof(T).Name + " " + name);
		}

		/// <summary>A name of Resource.Id, or android:NAME for Android.Resource.Id (android:list).</summary>
		static int IdOf(string name)
		{
			if (!name.StartsWith("android:"))
				return HostEnvironment.ResourceId("Id", name);
			var f = typeof(Android.Resource.Id).GetFields().FirstOrDefault(x => x.Name.Equals(name.Substring(8), StringComparison.OrdinalIgnoreCase));
			return f == null ? 0 : (int)f.GetValue(null);
		}

		static string NameOf(int id) =>
			HostEnvironment.ResourceName(id)?.Name ?? typeof(Android.Resource.Id).GetFields().Where(f => (int)f.GetValue(null) == id).Select(f => "android:" + f.Name.ToLowerInvariant()).FirstOrDefault();

		static View Enabled(View v) => v.Enabled ? v : throw new CommandException(NameOf(v.Id) + " is disabled");

		static bool IsIn(View v, View root)
		{
			for (var p = v; p != null; p = p.Parent as View)
				if (p == root)
					return true;
			return false;
		}

		static IEnumerable<View> Visible(View v)
		{
			if (v.Visibility != ViewStates.Visible)
				yield break;
			yield return v;
			if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
					foreach (var c in Visible(g.GetChildAt(i)))
						yield return c;
		}

		static string Describe(View v)
		{
			var s = new StringBuilder(v.GetType().Name);
			var name = v.Id > 0 ? NameOf(v.Id) : null;
			s.Append(' ').Append(name ?? "-");
			if (v is TextView t && !string.IsNullOrEmpty(t.Text))
				s.Append(" \"").Append(t.Text.Replace("\n", "\\n")).Append('"');
			if (v is Android.Webkit.WebView w && w.LoadedData != null)
				s.Append(" \"").Append(System.Text.RegularExpressions.Regex.Replace(w.LoadedData, "<[^>]*>|\\s+", " ").Trim()).Append('"');
			if (v is CompoundButton c)
				s.Append(c.Checked ? " checked" : " unchecked");
			if (v is ListView l)
				s.Append(" rows=").Append(l.ChildCount);
			if (v is Spinner sp)
				s.Append(" selected=").Append(sp.SelectedItemPosition);
			if (v is ImageView i && i.Drawable != null)
				s.Append(" image");
			if (v.GetX() != 0)
				s.Append(" x=").Append(v.GetX());
			if (!v.Enabled)
				s.Append(" disabled");
			return s.ToString();
		}

		static void Dump(StringBuilder s, View v, string indent)
		{
			if (v.Visibility != ViewStates.Visible)
				return;
			bool shown = v.Id > 0 || (v is TextView t && !string.IsNullOrEmpty(t.Text)) || v is ImageView;
			if (shown)
				s.Append(indent).AppendLine(Describe(v));
			if (v is ViewGroup g)
				for (int i = 0; i < g.ChildCount; i++)
				{
					if (v is AdapterView)
						s.Append(indent).Append(" row ").Append(i).AppendLine();
					Dump(s, g.GetChildAt(i), shown ? indent + "  " : indent);
				}
		}

		/// <summary>The current activity (class, title), its visible views, its fragments and the top dialog.</summary>
		public string Screen()
		{
			var s = new StringBuilder();
			AndroidHost.Run(() =>
			{
				var a = AndroidHost.CurrentActivity;
				if (a == null)
				{
					s.Append("activity: none");
					return;
				}
				s.Append("activity: ").Append(a.GetType().Name).Append(" \"").Append(a.Title).AppendLine("\"");
				Dump(s, AndroidHost.ContentView(a), "  ");
				var fragments = AndroidHost.Fragments(a).Select(f => f.GetType().Name).ToList();
				if (fragments.Count > 0)
					s.Append("fragments: ").AppendLine(string.Join(", ", fragments));
				var d = AndroidHost.TopDialog;
				if (d != null)
				{
					s.Append("dialog: ").Append(AndroidHost.DialogName(d));
					if (AndroidHost.DialogTitle(d) != null)
						s.Append(" \"").Append(AndroidHost.DialogTitle(d)).Append('"');
					if (AndroidHost.DialogMessage(d) != null)
						s.Append(" \"").Append(AndroidHost.DialogMessage(d)).Append('"');
					foreach (var b in AndroidHost.DialogButtons(d))
						s.Append(" [").Append(b.Which.ToString().ToLowerInvariant()).Append(": ").Append(b.Text).Append(']');
					s.AppendLine();
					if (AndroidHost.DialogContent(d) != null)
						Dump(s, AndroidHost.DialogContent(d), "  ");
				}
			});
			return s.ToString().TrimEnd();
		}
	}

	sealed class CommandException : Exception
	{
		public CommandException(string message) : base(message) { }
	}
}

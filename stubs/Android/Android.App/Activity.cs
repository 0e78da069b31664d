// Stand-in for Android.App.Activity, Application and their attributes (Mono.Android): the host (AndroidHost) drives the lifecycle.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool NoHistory { get; set; }
		public Type ParentActivity { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
	}

	public enum Result
	{
	}

	public class Application : ContextWrapper
	{
		internal readonly List<IActivityLifecycleCallbacks> Callbacks = new List<IActivityLifecycleCallbacks>();

		public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public static Context Context => AndroidHost.App;

		public virtual void OnCreate() { }
		public virtual void OnTerminate() { }

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Add(callback);
		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => Callbacks.Remove(callback);

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityStarted(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityStopped(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityDestroyed(Activity activity);
		}
	}

	public class Activity : ContextWrapper
	{
		internal const int Destroyed = 0, Created = 1, Started = 2, Resumed = 3;
		internal int State;
		internal bool Finishing;
		internal readonly List<FragmentManagerBase> Managers = new List<FragmentManagerBase>();
		internal readonly ViewGroup Content;
		readonly FragmentManager fragmentManager;
		Window window;
		string title;

		public Activity() : base(null)
		{
			Content = new Android.Widget.FrameLayout(this);
			fragmentManager = new FragmentManager(this);
		}

		internal ActivityAttribute Attribute => GetType().GetCustomAttributes(typeof(ActivityAttribute), false).FirstOrDefault() as ActivityAttribute;

		public Intent Intent { get; set; }
		public string Title { get => title ??= Android.Content.Res.Resources.Resolve(Attribute?.Label) ?? GetType().Name; set => title = value; }
		public Application Application => AndroidHost.App;
		public bool IsDestroyed { get; private set; }
		public Window Window => window ??= new Window(this);
		public IWindowManager WindowManager => AndroidHost.WindowManager;
		public FragmentManager FragmentManager => fragmentManager;

		public Intent ParentActivityIntent => Attribute?.ParentActivity == null ? null : new Intent(this, Attribute.ParentActivity);

		public void SetContentView(int layoutResID)
		{
			Content.RemoveAllViews();
			LayoutInflater.From(this).Inflate(layoutResID, Content, true);
		}

		public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

		public void RunOnUiThread(Action action)
		{
			if (Looper.MainLooper.IsCurrentThread)
				action();
			else
				Looper.MainLooper.Post(action, 0);
		}

		public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);

		public virtual void Finish() => AndroidHost.Finish(this);

		public bool NavigateUpTo(Intent upIntent) => AndroidHost.NavigateUpTo(this, upIntent);

		/// <summary>
		/// Does nothing in this stub; Android applies the two animations to the transition that
		/// follows.
		/// </summary>
		public void OverridePendingTransition(int enterAnim, int exitAnim) { }

		public void Recreate() => AndroidHost.Recreate(this);

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
			foreach (var m in Managers)
			{
				if (savedInstanceState != null)
					m.Restore(savedInstanceState);
				m.Dispatch(FragmentBase.CreatedState);
			}
			Callbacks(c => c.OnActivityCreated(this, savedInstanceState));
		}

		protected virtual void OnRestart() { }
		protected virtual void OnStart() => Callbacks(c => c.OnActivityStarted(this));
		protected virtual void OnResume() => Callbacks(c => c.OnActivityResumed(this));
		protected virtual void OnPause() => Callbacks(c => c.OnActivityPaused(this));
		protected virtual void OnStop() => Callbacks(c => c.OnActivityStopped(this));
		protected virtual void OnDestroy() => Callbacks(c => c.OnActivityDestroyed(this));

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
			foreach (var m in Managers)
				m.Save(outState);
			Callbacks(c => c.OnActivitySaveInstanceState(this, outState));
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

		public virtual void OnBackPressed() => Finish();

		public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

		void Callbacks(Action<Application.IActivityLifecycleCallbacks> call)
		{
			foreach (var c in Application.Callbacks.ToList())
				call(c);
		}

		internal void PerformCreate(Bundle saved)
		{
			OnCreate(saved);
			State = Created;
			Dispatch(FragmentBase.ActivityCreatedState);
		}

		internal void PerformStart(bool restart)
		{
			if (restart)
				OnRestart();
			OnStart();
			State = Started;
			Dispatch(FragmentBase.StartedState);
		}

		internal void PerformResume()
		{
			OnResume();
			State = Resumed;
			Dispatch(FragmentBase.ResumedState);
		}

		internal void PerformPause()
		{
			Dispatch(FragmentBase.StartedState);
			OnPause();
			State = Started;
		}

		internal void PerformStop()
		{
			Dispatch(FragmentBase.ActivityCreatedState);
			OnStop();
			State = Created;
		}

		internal void PerformSave(Bundle outState) => OnSaveInstanceState(outState);

		internal void PerformDestroy()
		{
			Dispatch(0);
			OnDestroy();
			State = Destroyed;
			IsDestroyed = true;
		}

		void Dispatch(int state)
		{
			foreach (var m in Managers)
				m.Dispatch(state);
		}
	}
}

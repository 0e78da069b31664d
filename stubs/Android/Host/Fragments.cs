// Stand-in host part shared by the framework (Android.App) and support (Android.Support.V4.App) fragments: lifecycle, managers, transactions.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace Android.Runtime
{
	/// <summary>
	/// Fragment states step through one integer from 0 up to ResumedState, and managers queue
	/// committed transactions on the main looper before applying them.
	/// </summary>
	public abstract class FragmentBase : Java.Lang.Object
	{
		internal const int CreatedState = 1, ActivityCreatedState = 2, StartedState = 3, ResumedState = 4;
		internal FragmentManagerBase Manager, Children;
		internal int ContainerId, State;
		internal string FragmentTag;
		internal Bundle Saved;
		internal bool ShowsDialogInternal, CancelableInternal = true;
		internal Dialog DialogInternal;
		ViewGroup container;

		public Bundle Arguments { get; set; }
		public View View { get; private set; }
		/// <summary>
		/// Stored but never read, so a retained fragment is still rebuilt on recreate, unlike
		/// Android, which keeps the same instance.
		/// </summary>
		public bool RetainInstance { get; set; }
		public Context Context => Manager?.Host;
		public Resources Resources => Resources.Instance;

		internal Activity HostActivity => Manager?.Host;

		public string GetString(int resId) => Resources.GetString(resId);

		public virtual void OnCreate(Bundle savedInstanceState) { }
		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
		public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
		public virtual void OnActivityCreated(Bundle savedInstanceState) { }
		public virtual void OnStart() { }
		public virtual void OnResume() { }
		public virtual void OnPause() { }
		public virtual void OnStop() { }
		public virtual void OnDestroyView() { }
		public virtual void OnDestroy() { }
		public virtual void OnSaveInstanceState(Bundle outState) { }

		internal virtual void DialogCancelled() { }

		internal void DismissInternal()
		{
			var d = DialogInternal;
			if (d != null && d.IsShowing)
				d.Dismiss();
			else
				Manager?.Detach(this);
		}

		/// <summary>The child manager, made on first use and then moved with this fragment (its fragments' states are not saved).</summary>
		internal T ChildManager<T>(Func<T> create) where T : FragmentManagerBase
		{
			if (Children == null)
			{
				Children = create();
				Children.Dispatch(State);
			}
			return (T)Children;
		}

		internal void MoveTo(int target)
		{
			Children?.Dispatch(Math.Min(State, target));
			while (State < target)
				switch (++State)
				{
					case CreatedState: OnCreate(Saved); break;
					case ActivityCreatedState: CreateView(); break;
					case StartedState: OnStart(); DialogInternal?.Show(); break;
					case ResumedState: OnResume(); break;
				}
			while (State > target)
				switch (State--)
				{
					case ResumedState: OnPause(); break;
					case StartedState: OnStop(); DialogInternal?.Hide(); break;
					case ActivityCreatedState: DestroyView(); break;
					case CreatedState: OnDestroy(); break;
				}
			Children?.Dispatch(State);
		}

		void CreateView()
		{
			var inflater = LayoutInflater.From(Manager.Host);
			if (ShowsDialogInternal)
			{
				View = OnCreateView(inflater, null, Saved);
				DialogInternal = new Dialog(Manager.Host) { Fragment = this };
				DialogInternal.SetCancelable(CancelableInternal);
				if (View != null)
				{
					DialogInternal.SetContentView(View);
					OnViewCreated(View, Saved);
				}
			}
			else
			{
				container = ContainerId == 0 ? null : Manager.Parent == null ? Manager.Host.FindViewById<ViewGroup>(ContainerId) : Manager.Parent.View?.FindViewById<ViewGroup>(ContainerId);
				if (ContainerId != 0 && container == null)
					throw new InvalidOperationException("No view found for id " + HostEnvironment.ResourceName(ContainerId)?.Name + " for fragment " + GetType().Name);
				View = OnCreateView(inflater, container, Saved);
				if (View != null)
				{
					container?.AddView(View);
					OnViewCreated(View, Saved);
				}
			}
			OnActivityCreated(Saved);
			Saved = null;
		}

		void DestroyView()
		{
			OnDestroyView();
			var d = DialogInternal;
			DialogInternal = null;
			if (d != null)
			{
				d.Fragment = null;
				d.Dismiss();
			}
			if (View != null)
				container?.RemoveView(View);
			View = null;
			container = null;
		}
	}

	public abstract class FragmentManagerBase : Java.Lang.Object
	{
		internal readonly Activity Host;
		internal readonly FragmentBase Parent;
		internal readonly List<FragmentBase> Added = new List<FragmentBase>();
		readonly List<Action> pending = new List<Action>();
		int state;

		sealed class SavedFragment
		{
			public Type Type;
			public int ContainerId;
			public string Tag;
			public Bundle Arguments, State;
			public bool ShowsDialog, Cancelable;
		}

		internal FragmentManagerBase(Activity host)
		{
			Host = host;
			host.Managers.Add(this);
		}

		internal FragmentManagerBase(FragmentBase parent)
		{
			Host = parent.HostActivity;
			Parent = parent;
		}

		string Key => "android:fragments:" + GetType().FullName;

		internal FragmentBase FindById(int id) => Added.LastOrDefault(f => f.ContainerId == id);
		internal FragmentBase FindByTag(string tag) => Added.LastOrDefault(f => f.FragmentTag == tag);

		internal void ExecutePendingTransactions()
		{
			while (pending.Count > 0)
			{
				var op = pending[0];
				pending.RemoveAt(0);
				op();
			}
		}

		internal void Enqueue(Action ops)
		{
			pending.Add(ops);
			Looper.MainLooper.Post(ExecutePendingTransactions, 0);
		}

		internal void Attach(FragmentBase f, int containerId, string tag)
		{
			if (Added.Contains(f))
				return;
			f.Manager = this;
			f.ContainerId = containerId;
			f.FragmentTag = tag ?? f.FragmentTag;
			Added.Add(f);
			f.MoveTo(state);
		}

		internal void Detach(FragmentBase f)
		{
			if (!Added.Remove(f))
				return;
			f.MoveTo(0);
			f.Manager = null;
		}

		internal void Replace(FragmentBase f, int containerId, string tag)
		{
			foreach (var old in Added.Where(x => x.ContainerId == containerId && x != f).ToList())
				Detach(old);
			Attach(f, containerId, tag);
		}

		internal void Dispatch(int newState)
		{
			state = newState;
			if (newState == 0)
				pending.Clear();
			ExecutePendingTransactions();
			foreach (var f in Added.ToList())
				f.MoveTo(newState);
		}

		internal void Save(Bundle outState)
		{
			// Fragments go into the Bundle as live objects and their views' state is not saved,
			// unlike Android, which also saves the view hierarchy.
			outState.Put(Key, Added.Select(f =>
			{
				var b = new Bundle();
				f.OnSaveInstanceState(b);
				return new SavedFragment { Type = f.GetType(), ContainerId = f.ContainerId, Tag = f.FragmentTag, Arguments = f.Arguments, State = b, ShowsDialog = f.ShowsDialogInternal, Cancelable = f.CancelableInternal };
			}).ToList());
		}

		internal void Restore(Bundle saved)
		{
			foreach (var s in saved.Get<List<SavedFragment>>(Key, null) ?? new List<SavedFragment>())
			{
				var f = (FragmentBase)Activator.CreateInstance(s.Type);
				f.Arguments = s.Arguments;
				f.Saved = s.State;
				f.ShowsDialogInternal = s.ShowsDialog;
				f.CancelableInternal = s.Cancelable;
				Attach(f, s.ContainerId, s.Tag);
			}
		}
	}

	public abstract class FragmentTransactionBase : Java.Lang.Object
	{
		readonly FragmentManagerBase manager;
		readonly List<Action> ops = new List<Action>();

		internal FragmentTransactionBase(FragmentManagerBase manager) { this.manager = manager; }

		internal void AddOp(FragmentBase f, int containerId, string tag) => ops.Add(() => manager.Attach(f, containerId, tag));
		internal void ReplaceOp(FragmentBase f, int containerId, string tag) => ops.Add(() => manager.Replace(f, containerId, tag));
		internal void RemoveOp(FragmentBase f) => ops.Add(() => manager.Detach(f));

		/// <summary>
		/// Always returns 0 and never checks whether state was already saved, unlike Android, which
		/// returns a negative number when there is no back stack entry and throws
		/// IllegalStateException after onSaveInstanceState.
		/// </summary>
		public int Commit()
		{
			var list = ops.ToList();
			manager.Enqueue(() => list.ForEach(op => op()));
			return 0;
		}
	}
}

// Stand-in for the support fragments of Android.Support.V4.App: Fragment, ListFragment, DialogFragment, FragmentManager, FragmentTransaction, FragmentActivity.
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
	public class FragmentActivity : Android.App.Activity
	{
		public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }

		public FragmentManager SupportFragmentManager { get; }
	}

	public class Fragment : FragmentBase
	{
		public FragmentActivity Activity => HostActivity as FragmentActivity;
		public FragmentManager FragmentManager => Manager as FragmentManager;
		public FragmentManager ChildFragmentManager => ChildManager(() => new FragmentManager(this));
	}

	public class ListFragment : Fragment
	{
		ListView list;
		IListAdapter adapter;

		public ListView ListView { get { EnsureList(); return list; } }

		public IListAdapter ListAdapter
		{
			get => adapter;
			set
			{
				adapter = value;
				if (ListView != null)
					list.Adapter = value;
			}
		}

		public virtual void OnListItemClick(ListView l, View v, int position, long id) { }

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			EnsureList();
		}

		public override void OnDestroyView()
		{
			list = null;
			base.OnDestroyView();
		}

		void EnsureList()
		{
			if (list != null || View == null)
				return;
			list = View as ListView ?? View.FindViewById<ListView>(Android.Resource.Id.List);
			if (list == null)
				return;
			var l = list;
			l.ItemClick += (s, e) => OnListItemClick(l, e.View, e.Position, e.Id);
			if (adapter != null)
				l.Adapter = adapter;
		}
	}

	public class DialogFragment : Fragment
	{
		public DialogFragment() { ShowsDialogInternal = true; }

		public bool Cancelable
		{
			get => CancelableInternal;
			set { CancelableInternal = value; DialogInternal?.SetCancelable(value); }
		}

		/// <summary>
		/// Empty in this stub, while Android stores the style and theme for the dialog it builds.
		/// </summary>
		public void SetStyle(int style, int theme) { }

		public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

		public void Dismiss() => DismissInternal();

		public virtual void OnCancel(IDialogInterface dialog) { }

		internal override void DialogCancelled() => OnCancel(DialogInternal);
	}

	public class FragmentManager : FragmentManagerBase
	{
		internal FragmentManager(Android.App.Activity host) : base(host) { }
		internal FragmentManager(Fragment parent) : base(parent) { }

		public Fragment FindFragmentById(int id) => FindById(id) as Fragment;
		public Fragment FindFragmentByTag(string tag) => FindByTag(tag) as Fragment;
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
	}

	public class FragmentTransaction : FragmentTransactionBase
	{
		internal FragmentTransaction(FragmentManager manager) : base(manager) { }

		public FragmentTransaction Add(Fragment fragment, string tag) { AddOp(fragment, 0, tag); return this; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ReplaceOp(fragment, containerViewId, null); return this; }
		public FragmentTransaction Remove(Fragment fragment) { RemoveOp(fragment); return this; }
	}
}

// Stand-in for the framework fragments of Android.App (Mono.Android): Fragment, DialogFragment, FragmentManager, FragmentTransaction.
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	public enum DialogFragmentStyle
	{
		Normal = 0,
		NoTitle = 1
	}

	public class Fragment : FragmentBase
	{
		public Activity Activity => HostActivity;
		public FragmentManager FragmentManager => Manager as FragmentManager;
	}

	public class DialogFragment : Fragment
	{
		public DialogFragment() { ShowsDialogInternal = true; }

		public Dialog Dialog => DialogInternal;

		public bool Cancelable
		{
			get => CancelableInternal;
			set { CancelableInternal = value; DialogInternal?.SetCancelable(value); }
		}

		public void SetStyle(DialogFragmentStyle style, int theme) { }

		public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

		public int Show(FragmentTransaction transaction, string tag) => transaction.Add(this, tag).Commit();

		public void Dismiss() => DismissInternal();

		public virtual void OnCancel(IDialogInterface dialog) { }

		internal override void DialogCancelled() => OnCancel(DialogInternal);
	}

	public class FragmentManager : FragmentManagerBase
	{
		internal FragmentManager(Activity host) : base(host) { }

		public Fragment FindFragmentById(int id) => FindById(id) as Fragment;
		public Fragment FindFragmentByTag(string tag) => FindByTag(tag) as Fragment;
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
	}

	public class FragmentTransaction : FragmentTransactionBase
	{
		internal FragmentTransaction(FragmentManager manager) : base(manager) { }

		public FragmentTransaction Add(int containerViewId, Fragment fragment) { AddOp(fragment, containerViewId, null); return this; }
		public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { AddOp(fragment, containerViewId, tag); return this; }
		public FragmentTransaction Add(Fragment fragment, string tag) { AddOp(fragment, 0, tag); return this; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment) { ReplaceOp(fragment, containerViewId, null); return this; }
		public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ReplaceOp(fragment, containerViewId, tag); return this; }
		public FragmentTransaction Remove(Fragment fragment) { RemoveOp(fragment); return this; }
		public FragmentTransaction AddToBackStack(string name) => this;
	}
}

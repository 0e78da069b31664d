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

		/// <summary>
		/// Ignores both arguments in this stub; Android applies the style and theme.
		/// </summary>
		public void SetStyle(DialogFragmentStyle style, int theme) { }

		public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(this, tag).Commit();

		public void Dismiss() => DismissInternal();

		public virtual void OnCancel(IDialogInterface dialog) { }

		internal override void DialogCancelled() => OnCancel(DialogInternal);
	}

	public class FragmentManager : FragmentManagerBase
	{
		internal FragmentManager(Activity host) : base(host) { }

		public Fragment FindFragmentByTag(string tag) => FindByTag(tag) as Fragment;
		public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
	}

	public class FragmentTransaction : FragmentTransactionBase
	{
		internal FragmentTransaction(FragmentManager manager) : base(manager) { }

		public FragmentTransaction Add(Fragment fragment, string tag) { AddOp(fragment, 0, tag); return this; }
	}
}

// Stand-in for the dialog interfaces of Android.Content (Mono.Android).
using System;

namespace Android.Content
{
	/// <summary>
	/// Empty in this stub, while Android's interface declares Cancel and Dismiss.
	/// </summary>
	public interface IDialogInterface
	{
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnCancelListener
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnClickListener
	{
		void OnClick(IDialogInterface dialog, int which);
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }

		public int Which { get; }
	}
}

// Stand-in for Android.App.Dialog, AlertDialog (+ Builder) and DatePickerDialog (Mono.Android): an open dialog is part of the screen the host shows.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum DialogButtonType
	{
		Positive = -1,
		Negative = -2,
		Neutral = -3
	}

	public class Dialog : Java.Lang.Object, IDialogInterface
	{
		internal FragmentBase Fragment;
		IDialogInterfaceOnDismissListener dismissListener;
		IDialogInterfaceOnCancelListener cancelListener;
		Window window;
		bool created;

		public Dialog(Context context) : this(context, 0) { }

		/// <summary>
		/// themeResId is ignored in this stub; Android styles the dialog with that theme.
		/// </summary>
		public Dialog(Context context, int themeResId) { Context = context; }

		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public Window Window => window ??= new Window(Context);
		internal bool Cancelable { get; private set; } = true;
		internal string Title { get; set; }
		internal View ContentView { get; private set; }
		internal Activity OwnerActivity => AndroidHost.ActivityOf(Context);

		protected virtual void OnCreate(Bundle savedInstanceState) { }

		public void SetContentView(int layoutResID) => ContentView = LayoutInflater.From(Context).Inflate(layoutResID, null, false);
		public void SetContentView(View view) => ContentView = view;
		public T FindViewById<T>(int id) where T : View => ContentView?.FindViewById<T>(id);

		public void SetCancelable(bool flag) => Cancelable = flag;
		public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => dismissListener = listener;
		public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => cancelListener = listener;

		public void Show()
		{
			if (IsShowing)
				return;
			if (!created)
			{
				created = true;
				OnCreate(null);
			}
			IsShowing = true;
			AndroidHost.DialogShown(this);
		}

		internal void Hide()
		{
			if (!IsShowing)
				return;
			IsShowing = false;
			AndroidHost.DialogGone(this);
		}

		public void Dismiss()
		{
			if (!IsShowing)
				return;
			Hide();
			dismissListener?.OnDismiss(this);
			Fragment?.DismissInternal();
		}

		public void Cancel()
		{
			if (!IsShowing)
				return;
			cancelListener?.OnCancel(this);
			Fragment?.DialogCancelled();
			Dismiss();
		}

		internal virtual string Message => null;
		internal virtual IEnumerable<(DialogButtonType Which, string Text)> ButtonTexts => Enumerable.Empty<(DialogButtonType, string)>();
		internal virtual Button ButtonOf(DialogButtonType which) => null;
	}

	public class AlertDialog : Dialog
	{
		readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler, IDialogInterfaceOnClickListener Listener)> buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>, IDialogInterfaceOnClickListener)>();
		readonly Dictionary<DialogButtonType, Button> views = new Dictionary<DialogButtonType, Button>();
		string message;

		protected AlertDialog(Context context) : base(context) { }

		internal override string Message => message;
		internal override IEnumerable<(DialogButtonType Which, string Text)> ButtonTexts => buttons.OrderBy(b => -(int)b.Key).Select(b => (b.Key, b.Value.Text));
		internal override Button ButtonOf(DialogButtonType which) => views.TryGetValue(which, out var b) ? b : null;

		public Button GetButton(int whichButton) => ButtonOf((DialogButtonType)whichButton);

		internal void SetButton(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener) =>
			buttons[which] = (text, handler, listener);

		protected override void OnCreate(Bundle savedInstanceState)
		{
			foreach (var kv in buttons)
			{
				var which = kv.Key;
				var b = new Button(Context) { Text = kv.Value.Text };
				b.Click += (s, e) =>
				{
					kv.Value.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
					kv.Value.Listener?.OnClick(this, (int)which);
					Dismiss();
				};
				views[which] = b;
			}
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context) { dialog = new AlertDialog(context); }

			public Context Context => dialog.Context;

			Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener)
			{
				dialog.SetButton(which, text, handler, listener);
				return this;
			}

			public Builder SetTitle(int titleId) { dialog.Title = Context.GetString(titleId); return this; }
			public Builder SetMessage(string message) { dialog.message = message; return this; }
			public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { dialog.SetOnDismissListener(listener); return this; }
			public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { dialog.SetOnCancelListener(listener); return this; }
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, Context.GetString(textId), handler, null);
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler, null);
			public Builder SetPositiveButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Positive, Context.GetString(textId), null, listener);
			public Builder SetNegativeButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Negative, Context.GetString(textId), null, listener);
			public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, Context.GetString(textId), handler, null);
			public Builder SetNeutralButton(int textId, IDialogInterfaceOnClickListener listener) => Button(DialogButtonType.Neutral, Context.GetString(textId), null, listener);

			/// <summary>
			/// Returns the same dialog on every call in this stub; Android builds a new AlertDialog
			/// on each Create.
			/// </summary>
			public AlertDialog Create() => dialog;
		}
	}

	public class DatePickerDialog
	{
		public class DateSetEventArgs : EventArgs
		{
			public DateTime Date { get; }
		}
	}
}

// Stand-in for Android.Widget TextView, EditText, Button, CompoundButton and CheckBox (Mono.Android): hold their text and checked state and raise their events.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	/// <summary>
	/// Keeps text, hint and checked state in plain fields and raises the C# events; nothing is
	/// drawn, and size is estimated from character counts rather than measured from a font.
	/// </summary>
	public class TextView : View
	{
		const float TextSizeSp = 14;
		string text = "";
		int maxLength = int.MaxValue;

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override void Read(XmlAttributeSet a)
		{
			base.Read(a);
			maxLength = a.Int("maxLength", int.MaxValue);
			Hint = a.Text("hint");
			text = a.Text("text") ?? "";
		}

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		/// <summary>Setting the text (as typing does) raises BeforeTextChanged, TextChanged and AfterTextChanged.</summary>
		public string Text
		{
			get => text;
			set
			{
				value ??= "";
				if (value.Length > maxLength)
					value = value.Substring(0, maxLength);
				var old = text;
				BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
				text = value;
				TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs());
			}
		}

		public Java.Lang.ICharSequence TextFormatted
		{
			// Formatting is lost here: get wraps the plain text in a new SpannableString and set
			// keeps only ToString, unlike Android, which keeps the spans.
			get => new SpannableString(text);
			set => Text = value?.ToString();
		}

		public string Hint { get; set; }

		/// <summary>
		/// Ignores the color, unlike Android, which repaints the text in it.
		/// </summary>
		public void SetTextColor(Color color) { }

		public void SetMaxWidth(int maxpixels) => maxWidth = maxpixels;

		public void SetWidth(int pixels) => minWidth = maxWidth = pixels;

		/// <summary>The keyboard's action key (the launcher's `ime`): raises EditorAction.</summary>
		public virtual void OnEditorAction(ImeAction actionCode) => EditorAction?.Invoke(this, new EditorActionEventArgs(false, actionCode));

		internal override int ContentSize(bool width)
		{
			var lines = text.Split('\n');
			float px = TextSizeSp * HostEnvironment.Density;
			return (int)(width ? lines.Max(l => l.Length) * px * 0.55f : lines.Length * px * 1.2f);
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(bool handled, ImeAction actionId)
			{
				Handled = handled;
				ActionId = actionId;
			}

			public bool Handled { get; set; }
			public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override bool Editable => true;
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override bool ClickableByDefault => true;
	}

	public abstract class CompoundButton : Button
	{
		bool isChecked;

		protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		internal override void Read(XmlAttributeSet a)
		{
			base.Read(a);
			isChecked = a.Bool("checked", false);
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked
		{
			get => isChecked;
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public void Toggle() => Checked = !Checked;

		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

			public bool IsChecked { get; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

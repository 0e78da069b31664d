// Stand-in for Android.Text (Mono.Android): text-change event arguments and a SpannableString that keeps its text (spans are not drawn).
using System;
using System.Collections.Generic;

namespace Android.Text
{
	public enum SpanTypes { ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
		{
			Text = text;
			Start = start;
			BeforeCount = before;
			AfterCount = after;
		}

		public IEnumerable<char> Text { get; }
		public int Start { get; }
		public int BeforeCount { get; }
		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
	}

	public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
	{
		readonly string text;

		public SpannableString(string source) { text = source ?? ""; }

		public override string ToString() => text;

		/// <summary>
		/// Spans are discarded here; Android's SpannableString stores them and draws them with the
		/// text.
		/// </summary>
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags) { }
	}
}

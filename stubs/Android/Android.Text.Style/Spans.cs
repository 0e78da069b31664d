// Stand-in for Android.Text.Style (Mono.Android): the spans the app sets; they style nothing here.
using Android.Graphics;

namespace Android.Text.Style
{
	public class StyleSpan : Java.Lang.Object
	{
		public StyleSpan(TypefaceStyle style) { }
	}

	public class ForegroundColorSpan : Java.Lang.Object
	{
		public ForegroundColorSpan(Color color) { }
	}
}

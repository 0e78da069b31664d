// Stand-in for Android.Support.Design.Widget (design library): an EditText.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class TextInputEditText : EditText
	{
		public TextInputEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

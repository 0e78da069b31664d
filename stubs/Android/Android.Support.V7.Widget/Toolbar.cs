// Stand-in for Android.Support.V7.Widget.Toolbar (AppCompat): a plain view group holding the app's title and buttons.
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}

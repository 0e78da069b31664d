// Stand-in for Android.Support.V7.App (support library): AppCompatActivity and an ActionBar whose settings change nothing here (the launcher's `up` plays the arrow).
using Android.Content;
using Android.Support.V4.App;

namespace Android.Support.V7.App
{
	public class AppCompatActivity : FragmentActivity
	{
		public ActionBar SupportActionBar { get; private set; }

		public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar) { SupportActionBar = new ActionBar(); }

		public void SupportNavigateUpTo(Intent upIntent) => NavigateUpTo(upIntent);
	}

	public class ActionBar : Java.Lang.Object
	{
		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
		public void SetDisplayShowTitleEnabled(bool showTitle) { }
		public void SetHomeAsUpIndicator(int resId) { }
	}
}

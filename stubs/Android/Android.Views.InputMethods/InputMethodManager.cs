// Stand-in for Android.Views.InputMethods (Mono.Android): there is no keyboard, so the manager records nothing.
using Android.OS;

namespace Android.Views.InputMethods
{
	public enum ImeAction { Done = 6 }

	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

	public class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager() { }

		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
	}
}

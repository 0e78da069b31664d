// Stand-in for Android.Preferences.PreferenceManager (Mono.Android): the default preferences are PACKAGE_preferences, as on a device.
using Android.Content;

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
			context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
	}
}

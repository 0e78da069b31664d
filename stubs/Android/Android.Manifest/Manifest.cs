// Stand-in for the Android.Manifest class (Mono.Android): only needed as the target of `using static Android.Manifest`.
namespace Android
{
	public static class Manifest
	{
	}
}

// Stand-in for Android.Net (Mono.Android): Uri, and a ConnectivityManager that reports the host's network switch.
using Android.Runtime;

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string value;

		Uri(string value) { this.value = value; }

		public static Uri Parse(string uriString) => new Uri(uriString);

		public override string ToString() => value;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public NetworkInfo ActiveNetworkInfo => HostEnvironment.NetworkAvailable ? new NetworkInfo() : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnectedOrConnecting => true;
	}
}

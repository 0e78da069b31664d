/*
 * Reports whether the device has a network connection by asking Android's ConnectivityManager for
 * the active network. It also answers host checks for the IReachability contract, and an instance
 * is created by the ApplicationManager constructor.
 */
using EvtaNix.Zensarel.Concorso.Droid;
using System.Net.NetworkInformation;

using EvtaNix.bl;
using EvtaNix.bl.contracts;

using Android.Net;

namespace EvtaNix.Droid
{
    public class Reachability : IReachability
    {
        public Reachability()
            : base()
        {
        }

        public NetworkStatus InternetConnectionStatus()
        {
            try
            {
                var connectivityManager = ConcorsoApp.Current.GetSystemService(Android.Content.Context.ConnectivityService) as ConnectivityManager;
                var activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
                // No active network counts as offline. A network that is still connecting already
                // counts as online and is reported as ReachableViaWiFiNetwork, whatever its type.
                bool isOnline = (activeNetworkInfo != null && activeNetworkInfo.IsConnectedOrConnecting);
                if (isOnline)
                    return NetworkStatus.ReachableViaWiFiNetwork;

                return NetworkStatus.NotReachable;
            }
            catch
            {
                // A failed service lookup, such as a null result from the cast, lands here and is
                // treated as offline.
                return NetworkStatus.NotReachable;
            }
            
        }

        public bool IsHostReachable(string host)
        {
            return true;
        }
    }
}

/*
 * Gives the overall network status as a NetworkStatus value and checks whether a named host can be
 * reached.
 */
namespace EvtaNix.bl.contracts
{
	public interface IReachability
	{
		NetworkStatus InternetConnectionStatus ();
		bool IsHostReachable(string host);
	}

	public enum NetworkStatus
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaWiFiNetwork
	}
}

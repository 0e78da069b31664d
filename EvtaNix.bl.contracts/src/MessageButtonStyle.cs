/*
 * Lists the sets of buttons a message dialog can offer.
 */
using System.Security.Cryptography;

namespace EvtaNix.bl.contracts
{
	public enum MessageButtonStyle
	{
		YES_NO,
		YES_NO_CANCEL,
		OK,
		OK_CANCEL
	}
}

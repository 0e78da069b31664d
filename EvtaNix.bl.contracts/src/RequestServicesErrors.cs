namespace EvtaNix.bl.contracts
{
	/// <summary>
	/// Alert tags for request failures that need their own handling when dismissed.
	/// </summary>
	public enum RequestServicesErrors
	{
		ErroreGrattata
	}
}

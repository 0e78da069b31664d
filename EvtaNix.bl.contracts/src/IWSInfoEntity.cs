/*
 * Web-service result entity with a status code, a message and an error flag.
 */
namespace EvtaNix.bl.contracts
{
	public interface IWSInfoEntity
	{
		int status_code { get; set; }
		string message { get; set; }
		bool isInError { get; }

		void SetSuccessState ();
		void SetTokenState ();
	}
}

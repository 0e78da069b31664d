/*
 * Holds the numeric status codes used by web-service responses, and a generic response wrapper
 * that carries a typed data payload with its own status code and message.
 */
namespace EvtaNix.bl.contracts
{
	public static class WSResponse {

		// ws responses values
		public const int WS_OK = 0;
		public const int WS_TOKEN = 10;
		public const int WS_GENERIC_ERROR = 100;
		public const int WS_VALIDATION = 300;
		public const int WS_NOCONCORSO = 301;
		public const int WS_NOPOSTAZIONE = 302;
		public const int WS_CONCORSONONATTIVO = 317;
		public const int WS_UTENTEGIOCATO = 341;
		public const int WS_UTENTEGIOCATOOGGI = 342;
		public const int WS_UTENTENONREG = 403;
	}

	public interface IWSResponseEntity<T>
		where T : IWSInfoEntity
	{
		/// <summary>
		/// The payload is bound to IWSInfoEntity, so it has its own status code and message besides
		/// the wrapper's.
		/// </summary>
		T data { get; set; }

		int status_code { get; set; }
		string message { get; set; }
	}
}

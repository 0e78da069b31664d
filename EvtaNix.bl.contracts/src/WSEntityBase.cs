namespace EvtaNix.bl.contracts
{
	/// <summary>
	/// Base of every reply payload: status_code 0 is success, 10 asks for a new token.
	/// </summary>
	public class WSInfoEntityBase : IWSInfoEntity
	{
		public int status_code { get; set; }

		public string message { get; set; }

		public bool isInError
		{
			get
			{
				return status_code != WSResponse.WS_OK;
			}
		}

		public WSInfoEntityBase()
		{
		}

		public void SetSuccessState()
		{
			status_code = WSResponse.WS_OK;
		}

		public void SetTokenState()
		{
			status_code = WSResponse.WS_TOKEN;
		}
	}

	/// <summary>
	/// Reply envelope: status_code and message beside the typed data.
	/// </summary>
	public abstract class WSResponseEntityBase<T> : IWSResponseEntity<T>
		where T : IWSInfoEntity
	{
		public abstract T data { get; set; }

		public int status_code { get; set; }

		public string message { get; set; }
	}
}

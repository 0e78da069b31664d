/*
 * Runs a login by email and password or by Facebook id, and stands between the web service and the
 * caller's delegate. Each LoginRequest stores the credentials and the owner delegate in shared
 * fields, so only the latest request's values are used when a reply arrives. On success it copies
 * the user's data into ApplicationManagerBase statics. A not-registered reply raises OnNewUser
 * instead of reaching the owner, and every other callback is forwarded to the owner if one is set.
 */
using System;
using System.Collections.Generic;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Utils;

namespace EvtaNix.Libs.Shared
{
	public class TLoginManager : IWSDelegate
	{
		/// <summary>
		/// Chooses, on success, which credentials and auth provider are saved.
		/// </summary>
		private bool fromFacebook;
		private string eMail;
		private string password;
		private string facebookId;

		private IWSDelegate ownerWSDelegate = null;

		//eventi
		public EventHandler<LoginManagerEventArgs> OnLogin { get; set; }

		public EventHandler<LoginManagerEventArgs> OnNewUser { get; set; }

		public TLoginManager()
		{
		}

		/// <summary>
		/// After this call, forwarded callbacks are dropped because the owner is null.
		/// </summary>
		public void DisposeEx()
		{
			ownerWSDelegate = null;
		}

		public void LoginRequest(string eMail, string password, IWSDelegate ownerWSDelegate)
		{
			this.ownerWSDelegate = ownerWSDelegate;
			this.eMail = eMail;
			this.password = password;
			fromFacebook = false;
			// Passes itself as the delegate, so the reply comes back here before the owner sees
			// it.
			ApplicationManagerBase.LoginRequest(eMail, password, "local", null, this);
		}

		public void LoginRequest(string facebookId, IWSDelegate ownerWSDelegate)
		{
			this.ownerWSDelegate = ownerWSDelegate;
			fromFacebook = true;
			this.facebookId = facebookId;
			ApplicationManagerBase.LoginRequest(null, null, "facebook", facebookId, this);
		}

		public void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
			if (response is WSLogin)
			{
				if (!fromFacebook)
				{
					ApplicationManagerBase.EMail = eMail;
					ApplicationManagerBase.Password = password;
					ApplicationManagerBase.AuthProvider = "local";
				}
				else
				{
					ApplicationManagerBase.AuthProvider = "facebook";
					ApplicationManagerBase.FacebookId = facebookId;
				}
				// The birth date is parsed as yyyy-MM-dd; if parsing gives null, the stored
				// Birthday is left unchanged.
				TDateTime tData = ValidateUtils.TDateTimeFromString((response as WSLogin).dataNascita, "yyyy-MM-dd");
				// The email in the response replaces the one saved just above for local logins.
				ApplicationManagerBase.EMail = (response as WSLogin).email;
				ApplicationManagerBase.Nome = (response as WSLogin).nome;
				ApplicationManagerBase.Cognome = (response as WSLogin).cognome;
				if(tData != null)
					ApplicationManagerBase.Birthday = ValidateUtils.DateToString(tData.dateTime);
				ApplicationManagerBase.Token = (response as WSLogin).accessToken;
				ApplicationManagerBase.ImgProfile = (response as WSLogin).img;
				ApplicationManagerBase.UserId = (response as WSLogin).id;
				ApplicationManagerBase.EMailVerified = (response as WSLogin).emailVerificata;
				// OnLogin is raised here only when there is no profile image URL; otherwise the
				// image load is started with this object as delegate and no event is raised in
				// this method.
				if (!string.IsNullOrEmpty(ApplicationManagerBase.ImgProfile))
				{
					ApplicationManagerBase.LoadImageFromUrl(ApplicationManagerBase.ImgProfile, this);
				}
				else
				{
					if (OnLogin != null)
						OnLogin(this, new LoginManagerEventArgs());
				}
			}
		}

		public void StringResponseSuccess<T>(string response) where T : IWSInfoEntity
		{
			if (ownerWSDelegate != null)
                ownerWSDelegate.StringResponseSuccess<T>(response);
        }

		public void ResponseInfoError(IWSInfoEntity response)
		{
			// A not-registered status raises OnNewUser and is not passed on to the owner.
			if (response.status_code == WSResponse.WS_UTENTENONREG)
			{
				if (OnNewUser != null)
					OnNewUser(this, new LoginManagerEventArgs());
				return;
			}
			if (ownerWSDelegate != null)
				ownerWSDelegate.ResponseInfoError(response);
        }

		public virtual void TokenUpdateSuccess<T>() where T : IWSInfoEntity
		{
			if (ownerWSDelegate != null)
                ownerWSDelegate.TokenUpdateSuccess<T>();
        }

		public virtual void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "") where T : IWSInfoEntity
		{
			// The same not-registered rule applies to error replies; a null error is passed on to
			// the owner.
			if (error != null && error.status_code == WSResponse.WS_UTENTENONREG)
			{
				if (OnNewUser != null)
					OnNewUser(this, new LoginManagerEventArgs());
				return;
			}
			if (ownerWSDelegate != null)
                ownerWSDelegate.ResponseError<T>(error, showError, tag);
        }

		public virtual void AuthorizationError()
		{
			if (ownerWSDelegate != null)
                ownerWSDelegate.AuthorizationError();
        }

        public virtual void NoConnection()
		{
			if (ownerWSDelegate != null)
                ownerWSDelegate.NoConnection();
        }

		public virtual void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray)
		{
			if (ownerWSDelegate != null)
				ownerWSDelegate.ByteResponseSuccess(info, byteArray);
		}

		public void ReportError(Exception e, Dictionary<string, string> dictionary = null)
		{
			if (ownerWSDelegate != null)
				ownerWSDelegate.ReportError(e, dictionary);
		}

		/// <summary>
		/// Carries no data; handlers learn the result from ApplicationManagerBase.
		/// </summary>
		public class LoginManagerEventArgs : EventArgs
		{
			public LoginManagerEventArgs()
			{
			}
		}
	}
}

/*
 * Keeps the signed-in user's profile and session token in the app's shared preferences, builds
 * requests for each backend endpoint, and routes the web layer's replies back to whichever caller
 * last started a request. Every request method follows the same path: store the caller in the
 * static WSDelegate slot, build a URL from Host, check reachability, and for authenticated
 * endpoints rebuild tokenHeader from the stored Token; it then hands the request to
 * WebServerManager with Instance as the callback. The WS* callback methods then forward results,
 * errors, missing connectivity or token refreshes to that delegate. Because WSDelegate is one
 * shared slot, a new request replaces the previous caller, and an instance must be constructed
 * before any static request method uses Instance.
 */
using System;
using System.IO;
using System.Net;
using EvtaNix.Libs.Portable;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Utils;
using Android.Content;
using Android.OS;
using Android.Content.PM;
using EvtaNix.Zensarel.Concorso.Droid;
using Xamarin;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvtaNix.Libs.Shared
{
	/// <summary>
	/// Base class whose single live object, published through Instance, receives every web-layer
	/// callback for the static request methods below.
	/// </summary>
	public class ApplicationManagerBase : IWSResponseCallback
	{
		protected const string client_id = "YOUR_CLIENT_ID";
		protected const string client_secret = "YOUR_CLIENT_SECRET";
		protected const string grant_type = "password";
		protected const string token_bearer = "Bearer ";
		protected const string CryptoPassword = "YOUR_CRYPTO_PASSWORD";
		protected const string Auth = "Authorization";

		protected const string DefaultHost = "https://www.contest-host.example/api";//host

		#region private id

		private const string KEY_USERID = "userId";
		private const string KEY_EMAIL = "email";
		private const string KEY_USERNAME = "userName";
		private const string KEY_FACEBOOKID = "facebookId";

		private const string KEY_USERLASTNAME = "userLastName";
		private const string KEY_IMGPROFILE = "imgProfile";
		private const string KEY_IMGPROFILESERVERNAME = "imgProfileServerName";
		private const string KEY_HOST = "host";
		private const string KEY_TOKEN = "token";

		private const string KEY_PSW = "psw";
		private const string KEY_AUTHPROVIDER = "authProvider";
		private const string KEY_EMAILVERIFIED = "emailVerified";
		private const string KEY_BIRTHDAY = "birthday";

		#endregion

		/// <summary>
		/// HTTP status codes kept as strings, for comparison with status values held as text.
		/// </summary>
		public const string WS_ServerError_BadRequest = "400";
		public const string WS_ServerError_Conflict = "409";

		public const int WS_MAXREQUESTTRIES = 3;

		public const string imgProfileName = "imgProfile_default.png";

		public const int IMG_SERVERSIZE = 512;
		public const int IMG_LOCALSIZE = 256;

		/// <summary>
		/// Shared by every request: only the most recent caller is notified, and callbacks that
		/// find it null do nothing.
		/// </summary>
		protected static IWSDelegate WSDelegate;
		/// <summary>
		/// Rebuilt from Token before each authenticated request, so a token refreshed in the
		/// meantime is always sent.
		/// </summary>
		protected static WebHeaderCollection tokenHeader;
		protected static string UniqueIdentifier;
		/// <summary>
		/// Must be non-null before any request method runs, because CheckConnection dereferences
		/// it.
		/// </summary>
		protected static IReachability reachability;

		//----------- AGGIUNTA LIVELLI ---------------

		public static string[] privateKey = new [] {"0000", "0000", "0000", "0000"};
		public static string[] fakePrivateKey = new [] {"0000", "0000", "0000", "0000"};
		public static int[] seqKey = new [] { 1, 2, 3, 4 };

		//----------------------------

		public ApplicationManagerBase ()
		{
			// The last object constructed becomes Instance, and every request routes its replies
			// through it.
			Instance = this;

			tokenHeader = new WebHeaderCollection();
			// Seeds the header from whatever token is already stored, which is empty before the
			// first login.
			tokenHeader.Add(Auth, token_bearer + Token);
		}

		public static ApplicationManagerBase Instance
		{
			get;
			private set;
		}

		public IGamingDefinition gamingDefinition
		{
			get;
			set;
		}

		/// <summary>
		/// Dropping the delegate makes the pending callbacks below silent instead of notifying a
		/// disposed caller.
		/// </summary>
		public virtual void DisposeEx()
		{
			WSDelegate = null;
			tokenHeader = null;
		}

		public static string ImgProfileFB
		{
			get;
			set;
		}


		public static string OS
		{
			get;
			set;
		}

		public static string DownloadUrl
		{
			get;
			set;
		}

		/// <summary>
		/// Each preference-backed property reads or writes shared preferences on every access;
		/// nothing is cached in memory.
		/// </summary>
		public static string Birthday
		{
			get{
				return GetPref(KEY_BIRTHDAY);
			}
			set{
				SetPref(KEY_BIRTHDAY, value);
			}
		}

		public static string Nome{
			get{
				return GetPref(KEY_USERNAME);
			}
			set{
				SetPref(KEY_USERNAME, value);
			}
		}

		public static string Cognome{
			get{
				return GetPref(KEY_USERLASTNAME);
			}
			set{
				SetPref(KEY_USERLASTNAME, value);
			}
		}

		/// <summary>
		/// FacebookId, Token and Password pass true so they are stored encrypted with
		/// CryptoPassword and decrypted on read.
		/// </summary>
		public static string FacebookId{
			get{
				return GetPref(KEY_FACEBOOKID, true);
			}
			set{
				SetPref(KEY_FACEBOOKID, value, true);
			}
		}

		public static string ImgProfile{
			get{
				return GetPref(KEY_IMGPROFILE);
			}
			set{
				SetPref(KEY_IMGPROFILE, value);
			}
		}

		public static string ImgProfileServerName{
			get{
				return GetPref(KEY_IMGPROFILESERVERNAME);
			}
			set{
				SetPref(KEY_IMGPROFILESERVERNAME, value);
			}
		}

		public static string AuthProvider{
			get{
				return GetPref(KEY_AUTHPROVIDER);
			}
			set{
				SetPref(KEY_AUTHPROVIDER, value);
			}
		}

		public static string Host{
			get{
				// An empty or missing stored host falls back to DefaultHost, so every endpoint URL
				// has a base.
				return String.IsNullOrEmpty (GetPref (KEY_HOST)) ? DefaultHost : GetPref (KEY_HOST);
			}
		}

		public static string Token{
			get{
				return GetPref(KEY_TOKEN, true);
			}
			set{
				SetPref(KEY_TOKEN, value, true);
			}
		}

		public static string EMail{
			get{
				return GetPref(KEY_EMAIL);
			}
			set{
				SetPref(KEY_EMAIL, value);
			}
		}

		public static string Password{
			get{
				return GetPref(KEY_PSW, true);
			}
			set{
				SetPref(KEY_PSW, value, true);
			}
		}

		public static string UserId{
			get{
				return GetPref(KEY_USERID);
			}
			set{
				SetPref(KEY_USERID, value);
			}
		}

		/// <summary>
		/// Logged-in state depends only on UserId being non-empty; a stored token without a UserId
		/// still counts as logged out.
		/// </summary>
		public static bool IsLogged{
			get{
				if (String.IsNullOrEmpty (UserId)) {
					return false;
				} else {
					return true;
				}
			}
		}

		/// <summary>
		/// Each version property queries the package manager again on every read, so FullVersion
		/// makes four lookups.
		/// </summary>
		public static int MajorVersion
		{
			get
			{
				return GetMajorVersion();
			}
		}

		public static int MinorVersion
		{
			get
			{
				return GetMinorVersion();
			}
		}

		public static int BuildVersion
		{
			get
			{
				return GetBuildVersion();
			}
		}

		public static int CodeVersion
		{
			get
			{
				return GetCodeVersion();
			}
		}

		public static string FullVersion
		{
			get
			{
				// For a VersionName of 2.1.5 and VersionCode 40 this yields "2.1.5 (40)".
				return MajorVersion + "." + MinorVersion + "." + BuildVersion + " (" + CodeVersion + ")";
			}
		}
		public static bool EMailVerified
		{
			get
			{
				// Stored as a real boolean rather than through SetPref, defaulting to false when
				// absent.
				return ConcorsoApp.preferences.GetBoolean (KEY_EMAILVERIFIED, false);
			}
			set
			{
				using (var editor = ConcorsoApp.preferences.Edit())
				{
					editor.PutBoolean (KEY_EMAILVERIFIED, value);
					editor.Commit ();
				}
			}
		}

		/// <summary>
		/// Null and empty values are both written as an empty string and never encrypted, so
		/// setting an encrypted property to empty clears it.
		/// </summary>
		private static void SetPref(String key, string value, bool crypt = false)
		{
			var sValue = String.Empty;
			if (!String.IsNullOrEmpty (value) && crypt)
				sValue = Crypto.Encrypt (value, CryptoPassword);
			else
				sValue = !String.IsNullOrEmpty (value) ? value : String.Empty;

			// Commit writes synchronously before the editor is disposed, so a read right after a
			// set sees the new value.
			using (var editor = ConcorsoApp.preferences.Edit())
			{
				editor.PutString (key, sValue);
				editor.Commit ();
			}
		}

		/// <summary>
		/// An empty stored value is returned as empty without calling Decrypt, so cleared encrypted
		/// keys read back safely as empty.
		/// </summary>
		private static string GetPref(string key, bool decrypt = false)
		{
			string sValue = String.Empty;
			sValue = ConcorsoApp.preferences.GetString (key, String.Empty);
			if (!String.IsNullOrEmpty (sValue))
			{
				if (decrypt)
					return Crypto.Decrypt (sValue, CryptoPassword);
				else
					return sValue;
			}
			return String.Empty;
		}

		/// <summary>
		/// Requires VersionName to have dot-separated integer parts; a missing part or non-numeric
		/// text throws from the index or int.Parse.
		/// </summary>
		private static int GetMajorVersion()
		{
			using(var info = ConcorsoApp.Current.PackageManager.GetPackageInfo (ConcorsoApp.Current.PackageName, 0))
			{
				// Index 0 of the split is the major part; the minor and build getters take indexes
				// 1 and 2 of the same split.
				string[] values = info.VersionName.Split(new char[] {'.'});
				string s = values [0];
				return int.Parse (s);
			}
		}

		private static int GetMinorVersion()
		{
			using(var info = ConcorsoApp.Current.PackageManager.GetPackageInfo (ConcorsoApp.Current.PackageName, 0))
			{
				string[] values = info.VersionName.Split(new char[] {'.'});
				string s = values [1];
				return int.Parse (s);
			}
		}

		private static int GetBuildVersion()
		{
			using(var info = ConcorsoApp.Current.PackageManager.GetPackageInfo (ConcorsoApp.Current.PackageName, 0))
			{
				string[] values = info.VersionName.Split(new char[] {'.'});
				string s = values [2];
				return int.Parse (s);
			}
		}

		private static int GetCodeVersion()
		{
			using(var info = ConcorsoApp.Current.PackageManager.GetPackageInfo (ConcorsoApp.Current.PackageName, 0))
				return info.VersionCode;
		}

		/// <summary>
		/// Base returns an empty device id; ScontrinoSend and ValidazioneDatiRequest send whatever
		/// an override returns.
		/// </summary>
		public virtual string GetUniqueIdentifier()
		{
			return String.Empty;
		}

		/// <summary>
		/// Clears the token and profile fields, which makes IsLogged false once UserId is emptied,
		/// then deletes the cached profile image file.
		/// </summary>
		public virtual void Logout()
		{
			Token = String.Empty;
			Nome = String.Empty;
			Cognome = String.Empty;
			EMail = String.Empty;
			Birthday = String.Empty;
			ImgProfile = String.Empty;
			FacebookId = String.Empty;
			EMailVerified = false;
			UserId = String.Empty;

			var file = GetImgProfileFullPath ();
			if (File.Exists (file))
				File.Delete (file);
		}

		/// <summary>
		/// Returns false only when srcVersion is newer than the installed version, comparing major,
		/// then minor, then build.
		/// </summary>
		public static bool IsUpToDate(String srcVersion)
		{
			try
			{
				int major = 0;
				int minor = 0;
				int build = 0;
				// Accepts two or three parts; a two-part version leaves build at 0, and any other
				// count is treated as up to date.
				var values = srcVersion.Split (new char[] {'.'});
				if (values.Length == 2) {
					major = int.Parse (values [0]);
					minor = int.Parse (values [1]);
				} else if (values.Length == 3) {
					major = int.Parse (values [0]);
					minor = int.Parse (values [1]);
					build = int.Parse (values [2]);
				} else {
					return true;
				}

				// With installed 1.4.2: "1.5" gives false because minor 5 > 4, "1.4.2" gives true
				// because build 2 is not greater than 2, and "0.9.9" gives true.
				if (major > MajorVersion)
					return false;
				else if (major == MajorVersion) {
					if (minor > MinorVersion)
						return false;
					else if (minor == MinorVersion)
						if (build > BuildVersion)
							return false;
				}

				return true;
			}
			catch (Exception e)
			{
				// Null input or non-numeric parts land here and are reported, but the version is
				// still treated as up to date.
				Insights.Report (e);
				return true;
			}
		}

		/// <summary>
		/// The default image lives in the Personal special folder under a fixed file name, so only
		/// one cached profile image exists.
		/// </summary>
		public static string GetImgProfileFullPath()
		{
			var baseDir = System.Environment.GetFolderPath (System.Environment.SpecialFolder.Personal);
			return Path.Combine (baseDir, imgProfileName);
		}

		public static bool ImgProfileExists()
		{
			var file = GetImgProfileFullPath ();
			return File.Exists (file);
		}

		/// <summary>
		/// Returns an open stream that the caller must dispose, or null when the file is absent.
		/// </summary>
		public static FileStream GetImgProfile()
		{
			if (ImgProfileExists ())
				return File.Open (GetImgProfileFullPath (), FileMode.Open);
			else
				return null;
		}

		/// <summary>
		/// Re-authenticates with the stored EMail, Password, AuthProvider and FacebookId; the
		/// result arrives through WSTokenUpdateCallback or WSTokenErrorCallback.
		/// </summary>
		public static void UpdateToken<T>(IWSDelegate responseCallback) where T : IWSInfoEntity
		{
			WSDelegate = responseCallback;

			//URL = host/auth/token
			var url = Host + "/auth/token";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<T> ();
				return;
			}

			// Defaults an empty provider to "local" and persists that choice.
			if (String.IsNullOrEmpty (AuthProvider))
				AuthProvider = "local";
			
			WSLoginJson json = new WSLoginJson (EMail, Password, AuthProvider, FacebookId);
			// Instance, not the caller, is the callback, so the new token is stored before the
			// caller is told.
			WebServerManager.UpdateToken<T> (url, json.Json, Instance);
		}

		public virtual void WSResponseCallback<T>(T response) where T : IWSInfoEntity
		{
			// A WS_TOKEN status triggers a token refresh for the same caller instead of delivering
			// the response.
			if (response.status_code == WSResponse.WS_TOKEN) {
				//richiesta access_token
				UpdateToken<T> (WSDelegate);
				return;
			}

			if (WSDelegate != null) {
				//in caso di errore executererror invece di succecss
				if (response.isInError)
					WSDelegate.ResponseInfoError (response);
				else
					WSDelegate.ResponseSuccess (response);
			}
		}

		/// <summary>
		/// Like the other callbacks, does nothing once the delegate has been cleared.
		/// </summary>
		public virtual void WSStringResponseCallback<T>(string response) where T : IWSInfoEntity
		{
			if (WSDelegate != null)
				WSDelegate.StringResponseSuccess<T> (response);
		}

		public virtual void WSSimulatedResponse<T>(T response, WSJsonModelBase values)  where T : IWSInfoEntity
		{
			ConcorsoManager.SimulateWebResponse (response, values);
			if (response.status_code == WSResponse.WS_OK)
				WSDelegate.ResponseSuccess (response);
			else
				WSDelegate.ResponseInfoError (response);
		}

		/// <summary>
		/// The server's error body is parsed as WSErrorModel when it can be; the caller is still
		/// notified with null errors if there is no body or it fails to read or deserialize.
		/// </summary>
		public virtual void WSErrorCallback<T>(Exception e) where T : IWSInfoEntity
		{
			string errorBody = string.Empty;
			WSErrorModel errors = null;

			if (WSDelegate != null) {
				// Only a WebException that carries a server response has a body to read; timeouts
				// and other exceptions skip straight to ResponseError.
				if (e is WebException && (e as WebException).Response != null) {
					var responseStream = (e as WebException).Response.GetResponseStream ();
					if (responseStream != null) {
						try	{
							using (var reader = new StreamReader (responseStream)) {
								errorBody = reader.ReadToEnd ();
								errors = JsonConvert.DeserializeObject<WSErrorModel> (errorBody);
							}
						}
						catch {
						}
					}
				}

				WSDelegate.ResponseError<T> (errors, true);
			}
		}

		/// <summary>
		/// Stores the new token first, then rebuilds tokenHeader so that later authenticated
		/// requests carry it.
		/// </summary>
		public virtual void WSTokenUpdateCallback<T>(WSLogin loginInfo)	where T : IWSInfoEntity
		{
			Token = loginInfo.accessToken;
			//Token aggiornato per i metodi protetti!!!
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);

			// The server date arrives as yyyy-MM-dd and is reformatted with '/' separators before
			// being stored in Birthday.
			var birthday = ValidateUtils.TDateTimeFromString (loginInfo.dataNascita, "yyyy-MM-dd");
			Nome = loginInfo.nome;
			Cognome = loginInfo.cognome;
			Birthday = ValidateUtils.DateToString (birthday.dateTime, '/', true, false);
			ImgProfile = loginInfo.img;
			UserId = loginInfo.id;

			if (WSDelegate != null) {
				WSDelegate.TokenUpdateSuccess<T> ();
			}
		}

		/// <summary>
		/// Any failure of the token request reaches the caller only as AuthorizationError; the
		/// exception itself is not passed on.
		/// </summary>
		public virtual void WSTokenErrorCallback<T>(Exception e) where T : IWSInfoEntity
		{
			if (WSDelegate != null) {
				WSDelegate.AuthorizationError();
			}
		}

		public virtual void WSNoConnection<T>() where T : IWSInfoEntity
		{
			if (WSDelegate != null) {
				WSDelegate.NoConnection();
			}
		}

		public virtual void WSBytesCallback<T>(T response, byte[] byteArray) where T : IWSInfoEntity
		{
			if (WSDelegate != null) {
				WSDelegate.ByteResponseSuccess(response, byteArray);
			}
		}

		public virtual void WSReportError(Exception e, Dictionary<string, string> dictionary = null)
		{
			if (WSDelegate != null) {
				WSDelegate.ReportError (e, dictionary);
			}
		}

		/// <summary>
		/// Only the caller that currently owns the delegate slot can cancel, so a stale caller
		/// cannot cancel a newer caller's request.
		/// </summary>
		public static void CancelRequest(IWSDelegate responseCallback)
		{
			if (WSDelegate == responseCallback) {
				WSDelegate = null;
				WebServerManager.CancelAsyncRequest ();
			}
		}

		/// <summary>
		/// Only network reachability is checked; the url argument does not affect the result.
		/// </summary>
		public static bool CheckConnection(string url)
		{
			//verifica connessione dati ////////////
			var network = reachability.InternetConnectionStatus();
			if (network == NetworkStatus.NotReachable) {
				return false;
			}
			///////////////////////////////////////
			return true;
		}

		public static void ServiceRequest(IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/stato?os=
			var url = Host + "/stato?os=" + ApplicationManagerBase.OS;
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSService> ();
				return;
			}
			// Unauthenticated GET with a 30-second timeout; replies arrive at Instance and are
			// forwarded to the stored delegate.
			WebServerManager.RequestAsync<WSService>(
					url: url,
					responseCallback: Instance,
					saveRequest: false,
					timeout: 30000);
		}

		public static void PrimaRegistrazioneRequest(string email, string password, string nome, string cognome, string datanascita, string imgPath, string facebookId, string authProvider, bool emailVerified, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/utenti
			var url = Host + "/utenti";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSRegistrazione> ();
				return;
			}

			WSRegistrazioneJson json = new WSRegistrazioneJson (email, password, nome, cognome, datanascita, imgPath, facebookId, authProvider, emailVerified);
			// Registration posts without tokenHeader, since the user has no token yet.
			WebServerManager.RequestPostAsync<WSRegistrazione>(
					url: url, 
					json: json.Json,
					responseCallback: Instance,
					timeout: 30000);
		}

		/// <summary>
		/// The password is posted as given, so the caller must supply it already in the form the
		/// server expects.
		/// </summary>
		public static void LoginRequest(string email, string md5password, string authProvider, string facebookId, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/auth/token
			var url = Host + "/auth/token";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSLogin> ();
				return;
			}

			WSLoginJson json = new WSLoginJson (email, md5password, authProvider, facebookId);
			WebServerManager.RequestPostAsync<WSLogin>(
					url: url,
					json: json.Json,
					responseCallback: Instance,
					timeout: 30000);
		}

		public static void ScontrinoSend(WSDatiScontrinoJson datiScontrino, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/scontrini
			var url = Host + "/scontrini";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSScontrino> ();
				return;
			}

			// The device id is written into the caller's object, so the passed datiScontrino is
			// modified.
			datiScontrino.codDispositivo = Instance.GetUniqueIdentifier();
			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);

			WebServerManager.RequestPostAsync<WSScontrino>(
					url: url,
					json: datiScontrino.Json,
					header: tokenHeader,
					responseCallback: Instance,
					timeout: 30000);
		}

		/// <summary>
		/// Builds the receipt payload from the separate arguments and adds the device id, then
		/// posts it with the token.
		/// </summary>
		public static void ValidazioneDatiRequest(string codiceScontrino,  string dataScontrino, int giocate, string codicePremio, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/scontrini/valida
			var url = Host + "/scontrini/valida";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSValidazioneDati> ();
				return;
			}

			WSDatiScontrinoJson datiScontrino = new WSDatiScontrinoJson ();
			datiScontrino.codControllo = codiceScontrino;
			datiScontrino.data = dataScontrino;
			datiScontrino.codDispositivo = Instance.GetUniqueIdentifier ();
			datiScontrino.giocate = giocate;
			datiScontrino.codPremio = codicePremio;
			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);

			WebServerManager.RequestPostAsync<WSValidazioneDati>(
					url: url,
					json: datiScontrino.Json,
					header: tokenHeader,
					requestMethod: "POST",
					responseCallback: Instance,
					timeout: 30000);
		}

		/// <summary>
		/// Uses the same /utenti URL as registration but with PUT and the token header, so the
		/// server updates the current user.
		/// </summary>
		public static void EditProfileRequest(string nome, string cognome, string datanascita, string email, string password, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/utenti
			var url = Host + "/utenti";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSEditProfile> ();
				return;
			}

			WSEditProfileJson json = new WSEditProfileJson (nome, cognome, datanascita, email, password);
			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);
			WebServerManager.RequestPostAsync<WSEditProfile>(
					url: url,
					json: json.Json,
					header: tokenHeader,
					requestMethod: "PUT",
					responseCallback: Instance,
					timeout: 30000);
		}
			
		public static void ChangeImageRequest(byte[] imgBytes, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/utenti/avatar
			var url = Host + "/utenti/avatar";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSEditImage> ();
				return;
			}

			// Image uploads get a 60-second timeout instead of the 30 seconds used elsewhere.
			WSEditImageJson json = new WSEditImageJson (imgBytes);
			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection ();
			tokenHeader.Add (Auth, token_bearer + Token);
			WebServerManager.RequestPostAsync<WSEditImage> (
				url: url,
				json: json.Json,
				header: tokenHeader,
				responseCallback: Instance,		
				timeout: 60000);
		}

		/// <summary>
		/// Takes an absolute URL rather than a Host path and sends no headers; the bytes come back
		/// through WSBytesCallback.
		/// </summary>
		public static void LoadImageFromUrl(string url, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSDownloadImage> ();
				return;
			}
			WebServerManager.LoadBytesFromUrl<WSDownloadImage> (
				url: url,
				headers: null,
				responseCallback: Instance,
				timeout: 60000 
			);
		}

		public static void RecuperaPasswordRequest(string email, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/utenti/nuova_password
			var url = Host + "/utenti/nuova_password";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSRecuperaPassword> ();
				return;
			}

			WSRecuperaPasswordJson json = new WSRecuperaPasswordJson (email);
			WebServerManager.RequestPostAsync<WSRecuperaPassword>(
					url: url,
					json: json.Json,
					responseCallback: Instance,
					timeout: 30000);
		}

		public static void RecuperaDatiUtenteRequest(IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/utenti
			var url = Host + "/utenti";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSRecuperaDati> ();
				return;
			}

			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);
			WebServerManager.RequestAsync<WSRecuperaDati>(
					url: url,
					header: tokenHeader,
					responseCallback: Instance,
					saveRequest: false,
					timeout: 30000);
		}

		/// <summary>
		/// For idScontrino 12 and idGiocata 3 the URL is Host + "/scontrini/12/giocate/3", sent as
		/// PUT with an empty body.
		/// </summary>
		public static void ConfermaGrattataRequest(int idScontrino, int idGiocata, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/scontrini/{id}/giocate/{id}
			var url = Host + "/scontrini/" + idScontrino + "/giocate/" + idGiocata;
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSConfermaGrattata> ();
				return;
			}

			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);
			WebServerManager.RequestPostAsync<WSConfermaGrattata>(
				url: url,
				json: String.Empty,
				header: tokenHeader,
				requestMethod: "PUT",
				responseCallback: Instance,
				timeout: 30000);
		}

		public static void ListaScontriniRequest(IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/scontrini
			var url = Host + "/scontrini";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSListaScontrini> ();
				return;
			}

			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);
			// Unlike the other GET requests here, saveRequest is true for the receipt list.
			WebServerManager.RequestAsync<WSListaScontrini>(
				url: url,
				header: tokenHeader,
				responseCallback: Instance,
				saveRequest: true,
				timeout: 30000);
		}

		/// <summary>
		/// Fetches one receipt by id; the reply type is WSScontrino, the same type used by
		/// ScontrinoSend.
		/// </summary>
		public static void ListaGiocateRequest(int idScontrino, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/scontrini/{id}
			var url = Host + "/scontrini/" + idScontrino;
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSScontrino> ();
				return;
			}

			//inserisco il token nell'header
			tokenHeader = new WebHeaderCollection();
			tokenHeader.Add(Auth, token_bearer + Token);
			WebServerManager.RequestAsync<WSScontrino>(
				url: url,
				header: tokenHeader,
				responseCallback: Instance, 
				saveRequest: false,
				timeout: 30000);
		}

		public static void ContattiRequest(string nome, string cognome, string telefono, string email, string messaggio, IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			//URL = host/api/assistenza
			var url = Host + "/assistenza";
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSContatti> ();
				return;
			}

			//ottengo la versione Android dalla classe Build
			var androidVersion = String.Empty;
			// Sends the SDK string from Build.VERSION together with FullVersion and OS so the
			// message carries the device and app version.
			androidVersion = global::Android.OS.Build.VERSION.Sdk;
			//fine

			WSContattiJson json = new WSContattiJson (nome, cognome, telefono, email, messaggio, OS, androidVersion, FullVersion);
			WebServerManager.RequestPostAsync<WSContatti>(
					url: url,
					json: json.Json,
					responseCallback: Instance,
					timeout: 30000);
		}

		public static void TestoPrivacyRequest(IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			// The URL comes from ConcorsoManager rather than Host, and the request is sent with
			// stringResponse set.
			var url = ConcorsoManager.linkPrivacy;
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSPrivacyLink> ();
				return;
			}

			WebServerManager.RequestAsync<WSPrivacyLink>(
				url: url,
				responseCallback: Instance,
				saveRequest: false,
				timeout: 30000,
				stringResponse: true);
		}

		public static void TestoRegolamentoRequest(IWSDelegate responseCallback)
		{
			WSDelegate = responseCallback;

			// Same pattern as TestoPrivacyRequest, using the ConcorsoManager link for the rules
			// text.
			var url = ConcorsoManager.linkRegolamento;
			//verifica connessione dati!!
			if (!CheckConnection (url)) {
				Instance.WSNoConnection<WSRegolamentoLink> ();
				return;
			}

			WebServerManager.RequestAsync<WSRegolamentoLink>(
				url: url,
				responseCallback: Instance,
				saveRequest: false,
				timeout: 30000,
				stringResponse: true);
		}
	}
}

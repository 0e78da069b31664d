/*
 * Shows the privacy text and, when EnableCheck is set, finishes a pending registration once the
 * user ticks the checkbox. The text is fetched once with TestoPrivacyRequest, cached in
 * ConcorsoManager.TestoPrivacy and wrapped in HTML by ShowPrivacy for the TPrivacyView fragment.
 * Continuing sends WSRegistrazione with the user data held in the fields, for either Facebook or
 * local sign-up. For Facebook sign-up with a profile image URL, it then loads that image through
 * editImageManager. Continue routes to the next application state. Each error branch sets an alert
 * tag that OnAlertDismiss turns into navigation, so failures still lead somewhere.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using Android.Text.Method;
using TImage = Android.Graphics.Bitmap;
using Android.Text;
using Android.Util;
using Android.Text.Style;
using Plugin.Media;
using Lyft.Scissors;
using static Android.Widget.CheckBox;
using Android.Net;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity (Label = "@string/lblPrivacy", ScreenOrientation = ScreenOrientation.Portrait, ParentActivity = typeof(MainActivity))]			
	public class PrivacyActivity : PageControllerBase
	{
		/// <summary>
		/// Keys for the registration data. SetVars and SaveInstanceState read and write the same
		/// keys.
		/// </summary>
		public const string S_FROMFACEBOOK = "fromFacebook";
		public const string S_GAMING = "gaming";
		public const string S_NOME = "nome";
		public const string S_COGNOME = "cognome";
		public const string S_EMAIL = "email";
		public const string S_PASSWORD = "password";
		public const string S_DATANASCITA = "dataNascita";
		public const string S_ENABLECHECK = "enableCheck";
		public const string S_EMAILVERIFIED = "emailVerified";
		TPrivacyView privacyViewFragment;
		Button btnContinue;
		bool Gaming;
		bool EnableCheck;
		bool fromFacebook;
		bool emailVerified;
		string nome;
		string cognome;
		string email;
		string password;
		string dataNascita;
		EditImageManager editImageManager;
		TEditImage editImage;

		public PrivacyActivity ()
		{
		}

		public override void Initialize ()
		{
			base.Initialize ();
			SetContentView (Resource.Layout.Privacy);
			SetToolBar (false, string.Empty);
			btnContinue = FindViewById<Button> (Resource.Id.btnPrivacy);
			// No ImageView is passed because this screen shows no picture. The helpers are only
			// used to fetch and upload the Facebook profile image.
			editImage = new TEditImage (null, this);
			editImageManager = new EditImageManager (this, editImage, this);
			// The privacy text is only requested when it has not been cached yet. Otherwise it is
			// shown at once.
			if (string.IsNullOrEmpty (ConcorsoManager.TestoPrivacy))
				SendData<WSPrivacyLink> ();
			else
				ShowPrivacy ();
			
			
		}


		public override void DisposeEx (bool dismissController)
		{
			privacyViewFragment = null;
			btnContinue = null;
			if (editImage != null)
			{
				editImage.DisposeEx();
				editImage = null;
			}

			if (editImageManager != null)
			{
				editImageManager.DisposeEx ();
				editImageManager = null;
			}
			base.DisposeEx (dismissController);
		}

		public override void SetEvents ()
		{
			base.SetEvents ();
			if (btnContinue != null)
				btnContinue.Click += BtnContinue_Click;
		}

		public override void UnsetEvents ()
		{
			base.UnsetEvents ();
			if (btnContinue != null)
				btnContinue.Click -= BtnContinue_Click;
		}

		protected override void SetVars (Bundle savedInstanceState)
		{
			base.SetVars (savedInstanceState);
			Gaming = savedInstanceState.GetBoolean (S_GAMING);
			EnableCheck = savedInstanceState.GetBoolean (S_ENABLECHECK);
			fromFacebook = savedInstanceState.GetBoolean (S_FROMFACEBOOK);
			emailVerified = savedInstanceState.GetBoolean (S_EMAILVERIFIED);
			nome = savedInstanceState.GetString (S_NOME);
			cognome = savedInstanceState.GetString (S_COGNOME);
			dataNascita = savedInstanceState.GetString (S_DATANASCITA);
			email = savedInstanceState.GetString (S_EMAIL);
			password = savedInstanceState.GetString (S_PASSWORD);
		}

		protected override void SaveInstanceState (Bundle outState)
		{
			outState.PutBoolean (S_GAMING, Gaming);
			outState.PutBoolean (S_ENABLECHECK, EnableCheck);
			outState.PutBoolean (S_FROMFACEBOOK, fromFacebook);
			outState.PutBoolean (S_EMAILVERIFIED, emailVerified);
			outState.PutString (S_NOME, nome);
			outState.PutString (S_COGNOME, cognome);
			outState.PutString (S_DATANASCITA, dataNascita);
			outState.PutString (S_EMAIL, email);
			outState.PutString (S_PASSWORD, password);
			base.SaveInstanceState (outState);
		}

		void BtnContinue_Click (object sender, EventArgs e)
		{
			if (privacyViewFragment == null)
			{
				// The "privacyViewFragment" tag makes OnAlertDismiss send the user Home.
				ShowAlert (GetString (Resource.String.msgGenericErr), "privacyViewFragment");
				Xamarin.Insights.Report (new SystemException ("privacyViewFragment == null"));
				return;
			}
			// With the checkbox enabled but unticked, the fragment is scrolled to its bottom and
			// nothing is sent.
			if (EnableCheck && !privacyViewFragment.Checked)
			{
				privacyViewFragment.ScrollToBottom ();
				return;
			}
			if (EnableCheck) {
				SendData<WSRegistrazione> ();
			} else {
				ApplicationManager.SetState (ApplicationStates.Home, this, null);
			}
		}

		public override void SendData<T> ()
		{
			base.SendData<T> ();
			if (typeof(T) == typeof(WSRegistrazione)) {
				if (this.fromFacebook)
				{
					// Facebook sign-up sends a null password, the Facebook image URL and the
					// Facebook id. Local sign-up sends the password, an empty image and a null id.
					ApplicationManagerBase.PrimaRegistrazioneRequest (email, null,
					nome, cognome, ValidateUtils.CreateDateStringForServer (dataNascita),
					ApplicationManagerBase.ImgProfileFB, ApplicationManagerBase.FacebookId, "facebook", emailVerified, this);
				}
				else
				{
					ApplicationManagerBase.PrimaRegistrazioneRequest (email, password,
						nome, cognome, ValidateUtils.CreateDateStringForServer (dataNascita),
						string.Empty, null,"local", emailVerified, this);
				}
			}
			else if (typeof(T) == typeof(WSDownloadImage))
			{
				editImageManager.LoadImageFromUrl (ApplicationManagerBase.ImgProfileFB);
			}

			else if (typeof(T) == typeof(WSEditImage))
			{
				editImageManager.ChangeImageRequest ();
			}
			else if (typeof (T) == typeof(WSPrivacyLink))
			{
				// Without a privacy link there is nothing to fetch. The loader shown by the base
				// SendData is hidden, and the "link" alert sends the user Home when dismissed.
				if(!string.IsNullOrEmpty(ConcorsoManager.linkPrivacy))
					ApplicationManagerBase.TestoPrivacyRequest (this);
				else
				{
					HideLoader ();
					ShowAlert(GetString (Resource.String.msgGenericErr), "link");
					return;
				}
			}
		}

		public override void ResponseSuccess (IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess (response, hideLoader);
			if (response is WSRegistrazione)
			{
				// Copies the registration data into ApplicationManagerBase only once the server
				// has answered with the new id.
				ApplicationManagerBase.UserId = (response as WSRegistrazione).id.ToString();
				ApplicationManagerBase.Nome = this.nome;
				ApplicationManagerBase.Cognome = this.cognome;
				ApplicationManagerBase.EMail = this.email;
				ApplicationManagerBase.Password = this.password;
				ApplicationManagerBase.EMailVerified = this.emailVerified;
				ApplicationManagerBase.Birthday = this.dataNascita;
				if (this.fromFacebook)
					ApplicationManagerBase.AuthProvider = "facebook";
				else
					ApplicationManagerBase.AuthProvider = "local";
				
				// For Facebook users with an image URL, the image is loaded before moving on.
				// Otherwise Continue runs at once.
				if (this.fromFacebook && !string.IsNullOrEmpty(ApplicationManagerBase.ImgProfileFB))
					SendData<WSDownloadImage> ();
				else 
					Continue ();
			}
			else if (response is WSEditImage)
			{
				Continue ();
			}
		}

		public override void StringResponseSuccess<T>(string response)
		{
			base.StringResponseSuccess<T>(response);
			// Every string response is treated as the privacy text and cached for later visits.
			ConcorsoManager.TestoPrivacy = response;
			ShowPrivacy ();
		}

		public override void ByteResponseSuccess (IWSInfoEntity info, byte[] byteArray)
		{
			base.ByteResponseSuccess (info, byteArray);
		}

		public override void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "")
		{
			// A null error is replaced with an empty model so a message can still be assigned.
			if (error == null)
				error = new WSErrorModel ();
			
			if (typeof(T) == typeof(WSRegistrazione))
			{
				// Registration keeps the server's message and only fills in a default when it is
				// empty. The other types always overwrite the message.
				if (string.IsNullOrEmpty (error.message))
					error.message = GetString (Resource.String.msgRegError);
			}
			else if (typeof(T) == typeof(WSDownloadImage))
			{
				error.message = GetString (Resource.String.msgEditImgError);
				// Image failures use the "Image" tag, whose dismissal calls Continue. A failed
				// picture does not block the registration flow.
				tag = "Image";
			}
			else if (typeof(T) == typeof(WSEditImage))
			{
				error.message = GetString (Resource.String.msgEditImgError);
				tag = "Image";
			}
			else if (typeof(T) == typeof(WSPrivacyLink))
			{
				error.message = GetString (Resource.String.msgGenericErr);
				tag = "Privacy";
			}
			base.ResponseError<T>(error, showError, tag);
		}

		public override void OnAlertDismiss (string tag)
		{
			base.OnAlertDismiss (tag);
			switch (tag)
			{
			case "Image":
				Continue ();
				break;
			case "Privacy":
				// When the privacy text could not be loaded, the user is sent back to the parent
				// activity.
				NavigateUpTo (Intent);
				break;
			case "link":
				ApplicationManager.SetState (ApplicationStates.Home, this, null);
				break;
			case "privacyViewFragment":
				ApplicationManager.SetState (ApplicationStates.Home, this, null);
				break;
			}
		}

		private void Continue ()
		{
			// A gaming flow goes to ConfermaPunti if the email is verified and to ConfermaEmail if
			// not. Otherwise it goes Home, and after a registration the menu opens on arrival.
			if (Gaming)
			{
				if (emailVerified)
					ApplicationManager.SetState (ApplicationStates.ConfermaPunti, this, null);
				else
					ApplicationManager.SetState (ApplicationStates.ConfermaEmail, this, null);
			}
			else
			{
				OverridePendingTransition (Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
				if (EnableCheck)
				{
					using (Bundle parameters = new Bundle())
					{
						parameters.PutBoolean("openMenuOnStartUp", true);
						ApplicationManager.SetState (ApplicationStates.Home, this, parameters);
					}
				}
				else
					ApplicationManager.SetState (ApplicationStates.Home, this, null);
			}
		}

		private void ShowPrivacy ()
		{
			// ShowPrivacy can run from an asynchronous string response, so it returns if the
			// activity has already been disposed.
			if (Disposed == true)
				return;
			try
			{
				var style = "font-size:16.0px;";
				var head = "<?xml version=\"1.0\" encoding=\"UTF-8\" ?>" +
					"<html>" +
					"<head><meta http-equiv=\"content-type\" content=\"text/html; charset=utf-8\" /></head>" +
					"<body>" +
					"<div><p style=\"padding:20px 20px 20px 20px; background-color:#EFEFEF; color:#004d97; text-align:justify; " + style + " font-family:Arial\">";
				var foot = "</body></html>";
				var html = head + ConcorsoManager.TestoPrivacy + foot;

				// Reuses a fragment already in the container, otherwise creates one and commits it
				// there. The HTML and the checkbox setting are assigned to the fragment object in
				// both cases.
				privacyViewFragment = SupportFragmentManager.FindFragmentById (Resource.Id.PrivacyView) as TPrivacyView;
				if (privacyViewFragment == null)
				{
					privacyViewFragment = new TPrivacyView ();
					var transaction = SupportFragmentManager.BeginTransaction ();
					transaction.Replace (Resource.Id.PrivacyView, privacyViewFragment);
					transaction.Commit ();
				}
				privacyViewFragment.HtmlText = html;
				privacyViewFragment.EnableCheckBox = this.EnableCheck;
			}
			catch (Exception ex)
			{
				Xamarin.Insights.Report (ex);
			}
		}
	}
}

/*
 * Runs the login screen for two routes, e-mail and password or a Facebook account, and both end in
 * a request on one TLoginManager. That manager's OnLogin and OnNewUser events decide the next
 * screen. The fromFacebook flag is set by whichever route started the request, and it lets
 * OnNewUser choose between Facebook registration and a not-found message. Facebook registration
 * gets the profile either at once or through a MyProfileTracker. SetProfile then stores name and
 * provider and sends the user on to extra registration data or to privacy, with the collected data
 * in a bundle. The Gaming flag survives recreation through the saved state and steers both the
 * post-login screen and the registration extras.
 */
using System;
using Android.Accounts;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using EvtaNix.Libs.Shared;
using Java.Lang;
using EvtaNix.bl;
using EvtaNix.Utils;
using Xamarin;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Xamarin.Facebook.Login.Widget;
using String = System.String;
using System.Dynamic;
using System.Net.Http;
using System.IO;
using Java.Util;
using Android.Net;
using Plugin.Media;
using EvtaNix.bl.contracts;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(
        Label = "Accedi",
        ParentActivity = typeof(MainActivity),
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class LoginActivity : PageControllerBase
    {
        #region vars
        LoginButton btnFacebook;
        Button btnAccedi, btnRegistrati;
        TextView lblRecuperaPassword;
        EditText eMail;
        Android.Support.Design.Widget.TextInputEditText ePassword;

        /// <summary>
        /// Receives the Facebook login result; OnActivityResult must forward every activity result
        /// here, or the callback below never fires.
        /// </summary>
        ICallbackManager callbackManager;
        FacebookCallback<LoginResult> facebookCallback;
        MyProfileTracker profileTracker;

        /// <summary>
        /// True while the pending login request came from Facebook; LoginManager_OnNewUser reads it
        /// to pick registration or the not-found message.
        /// </summary>
        bool fromFacebook;
        TLoginManager loginManager;
        AccessToken accessToken;
        /// <summary>
        /// Set when the login was opened in order to play; the key "Gaming" matches the one
        /// MainActivity puts in its extras before opening this screen.
        /// </summary>
        bool Gaming;
        #endregion

        public LoginActivity() : base() { }

        public override void Initialize()
		{
            base.Initialize();

            SetContentView(Resource.Layout.login_screen);
            SetToolBar(false, string.Empty);

            btnFacebook = FindViewById<LoginButton>(Resource.Id.btnFacebook);
            btnAccedi = FindViewById<Button>(Resource.Id.btnAccedi);
            btnRegistrati = FindViewById<Button>(Resource.Id.btnRegistrati);
            lblRecuperaPassword = FindViewById<TextView>(Resource.Id.lblRecuperaPassword);
            eMail = FindViewById<EditText>(Resource.Id.txtEMail);
            ePassword = FindViewById<Android.Support.Design.Widget.TextInputEditText>(Resource.Id.txtPassword);

            loginManager = new TLoginManager();

            //init facebook
            btnFacebook.SetReadPermissions("public_profile", "email");
            callbackManager = CallbackManagerFactory.Create();
            // On success the Facebook user id, not an e-mail, is sent as the login; cancel and
            // error both show the same generic login alert and start no request.
            facebookCallback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = (result) => {
                    fromFacebook = true;
                    accessToken = result.AccessToken;
                    ShowLoader(null, false);
                    // OnLogin and OnNewUser each hide the loader shown here.
                    loginManager.LoginRequest(accessToken.UserId, this);
                },
                HandleCancel = () => {
                    ShowAlert(GetString(Resource.String.ALERT_ERR_LOGIN), null);
                },
                HandleError = (error) => {
                    ShowAlert(GetString(Resource.String.ALERT_ERR_LOGIN), null);
                }
            };

            btnFacebook.RegisterCallback(callbackManager, facebookCallback);

            var lp = btnFacebook.LayoutParameters;
			// Converts 50 density-independent units to pixels for the Facebook button height: at
			// density 2.0 this gives 100 pixels, at 3.0 it gives 150.
			lp.Height = System.Convert.ToInt32(50 * Application.Resources.DisplayMetrics.Density);
			btnFacebook.LayoutParameters = lp;
        }

		public override void UpdateLayout()
        {
            base.UpdateLayout();
        }

        /// <summary>
        /// Every subscription added here has its matching removal in UnsetEvents, including the two
        /// login manager events that drive the rest of the flow.
        /// </summary>
        public override void SetEvents()
        {
            base.SetEvents();
            btnAccedi.Click += BtnAccedi_Click;
            btnRegistrati.Click += BtnRegistrati_Click;
            lblRecuperaPassword.Click += LblPassword_Click;
            loginManager.OnLogin += LoginManager_OnLogin;
            loginManager.OnNewUser += LoginManager_OnNewUser;
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();
            btnAccedi.Click -= BtnAccedi_Click;
            btnRegistrati.Click -= BtnRegistrati_Click;
            lblRecuperaPassword.Click -= LblPassword_Click;
            loginManager.OnLogin -= LoginManager_OnLogin;
            loginManager.OnNewUser -= LoginManager_OnNewUser;
        }

        /// <summary>
        /// Releases the login manager and the Facebook objects. The three handlers are cleared
        /// first because their lambdas capture this activity. The profile tracker exists only if
        /// Facebook registration had to wait for the profile.
        /// </summary>
        public override void DisposeEx(bool dismissController)
        {
            loginManager.DisposeEx();
            loginManager = null;
            btnAccedi = null;
            btnRegistrati = null;
            lblRecuperaPassword = null;
            eMail = null;
            ePassword = null;

            callbackManager.Dispose();
            callbackManager = null;
            facebookCallback.HandleError = null;
            facebookCallback.HandleCancel = null;
            facebookCallback.HandleSuccess = null;
            facebookCallback.Dispose();
            facebookCallback = null;
            if (profileTracker != null)
            {
                profileTracker.DisposeEx();
                profileTracker = null;
            }
            base.DisposeEx(dismissController);
        }

        /// <summary>
        /// Facebook's login UI returns through an activity result; passing it to the callback
        /// manager is what triggers HandleSuccess, HandleCancel or HandleError.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

        #region metodi

        /// <summary>
        /// Restores the two flags that SaveInstanceState writes under the same keys.
        /// </summary>
        protected override void SetVars(Bundle savedInstanceState)
        {
            base.SetVars(savedInstanceState);
            Gaming = savedInstanceState.GetBoolean("Gaming");
            fromFacebook = savedInstanceState.GetBoolean("fromFacebook");
        }

        protected override void SaveInstanceState(Bundle outState)
        {
            base.SaveInstanceState(outState);

            outState.PutBoolean("Gaming", Gaming);
            outState.PutBoolean("fromFacebook", fromFacebook);
        }
        #endregion

        #region eventi
        /// <summary>
        /// Checks run in order and stop at the first failure: the login fields, then the e-mail
        /// format, then the password length.
        /// </summary>
        private void BtnAccedi_Click(object sender, EventArgs e)
        {
            if (!ValidateUtils.isValidLogin(eMail.Text, ePassword.Text))
            {
                ShowAlert(GetString(Resource.String.ALERT_REQUEST_DATA), string.Empty);
                return;
            }
            try
            {
				// If the e-mail check throws, the exception is reported and treated as an invalid
				// address rather than escaping the click handler.
				if (!DroidUtils.EmailWithAddress(eMail.Text, true))
				{
					ShowAlert(GetString(Resource.String.ALERT_INSERIRE_RUBRICA_INVALIDO), string.Empty);
					return;
				}
			}
            catch (System.Exception ex)
            {
                Insights.Report(ex);
                ShowAlert(GetString(Resource.String.ALERT_EMAIL_INVALID), string.Empty);
                return;
            }
            // Applies only to a non-empty password: "abc" (length 3) fails here, while six or more
            // characters pass.
            if (!string.IsNullOrEmpty(ePassword.Text) && ePassword.Text.Length < 6)
            {
                ShowAlert(GetString(Resource.String.ALERT_PSW_LUNGHEZZA), string.Empty);
                return;
            }

            // Cleared so that a new-user answer to this request shows the not-found message
            // instead of starting Facebook registration.
            fromFacebook = false;
            ShowLoader(null, false);
            loginManager.LoginRequest(eMail.Text, ePassword.Text, this);
        }

        /// <summary>
        /// Passes Gaming on so registration keeps the same play or non-play intent.
        /// </summary>
        private void BtnRegistrati_Click(object sender, EventArgs e)
        {
            Bundle extras = new Bundle();
            extras.PutBoolean("Gaming", Gaming);
            ApplicationManager.SetState(ApplicationStates.Register, this, extras);
        }

        private void LblPassword_Click(object sender, EventArgs e)
        {
            ApplicationManager.SetState(ApplicationStates.RecuperaPassword, this);
        }

        /// <summary>
        /// Called when the login found no account for a Facebook user. Once LoginFacebook answers
        /// without error, the current Facebook profile is used at once if it is loaded. Otherwise a
        /// tracker is started to call SetProfile when the profile arrives.
        /// </summary>
        private void FacebookRegistration()
        {
            ApplicationManager.LoginFacebook(accessToken, true, (s, e) =>
            {
                if (e.inError)
                {
                    ShowAlert(GetString(Resource.String.ALERT_ERR_LOGIN), string.Empty);
                } else {
                    var profile = Profile.CurrentProfile;
                    if (profile == null)
                    {
                        // Any earlier tracker is stopped and disposed before a new one replaces
                        // it.
                        if (profileTracker != null)
                        {
                            profileTracker.DisposeEx();
                        }
                        try
                        {
                            // Creating a ProfileTracker starts tracking; if construction throws,
                            // the user sees the login alert.
                            profileTracker = new MyProfileTracker(this);
                        }
                        catch
                        {
                            ShowAlert(GetString(Resource.String.ALERT_ERR_LOGIN), string.Empty);
                        }
                    }
                    else
                    {
                        SetProfile(profile);
                    }
                }
            });
        }

        /// <summary>
        /// Waits for the Facebook profile to load and hands the first one to its owner; stopping
        /// right after that call makes it fire once.
        /// </summary>
        public class MyProfileTracker : ProfileTracker
        {
            LoginActivity owner;

            public MyProfileTracker(LoginActivity owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Stops tracking and drops the owner reference before disposing, so no late profile
            /// change reaches a released activity.
            /// </summary>
            public void DisposeEx()
            {
                StopTracking();
                owner = null;
                this.Dispose();
            }

            protected override void OnCurrentProfileChanged(Profile oldProfile, Profile currentProfile)
            {
                owner.SetProfile(currentProfile);
                StopTracking();
            }
        }

        /// <summary>
        /// Stores the Facebook name and provider, then picks the next screen from data already in
        /// ApplicationManagerBase. A missing e-mail or birthday leads to ExtraReg, with
        /// emailVerified false only when the e-mail is the missing part; for example, an e-mail
        /// present with an empty birthday gives ExtraReg with emailVerified true. With both present
        /// it goes to Privacy with emailVerified true.
        /// </summary>
        public void SetProfile(Xamarin.Facebook.Profile profile)
        {
            ApplicationManagerBase.Nome = profile.FirstName;
            ApplicationManagerBase.Cognome = profile.LastName;
            
            ApplicationManagerBase.AuthProvider = "facebook";

            if(string.IsNullOrEmpty(ApplicationManagerBase.EMail) || string.IsNullOrEmpty(ApplicationManagerBase.Birthday))
            {
                if(string.IsNullOrEmpty(ApplicationManagerBase.EMail))
                {
                    ApplicationManagerBase.EMailVerified = false;
                } else {
                    ApplicationManagerBase.EMailVerified = true;
                }

                Bundle extras = GetDataBundle(ApplicationManagerBase.EMailVerified);

                ApplicationManager.SetState(ApplicationStates.ExtraReg,
                    this, extras);
            } else {
                ApplicationManagerBase.EMailVerified = true;
                Bundle extras = GetDataBundle(ApplicationManagerBase.EMailVerified);
                ApplicationManager.SetState(ApplicationStates.Privacy, this, extras);
            }
        }

        /// <summary>
        /// Bundles the registration data for the next screen; fromFacebook and enableCheck are
        /// always true here, and the text values are read from ApplicationManagerBase at call time.
        /// </summary>
        private Bundle GetDataBundle(bool emailVerified)
        {
            Bundle extras = new Bundle();
            extras.PutBoolean("fromFacebook", true);
            extras.PutBoolean("emailVerified", emailVerified);
            extras.PutBoolean("gaming", Gaming);
            extras.PutBoolean("enableCheck", true);
            extras.PutString("nome", ApplicationManagerBase.Nome);
            extras.PutString("cognome", ApplicationManagerBase.Cognome);
            extras.PutString("email", ApplicationManagerBase.EMail);
            extras.PutString("password", ApplicationManagerBase.Password);
            extras.PutString("dataNascita", ApplicationManagerBase.Birthday);

            return extras;
        }
        #endregion

        /// <summary>
        /// Ignores sender and e, which lets ByteResponseSuccess call it with nulls. Gaming logins
        /// go to ConfermaPunti or ConfermaEmail depending on e-mail verification. Other logins
        /// return Home with the flag that makes MainActivity open its menu on start-up.
        /// </summary>
        private void LoginManager_OnLogin(object sender, TLoginManager.LoginManagerEventArgs e)
        {
            HideLoader();

            if (Gaming)
            {
                if (ApplicationManagerBase.EMailVerified)
                {
                    ApplicationManager.SetState(ApplicationStates.ConfermaPunti, this);
                }
                else
                {
                    ApplicationManager.SetState(ApplicationStates.ConfermaEmail, this);
                }
            }
            else
            {
                using (var extras = new Bundle())
                {
                    extras.PutBoolean(MainActivity.S_OPENMENUONSTARTUP, true);
                    ApplicationManager.SetState(ApplicationStates.Home, this, extras);
                }
            }
        }

        /// <summary>
        /// Hides the loader before choosing between Facebook registration and the not-found
        /// message.
        /// </summary>
        private void LoginManager_OnNewUser(object sender, TLoginManager.LoginManagerEventArgs e)
        {
            HideLoader();
            //nuo utente procedo con la registrazione
            //perché ho il profilo fb ma non il cf e non ha potuto farlo con il login
            if (fromFacebook)
            {
                FacebookRegistration();
            }
            else
            {
                ShowMessage(GetString(Resource.String.ALERT_ACCOUNT_NOT_FOUND), null);
            }
        }

        public override void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "")
		{
            // Marks the retries as used up, so the base class does not resend a failed login and
            // handles the error at once.
            WSRequestsTries = ApplicationManagerBase.WS_MAXREQUESTTRIES;

            base.ResponseError<T>(error, showError, tag);
		}

        #region avatar
		/// <summary>
		/// Handles a downloaded byte response. With no bytes, only the loader is hidden and the
		/// flow stops. Otherwise the image is saved locally and the flow continues as after a
		/// successful login.
		/// </summary>
		public override void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray)
		{
			if (byteArray == null)
			{
                HideLoader();
				return;
			}
			SetAsyncProfileImage(byteArray);
            LoginManager_OnLogin(null, null);
		}

		/// <summary>
		/// Decodes the bytes, scales the bitmap with filtering to a square IMG_LOCALSIZE on each
		/// side, and writes it as PNG at quality 100 to the path from GetImgProfileFullPath. The
		/// Personal folder is created first if it is missing. Any exception goes to ReportError and
		/// is not rethrown, so the caller carries on even when no image was saved.
		/// </summary>
		public void SetAsyncProfileImage(byte[] imgBytes)
		{
			if (imgBytes == null)
			{
				return;
			}
            try
            {
                using(var bmp = Android.Graphics.BitmapFactory.DecodeByteArray(imgBytes, 0, imgBytes.Length))
                {
                    using(var resizedBmp = Bitmap.CreateScaledBitmap(bmp, ApplicationManagerBase.IMG_LOCALSIZE, ApplicationManagerBase.IMG_LOCALSIZE, true))
                    {
                        imgBytes = DroidUtils.GetBytesFromBitmap(resizedBmp);

                        var folderPath = System.Environment.GetFolderPath(
                            System.Environment.SpecialFolder.Personal);
                        var folder = new Java.IO.File(folderPath);
                        if (!folder.Exists())
                        {
                            folder.Mkdirs();
                        }
                        var fileName = ApplicationManager.GetImgProfileFullPath();
                        using (var fs = File.Create(fileName))
                        {
                            resizedBmp.Compress(Bitmap.CompressFormat.Png, 100, fs);
                            fs.Flush();
                            fs.Close();
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                ReportError(e, null);
            }
		}
        #endregion
    }
}

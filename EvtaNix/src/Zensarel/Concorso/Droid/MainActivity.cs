/*
 * Runs the home screen, with a Play button and a slide-in menu, and performs a start-up service
 * check when started with the toInit flag. The check is a chain of web requests through SendData
 * and ResponseSuccess. The service answer can send the user to NoService or to a mandatory update.
 * For a logged user, the user data request then refreshes e-mail verification and may trigger a
 * profile image download, which is saved before the optional update check. The btnGiocaPressed
 * flag lets the same user data answer finish a Play press instead, and ResponseError,
 * AuthorizationError and NoConnection reset or end the chain.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Support.V7.Widget;
using System;
using Java.Lang;
using EvtaNix.Libs.Shared;
using System.Net.Http;
using EvtaNix.Utils;
using EvtaNix.bl.contracts;
using EvtaNix.bl;
using Android.Support.V7.App;
using Android.Content;
using Android.Runtime;


namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(Label = "GrattApp",
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : PageControllerBase
    {
        #region vars
        /// <summary>
        /// S_OPENMENUONSTARTUP is also set by LoginActivity when it returns Home after a non-play
        /// login.
        /// </summary>
        public const string S_TOINIT = "toInit";
        public const string S_OPENMENUONSTARTUP = "openMenuOnStartUp";

        Button btnGioca;
        bool menuOpened;
        LinearLayout menuLayout;
        ImageButton btnMenu;
        ImageView imgInfoGrafica;

        /// <summary>
        /// Read from saved state in SetVars and reset in Initialize after use, so the service
        /// request goes out only once and the saved state no longer asks for it.
        /// </summary>
        bool ToInit = false;
        bool openMenuOnStartUp = false;
        /// <summary>
        /// Current version from the service answer; CheckForUpdate compares the app against it for
        /// the optional update.
        /// </summary>
        string version = null;
        EditImageManager editImageManager;
        TEditImage editImage;
        /// <summary>
        /// Image name from the user data answer; it is set before SendData&lt;WSDownloadImage&gt;
        /// reads it.
        /// </summary>
        string imgProfileServerName;
        MenuFragment menuFragment;

        /// <summary>
        /// True while a Play press waits for the user data answer; ResponseSuccess clears it on the
        /// answer, and ResponseError clears it once retries are used up.
        /// </summary>
        public bool btnGiocaPressed
        {
            get;
            set;
        }
        #endregion

        public override void Initialize()
        {
            base.Initialize();
            this.SetContentView(Resource.Layout.main_page);

            btnMenu = FindViewById<ImageButton>(Resource.Id.btnMenu);
            btnGioca = FindViewById<Button>(Resource.Id.btnGioca);
            menuLayout = FindViewById<LinearLayout>(Resource.Id.menu_layout);
            imgInfoGrafica = FindViewById<ImageView>(Resource.Id.imgInfoGrafica);

            editImage = new TEditImage(null, this);
            editImageManager = new EditImageManager(this, editImage, this);

            imgInfoGrafica.SetImageResource(Resource.Drawable.info_grafica);

            if (ToInit)
            {
                ToInit = false;
                this.SendData<WSService>();
            }
        }

        /// <summary>
        /// Each layout update moves the menu one screen width to the left and marks it closed.
        /// </summary>
        public override void UpdateLayout()
        {
            base.UpdateLayout();

            menuLayout.BringToFront();
            menuLayout.SetX(-DisplayWidth);
            menuOpened = false;
            ConcorsoApp.concorsoManager.Clear();

            // A fragment already attached to the menu container is reused, so a second
            // MenuFragment is not added.
            if (menuFragment == null)
            {
                menuFragment = SupportFragmentManager.FindFragmentById(Resource.Id.menu_layout) as MenuFragment;
                if (menuFragment == null)
                {
                    menuFragment = new MenuFragment();
                    var ft = SupportFragmentManager.BeginTransaction();
                    ft.Replace(Resource.Id.menu_layout, menuFragment);
                    ft.Commit();
                }
            }

            // Consumed once so that later layout updates keep the menu closed.
            if (openMenuOnStartUp)
            {
                openMenuOnStartUp = false;
                OpenMenu();
            }
        }

        public override void SetEvents()
        {
            base.SetEvents();

            btnGioca.Click += BtnGioca_Click;
            btnMenu.Click += MenuButton_Click;
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();

            btnGioca.Click -= BtnGioca_Click;
            btnMenu.Click -= MenuButton_Click;
        }

        protected override void SetVars(Bundle savedInstanceState)
        {
            base.SetVars(savedInstanceState);
            ToInit = savedInstanceState.GetBoolean(S_TOINIT);
            openMenuOnStartUp = savedInstanceState.GetBoolean(S_OPENMENUONSTARTUP);
        }

        protected override void SaveInstanceState(Bundle outState)
        {
            // Written under the same keys SetVars reads back.
            outState.PutBoolean(S_TOINIT, ToInit);
            outState.PutBoolean(S_OPENMENUONSTARTUP, openMenuOnStartUp);
            base.SaveInstanceState(outState);
        }

        public override void DisposeEx(bool dismissController)
        {
            if (editImage != null)
            {
                editImage.DisposeEx();
                editImage = null;
            }
            if (editImageManager != null)
            {
                editImageManager.DisposeEx();
                editImageManager = null;
            }
            btnGioca = null;
            menuLayout = null;
            menuFragment = null;
            base.DisposeEx(dismissController);
        }

        #region eventi

        private void BtnGioca_Click(object sender, System.EventArgs e)
        {
            // A logged, verified user goes straight to ConfermaPunti, and a logged, unverified one
            // triggers a fresh data request whose answer decides the screen. Anyone else goes to
            // Login with Gaming set, so LoginActivity routes to the play screens after login.
            if (ApplicationManagerBase.IsLogged)
            {
                if(ApplicationManagerBase.EMailVerified)
                {
                    ApplicationManager.SetState(ApplicationStates.ConfermaPunti, this);
                } else {
                    //recupero dati aggiornati (es x punti verifico nuovamente xkè uso email)
                    btnGiocaPressed = true;
                    this.SendData<WSRecuperaDati>();
                }
            }
            else
            {
                using (Bundle extras = new Bundle())
                {
                    extras.PutBoolean("Gaming", true);
                    ApplicationManager.SetState(ApplicationStates.Login, this, extras);
                }
            }
        }

        public void MenuButton_Click(object sender, System.EventArgs e)
        {
            if (menuOpened)
            {
                CloseMenu();
            } else {
                OpenMenu();
            }
        }

        /// <summary>
        /// Slides the menu to X 0 and records it as open; CloseMenu reverses this, and
        /// MenuButton_Click toggles between the two using menuOpened.
        /// </summary>
        public void OpenMenu()
        {
            menuLayout.Animate().X(0);
            menuOpened = true;
        }

        public void CloseMenu()
        {
            menuLayout.Animate().X(-DisplayWidth);
            menuOpened = false;
        }
		#endregion

		#region ws
		public override void SendData<T>()
		{
            // The base SendData runs first, then the request matching T starts; any other type
            // gets only the base behaviour.
            base.SendData<T>();
			if (typeof(T) == typeof(WSService))
			{
                ApplicationManagerBase.ServiceRequest(this);
            }
			else if (typeof(T) == typeof(WSRecuperaDati))
			{
				ApplicationManagerBase.RecuperaDatiUtenteRequest(this);
            }
            else if (typeof(T) == typeof(WSDownloadImage))
            {
                editImageManager.LoadImageFromUrl(imgProfileServerName);
            }
		}

        public override void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
            // The base call always gets false, so the loader stays visible through the chained
            // requests and each ending branch hides it itself.
            base.ResponseSuccess(response, false);

			if (response is WSService)
			{
				// A false apiAttive means the service is off, and the user is sent to NoService.
				if ((response as WSService).apiAttive)
				{
                    ApplicationManagerBase.DownloadUrl = (response as WSService).downloadUrl;
                    ConcorsoManager.SetPrivacy((response as WSService).testoPrivacy);
					ConcorsoManager.SetRegolamento((response as WSService).testoRegolamento);
					// Below versioneMinima the update is mandatory and the chain stops here.
					if (!ApplicationManagerBase.IsUpToDate((response as WSService).versioneMinima))
					{
						HideLoader();
						//recover data non si fa, si dovrà avviare app, si controllerà se la versione è aggiornata e si andrà direttamente in update/noservice
						Bundle extras = new Bundle();
						extras.PutBoolean("obbligatorio", true);
						ApplicationManager.SetState(ApplicationStates.Aggiornamento, this, extras);
						return;
					} else {
						version = (response as WSService).versione;
						
						// Logged users continue with the data request, whose answer later leads to
						// CheckForUpdate; others go to the check right away.
						if (ApplicationManagerBase.IsLogged)
						{
                            //mi servono i dati aggiornati (es x punti bisogna sempre chiederli)
	                        this.SendData<WSRecuperaDati>();
                            return;
                        }
                        CheckForUpdate();
					}
				} else {
                    HideLoader();
                    ApplicationManager.SetState(ApplicationStates.NoService, this);
				}

			}
            else if (response is WSRecuperaDati)
			{
                // Every data answer refreshes the verification flag before either branch uses it.
                ApplicationManagerBase.EMailVerified = (response as WSRecuperaDati).emailVerificata;

                if (btnGiocaPressed)
                {
                    btnGiocaPressed = false;
                    HideLoader();

                    if (ApplicationManagerBase.EMailVerified)
                    {
                        ApplicationManager.SetState(ApplicationStates.ConfermaPunti, this);
                    }
                    else
                    {
                        ApplicationManager.SetState(ApplicationStates.ConfermaEmail, this);
                    }

                } else {
					// A download starts only for a non-empty name that differs from the stored
					// one; otherwise the chain ends with the update check.
					if (!string.IsNullOrEmpty((response as WSRecuperaDati).img) && (response as WSRecuperaDati).img != ApplicationManagerBase.ImgProfileServerName)
					{
						imgProfileServerName = (response as WSRecuperaDati).img;
						this.SendData<WSDownloadImage>();
					}
					else
					{
						CheckForUpdate();
					}
                }

				return;
			}
		}

        /// <summary>
        /// Errors of the service request are never shown, and once it has used all its retries the
        /// user goes to NoService. Errors of any other request are always shown, whatever the
        /// caller passed.
        /// </summary>
        public override void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "")
		{
            if (typeof(T) == typeof(WSService))
            {
                if (WSRequestsTries == ApplicationManagerBase.WS_MAXREQUESTTRIES)
                {
                    ApplicationManager.SetState(ApplicationStates.NoService, this);
                }
                showError = false;
            }
            else
            {
                // Once the data request has used its retries, a press of Play no longer waits for it.
                if (typeof(T) == typeof(WSRecuperaDati) && WSRequestsTries == ApplicationManagerBase.WS_MAXREQUESTTRIES)
                    btnGiocaPressed = false;
                showError = true;
            }

			base.ResponseError<T>(error, showError, tag);
		}

        /// <summary>
        /// On the UI thread, resets the retry count, hides the loader, logs out and refreshes the
        /// menu's profile view.
        /// </summary>
        public override void AuthorizationError()
        {
            RunOnUiThread(() =>
                {
                    WSRequestsTries = 0;
                    HideLoader();
                    ConcorsoApp.appManager.Logout();
                    menuFragment.UpdateProfile();
                });
        }

        public override void NoConnection()
        {
            // Resets the retry count and leaves for NoService.
            WSRequestsTries = 0;
            HideLoader();
            ApplicationManager.SetState(ApplicationStates.NoService, this);
        }

        /// <summary>
        /// Hides the loader and, if the app is older than the version from the service answer,
        /// offers an optional update; otherwise the user stays on this screen.
        /// </summary>
        private void CheckForUpdate()
        {
            HideLoader();
            if (!ApplicationManagerBase.IsUpToDate(version))
            {
                Bundle extras = new Bundle();
                extras.PutBoolean("obbligatorio", false);
                ApplicationManager.SetState(ApplicationStates.Aggiornamento, this, extras);
                return;
            }
        }
        #endregion

        #region avatar
		/// <summary>
		/// Awaits the image save so the menu profile refresh and the update check run only after it
		/// completes.
		/// </summary>
		private async void SaveImageToDeviceAsync()
		{
            await editImageManager.SaveImageToDevice();
            menuFragment.UpdateProfile();
            CheckForUpdate();
		}

		/// <summary>
		/// Ends the image download step: the save, the menu refresh and the update check follow.
		/// </summary>
		public override void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray)
		{
            base.ByteResponseSuccess(info, byteArray);
            SaveImageToDeviceAsync();
        }
        #endregion
    }
}

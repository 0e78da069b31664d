/*
 * Base activity for the app's pages, mapping the Android lifecycle onto the IPageController hooks.
 * OnCreate restores shared concorso state through ConcorsoApp and the page's own values through
 * SetVars, reads the display size, then calls Initialize. OnResume and OnPause wire and unwire
 * events and the toolbar action button; OnStart and OnStop start and stop animations; once
 * Disposed is set, these four skip the hooks. The IWSDelegate callbacks drive the loader, count
 * silent resends in WSRequestsTries and show alerts. Dialog callbacks pass through the nested
 * DialogListener to the virtual OnDialog* methods.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using Android.Widget;
using UK.CO.Chrisjenx.Calligraphy;
using EvtaNix.bl.contracts;
using Android.Support.V7.App;
using EvtaNix.Libs.Shared;
using Xamarin;
using Android.Views.InputMethods;
using Android.Graphics;
using Newtonsoft.Json;
using System;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    public class PageControllerBase : AppCompatActivity,IPageController , IWSDelegate
    {
        protected ProgressDialog progressDialog = null;
        protected DialogListener dialogListener = null;

        /// <summary>
        /// Only ever switched on (OR-assigned) in OnCreate when a saved bundle is present; nothing
        /// shown resets it.
        /// </summary>
        protected bool FromInstanceState = false;
		protected Button btnAction;
        /// <summary>
        /// True by default; a subclass that returns false skips ConcorsoApp.SaveInstanceState and
        /// LoadInstanceState.
        /// </summary>
        protected virtual bool EnableLoadSaveConcorso { get; set; }

        public PageControllerBase()
        {
            EnableLoadSaveConcorso = true;
        }

		#region IPageController implementation
        public virtual string VIEW_NAME { get; protected set; }

        /// <summary>
        /// Set only through DisposeEx(true) and never reset; once true, OnResume, OnPause, OnStart
        /// and OnStop return before calling any hook.
        /// </summary>
        public bool Disposed { get; private set; }

        /// <summary>
        /// True after DisposeEx; the next OnResume calls Initialize again and clears it.
        /// </summary>
        public bool ViewReleased { get; private set; }

        public bool DismissAnimated { get; set; }

        public System.Action DismissCompletionHandler { get; set; }

        public virtual void Initialize()
        {
            
        }

		public virtual void UpdateLayout()
		{
			
		}

		public virtual void StartAnimations()
		{

		}

		public virtual void StopAnimations()
		{

		}

        public virtual void SetEvents()
        {
            
        }

		public virtual void UnsetEvents()
		{

		}

		protected virtual void SetVars(Android.OS.Bundle savedInstanceState)
		{ 


		}

        protected virtual void SaveInstanceState(Android.OS.Bundle outState)
        {
        }
        #endregion

        public int DisplayWidth { get; private set; }

        public int DisplayHeight { get; private set; }

        public float ScreenRatio { get; private set; }


        /// <summary>
        /// Counts silent resends made by ResponseError; every other callback resets it to 0.
        /// </summary>
        public int WSRequestsTries { get; protected set; }


        /// <summary>
        /// DisposeEx(false) releases the dialog listener and marks the view released but leaves
        /// Disposed alone, so the page can re-initialise on its next resume.
        /// </summary>
        public virtual void DisposeEx(bool dismissController)
		{
            if (dialogListener != null)
            {
                dialogListener.DisposeEx();
                dialogListener = null;
            }

			ViewReleased = true;

			this.Disposed |= dismissController;
		}

		/// <summary>
		/// Each step has its own try, so an exception in UnsetEvents still lets DisposeEx run;
		/// failures go to Insights and are not rethrown.
		/// </summary>
		public void Free()
		{
			//Releasing controller variables  
			try {
                this.UnsetEvents();
			}	catch (Exception ex) {
				Insights.Report (ex);
			}

			try {
                DisposeEx(true);
			} catch (Exception ex) {
				Insights.Report (ex);
			}
		}

		protected override void OnCreate(Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

            // A saved bundle takes precedence over Intent extras; SetVars receives only one of
            // them.
            if (savedInstanceState != null)
            {
                // Shared state is restored before SetVars, so the subclass already sees the
                // rebuilt concorsoManager data.
                if (EnableLoadSaveConcorso)
                    ConcorsoApp.LoadInstanceState(savedInstanceState);
                
                SetVars(savedInstanceState);
            }
            else if (Intent != null && Intent.Extras != null)
            {
                SetVars(Intent.Extras);
            }

			// The listener is created before Initialize, so dialogs shown from Initialize already
			// have one.
			dialogListener = new DialogListener(this);
            
            Android.Views.Display display = WindowManager.DefaultDisplay;

            // Point is a Java peer; the using block disposes it once X and Y have been copied.
            using (Android.Graphics.Point size = new Android.Graphics.Point())
            {
				display.GetSize(size);

				DisplayWidth = size.X;
				DisplayHeight = size.Y;
			}

            // A 1080 x 1920 display gives 0.5625; a zero height gives 0 instead of a division by
            // zero.
            ScreenRatio = DisplayHeight != 0 ? (float)DisplayWidth / DisplayHeight : 0f;

            display = null;

            FromInstanceState |= (savedInstanceState != null);
            
            this.Initialize();

            ViewReleased = false;
		}

		protected override void OnResume()
		{
			base.OnResume();

			if (this.Disposed) return;

			// Rebuilds the view after DisposeEx(false) has released it.
			if (ViewReleased) {
				this.Initialize();
                ViewReleased = false;
			}

            if (btnAction != null)
            {
                // Subscribing here and unsubscribing in OnPause keeps exactly one handler while
                // the page is resumed; without the OnPause removal each resume would add another
                // and one click would fire several times.
                btnAction.Click += BtnAction_Click;
            }

            this.UpdateLayout();
            this.SetEvents();
		}

		protected override void OnPause()
		{
			base.OnPause();

			if (this.Disposed) return;

            if (btnAction != null)
            {
                btnAction.Click -= BtnAction_Click;
            }

			this.UnsetEvents();
		}

		protected override void OnStart()
		{
			base.OnStart();

			if (this.Disposed) return;

			this.StartAnimations();
		}

		protected override void OnStop()
		{
			base.OnStop();

			if (this.Disposed) return;

			this.StopAnimations();
		}

		protected override void OnDestroy()
		{
			// A ProgressDialog still showing is dismissed before the activity window goes away.
			HideLoader();
			Free();
			base.OnDestroy();
		}

		public override void OnBackPressed()
		{			
			base.OnBackPressed();
		}

        protected override void OnSaveInstanceState(Bundle outState)
        {
            // The page's own state is written first, then the shared concorso state, then the base
            // activity state.
            this.SaveInstanceState(outState);

            if (EnableLoadSaveConcorso)
                ConcorsoApp.SaveInstanceState(outState);
            
            base.OnSaveInstanceState(outState);
        }

        protected override void AttachBaseContext(Context @base)
        {
            // Wrapping the base context lets Calligraphy apply the default font set up in
            // ConcorsoApp to inflated views.
            base.AttachBaseContext(CalligraphyContextWrapper.Wrap(@base));
        }

        #region IWSDelegate implementation

        public virtual void SendData<T>() where T: IWSInfoEntity
        {
            // The base only shows the loader; ResponseError and TokenUpdateSuccess call
            // SendData<T> again to resend.
            this.ShowLoader("Attendere...");
        }

        public virtual void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
			WSRequestsTries = 0;

            if (hideLoader)
            {
				// HideLoader touches a dialog, so it is posted to the UI thread.
				RunOnUiThread(() =>
				{

					this.HideLoader();
				});
			}
		}

        public virtual void StringResponseSuccess<T>(string response) where T : IWSInfoEntity
		{
            WSRequestsTries = 0;

			RunOnUiThread(() =>
				{
					this.HideLoader();
				});
		}

		public virtual void ResponseInfoError(IWSInfoEntity response)
		{
			WSRequestsTries = 0;

			RunOnUiThread(() =>
					{
						this.HideLoader();
						this.ShowAlert(response.message,string.Empty);
					});
		}

        public virtual void TokenUpdateSuccess<T>() where T: IWSInfoEntity
		{
			WSRequestsTries = 0;

			RunOnUiThread(() =>
			{
                // After the token update the request is sent again through SendData<T> on the UI
                // thread.
                this.SendData<T>();
			});
		}

        /// <summary>
        /// Up to three silent resends happen before an error is shown, so a request can run four
        /// times in total. The resend runs on the UI thread and, through SendData, shows the
        /// loader again.
        /// </summary>
        public virtual void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "") where T: IWSInfoEntity
        {
            if (WSRequestsTries < ApplicationManagerBase.WS_MAXREQUESTTRIES)
            {
                WSRequestsTries++;

                RunOnUiThread(() => SendData<T>());
                return;
            }


            // Tries are exhausted; the counter is reset so the next request starts again from
            // zero. A null error shows the generic message, and the tag comes back in
            // OnAlertDismiss.
            WSRequestsTries = 0;

			RunOnUiThread(() =>
					{
						this.HideLoader();

						if (showError)
						{
							if (error != null)
							{ 
								this.ShowAlert(error.message, tag);
							}
							else
							{
								this.ShowAlert(GetString(Resource.String.generic_error_message), tag);
							}
						}
					});
        }

        public virtual void AuthorizationError()
		{
			WSRequestsTries = 0;

			RunOnUiThread(() =>
					{
						this.HideLoader();
						this.ShowAlert(GetString(Resource.String.generic_error_message),string.Empty);
					});
		}

        /// <summary>
        /// Unlike the other callbacks it does not use RunOnUiThread, so it must be called on the UI
        /// thread.
        /// </summary>
        public virtual void NoConnection()
        {
            WSRequestsTries = 0;
            
			HideLoader();
			ShowAlert(GetString(Resource.String.generic_no_connection_message), string.Empty);
		}

        public virtual void ByteResponseSuccess(IWSInfoEntity info, byte[] byteArray)
		{
			WSRequestsTries = 0;
		}
        #endregion

        public void ReportError(Exception e, Dictionary<string,string> dictionary = null)
        {
            // A null exception is ignored and nothing is reported.
            if (e == null) return;

            if (dictionary != null)
            {
                Insights.Report(e, dictionary);
            }
            else
            {
                Insights.Report(e);
            }
        }

        /// <summary>
        /// Needs a layout with toolbar, lblTitle and btnAction ids. It must run before the first
        /// OnResume for btnAction to get its Click handler.
        /// </summary>
        protected void SetToolBar(bool showAction = false, string actionText = "")
        {
			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            var lblTitle = toolbar.FindViewById<TextView> (Resource.Id.lblTitle);
			btnAction = toolbar.FindViewById<Button>(Resource.Id.btnAction);

			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowTitleEnabled(false);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.action_back);

			lblTitle.Text = this.Title;


			if (showAction)
			{
				btnAction.Visibility = ViewStates.Visible;
				btnAction.Text = actionText;
			}
			else
			{
				btnAction.Visibility = ViewStates.Gone;
			}
        }

		protected void SetToolBar(int btnBackResourceId)
		{
			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			var lblTitle = toolbar.FindViewById<TextView>(Resource.Id.lblTitle);
            btnAction = toolbar.FindViewById<Button>(Resource.Id.btnAction);

			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true);
			SupportActionBar.SetDisplayShowTitleEnabled(false);

            // 0 falls back to the default action_back icon.
            if(btnBackResourceId != 0)
                SupportActionBar.SetHomeAsUpIndicator(btnBackResourceId);
            else
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.action_back);


			lblTitle.Text = this.Title;

            btnAction.Visibility = ViewStates.Gone;
		}

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The Up arrow finishes the page with a slide-out transition; any other item returns
            // false, meaning not handled here.
            if (item.ItemId == Android.Resource.Id.Home)
            {
                this.Finish();

                this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);
                return true;
            }
			return false;
        }

        protected void UpdateToolbarTitle()
		{
			var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
			var lblTitle = toolbar.FindViewById<TextView>(Resource.Id.lblTitle);
			lblTitle.Text = this.Title;
		}

		protected virtual void BtnAction_Click(object sender, EventArgs e)
		{ 
			
		}

        public void ShowLoader(string message = null, bool showProgress = false)
        {
            try
            {
                // One ProgressDialog is reused while it exists; a null or empty message keeps the
                // previous text.
                if (progressDialog == null)
                {
                    progressDialog = new ProgressDialog(this, message);
                    progressDialog.Indeterminate = true;
                    progressDialog.SetCancelable(false);
                }

                if (!string.IsNullOrEmpty(message))
                {
                    progressDialog.SetMessage(message);
                }

                progressDialog.Show();
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
            }
        }

        public void HideLoader()
        {
            try
            {
                // progressDialog is nulled even when Dismiss throws, so the next ShowLoader builds
                // a new dialog.
                if (progressDialog != null)
                {
                    progressDialog.Dismiss();
                    progressDialog = null;
                }
            }
            catch (Exception ex)
            {
                Insights.Report(ex);
                progressDialog = null;
            }
        }

        public void ShowAlert(string message, string tag = "")
        {
			// The alert is not cancelable, so only OK closes it, and that is the only path that
			// calls OnAlertDismiss with the tag.
			HideLoader();

            try
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(EvtaNix.Zensarel.Concorso.Droid.Resource.String.app_name);
                alert.SetMessage(message);
                alert.SetPositiveButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.ok, (sender, e) => 
                {
                    OnAlertDismiss(tag);
                });

                Android.App.AlertDialog dialog = alert.Create();
                dialog.SetCancelable(false);
                dialog.Show();
            }
            catch (Exception exc)
            {
                Insights.Report(exc);
            }
        }

		public virtual void OnAlertDismiss(string tag)
		{ 
			
		
		}

		/// <summary>
		/// Unlike ShowAlert this dialog stays cancelable and does not hide the loader; the callback
		/// may be null.
		/// </summary>
		public void ShowMessage(string message, EventHandler<DialogClickEventArgs> dialogClickCallback = null)
		{
            try
            {
                Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
                alert.SetTitle(EvtaNix.Zensarel.Concorso.Droid.Resource.String.app_name);
                alert.SetMessage(message);
                alert.SetPositiveButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.ok, dialogClickCallback);
                Android.App.AlertDialog dialog = alert.Create();
                dialog.Show();
            }
            catch (Exception exc)
            {
                Insights.Report(exc);
            }
		}

		public void ShowMessageOKAnnulla(string msg)
        {
			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
            alert.SetTitle(EvtaNix.Zensarel.Concorso.Droid.Resource.String.app_name);
			alert.SetMessage(msg);
            alert.SetPositiveButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.ok, (EventHandler<DialogClickEventArgs>)null);
            alert.SetNeutralButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.annulla, (EventHandler<DialogClickEventArgs>)null);
            alert.SetOnDismissListener(dialogListener);
            alert.SetOnCancelListener(dialogListener);

			var dialog = alert.Create();
			dialog.Show();

			// GetButton only returns the button after Show. The neutral button cancels the dialog,
			// so dialogListener receives OnCancel and then OnDismiss.
			var cancelBtn = dialog.GetButton((int)DialogButtonType.Neutral);
			cancelBtn.Click+= delegate {
				dialog.Cancel ();
			};
		}

		public void ShowMessageSiNoAnnulla(string msg)
		{
			Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder (this);
            alert.SetTitle(EvtaNix.Zensarel.Concorso.Droid.Resource.String.app_name);
			alert.SetMessage(msg);
            alert.SetOnDismissListener(dialogListener);
            alert.SetOnCancelListener(dialogListener);

            // All three buttons go to OnDialogClick; which is DialogButtonType Positive (-1),
            // Negative (-2) or Neutral (-3).
            alert.SetPositiveButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.si, dialogListener);
            alert.SetNegativeButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.no, dialogListener);
            alert.SetNeutralButton(EvtaNix.Zensarel.Concorso.Droid.Resource.String.annulla, dialogListener);

            var alertDialog = alert.Create();
            alertDialog.Show();

		}

		/// <summary>
		/// Derives from Java.Lang.Object so Android can hold it as a listener; it forwards to owner
		/// until DisposeEx clears the reference.
		/// </summary>
		public class DialogListener : Java.Lang.Object, IDialogInterfaceOnDismissListener, IDialogInterfaceOnCancelListener, IDialogInterfaceOnClickListener
		{
			private PageControllerBase owner;

			public DialogListener(PageControllerBase owner)
			{
				this.owner = owner;
			}

            public void DisposeEx()
            {
                // The owner is cleared before Dispose, so a late callback reaches the null checks
                // and does nothing.
                owner = null;
                this.Dispose();
            }

			public void OnDismiss(Android.Content.IDialogInterface dialog)
			{

				if (owner != null)
				{
					owner.OnDialogDismiss(dialog);
				}

			}

			public void OnCancel(Android.Content.IDialogInterface dialog)
			{
				if (owner != null)
				{
					owner.OnDialogCancel(dialog);
				}

			}

			public void OnClick(Android.Content.IDialogInterface dialog, int which)
			{
				if (owner != null)
				{
					owner.OnDialogClick(dialog, which);
				}

			}
		}



		public virtual void OnDialogDismiss(IDialogInterface dialog)
		{
			
		}

        public virtual void OnDialogCancel(IDialogInterface dialog)
		{
			
		}

        public virtual void OnDialogClick(IDialogInterface dialog, int which)
		{
			
		}
    }
}

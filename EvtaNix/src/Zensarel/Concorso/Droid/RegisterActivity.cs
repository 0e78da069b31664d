/*
 * Runs a registration screen with two routes: a manual form and a Facebook login button. The form
 * route checks its fields in BtnRegisterSend_Click and passes them on through GetDataBundle. On
 * the Facebook route, the login callback either routes the user at once or, if the profile has not
 * loaded yet, creates a MyProfileTracker whose profile-change callback calls SetProfile to finish
 * the same routing. Both routes end in ApplicationManager.SetState with a Bundle, moving to the
 * ExtraReg or Privacy state. The birth date is picked in a CalendarSpinnerDialog and stored as
 * dd/MM/yyyy text, the same format that is parsed later. Initialize must find the views before
 * SetEvents attaches handlers to them, and UnsetEvents removes exactly those handlers.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using EvtaNix.Libs.Shared;
using EvtaNix.bl;
using EvtaNix.Utils;
using Android.Content.PM;
using Android.Content;
using System;
using System.Diagnostics;
using System.Globalization;
using Xamarin.Facebook.Login.Widget;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Android.Views;
using Android.Runtime;


namespace EvtaNix.Zensarel.Concorso.Droid
{
    /// <summary>
    /// Up navigation returns to LoginActivity, and the screen is locked to portrait.
    /// </summary>
    [Activity(Label = "Registrati", ParentActivity = (typeof(LoginActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
    public class RegisterActivity : PageControllerBase
    {
        private LoginButton btnFacebook;
        private Button btnRegisterSend;

        private EditText eNome;
        private EditText eCognome;
        private EditText eMail;
        /// <summary>
        /// The password uses the support-library TextInputEditText, unlike the other fields, which
        /// are plain EditText.
        /// </summary>
        private Android.Support.Design.Widget.TextInputEditText ePassword;
        private EditText eDataNascita;

        private ICallbackManager callbackManager;
        /// <summary>
        /// Holds the success, cancel and error handlers; DisposeEx clears them before disposing the
        /// object.
        /// </summary>
        FacebookCallback<LoginResult> facebookCallback;

        /// <summary>
        /// Exists only while waiting for a Facebook profile that had not loaded when login
        /// succeeded.
        /// </summary>
        MyProfileTracker profileTracker;

        /// <summary>
        /// Restored from saved state under "Gaming" and copied into every outgoing bundle under
        /// "gaming".
        /// </summary>
        bool gaming;

        DateTime date;
        /// <summary>
        /// Non-null while a picker dialog is open; eBirthdayTouch uses this as a guard against
        /// opening a second dialog.
        /// </summary>
        CalendarSpinnerDialog datePicker;

        /// <summary>
        /// Kept from the login result so SetProfile, which runs later from the tracker, can log in
        /// with the same token.
        /// </summary>
        AccessToken accessToken;

        public override void Initialize()
        {
            base.Initialize();

            SetContentView(Resource.Layout.RegisterPage);
            SetToolBar(false, string.Empty);

            // After the activity is recreated, the fragment manager may still hold the dialog
            // shown under "datePicker". Re-subscribing attaches the dismiss handler to this
            // instance and keeps the guard field consistent with the visible dialog.
            datePicker = FragmentManager.FindFragmentByTag("datePicker") as CalendarSpinnerDialog;
            if (datePicker != null)
            {
                datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
            }

            btnFacebook = FindViewById<LoginButton>(Resource.Id.registerFacebook);
            btnRegisterSend = FindViewById<Button>(Resource.Id.btnRegisterSend);

            eNome = FindViewById<EditText>(Resource.Id.registerNome);
            eCognome = FindViewById<EditText>(Resource.Id.registerCognome);
            eMail = FindViewById<EditText>(Resource.Id.registerMail);
            ePassword = FindViewById<Android.Support.Design.Widget.TextInputEditText>(Resource.Id.registerPassword);
            eDataNascita = FindViewById<EditText>(Resource.Id.registerDataNascita);

            // Because the field cannot take focus, no keyboard opens, and touches go to the Touch
            // handler that opens the picker.
            eDataNascita.Clickable = true;
            eDataNascita.Focusable = false;

            // The email address may still come back empty even with this permission; the routing
            // below handles that case.
            btnFacebook.SetReadPermissions("public_profile", "email");
            // Results reach facebookCallback only after OnActivityResult forwards them to this
            // manager.
            callbackManager = CallbackManagerFactory.Create();
            facebookCallback = new FacebookCallback<LoginResult>
            {
                HandleSuccess = result =>
                {
                    accessToken = result.AccessToken;
                    // A null profile means it is still loading. Any old tracker is disposed so
                    // only one stays live, a new one is created, and the method returns;
                    // SetProfile finishes the login once the profile arrives.
                    if (Xamarin.Facebook.Profile.CurrentProfile == null)
                    {
                        if (profileTracker != null)
                        {
                            profileTracker.DisposeEx();
                        }

                        try
                        {
                            profileTracker = new MyProfileTracker(this);
                        }
                        catch
                        {
                            ShowAlert(GetString(Resource.String.alert_changes_not_saved), string.Empty);
                        }
                        return;
                    }

                    ApplicationManagerBase.Nome = Xamarin.Facebook.Profile.CurrentProfile.FirstName;
                    ApplicationManagerBase.Cognome = Xamarin.Facebook.Profile.CurrentProfile.LastName;

                    // A missing email or birthday routes to ExtraReg, and both present routes to
                    // Privacy. EMailVerified is true only when an email exists. For example, an
                    // email with an empty birthday goes to ExtraReg with emailVerified true.
                    ApplicationManager.LoginFacebook(result.AccessToken, true, (sender, e) =>
                    {
                        if (e.inError)
                        {
                            ShowAlert(GetString(Resource.String.alert_changes_not_saved), string.Empty);
                        }
                        else if (string.IsNullOrEmpty(ApplicationManagerBase.EMail)
                        || string.IsNullOrEmpty(ApplicationManagerBase.Birthday))
                        {
                            if (string.IsNullOrEmpty(ApplicationManagerBase.EMail))
                                ApplicationManagerBase.EMailVerified = false;
                            else
                                ApplicationManagerBase.EMailVerified = true;

                            var data = GetDataBundle(true, ApplicationManagerBase.EMailVerified);

                            ApplicationManager.SetState(ApplicationStates.ExtraReg, this, data);
                        }
                        else
                        {
                            ApplicationManagerBase.EMailVerified = true;

                            var data = GetDataBundle(true, ApplicationManagerBase.EMailVerified);
                            ApplicationManager.SetState(ApplicationStates.Privacy, this, data);
                        }
                    });
                },
                HandleCancel = () =>
                {
                    ShowAlert(GetString(Resource.String.alert_changes_not_saved), null);
                },
                HandleError = error =>
                {
                    ShowAlert(GetString(Resource.String.alert_changes_not_saved), null);
                }
            };

            btnFacebook.RegisterCallback(callbackManager, facebookCallback);

            // Pans the window so the focused field stays visible, rather than resizing the layout.
            Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        public override void SetEvents()
        {
            base.SetEvents();
            btnRegisterSend.Click += BtnRegisterSend_Click;
            eDataNascita.Touch += eBirthdayTouch;
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();
            btnRegisterSend.Click -= BtnRegisterSend_Click;
            eDataNascita.Touch -= eBirthdayTouch;
        }

        /// <summary>
        /// Drops the view and SDK references, and calls the base DisposeEx last.
        /// </summary>
        public override void DisposeEx(bool dismissController)
        {
            btnRegisterSend = null;
            eNome = null;
            eCognome = null;
            eMail = null;
            ePassword = null;
            eDataNascita = null;

            callbackManager.Dispose();
            callbackManager = null;

            if (profileTracker != null)
            {
                profileTracker.DisposeEx();
                profileTracker = null;
            }

            // Clearing the handlers drops the lambdas that reference this activity before the
            // callback object is disposed.
            facebookCallback.HandleError = null;
            facebookCallback.HandleCancel = null;
            facebookCallback.HandleSuccess = null;
            facebookCallback.Dispose();
            facebookCallback = null;

            base.DisposeEx(dismissController);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes results from the Facebook login activity on to callbackManager, which then
            // calls facebookCallback.
            callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
        }

        protected override void SetVars(Bundle savedInstanceState)
        {
            base.SetVars(savedInstanceState);

            // An absent key reads as false.
            gaming = savedInstanceState.GetBoolean("Gaming");
        }

        protected override void SaveInstanceState(Bundle outState)
        {
            base.SaveInstanceState(outState);
            outState.PutBoolean("Gaming", gaming);
        }

        /// <summary>
        /// Called by MyProfileTracker once the profile is available. It copies the names and then
        /// runs the same LoginFacebook routing as the success handler, using the stored
        /// accessToken.
        /// </summary>
        public void SetProfile(Xamarin.Facebook.Profile profile)
        {
            ApplicationManagerBase.Nome = profile.FirstName;
            ApplicationManagerBase.Cognome = profile.LastName;
			
			ApplicationManager.LoginFacebook(accessToken, true, (sender, e) =>
			{	
                if (e.inError)
                {
                    ShowAlert(GetString(Resource.String.alert_changes_not_saved), string.Empty);
                }
                else if (string.IsNullOrEmpty(ApplicationManagerBase.EMail)
                    || string.IsNullOrEmpty(ApplicationManagerBase.Birthday))
                {
                    if (string.IsNullOrEmpty(ApplicationManagerBase.EMail))
                        ApplicationManagerBase.EMailVerified = false;
                    else
                        ApplicationManagerBase.EMailVerified = true;

                    var data = GetDataBundle(true, ApplicationManagerBase.EMailVerified);

                    ApplicationManager.SetState(ApplicationStates.ExtraReg, this, data);
                }
                else
                {
                    ApplicationManagerBase.EMailVerified = true;

                    var data = GetDataBundle(true, ApplicationManagerBase.EMailVerified);
                    ApplicationManager.SetState(ApplicationStates.Privacy, this, data);
                }
            });
        }

        /// <summary>
        /// Runs the checks in order: all five fields filled, adult age, valid email, then password
        /// length. The first failure shows its alert and returns. If every check passes, it goes to
        /// Privacy with fromFacebook and emailVerified both false.
        /// </summary>
        private void BtnRegisterSend_Click(object sender, System.EventArgs e)
        {
            if (string.IsNullOrEmpty(eMail.Text) || string.IsNullOrEmpty(ePassword.Text)
                || string.IsNullOrEmpty(eNome.Text) || string.IsNullOrEmpty(eCognome.Text)
                || string.IsNullOrEmpty(eDataNascita.Text))
            {
                ShowAlert(GetString(Resource.String.alert_fill_all_register_fields), string.Empty);
                return;
            }

            try
            {
                // Parses only dd/MM/yyyy. Any exception from parsing or the age check is reported
                // to Insights and shown as a generic error.
                if (!ValidateUtils.AdultWithBirthDay(ValidateUtils.TDateTimeFromString(eDataNascita.Text, new string[] { "dd/MM/yyyy" }).dateTime))
                {
                    ShowAlert(GetString(Resource.String.alert_must_be_major), string.Empty);
                    return;
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                ShowAlert(GetString(Resource.String.alert_generic_error), string.Empty);
                return;
            }

            try
            {
                if (!DroidUtils.EmailWithAddress(eMail.Text, true))
                {
                    ShowAlert(GetString(Resource.String.alert_email_not_valid), string.Empty);
                    return;
                }
            }
            catch (Exception ex)
            {
                Xamarin.Insights.Report(ex);
                ShowAlert(GetString(Resource.String.alert_generic_error), string.Empty);
                return;
            }

            // Passwords shorter than 6 characters are rejected, so "abc12" (5 characters) fails
            // and "abc123" passes.
            if (!string.IsNullOrEmpty(ePassword.Text) && ePassword.Text.Length < 6)
            {
                ShowAlert(GetString(Resource.String.alert_password_not_valid), string.Empty);
                return;
            }

            var dat = GetDataBundle(false, false);
            ApplicationManager.SetState(ApplicationStates.Privacy, this, dat);
        }

        /// <summary>
        /// Every bundle carries fromFacebook, emailVerified, gaming and an enableCheck that is
        /// always true. The fromFacebook flag picks the source of name, email, password and
        /// birthday: the ApplicationManagerBase values filled during Facebook login, or the form
        /// fields.
        /// </summary>
        private Bundle GetDataBundle(bool fromFacebook, bool emailVerified)
        {
            var dat = new Bundle();
            dat.PutBoolean("fromFacebook", fromFacebook);
            dat.PutBoolean("emailVerified", emailVerified);

            dat.PutBoolean("gaming", gaming);

            dat.PutBoolean("enableCheck", true);

            if (fromFacebook)
            {
                dat.PutString("nome", ApplicationManagerBase.Nome);
                dat.PutString("cognome", ApplicationManagerBase.Cognome);
                dat.PutString("email", ApplicationManagerBase.EMail);
                dat.PutString("password", ApplicationManagerBase.Password);
                dat.PutString("dataNascita", ApplicationManagerBase.Birthday);
            }
            else
            {
                dat.PutString("nome", eNome.Text);
                dat.PutString("cognome", eCognome.Text);
                dat.PutString("email", eMail.Text);
                dat.PutString("password", ePassword.Text);
                dat.PutString("dataNascita", eDataNascita.Text);
            }
            return dat;
        }

        /// <summary>
        /// Touch fires for each motion event of a tap, so only the first one opens a dialog; later
        /// events return until the dismiss handler clears datePicker.
        /// </summary>
        private void eBirthdayTouch(object sender, View.TouchEventArgs e)
        {
            if (datePicker != null)
                return;

            var format = new string[] { "dd/MM/yyyy" };
            // The dialog opens at the date already in the field when it parses. For example,
            // "31/12/1990" opens at 31 December 1990. Text that does not match exactly, such as
            // "1990-12-31", or an empty field, opens at today.
            if (!String.IsNullOrEmpty(eDataNascita.Text))
            {
                if (!DateTime.TryParseExact(eDataNascita.Text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    try
                    {
                        // If reading today's date throws, the error is reported and a fixed date
                        // is used instead.
                        date = DateTime.Today;
                    }
                    catch (Exception ex)
                    {
                        Xamarin.Insights.Report(ex);
                        date = new DateTime(2017, 1, 1);
                    }
                }
            }
            else
            {
                try
                {
                    date = DateTime.Today;
                }
                catch (Exception ex)
                {
                    Xamarin.Insights.Report(ex);
                    date = new DateTime(2017, 1, 1);
                }
            }
            // Shown under the "datePicker" tag, which Initialize looks up after recreation.
            datePicker = CalendarSpinnerDialog.NewInstance(date.Day, date.Month, date.Year);
            datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
            datePicker.Show(FragmentManager, "datePicker");
        }

        /// <summary>
        /// Unsubscribes, dismisses and nulls the dialog, which re-opens the touch guard. The field
        /// is written only when the dialog was not cancelled, in the same format that submit and
        /// reopening parse.
        /// </summary>
        private void DatePicker_OnDismissDialog(object sender, CalendarSpinnerDialog.CalendarSpinnerEventArgs e)
        {
            datePicker.OnDismissDialog -= DatePicker_OnDismissDialog;
            datePicker.Dismiss();
            datePicker = null;
            if (!e.cancelled)
            {
                var format = "dd/MM/yyyy";
                eDataNascita.Text = e.curDate.ToString(format, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Fills the field from a standard DatePickerDialog in the same format and clears the
        /// guard; it neither dismisses a dialog nor unsubscribes from one.
        /// </summary>
        public void OnDateSet(object sender, DatePickerDialog.DateSetEventArgs e)
        {
            var format = "dd/MM/yyyy";
            eDataNascita.Text = e.Date.ToString(format, CultureInfo.InvariantCulture);
            datePicker = null;
        }


        /// <summary>
        /// Never calls StartTracking; the SDK's ProfileTracker begins tracking when it is
        /// constructed, so creating one is enough to wait for the profile.
        /// </summary>
        public class MyProfileTracker : ProfileTracker
        {
            private RegisterActivity owner;

            public MyProfileTracker(RegisterActivity owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Stops tracking, releases the activity reference and disposes the tracker; the
            /// instance cannot be used after this.
            /// </summary>
            public void DisposeEx()
            {
                StopTracking();
                owner = null;
                this.Dispose();
            }

            /// <summary>
            /// Tracking stops after the first change so SetProfile runs only once per login.
            /// </summary>
            protected override void OnCurrentProfileChanged(Xamarin.Facebook.Profile oldProfile, Xamarin.Facebook.Profile currentProfile)
            {
                owner.SetProfile(currentProfile);
                this.StopTracking();
            }
        }
    }
}

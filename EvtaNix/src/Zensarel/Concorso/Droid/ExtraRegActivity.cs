/*
 * Collects whichever of e-mail and birth date are still missing after a social login, then moves
 * the registration on to the privacy step. SetVars restores the registration data from the
 * incoming bundle, and Initialize shows only the fields whose values are absent from
 * ApplicationManagerBase. Touching the birth date opens a CalendarSpinnerDialog, and its dismiss
 * handler writes the picked date back to the field. Send checks the visible fields, stores their
 * values both in ApplicationManagerBase and in the local copies, and passes GetDataBundle to the
 * Privacy state. Back and Up log out first, and only then leave.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Android.Views;
using Android.Content;
using EvtaNix.Libs.Shared;
using System;
using EvtaNix.bl;
using System.Globalization;

namespace EvtaNix.Zensarel.Concorso.Droid
{
    [Activity(Label = "Accedi", ParentActivity = (typeof(RegisterActivity)), ScreenOrientation = ScreenOrientation.Portrait)]
    public class ExtraRegActivity : PageControllerBase
    {
        private EditText eDataNascita;
        private EditText eMail;
        private Button btnExtraRegSend;

        /// <summary>
        /// Starting day for the picker. It is recomputed on every touch that opens one.
        /// </summary>
        DateTime date;
        /// <summary>
        /// Non-null while a picker is open. eBirthdayTouch uses it as a guard, and the dismiss
        /// handler clears it.
        /// </summary>
        CalendarSpinnerDialog datePicker;

        /// <summary>
        /// Both flags come in through SetVars and are written back by SaveInstanceState.
        /// </summary>
        bool Gaming;
        bool EnableCheck;

        /// <summary>
        /// Passed through unchanged from the previous screen to the next one.
        /// </summary>
        private bool fromFacebook;
        private bool emailVerified;

        /// <summary>
        /// Local copies of the registration data. Send overwrites email and dataNascita only when
        /// their fields were shown.
        /// </summary>
        private string nome;
        private string cognome;
        private string email;
        private string password;
        private string dataNascita;

        public override void Initialize()
        {
            base.Initialize();

			SetContentView(Resource.Layout.ExtraRegPage);
            // Reattach to a picker restored after a configuration change, as in RegisterActivity.
            datePicker = FragmentManager.FindFragmentByTag("datePicker") as CalendarSpinnerDialog;
            if (datePicker != null)
            {
                datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
            }

            eDataNascita = FindViewById<EditText>(Resource.Id.extraregBirthday);
            eMail = FindViewById<EditText>(Resource.Id.extraregMail);
            btnExtraRegSend = FindViewById<Button>(Resource.Id.btnExtraRegSend);

            // A field is shown only when its value is still missing after the social login; the
            // Send check relies on this visibility to decide what is required.
            eMail.Visibility = !string.IsNullOrEmpty(ApplicationManagerBase.EMail) ? ViewStates.Gone : ViewStates.Visible;

            eDataNascita.Visibility = !string.IsNullOrEmpty(ApplicationManagerBase.Birthday) ? ViewStates.Gone : ViewStates.Visible;
            eDataNascita.Clickable = true;

            SetToolBar(false, string.Empty);
        }

        /// <summary>
        /// Releases only the view references. Event handlers are detached separately in
        /// UnsetEvents.
        /// </summary>
        public override void DisposeEx(bool dismissController)
        {
            eDataNascita = null;
            eMail = null;
            btnExtraRegSend = null;
        }

        /// <summary>
        /// Reads the keys written by RegisterActivity.GetDataBundle; the same keys are written back
        /// in SaveInstanceState so the data survives a restore.
        /// </summary>
        protected override void SetVars(Bundle savedInstanceState)
        {
            base.SetVars(savedInstanceState);

            // A missing key reads as false for the booleans and as null for the strings below.
            Gaming = savedInstanceState.GetBoolean("gaming");
            EnableCheck = savedInstanceState.GetBoolean("enableCheck");

            fromFacebook = savedInstanceState.GetBoolean("fromFacebook");
            emailVerified = savedInstanceState.GetBoolean("emailVerified");

            nome = savedInstanceState.GetString("nome");
            cognome = savedInstanceState.GetString("cognome");
            dataNascita = savedInstanceState.GetString("dataNascita");
            email = savedInstanceState.GetString("email");
            password = savedInstanceState.GetString("password");
        }

        protected override void SaveInstanceState(Bundle outState)
        {
            outState.PutBoolean("gaming", Gaming);
            outState.PutBoolean("enableCheck", EnableCheck);

            outState.PutBoolean("fromFacebook", fromFacebook);
            outState.PutBoolean("emailVerified", emailVerified);

            outState.PutString("nome", nome);
            outState.PutString("cognome", cognome);
            outState.PutString("dataNascita", dataNascita);
            outState.PutString("email", email);
            outState.PutString("password", password);

            // The base call comes after this activity's keys are written.
            base.SaveInstanceState(outState);
        }

        /// <summary>
        /// Each handler attached here has a matching removal in UnsetEvents, so the two methods
        /// must change together.
        /// </summary>
        public override void SetEvents()
        {
            base.SetEvents();
            btnExtraRegSend.Click += BtnExtraRegSend_Click;
            eDataNascita.Touch += eBirthdayTouch;
        }

        public override void UnsetEvents()
        {
            base.UnsetEvents();
            btnExtraRegSend.Click -= BtnExtraRegSend_Click;
            eDataNascita.Touch -= eBirthdayTouch;
        }

        private void eBirthdayTouch(object sender, View.TouchEventArgs e)
        {
            // A picker is already showing, so repeated touch events do not stack further dialogs.
            if (datePicker != null)
                return;

            var format = new string[] { "dd/MM/yyyy" };
            if (!String.IsNullOrEmpty(eDataNascita.Text))
            {
                // The text must match "dd/MM/yyyy" in the invariant culture. For example,
                // "05/03/1990" opens the picker on 5 March 1990.
                if (!DateTime.TryParseExact(eDataNascita.Text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    try
                    {
                        // Unreadable text falls back to today, so the picker always starts on a
                        // valid day. The catch branch uses a fixed date instead.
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
            // The "datePicker" tag lets Initialize find this dialog again after a restore.
            datePicker = CalendarSpinnerDialog.NewInstance(date.Day, date.Month, date.Year);
            datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
            datePicker.Show(FragmentManager, "datePicker");
        }

        private void DatePicker_OnDismissDialog(object sender, CalendarSpinnerDialog.CalendarSpinnerEventArgs e)
        {
            // The handler is removed before Dismiss, and datePicker is cleared so that the next
            // touch can open a new picker.
            datePicker.OnDismissDialog -= DatePicker_OnDismissDialog;
            datePicker.Dismiss();
            datePicker = null;

            // A cancelled picker leaves the existing text as it was.
            if (!e.cancelled)
            {
                var format = "dd/MM/yyyy";
                // Uses the same "dd/MM/yyyy" form that eBirthdayTouch parses. For example, 5 March
                // 1990 becomes "05/03/1990".
                eDataNascita.Text = e.curDate.ToString(format, CultureInfo.InvariantCulture);
            }
            datePicker = null;
        }

        private void BtnExtraRegSend_Click(object sender, System.EventArgs e)
        {
            // Only visible fields are required; a hidden field already has a value from the social
            // login.
            if ((eMail.Visibility == ViewStates.Visible && string.IsNullOrEmpty(eMail.Text))
                || (eDataNascita.Visibility == ViewStates.Visible && string.IsNullOrEmpty(eDataNascita.Text)))
            {
                // The activity stays open so the user can fill in the missing field.
                ShowAlert(GetString(Resource.String.alert_fill_all_register_fields), string.Empty);
                return;
            }

            // Entered values update both the shared state and the local copy, since GetDataBundle
            // reads only the local fields.
            if (eMail.Visibility == ViewStates.Visible)
            {
                ApplicationManagerBase.EMail = eMail.Text;
                email = ApplicationManagerBase.EMail;
            }

            if (eDataNascita.Visibility == ViewStates.Visible)
            {
                ApplicationManagerBase.Birthday = eDataNascita.Text;
                dataNascita = ApplicationManagerBase.Birthday;
            }

            var dat = GetDataBundle();
            // The privacy step receives the bundle and reads the same keys.
            ApplicationManager.SetState(ApplicationStates.Privacy, this, dat);
        }

        /// <summary>
        /// Builds the bundle from the local fields. Its keys mirror those read in SetVars, so the
        /// next screen reads them the same way.
        /// </summary>
        private Bundle GetDataBundle()
        {
            var dat = new Bundle();
            dat.PutBoolean("fromFacebook", fromFacebook);
            dat.PutBoolean("emailVerified", emailVerified);

            dat.PutBoolean("gaming", Gaming);
            // Always true here, like RegisterActivity, not the restored EnableCheck value.
            dat.PutBoolean("enableCheck", true);
            dat.PutString("nome", nome);
            dat.PutString("cognome", cognome);
            dat.PutString("email", email);
            dat.PutString("password", password);
            dat.PutString("dataNascita", dataNascita);
            return dat;
        }

        /// <summary>
        /// Every toolbar item, including Up, logs out first so the half-finished social login is
        /// not kept when going back to registration.
        /// </summary>
        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            // The logout happens before navigation, so the next screen never sees the partial
            // login.
            ConcorsoApp.appManager.Logout();
            this.OverridePendingTransition(Android.Resource.Animation.SlideInLeft, Android.Resource.Animation.SlideOutRight);

            // Navigates up to the parent declared in the Activity attribute, RegisterActivity.
            SupportNavigateUpTo(this.Intent);
            // Returning true marks the item as handled, so no default Up handling runs afterwards.
            return true;
        }

        public override void OnBackPressed()
        {
            // Going back also logs out, for the same reason as the Up action.
            ConcorsoApp.appManager.Logout();
            base.OnBackPressed();
        }
    }
}

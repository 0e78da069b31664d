/*
 * A full-screen dialog that cannot be cancelled by the user and picks a date with three spinners:
 * day, month, and year from 1900 to 2099. NewInstance stores the starting date in the arguments;
 * OnCreate reads it from saved state if there is any, otherwise from the arguments, and
 * OnActivityCreated fills the spinners and selects it. Picking a month or year rebuilds the day
 * list for that month's length and clamps the day. OK and Cancel report through OnDismissDialog,
 * giving either the chosen date or cancelled; no Dismiss call is made here.
 */
using EvtaNix.Utils;
using System;
using Android.App;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Dialog = Android.App.Dialog;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	public class CalendarSpinnerDialog : DialogFragment
	{
        #region VARIABLES

        /// <summary>
        /// Bundle keys shared by the arguments and the saved instance state.
        /// </summary>
        const string E_CURDAY = "curDay";
        const string E_CURMONTH = "curMonth";
        const string E_CURYEAR = "curYear";

		Spinner spDay;
		Spinner spMonth;
		Spinner spYear;

		Button btnCancel;
		Button btnOK;

		/// <summary>
		/// Day and month are 1-based and the year is a full year; the spinner indexes are curDay-1,
		/// curMonth-1 and curYear-1900.
		/// </summary>
		int curDay;
		int curMonth;
		int curYear;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Raised by OK with curDate set, or by Cancel with cancelled true and curDate left at its
        /// default.
        /// </summary>
        public EventHandler<CalendarSpinnerEventArgs> OnDismissDialog
        { get; set; }


        public class CalendarSpinnerEventArgs : System.EventArgs
        {
            public bool cancelled
            {
                get;
                set;
            }
    
            public DateTime curDate
            {
                get;
                set;
            }
        }

        #endregion

        //----------------------------------------------------------------------------------------------------------

        #region CONSTRUCTORS

        public CalendarSpinnerDialog()
        {
        }

        #endregion

        //----------------------------------------------------------------------------------------------------------

        #region GENERAL METHODS

        public static CalendarSpinnerDialog NewInstance (int day, int month, int year)
		{
			// Fragment arguments survive recreation, which is why the date is passed in a Bundle.
			CalendarSpinnerDialog calendarSpinnerDialog = new CalendarSpinnerDialog ();
			calendarSpinnerDialog.Arguments = new Bundle ();
			calendarSpinnerDialog.Arguments.PutInt (E_CURDAY, day);
			calendarSpinnerDialog.Arguments.PutInt (E_CURMONTH, month);
			calendarSpinnerDialog.Arguments.PutInt (E_CURYEAR, year);
			return calendarSpinnerDialog;
		}
        
        public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// Saved state takes precedence over the arguments, so a date changed before recreation
			// is kept.
			if (savedInstanceState != null) {
				curDay = savedInstanceState.GetInt (E_CURDAY);
				curMonth = savedInstanceState.GetInt (E_CURMONTH);
				curYear = savedInstanceState.GetInt (E_CURYEAR);
			}
			else if (Arguments != null) {
				curDay = Arguments.GetInt (E_CURDAY);
				curMonth = Arguments.GetInt (E_CURMONTH);
				curYear = Arguments.GetInt (E_CURYEAR);
			}
			// With Cancelable false, back presses and outside touches do not close the dialog.
			Cancelable = false;
			SetStyle (DialogFragmentStyle.NoTitle, Resource.Style.TransparentFullScreenTheme);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return inflater.Inflate (Resource.Layout.calendarSpinnerDialog, container, false);
		}

		 public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
			spDay = view.FindViewById<Spinner> (Resource.Id.spDay);
			spMonth = view.FindViewById<Spinner> (Resource.Id.spMonth);
			spYear = view.FindViewById<Spinner> (Resource.Id.spYear);

			btnCancel = view.FindViewById<Button> (Resource.Id.btnCancel);
			btnOK = view.FindViewById<Button> (Resource.Id.btnOK);
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);

            // Runs after OnViewCreated, so the spinner fields are already set; the first day list
            // is sized for the starting month and year.
            var days = GetDays(curMonth, curYear);
			var spinnerAdapter = new ArrayAdapter<string> (this.Activity, Resource.Layout.calendarSpinnerCellLayout, days);
			spinnerAdapter.SetDropDownViewResource(Resource.Layout.calendarSpinnerDropDownCellLayout);
			spDay.Adapter = spinnerAdapter;

            spDay.ItemSelected += SpDay_ItemSelected;

			// Day 15 selects index 14.
			spDay.SetSelection(curDay - 1);

			// Month names in Italian; index 0 is January, matching curMonth-1.
			string[] months = new string[] {
				"Gennaio",
				"Febbraio",
				"Marzo",
				"Aprile",
				"Maggio",
				"Giugno",
				"Luglio",
				"Agosto",
				"Settembre",
				"Ottobre",
				"Novembre",
				"Dicembre"
			};
            spinnerAdapter = new ArrayAdapter<string> (this.Activity, Resource.Layout.calendarSpinnerCellLayout, months);
			spinnerAdapter.SetDropDownViewResource(Resource.Layout.calendarSpinnerDropDownCellLayout);
			spMonth.Adapter = spinnerAdapter;

            spMonth.ItemSelected += SpMonth_ItemSelected;

			spMonth.SetSelection(curMonth-1);

			// 200 entries for 1900 through 2099; the index is year minus 1900, so 1950 is index
			// 50.
			string[] years = new string[200];
			for(int i = 1900; i < 2100; i++) {
				years[i-1900] = i.ToString();
			}
			spinnerAdapter = new ArrayAdapter<string> (this.Activity, Resource.Layout.calendarSpinnerCellLayout, years);
			spinnerAdapter.SetDropDownViewResource(Resource.Layout.calendarSpinnerDropDownCellLayout);
			spYear.Adapter = spinnerAdapter;

			spYear.ItemSelected += SpYear_ItemSelected;

            spYear.SetSelection(curYear - 1900);
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			// Saved under the keys OnCreate reads, so a recreated dialog shows the same date.
			outState.PutInt (E_CURDAY, curDay);
			outState.PutInt (E_CURMONTH, curMonth);
			outState.PutInt (E_CURYEAR, curYear);
			base.OnSaveInstanceState (outState);
		}

		public override void OnResume ()
		{
			base.OnResume ();
            // Click handlers exist only while the dialog is resumed; OnPause removes them, so each
            // resume adds exactly one of each.
            btnOK.Click += BtnOK_Click;
            btnCancel.Click += BtnCancel_Click;
		}

        public override void OnPause()
        {
            base.OnPause();

            btnOK.Click -= BtnOK_Click;
            btnCancel.Click -= BtnCancel_Click;
        }
        
        /// <summary>
        /// Takes spinner indexes, turns them into the 1-based date and replaces the day list with
        /// one for the new month's length. Example: day 31, month index 1 and year index 99 give
        /// month 2 and year 1999; GetDays returns 28 entries, so curDay is clamped to 28.
        /// </summary>
        private void UpdateDays(int curMonthIdx, int curYearIdx)
        {
            // The day is 1-based, as everywhere in this class; the selection index is one less.
            curDay = spDay.SelectedItemPosition + 1;
            curMonth = curMonthIdx+1;
            curYear = 1900+curYearIdx;

            String[] days = GetDays(curMonth, curYear);

            if (curDay > days.Length)
            {
                curDay = days.Length;
            }

            // The old adapter is disposed before it is replaced; a failure is reported, not
            // thrown.
            try
            {
                if (spDay.Adapter != null)
                {
                    spDay.Adapter.Dispose();
                }
            }
            catch (Exception ex)
            {
				Xamarin.Insights.Report(ex);
            }

            var spinnerAdapter = new ArrayAdapter<string>(this.Activity, Resource.Layout.calendarSpinnerCellLayout, days);
            spinnerAdapter.SetDropDownViewResource(Resource.Layout.calendarSpinnerDropDownCellLayout);
            spDay.Adapter = spinnerAdapter;

            // Reselects the kept or clamped day in the new list.
            spDay.SetSelection(curDay - 1);
        }

        private void SpDay_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // Only tracks the day; the day list itself changes only when the month or year
            // changes.
            curDay = e.Position + 1;
        }

        private void SpMonth_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            // The other spinner's current index is read directly, so the month and year used
            // always match what is on screen.
            UpdateDays(e.Position, spYear.SelectedItemPosition);
        }

        private void SpYear_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            UpdateDays(spMonth.SelectedItemPosition, e.Position);
        }

        /// <summary>
        /// Returns the labels "1" up to the month's length, 28 to 31, with February decided by
        /// ValidateUtils.isLeapYear. A month outside 1 to 12 matches no case and yields an empty
        /// array.
        /// </summary>
        private string[] GetDays(int month, int year)
		{
			int nDays = 0;

            switch (month)
            {
                case 1:
                    nDays = 31;
                    break;
                case 2:
                    if (ValidateUtils.isLeapYear(year))
                        nDays = 29;
                    else
                        nDays = 28;
                    break;
                case 3:
                    nDays = 31;
                    break;
                case 4:
                    nDays = 30;
                    break;
                case 5:
                    nDays = 31;
                    break;
                case 6:
                    nDays = 30;
                    break;
                case 7:
                    nDays = 31;
                    break;
                case 8:
                    nDays = 31;
                    break;
                case 9:
                    nDays = 30;
                    break;
                case 10:
                    nDays = 31;
                    break;
                case 11:
                    nDays = 30;
                    break;
                case 12:
                    nDays = 31;
                    break;
            }

            string[] days = new string[nDays];

			for(int i = 0; i < nDays; i++) {
				days[i] = (i+1).ToString();
			}

			return days;
		}

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // The date is taken from the spinner positions, not the cur fields, with each index
            // converted back: day index 0 gives "1", year index 50 gives "1950".
            string day = (spDay.SelectedItemPosition + 1).ToString();
            string mon = (spMonth.SelectedItemPosition + 1).ToString();
            string ano = (1900 + spYear.SelectedItemPosition).ToString();
            string dataStr = ValidateUtils.CreateDateString(day, mon, ano);
            // The string from ValidateUtils is parsed back with the dd/MM/yyyy pattern, and its
            // dateTime is what gets reported.
            TDateTime data = ValidateUtils.TDateTimeFromString(dataStr, new string[] { "dd/MM/yyyy" });

            // With no handler set, pressing OK has no visible effect.
            if (OnDismissDialog != null)
            {
                OnDismissDialog(this, new CalendarSpinnerEventArgs() { curDate = data.dateTime });
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (OnDismissDialog != null)
            {
                // Cancel sends no date, so curDate stays at its default.
                OnDismissDialog(this, new CalendarSpinnerEventArgs() { cancelled = true });
            }
        }

        #endregion
    }
}

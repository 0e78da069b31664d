/*
 * Lets the user pick a receipt date and submits it for validation. Initialize returns to Home when
 * no receipt is in progress; otherwise it prefills the field from the receipt's stored yyyy-MM-dd
 * date. The field cannot be typed into. Touching it opens a CalendarSpinnerDialog, and the
 * dialog's dismissal writes the chosen date back into the field. Avanti, or the toolbar action,
 * checks that the field is filled, stores the date on the receipt and sends a WSValidazioneDati
 * request. A successful response moves on to the Giocate state.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Support.V4.App;
using EvtaNix.Libs.Shared;
using EvtaNix.Utils;
using Xamarin;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	/// <summary>
	/// Receipt date view.
	/// </summary>
	[Activity(Label = "Gioca", ParentActivity=typeof(ScontrinoActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class DataScontrinoActivity : PageControllerBase
	{
		//Var
		CalendarSpinnerDialog datePicker;

		EditText eDataScontrino;
		FrameLayout btnAvanti;

		#region Constructor

		public DataScontrinoActivity() : base()
		{
		}

		#endregion

		public override void Initialize()
		{
			base.Initialize();

			SetContentView(Resource.Layout.layoutDataScontrino);
			SetToolBar(true, "AVANTI");

			// After the activity is recreated, the fragment manager may still hold the open
			// picker, so its dismiss handler is rebound to this instance.
			datePicker = FragmentManager.FindFragmentByTag("datePicker") as CalendarSpinnerDialog;

			if (datePicker != null)
			{
				datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
			}

			eDataScontrino = FindViewById<EditText>(Resource.Id.dataEdit);
			btnAvanti = FindViewById<FrameLayout>(Resource.Id.controllo_data_next_button);

			// Not focusable, so the text changes only through the picker.
			eDataScontrino.Focusable = false;

			// With no current receipt there is nothing to date, so the app goes Home and the rest
			// of the setup is skipped.
			if(ConcorsoApp.concorsoManager.curScontrino == null)
			{
				ApplicationManager.SetState(ApplicationStates.Home, this, null);
				return;
			}
			else if(ConcorsoApp.concorsoManager.curScontrino != null && !string.IsNullOrEmpty(ConcorsoApp.concorsoManager.curScontrino.data))
			{
				//2017-02-22
				TDateTime dt = ValidateUtils.TDateTimeFromString(ConcorsoApp.concorsoManager.curScontrino.data, new string[] { "yyyy-MM-dd" });
				// The text uses '.' separators because GetDateFromLabel splits on '.' when it
				// reads the date back.
				eDataScontrino.Text = ValidateUtils.DateToString(dt.dateTime, '.', false, false);
			}
		}

		public override void UpdateLayout()
		{
			base.UpdateLayout();
			eDataScontrino.ClearFocus();
		}

		public override void DisposeEx(bool dismissController)
		{
			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();

			eDataScontrino.Touch += eDataTouch;
			btnAvanti.Click += BtnAvanti_Click;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();

			btnAvanti.Click -= BtnAvanti_Click;
			eDataScontrino.Touch -= eDataTouch;
		}

		protected override void SetVars(Bundle savedInstanceState)
		{
			base.SetVars(savedInstanceState);
		}

		protected override void SaveInstanceState(Bundle outState)
		{
			base.SaveInstanceState(outState);
		}

		protected override void BtnAction_Click(object sender, EventArgs e)
		{
			// The toolbar action behaves exactly like the Avanti button.
			BtnAvanti_Click(null, null);
		}

		private void eDataTouch(object sender, View.TouchEventArgs e)
		{
			// A picker is already open. This ignores the repeated Touch events that a single tap
			// raises, so only one dialog opens.
			if(datePicker != null)
			{
				return;
			}
			
			DateTime dt = new DateTime();

			// The picker starts at the date already in the field, or at today when the field holds
			// nothing parseable.
			TDateTime tdt = GetDateFromLabel();

			if (tdt != null)
			{
				dt = tdt.dateTime;
			}
			else
			{
				try
				{
					dt = DateTime.Today;
				}
				catch (Exception ex)
				{
					Insights.Report(ex);
					dt = new DateTime(2017, 1, 1);
				}
			}
			
			// The arguments are passed in day, month, year order.
			datePicker = CalendarSpinnerDialog.NewInstance(dt.Day, dt.Month, dt.Year);
			datePicker.OnDismissDialog += DatePicker_OnDismissDialog;
			datePicker.Show(FragmentManager, "datePicker");
		}

		private void DatePicker_OnDismissDialog(object sender, CalendarSpinnerDialog.CalendarSpinnerEventArgs e)
		{
			// Unhooking and nulling the picker lets the next touch open a new one.
			datePicker.OnDismissDialog -= DatePicker_OnDismissDialog;
			datePicker.Dismiss();
			datePicker = null;


			// A cancelled picker leaves the field unchanged.
			if (!e.cancelled)
			{
				eDataScontrino.Text = ValidateUtils.DateToString(e.curDate, '.', false, false);
			}
		}

		public override void SendData<T>()
		{
			base.SendData<T>();

			// Only WSValidazioneDati triggers a request. Any other T just shows the loader.
			if(typeof(T) == typeof(EvtaNix.bl.WSValidazioneDati))
			{
				TDateTime dataScontrino = GetDateFromLabel();

				ConcorsoApp.concorsoManager.SetScontrinoDate(dataScontrino.dateTime);

				// The request reads codControllo and data from the current receipt after
				// SetScontrinoDate has stored the new date.
				ApplicationManagerBase.ValidazioneDatiRequest(ConcorsoApp.concorsoManager.curScontrino.codControllo, ConcorsoApp.concorsoManager.curScontrino.data, 0, null, this);
			}
		}

		public override void ResponseSuccess(EvtaNix.bl.contracts.IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess(response, hideLoader);

			// Only a successful validation advances to the Giocate state.
			if(response is EvtaNix.bl.WSValidazioneDati)
			{
				ApplicationManager.SetState(ApplicationStates.Giocate, this, null);
			}
		}

		private TDateTime GetDateFromLabel()
		{
			string[] formats = new string[] { "dd/MM/yyyy" };

			if(!string.IsNullOrEmpty(eDataScontrino.Text))
			{
				// Example: "22.02.17" splits into three parts, becomes "22/02/2017", and is parsed
				// with dd/MM/yyyy. Any other number of parts returns null.
				string[] dateSplitted = eDataScontrino.Text.Split('.');

				TDateTime tdt = null;

				if (dateSplitted != null && dateSplitted.Length == 3)
				{
					tdt = ValidateUtils.TDateTimeFromString(dateSplitted[0] + "/" + dateSplitted[1] + "/20" + dateSplitted[2], formats);
				}

				return tdt;
			}

			return null;
		}

		#region Events

		void BtnAvanti_Click(object sender, EventArgs e)
		{
			// An empty field shows an alert, and no request is sent.
			if (string.IsNullOrEmpty(eDataScontrino.Text))
			{
				ShowAlert("Compilare tutti i campi", string.Empty);
			}
			else
			{
				SendData<EvtaNix.bl.WSValidazioneDati>();
			}
		}

		#endregion
	}
}

/*
 * Confirms the current receipt held in ConcorsoApp.concorsoManager before it is sent. Initialize
 * shows the receipt's control code, date and play count, and returns to Home when there is no
 * current receipt. Confirm calls SendData<WSScontrino>, which posts the receipt JSON.
 * ResponseSuccess copies the play count and id from the reply into the receipt, stores the
 * returned plays and switches to the Gaming state. Modify goes back to the receipt-entry state.
 */
using System;
using Android.App;
using static Android.Manifest;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using EvtaNix.bl;
using EvtaNix.bl.contracts;
using EvtaNix.Libs.Shared;
using Android.Views;
using Android.Graphics;
using Android.Util;
using Xamarin;
using EvtaNix.Utils;

namespace EvtaNix.Zensarel.Concorso.Droid
{
	[Activity(Label = "Gioca",
		ParentActivity = typeof(CodiciActivity),
		ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ConfermaActivity : PageControllerBase
	{
		TextView lblCod, lblData, lblGiocate;
		Button btnModifica, btnConferma;

		public ConfermaActivity()
		{
		}

		public override void Initialize()
		{
			base.Initialize();
			SetContentView(Resource.Layout.activityConfermaAcquisto);

			lblCod = FindViewById<TextView>(Resource.Id.lblCod);
			lblData = FindViewById<TextView>(Resource.Id.lblData);
			lblGiocate = FindViewById<TextView>(Resource.Id.lblGiocate);

			btnModifica = FindViewById<Button>(Resource.Id.btnModifica);
			btnConferma = FindViewById<Button>(Resource.Id.btnConferma);

			try
			{
				if (ConcorsoApp.concorsoManager.curScontrino != null)
				{
					// Splits the control code into 4+4+3+3 characters, so it needs at least 14
					// characters or Substring throws into the catch below.
					string[] arrCodici = new string[4];
					arrCodici[0] = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(0, 4);
					arrCodici[1] = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(4, 4);
					arrCodici[2] = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(8, 3);
					arrCodici[3] = ConcorsoApp.concorsoManager.curScontrino.codControllo.Substring(11, 3);

					// For example, a code "ABCDEFGHIJKLMN" is shown as "*ABCD EFGH/IJK/LMN".
					string codGioco = "*" + arrCodici[0] + " " + arrCodici[1] + "/" + arrCodici[2] + "/" + arrCodici[3];

					lblCod.Text = codGioco;
					// The stored date is parsed as yyyy-MM-dd and shown with '.' as the separator.
					TDateTime data = ValidateUtils.TDateTimeFromString(ConcorsoApp.concorsoManager.curScontrino.data, "yyyy-MM-dd");
					lblData.Text = ValidateUtils.DateToString(data.dateTime, '.', false, false);
					lblGiocate.Text = ConcorsoApp.concorsoManager.curScontrino.giocateTotali.ToString();
				}
			}
			catch(Exception ex)
			{
				// A formatting error is only reported, so the screen stays open with whatever
				// labels were filled before it.
				Insights.Report(ex);
			}
				
			SetToolBar(false);
			// With no receipt there is nothing to confirm, so the app goes Home; SetToolBar has
			// already run at this point.
			if(ConcorsoApp.concorsoManager.curScontrino == null)
			{
				ApplicationManager.SetState(ApplicationStates.Home, this);
				return;
			}
		}

		public override void DisposeEx(bool dismissController)
		{
			base.DisposeEx(dismissController);
		}

		public override void SetEvents()
		{
			base.SetEvents();
			btnModifica.Click += BtnModifica_Click;
			btnConferma.Click += BtnConferma_Click;
		}

		public override void UnsetEvents()
		{
			base.UnsetEvents();
			btnModifica.Click -= BtnModifica_Click;
			btnConferma.Click -= BtnConferma_Click;
		}

		protected override void SetVars(Bundle savedInstanceState)
		{
			base.SetVars(savedInstanceState);
		}

		protected override void SaveInstanceState(Bundle outState)
		{
			base.SaveInstanceState(outState);
		}

		public override void SendData<T>()
		{
			base.SendData<T>();
			// Only a WSScontrino send posts anything; any other type runs just the base step.
			if (typeof(T) == typeof(WSScontrino))
			{
				ApplicationManagerBase.ScontrinoSend(ConcorsoApp.concorsoManager.GetJsonFromCurScontrino(), this);
			}
		}

		public override void ResponseSuccess(IWSInfoEntity response, bool hideLoader = true)
		{
			base.ResponseSuccess(response, hideLoader);
			if (response is WSScontrino)
			{
                // The count shown before sending is replaced by the number of plays the server
                // returned.
                ConcorsoApp.concorsoManager.curScontrino.giocateTotali = (response as WSScontrino).giocate.data.Length;
                ConcorsoApp.concorsoManager.curScontrino.id = (response as WSScontrino).id;
                // The returned plays are stored in concorsoManager before the switch to Gaming.
                ConcorsoApp.concorsoManager.SetEstrazioni((response as WSScontrino).giocate.data);
                ApplicationManager.SetState(ApplicationStates.Gaming, this);
			}
		}

		public override void ResponseError<T>(WSErrorModel error, bool showError = true, string tag = "")
		{
			if (error != null)
			{
				// For 400 and 409, using up WSRequestsTries before the base call stops the
				// request from being retried.
				if (error.status_code == 400 || error.status_code == 409) //codice duplicato e mancanza di servizio
				{
					WSRequestsTries = ApplicationManagerBase.WS_MAXREQUESTTRIES;
				}	
			}
			base.ResponseError<T>(error, showError, tag);
		}

		void BtnModifica_Click(object sender, EventArgs e)
		{
			ApplicationManager.SetState(ApplicationStates.Scontrino, this);
		}

		void BtnConferma_Click(object sender, EventArgs e)
		{
			// Guards against the receipt having been cleared after the screen opened; the
			// "scontrino" tag makes OnAlertDismiss go Home.
			if (ConcorsoApp.concorsoManager.curScontrino == null)
			{
				ShowAlert(GetString(Resource.String.errore_generico), "scontrino");
				return;
			}
			SendData<WSScontrino>();
		}

		public override void OnAlertDismiss(string tag)
		{
			base.OnAlertDismiss(tag);
			// Only the missing-receipt alert leads Home; other alerts just close.
			if (tag == "scontrino")
			{
				ApplicationManager.SetState(ApplicationStates.Home, this);
			}
		}
	}
}
